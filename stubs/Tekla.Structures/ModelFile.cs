// Stand-in for Tekla Structures' model database: the stand-in's own plain text format, one object a line:
// its type, then tab-separated name=value fields. Names are the object's public members (Profile.ProfileString, ...),
// points are x,y,z in global millimetres, user properties are user.NAME and component attributes attr.NAME, their
// values typed s: (string), i: (int) or d: (double); a connection names its primary and secondaries by id, and other
// objects the model objects they refer to by #id (which reading leaves out); a list of points is x,y,z;x,y,z.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    internal static class ModelFile
    {
        internal const string Name = "model.txt";
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        internal static void Read(string folder)
        {
            var path = Path.Combine(folder, Name);
            if (!File.Exists(path))
                return;
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                var fields = line.Split('\t');
                var o = (ModelObject)Activator.CreateInstance(typeof(ModelFile).Assembly.GetType("Tekla.Structures.Model." + fields[0], true));
                foreach (var field in fields.Skip(1))
                {
                    var eq = field.IndexOf('=');
                    Set(o, field.Substring(0, eq), field.Substring(eq + 1));
                }
                if (o.Identifier.GUID == Guid.Empty)
                    o.Identifier.GUID = Guid.NewGuid();
                Store.Put(o);
            }
        }

        internal static void Write(string folder)
        {
            var lines = new List<string> { "# Tekla Structures stand-in model: one object a line, tab-separated name=value fields" };
            foreach (var o in Store.Objects.Values)
            {
                var fields = new List<string> { o.GetType().Name, "id=" + o.Identifier.ID, "guid=" + o.Identifier.GUID };
                if (o.FatherId != 0)
                    fields.Add("father=" + o.FatherId);
                Members(o, "", fields);
                if (o is Connection c)
                {
                    fields.Add("primary=" + c.PrimaryId);
                    fields.Add("secondaries=" + string.Join(",", c.SecondaryIds));
                }
                fields.AddRange(o.UserProperties.Select(p => "user." + p.Key + "=" + Typed(p.Value)));
                if (o is BaseComponent b)
                    fields.AddRange(b.Attributes.Select(p => "attr." + p.Key + "=" + Typed(p.Value)));
                lines.Add(string.Join("\t", fields));
            }
            File.WriteAllLines(Path.Combine(folder, Name), lines);
        }

        private static IEnumerable<MemberInfo> Public(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.Name != "Identifier").Cast<MemberInfo>()
                .Concat(type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0));

        private static Type TypeOf(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        private static object GetValue(MemberInfo m, object o) => m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);

        private static void SetValue(MemberInfo m, object o, object value)
        {
            if (m is FieldInfo f) f.SetValue(o, value);
            else ((PropertyInfo)m).SetValue(o, value);
        }

        private static void Members(object o, string prefix, List<string> fields)
        {
            foreach (var m in Public(o.GetType()))
            {
                var value = GetValue(m, o);
                if (value == null)
                    continue;
                var text = Format(value);
                if (text != null)
                    fields.Add(prefix + m.Name + "=" + text);
                else if (TypeOf(m).IsClass)
                    Members(value, prefix + m.Name + ".", fields);
            }
        }

        private static string Format(object value)
        {
            if (value is Point p)
                return string.Format(Invariant, "{0},{1},{2}", p.X, p.Y, p.Z);
            if (value is ModelObject o)
                return "#" + o.Identifier.ID;
            if (value is IList list)
                return string.Join(";", list.Cast<object>().Select(Format));
            if (value is string || value is Enum || value.GetType().IsPrimitive)
                return Convert.ToString(value, Invariant);
            return null;
        }

        private static object Parse(Type type, string text)
        {
            if (type == typeof(ArrayList))
                return new ArrayList(text.Split(';').Select(t => Parse(typeof(ContourPoint), t)).ToList());
            if (typeof(Point).IsAssignableFrom(type))
            {
                var xyz = text.Split(',').Select(t => double.Parse(t, Invariant)).ToArray();
                var p = (Point)Activator.CreateInstance(type);
                p.X = xyz[0]; p.Y = xyz[1]; p.Z = xyz[2];
                return p;
            }
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, Invariant);
        }

        private static string Typed(object value) =>
            (value is int ? "i:" : value is double ? "d:" : "s:") + Convert.ToString(value, Invariant);

        private static object Untyped(string text)
        {
            var value = text.Substring(2);
            return text.StartsWith("i:") ? int.Parse(value, Invariant)
                : text.StartsWith("d:") ? double.Parse(value, Invariant) : (object)value;
        }

        private static void Set(ModelObject o, string name, string text)
        {
            if (name == "id") o.Identifier.ID = int.Parse(text);
            else if (name == "guid") o.Identifier.GUID = new Guid(text);
            else if (name == "father") o.FatherId = int.Parse(text);
            else if (name == "primary") ((Connection)o).PrimaryId = int.Parse(text);
            else if (name == "secondaries") ((Connection)o).SecondaryIds = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            else if (name.StartsWith("user.")) o.UserProperties[name.Substring(5)] = Untyped(text);
            else if (name.StartsWith("attr.")) ((BaseComponent)o).Attributes[name.Substring(5)] = Untyped(text);
            else if (text.StartsWith("#")) { }
            else
            {
                object target = o;
                var path = name.Split('.');
                foreach (var step in path.Take(path.Length - 1))
                    target = GetValue(Public(target.GetType()).First(m => m.Name == step), target);
                var member = Public(target.GetType()).First(m => m.Name == path.Last());
                SetValue(member, target, Parse(TypeOf(member), text));
            }
        }
    }
}
