/*
 * Extension helpers for Tekla model objects: a property-by-property copy of a bolt array, checks
 * that swap unset-attribute markers for defaults, a probe for where a line crosses a solid, a beam
 * midpoint, a plane offset, and conversions between global points and a coordinate system's local
 * frame. The coordinate helpers normalise the axes they use, so local coordinates are in model
 * length units whatever the lengths of AxisX and AxisY.
 */
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace WelriVo.Common;

public static class Extensions
{
    /// <summary>
    /// Builds a new BoltArray with the template's settings. The two points, the Position block and
    /// both offsets are created as new objects, so moving the copy's points or changing its offsets
    /// leaves the template's unchanged.
    /// </summary>
    public static BoltArray Clone(this BoltArray boltTemplate)
    {
        var bolt = new BoltArray
        {
            FirstPosition = new Point(boltTemplate.FirstPosition),
            SecondPosition = new Point(boltTemplate.SecondPosition),
            Position = new Position
            {
                Depth = boltTemplate.Position.Depth,
                DepthOffset = boltTemplate.Position.DepthOffset,
                Plane = boltTemplate.Position.Plane,
                PlaneOffset = boltTemplate.Position.PlaneOffset,
                Rotation = boltTemplate.Position.Rotation,
                RotationOffset = boltTemplate.Position.RotationOffset
            },
            BoltSize = boltTemplate.BoltSize,
            BoltStandard = boltTemplate.BoltStandard,
            Tolerance = boltTemplate.Tolerance,
            ExtraLength = boltTemplate.ExtraLength,
            Bolt = boltTemplate.Bolt,
            Washer1 = boltTemplate.Washer1,
            Washer2 = boltTemplate.Washer2,
            Washer3 = boltTemplate.Washer3,
            Nut1 = boltTemplate.Nut1,
            Nut2 = boltTemplate.Nut2,
            BoltType = boltTemplate.BoltType,
            ThreadInMaterial = boltTemplate.ThreadInMaterial,
            CutLength = boltTemplate.CutLength,
            SlottedHoleX = boltTemplate.SlottedHoleX,
            SlottedHoleY = boltTemplate.SlottedHoleY,
            HoleType = boltTemplate.HoleType,
            Hole1 = boltTemplate.Hole1,
            Hole2 = boltTemplate.Hole2,
            Hole3 = boltTemplate.Hole3,
            Hole4 = boltTemplate.Hole4,
            Hole5 = boltTemplate.Hole5,
            RotateSlots = boltTemplate.RotateSlots,
            StartPointOffset = new Offset
            {
                Dx = boltTemplate.StartPointOffset.Dx,
                Dy = boltTemplate.StartPointOffset.Dy,
                Dz = boltTemplate.StartPointOffset.Dz
            },
            EndPointOffset = new Offset
            {
                Dx = boltTemplate.EndPointOffset.Dx,
                Dy = boltTemplate.EndPointOffset.Dy,
                Dz = boltTemplate.EndPointOffset.Dz
            }
        };
        return bolt;
    }

    /// <summary>
    /// A double equal to int.MinValue (-2147483648) is treated as unset and replaced by the
    /// default. Any other value, zero included, is returned unchanged.
    /// </summary>
    public static double ValueOrDefault(this double doubleAttribute, double defaultValue)
        => doubleAttribute.Equals(-2147483648.0) ? defaultValue : doubleAttribute;

    /// <summary>
    /// Applies the same rule to ints, with int.MinValue as the unset marker.
    /// </summary>
    public static int ValueOrDefault(this int intAttribute, int defaultValue)
        => intAttribute.Equals(int.MinValue) ? defaultValue : intAttribute;

    /// <summary>
    /// A string counts as unset when it is null or empty.
    /// </summary>
    public static string ValueOrDefault(this string stringAttribute, string defaultValue)
        => string.IsNullOrEmpty(stringAttribute) ? defaultValue : stringAttribute;

    /// <summary>
    /// Uses the same markers as the ValueOrDefault overloads, so both sets of checks agree.
    /// </summary>
    public static bool IsDefault(this double doubleAttribute)
        => doubleAttribute.Equals(-2147483648.0);

    public static bool IsDefault(this int intAttribute)
        => intAttribute.Equals(int.MinValue);

    public static bool IsDefault(this string stringAttribute)
        => string.IsNullOrEmpty(stringAttribute);

    public static IList<Point> GetInterSections(this Solid solid, Point origin, Vector direction)
    {
        // Probes the segment from origin - direction to origin + direction, so the length of
        // direction sets how far on each side of origin the solid is searched. Each returned item
        // is cast to Point.
        var results = solid.Intersect(origin - direction, origin + direction);
        var intersections = new List<Point>();
        foreach (var result in results)
        {
            intersections.Add((Point)result);
        }
        return intersections;
    }

    /// <summary>
    /// Averages the start and end points: a start of (0,0,0) and an end of (6000,0,0) give
    /// (3000,0,0).
    /// </summary>
    public static Point Middle(this Beam beam) => 0.5 * new Vector(beam.StartPoint + beam.EndPoint);

    /// <summary>
    /// Returns a plane parallel to this one with the origin offset in the direction shown by the normal.
    /// </summary>
    /// <param name="plane">Unit normal vector.</param>
    /// <param name="offset">Distance along the plane's normal.</param>
    /// <returns>Plane offset in the direction of the plane's normal.</returns>
    public static GeometricPlane Offset(this GeometricPlane plane, double offset)
        => new(
            plane.Origin + offset * plane.Normal.GetNormal(),
            plane.Normal);

    public static Vector UnitX(this CoordinateSystem csys) => csys.AxisX.GetNormal();
    public static Vector UnitY(this CoordinateSystem csys) => csys.AxisY.GetNormal();
    /// <summary>
    /// Z comes from the cross product of X and Y, which gives a right-handed frame. It is
    /// perpendicular to both axes even when AxisX and AxisY are not perpendicular to each other.
    /// </summary>
    public static Vector UnitZ(this CoordinateSystem csys) => csys.AxisX.Cross(csys.AxisY).GetNormal();

    /// <summary>
    /// Adds the unit axes, scaled by the local coordinates, to Origin. Local (100, 0, 0) lands 100
    /// units along AxisX from Origin, whatever the length of AxisX.
    /// </summary>
    public static Point FromLocal(this CoordinateSystem csys, Point localPoint)
        => csys.Origin + localPoint.X * csys.AxisX.GetNormal()
                       + localPoint.Y * csys.AxisY.GetNormal()
                       + localPoint.Z * UnitZ(csys);

    /// <summary>
    /// Projects the offset from Origin onto the same unit axes that FromLocal uses, so the two
    /// methods are inverses when AxisX and AxisY are perpendicular.
    /// </summary>
    public static Point ToLocal(this CoordinateSystem csys, Point point)
    {
        var delta = new Vector(point - csys.Origin);
        return new Point(
            csys.AxisX.GetNormal().Dot(delta),
            csys.AxisY.GetNormal().Dot(delta),
            UnitZ(csys).Dot(delta));
    }
}
