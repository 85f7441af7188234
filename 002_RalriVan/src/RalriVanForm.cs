/*
 * Dialog for choosing a PridaNix XML file and importing it. Browse fills the file name box, which
 * is bound to the FileName plugin attribute. Import runs ImportTool.ImportFile on a
 * BackgroundWorker while a progress bar shows progress and offers cancel. The form stays disabled
 * until the worker completes, and Show report then opens the tool's log file.
 */
namespace RalriVan
{
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Windows.Forms;

  using Tekla.Structures.Dialog;
  using Tekla.Structures.Model;
  using Tekla.Structures.Model.Operations;

  public class RalriVanForm : PluginFormBase
  {
    private OpenFileDialog openFileDialog1;
    private Button BrowseButton;
    private Label label1;
    private TextBox fileNameTextBox;
    private Tekla.Structures.Dialog.UIControls.SaveLoad saveLoadBar;
    private Label statusLabel;
    private Button importButton;
    private Button closeButton;
    private Button showReportButton;

    /// <summary>
    /// A single tool serves the form's whole lifetime, so Show report reads LogFilePath from the
    /// same instance that ran the last import.
    /// </summary>
    private readonly ImportTool importTool = new ImportTool();

    private System.ComponentModel.IContainer components = null;

    public RalriVanForm()
    {
      this.InitializeComponent();

      this.openFileDialog1.Filter = "PridaNix XML file (*.xml)|*.xml";

      this.Load += (sender, args) =>
        this.statusLabel.Text = "Choose PridaNix XML file and click import";
    }

    private void ImportButton_Click(object sender, EventArgs e)
    {
      // Pushes the dialog values first, then disables the form so no second import can start while
      // the worker runs.
      this.Apply();
      this.Enabled = false;

      var statusText = string.Empty;

      var worker = new BackgroundWorker
      {
        WorkerReportsProgress = true,
        WorkerSupportsCancellation = true
      };
      // The tool gets the worker so its reports reach ProgressChanged, which expects a string
      // UserState and a percentage.
      this.importTool.BackgroundWorker = worker;

      var progressBar = new TeklaProgressBar("Processing, please wait ...");
      progressBar.CancelClicked +=
        (sender1, args) =>
        {
          // Only requests a stop; the bar stays open until RunWorkerCompleted closes it.
          worker.CancelAsync();
          progressBar.Text = this.Localization.GetText("Stopping the process, please wait...");
        };

      worker.ProgressChanged +=
        (o, args) =>
        {
          this.statusLabel.Text = args.UserState as string;
          progressBar.Value = args.ProgressPercentage;
        };

      worker.DoWork +=
        (o, args) =>
          this.importTool.ImportFile(
            this.GetAttributeValue<string>(this.fileNameTextBox),
            out statusText);

      worker.RunWorkerCompleted +=
        (o, args) =>
        {
          this.Enabled = true;
          // An exception from ImportFile arrives as args.Error; it replaces the status text and
          // leaves Show report disabled.
          this.statusLabel.Text = args.Error != null ? "Import failed due following reason: " + args.Error.Message : statusText;
          this.showReportButton.Enabled = args.Error == null;
          progressBar.Close();
          progressBar.Dispose();
        };

      progressBar.Show();

      worker.RunWorkerAsync();
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void BrowseButton_Click(object sender, EventArgs e)
    {
      var initialFileName = this.GetAttributeValue<string>(this.fileNameTextBox);
      // With no file chosen yet, the dialog starts in the open model's folder. Otherwise it starts
      // in the chosen file's folder with that file preselected.
      if (string.IsNullOrEmpty(initialFileName))
      {
        var model = new Model();
        var mi = model.GetInfo();
        if (mi != null)
        {
          this.openFileDialog1.InitialDirectory = mi.ModelPath;
          this.openFileDialog1.FileName = string.Empty;
        }
      }
      else
      {
        this.openFileDialog1.InitialDirectory = Path.GetDirectoryName(initialFileName);
        this.openFileDialog1.FileName = Path.GetFileName(initialFileName);
      }

      if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)
      {
        this.SetAttributeValue(this.fileNameTextBox, this.openFileDialog1.FileName);
      }
    }

    private void ShowReportButton_Click(object sender, EventArgs e)
    {
      Operation.DisplayReport(this.importTool.LogFilePath);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(RalriVanForm));
      this.openFileDialog1 = new OpenFileDialog();
      this.BrowseButton = new Button();
      this.label1 = new Label();
      this.fileNameTextBox = new TextBox();
      this.saveLoadBar = new Tekla.Structures.Dialog.UIControls.SaveLoad();
      this.statusLabel = new Label();
      this.importButton = new Button();
      this.closeButton = new Button();
      this.showReportButton = new Button();
      this.SuspendLayout();
      // 
      // openFileDialog1
      // 
      this.openFileDialog1.FileName = "openFileDialog1";
      // 
      // BrowseButton
      // 
      this.structuresExtender.SetAttributeName(this.BrowseButton, null);
      this.structuresExtender.SetAttributeTypeName(this.BrowseButton, null);
      this.structuresExtender.SetBindPropertyName(this.BrowseButton, null);
      this.BrowseButton.Location = new System.Drawing.Point(567, 67);
      this.BrowseButton.Margin = new Padding(4);
      this.BrowseButton.Name = "BrowseButton";
      this.BrowseButton.Size = new System.Drawing.Size(28, 22);
      this.BrowseButton.TabIndex = 28;
      this.BrowseButton.Text = "...";
      this.BrowseButton.UseVisualStyleBackColor = true;
      this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
      // 
      // label1
      // 
      this.structuresExtender.SetAttributeName(this.label1, null);
      this.structuresExtender.SetAttributeTypeName(this.label1, null);
      this.label1.AutoSize = true;
      this.structuresExtender.SetBindPropertyName(this.label1, null);
      this.label1.Location = new System.Drawing.Point(10, 47);
      this.label1.Margin = new Padding(4, 0, 4, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(52, 13);
      this.label1.TabIndex = 27;
      this.label1.Text = "Import file";
      // 
      // fileNameTextBox
      // 
      this.structuresExtender.SetAttributeName(this.fileNameTextBox, "FileName");
      this.structuresExtender.SetAttributeTypeName(this.fileNameTextBox, "String");
      this.structuresExtender.SetBindPropertyName(this.fileNameTextBox, null);
      this.fileNameTextBox.Location = new System.Drawing.Point(13, 67);
      this.fileNameTextBox.Margin = new Padding(4);
      this.fileNameTextBox.Name = "fileNameTextBox";
      this.fileNameTextBox.Size = new System.Drawing.Size(546, 20);
      this.fileNameTextBox.TabIndex = 26;
      // 
      // saveLoadBar
      // 
      this.structuresExtender.SetAttributeName(this.saveLoadBar, null);
      this.structuresExtender.SetAttributeTypeName(this.saveLoadBar, null);
      this.saveLoadBar.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.structuresExtender.SetBindPropertyName(this.saveLoadBar, null);
      this.saveLoadBar.Dock = DockStyle.Top;
      this.saveLoadBar.HelpFileType = Tekla.Structures.Dialog.UIControls.SaveLoad.HelpFileTypeEnum.General;
      this.saveLoadBar.HelpKeyword = "";
      this.saveLoadBar.HelpUrl = "";
      this.saveLoadBar.Location = new System.Drawing.Point(0, 0);
      this.saveLoadBar.Margin = new Padding(8, 7, 8, 7);
      this.saveLoadBar.Name = "saveLoadBar";
      this.saveLoadBar.SaveAsText = "";
      this.saveLoadBar.Size = new System.Drawing.Size(746, 40);
      this.saveLoadBar.TabIndex = 25;
      this.saveLoadBar.UserDefinedHelpFilePath = null;
      // 
      // statusLabel
      // 
      this.structuresExtender.SetAttributeName(this.statusLabel, null);
      this.structuresExtender.SetAttributeTypeName(this.statusLabel, null);
      this.statusLabel.AutoSize = true;
      this.structuresExtender.SetBindPropertyName(this.statusLabel, null);
      this.statusLabel.Location = new System.Drawing.Point(13, 101);
      this.statusLabel.Margin = new Padding(4, 0, 4, 0);
      this.statusLabel.Name = "statusLabel";
      this.statusLabel.Size = new System.Drawing.Size(127, 13);
      this.statusLabel.TabIndex = 31;
      this.statusLabel.Text = "Status text comes here ...";
      // 
      // importButton
      // 
      this.structuresExtender.SetAttributeName(this.importButton, null);
      this.structuresExtender.SetAttributeTypeName(this.importButton, null);
      this.structuresExtender.SetBindPropertyName(this.importButton, null);
      this.importButton.Location = new System.Drawing.Point(13, 144);
      this.importButton.Margin = new Padding(4);
      this.importButton.Name = "importButton";
      this.importButton.Size = new System.Drawing.Size(119, 27);
      this.importButton.TabIndex = 30;
      this.importButton.Text = "Import";
      this.importButton.UseVisualStyleBackColor = true;
      this.importButton.Click += new System.EventHandler(this.ImportButton_Click);
      // 
      // closeButton
      // 
      this.structuresExtender.SetAttributeName(this.closeButton, null);
      this.structuresExtender.SetAttributeTypeName(this.closeButton, null);
      this.structuresExtender.SetBindPropertyName(this.closeButton, null);
      this.closeButton.Location = new System.Drawing.Point(514, 144);
      this.closeButton.Margin = new Padding(4);
      this.closeButton.Name = "closeButton";
      this.closeButton.Size = new System.Drawing.Size(119, 27);
      this.closeButton.TabIndex = 29;
      this.closeButton.Text = "Close";
      this.closeButton.UseVisualStyleBackColor = true;
      this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
      // 
      // showReportButton
      // 
      this.structuresExtender.SetAttributeName(this.showReportButton, null);
      this.structuresExtender.SetAttributeTypeName(this.showReportButton, null);
      this.structuresExtender.SetBindPropertyName(this.showReportButton, null);
      this.showReportButton.Location = new System.Drawing.Point(140, 144);
      this.showReportButton.Margin = new Padding(4);
      this.showReportButton.Name = "showReportButton";
      this.showReportButton.Size = new System.Drawing.Size(119, 27);
      this.showReportButton.TabIndex = 32;
      this.showReportButton.Text = "Show report ...";
      this.showReportButton.UseVisualStyleBackColor = true;
      this.showReportButton.Click += new System.EventHandler(this.ShowReportButton_Click);
      // 
      // RalriVanForm
      // 
      this.structuresExtender.SetAttributeName(this, null);
      this.structuresExtender.SetAttributeTypeName(this, null);
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.structuresExtender.SetBindPropertyName(this, null);
      this.ClientSize = new System.Drawing.Size(746, 217);
      this.Controls.Add(this.showReportButton);
      this.Controls.Add(this.statusLabel);
      this.Controls.Add(this.importButton);
      this.Controls.Add(this.closeButton);
      this.Controls.Add(this.BrowseButton);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.fileNameTextBox);
      this.Controls.Add(this.saveLoadBar);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Margin = new Padding(4);
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(862, 423);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(762, 256);
      this.Name = "RalriVanForm";
      this.Text = "PridaNix XML Import";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
