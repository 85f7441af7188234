/*
 * Runs the whole XML import against a temporary model and checks its outputs. Each test writes a
 * design file, calls ImportTool.ImportFile directly or through the plug-in's dialog, and then
 * checks the status text, the counts in the result, the connections and attributes in the model,
 * and the PridaNixXML.log report in the model folder. Component writes one PridaNixComponent with
 * a column size and numbered beams, each carrying C1 1.25 and Dia 0.875. XmlFile puts these after
 * Header, whose units are inches. The cases cover inserting connections for matching members,
 * updating an existing connection by code, counting mismatches, unreadable files and cancellation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RalriVan;
using Tekla.Structures.Plugins;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace PridaNix.Tests
{
    public class ImportToolTests
    {
        /// <summary>
        /// Inches scales file lengths by 25.4, and R3 gives connection type 1. The attribute checks
        /// below depend on both.
        /// </summary>
        private const string Header = "<?xml version=\"1.0\"?>\n<PridaNix>\n  <GlobalData>\n    <UnitsLength>Inches</UnitsLength>\n"
            + "    <T1MtlGrade>A572-50</T1MtlGrade>\n    <BoltGrade>A325N</BoltGrade>\n    <R8_R3Opt>R3</R8_R3Opt>\n  </GlobalData>\n";

        /// <summary>
        /// Beams are numbered from 1 in the order given. Every beam gets the same C1, Dia and M.
        /// </summary>
        private static string Component(string id, string column, params string[] beams) =>
            "  <PridaNixComponent>\n    <Members>\n      <ID>" + id + "</ID>\n      <ColumnSize>" + column + "</ColumnSize>\n    </Members>\n"
            + string.Concat(beams.Select((b, i) => "    <Beam>\n      <BeamSize>" + b + "</BeamSize>\n      <BeamNumber>" + (i + 1) + "</BeamNumber>\n"
                + "      <PlateThickDims>\n        <C1>1.25</C1>\n      </PlateThickDims>\n      <Bolts>\n        <Dia>0.875</Dia>\n        <M>2</M>\n      </Bolts>\n    </Beam>\n"))
            + "  </PridaNixComponent>\n";

        private static string XmlFile(TestModel model, params string[] components)
        {
            // The file name is fixed, so a second call in the same model overwrites the file.
            var path = Path.Combine(model.Folder, "design.xml");
            File.WriteAllText(path, Header + string.Concat(components) + "</PridaNix>\n");
            return path;
        }

        [Fact]
        public void ImportInsertsConnectionsForMatchingMembersAndAppliesAttributes()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            var right = model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(6000, 0, 3600));
            var left = model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(-6000, 0, 3600));
            var side = model.AddBeam("W16X40", new Point(0, 0, 3600), new Point(0, 6000, 3600));
            // An existing connection with code C1 sits on a separate column at Y 9000 with one
            // W24X76 beam.
            var existing = model.AddConnection(model.AddColumn("W14X90", 0, 9000), "C1", new[] { model.AddBeam("W24X76", new Point(0, 9000, 3600), new Point(6000, 9000, 3600)) });
            // Commits the added members and connection before the import reads the model.
            model.Model.CommitChanges();
            // C1 matches the existing connection by code. C2 has no connection yet, and its two
            // W18X50 beams match right and left at the origin column.
            var file = XmlFile(model, Component("C1", "W14X90", "W24X76"), Component("C2", "W14X90", "W18X50", "W18X50"));

            var result = new ImportTool().ImportFile(file, out var status);

            Assert.Equal("2 components (xml) read. 2 of 2 applied OK in model and 0 with member size warnings. 0 had error. 1 New components successfully inserted in model.", status);
            Assert.Equal(1, result.NewCount);
            var inserted = model.Objects<Connection>().Single(c => c.Code == "C2");
            Assert.Equal(column.Identifier.ID, inserted.GetPrimaryObject().Identifier.ID);
            // The W16X40 side beam is not in C2's beam list, yet it is expected as the third
            // secondary, after right and left.
            Assert.Equal(new[] { right.Identifier.ID, left.Identifier.ID, side.Identifier.ID },
                inserted.GetSecondaryObjects().Cast<Beam>().Select(b => b.Identifier.ID));
            foreach (var connection in new[] { inserted, model.Objects<Connection>().Single(c => c.Identifier.ID == existing.Identifier.ID) })
            {
                double c1 = 0, diameter = 0;
                int type = -1, m = 0;
                string grade = null;
                Assert.True(connection.GetAttribute("DF_B1_C1", ref c1) && connection.GetAttribute("DF_B1_diameter", ref diameter));
                Assert.True(connection.GetAttribute("DF_Conn_Type", ref type) && connection.GetAttribute("DF_B1_M", ref m));
                Assert.True(connection.GetAttribute("B1_T1MtlGrade", ref grade));
                // 1.25 in × 25.4 = 31.75 mm, and Dia 0.875 in × 25.4 = 22.225 mm.
                Assert.Equal(31.75, c1, 6);
                Assert.Equal(22.225, diameter, 6);
                // Type 1 comes from R3, M 2 comes from each beam's Bolts, and the grade comes from
                // T1MtlGrade in GlobalData.
                Assert.Equal((1, 2, "A572-50"), (type, m, grade));
            }
            string joint = null;
            Assert.True(inserted.GetAttribute("Joint_Code", ref joint) && joint == "C2");
            // The model folder's model.txt must record the inserted code.
            Assert.Contains("Code=C2", File.ReadAllText(Path.Combine(model.Folder, "model.txt")));
            var log = File.ReadAllText(Path.Combine(model.Folder, "PridaNixXML.log"));
            Assert.Contains("Reading 2 components from file " + file, log);
            Assert.Contains("1 new components inserted in model", log);
        }

        [Fact]
        public void TheDialogImportsTheChosenFile()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(6000, 0, 3600));
            var file = XmlFile(model, Component("C1", "W14X90", "W18X50"));
            // The dialog's type name is read from the plug-in's PluginUserInterface attribute and
            // created by reflection.
            var ui = (PluginUserInterfaceAttribute)Attribute.GetCustomAttribute(typeof(ImportPlugin), typeof(PluginUserInterfaceAttribute));

            using (var form = (Form)Activator.CreateInstance(typeof(ImportPlugin).Assembly.GetType(ui.Description, true)))
            {
                form.Show();
                form.Controls.Find("fileNameTextBox", true)[0].Text = file;
                ((Button)form.Controls.Find("importButton", true)[0]).PerformClick();
                // Pumps Windows messages until the form reports Enabled again, which the test
                // takes to mean the import has finished.
                do Application.DoEvents(); while (!form.Enabled);

                Assert.Equal("1 components (xml) read. 1 of 1 applied OK in model and 0 with member size warnings. 0 had error. 1 New components successfully inserted in model.",
                    form.Controls.Find("statusLabel", true)[0].Text);

                // A report that cannot be written fails the import.
                var log = Path.Combine(model.Folder, "PridaNixXML.log");
                File.Delete(log);
                // A directory now stands where the log file was, so the report cannot be written.
                Directory.CreateDirectory(log);
                ((Button)form.Controls.Find("importButton", true)[0]).PerformClick();
                do Application.DoEvents(); while (!form.Enabled);

                Assert.StartsWith("Import failed due following reason: ", form.Controls.Find("statusLabel", true)[0].Text);
                // After a failure the report button stays disabled.
                Assert.False(form.Controls.Find("showReportButton", true)[0].Enabled);
            }
            // The connection inserted by the first click remains after the form is disposed.
            Assert.Equal(column.Identifier.ID, model.Objects<Connection>().Single(c => c.Code == "C1").GetPrimaryObject().Identifier.ID);
        }

        [Fact]
        public void ABeamInARotatedColumnsPlaneIsConnected()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            // Rotates the column by 35 degrees about its axis.
            column.Position.RotationOffset = 35;
            column.Modify();
            var angle = 35 * Math.PI / 180;
            // The beam ends 6000 from the column along the 35 degree direction, inside the rotated
            // column's plane.
            model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(6000 * Math.Cos(angle), 6000 * Math.Sin(angle), 3600));

            var result = new ImportTool().ImportFile(XmlFile(model, Component("C1", "W14X90", "W18X50")), out _);

            Assert.Equal(1, result.NewCount);
            Assert.Equal(column.Identifier.ID, model.Objects<Connection>().Single().GetPrimaryObject().Identifier.ID);
        }

        [Fact]
        public void ComponentsNotMatchingByProfileAreNotInserted()
        {
            var model = new TestModel();
            // The column is W14X120, so C1, which asks for W14X90, cannot match by column.
            model.AddColumn("W14X120", 0, 0);
            model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(6000, 0, 3600));
            model.AddBeam("W24X76", new Point(0, 0, 3600), new Point(-6000, 0, 3600));
            // This member lies lower, at Z 3000, and has an empty USER_FIELD_4, unlike the others.
            model.AddMember(Beam.BeamTypeEnum.BEAM, "W18X50", new Point(0, 0, 3000), new Point(0, 6000, 3000), "");
            var file = XmlFile(model, Component("C1", "W14X90", "W18X50"), Component("C2", "W14X120", "W18X50", "W18X50"));

            var result = new ImportTool().ImportFile(file, out _);

            // Nothing is inserted, and no model connection is counted either.
            Assert.Equal((0, 0), (result.NewCount, result.TotalModelCount));
            Assert.Empty(model.Objects<Connection>());
        }

        [Fact]
        public void ModelConnectionsWithoutMatchingCodeAreCounted()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            var beam = model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(6000, 0, 3600));
            // X9 is not in the file, the next connection has an empty code, and the third has code
            // C1 but a W24X76 beam where the file says W18X50.
            model.AddConnection(column, "X9", new[] { beam });
            model.AddConnection(column, "", new[] { beam });
            model.AddConnection(column, "C1", new[] { model.AddBeam("W24X76", new Point(0, 0, 3600), new Point(-6000, 0, 3600)) });
            var file = XmlFile(model, Component("C1", "W14X90", "W18X50"));

            var result = new ImportTool().ImportFile(file, out var status);

            // Each of the three model connections falls into a different failure count, and none
            // is applied OK.
            Assert.Equal((3, 1, 1, 1, 0), (result.TotalModelCount, result.NotInXmlCount, result.NoCodeInModelCount, result.MatchFailuresCount, result.OkCount));
            Assert.Equal("1 components (xml) read. 0 of 3 applied OK in model and 1 with member size warnings. 2 had error.", status);
            var log = File.ReadAllText(Path.Combine(model.Folder, "PridaNixXML.log"));
            Assert.Contains("Imported file doesn't contain connection ID X9 set", log);
            Assert.Contains("Model component do not have any connection code", log);
            Assert.Contains("Beam 1 sizes do not match W24X76 <> W18X50", log);
        }

        [Theory]
        [InlineData("")]
        [InlineData("missing.xml")]
        public void AFileThatCannotBeReadFailsTheImport(string name)
        {
            var model = new TestModel();

            // Covers an empty path and a path to a file that does not exist.
            var result = new ImportTool().ImportFile(name == "" ? "" : Path.Combine(model.Folder, name), out var status);

            // A failed read returns no result, but the report is still written to the model
            // folder.
            Assert.Null(result);
            Assert.StartsWith("Import failed due following reason: ", status);
            Assert.Contains(status, File.ReadAllText(Path.Combine(model.Folder, "PridaNixXML.log")));
        }

        [Fact]
        public void CancelStopsTheImport()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            var beam = model.AddBeam("W18X50", new Point(0, 0, 3600), new Point(6000, 0, 3600));
            model.AddConnection(column, "C1", new[] { beam });
            // Two connections carry code C1 on the same column and beam.
            model.AddConnection(column, "C1", new[] { beam });
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // Cancellation is requested before the import starts.
            worker.CancelAsync();

            new ImportTool { BackgroundWorker = worker }.ImportFile(XmlFile(model, Component("C1", "W14X90", "W18X50")), out var status);

            Assert.Equal("Process was canceled by user!", status);
            Assert.Contains("User canceled the process at:", File.ReadAllText(Path.Combine(model.Folder, "PridaNixXML.log")));
            int m = 0;
            // The second C1 connection never receives DF_B1_M, so it was not reached before the
            // import stopped.
            Assert.False(model.Objects<Connection>()[1].GetAttribute("DF_B1_M", ref m));
        }
    }
}
