/*
 * Holds seventeen string properties for the connection dialog's material grades, each bound
 * through StructuresDialog to a plug-in attribute of type string. The attribute name in the first
 * argument ties each value to the plug-in's data, not the lower-case property name, so renaming a
 * property does not change the binding but changing that string does.
 */
namespace WelriVo
{
    using Tekla.Structures.Dialog;

    /// <summary>
    /// The connection dialog's values that its material catalogs choose, each tied to its plug-in attribute.
    /// </summary>
    public class JalbeVel_MainWindowViewModel
    {
        /// <summary>
        /// The B1 grades run without a gap from T1 to T8, while the B2 set below has only T2, T3,
        /// T4 and T8. A B2 attribute with any other number has no property in this class.
        /// </summary>
        [StructuresDialog("B1_T1MtlGrade", typeof(string))]
        public string b1_t1mtlgrade { get; set; }

        [StructuresDialog("B1_T2MtlGrade", typeof(string))]
        public string b1_t2mtlgrade { get; set; }

        [StructuresDialog("B1_T3MtlGrade", typeof(string))]
        public string b1_t3mtlgrade { get; set; }

        [StructuresDialog("B1_T4MtlGrade", typeof(string))]
        public string b1_t4mtlgrade { get; set; }

        [StructuresDialog("B1_T5MtlGrade", typeof(string))]
        public string b1_t5mtlgrade { get; set; }

        [StructuresDialog("B1_T6MtlGrade", typeof(string))]
        public string b1_t6mtlgrade { get; set; }

        [StructuresDialog("B1_T7MtlGrade", typeof(string))]
        public string b1_t7mtlgrade { get; set; }

        [StructuresDialog("B1_T8MtlGrade", typeof(string))]
        public string b1_t8mtlgrade { get; set; }

        [StructuresDialog("B2_T2MtlGrade", typeof(string))]
        public string b2_t2mtlgrade { get; set; }

        [StructuresDialog("B2_T3MtlGrade", typeof(string))]
        public string b2_t3mtlgrade { get; set; }

        [StructuresDialog("B2_T4MtlGrade", typeof(string))]
        public string b2_t4mtlgrade { get; set; }

        [StructuresDialog("B2_T8MtlGrade", typeof(string))]
        public string b2_t8mtlgrade { get; set; }

        /// <summary>
        /// The R3_ entries reuse the B1 and B2 names behind a prefix, but each is a separate
        /// attribute with its own value, not another name for the unprefixed one.
        /// </summary>
        [StructuresDialog("R3_B1_T2MtlGrade", typeof(string))]
        public string r3_b1_t2mtlgrade { get; set; }

        [StructuresDialog("R3_B1_T4MtlGrade", typeof(string))]
        public string r3_b1_t4mtlgrade { get; set; }

        [StructuresDialog("R3_B2_T2MtlGrade", typeof(string))]
        public string r3_b2_t2mtlgrade { get; set; }

        /// <summary>
        /// The two df_ entries use a naming form unlike the MtlGrade ones but are bound in the same
        /// way, as strings.
        /// </summary>
        [StructuresDialog("df_g1mat", typeof(string))]
        public string df_g1mat { get; set; }

        [StructuresDialog("df_g2mat", typeof(string))]
        public string df_g2mat { get; set; }
    }
}
