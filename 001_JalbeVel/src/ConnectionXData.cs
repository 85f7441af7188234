/*
 * Resolves the connection's attributes into the values the builder uses: dimensions and counts for
 * beams 1 and 2 or side beams 3 and 4 (GetParameters, GetSecParameters), name, class, material and
 * profile prefix for each plate category (GetPartAttributes), and a preset BoltArray with its edge
 * distance and spacing (GetBoltTemplate). Most lookups build a field name from a prefix, a beam or
 * plate number and a suffix, then read it by reflection through Field, so renaming a field breaks
 * those lookups without any compile error. Beam 2 reads beam 1's field wherever it has none of its
 * own. Unset attributes get the defaults passed to ValueOrDefault, and both parameter getters take
 * their edge distance and bolt spacing defaults from GetBoltTemplate.
 */
namespace WelriVo
{
    using System.Collections.Generic;
    using System.Globalization;
    using Tekla.Structures.Model;
    using Tekla.Structures.Plugins;
    using WelriVo.Common;
    using PartCategory = ConnectionXBuilder.PartCategory;

    /// <summary>
    /// The connection's attributes, as Tekla Structures hands them to the plug-in. Attributes that are not set arrive as
    /// Tekla's undefined values, which the getters below replace with defaults. Lengths are in millimeters.
    /// </summary>
    public class ConnectionXData
    {
        // The connection
        [StructuresField("Joint_Code")] public string Joint_Code;
        /// <summary>
        /// Any value other than 0 (unset counts as 0) makes GetPartAttributes read the R3_ name and
        /// class fields for plates 1 to 4 instead of the plain ones.
        /// </summary>
        [StructuresField("DF_Conn_Type")] public int DF_Conn_Type;
        [StructuresField("DF_Roof_Cap")] public int DF_Roof_Cap;
        [StructuresField("DF_Combine_Plates")] public int DF_Combine_Plates;
        [StructuresField("DF_DiffTopMPB")] public int DF_DiffTopMPB;
        [StructuresField("DF_Bent_Ext_Plate")] public int DF_Bent_Ext_Plate;
        [StructuresField("DF_ErectionAid")] public int DF_ErectionAid;
        [StructuresField("DF_B1_Side")] public int DF_B1_Side;
        [StructuresField("DF_Chamf")] public double DF_Chamf;
        [StructuresField("DF_ChamfK")] public double DF_ChamfK;
        [StructuresField("DF_ChamfK1")] public double DF_ChamfK1;
        [StructuresField("DF_ChamfTol1")] public double DF_ChamfTol1;
        [StructuresField("DF_ChamfTol2")] public double DF_ChamfTol2;
        [StructuresField("DF_Gap")] public double DF_Gap;
        [StructuresField("DF_PltRad")] public double DF_PltRad;
        /// <summary>
        /// Prefix of every plate profile string built by PartAttributes; "PL" when unset.
        /// </summary>
        [StructuresField("DF_PL_Prefix")] public string DF_PL_Prefix;

        // Beam 1
        [StructuresField("DF_B1_C1")] public double DF_B1_C1;
        [StructuresField("DF_B1_C2")] public double DF_B1_C2;
        [StructuresField("DF_B1_C3")] public double DF_B1_C3;
        [StructuresField("DF_B1_C4")] public double DF_B1_C4;
        [StructuresField("DF_B1_C5")] public double DF_B1_C5;
        [StructuresField("DF_B1_C6")] public double DF_B1_C6;
        [StructuresField("DF_B1_T2")] public double DF_B1_T2;
        [StructuresField("DF_B1_T3")] public double DF_B1_T3;
        [StructuresField("DF_B1_T4")] public double DF_B1_T4;
        [StructuresField("DF_B1_T8")] public double DF_B1_T8;
        [StructuresField("DF_B1_W1")] public double DF_B1_W1;
        [StructuresField("DF_B1_W2")] public double DF_B1_W2;
        [StructuresField("DF_B1_W3")] public double DF_B1_W3;
        [StructuresField("DF_B1_W4")] public double DF_B1_W4;
        [StructuresField("DF_B1_W5")] public double DF_B1_W5;
        [StructuresField("DF_B1_W6")] public double DF_B1_W6;
        [StructuresField("DF_B1_W7")] public double DF_B1_W7;
        [StructuresField("DF_B1_W8")] public double DF_B1_W8;
        [StructuresField("DF_B1_P1")] public double DF_B1_P1;
        [StructuresField("DF_B1_P2")] public double DF_B1_P2;
        [StructuresField("DF_B1_P3")] public double DF_B1_P3;
        [StructuresField("DF_B1_P4")] public double DF_B1_P4;
        [StructuresField("DF_B1_P5")] public double DF_B1_P5;
        [StructuresField("DF_B1_F1")] public double DF_B1_F1;
        [StructuresField("DF_B1_F2")] public double DF_B1_F2;
        [StructuresField("DF_B1_F3")] public double DF_B1_F3;
        [StructuresField("DF_B1_F4")] public double DF_B1_F4;
        [StructuresField("DF_B1_F5")] public double DF_B1_F5;
        [StructuresField("DF_B1_F6")] public double DF_B1_F6;
        [StructuresField("DF_B1_F7")] public double DF_B1_F7;
        [StructuresField("DF_B1_S1")] public double DF_B1_S1;
        [StructuresField("DF_B1_S2")] public double DF_B1_S2;
        [StructuresField("DF_B1_S3")] public double DF_B1_S3;
        [StructuresField("DF_B1_B1")] public double DF_B1_B1;
        [StructuresField("DF_B1_B2")] public double DF_B1_B2;
        [StructuresField("DF_B1_B3")] public double DF_B1_B3;
        [StructuresField("DF_B1_PlateTol")] public double DF_B1_PlateTol;
        /// <summary>
        /// Read only by GetBoltTemplate. The edge distance it yields, after any hole enlargement,
        /// is also the default for EdgeDistance2 to EdgeDistance4 in GetParameters.
        /// </summary>
        [StructuresField("DF_B1_EdgeDistance1")] public double DF_B1_EdgeDistance1;
        [StructuresField("DF_B1_EdgeDistance2")] public double DF_B1_EdgeDistance2;
        [StructuresField("DF_B1_EdgeDistance3")] public double DF_B1_EdgeDistance3;
        [StructuresField("DF_B1_EdgeDistance4")] public double DF_B1_EdgeDistance4;
        /// <summary>
        /// Defaults to the bolt spacing that GetBoltTemplate derives from SPACING, or to three
        /// diameters when that is unset.
        /// </summary>
        [StructuresField("DF_B1_ST_Spac")] public double DF_B1_ST_Spac;
        [StructuresField("DF_B1_SPACING")] public double DF_B1_SPACING;
        /// <summary>
        /// Default 22.225 when unset. It sets the bolt size, the table edge distance and the
        /// default spacing; with the default, the spacing is 3 × 22.225 = 66.675.
        /// </summary>
        [StructuresField("DF_B1_diameter")] public double DF_B1_diameter;
        [StructuresField("DF_B1_LExtLeft")] public double DF_B1_LExtLeft;
        [StructuresField("DF_B1_LExtRight")] public double DF_B1_LExtRight;
        [StructuresField("DF_B1_WExtLeft")] public double DF_B1_WExtLeft;
        [StructuresField("DF_B1_WExtRight")] public double DF_B1_WExtRight;
        [StructuresField("DF_B1_NR")] public double DF_B1_NR;
        [StructuresField("DF_B1_Ext")] public double DF_B1_Ext;
        /// <summary>
        /// T1, T5, T6 and T7 have no DF_B2_ counterpart, so Dim gives beam 2 beam 1's values. For
        /// example, beam 2's shear plate is on exactly when DF_B1_T7 &gt; 0.
        /// </summary>
        [StructuresField("DF_B1_T1")] public double DF_B1_T1;
        [StructuresField("DF_B1_T5")] public double DF_B1_T5;
        [StructuresField("DF_B1_T6")] public double DF_B1_T6;
        [StructuresField("DF_B1_T7")] public double DF_B1_T7;
        /// <summary>
        /// Counts are read by Count, which has no beam 1 fallback, so each of these int fields must
        /// exist under both the DF_B1_ and DF_B2_ prefixes.
        /// </summary>
        [StructuresField("DF_B1_M")] public int DF_B1_M;
        [StructuresField("DF_B1_P")] public int DF_B1_P;
        [StructuresField("DF_B1_N")] public int DF_B1_N;
        [StructuresField("DF_B1_B")] public int DF_B1_B;
        [StructuresField("DF_B1_MTop")] public int DF_B1_MTop;
        [StructuresField("DF_B1_PTop")] public int DF_B1_PTop;
        [StructuresField("DF_B1_BTop")] public int DF_B1_BTop;
        [StructuresField("DF_B1_PlateShift")] public int DF_B1_PlateShift;
        /// <summary>
        /// Washer flags are on only when they equal 1. Washer1 and Washer3 default to off and
        /// Washer2 defaults to on; side beams never read them.
        /// </summary>
        [StructuresField("DF_B1_Washer1")] public int DF_B1_Washer1;
        [StructuresField("DF_B1_Washer2")] public int DF_B1_Washer2;
        [StructuresField("DF_B1_Washer3")] public int DF_B1_Washer3;
        /// <summary>
        /// Bolt standard for the beam's bolt array; "A325N" when unset.
        /// </summary>
        [StructuresField("DF_B1_screwdin")] public string DF_B1_screwdin;

        // Beam 2
        [StructuresField("DF_B2_C1")] public double DF_B2_C1;
        [StructuresField("DF_B2_C2")] public double DF_B2_C2;
        [StructuresField("DF_B2_C3")] public double DF_B2_C3;
        [StructuresField("DF_B2_C4")] public double DF_B2_C4;
        [StructuresField("DF_B2_C5")] public double DF_B2_C5;
        [StructuresField("DF_B2_C6")] public double DF_B2_C6;
        [StructuresField("DF_B2_T2")] public double DF_B2_T2;
        [StructuresField("DF_B2_T3")] public double DF_B2_T3;
        [StructuresField("DF_B2_T4")] public double DF_B2_T4;
        [StructuresField("DF_B2_T8")] public double DF_B2_T8;
        [StructuresField("DF_B2_W1")] public double DF_B2_W1;
        [StructuresField("DF_B2_W2")] public double DF_B2_W2;
        [StructuresField("DF_B2_W3")] public double DF_B2_W3;
        [StructuresField("DF_B2_W4")] public double DF_B2_W4;
        [StructuresField("DF_B2_W5")] public double DF_B2_W5;
        [StructuresField("DF_B2_W6")] public double DF_B2_W6;
        [StructuresField("DF_B2_W7")] public double DF_B2_W7;
        [StructuresField("DF_B2_W8")] public double DF_B2_W8;
        [StructuresField("DF_B2_P1")] public double DF_B2_P1;
        [StructuresField("DF_B2_P2")] public double DF_B2_P2;
        [StructuresField("DF_B2_P3")] public double DF_B2_P3;
        [StructuresField("DF_B2_P4")] public double DF_B2_P4;
        [StructuresField("DF_B2_P5")] public double DF_B2_P5;
        [StructuresField("DF_B2_F1")] public double DF_B2_F1;
        [StructuresField("DF_B2_F2")] public double DF_B2_F2;
        [StructuresField("DF_B2_F3")] public double DF_B2_F3;
        [StructuresField("DF_B2_F4")] public double DF_B2_F4;
        [StructuresField("DF_B2_F5")] public double DF_B2_F5;
        [StructuresField("DF_B2_F6")] public double DF_B2_F6;
        [StructuresField("DF_B2_F7")] public double DF_B2_F7;
        [StructuresField("DF_B2_S1")] public double DF_B2_S1;
        [StructuresField("DF_B2_S2")] public double DF_B2_S2;
        [StructuresField("DF_B2_S3")] public double DF_B2_S3;
        [StructuresField("DF_B2_B1")] public double DF_B2_B1;
        [StructuresField("DF_B2_B2")] public double DF_B2_B2;
        [StructuresField("DF_B2_B3")] public double DF_B2_B3;
        [StructuresField("DF_B2_PlateTol")] public double DF_B2_PlateTol;
        [StructuresField("DF_B2_EdgeDistance1")] public double DF_B2_EdgeDistance1;
        [StructuresField("DF_B2_EdgeDistance2")] public double DF_B2_EdgeDistance2;
        [StructuresField("DF_B2_EdgeDistance3")] public double DF_B2_EdgeDistance3;
        [StructuresField("DF_B2_EdgeDistance4")] public double DF_B2_EdgeDistance4;
        [StructuresField("DF_B2_ST_Spac")] public double DF_B2_ST_Spac;
        [StructuresField("DF_B2_SPACING")] public double DF_B2_SPACING;
        [StructuresField("DF_B2_diameter")] public double DF_B2_diameter;
        [StructuresField("DF_B2_LExtLeft")] public double DF_B2_LExtLeft;
        [StructuresField("DF_B2_LExtRight")] public double DF_B2_LExtRight;
        [StructuresField("DF_B2_WExtLeft")] public double DF_B2_WExtLeft;
        [StructuresField("DF_B2_WExtRight")] public double DF_B2_WExtRight;
        [StructuresField("DF_B2_NR")] public double DF_B2_NR;
        [StructuresField("DF_B2_Ext")] public double DF_B2_Ext;
        [StructuresField("DF_B2_M")] public int DF_B2_M;
        [StructuresField("DF_B2_P")] public int DF_B2_P;
        [StructuresField("DF_B2_N")] public int DF_B2_N;
        [StructuresField("DF_B2_B")] public int DF_B2_B;
        [StructuresField("DF_B2_MTop")] public int DF_B2_MTop;
        [StructuresField("DF_B2_PTop")] public int DF_B2_PTop;
        [StructuresField("DF_B2_BTop")] public int DF_B2_BTop;
        [StructuresField("DF_B2_PlateShift")] public int DF_B2_PlateShift;
        [StructuresField("DF_B2_Washer1")] public int DF_B2_Washer1;
        [StructuresField("DF_B2_Washer2")] public int DF_B2_Washer2;
        [StructuresField("DF_B2_Washer3")] public int DF_B2_Washer3;
        [StructuresField("DF_B2_screwdin")] public string DF_B2_screwdin;

        // Side beam 3
        [StructuresField("DF_G1_Type")] public int DF_G1_Type;
        /// <summary>
        /// The side beam fields use the G1 and G2 prefixes. GetSecParameters maps beamIndex 2 to G1
        /// and any other index to G2.
        /// </summary>
        [StructuresField("DF_G1_G")] public int DF_G1_G;
        [StructuresField("DF_G1_L")] public double DF_G1_L;
        [StructuresField("DF_G1_NR")] public double DF_G1_NR;
        [StructuresField("DF_G1_N1")] public double DF_G1_N1;
        [StructuresField("DF_G1_N2")] public double DF_G1_N2;
        [StructuresField("DF_G1_W5")] public double DF_G1_W5;
        [StructuresField("DF_G1_Diameter")] public double DF_G1_Diameter;
        [StructuresField("DF_G1_BSpa")] public double DF_G1_BSpa;
        /// <summary>
        /// Lower-case on purpose: GetSecParameters builds this name with g.ToLower(), so "df_g1_t4"
        /// must keep exactly this case.
        /// </summary>
        [StructuresField("df_g1_t4")] public double df_g1_t4;
        /// <summary>
        /// Matched by $"DF_g{beamIndex - 1}_screwdin" in GetBoltTemplate, so beamIndex 2 reads
        /// DF_g1_screwdin and beamIndex 3 reads DF_g2_screwdin.
        /// </summary>
        [StructuresField("DF_g1_screwdin")] public string DF_g1_screwdin;
        [StructuresField("df_g1name")] public string df_g1name;
        [StructuresField("df_g1class")] public string df_g1class;
        [StructuresField("df_g1mat")] public string df_g1mat;

        // Side beam 4
        [StructuresField("DF_G2_Type")] public int DF_G2_Type;
        [StructuresField("DF_G2_G")] public int DF_G2_G;
        [StructuresField("DF_G2_L")] public double DF_G2_L;
        [StructuresField("DF_G2_NR")] public double DF_G2_NR;
        [StructuresField("DF_G2_N1")] public double DF_G2_N1;
        [StructuresField("DF_G2_N2")] public double DF_G2_N2;
        [StructuresField("DF_G2_W5")] public double DF_G2_W5;
        [StructuresField("DF_G2_Diameter")] public double DF_G2_Diameter;
        [StructuresField("DF_G2_BSpa")] public double DF_G2_BSpa;
        [StructuresField("df_g2_t4")] public double df_g2_t4;
        [StructuresField("DF_g2_screwdin")] public string DF_g2_screwdin;
        [StructuresField("df_g2name")] public string df_g2name;
        [StructuresField("df_g2class")] public string df_g2class;
        [StructuresField("df_g2mat")] public string df_g2mat;

        // Plates: name, class and material grade
        [StructuresField("b1_t1name")] public string b1_t1name;
        [StructuresField("b1_t1class")] public string b1_t1class;
        [StructuresField("b1_t2name")] public string b1_t2name;
        [StructuresField("b1_t2class")] public string b1_t2class;
        [StructuresField("b1_t3name")] public string b1_t3name;
        [StructuresField("b1_t3class")] public string b1_t3class;
        [StructuresField("b1_t4name")] public string b1_t4name;
        [StructuresField("b1_t4class")] public string b1_t4class;
        [StructuresField("b1_t5name")] public string b1_t5name;
        [StructuresField("b1_t5class")] public string b1_t5class;
        [StructuresField("b1_t6name")] public string b1_t6name;
        [StructuresField("b1_t6class")] public string b1_t6class;
        [StructuresField("b1_t7name")] public string b1_t7name;
        [StructuresField("b1_t7class")] public string b1_t7class;
        [StructuresField("b1_t8name")] public string b1_t8name;
        [StructuresField("b1_t8class")] public string b1_t8class;
        [StructuresField("b2_t2name")] public string b2_t2name;
        [StructuresField("b2_t2class")] public string b2_t2class;
        [StructuresField("b2_t3name")] public string b2_t3name;
        [StructuresField("b2_t3class")] public string b2_t3class;
        [StructuresField("b2_t4name")] public string b2_t4name;
        [StructuresField("b2_t4class")] public string b2_t4class;
        [StructuresField("b2_t8name")] public string b2_t8name;
        [StructuresField("b2_t8class")] public string b2_t8class;
        /// <summary>
        /// Used in place of the b1_ and b2_ fields for plates 1 to 4 when DF_Conn_Type is not 0.
        /// Beam 2 only has R3_ entries for plates 2 and 3, so its other R3_ plates resolve to beam
        /// 1's fields.
        /// </summary>
        [StructuresField("R3_b1_t1name")] public string R3_b1_t1name;
        [StructuresField("R3_b1_t1class")] public string R3_b1_t1class;
        [StructuresField("R3_b1_t2name")] public string R3_b1_t2name;
        [StructuresField("R3_b1_t2class")] public string R3_b1_t2class;
        [StructuresField("R3_b1_t3name")] public string R3_b1_t3name;
        [StructuresField("R3_b1_t3class")] public string R3_b1_t3class;
        [StructuresField("R3_b1_t4name")] public string R3_b1_t4name;
        [StructuresField("R3_b1_t4class")] public string R3_b1_t4class;
        [StructuresField("R3_b2_t2name")] public string R3_b2_t2name;
        [StructuresField("R3_b2_t2class")] public string R3_b2_t2class;
        [StructuresField("R3_b2_t3name")] public string R3_b2_t3name;
        [StructuresField("R3_b2_t3class")] public string R3_b2_t3class;
        /// <summary>
        /// The grade field of plate t is B1_T{t}MtlGrade or B2_T{t}MtlGrade. Beam 2 falls back to
        /// beam 1's grade when its own field is missing or null.
        /// </summary>
        [StructuresField("B1_T1MtlGrade")] public string B1_T1MtlGrade;
        [StructuresField("B1_T2MtlGrade")] public string B1_T2MtlGrade;
        [StructuresField("B1_T3MtlGrade")] public string B1_T3MtlGrade;
        [StructuresField("B1_T4MtlGrade")] public string B1_T4MtlGrade;
        [StructuresField("B1_T5MtlGrade")] public string B1_T5MtlGrade;
        [StructuresField("B1_T6MtlGrade")] public string B1_T6MtlGrade;
        [StructuresField("B1_T7MtlGrade")] public string B1_T7MtlGrade;
        [StructuresField("B1_T8MtlGrade")] public string B1_T8MtlGrade;
        [StructuresField("B2_T2MtlGrade")] public string B2_T2MtlGrade;
        [StructuresField("B2_T3MtlGrade")] public string B2_T3MtlGrade;
        [StructuresField("B2_T4MtlGrade")] public string B2_T4MtlGrade;
        [StructuresField("B2_T8MtlGrade")] public string B2_T8MtlGrade;
        /// <summary>
        /// R3_ grades are looked up only for plates 2 and 4, even where the R3_ name and class
        /// fields apply to plates 1 to 4.
        /// </summary>
        [StructuresField("R3_B1_T2MtlGrade")] public string R3_B1_T2MtlGrade;
        [StructuresField("R3_B1_T4MtlGrade")] public string R3_B1_T4MtlGrade;
        [StructuresField("R3_B2_T2MtlGrade")] public string R3_B2_T2MtlGrade;

        /// <summary>
        /// Default part names indexed by plate number minus one, so plate 1 defaults to "COVER
        /// PLATE" and plate 8 to "BRIDGE PLATE".
        /// </summary>
        private static readonly string[] PlateNames =
        {
            "COVER PLATE", "FUSE PLATE", "SHEAR TAB", "TOP PLATE", "CONT PLATE", "ROOF CAP PLATE", "SHEAR PLATE", "BRIDGE PLATE"
        };

        // The plate number of each part category: the t1 ... t8 of the dialog's plate tabs.
        private static readonly Dictionary<PartCategory, int> PlateNumbers = new Dictionary<PartCategory, int>
        {
            { PartCategory.CoverPlate, 1 },
            { PartCategory.TopPlate, 2 }, { PartCategory.BtmPlate, 2 }, { PartCategory.BtmFusePlate, 2 },
            { PartCategory.ShearTab, 3 }, { PartCategory.ShearTabStop, 3 },
            { PartCategory.TopFusePlate, 4 }, { PartCategory.R3TopShearPlate, 4 }, { PartCategory.R3BtmShearPlate, 4 },
            { PartCategory.TopExtContPlate, 5 }, { PartCategory.TopExtExtContPlate, 5 }, { PartCategory.BtmExtContPlate, 5 },
            { PartCategory.RoofCapPlate, 6 },
            { PartCategory.TopShearPlate, 7 }, { PartCategory.BtmShearPlate, 7 },
            { PartCategory.BridgePlate, 8 }
        };

        /// <summary>
        /// Plain holder of resolved values for one beam, with no unset values left in it. Type, G,
        /// L, N1 and N2 are set only by GetSecParameters.
        /// </summary>
        public class Parameters
        {
            /// <summary>
            /// MTop, PTop and BTop default to the resolved M, P and B, so the top rows match the
            /// bottom ones unless they are set separately.
            /// </summary>
            public int df_conn_type, M, P, N, B, MTop, PTop, BTop, PlateShift, Type, G;
            public double C1, C2, C3, C4, C5, C6, T1, T2, T3, T4, T5, T6, T7, T8, W1, W2, W3, W4, W5, W6, W7, W8;
            public double P1, P2, P3, P4, P5, F1, F2, F3, F4, F5, F6, F7, S1, S2, S3, B1, B2, B3;
            public double PlateTol, Edge2, Edge3, Edge4, ShearTabSpacing, LExtLeft, LExtRight, WExtLeft, WExtRight;
            public double NR, Ext, Gap, PltRad, L, N1, N2;
            /// <summary>
            /// Derived from thickness: IsShearPlateOn is T7 &gt; 0 and IsBridgePlateOn is T8 &gt;
            /// 0. Both are off by default because T7 and T8 default to 0.
            /// </summary>
            public bool IsShearPlateOn, IsBridgePlateOn;
        }

        /// <summary>
        /// Name, class, material and profile prefix of one part, as resolved by Attributes, with
        /// helpers that create new model parts from them.
        /// </summary>
        public class PartAttributes
        {
            public string Name, Class, Material, ProfilePrefix;

            /// <summary>
            /// The profile is the prefix followed by the thickness; with prefix "PL" and thickness
            /// 12.7 it is "PL12.7". Only the depth is set here, and the caller adds the contour
            /// points.
            /// </summary>
            public ContourPlate InitContourPlate(double thickness, Position.DepthEnum depth)
            {
                var plate = new ContourPlate();
                this.Init(plate, ProfilePrefix + Size(thickness));
                plate.Position.Depth = depth;
                return plate;
            }

            /// <summary>
            /// The profile is prefix, thickness, "*" and height; with "PL", 19.05 and 150 it is
            /// "PL19.05*150". Depth, plane and rotation are set after Init so they are not left at
            /// the new Beam's values.
            /// </summary>
            public Beam InitBeam(double thickness, double height, Position.DepthEnum depth, Position.PlaneEnum plane, Position.RotationEnum rotation)
            {
                var beam = new Beam();
                this.Init(beam, ProfilePrefix + Size(thickness) + "*" + Size(height));
                beam.Position.Depth = depth;
                beam.Position.Plane = plane;
                beam.Position.Rotation = rotation;
                return beam;
            }

            /// <summary>
            /// Sets only name, class, material and profile; position and geometry remain the
            /// caller's job.
            /// </summary>
            private void Init(Part part, string profile)
            {
                part.Name = Name;
                part.Class = Class;
                part.Material.MaterialString = Material;
                part.Profile.ProfileString = profile;
            }

            /// <summary>
            /// The invariant culture always writes "." as the decimal separator, so profile strings
            /// do not depend on the machine's locale. Up to three decimals are kept and trailing
            /// zeros dropped: 20.0 gives "20", 12.7 gives "12.7".
            /// </summary>
            private static string Size(double millimeters) => millimeters.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a public instance field by its exact, case-sensitive name. It returns null when no
        /// field has that name or the field holds null. Callers rely on this null to pick a
        /// fallback name.
        /// </summary>
        private object Field(string name) => this.GetType().GetField(name)?.GetValue(this);

        // A beam's attribute: DF_B1_<name> or DF_B2_<name>; beam 2 shares those that only beam 1 has.
        private double Dim(int beamIndex, string name, double defaultValue) =>
            ((double)(this.Field($"DF_B{beamIndex + 1}_{name}") ?? this.Field("DF_B1_" + name))).ValueOrDefault(defaultValue);

        /// <summary>
        /// The cast unboxes the field value directly, so the named field must exist for that beam;
        /// only beamIndex 0 and 1 have these count fields.
        /// </summary>
        private int Count(int beamIndex, string name, int defaultValue) =>
            ((int)this.Field($"DF_B{beamIndex + 1}_{name}")).ValueOrDefault(defaultValue);

        /// <summary>
        /// Resolves beam 1 (beamIndex 0) or beam 2 (beamIndex 1). Each value is read with the
        /// fallback and default given next to it.
        /// </summary>
        public Parameters GetParameters(int beamIndex)
        {
            // The bolt array is discarded; this call is made only for the edge distance and
            // spacing that serve as defaults below. Because the hole type is standard, the edge
            // has no enlargement added.
            this.GetBoltTemplate(beamIndex, out var edge, out var spacing);
            // For beamIndex 1, names such as "T1" find no DF_B2_ field and take beam 1's value.
            // DF_Conn_Type, DF_Gap and DF_PltRad are shared by both beams.
            var p = new Parameters
            {
                df_conn_type = DF_Conn_Type.ValueOrDefault(0),
                M = this.Count(beamIndex, "M", 2), P = this.Count(beamIndex, "P", 3), N = this.Count(beamIndex, "N", 2), B = this.Count(beamIndex, "B", 2),
                PlateShift = this.Count(beamIndex, "PlateShift", 2),
                C1 = this.Dim(beamIndex, "C1", 12.7), C2 = this.Dim(beamIndex, "C2", 50.8), C3 = this.Dim(beamIndex, "C3", 6.35),
                C4 = this.Dim(beamIndex, "C4", 101.6), C5 = this.Dim(beamIndex, "C5", 12.7), C6 = this.Dim(beamIndex, "C6", 25.4),
                T1 = this.Dim(beamIndex, "T1", 25.4), T2 = this.Dim(beamIndex, "T2", 19.05), T3 = this.Dim(beamIndex, "T3", 12.7), T4 = this.Dim(beamIndex, "T4", 19.05),
                T5 = this.Dim(beamIndex, "T5", 12.7), T6 = this.Dim(beamIndex, "T6", 12.7), T7 = this.Dim(beamIndex, "T7", 0), T8 = this.Dim(beamIndex, "T8", 0),
                W1 = this.Dim(beamIndex, "W1", 7.9375), W2 = this.Dim(beamIndex, "W2", 7.9375), W3 = this.Dim(beamIndex, "W3", 7.9375), W4 = this.Dim(beamIndex, "W4", 7.9375),
                W5 = this.Dim(beamIndex, "W5", 7.9375), W6 = this.Dim(beamIndex, "W6", 7.9375), W7 = this.Dim(beamIndex, "W7", 7.9375), W8 = this.Dim(beamIndex, "W8", 7.9375),
                P1 = this.Dim(beamIndex, "P1", 38.1), P2 = this.Dim(beamIndex, "P2", 76.2), P3 = this.Dim(beamIndex, "P3", 38.1), P4 = this.Dim(beamIndex, "P4", 139.7), P5 = this.Dim(beamIndex, "P5", 12.7),
                F1 = this.Dim(beamIndex, "F1", 50.8), F2 = this.Dim(beamIndex, "F2", 152.4), F3 = this.Dim(beamIndex, "F3", 25.4), F4 = this.Dim(beamIndex, "F4", 101.6),
                F5 = this.Dim(beamIndex, "F5", 12.7), F6 = this.Dim(beamIndex, "F6", 25.4), F7 = this.Dim(beamIndex, "F7", 50.8),
                S1 = this.Dim(beamIndex, "S1", 101.6), S2 = this.Dim(beamIndex, "S2", 304.8), S3 = this.Dim(beamIndex, "S3", 12.7),
                B1 = this.Dim(beamIndex, "B1", 12.7), B2 = this.Dim(beamIndex, "B2", 12.7), B3 = this.Dim(beamIndex, "B3", 25.4),
                PlateTol = this.Dim(beamIndex, "PlateTol", 6.35),
                Edge2 = this.Dim(beamIndex, "EdgeDistance2", edge), Edge3 = this.Dim(beamIndex, "EdgeDistance3", edge), Edge4 = this.Dim(beamIndex, "EdgeDistance4", edge),
                ShearTabSpacing = this.Dim(beamIndex, "ST_Spac", spacing),
                LExtLeft = this.Dim(beamIndex, "LExtLeft", 0), LExtRight = this.Dim(beamIndex, "LExtRight", 0),
                WExtLeft = this.Dim(beamIndex, "WExtLeft", 0), WExtRight = this.Dim(beamIndex, "WExtRight", 0),
                NR = this.Dim(beamIndex, "NR", 12.7), Ext = this.Dim(beamIndex, "Ext", 0),
                Gap = DF_Gap.ValueOrDefault(12.7), PltRad = DF_PltRad.ValueOrDefault(12.7)
            };
            // Must run after the initializer, because the defaults are the values already resolved
            // into p.
            p.MTop = this.Count(beamIndex, "MTop", p.M);
            p.PTop = this.Count(beamIndex, "PTop", p.P);
            p.BTop = this.Count(beamIndex, "BTop", p.B);
            // A plate counts as on only for a thickness above zero; an unset value, zero or a
            // negative thickness leaves it off.
            p.IsShearPlateOn = p.T7 > 0;
            p.IsBridgePlateOn = p.T8 > 0;
            return p;
        }

        /// <summary>
        /// The parameters of side beam 3 (beamIndex 2) or 4 (beamIndex 3), whose flange is beamWidth wide.
        /// </summary>
        public Parameters GetSecParameters(int beamIndex, double beamWidth)
        {
            // Any beamIndex other than 2 is treated as side beam 4.
            var g = beamIndex == 2 ? "G1" : "G2";
            // Side beams have no EdgeDistance1 field, so the edge distance comes from
            // PridanixCustomTables for the side beam's own bolt diameter.
            this.GetBoltTemplate(beamIndex, out var edge, out _);
            // Starts from beam 1's parameters. Only the values below are specific to the side
            // beam; all other values are beam 1's.
            var p = this.GetParameters(0);
            p.Type = ((int)this.Field($"DF_{g}_Type")).ValueOrDefault(0);
            p.G = ((int)this.Field($"DF_{g}_G")).ValueOrDefault(3);
            // The length defaults to the given flange width.
            p.L = ((double)this.Field($"DF_{g}_L")).ValueOrDefault(beamWidth);
            p.NR = ((double)this.Field($"DF_{g}_NR")).ValueOrDefault(12.7);
            p.N1 = ((double)this.Field($"DF_{g}_N1")).ValueOrDefault(25.4);
            p.N2 = ((double)this.Field($"DF_{g}_N2")).ValueOrDefault(0);
            p.W5 = ((double)this.Field($"DF_{g}_W5")).ValueOrDefault(6.35);
            // Builds the lower-case "df_g1_t4" or "df_g2_t4" field name.
            p.T4 = ((double)this.Field($"df_{g.ToLower()}_t4")).ValueOrDefault(12.7);
            // Derived from the edge distance rather than read from an attribute. For example, an
            // edge of 30 gives C5 = 12.7 + 30 = 42.7 and C4 = 42.7 + 30 = 72.7.
            p.C5 = 12.7 + edge;
            p.C4 = p.C5 + edge;
            return p;
        }

        /// <summary>
        /// Resolves the name, class, material and profile prefix of a part of the given category on
        /// the given beam.
        /// </summary>
        public PartAttributes GetPartAttributes(int beamIndex, PartCategory category)
        {
            // Side beams use one set of name, class and material for every part, whatever the
            // category, with "SHEAR TAB" as the default name.
            if (beamIndex > 1)
            {
                var g = beamIndex == 2 ? "df_g1" : "df_g2";
                return this.Attributes((string)this.Field(g + "name"), (string)this.Field(g + "class"), (string)this.Field(g + "mat"), PlateNames[2]);
            }

            // Throws KeyNotFoundException for a category missing from PlateNumbers, so every
            // category the builder asks for must be listed there.
            var t = PlateNumbers[category];
            // For example, with DF_Conn_Type = 1 a TopFusePlate (plate 4) reads R3_ fields, while
            // a CoverPlate (plate 1) does not.
            var r3 = DF_Conn_Type.ValueOrDefault(0) != 0 && t <= 4 ? "R3_" : string.Empty;
            // Beam 2 uses b2 fields only when the matching name field exists and is not null.
            // Example: with DF_Conn_Type = 1, beam 2's plate 4 has no R3_b2_t4name, so it reads
            // R3_b1_t4name.
            var b = beamIndex == 1 && this.Field($"{r3}b2_t{t}name") != null ? "b2" : "b1";
            // Example: DF_Conn_Type = 1, beam 2, TopPlate (t = 2) reads R3_B2_T2MtlGrade. ShearTab
            // (t = 3) gets no R3_ prefix here and reads B2_T3MtlGrade.
            var material = (string)(this.Field($"{(t == 2 || t == 4 ? r3 : string.Empty)}{b.ToUpper()}_T{t}MtlGrade")
                                    ?? this.Field($"{(t == 2 || t == 4 ? r3 : string.Empty)}B1_T{t}MtlGrade"));
            // The default name is PlateNames[t - 1], so plate 4 defaults to "TOP PLATE" when its
            // name attribute is unset.
            return this.Attributes((string)this.Field($"{r3}{b}_t{t}name"), (string)this.Field($"{r3}{b}_t{t}class"), material, PlateNames[t - 1]);
        }

        /// <summary>
        /// Applies the defaults: class "3", material "A572-50" and profile prefix "PL".
        /// </summary>
        private PartAttributes Attributes(string name, string partClass, string material, string defaultName) => new PartAttributes
        {
            Name = name.ValueOrDefault(defaultName),
            Class = partClass.ValueOrDefault("3"),
            Material = material.ValueOrDefault("A572-50"),
            ProfilePrefix = DF_PL_Prefix.ValueOrDefault("PL")
        };

        /// <summary>
        /// The bolt array of a beam (0, 1) or side beam (2, 3) for holes of the given type, with the edge distance of its
        /// bolts and their spacing. Oversize and slotted holes hold bolts only where bolts are asked for.
        /// </summary>
        public BoltArray GetBoltTemplate(int beamIndex, out double edge, out double spacing, bool bolts = true, AiscTables.HoleType holeType = AiscTables.HoleType.Standard)
        {
            // Any index above 2 maps to side beam 4 (DF_G2_).
            var b = beamIndex == 0 ? "DF_B1_" : beamIndex == 1 ? "DF_B2_" : beamIndex == 2 ? "DF_G1_" : "DF_G2_";
            var side = beamIndex > 1;
            // Side beams spell the field "Diameter" and main beams "diameter", matching the field
            // names above; the default is 22.225.
            var diameter = ((double)this.Field(b + (side ? "Diameter" : "diameter"))).ValueOrDefault(22.225);
            // The standard hole size is computed alongside the requested one so the edge distance
            // can grow by half of the difference.
            var standardHole = AiscTables.GetHoleSize(AiscTables.HoleType.Standard, diameter, out _);
            var hole = AiscTables.GetHoleSize(holeType, diameter, out var slotLength);
            // The conditional keeps side beams from reading a nonexistent EdgeDistance1. For
            // example, an oversize hole 4 larger than the standard one adds 2 to the edge
            // distance; a standard hole adds 0.
            edge = (side ? -2147483648.0 : (double)this.Field(b + "EdgeDistance1")).ValueOrDefault(PridanixCustomTables.GetEdgeDistance(diameter))
                   + 0.5 * (hole - standardHole);
            // With the default diameter the spacing is 3 × 22.225 = 66.675.
            spacing = ((double)this.Field(b + (side ? "BSpa" : "SPACING"))).ValueOrDefault(3 * diameter);

            // Standard holes always carry bolts, while oversize and slotted holes carry them only
            // when bolts is true.
            var withBolts = bolts || holeType == AiscTables.HoleType.Standard;
            // Bolt, nut and washers all follow withBolts, so a group with bolts off describes
            // holes only. The short-circuiting && and || skip the washer field reads for side
            // beams, which have no such fields.
            var boltArray = new BoltArray
            {
                BoltStandard = ((string)this.Field(side ? $"DF_g{beamIndex - 1}_screwdin" : b + "screwdin")).ValueOrDefault("A325N"),
                BoltSize = diameter,
                Tolerance = hole - diameter,
                BoltType = BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE,
                Bolt = withBolts,
                Nut1 = withBolts,
                Washer1 = withBolts && !side && ((int)this.Field(b + "Washer1")).ValueOrDefault(0) == 1,
                Washer2 = withBolts && (side || ((int)this.Field(b + "Washer2")).ValueOrDefault(1) == 1),
                Washer3 = withBolts && !side && ((int)this.Field(b + "Washer3")).ValueOrDefault(0) == 1
            };
            // A standard hole leaves HoleType as BoltArray's own value.
            if (holeType == AiscTables.HoleType.Oversize)
            {
                boltArray.HoleType = BoltGroup.BoltHoleTypeEnum.HOLE_TYPE_OVERSIZED;
            }
            else if (holeType != AiscTables.HoleType.Standard)
            {
                // Any hole type other than Standard and Oversize is made slotted.
                boltArray.HoleType = BoltGroup.BoltHoleTypeEnum.HOLE_TYPE_SLOTTED;
                // SlottedHoleX is the slot's extra length beyond the round hole's size.
                boltArray.SlottedHoleX = slotLength - hole;
            }
            // The caller still has to set the positions, part references and row spacings of the
            // returned bolt array.
            return boltArray;
        }
    }
}
