/*
 * Maps a fastener diameter to an edge distance: the diameter is rounded to a whole number of
 * AiscTables.Millimeters(0, 1, 8) steps, which picks a fixed table value, with a linear formula
 * for larger sizes.
 */
namespace WelriVo.Common
{
    public class PridanixCustomTables
    {
        public static double GetEdgeDistance(double diameter)
        {
            // Adding 0.5 before the int cast rounds to the nearest step count for non-negative
            // input; 5.6 steps becomes 6.1, then case 6.
            switch ((int) (diameter/AiscTables.Millimeters(0, 1, 8) + 0.5))
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    return AiscTables.Millimeters(0, 7, 8);
                case 5:
                    return AiscTables.Millimeters(1, 0, 0);
                case 6:
                    return AiscTables.Millimeters(1, 1, 8);
                case 7:
                    return AiscTables.Millimeters(1, 1, 4);
                case 8:
                    return AiscTables.Millimeters(1, 3, 8);
                case 9:
                    return AiscTables.Millimeters(1, 5, 8);
                case 10:
                    return AiscTables.Millimeters(1, 3, 4);
                // Counts above 10 (and negative ones) use the formula, so 12 steps gives 1.25 × 12
                // + 1 = 16 steps.
                default:
                    return 1.25*diameter + AiscTables.Millimeters(0, 1, 8);
            }
        }
        
    }
}
