// Stand-in for Tekla Structures' Tekla.Structures.Model: one in-memory model store shared by every new Model().
// Objects are kept in global coordinates; what is read is given in the current transformation plane and what is
// written is taken from it. With TEKLA_MODEL set, the store is read from and committed to ModelFile.Name there.
// A member's coordinate system: X runs from its start to its end point; Y is the profile's height direction, global Z
// for a horizontal member (made square to X for a sloped one) and global X for a vertical one, turned about X by
// Position.Rotation (FRONT 0, TOP 90, BACK 180, BELOW 270 degrees, plus RotationOffset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    internal static class Store
    {
        internal static readonly SortedDictionary<int, ModelObject> Objects = new SortedDictionary<int, ModelObject>();
        internal static CoordinateSystem Plane = new CoordinateSystem();
        internal static string Folder;
        internal static int NextId = 1;

        // Reads the model anew when the open model folder is another one than the store holds.
        internal static void Open()
        {
            var folder = TeklaStructures.ModelFolder;
            if (folder == Folder)
                return;
            Folder = folder;
            Objects.Clear();
            NextId = 1;
            Plane = new CoordinateSystem();
            if (folder != null)
                ModelFile.Read(folder);
        }

        internal static void Put(ModelObject o)
        {
            if (o.Identifier.ID >= NextId)
                NextId = o.Identifier.ID + 1;
            Objects[o.Identifier.ID] = o;
        }

        internal static ModelObject Get(Identifier id) =>
            id != null && Objects.TryGetValue(id.ID, out var o) ? o.Copy(Plane.ToLocal) : null;
    }

    public class ModelInfo
    {
        public string ModelPath;
    }

    public class Model
    {
        public Model() { Store.Open(); }

        public ModelInfo GetInfo() =>
            Store.Folder == null ? null : new ModelInfo { ModelPath = Store.Folder };

        public ModelObjectSelector GetModelObjectSelector() => new ModelObjectSelector();

        public WorkPlaneHandler GetWorkPlaneHandler() => new WorkPlaneHandler();

        public ModelObject SelectModelObject(Identifier id) => Store.Get(id);

        public bool CommitChanges() => CommitChanges(null);

        public bool CommitChanges(string message)
        {
            if (Store.Folder != null)
                ModelFile.Write(Store.Folder);
            return true;
        }
    }

    // A work plane, kept in global coordinates; a new one is given in the coordinates of the current work plane.
    public class TransformationPlane
    {
        internal CoordinateSystem System { get; private set; }

        public TransformationPlane() { System = new CoordinateSystem(); }

        public TransformationPlane(CoordinateSystem system) : this(system.Origin, system.AxisX, system.AxisY) { }

        public TransformationPlane(Point origin, Vector axisX, Vector axisY)
        {
            System = new CoordinateSystem(Store.Plane.ToParent(origin), ModelObject.MapVector(Store.Plane.ToParent, axisX), ModelObject.MapVector(Store.Plane.ToParent, axisY));
        }

        internal static TransformationPlane Of(CoordinateSystem global) => new TransformationPlane { System = global };
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() => TransformationPlane.Of(Store.Plane);

        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            Store.Plane = plane.System;
            return true;
        }
    }

    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetAllObjects() => new ModelObjectEnumerator(Store.Objects.Keys.ToList());

        public ModelObjectEnumerator GetAllObjectsWithType(ModelObject.ModelObjectEnum type) =>
            new ModelObjectEnumerator(Store.Objects.Where(o => o.Value.Kind == type).Select(o => o.Key).ToList());
    }

    public class ModelObjectEnumerator : IEnumerator
    {
        private readonly List<int> ids;
        private int index = -1;

        internal ModelObjectEnumerator(List<int> ids) { this.ids = ids; }

        public ModelObject Current => Store.Get(new Identifier(ids[index]));
        object IEnumerator.Current => Current;

        public bool MoveNext() => ++index < ids.Count;
        public void Reset() { index = -1; }
    }

    public abstract class ModelObject
    {
        public enum ModelObjectEnum { UNKNOWN, BEAM, CONTOURPLATE, CONNECTION, BOLT_ARRAY, WELD, POLYGON_WELD, FITTING, BOOLEANPART, SURFACE_TREATMENT }

        public Identifier Identifier = new Identifier();
        internal Dictionary<string, object> UserProperties = new Dictionary<string, object>();
        internal int FatherId;

        internal virtual ModelObjectEnum Kind => ModelObjectEnum.UNKNOWN;

        // Maps every point the object holds through the given function (a change of coordinate system).
        internal virtual void Map(Func<Point, Point> f) { }

        internal static Vector MapVector(Func<Point, Point> f, Vector v) => v == null ? null : new Vector(f(v) - f(new Point()));

        internal ModelObject Copy(Func<Point, Point> f)
        {
            var copy = (ModelObject)MemberwiseClone();
            copy.Identifier = new Identifier(Identifier.ID) { GUID = Identifier.GUID };
            copy.UserProperties = new Dictionary<string, object>(UserProperties);
            copy.Map(f);
            return copy;
        }

        public virtual bool Insert()
        {
            Identifier = new Identifier(Store.NextId) { GUID = Guid.NewGuid() };
            Store.Put(Copy(Store.Plane.ToParent));
            return true;
        }

        public virtual bool Modify()
        {
            if (!Store.Objects.TryGetValue(Identifier.ID, out var old))
                return false;
            FatherId = old.FatherId;
            Store.Put(Copy(Store.Plane.ToParent));
            return true;
        }

        public virtual bool Delete() => Store.Objects.Remove(Identifier.ID);

        public virtual bool Select()
        {
            var stored = Store.Get(Identifier);
            if (stored == null || stored.GetType() != GetType())
                return false;
            for (var t = GetType(); t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(this, field.GetValue(stored));
            return true;
        }

        public BaseComponent GetFatherComponent() => Store.Get(new Identifier(FatherId)) as BaseComponent;

        public bool SetUserProperty(string name, string value) { UserProperties[name] = value; return true; }

        public virtual bool GetReportProperty(string name, ref string value) => Get(UserProperties, name, ref value);
        public virtual bool GetReportProperty(string name, ref double value) => Get(UserProperties, name, ref value);

        internal static bool Get<T>(Dictionary<string, object> values, string name, ref T value)
        {
            if (!values.TryGetValue(name, out var o) || !(o is T))
                return false;
            value = (T)o;
            return true;
        }
    }
}
