// Does Tekla Structures' part for the "PridaNix_Conn" connection plug-in, and no more: for each PridaNix_Conn
// connection of the open model (the folder named by TEKLA_MODEL) it fills the plug-in's data from the connection's
// attributes, makes the connection's coordinate system the current work plane, runs ConnectionX and prints what it
// created; then it commits the model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace WelriVo.Example
{
    public static class Example
    {
        private static int Main()
        {
            var model = new Model();
            if (model.GetInfo() == null)
            {
                Console.WriteLine("Tekla Structures is not running: set TEKLA_MODEL to the model folder.");
                return 1;
            }

            foreach (var connection in Objects(model).OfType<Connection>().Where(c => c.Name == ConnectionX.Name).ToList())
            {
                var before = new HashSet<int>(Objects(model).Select(o => o.Identifier.ID));
                var built = Run(connection);
                Console.WriteLine($"Connection {connection.Identifier.ID} ({connection.Code}): {(built ? "built" : "not built")}");
                foreach (var created in Objects(model).Where(o => !before.Contains(o.Identifier.ID)))
                    Print(created);
            }

            model.CommitChanges();
            return 0;
        }

        private static IEnumerable<ModelObject> Objects(Model model)
        {
            var all = model.GetModelObjectSelector().GetAllObjects();
            while (all.MoveNext())
                yield return all.Current;
        }

        // Runs the plug-in on the connection as Tekla Structures does after the connection is inserted or modified.
        public static bool Run(Connection connection)
        {
            var model = new Model();
            var column = (Beam)connection.GetPrimaryObject();
            var beams = connection.GetSecondaryObjects().Cast<Beam>().ToList();

            // The connection's coordinate system: origin where the first secondary's axis meets the column's axis,
            // X horizontal toward that beam, Y up.
            var origin = Intersection.LineToLine(new Line(column.StartPoint, column.EndPoint), new Line(beams[0].StartPoint, beams[0].EndPoint)).Point1;
            var far = Distance.PointToPoint(origin, beams[0].StartPoint) > Distance.PointToPoint(origin, beams[0].EndPoint) ? beams[0].StartPoint : beams[0].EndPoint;
            var axisX = new Vector(far.X - origin.X, far.Y - origin.Y, 0).GetNormal();

            var plugin = new ConnectionX(Data(connection))
            {
                Primary = column.Identifier,
                Secondaries = beams.Select(b => b.Identifier).ToList()
            };
            var workPlane = model.GetWorkPlaneHandler();
            var global = workPlane.GetCurrentTransformationPlane();
            workPlane.SetCurrentTransformationPlane(new TransformationPlane(origin, axisX, new Vector(0, 0, 1)));
            try
            {
                return plugin.Run();
            }
            finally
            {
                workPlane.SetCurrentTransformationPlane(global);
            }
        }

        // The plug-in's data: each [StructuresField] takes the connection's attribute of that name; attributes that are
        // not set stay Tekla's undefined values.
        public static ConnectionXData Data(Connection connection)
        {
            var data = new ConnectionXData();
            foreach (var field in typeof(ConnectionXData).GetFields())
            {
                var name = field.GetCustomAttribute<StructuresFieldAttribute>()?.AttributeName;
                if (name == null)
                    continue;
                if (field.FieldType == typeof(int))
                {
                    var value = int.MinValue;
                    connection.GetAttribute(name, ref value);
                    field.SetValue(data, value);
                }
                else if (field.FieldType == typeof(double))
                {
                    var value = -2147483648.0;
                    connection.GetAttribute(name, ref value);
                    field.SetValue(data, value);
                }
                else
                {
                    var value = string.Empty;
                    connection.GetAttribute(name, ref value);
                    field.SetValue(data, value);
                }
            }
            return data;
        }

        private static void Print(ModelObject created)
        {
            switch (created)
            {
                case Part part:
                    var solid = part.GetSolid();
                    Console.WriteLine($"  {part.GetType().Name} {part.Name} {part.Profile.ProfileString} {part.Material.MaterialString} from {solid.MinimumPoint} to {solid.MaximumPoint}");
                    break;
                case BoltArray bolts:
                    Console.WriteLine($"  BoltArray {bolts.BoltStandard} {bolts.BoltSize:0.###} x {bolts.GetBoltDistXCount() * bolts.GetBoltDistYCount()} from {bolts.FirstPosition} to {bolts.SecondPosition}");
                    break;
                case Weld weld:
                    Console.WriteLine($"  Weld {weld.TypeAbove} {weld.SizeAbove:0.###} / {weld.TypeBelow} {weld.SizeBelow:0.###} {weld.ReferenceText} between parts {weld.MainObject.Identifier.ID} and {weld.SecondaryObject.Identifier.ID}");
                    break;
                case PolygonWeld weld:
                    Console.WriteLine($"  PolygonWeld {weld.TypeAbove} {weld.SizeAbove:0.###} / {weld.TypeBelow} {weld.SizeBelow:0.###} {weld.ReferenceText} along {string.Join(" ", weld.Polygon.Points.Cast<Point>())}");
                    break;
            }
        }
    }
}
