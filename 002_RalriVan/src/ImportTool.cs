/*
 * Imports connection data from an XML file into the open Tekla Structures model and writes a log
 * of the run next to the model. ImportFile parses the XML and hands it to ApplyToTeklaModel. That
 * method first collects the existing top-level connections that carry ConnectionName. It then has
 * CustomInsertComponent build candidate column–beam joints from tagged beams and insert a
 * connection for each one whose profiles match an XML component. Every connection is then checked
 * against the XML entry with the same code, and its attributes are written from that entry.
 * Progress and cancellation go through the optional BackgroundWorker, and cancelling throws
 * CanceledByUser, which ImportFile turns into a status message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace RalriVan
{
    public class ImportTool
    {
        /// <summary>
        /// Connections are found and created under this name; CollectModelComponents ignores any
        /// connection whose Name differs.
        /// </summary>
        private const string ConnectionName = "PridaNix_Conn";

        /// <summary>
        /// Optional; when null, or when it does not report progress, no progress is sent and
        /// cancellation is never checked.
        /// </summary>
        public BackgroundWorker BackgroundWorker { get; set; }

        public string LogFilePath
        {
            // A new Model is queried on each read, so the path follows whichever model is open at
            // the time. When GetInfo returns null, the log falls back to the root of drive C.
            get
            {
                var model = new Model();
                var info = model.GetInfo();
                var path = (info != null) ? info.ModelPath : @"C:\";
                return Path.Combine(path, "PridaNixXML.log");
            }
        }

        /// <summary>
        /// Runs the whole import and always assigns statusText. The log is written on success, on
        /// cancellation and on any other exception. In the two failure paths the returned result is
        /// null unless the failure came after ApplyToTeklaModel had already returned.
        /// </summary>
        public ImportResult ImportFile(string pathName, out string statusText)
        {
            ImportResult result = null;
            var logFileBuilder = new StringBuilder();
            try
            {
                logFileBuilder.AppendLine("PridaNix XML import started at: " + DateTime.Now.ToShortDateString() + " " +
                                          DateTime.Now.ToLongTimeString());
                logFileBuilder.AppendLine();

                var importFile = new ImportModel.XmlImportFile();
                importFile.ImportFile(pathName);
                // Must run after the file is read and before any attributes are applied, since
                // ApplyParameters passes GlobalData into every SetAttributes call.
                importFile.GlobalData.SetDimFactorAndDefaultGrades();

                logFileBuilder.AppendLine(string.Format("Reading {0} components from file {1}",
                                                        importFile.Components.Count, pathName));

                result = ApplyToTeklaModel(importFile, logFileBuilder);

                WriteLogFile(logFileBuilder);
                // NotOkCount covers only components missing from the XML or lacking a code;
                // components with size warnings are reported separately.
                statusText = (string.Format("{0} components (xml) read. {1} of {2} applied OK in model and {3} with member size warnings. {4} had error.", result.TotalXmlCount, result.OkCount, result.TotalModelCount, result.MatchFailuresCount, result.NotOkCount));
                statusText = (result.NewCount > 0) ? statusText + string.Format(" {0} New components successfully inserted in model.", result.NewCount) : statusText;
                statusText = (result.FailedNewCount > 0) ? statusText + string.Format(" {0} components failed insertion in model.", result.FailedNewCount) : statusText;

                return result;
            }
            catch (CanceledByUser)
            {
                statusText = "Process was canceled by user!";
                logFileBuilder.AppendLine("-----------------------------");
                logFileBuilder.AppendLine("User canceled the process at: " + DateTime.Now.ToLongTimeString());

                WriteLogFile(logFileBuilder);

                return result;
            }
            catch (Exception e)
            {
                statusText = "Import failed due following reason: " + e.Message;
                logFileBuilder.AppendLine("-----------------------------");
                logFileBuilder.AppendLine(statusText);

                WriteLogFile(logFileBuilder);

                return result;
            }
        }

        /// <summary>
        /// Appends the summary counts, listing insertion counts only when they are non-zero.
        /// </summary>
        private static void WriteLogFileFooter(StringBuilder logFileBuilder, ImportResult result)
        {
            logFileBuilder.AppendLine();
            if (result.NewCount > 0)
            {
                logFileBuilder.AppendLine(string.Format("{0} new components inserted in model", result.NewCount));
            }
            if (result.FailedNewCount > 0)
            {
                logFileBuilder.AppendLine(string.Format("{0} components failed insertion in model", result.FailedNewCount));
            }
            logFileBuilder.AppendLine(string.Format("{0} components read from XML file", result.TotalXmlCount));
            logFileBuilder.AppendLine(string.Format("{0} components found from model", result.TotalModelCount));
            logFileBuilder.AppendLine(string.Format("{0} components successfully applied properties", result.OkCount));
            logFileBuilder.AppendLine(string.Format("{0} components have some none matching member sizes",
                                                    result.MatchFailuresCount));
            logFileBuilder.AppendLine(string.Format("{0} components not existing in XML file",
                                                    result.NotInXmlCount));
            logFileBuilder.AppendLine(string.Format("{0} components in the model doesn't have connection code",
                                                    result.NoCodeInModelCount));

            logFileBuilder.AppendLine();
            logFileBuilder.AppendLine("PridaNix XML import finished at: " + DateTime.Now.ToShortDateString() + " " +
                                      DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Re-selects the connection by its identifier so that the current model object is
        /// modified. It returns silently if the object is no longer a Connection. At most the first
        /// two XML beams are used. For beam index 0, global data goes in with the tag "B1" and beam
        /// data with the prefix "DF_B1_", and index 1 uses "B2" and "DF_B2_". All values collect in
        /// one AttributeSet, which is then written in a single call.
        /// </summary>
        private static void ApplyParameters(ComponentInfo modelComponent, ImportModel.GlobalData globalData,
                                            ImportModel.PridaNixComponent importComponent)
        {
            var model = new Model();
            var connection = model.SelectModelObject(modelComponent.Connection.Identifier) as Connection;
            if (connection == null)
                return;

            var attrSet = new AttributeSet();

            for (int beamno = 0; beamno < importComponent.Beams.Count && beamno < 2; ++beamno)
            {
                if (beamno < 2)
                {
                    globalData.SetAttributes(attrSet, String.Format("B{0}", beamno + 1));
                    // Member attributes are written once for each beam handled, into the same set.
                    importComponent.Members.SetAttributes(attrSet, globalData);
                }

                var beam = importComponent.Beams[beamno];
                var prefix = String.Format("DF_B{0}_", (beamno + 1));
                beam.SetAttributes(attrSet, prefix, globalData);
            }

            ModifyConnection(connection, attrSet);
        }

        /// <summary>
        /// Copies only int, double and string values onto the connection; a value of any other type
        /// is skipped. Modify then commits the changed attributes to the object.
        /// </summary>
        private static void ModifyConnection(Connection connection, AttributeSet attributeSet)
        {
            foreach (var key in attributeSet.GetNames())
            {
                var value = attributeSet.GetValue(key);
                if (value is int)
                {
                    connection.SetAttribute(key, (int) value);
                }
                else if (value is double)
                {
                    connection.SetAttribute(key, (double) value);
                }
                else if (value is string)
                {
                    connection.SetAttribute(key, value.ToString());
                }
            }

            connection.Modify();
        }

        /// <summary>
        /// Compares profile strings by exact string equality. The column is checked first, then
        /// each XML beam against the model beam with the same index. XML beams beyond the model's
        /// beam count are reported as missing, and extra model beams are not checked. Returns true
        /// only when no warning was produced. Example: XML beams [A, B] against model beams [A, C]
        /// gives one "Beam 2 sizes do not match" line and false.
        /// </summary>
        private static bool CheckMemberMatching(ComponentInfo modelComponent,
                                                ImportModel.PridaNixComponent importComponent,
                                                out string warnings)
        {
            var warningBuilder = new StringBuilder();

            if (modelComponent.Column.Size != importComponent.Members.ColumnSize)
            {
                warningBuilder.AppendLine(string.Format("   Column sizes do not match {0} <> {1} GUID:{2}",
                                                        modelComponent.Column.Size, importComponent.Members.ColumnSize,
                                                        modelComponent.Column.Guid));
            }

            for (var beamno = 0; beamno < importComponent.Beams.Count; ++beamno)
            {
                if (beamno >= modelComponent.Beams.Count)
                {
                    warningBuilder.AppendLine(string.Format("   Model component doesn't have beam {0} GUID:{1}",
                                                            beamno + 1, modelComponent.Guid));
                    continue;
                }
                if (modelComponent.Beams[beamno].Size != importComponent.Beams[beamno].BeamSize)
                {
                    warningBuilder.AppendLine(string.Format("   Beam {0} sizes do not match {1} <> {2} GUID:{3} ",
                                                            beamno + 1, modelComponent.Beams[beamno].Size,
                                                            importComponent.Beams[beamno].BeamSize,
                                                            modelComponent.Beams[beamno].Guid));
                }
            }

            warnings = warningBuilder.ToString();

            return String.IsNullOrEmpty(warnings);
        }

        private void WriteLogFile(StringBuilder logFileBuilder)
        {
            // StreamWriter with a path overwrites the file, so each run replaces the previous log.
            using (var sw = new StreamWriter(LogFilePath))
            {
                sw.Write(logFileBuilder.ToString());
            }
        }

        /// <summary>
        /// Finds column–beam joints that have no connection yet, matches them to XML components by
        /// profile, inserts a connection for each match and appends it to modelComponents. The same
        /// list is returned.
        /// </summary>
        private IList<ComponentInfo> CustomInsertComponent(IList<ComponentInfo> modelComponents,
                                                           ImportModel.XmlImportFile importFile, out ImportResult result)
        {
            var model = new Model();
            // The result object starts here, and ApplyToTeklaModel keeps adding to it.
            result = new ImportResult { TotalXmlCount = importFile.Components.Count, NewCount = 0, FailedNewCount = 0 };

            var allBeams = model.GetModelObjectSelector().GetAllObjectsWithType(ModelObject.ModelObjectEnum.BEAM);
            var columns = new List<Beam>();
            var beams = new List<Beam>();

            while (allBeams.MoveNext())
            {
                var beam = allBeams.Current as Beam;
                // Only parts whose USER_FIELD_4 report property is "DF" take part. Those whose
                // Type is COLUMN become columns, those whose Type is BEAM become beams, and all
                // other parts are ignored.
                var userField4 = "";
                beam.GetReportProperty("USER_FIELD_4", ref userField4);
                if (beam.Type.ToString() == "COLUMN" && userField4 == "DF")
                {
                    columns.Add(beam);
                }

                else if (beam.Type.ToString() == "BEAM" && userField4 == "DF")
                {
                    beams.Add(beam);
                }
            }

            var virtualComponentInfos = new List<VirtualComponentInfo>();

            // Each column is handled in two passes. The first pass groups in-plane beams into
            // candidate joints, and the second adds out-of-plane beams to joints that already
            // exist.
            foreach (var column in columns)
            {
                var line = new LineSegment(column.StartPoint, column.EndPoint);

                foreach (var item in beams)
                {
                    // Skips a beam that is already a secondary of an existing connection on this
                    // same column, so an existing joint is never inserted twice.
                    if (modelComponents.Where(x => x.Column.Guid.ToString() == column.Identifier.GUID.ToString()
                                            && x.Beams.Any(y => y.Guid.ToString() == item.Identifier.GUID.ToString())).Count() < 1)
                    {

                        var columnCs = column.GetCoordinateSystem();
                        var beamCs = item.GetCoordinateSystem();
                        // The beam counts as in-plane when the Z part of the cross product between
                        // the column's local Y axis and the beam's local X axis is below 0.00001.
                        var cross = columnCs.AxisY.Cross(beamCs.AxisX);
                        var inPlane = Math.Abs(cross.Z) < 0.00001;
                        if (inPlane)
                        {
                            // The start point is tested first, and the end point only when the
                            // start is not within 0.1 of the column segment. A beam therefore
                            // joins at most one candidate per column.
                            if (Distance.PointToLineSegment(item.StartPoint, line) < 0.1)
                            {
                                // Beams whose touching ends lie within 0.1 of an existing
                                // candidate's connection point share that candidate. A candidate
                                // keeps at most two primary beams, and a third beam at the same
                                // point is dropped.
                                var existingComponent = virtualComponentInfos.FirstOrDefault(item1 => Distance.PointToPoint(item1.CxnPoint, item.StartPoint) <= 0.1);
                                if (existingComponent != null)
                                {
                                    if (existingComponent.PrimBeams.Count < 2)
                                        existingComponent.PrimBeams.Add(item);
                                }
                                else
                                {
                                    // The first beam at a point opens a new candidate. Its
                                    // touching end becomes CxnPoint, the reference for later
                                    // beams.
                                    var virtualComponentInfo = new VirtualComponentInfo();
                                    virtualComponentInfo.Column = column;
                                    virtualComponentInfo.PrimBeams.Add(item);
                                    virtualComponentInfo.CxnPoint = item.StartPoint;
                                    virtualComponentInfos.Add(virtualComponentInfo);
                                }
                            }
                            else if (Distance.PointToLineSegment(item.EndPoint, line) < 0.1)
                            {
                                var existingComponent = virtualComponentInfos.FirstOrDefault(item1 => Distance.PointToPoint(item1.CxnPoint, item.EndPoint) <= 0.1);
                                if (existingComponent != null)
                                {
                                    if (existingComponent.PrimBeams.Count < 2)
                                        existingComponent.PrimBeams.Add(item);
                                }
                                else
                                {
                                    var virtualComponentInfo = new VirtualComponentInfo();
                                    virtualComponentInfo.Column = column;
                                    virtualComponentInfo.PrimBeams.Add(item);
                                    virtualComponentInfo.CxnPoint = item.EndPoint;
                                    virtualComponentInfos.Add(virtualComponentInfo);
                                }
                            }

                        }

                    }
                }

                // Shear beams use a much tighter tolerance of 0.00001. They are only added to a
                // candidate that already exists at that point, never start one, and are capped at
                // two per candidate.
                foreach (var item in beams)
                {
                    if (modelComponents.Where(x => x.Column.Guid.ToString() == column.Identifier.GUID.ToString()
                                            && x.Beams.Any(y => y.Guid.ToString() == item.Identifier.GUID.ToString())).Count() < 1)
                    {
                        var columnCs = column.GetCoordinateSystem();
                        var beamCs = item.GetCoordinateSystem();
                        var cross = columnCs.AxisY.Cross(beamCs.AxisX);
                        var inPlane = Math.Abs(cross.Z) < 0.00001;
                        if (!inPlane)

                        {
                            if (Distance.PointToLineSegment(item.StartPoint, line) < 0.00001)
                            {
                                var existingComponent = virtualComponentInfos.FirstOrDefault(item1 => Distance.PointToPoint(item1.CxnPoint, item.StartPoint) <= 0.00001);
                                if (existingComponent != null)
                                {
                                    if (existingComponent.ShearBeams.Count < 2)
                                        existingComponent.ShearBeams.Add(item);
                                }

                            }
                            else if (Distance.PointToLineSegment(item.EndPoint, line) < 0.00001)
                            {
                                var existingComponent = virtualComponentInfos.FirstOrDefault(item1 => Distance.PointToPoint(item1.CxnPoint, item.EndPoint) <= 0.00001);
                                if (existingComponent != null)
                                {
                                    if (existingComponent.ShearBeams.Count < 2)
                                        existingComponent.ShearBeams.Add(item);
                                }

                            }

                        }

                    }
                }
            }

            var matchedComponents = new Dictionary<VirtualComponentInfo, ImportModel.PridaNixComponent>();

            // oneBeams is materialized with ToList because multi-beam candidates that find no
            // match are split and appended to it below. The other three queries are deferred and
            // are evaluated when they are enumerated.
            var oneBeams = virtualComponentInfos.Where(x => x.PrimBeams.Count == 1).ToList();
            var multipleBeams = virtualComponentInfos.Where(x => x.PrimBeams.Count > 1);
            var componentsWithMultipleBeams = importFile.Components.Where(x => x.Beams.Count > 1);
            var componentsWithOneBeam = importFile.Components.Where(x => x.Beams.Count == 1);

            // A multi-beam candidate matches the first XML component with more than one beam whose
            // column size equals the model column profile and whose distinct beam sizes include
            // every distinct model beam size.
            foreach (var item in multipleBeams)
            {
                ImportModel.PridaNixComponent matchComponent = null;

                foreach (var componentWithBeams in componentsWithMultipleBeams)
                {
                    var columnSize = componentWithBeams.Members.ColumnSize;
                    var modelColumnSize = item.Column.Profile.ProfileString.ToString();
                    if (columnSize.Equals(modelColumnSize))
                    {
                        var modelBeamSizes = item.PrimBeams.Select(x => x.Profile.ProfileString.ToString()).Distinct().ToList();
                        var componentBeamSizes = componentWithBeams.Beams.Select(x => x.BeamSize.ToString()).Distinct().ToList();

                        if (componentBeamSizes.Intersect(modelBeamSizes).Count() == modelBeamSizes.Count())
                        {
                            matchComponent = componentWithBeams;

                            // Reverses the two primary beams when the first distinct sizes differ,
                            // so their order follows the XML beam order. Example: model [A, B]
                            // against XML [B, A] becomes [B, A].
                            if (modelBeamSizes[0] != componentBeamSizes[0])
                                item.PrimBeams.Reverse();

                            break;


                        }


                    }

                }
                // When no multi-beam component fits, each primary beam becomes its own single-beam
                // candidate. Each keeps the column, the connection point and the shear beams, and
                // then tries the single-beam matching below.
                if (matchComponent == null)
                {
                    foreach (var item1 in item.PrimBeams)
                    {
                        var virtualComponentInfo = new VirtualComponentInfo();
                        virtualComponentInfo.Column = item.Column;
                        virtualComponentInfo.PrimBeams.Add(item1);
                        // The candidates share the same ShearBeams list instance rather than a
                        // copy.
                        virtualComponentInfo.ShearBeams = item.ShearBeams;
                        virtualComponentInfo.CxnPoint = item.CxnPoint;
                        oneBeams.Add(virtualComponentInfo);
                    }
                }
                else
                {
                    matchedComponents.Add(item, matchComponent);
                }



            }
            // Single-beam candidates need an XML component with exactly one beam, the same column
            // size and that beam's size. The first such component wins, and a candidate with no
            // match is dropped without a log entry.
            foreach (var item in oneBeams)
            {
                ImportModel.PridaNixComponent matchComponent = null;

                foreach (var componentWithBeams in componentsWithOneBeam)
                {
                    var columnSize = componentWithBeams.Members.ColumnSize;
                    var modelColumnSize = item.Column.Profile.ProfileString.ToString();
                    if (columnSize.Equals(modelColumnSize))
                    {
                        var modelBeamSizes = item.PrimBeams.Select(x => x.Profile.ProfileString.ToString()).ToList();
                        var componentBeamSizes = componentWithBeams.Beams.Select(x => x.BeamSize.ToString()).ToList();

                        if (componentBeamSizes.Intersect(modelBeamSizes).Count() == modelBeamSizes.Count())
                        {
                            matchComponent = componentWithBeams;
                            break;


                        }


                    }

                }
                if (matchComponent != null)
                {
                    matchedComponents.Add(item, matchComponent);
                }


            }

            // Each insertion is counted as new or failed. Successful ones join modelComponents, so
            // ApplyToTeklaModel also checks them and applies their parameters.
            foreach (var item in matchedComponents)
            {
                var componentInfo = AddComponent(item.Key, item.Value);
                if (componentInfo == null)
                {
                    result.FailedNewCount++;
                }
                else
                {
                    result.NewCount++;
                    modelComponents.Add(componentInfo);
                }

                // Commits after every insertion attempt, before the next candidate is handled.
                model.CommitChanges();
            }

            return modelComponents;
        }

        /// <summary>
        /// Builds and inserts one connection with the column as primary part. The primary beams
        /// come first in the secondary list and the shear beams follow. The XML member ID is stored
        /// as the connection Code and as the Joint_Code attribute, which is how ApplyToTeklaModel
        /// later finds the XML entry again. Returns null when Insert fails.
        /// </summary>
        private ComponentInfo AddComponent(VirtualComponentInfo virtComp, ImportModel.PridaNixComponent match)
        {
            Connection connection = new Connection();
            connection.Name = ConnectionName;
            connection.Number = -100000;

            // Loads the "standard" attribute file before the explicit settings below, so those
            // settings take precedence over it.
            connection.LoadAttributesFromFile("standard");

            connection.UpVector = new Vector(0, 0, 1000);
            connection.PositionType = Tekla.Structures.PositionTypeEnum.COLLISION_PLANE;
            connection.AutoDirectionType = Tekla.Structures.AutoDirectionTypeEnum.AUTODIR_BASIC;
            connection.SetPrimaryObject(virtComp.Column);
            ArrayList secondaries = new ArrayList();
            secondaries.AddRange(virtComp.PrimBeams);
            // The constructor always creates ShearBeams, but the property has a public setter, so
            // the list may have been replaced.
            if (virtComp.ShearBeams != null)
            {
                secondaries.AddRange(virtComp.ShearBeams);
            }
            connection.SetSecondaryObjects(secondaries);
            connection.Class = -1;
            connection.Code = match.Members.ID;
            connection.SetAttribute("Joint_Code", match.Members.ID);
            connection.SetAttribute("group_no", -1);

            if (connection.Insert())
                return new ComponentInfo(connection);

            return null;
        }

        /// <summary>
        /// Inserted connections are checked together with existing ones, and then every connection
        /// is processed in list order. Parameters are applied even when the member sizes do not
        /// match, and in that case the warnings are also logged. A single CommitChanges with an
        /// undo label closes the pass, followed by the log footer.
        /// </summary>
        private ImportResult ApplyToTeklaModel(ImportModel.XmlImportFile importFile, StringBuilder logFileBuilder)
        {
            var modelComponents = CollectModelComponents();

            ImportResult result;

            modelComponents = CustomInsertComponent(modelComponents, importFile, out result);

            var totalCount = modelComponents.Count;
            // Reports about twenty times over the run. Example: 45 components give 45 / 20 = 2, so
            // a report goes out after every second one. Fewer than 20 give 0, which Math.Max
            // raises to 1.
            int reportInterval = Math.Max(1, totalCount / 20);

            foreach (var modelComponent in modelComponents)
            {
                result.TotalModelCount++;
                if (string.IsNullOrEmpty(modelComponent.Code))
                {
                    result.NoCodeInModelCount++;
                    logFileBuilder.AppendLine(string.Format("Model component do not have any connection code (GUID:{0})",
                                                            modelComponent.Guid));
                    continue;
                }
                // The first XML component whose Members.ID equals the connection code is used, and
                // any later component with the same ID is ignored.
                var importComponent = importFile.Components.FirstOrDefault(item => item.Members.ID == modelComponent.Connection.Code);
                if (importComponent != null)
                {
                    string warnings;
                    if (CheckMemberMatching(modelComponent, importComponent, out warnings))
                        result.OkCount++;
                    else
                    {
                        result.MatchFailuresCount++;
                        logFileBuilder.AppendLine(string.Format("Model component with code {0} have following issues (GUID:{1})", modelComponent.Code, modelComponent.Guid));
                        logFileBuilder.AppendLine(warnings);
                    }


                    ApplyParameters(modelComponent, importFile.GlobalData, importComponent);
                }
                else
                {
                    result.NotInXmlCount++;

                    logFileBuilder.AppendLine(string.Format("Imported file doesn't contain connection ID {0} set (GUID:{1})",
                                                            modelComponent.Code,
                                                            modelComponent.Connection.Identifier.GUID));
                }

                // Cancellation is checked only at these reporting steps, so up to reportInterval -
                // 1 more components may be processed after a cancel request.
                if (result.TotalModelCount % reportInterval == 0 && BackgroundWorker != null &&
                    BackgroundWorker.WorkerReportsProgress)
                {
                    if (BackgroundWorker.CancellationPending)
                        throw new CanceledByUser();

                    // Integer percentage. Example: 4 of 45 gives 400 / 45 = 8.
                    var percentage = 100 * result.TotalModelCount / totalCount;
                    BackgroundWorker.ReportProgress(percentage,
                                                    string.Format("Applying imported attributes {0} of {1}",
                                                                  result.TotalModelCount, totalCount));

                }
            }

            // Not reached when cancellation throws, so changes applied before the cancel are not
            // committed with this label.
            new Model().CommitChanges("PridaNix XML Import");

            WriteLogFileFooter(logFileBuilder, result);

            return result;
        }

        /// <summary>
        /// Collects every connection named ConnectionName that is not nested inside another
        /// component. Progress is reported at 0 percent after every tenth match, and cancellation
        /// is checked only at those points.
        /// </summary>
        private IList<ComponentInfo> CollectModelComponents()
        {
            if (BackgroundWorker != null && BackgroundWorker.WorkerReportsProgress)
            {
                BackgroundWorker.ReportProgress(0, "Fetching connections in the model");
            }

            var model = new Model();

            var allConnections = model.GetModelObjectSelector().GetAllObjectsWithType(ModelObject.ModelObjectEnum.CONNECTION);
            var connectionsFound = new List<ComponentInfo>();

            while (allConnections.MoveNext())
            {
                var parent = allConnections.Current.GetFatherComponent();
                if (parent != null)
                    continue;
                var connection = allConnections.Current as Connection;
                if (connection != null && connection.Name == ConnectionName)
                {
                    connectionsFound.Add(new ComponentInfo(connection));
                    if (connectionsFound.Count % 10 == 0 && BackgroundWorker != null &&
                        BackgroundWorker.WorkerReportsProgress)
                    {
                        if (BackgroundWorker.CancellationPending)
                            throw new CanceledByUser();

                        BackgroundWorker.ReportProgress(0, string.Format("Fetching {0} connections in the model",
                                                                         connectionsFound.Count));
                    }
                }
            }

            return connectionsFound;
        }

        /// <summary>
        /// Holds a connection's code, primary part and secondary parts as read at construction.
        /// Later changes to the connection are not reflected, except Guid, which reads the live
        /// identifier.
        /// </summary>
        public class ComponentInfo
        {
            public ComponentInfo(Connection connection)
            {
                Connection = connection;
                Code = connection.Code;
                Column = new BeamInfo(connection.GetPrimaryObject() as Part);
                Beams = new List<BeamInfo>();

                var secBeams = connection.GetSecondaryObjects();
                // Secondary objects are read in the order the connection returns them, and
                // CheckMemberMatching compares them index by index with the XML beams.
                foreach (var beam in secBeams)
                {
                    Beams.Add(new BeamInfo(beam as Part));
                }
            }

            public Connection Connection { get; private set; }
            public string Code { get; set; }
            public BeamInfo Column { get; set; }
            public IList<BeamInfo> Beams { get; private set; }

            public Guid Guid
            {
                get { return Connection.Identifier.GUID; }
            }
        }

        /// <summary>
        /// A joint found by geometry that has no connection yet. CxnPoint is the beam end that lies
        /// on the column, and other beams are grouped against it.
        /// </summary>
        public class VirtualComponentInfo
        {
            public VirtualComponentInfo()
            {
                PrimBeams = new List<Beam>();
                ShearBeams = new List<Beam>();
            }
            public Beam Column { get; set; }

            public List<Beam> PrimBeams { get; set; }
            public List<Beam> ShearBeams { get; set; }

            public Point CxnPoint { get; set; }
        }

        /// <summary>
        /// Holds only the part GUID and its profile string, which CheckMemberMatching compares by
        /// exact equality with the XML sizes.
        /// </summary>
        public class BeamInfo
        {
            public BeamInfo(Part beamPart)
            {
                Guid = beamPart.Identifier.GUID;
                Size = beamPart.Profile.ProfileString;
            }

            public Guid Guid { get; set; }
            public string Size { get; set; }
        }

        public class ImportResult
        {
            public int NewCount { get; set; }
            public int FailedNewCount { get; set; }
            public int TotalXmlCount { get; set; }
            public int TotalModelCount { get; set; }
            public int OkCount { get; set; }
            public int NotInXmlCount { get; set; }
            public int NoCodeInModelCount { get; set; }
            public int MatchFailuresCount { get; set; }
            /// <summary>
            /// Covers components missing from the XML and those without a code; MatchFailuresCount
            /// is not included.
            /// </summary>
            public int NotOkCount
            {
                get { return NotInXmlCount + NoCodeInModelCount; }
            }
        }

        /// <summary>
        /// Thrown from the progress points in ApplyToTeklaModel and CollectModelComponents, and
        /// caught by ImportFile to end the import with a cancel message.
        /// </summary>
        public class CanceledByUser : Exception
        {
            public CanceledByUser()
                : base("Process canceled by user")
            {
            }
        }
    }
}
