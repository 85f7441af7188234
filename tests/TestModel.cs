/*
 * Creates a separate model folder for each instance and opens a Model there, then provides helpers
 * that insert members and PridaNix_Conn connections and list objects by type. TEKLA_MODEL is a
 * process-wide variable, so the most recently created TestModel decides which folder it names. It
 * must be set before new Model() runs in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace PridaNix.Tests
{
    // A new, empty model folder opened as the model of Tekla Structures, with helpers that add objects to it.
    internal class TestModel
    {
        /// <summary>
        /// A GUID in the folder name keeps each instance's folder separate under the temp path.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pridanix-" + Guid.NewGuid().ToString("N"));
        public readonly Model Model;

        public TestModel()
        {
            Directory.CreateDirectory(Folder);
            // Must come before new Model() so the model opens in this folder.
            Environment.SetEnvironmentVariable("TEKLA_MODEL", Folder);
            Model = new Model();
        }

        /// <summary>
        /// Every member is inserted with material A992 and USER_FIELD_4 set to userField4, which
        /// defaults to "DF". An empty value marks a member that differs from the others.
        /// </summary>
        public Beam AddMember(Beam.BeamTypeEnum type, string profile, Point start, Point end, string userField4 = "DF")
        {
            var beam = new Beam(type) { StartPoint = start, EndPoint = end };
            beam.Profile.ProfileString = profile;
            beam.Material.MaterialString = "A992";
            beam.SetUserProperty("USER_FIELD_4", userField4);
            beam.Insert();
            return beam;
        }

        /// <summary>
        /// Columns are vertical, from Z 0 to 4000, at (x, y).
        /// </summary>
        public Beam AddColumn(string profile, double x, double y) =>
            AddMember(Beam.BeamTypeEnum.COLUMN, profile, new Point(x, y, 0), new Point(x, y, 4000));

        public Beam AddBeam(string profile, Point start, Point end) => AddMember(Beam.BeamTypeEnum.BEAM, profile, start, end);

        public Connection AddConnection(Beam column, string code, IEnumerable<Beam> beams, params (string name, object value)[] attributes)
        {
            // The attributes are set before insertion, so the connection is inserted with them.
            var connection = SetAttributes(new Connection { Name = "PridaNix_Conn", Code = code }, attributes);
            connection.SetPrimaryObject(column);
            // The secondaries are stored in the order given, which some tests rely on.
            connection.SetSecondaryObjects(new ArrayList(beams.ToList()));
            connection.Insert();
            return connection;
        }

        public static Connection SetAttributes(Connection connection, params (string name, object value)[] attributes)
        {
            foreach (var (name, value) in attributes)
            {
                // int and double use their own overloads. Any other value is cast to string, so a
                // type other than string throws InvalidCastException.
                if (value is int i) connection.SetAttribute(name, i);
                else if (value is double d) connection.SetAttribute(name, d);
                else connection.SetAttribute(name, (string)value);
            }
            return connection;
        }

        public List<T> Objects<T>() where T : ModelObject
        {
            // Walks every model object on each call. Columns are Beams too, so Objects<Beam>
            // includes them.
            var all = Model.GetModelObjectSelector().GetAllObjects();
            var list = new List<T>();
            while (all.MoveNext())
                if (all.Current is T o)
                    list.Add(o);
            return list;
        }
    }
}
