// Stand-in for Tekla Structures' Tekla.Structures.Model.Operations: macros are not run, a report is printed.
using System;
using System.IO;

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        // Joins two plates into one bent plate; the two become its parts.
        public static BentPlate CreateBentPlateByParts(Part part1, Part part2, double radius)
        {
            // The radius is not used in this stub; in Tekla Structures it sets the bend radius.
            if (part1 == null || part2 == null)
                return null;
            var bentPlate = new BentPlate { Name = part1.Name, Class = part1.Class, Finish = part1.Finish };
            bentPlate.Profile.ProfileString = part1.Profile.ProfileString;
            bentPlate.Material.MaterialString = part1.Material.MaterialString;
            bentPlate.Parts.Add(part1.Global().Copy(Store.Plane.ToLocal));
            bentPlate.Parts.Add(part2.Global().Copy(Store.Plane.ToLocal));
            if (!bentPlate.Insert())
                return null;
            part1.Delete();
            part2.Delete();
            return bentPlate;
        }

        public static bool RunMacro(string fileName) => false;

        public static bool IsMacroRunning() => false;

        public static bool DisplayReport(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            Console.WriteLine(File.ReadAllText(fileName));
            return true;
        }
    }
}
