// Stand-in for Tekla Structures' Tekla.Structures namespace: the host is not here. The open model is the folder
// named by the environment variable TEKLA_MODEL; unset, Tekla Structures is not running.
using System;
using System.IO;
using System.Windows.Forms;

namespace Tekla.Structures
{
    public class Identifier
    {
        public int ID;
        public Guid GUID = Guid.Empty;

        public Identifier() { }
        public Identifier(int id) { ID = id; }
    }

    public enum PositionTypeEnum { COLLISION_PLANE, MIDDLE_PLANE, GUSSET_PLANE, BOX_PLANE, FITTING_PLANE }

    public enum AutoDirectionTypeEnum { AUTODIR_NA, AUTODIR_BASIC, AUTODIR_DETAIL, AUTODIR_PRIMARY_X, AUTODIR_GLOBAL_Z }

    public static class TeklaStructures
    {
        internal static string ModelFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("TEKLA_MODEL");
                return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? null : Path.GetFullPath(folder);
            }
        }

        public static bool IsRunning => ModelFolder != null;

        // The host's main window; there is none here.
        public static IWin32Window MainWindow => null;

        public static bool Connect() => IsRunning;

        public static void Disconnect() { }
    }

    public static class TeklaStructuresSettings
    {
        // Advanced options live in the host's settings, which are not here.
        public static bool GetAdvancedOption(string name, ref string value) => false;
    }
}
