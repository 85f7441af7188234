/*
 * Turns an AttributeSet into a Tekla C# macro, saves it under the first macro folder, runs it and
 * blocks until it finishes. The macro opens the dialog of the selected object, pushes get_button,
 * switches through jointtab2 to jointtab6 and sets each matching attribute with ValueChange, then
 * pushes modify_button. WriteAndRunMacro finds the folder, asks GetScript for the text and writes
 * the file. GetScript puts per-tab lines from GetScriptLine between a fixed header and footer. The
 * name arrays decide which attributes are written and in what order; any attribute not listed in
 * them is ignored.
 */
namespace RalriVan
{
  using System.Globalization;
  using System.IO;
  using System.Text;
  using System.Threading;

  using Tekla.Structures;
  using Tekla.Structures.Datatype;
  using Tekla.Structures.Model.Operations;

  // ReSharper disable StringLiteralTypo
  // ReSharper disable IdentifierTypo
  // ReSharper disable CommentTypo
  // ReSharper disable UnusedMember.Local
  // ReSharper disable UnusedMember.Global
  // ReSharper disable InconsistentNaming
  // ReSharper disable ConvertToAutoProperty
  internal static class MacroScriptExecuter
  {
    /// <summary>
    /// Names written after switching to jointtab2, in this order; tab3, tab5 and tab6 play the same
    /// role for their tabs.
    /// </summary>
    private static string[] tab2 = new[]
    {
      "DF_B1_C1",
      "DF_B1_C2",
      "DF_B1_C3",
      "DF_B1_C4",
      "DF_B1_C5",
      "DF_B1_C6",
      "DF_B1_S1",
      "DF_B1_S2",
      "DF_B1_S3",
      "DF_B1_T1",
      "DF_B1_T1A",
      "DF_B1_T2",
      "DF_B1_T2A",
      "DF_B1_T2B",
      "DF_B1_T2C",
      "DF_B1_T3",
      "DF_B1_W1",
      "DF_B1_W2",
      "DF_B1_W3",
      "DF_B1_W4",
      "DF_B1_W8",
      "DF_B1_P",
      "DF_B1_N",
      "DF_B1_B",
      "DF_B1_M",
      "DF_B1_screwdin",
      "DF_B1_diameter",
      "DF_B1_SPACING"
    };

    private static string[] tab3 = new[]
    {
      "DF_B1_F1",
      "DF_B1_F2",
      "DF_B1_F3",
      "DF_B1_F4",
      "DF_B1_F5",
      "DF_B1_F6",
      "DF_B1_F7",
      "DF_B1_P1",
      "DF_B1_P2",
      "DF_B1_P3",
      "DF_B1_P4",
      "DF_B1_P5",
      "DF_B1_B1",
      "DF_B1_B2",
      "DF_B1_B3",
      "DF_B1_W5",
      "DF_B1_W6",
      "DF_B1_W7"
    };

    private static string[] tab5 = new[]
    {
      "DF_B2_C1",
      "DF_B2_C2",
      "DF_B2_C3",
      "DF_B2_C4",
      "DF_B2_S1",
      "DF_B2_S2",
      "DF_B2_S3",
      "DF_B2_T3",
      "DF_B2_P",
      "DF_B2_N",
      "DF_B2_B",
      "DF_B2_M",
      "DF_B2_W3",
      "DF_B2_screwdin",
      "DF_B2_diameter",
      "DF_B2_SPACING"
    };

    private static string[] tab6 = new[]
    {
      "DF_B2_F1",
      "DF_B2_F2",
      "DF_B2_F3",
      "DF_B2_F4",
      "DF_B2_F5",
      "DF_B2_F6",
      "DF_B2_F7",
      "DF_B2_P1",
      "DF_B2_P2",
      "DF_B2_P3",
      "DF_B2_P4",
      "DF_B2_P5",
      "DF_B2_B1",
      "DF_B2_B2",
      "DF_B2_B3"
    };

    /// <summary>
    /// Opening of the generated macro, left open inside Run so GetScript can append statements.
    /// MacroFooter must come last to close the method, class and namespace.
    /// </summary>
    private const string MacroHeader = @"
#pragma warning disable 1633 // Unrecognized #pragma directive
#pragma reference ""Tekla.Macros.Akit""
#pragma reference ""Tekla.Macros.Runtime""
#pragma warning restore 1633 // Unrecognized #pragma directive

namespace UserMacros {
    public sealed class Macro {
        [Tekla.Macros.Runtime.MacroEntryPointAttribute()]
        public static void Run(Tekla.Macros.Runtime.IMacroRuntime runtime) {
            Tekla.Macros.Akit.IAkitScriptHost akit = runtime.Get<Tekla.Macros.Akit.IAkitScriptHost>();
            akit.Callback(""acmd_interrupt"", """", ""main_frame"");
            akit.Callback(""acmd_interrupt"", """", ""main_frame"");
            akit.Callback(""acmd_display_selected_object_dialog"", """", ""View_01 window_1"");
            akit.PushButton(""get_button"", ""PridaNix_Conn_1"");";

    /// <summary>
    /// Runs after every value line, then closes the braces that MacroHeader opened.
    /// </summary>
    private const string MacroFooter = @"
             akit.PushButton(""modify_button"", ""PridaNix_Conn_1"");
        }
    }
}";

    internal static void WriteAndRunMacro(AttributeSet attributeSet)
    {
      var modelling = string.Empty;
      // The option may list several folders separated by semicolons; only the first is used.
      TeklaStructuresSettings.GetAdvancedOption("XS_MACRO_DIRECTORY", ref modelling);

      var ix = modelling.IndexOf(';');
      // For example, "C:\m1;C:\m2" gives "C:\m1". With no semicolon (ix -1) or a leading one (ix
      // 0), the whole string is kept.
      var modellingDirectory = ix > 0 ? modelling.Substring(0, ix) : modelling;

      // RunMacro gets this relative path, so it must match the file written below under the
      // folder's "modeling" subfolder.
      const string macroFile = @"hidden\dftemp.cs";

      var script = GetScript(attributeSet);

      var fileName = Path.Combine(modellingDirectory, "modeling", macroFile);
      var directoryName = Path.GetDirectoryName(fileName);
      if (!Directory.Exists(directoryName))
      {
        Directory.CreateDirectory(directoryName);
      }
      File.WriteAllText(fileName, script);

      // Polls every 100 ms so the method returns only after the macro ends; if RunMacro returns
      // false, nothing waits.
      if (Operation.RunMacro(macroFile))
      {
        while (Operation.IsMacroRunning())
        {
          Thread.Sleep(100);
        }
      }
    }

    private static string GetScript(AttributeSet attributeSet)
    {
      var sb = new StringBuilder();

      sb.Append(MacroHeader);

      var names = attributeSet.GetNames();

      // Covers tabs 2 to 6. A TabChange is emitted for each tab, including 4, which has no name
      // array.
      for (var tab = 2; tab < 7; tab++)
      {
        sb.AppendLine(
          string.Format(
            @"akit.TabChange(""PridaNix_Conn_1"", ""DAO#tw_88"", ""jointtab{0}"");",
            tab));

        var parameters = default(string[]);

        switch (tab)
        {
          case 2:
            parameters = tab2;
            break;
          case 3:
            parameters = tab3;
            break;
          case 5:
            parameters = tab5;
            break;
          case 6:
            parameters = tab6;
            break;
        }

        // Tab 4 gets only its TabChange line before the loop moves on.
        if (parameters == null)
        {
          continue;
        }

        foreach (var parameterName in parameters)
        {
          // Only names present in the set are written, in array order.
          if (names.Contains(parameterName))
          {
            var value = attributeSet.GetValue(parameterName);
            sb.AppendLine(GetScriptLine(parameterName, value));
          }
        }
      }

      sb.Append(MacroFooter);

      return sb.ToString();
    }

    private static string GetScriptLine(string name, object value)
    {
      // Doubles go through Distance with invariant culture, so decimals use a dot. Other values
      // get backslashes escaped before quotes, so the text stays a valid C# literal; for example,
      // say "hi" becomes say \"hi\".
      var stringValue = value is double
              ? new Distance((double)value).ToString(NumberFormatInfo.InvariantInfo).Replace(@"""", @"\""")
              : value.ToString().Replace(@"\", @"\\").Replace(@"""", @"\""");
      // Gives, for example, akit.ValueChange("PridaNix_Conn_1", "DF_B1_C1", "<value>");
      var line =
        @"akit.ValueChange(""PridaNix_Conn_1"", """
        + name
        + @""", """
        + stringValue
        + @""");";
      return line;
    }
  }
}
