// Stand-in for Tekla Structures' Tekla.Structures.Model.Operations: macros are not run, a report is printed.
using System;
using System.IO;

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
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
