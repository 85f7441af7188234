// Stand-in for Tekla Structures' dialog base (Tekla.Structures.Dialog): a plain WinForms form whose controls are
// tied to plug-in attributes by name through structuresExtender. The host's part (handing the values to the plug-in
// on Apply) is not here.
using System;
using System.Windows.Forms;

namespace Tekla.Structures.Dialog
{
    public class StructuresExtender
    {
        /// <summary>
        /// The extender records nothing here, so no control is bound to an attribute, unlike Tekla
        /// Structures, where these names bind controls to plug-in attributes.
        /// </summary>
        public void SetAttributeName(object control, string name) { }

        public void SetAttributeTypeName(object control, string typeName) { }

        public void SetBindPropertyName(object control, string propertyName) { }
    }

    public class Localization
    {
        // Texts are shown as written; the host's translations are not here.
        public string GetText(string text) => text;
    }

    public class PluginFormBase : Form
    {
        protected StructuresExtender structuresExtender = new StructuresExtender();
        private readonly Localization localization = new Localization();

        public Localization Localization => localization;

        public void Apply() { }

        public T GetAttributeValue<T>(Control control) => (T)Convert.ChangeType(control.Text, typeof(T));

        public void SetAttributeValue(Control control, object value)
        {
            control.Text = Convert.ToString(value);
        }
    }

    public static class ProfileConversion
    {
        // Profiles are named in one unit here: the name is the same in every unit.
        public static bool ConvertFromCurrentUnits(string profile, ref string profileInCurrentUnits)
        {
            profileInCurrentUnits = profile;
            return true;
        }
    }

    // The host's progress window: a bar and a Cancel button.
    public class TeklaProgressBar : Form
    {
        private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top };
        private readonly Button cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Bottom };

        public TeklaProgressBar(string text)
        {
            Text = text;
            Width = 400;
            Height = 110;
            Controls.Add(bar);
            Controls.Add(cancelButton);
            cancelButton.Click += (sender, args) => CancelClicked?.Invoke(this, args);
        }

        public event EventHandler CancelClicked;

        public int Value
        {
            get => bar.Value;
            set => bar.Value = value;
        }
    }
}
