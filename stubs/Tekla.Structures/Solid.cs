// Stand-in for Tekla Structures' part solids (Tekla.Structures.Model.Solid): real geometry, without cuts.
// A beam's solid is its profile's cross-section swept from its start to its end point. The section lies in the
// member's Y (height) and Z directions: centred (Depth and Plane MIDDLE), or on the +Y side for Depth FRONT, -Y for
// BEHIND, -Z for Plane LEFT, +Z for RIGHT, moved by DepthOffset along Y and PlaneOffset along Z. An I profile comes
// from the catalog; PL<t>*<w> is t along Y and w along Z. A contour plate's solid is its contour swept through its
// thickness (PL<t>) along its normal, which points to the +Z side of the work plane it was inserted in (+Y, +X
// where the contour stands square to Z): FRONT on that side of the contour, BEHIND on the other, MIDDLE centred.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Solid
    {
        public enum SolidCreationTypeEnum { RAW, FITTED, NORMAL, HIGH_ACCURACY, PLANECUTTED }

        private readonly List<List<Point>> faces; // in global coordinates
        private readonly CoordinateSystem plane;   // the work plane in which the solid was asked for

        private Solid(List<List<Point>> faces)
        {
            this.faces = faces;
            plane = Store.Plane;
        }

        public Point MinimumPoint => Bound(Enumerable.Min);
        public Point MaximumPoint => Bound(Enumerable.Max);

        // The corner of the solid's box in the work plane, each coordinate chosen by the given function.
        private Point Bound(Func<IEnumerable<double>, double> pick)
        {
            var local = faces.SelectMany(f => f).Select(plane.ToLocal).ToList();
            return new Point(pick(local.Select(p => p.X)), pick(local.Select(p => p.Y)), pick(local.Select(p => p.Z)));
        }

        // The points where the segment from point1 to point2 crosses the faces, ordered from point1.
        public ArrayList Intersect(Point point1, Point point2)
        {
            Point a = plane.ToParent(point1), b = plane.ToParent(point2);
            var found = new List<Point>();
            foreach (var face in faces)
            {
                var normal = Normal(face);
                if (normal.GetLength() < 1e-9)
                    continue;
                var p = Intersection.LineSegmentToPlane(new LineSegment(a, b), new GeometricPlane(face[0], normal));
                if (p != null && Inside(face, normal, p) && found.All(q => Distance.PointToPoint(p, q) > 1e-6))
                    found.Add(p);
            }
            return new ArrayList(found.OrderBy(p => Distance.PointToPoint(a, p)).Select(p => (object)plane.ToLocal(p)).ToList());
        }

        private static Vector Normal(List<Point> polygon)
        {
            var n = new Vector();
            for (var i = 0; i < polygon.Count; i++)
            {
                Point p = polygon[i], q = polygon[(i + 1) % polygon.Count];
                n = n + new Vector((p.Y - q.Y) * (p.Z + q.Z), (p.Z - q.Z) * (p.X + q.X), (p.X - q.X) * (p.Y + q.Y));
            }
            return n;
        }

        private static bool Inside(List<Point> polygon, Vector normal, Point p)
        {
            // Project on the plane of the two coordinates the normal leans on least, then count crossings.
            int drop = Math.Abs(normal.X) > Math.Abs(normal.Y) ? (Math.Abs(normal.X) > Math.Abs(normal.Z) ? 0 : 2) : (Math.Abs(normal.Y) > Math.Abs(normal.Z) ? 1 : 2);
            Func<Point, (double, double)> uv = q => drop == 0 ? (q.Y, q.Z) : drop == 1 ? (q.Z, q.X) : (q.X, q.Y);
            var (x, y) = uv(p);
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                var (xi, yi) = uv(polygon[i]);
                var (xj, yj) = uv(polygon[j]);
                if (OnEdge(x, y, xi, yi, xj, yj))
                    return true;
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        private static bool OnEdge(double x, double y, double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1, dy = y2 - y1, l2 = dx * dx + dy * dy;
            var t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - x1) * dx + (y - y1) * dy) / l2));
            double ex = x1 + t * dx - x, ey = y1 + t * dy - y;
            return ex * ex + ey * ey < 1e-12;
        }

        // A prism: the base polygon and its copy moved by the extrusion, joined by side faces.
        private static Solid Prism(List<Point> section, Vector extrusion)
        {
            var top = section.Select(p => p + extrusion).ToList();
            var faces = new List<List<Point>> { section, top };
            for (var i = 0; i < section.Count; i++)
            {
                var j = (i + 1) % section.Count;
                faces.Add(new List<Point> { section[i], section[j], top[j], top[i] });
            }
            return new Solid(faces);
        }

        internal static Solid Union(IEnumerable<Solid> solids) => new Solid(solids.SelectMany(s => s.faces).ToList());

        // The numbers of a plate profile PL<t> or PL<t>*<w>.
        internal static double[] PlateSize(string profile)
        {
            if (profile == null || !profile.StartsWith("PL", StringComparison.OrdinalIgnoreCase))
                return null;
            return profile.Substring(2).Split('*').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
        }

        internal static Solid Member(Beam beam)
        {
            var system = beam.GlobalSystem();
            system.Axes(out var x, out var y, out var z);
            var section = new List<(double y, double z)>();
            double h, b;
            var plate = PlateSize(beam.Profile.ProfileString);
            var catalog = ProfileCatalog.Find(beam.Profile.ProfileString);
            if (plate != null && plate.Length > 1)
            {
                h = plate[0];
                b = plate[1];
                section.AddRange(new[] { (-h / 2, -b / 2), (-h / 2, b / 2), (h / 2, b / 2), (h / 2, -b / 2) });
            }
            else if (catalog != null)
            {
                h = catalog["HEIGHT"];
                b = catalog["WIDTH"];
                double tw = catalog["WEB_THICKNESS"] / 2, tf = catalog["FLANGE_THICKNESS"], fy = h / 2 - tf;
                section.AddRange(new[] { (-h / 2, -b / 2), (-h / 2, b / 2), (-fy, b / 2), (-fy, tw), (fy, tw), (fy, b / 2),
                    (h / 2, b / 2), (h / 2, -b / 2), (fy, -b / 2), (fy, -tw), (-fy, -tw), (-fy, -b / 2) });
            }
            else
                throw new ArgumentException("Profile not in the catalog: " + beam.Profile.ProfileString);
            var position = beam.Position;
            var dy = (position.Depth == Position.DepthEnum.FRONT ? h / 2 : position.Depth == Position.DepthEnum.BEHIND ? -h / 2 : 0) + position.DepthOffset;
            var dz = (position.Plane == Position.PlaneEnum.RIGHT ? b / 2 : position.Plane == Position.PlaneEnum.LEFT ? -b / 2 : 0) + position.PlaneOffset;
            return Prism(section.Select(s => system.Origin + y * (s.y + dy) + z * (s.z + dz)).ToList(), new Vector(x * new Vector(beam.EndPoint - beam.StartPoint).GetLength()));
        }

        internal static Solid Plate(ContourPlate plate)
        {
            var contour = plate.Contour.ContourPoints.Cast<Point>().ToList();
            var normal = plate.Front ?? Front(contour, new CoordinateSystem());
            var t = PlateSize(plate.Profile.ProfileString)?[0] ?? 0;
            var low = (plate.Position.Depth == Position.DepthEnum.FRONT ? 0 : plate.Position.Depth == Position.DepthEnum.BEHIND ? -t : -t / 2) + plate.Position.DepthOffset;
            return Prism(contour.Select(p => p + normal * low).ToList(), normal * t);
        }

        // The unit normal of a contour, on the +Z (+Y, +X) side of the given work plane; all in global coordinates.
        internal static Vector Front(List<Point> contour, CoordinateSystem workPlane)
        {
            var n = Normal(contour).GetNormal();
            workPlane.Axes(out var x, out var y, out var z);
            var side = Math.Abs(n.Dot(z)) > 1e-6 ? n.Dot(z) : Math.Abs(n.Dot(y)) > 1e-6 ? n.Dot(y) : n.Dot(x);
            return side < 0 ? n * -1 : n;
        }
    }
}
