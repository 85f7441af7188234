// Does Tekla Structures' part when the "PridaNix_XML" plug-in is started, and no more: it opens, as a window, the
// dialog that the plug-in names in its PluginUserInterface attribute. TEKLA_MODEL names the open model's folder.
using System;
using System.Windows.Forms;
using Tekla.Structures.Plugins;

namespace RalriVan.Example
{
    internal static class Example
    {
        [STAThread]
        private static void Main()
        {
            var plugin = typeof(ImportPlugin);
            var ui = (PluginUserInterfaceAttribute)Attribute.GetCustomAttribute(plugin, typeof(PluginUserInterfaceAttribute));
            Application.Run((Form)Activator.CreateInstance(plugin.Assembly.GetType(ui.Description, true)));
        }
    }
}
