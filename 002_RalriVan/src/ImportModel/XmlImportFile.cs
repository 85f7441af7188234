/*
 * Reads a project XML file into plain objects and later writes their values as named attributes
 * onto an AttributeSet. XmlImportFile walks the reader and fills ProjectData, GlobalData and one
 * PridaNixComponent per component element, each holding Members and a list of Beam objects. Values
 * are matched to properties by reflection on the element name. The length-unit scale lives in the
 * static GlobalData.DimFactor, which every SetAttributes method multiplies dimensions by.
 * SetDimFactorAndDefaultGrades must therefore run after import and before any SetAttributes call;
 * otherwise DimFactor is still 0 and every scaled attribute comes out 0.
 */
using System.Collections.Generic;

namespace RalriVan.ImportModel
{
    /// <summary>
    /// Groups one beam's dimension blocks, and fans out attribute writing to each block under a
    /// shared key prefix.
    /// </summary>
    public class Beam
    {
        public Beam()
        {
            Welds = new Welds();
            PlateThickDims = new PlateThickDims();
            // PlateThickDims gets the same Welds instance as the beam rather than a copy. Welds
            // from the file are filled into that instance in place, so both references stay in
            // step. Assigning a new object to Beam.Welds later would break the link.
            PlateThickDims.Welds = Welds;
            Bolts = new Bolts();
            TopPlateDims = new TopPlateDims();
            FusePlateDims = new FusePlateDims();
            ShearTabDims = new ShearTabDims();
            BeamEndDims = new BeamEndDims();
        }

        public string BeamSize { get; set; }
        public int BeamNumber { get; set; }
        public PlateThickDims PlateThickDims { get; set; }
        public Welds Welds { get; set; }
        public Bolts Bolts { get; set; }
        public TopPlateDims TopPlateDims { get; set; }
        public FusePlateDims FusePlateDims { get; set; }
        public ShearTabDims ShearTabDims { get; set; }
        public BeamEndDims BeamEndDims { get; set; }

        /// <summary>
        /// Each block prepends prefix to its own keys, so "DF_B1_" plus "W1" gives "DF_B1_W1".
        /// BeamSize should already be read before this call, because it is passed on to
        /// PlateThickDims.
        /// </summary>
        public void SetAttributes(AttributeSet attributeSet, string prefix, GlobalData globalData)
        {
            Welds.SetAttributes(attributeSet, prefix);
            PlateThickDims.SetAttributes(attributeSet, prefix, globalData, BeamSize);
            Bolts.SetAttributes(attributeSet, prefix, globalData);
            TopPlateDims.SetAttributes(attributeSet, prefix);
            FusePlateDims.SetAttributes(attributeSet, prefix);
            ShearTabDims.SetAttributes(attributeSet, prefix);
            BeamEndDims.SetAttributes(attributeSet, prefix);
        }
    }

    /// <summary>
    /// Four lengths written as prefix plus B1..B4, each scaled by DimFactor; for example, B1 = 2
    /// with DimFactor 25.4 gives 50.8.
    /// </summary>
    public class BeamEndDims
    {
        public double B1 { get; set; } = 0;
        public double B2 { get; set; } = 0;
        public double B3 { get; set; } = 0;
        public double B4 { get; set; } = 0;

        public void SetAttributes(AttributeSet attributeSet, string prefix)
        {
            attributeSet.SetAttribute(prefix + "B1", B1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "B2", B2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "B3", B3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "B4", B4 * GlobalData.DimFactor);
        }
    }

    /// <summary>
    /// Bolt group settings: lengths are scaled by DimFactor, while the integer counts and washer
    /// flags are written as they are.
    /// </summary>
    public class Bolts
    {
        /// <summary>
        /// The initializer reads the static DefaultBoltGrade when a Bolts object is constructed.
        /// Instances built before SetDimFactorAndDefaultGrades runs keep whatever value the static
        /// held at that moment (null if it was never set).
        /// </summary>
        public string BoltGrade { get; set; } = GlobalData.DefaultBoltGrade;
        public double Spacing { get; set; } = 0;
        public double Dia { get; set; } = 0;
        public double EdgeDistance1 { get; set; } = 0;
        public double EdgeDistance2 { get; set; } = 0;
        public double EdgeDistance3 { get; set; } = 0;
        public double EdgeDistance4 { get; set; } = 0;
        public int M { get; set; } = 0;
        public int MTop { get; set; } = 0;
        public int P { get; set; } = 0;
        public int PTop { get; set; } = 0;
        public int N { get; set; } = 0;
        public int B { get; set; } = 0;
        public int BTop { get; set; } = 0;
        public double ST_Spac { get; set; } = 0;

        public void SetAttributes(AttributeSet attributeSet, string prefix, GlobalData globalData)
        {
            attributeSet.SetAttribute(prefix + "screwdin", BoltGrade);
            attributeSet.SetAttribute(prefix + "diameter", Dia * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "SPACING", Spacing * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "EdgeDistance1", EdgeDistance1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "EdgeDistance2", EdgeDistance2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "EdgeDistance3", EdgeDistance3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "EdgeDistance4", EdgeDistance4 * GlobalData.DimFactor);
            // These counts are not multiplied by DimFactor.
            attributeSet.SetAttribute(prefix + "M", M);
            attributeSet.SetAttribute(prefix + "P", P);
            attributeSet.SetAttribute(prefix + "N", N);
            attributeSet.SetAttribute(prefix + "B", B);
            // Washer values come from the shared GlobalData, so every beam writes the same three
            // washer settings.
            attributeSet.SetAttribute(prefix + "Washer1", globalData.Washer1);
            attributeSet.SetAttribute(prefix + "Washer2", globalData.Washer2);
            attributeSet.SetAttribute(prefix + "Washer3", globalData.Washer3);
            attributeSet.SetAttribute(prefix + "MTop", MTop);
            attributeSet.SetAttribute(prefix + "PTop", PTop);
            attributeSet.SetAttribute(prefix + "BTop", BTop);
            // ST_Spac is written only when positive. At 0 (its default) or below, no ST_Spac key
            // is set at all, so any existing value in the set is left untouched.
            if (ST_Spac > 0)
            {
                attributeSet.SetAttribute(prefix + "ST_Spac", ST_Spac * GlobalData.DimFactor);
            }
        }
    }

    /// <summary>
    /// One component from the file: a single Members block plus its beams in the order their
    /// elements appear.
    /// </summary>
    public class PridaNixComponent
    {
        public PridaNixComponent()
        {
            Members = new Members();
            Beams = new List<Beam>();
        }
        public Members Members { get; set; }
        public List<Beam> Beams { get; set; }
    }

    public class FusePlateDims
    {
        public double F1 { get; set; } = 0;
        public double F2 { get; set; } = 0;
        public double F3 { get; set; } = 0;
        public double F4 { get; set; } = 0;
        public double F5 { get; set; } = 0;
        public double F6 { get; set; } = 0;
        public double F7 { get; set; } = 0;

        public void SetAttributes(AttributeSet attributeSet, string prefix)
        {
            attributeSet.SetAttribute(prefix + "F1", F1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "F2", F2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "F3", F3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "F4", F4 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "F5", F5 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "F6", F6 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "F7", F7 * GlobalData.DimFactor);
        }
    }

    /// <summary>
    /// File-wide settings. Most values are instance properties filled from the GlobalData element,
    /// but DimFactor and DefaultBoltGrade are static. The last call to SetDimFactorAndDefaultGrades
    /// therefore decides them for every object in the process.
    /// </summary>
    public class GlobalData
    {
        /// <summary>
        /// Multiplier from file length units to the values written into attributes; it stays 0
        /// until SetDimFactorAndDefaultGrades runs.
        /// </summary>
        public static double DimFactor { get; private set; }
        public static string DefaultBoltGrade { get; private set; }
        public string UnitsLength { get; set; }
        public string UnitsAngle { get; set; }
        public string NumberOfCnxns { get; set; }
        public int Washer1 { get; set; } = 0;
        public int Washer2 { get; set; } = 0;
        public int Washer3 { get; set; } = 0;
        public string T1MtlGrade { get; set; }
        public string T2MtlGrade { get; set; }
        public string T3MtlGrade { get; set; }
        public string T4MtlGrade { get; set; }
        public string T5MtlGrade { get; set; }
        public string T6MtlGrade { get; set; }
        public string T7MtlGrade { get; set; }
        public string T8MtlGrade { get; set; }
        public string BoltGrade { get; set; }
        public int CombinePlates { get; set; } = 0;
        public int ErectionAid { get; set; } = 0;
        /// <summary>
        /// Given in file units and scaled at write time; with inches, 0.25 becomes 0.25 × 25.4 =
        /// 6.35.
        /// </summary>
        public double PlateTol { get; set; } = 0.25;
        public string PlateShift { get; set; } = "Both";

        public string R8_R3Opt { get; set; }

        /// <summary>
        /// Picks DimFactor from the first letters of UnitsLength, case-insensitively, and returns
        /// it. The branches are tried in order, so prefixes are tested top to bottom.
        /// </summary>
        public double SetDimFactorAndDefaultGrades()
        {
            DefaultBoltGrade = BoltGrade;
            // UnitsLength must be set before this call; a null value throws here.
            string units = UnitsLength.ToUpper();
            if (units.StartsWith("IN"))
            {
                // For example, "Inches" becomes "INCHES", which matches "IN" and gives 25.4.
                DimFactor = 25.4;
            }
            else if (units.StartsWith("FE") || units.StartsWith("FO"))
            {
                // Feet give 12 × 25.4 = 304.8 per unit.
                DimFactor = 12 * 25.4;
            }
            else if (units.StartsWith("CM") || units.StartsWith("CE"))
            {
                DimFactor = 10.0;
            }
            else if (units.StartsWith("DM") || units.StartsWith("DE"))
            {
                DimFactor = 100.0;
            }
            else if (units.StartsWith("MI"))
            {
                DimFactor = 1;
            }
            else
            {
                // Any string not matched above, including an empty one, falls through to 1000.
                DimFactor = 1000.0;
            }

            return DimFactor;
        }

        /// <summary>
        /// Writes the material grades under keys built from beamNo; with beamNo "B2" this gives
        /// "B2_T2MtlGrade" and "R3_B2_T2MtlGrade". T1, T5, T6 and T7 always go to fixed "B1_" keys,
        /// and T4 is also copied to "R3_B1_T4MtlGrade" whatever beamNo is.
        /// </summary>
        public void SetAttributes(AttributeSet attributeSet, string beamNo)
        {
            attributeSet.SetAttribute("B1_T1MtlGrade", T1MtlGrade);
            attributeSet.SetAttribute(beamNo + "_T2MtlGrade", T2MtlGrade);
            attributeSet.SetAttribute("R3_" + beamNo + "_T2MtlGrade", T2MtlGrade);
            attributeSet.SetAttribute(beamNo + "_T3MtlGrade", T3MtlGrade);
            attributeSet.SetAttribute(beamNo + "_T4MtlGrade", T4MtlGrade);
            attributeSet.SetAttribute("R3_B1_T4MtlGrade", T4MtlGrade);
            attributeSet.SetAttribute("B1_T5MtlGrade", T5MtlGrade);
            attributeSet.SetAttribute("B1_T6MtlGrade", T6MtlGrade);
            attributeSet.SetAttribute("B1_T7MtlGrade", T7MtlGrade);
            attributeSet.SetAttribute(beamNo + "_T8MtlGrade", T8MtlGrade);
        }
    }

    /// <summary>
    /// Streaming importer. Results are exposed through read-only properties and replaced on each
    /// ImportFile call.
    /// </summary>
    public class XmlImportFile
    {
        private ProjectData projectData;
        private GlobalData globalData;
        private List<PridaNixComponent> components;

        public ProjectData ProjectData => projectData;
        public GlobalData GlobalData => globalData;
        public List<PridaNixComponent> Components => components;

        /// <summary>
        /// Reads every node of the file in one forward pass. Only elements named ProjectData,
        /// GlobalData or PridaNixComponent are acted on, at any depth; all other elements are
        /// stepped through, so their children are still examined. A second GlobalData element fills
        /// the same object, so its values overwrite earlier ones. Malformed XML or unparsable
        /// numbers throw out of this method; the using block disposes the reader, and the fields
        /// keep whatever was read so far.
        /// </summary>
        public void ImportFile(string pathName)
        {
            // Fresh objects on every call, so results from a previous import are discarded rather
            // than merged.
            projectData = new ProjectData();
            globalData = new GlobalData();
            components = new List<PridaNixComponent>();
            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(pathName))
            {
                // With no resolver, external references such as DTDs or entities are not fetched
                // from outside the file.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    // Self-closing elements such as <GlobalData/> are skipped, so the matching
                    // object keeps its defaults.
                    if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement)
                    {
                        switch (reader.Name)
                        {
                            case "ProjectData":
                                ReadElement(reader, projectData);
                                break;
                            case "GlobalData":
                                ReadElement(reader, globalData);
                                break;
                            case "PridaNixComponent":
                                PridaNixComponent pridaNixComponent = new PridaNixComponent();
                                // The component is added to the list before it is filled, so it is
                                // kept even if reading it throws.
                                components.Add(pridaNixComponent);
                                ReadComponent(reader, pridaNixComponent);
                                break;
                        }
                    }
                    else if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Consumes nodes up to the end tag matching the start element the reader was on when
        /// called. Inside, a Members element fills the component's Members, and each Beam element
        /// appends a new Beam in document order. Other elements are not consumed as a unit, so a
        /// Beam or Members nested deeper is still picked up.
        /// </summary>
        private static void ReadComponent(System.Xml.XmlTextReader reader, PridaNixComponent pridaNixComponent)
        {
            // The reader is positioned on the component's start tag, so its name marks where to
            // stop. A nested element with the same name would end the loop early at its own end
            // tag.
            string stopNode = reader.Name;
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    switch (reader.Name)
                    {
                        case "Members":
                            ReadElement(reader, pridaNixComponent.Members);
                            break;
                        case "Beam":
                            Beam beam = new Beam();
                            pridaNixComponent.Beams.Add(beam);
                            ReadBeam(reader, beam);
                            break;
                    }
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name == stopNode)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Fills one Beam up to its matching end tag. BeamSize and BeamNumber are read directly.
        /// Any other element whose name equals a Beam property name hands that property's existing
        /// object to ReadElement. For example,
        /// &lt;Bolts&gt;&lt;Dia&gt;0.75&lt;/Dia&gt;&lt;/Bolts&gt; sets beam.Bolts.Dia to 0.75.
        /// </summary>
        private static void ReadBeam(System.Xml.XmlTextReader reader, Beam beam)
        {
            string stopNode = reader.Name;
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    switch (reader.Name)
                    {
                        case "BeamSize":
                            beam.BeamSize = reader.ReadString();
                            break;
                        case "BeamNumber":
                            // XmlConvert parses culture-independently and throws a FormatException
                            // on text that is not an integer.
                            beam.BeamNumber = System.Xml.XmlConvert.ToInt32(reader.ReadString());
                            break;
                        default:
                            // Names must match property names exactly, including case. Unknown
                            // names yield null and are ignored, though their child elements are
                            // then seen by this same loop.
                            var prop = beam.GetType().GetProperty(reader.Name);
                            if (prop != null)
                            {
                                // GetValue returns the object already created in the Beam
                                // constructor, so values are written into it in place.
                                ReadElement(reader, prop.GetValue(beam));
                            }
                            break;
                    }
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name == stopNode)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Sets scalar properties of element from child elements with the same names, up to the end
        /// tag of the element the reader started on. Only string, int and double properties are
        /// assigned. A child naming a property of any other type is passed over, and its own
        /// children are then matched against element as well.
        /// </summary>
        private static void ReadElement(System.Xml.XmlTextReader reader, object element)
        {
            string stopNode = reader.Name;
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    var prop = element.GetType().GetProperty(reader.Name);
                    if (prop == null)
                        continue;
                    // ReadString takes the element's text content, and the next Read moves on past
                    // it.
                    if (prop.PropertyType == typeof(string))
                    {
                        prop.SetValue(element, reader.ReadString());
                    }
                    else if (prop.PropertyType == typeof(int))
                    {
                        prop.SetValue(element, System.Xml.XmlConvert.ToInt32(reader.ReadString()));
                    }
                    else if (prop.PropertyType == typeof(double))
                    {
                        // Doubles use invariant XML number format with "." as separator; text such
                        // as "1,5" throws.
                        prop.SetValue(element, System.Xml.XmlConvert.ToDouble(reader.ReadString()));
                    }
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name == stopNode)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Component-wide flags written under fixed DF_ keys, combined with a few values taken from
    /// GlobalData.
    /// </summary>
    public class Members
    {
        public int IsRoofCap { get; set; } = 0;
        public int Drag { get; set; } = 0;
        public int IsBentExtPlate { get; set; } = 0;
        public string ID { get; set; }
        public string ColumnSize { get; set; }

        public void SetAttributes(AttributeSet attributeSet, GlobalData globalData)
        {
            attributeSet.SetAttribute("DF_Roof_Cap", IsRoofCap);
            // The comparisons are exact and case-sensitive: "R8" maps to 0, "R3" to 1 and
            // "R3Narrow" to 2. Any other value, or null, writes no DF_Conn_Type at all.
            if (globalData.R8_R3Opt == "R8")
                attributeSet.SetAttribute("DF_Conn_Type", 0);
            else if (globalData.R8_R3Opt == "R3")
                attributeSet.SetAttribute("DF_Conn_Type", 1);
            else if (globalData.R8_R3Opt == "R3Narrow")
                attributeSet.SetAttribute("DF_Conn_Type", 2);
            attributeSet.SetAttribute("DF_Combine_Plates", globalData.CombinePlates);
            attributeSet.SetAttribute("DF_DiffTopMPB", Drag);
            attributeSet.SetAttribute("DF_Bent_Ext_Plate", IsBentExtPlate);
            attributeSet.SetAttribute("DF_ErectionAid", globalData.ErectionAid);
        }
    }

    /// <summary>
    /// Plate thicknesses T1..T8 and C1..C6 for one beam, in file units, plus a lookup of a
    /// profile's depth from the catalog.
    /// </summary>
    public class PlateThickDims
    {
        public double T1 { get; set; } = 0;
        public double T2 { get; set; } = 0;
        public double T3 { get; set; } = 0;
        public double T4 { get; set; } = 0;
        public double T5 { get; set; } = 0;
        public double T6 { get; set; } = 0;
        public double T7 { get; set; } = 0;
        public double T8 { get; set; } = 0;
        public double C1 { get; set; } = 0;
        public double C2 { get; set; } = 0;
        public double C3 { get; set; } = 0;
        public double C4 { get; set; } = 0;
        public double C5 { get; set; } = 0;
        public double C6 { get; set; } = 0;
        public string PlateShift { get; set; } = "Both";

        /// <summary>
        /// Looks the profile name up in the library catalog. For an I-shaped profile, it returns
        /// the parameter at index 3 divided by DimFactor, which converts it back into file units.
        /// Other profile types return 0.
        /// </summary>
        public static double GetWideFlangeDimensions(string profile)
        {
            var libProfile = new Tekla.Structures.Catalogs.LibraryProfileItem();
            libProfile.Select(profile);
            var profileType = libProfile.ProfileItemType;
            if (profileType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PROFILE_I)
            {
                double depth = (libProfile.aProfileItemParameters[3] as Tekla.Structures.Catalogs.ProfileItemParameter).Value;
                // For example, a value of 300 with DimFactor 25.4 returns about 11.81. With
                // DimFactor still 0, the division yields infinity instead.
                return depth / GlobalData.DimFactor;
            }
            else if (profileType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PROFILE_UNKNOWN)
            {
                string profileCurrentUnits = null;
                // A name the library does not recognise is converted from current units and
                // retried as a parametric profile; if that is still not I-shaped, the method falls
                // through to 0.
                Tekla.Structures.Dialog.ProfileConversion.ConvertFromCurrentUnits(profile, ref profileCurrentUnits);
                var parametricProfile = new Tekla.Structures.Catalogs.ParametricProfileItem();
                parametricProfile.Select(profileCurrentUnits);
                if (parametricProfile.ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PROFILE_I)
                {
                    double depth = (parametricProfile.aProfileItemParameters[3] as Tekla.Structures.Catalogs.ProfileItemParameter).Value;
                    return depth / GlobalData.DimFactor;
                }
            }
            return 0;
        }

        public Welds Welds { get; set; }
        public GlobalData GlobalData { get; set; }

        /// <summary>
        /// Only the prefix "DF_B1_" writes T1, T5, T6 and T7, matching GlobalData.SetAttributes,
        /// which stores those grades only under B1 keys. All other values are written for every
        /// prefix, scaled by DimFactor.
        /// </summary>
        public void SetAttributes(AttributeSet attributeSet, string prefix, GlobalData globalData, string beamSize)
        {
            if (prefix == "DF_B1_")
            {
                attributeSet.SetAttribute("DF_B1_T1", T1 * GlobalData.DimFactor);
                attributeSet.SetAttribute("DF_B1_T5", T5 * GlobalData.DimFactor);
                attributeSet.SetAttribute("DF_B1_T6", T6 * GlobalData.DimFactor);
                attributeSet.SetAttribute("DF_B1_T7", T7 * GlobalData.DimFactor);
            }
            attributeSet.SetAttribute(prefix + "T2", T2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "T3", T3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "T4", T4 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "T8", T8 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "C1", C1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "C2", C2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "C3", C3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "C4", C4 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "C5", C5 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "C6", C6 * GlobalData.DimFactor);
            // PlateTol comes from the shared GlobalData, so every beam receives the same scaled
            // tolerance.
            attributeSet.SetAttribute(prefix + "PlateTol", globalData.PlateTol * GlobalData.DimFactor);

            // The shift is taken from the globalData parameter, not from this object's PlateShift.
            // "Top" maps to 0, "Bottom" to 1 and "Both" to 2; any other text writes no PlateShift
            // key.
            if (globalData.PlateShift == "Top")
                attributeSet.SetAttribute(prefix + "PlateShift", 0);
            else if (globalData.PlateShift == "Bottom")
                attributeSet.SetAttribute(prefix + "PlateShift", 1);
            else if (globalData.PlateShift == "Both")
                attributeSet.SetAttribute(prefix + "PlateShift", 2);
        }
    }

    /// <summary>
    /// Header values from the ProjectData element, stored as text exactly as read.
    /// </summary>
    public class ProjectData
    {
        public string Version { get; set; }
        public string FileType { get; set; }
        public string Author { get; set; }
        public string ProjectNumber { get; set; }
        public string ProjectName { get; set; }
        public string TimeStamp { get; set; }
    }

    /// <summary>
    /// Three shear tab lengths written as prefix plus S1..S3, scaled by DimFactor.
    /// </summary>
    public class ShearTabDims
    {
        public double S1 { get; set; } = 0;
        public double S2 { get; set; } = 0;
        public double S3 { get; set; } = 0;

        public void SetAttributes(AttributeSet attributeSet, string prefix)
        {
            attributeSet.SetAttribute(prefix + "S1", S1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "S2", S2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "S3", S3 * GlobalData.DimFactor);
        }
    }

    /// <summary>
    /// Five top plate lengths written as prefix plus P1..P5, scaled by DimFactor.
    /// </summary>
    public class TopPlateDims
    {
        public double P1 { get; set; } = 0;
        public double P2 { get; set; } = 0;
        public double P3 { get; set; } = 0;
        public double P4 { get; set; } = 0;
        public double P5 { get; set; } = 0;

        public void SetAttributes(AttributeSet attributeSet, string prefix)
        {
            attributeSet.SetAttribute(prefix + "P1", P1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "P2", P2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "P3", P3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "P4", P4 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "P5", P5 * GlobalData.DimFactor);
        }
    }

    /// <summary>
    /// Weld sizes written as prefix plus their own names, scaled by DimFactor like every other
    /// length.
    /// </summary>
    public class Welds
    {
        public double W1 { get; set; } = 0;
        public double W2 { get; set; } = 0;
        public double W2HB { get; set; } = 0;
        public double W3 { get; set; } = 0;
        public double W4 { get; set; } = 0;
        public double W5 { get; set; } = 0;
        public double W6 { get; set; } = 0;
        public double W7 { get; set; } = 0;
        public double W8 { get; set; } = 0;

        public void SetAttributes(AttributeSet attributeSet, string prefix)
        {
            attributeSet.SetAttribute(prefix + "W1", W1 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W2", W2 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W2HB", W2HB * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W3", W3 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W4", W4 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W5", W5 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W6", W6 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W7", W7 * GlobalData.DimFactor);
            attributeSet.SetAttribute(prefix + "W8", W8 * GlobalData.DimFactor);
        }
    }
}
