/*
 * Runs a Tekla connection plugin: it fetches the primary beam and up to four secondary beams from
 * the model, copies the joint code from the supplied data into the connection, and passes the data
 * and beams to ConnectionXBuilder. The builder's result becomes the result of Run.
 */
using System.Windows.Forms;
using Tekla.Structures.Geometry3d;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace WelriVo
{
    [Plugin("PridaNix_Conn")]
    [PluginUserInterface("WelriVo.JalbeVel_MainWindow")]
    [SecondaryType(ConnectionBase.SecondaryType.SECONDARYTYPE_MULTIPLE)]
    [AutoDirectionType(AutoDirectionTypeEnum.AUTODIR_BASIC)]
    [PositionType(PositionTypeEnum.COLLISION_PLANE)]
    public class ConnectionX : ConnectionBase
    {
        public const string Name = "PridaNix_Conn";

        private ConnectionXData Data { get; set; }

        public ConnectionX(ConnectionXData data)
        {
            Data = data;
        }

        public override bool Run()
        {
            // Identify Beams
            Model model = new Model();

            // The as cast gives null when the selected object is not a Beam.
            Beam mainBeam = model.SelectModelObject(this.Primary) as Beam;

            // Get all selected secondaries (up to 4)
            Beam secA = model.SelectModelObject(this.Secondaries[0]) as Beam;
            // The count checks keep each index inside the list, so unused slots become null.
            Beam secB = (this.Secondaries.Count > 1) ? model.SelectModelObject(this.Secondaries[1]) as Beam : null;
            Beam secC = (this.Secondaries.Count > 2) ? model.SelectModelObject(this.Secondaries[2]) as Beam : null;
            Beam secD = (this.Secondaries.Count > 3) ? model.SelectModelObject(this.Secondaries[3]) as Beam : null;

            this.Code = Data.Joint_Code;

            // Build
            var builder = new ConnectionXBuilder();
            // Pass all secondaries to the builder
            return builder.BuildConnection(Data, mainBeam, secA, secB, secC, secD);
        }
    }
}
