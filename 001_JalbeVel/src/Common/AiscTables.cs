/*
 * Converts between inches and millimeters and looks up bolt hole and slot sizes, in millimeters,
 * for a nominal bolt diameter. GetHoleSize picks one of four table methods by hole type. Each
 * table method walks inch-based diameter bands in ascending order and uses the first band whose
 * upper bound, widened by a sixteenth of an inch, is above the bolt diameter. Band bounds and
 * sizes are built from inch fractions with Millimeters, so a metric diameter close to an inch size
 * falls into that size's band.
 */
using System;

namespace WelriVo.Common;

public static class AiscTables
{
    public const double OneInch = 25.4;

    private const double OneSixteenth = OneInch / 16;
    /// <summary>
    /// Tolerance added to each band bound, so a bolt slightly above a listed inch size still uses
    /// that size's row; for example, the 1/2 in band takes diameters below 12.7 + 1.5875 = 14.2875
    /// mm.
    /// </summary>
    private const double BoltSizeEpsilon = OneSixteenth;

    /// <summary>
    /// Rounds up to the next multiple of 1/fraction inch. With the default eighths, 30 mm gives an
    /// increment of 3.175; 30 / 3.175 = 9.45 rounds up to 10, so the result is 31.75 mm.
    /// </summary>
    public static double RoundUp(double dim, int fraction = 8)
    {
        var increment = OneInch / fraction;
        return Math.Ceiling(dim / increment) * increment;
    }

    public static double Inches(this double millimeters) => millimeters / OneInch;

    /// <summary>
    /// Returns whole inches plus an optional fraction. The fraction is added only when both of its
    /// parts are positive, so Millimeters(1, 0, 0) is 25.4 and Millimeters(0, 3, 16) is 4.7625.
    /// </summary>
    public static double Millimeters(int inches, int fractionAbove, int fractionBelow)
    {
        var mm = inches * OneInch;
        if (fractionBelow > 0 && fractionAbove > 0)
        {
            mm += fractionAbove * OneInch / fractionBelow;
        }

        return mm;
    }

    public enum HoleType
    {
        Standard,
        Oversize,
        ShortSlot,
        LongSlot,
        LongSlotParallelToEdge
    }

    /// <summary>
    /// Table J3.3M in AISC 360-16
    /// All parameters are in millimeters
    /// </summary>
    /// <param name="holeType">enum Standard, Oversize, ShortSlot, LongSlot, LongSlotParallelToEdge</param>
    /// <param name="boltDiameter">The nominal bolt diameter in millimeters</param>
    /// <param name="slotLength">The standard (normal) length of a slot, perpendicular to the load if the slot is longer than it is wide.</param>
    /// <returns>The standard (normal) diameter of a bolt hole.</returns>
    public static double GetHoleSize(HoleType holeType, double boltDiameter, out double slotLength)
    {
        // For Standard and Oversize holes, the out slot length equals the returned round hole
        // diameter. Both long-slot types share one table.
        switch (holeType)
        {
            case HoleType.Standard:
                return GetTableJ33Standard(boltDiameter, out slotLength);
            case HoleType.Oversize:
                return GetTableJ33Oversize(boltDiameter, out slotLength);
            case HoleType.ShortSlot:
                return GetTableJ33ShortSlot(boltDiameter, out slotLength);
            case HoleType.LongSlot:
            case HoleType.LongSlotParallelToEdge:
                return GetTableJ33LongSlot(boltDiameter, out slotLength); ;
            default:
                // A value outside the enum throws instead of falling back to a size.
                throw new ArgumentOutOfRangeException(nameof(holeType), holeType, null);
        }
    }

    private static double GetTableJ33Standard(double boltDiameter, out double slotLength)
    {
        // Bolts below 1 in minus the tolerance (23.8125 mm) get 1/16 in clearance, and larger
        // bolts get 1/8 in. An M20 bolt gives 20 + 1.5875 = 21.5875 mm.
        if (boltDiameter < OneInch - BoltSizeEpsilon)
        {
            slotLength = boltDiameter + OneSixteenth;
            return slotLength;
        }
        slotLength = boltDiameter + Millimeters(0, 1, 8);
        return slotLength;
    }

    private static double GetTableJ33Oversize(double boltDiameter, out double slotLength)
    {
        // Clearance grows by band: 1/8 in below 14.2875 mm, 3/16 in below 23.8125 mm, 1/4 in below
        // 26.9875 mm, and 5/16 in above that. An M22 bolt gives 22 + 4.7625 = 26.7625 mm.
        if (boltDiameter < Millimeters(0, 1, 2) + BoltSizeEpsilon)
        {
            slotLength = boltDiameter + Millimeters(0, 1, 8);
            return slotLength;
        }

        if (boltDiameter < Millimeters(0, 7, 8) + BoltSizeEpsilon)
        {
            slotLength = boltDiameter + Millimeters(0, 3, 16);
            return slotLength;
        }

        if (boltDiameter < OneInch + BoltSizeEpsilon)
        {
            slotLength = boltDiameter + Millimeters(0, 1, 4);
            return slotLength;
        }

        slotLength = boltDiameter + Millimeters(0, 5, 16);
        return slotLength;
    }

    /// <summary>
    /// Returns the slot width and puts the slot length in the out parameter. Up to the 1 in band,
    /// both are fixed table values whatever the exact diameter; above it, both follow the diameter.
    /// </summary>
    private static double GetTableJ33ShortSlot(double boltDiameter, out double slotLength)
    {
        if (boltDiameter < Millimeters(0, 1, 2) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(0, 11, 16);
            return Millimeters(0, 9, 16);
        }
        if (boltDiameter < Millimeters(0, 5, 8) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(0, 7, 8);
            return Millimeters(0, 11, 16);
        }
        if (boltDiameter < Millimeters(0, 3, 4) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(1, 0, 0);
            return Millimeters(0, 13, 16);
        }
        if (boltDiameter < Millimeters(0, 7, 8) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(1, 1, 8);
            return Millimeters(0, 15, 16);
        }
        if (boltDiameter < Millimeters(1, 0, 0) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(1, 5, 16);
            return Millimeters(1, 1, 8);
        }

        // Above 26.9875 mm the width is d + 1/8 in and the length is d + 3/8 in, so a 30 mm bolt
        // gives a slot 33.175 mm wide and 39.525 mm long.
        slotLength = boltDiameter + Millimeters(0, 3, 8);
        return boltDiameter + Millimeters(0, 1, 8);
    }

    /// <summary>
    /// Uses the same bands and widths as the short-slot table, but with longer fixed slot lengths.
    /// </summary>
    private static double GetTableJ33LongSlot(double boltDiameter, out double slotLength)
    {
        if (boltDiameter < Millimeters(0, 1, 2) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(1, 1, 4);
            return Millimeters(0, 9, 16);
        }
        if (boltDiameter < Millimeters(0, 5, 8) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(1, 9, 16);
            return Millimeters(0, 11, 16);
        }
        if (boltDiameter < Millimeters(0, 3, 4) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(1, 7, 8);
            return Millimeters(0, 13, 16);
        }
        if (boltDiameter < Millimeters(0, 7, 8) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(2, 3, 16);
            return Millimeters(0, 15, 16);
        }
        if (boltDiameter < Millimeters(1, 0, 0) + BoltSizeEpsilon)
        {
            slotLength = Millimeters(2, 1, 2);
            return Millimeters(1, 1, 8);
        }

        // Above the last band the length is 2.5 times the diameter, so a 30 mm bolt gives a slot
        // 75 mm long and 33.175 mm wide.
        slotLength = 2.5 * boltDiameter;
        return boltDiameter + Millimeters(0, 1, 8);
    }
}
