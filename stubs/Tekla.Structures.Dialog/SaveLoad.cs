// Stand-in for Tekla Structures' dialog controls (Tekla.Structures.Dialog.UIControls): the save / load bar of a
// plug-in dialog, whose attribute files are the host's; plain here.
using System.Windows.Forms;

namespace Tekla.Structures.Dialog.UIControls
{
    /// <summary>
    /// An empty control here, so only the property values are kept; the Tekla control shows the bar
    /// for loading and saving attribute files.
    /// </summary>
    public class SaveLoad : UserControl
    {
        public enum HelpFileTypeEnum { General, UserDefined }

        public HelpFileTypeEnum HelpFileType { get; set; }
        public string HelpKeyword { get; set; }
        public string HelpUrl { get; set; }
        public string SaveAsText { get; set; }
        public string UserDefinedHelpFilePath { get; set; }
    }
}
