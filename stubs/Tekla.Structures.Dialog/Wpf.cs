// Stand-in for Tekla Structures' WPF dialog API (Tekla.Structures.Dialog, .UIControls): plain WPF controls, so that a
// plug-in's window compiles. The host's catalogs and attribute files are not here; WPF does not run under Mono.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Tekla.Structures.Dialog
{
    // Ties a view model's property to the plug-in attribute of that name.
    [AttributeUsage(AttributeTargets.Property)]
    public class StructuresDialogAttribute : Attribute
    {
        public StructuresDialogAttribute(string attributeName, Type attributeType)
        {
            AttributeName = attributeName;
            AttributeType = attributeType;
        }

        public string AttributeName { get; }
        public Type AttributeType { get; }
    }

    public class PluginWindowBase : Window
    {
        // Apply, Modify and Get pass values between the dialog and the host's selected connection, which is not here.
        public void Apply() { }
        public void Modify() { }
        public void Get() { }
        public void ToggleSelection() { }
    }
}

namespace Tekla.Structures.Dialog.UIControls
{
    public class WpfOkApplyModifyGetOnOffCancel : StackPanel
    {
        public WpfOkApplyModifyGetOnOffCancel()
        {
            Orientation = Orientation.Horizontal;
            Add("OK", () => OkClicked);
            Add("Apply", () => ApplyClicked);
            Add("Modify", () => ModifyClicked);
            Add("Get", () => GetClicked);
            Add("On/Off", () => OnOffClicked);
            Add("Cancel", () => CancelClicked);
        }

        private void Add(string text, Func<EventHandler> handler)
        {
            var button = new Button { Content = text };
            button.Click += (sender, args) => handler()?.Invoke(this, EventArgs.Empty);
            Children.Add(button);
        }

        public event EventHandler OkClicked, ApplyClicked, ModifyClicked, GetClicked, OnOffClicked, CancelClicked;
    }

    public class WpfBoltCatalogStandard : ComboBox
    {
        // The bolt sizes of the selected standard: the host's bolt catalog, which is not here.
        public List<double> BoltSizes { get; } = new List<double>();
    }

    public class WpfBoltCatalogSize : ComboBox { }

    public class WpfMaterialCatalog : Button
    {
        public WpfMaterialCatalog()
        {
            Content = "...";
            Click += (sender, args) =>
            {
                SelectClicked?.Invoke(this, EventArgs.Empty);
                SelectionDone?.Invoke(this, EventArgs.Empty);
            };
        }

        public string SelectedMaterial { get; set; }

        public event EventHandler SelectClicked, SelectionDone;
    }
}
