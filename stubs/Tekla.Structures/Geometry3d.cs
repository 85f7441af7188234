// Stand-in for Tekla Structures' Tekla.Structures.Geometry3d: real vector math, written from the project's calls.
using System;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public double X, Y, Z;

        public Point() { }
        public Point(double x, double y, double z = 0) { X = x; Y = y; Z = z; }
        public Point(Point p) : this(p.X, p.Y, p.Z) { }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point operator *(Point a, double k) => new Point(a.X * k, a.Y * k, a.Z * k);

        public void Translate(double x, double y, double z) { X += x; Y += y; Z += z; }

        public override string ToString() => $"({X:0.###}, {Y:0.###}, {Z:0.###})";
    }

    public class Vector : Point
    {
        public Vector() { }
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(Point p) : base(p) { }

        public static Vector operator +(Vector a, Vector b) => new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector operator -(Vector a, Vector b) => new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector operator *(Vector a, double k) => new Vector(a.X * k, a.Y * k, a.Z * k);
        public static Vector operator *(double k, Vector a) => a * k;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double Dot(Vector v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector Cross(Vector v) => new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);


        public double GetAngleBetween(Vector v)
        {
            var l = GetLength() * v.GetLength();
            return l == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, Dot(v) / l)));
        }

        public double Normalize()
        {
            var l = GetLength();
            if (l > 0) { X /= l; Y /= l; Z /= l; }
            return l > 0 ? 1 : 0;
        }

        public Vector GetNormal()
        {
            var v = new Vector(this);
            v.Normalize();
            return v;
        }
    }

    public class LineSegment
    {
        public Point Point1, Point2;

        public LineSegment(Point p1, Point p2) { Point1 = p1; Point2 = p2; }

    }

    public class Line
    {
        public Point Origin;
        public Vector Direction;

        public Line(Point p1, Point p2) { Origin = new Point(p1); Direction = new Vector(p2 - p1); }
        public Line(Point origin, Vector direction) { Origin = new Point(origin); Direction = new Vector(direction); }
        public Line(LineSegment segment) : this(segment.Point1, segment.Point2) { }
    }

    public class CoordinateSystem
    {
        public Point Origin;
        public Vector AxisX, AxisY;

        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }
        public CoordinateSystem(Point origin, Vector axisX, Vector axisY) { Origin = origin; AxisX = axisX; AxisY = axisY; }

        // Unit axes of the system; Y made square to X, Z = X x Y.
        internal void Axes(out Vector x, out Vector y, out Vector z)
        {
            x = AxisX.GetNormal();
            y = new Vector(AxisY - x * x.Dot(AxisY)).GetNormal();
            z = x.Cross(y);
        }

        // Coordinates in this system of a point given in the parent system, and back.
        internal Point ToLocal(Point p)
        {
            Axes(out var x, out var y, out var z);
            var d = new Vector(p - Origin);
            return new Point(d.Dot(x), d.Dot(y), d.Dot(z));
        }

        internal Point ToParent(Point p)
        {
            Axes(out var x, out var y, out var z);
            return Origin + x * p.X + y * p.Y + z * p.Z;
        }
    }

    public class GeometricPlane
    {
        public Point Origin;
        public Vector Normal;

        public GeometricPlane(Point origin, Vector normal) { Origin = origin; Normal = normal; }
        public GeometricPlane(Point origin, Vector axisX, Vector axisY) : this(origin, axisX.Cross(axisY)) { }

    }

    public class AABB
    {
        public Point MinPoint, MaxPoint;

        public AABB(Point minPoint, Point maxPoint) { MinPoint = minPoint; MaxPoint = maxPoint; }

    }

    // Where lines and planes meet; null where nothing meets (parallel).
    public static class Intersection
    {
        private const double Epsilon = 1e-9;

        public static Point LineToPlane(Line line, GeometricPlane plane)
        {
            if (line == null || plane == null)
                return null;
            var n = plane.Normal.GetNormal();
            var d = line.Direction.GetNormal();
            var dn = d.Dot(n);
            if (Math.Abs(dn) < Epsilon)
                return null;
            return line.Origin + d * (new Vector(plane.Origin - line.Origin).Dot(n) / dn);
        }

        public static Point LineSegmentToPlane(LineSegment segment, GeometricPlane plane)
        {
            var p = LineToPlane(new Line(segment), plane);
            return p != null && Distance.PointToLineSegment(p, segment) < 1e-6 ? p : null;
        }

        public static Line PlaneToPlane(GeometricPlane plane1, GeometricPlane plane2)
        {
            if (plane1 == null || plane2 == null)
                return null;
            var n1 = plane1.Normal.GetNormal();
            var n2 = plane2.Normal.GetNormal();
            var direction = n1.Cross(n2);
            var l2 = direction.Dot(direction);
            if (l2 < Epsilon)
                return null;
            double d1 = n1.Dot(new Vector(plane1.Origin)), d2 = n2.Dot(new Vector(plane2.Origin));
            var origin = (n2.Cross(direction) * d1 + direction.Cross(n1) * d2) * (1 / l2);
            return new Line(origin, direction.GetNormal());
        }

        // The shortest segment between two lines, from the first to the second.
        public static LineSegment LineToLine(Line line1, Line line2)
        {
            var d1 = line1.Direction.GetNormal();
            var d2 = line2.Direction.GetNormal();
            var w = new Vector(line1.Origin - line2.Origin);
            double b = d1.Dot(d2), d = d1.Dot(w), e = d2.Dot(w), denominator = 1 - b * b;
            if (denominator < Epsilon)
                return null;
            double s = (b * e - d) / denominator, t = (e - b * d) / denominator;
            return new LineSegment(line1.Origin + d1 * s, line2.Origin + d2 * t);
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point a, Point b) => new Vector(a - b).GetLength();

        public static double PointToLine(Point p, Line line)
        {
            var d = line.Direction.GetNormal();
            var w = new Vector(p - line.Origin);
            return new Vector(w - d * w.Dot(d)).GetLength();
        }

        public static double PointToLineSegment(Point p, LineSegment s)
        {
            var d = new Vector(s.Point2 - s.Point1);
            var l2 = d.Dot(d);
            var t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, new Vector(p - s.Point1).Dot(d) / l2));
            return PointToPoint(p, s.Point1 + d * t);
        }
    }
}
