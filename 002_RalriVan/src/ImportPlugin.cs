/*
 * Registers a plugin, independent of input objects, that opens the RalriVanForm dialog.
 */
namespace RalriVan
{
  using System.Collections.Generic;

  using Tekla.Structures.Plugins;

  [Plugin("PridaNix_XML")]
  [PluginUserInterface("RalriVan.RalriVanForm")]
  [InputObjectDependency(PluginBase.InputObjectDependency.INDEPENDENT)]
  public class ImportPlugin : PluginBase
  {
    public override bool Run(List<InputDefinition> input)
    {
      // Does no model work and reports success; the import is driven from the form.
      return true;
    }

    public override List<InputDefinition> DefineInput()
    {
      return null;
    }
  }
}
