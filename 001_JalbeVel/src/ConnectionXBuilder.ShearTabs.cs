/*
 * Builds shear tabs, bolts, beam cuts and welds where beams frame into a column in a Tekla model.
 * CreateSecondaryBeamPlates places a tab on the column, or on its cover plate, between the top and
 * bottom continuity-plate planes. For Type 1 it adds a stop bar under the tab. It then moves the
 * shared workPlaneTool to a tab-based system, bolts and cuts the beam in that frame, welds, and
 * restores the plane. CreateMainShearTab and Create_R3_MainShearTab size a tab from bolt count and
 * pitch and run it to the column face, or around a cover plate when the bridge plate is on. The
 * two differ in tab length, bolt row position, fitting plane and the flange cope, which only the
 * first can add.
 */
using System;
using Tekla.Structures.Datatype;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using WelriVo.Common;
using static WelriVo.Common.Tools;
using BaseWeld = Tekla.Structures.Model.BaseWeld;
using Chamfer = Tekla.Structures.Model.Chamfer;
using GeometricPlane = Tekla.Structures.Geometry3d.GeometricPlane;
using Line = Tekla.Structures.Geometry3d.Line;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// beamIndex 2 selects the front side: +Z/-Z direction, FRONT depth and index 0 in part
        /// lookups. Any other value takes the opposite choices and index 1. The tab and stop bar
        /// are stored in partIndex under beamIndex.
        /// </summary>
        private void CreateSecondaryBeamPlates(
            Beam column,
            Beam beam,
            int beamIndex)
        {
            // o picks which extreme face of the connecting part the tab bears on. It also sets the
            // depth side of the stop bar.
            var o = beamIndex == 2 ? new Vector(0, 0, -1) : new Vector(0, 0, 1);
            var lcs = beam.GetCoordinateSystem();
            var extrema = beam.GetLocalExtrema();
            // h is the beam depth along local Y and w_bm its width along local Z. Both come from
            // local extrema, so they include the whole section.
            var h = extrema.MaxPoint.Y - extrema.MinPoint.Y;
            var w_bm = extrema.MaxPoint.Z - extrema.MinPoint.Z;

            var p_conn = partIndex.GetPlate(
                    PartCategory.CoverPlate,
                    0,
                    beamIndex == 2 ? 0 : 1);

            // The cover plate on this side is used when one exists. Otherwise the column itself is
            // the face the tab is cut to and welded against.
            var pc = p_conn ?? column;

            var par = data.GetSecParameters(beamIndex, w_bm);
            var att = data.GetPartAttributes(beamIndex, PartCategory.ShearTab);
            // Besides the template, this also returns the beam fitting offset (bolt_x_offset) and
            // the bolt pitch s that is used below.
            var boltTemplate = data.GetBoltTemplate(
                        beamIndex,
                        out var bolt_x_offset,
                        out var s,
                        false);

            var front = beamIndex == 2;
            var pcp = pc.GetLocalExtremaPlane(o); // plate conn plane

            var p_top_ext_ext = partIndex.GetPlate(
                    PartCategory.TopExtExtContPlate,
                    0,
                    beamIndex == 2 ? 0 : 1);

            // The roof cap plate is the fallback when no top continuity plate exists on this side.
            // If the chosen plate has no solid, the top-ext-ext plate takes its place.
            var p_top_ext = partIndex.GetPlate(
                    PartCategory.TopExtContPlate,
                    0,
                    beamIndex == 2 ? 0 : 1) ?? partIndex.GetPlate(PartCategory.RoofCapPlate, 0);

            p_top_ext = p_top_ext.GetSolid() == null
                ? p_top_ext_ext
                : p_top_ext;

            var p_top_plane = p_top_ext.GetLocalExtremaPlane(new Vector(0, -1, 0));

            var p_btm_ext = partIndex.GetPlate(
                    PartCategory.BtmExtContPlate,
                    0,
                    beamIndex == 2 ? 0 : 1);

            // Type 0 bounds the tab with the upper face of the bottom continuity plate. Any other
            // type bounds it with the beam's lower face shifted by T4, which leaves room for the
            // T4-thick stop bar added below.
            var p_btm_ext_plane = par.Type == 0
                ? p_btm_ext.GetLocalExtremaPlane(new Vector(0, 1, 0))
                : beam.GetLocalExtremaPlane(new Vector(0, -1, 0)).Offset(-par.T4);

            var z_beam = Tools.GetWebCenterZ(beam, out var w_web);

            // The plane through the beam origin has its normal along local Z, flipped so it points
            // toward global +X. It is then moved to the web face on that side. The offset sign
            // follows the flip, so z_beam=0 and w_web=10 give the face 5 from the origin either
            // way.
            var topPlaneBm = new GeometricPlane(
                    lcs.Origin,
                    lcs.UnitZ().X > 0
                        ? lcs.UnitZ()
                        : -1 * lcs.UnitZ())
                .Offset((lcs.UnitZ().X > 0 ? z_beam : -z_beam) + 0.5 * w_web);

            var p = att.InitContourPlate(
                    par.T4,
                    front ? Position.DepthEnum.FRONT : Position.DepthEnum.BEHIND);

            // Each corner is where the web face plane meets a horizontal bound (top plate or
            // bottom plane) and either the connecting face or that face moved out by C4. The tab
            // therefore spans C4 from the face and runs from the top plate to the bottom bound.
            var p_p_p = Tools.GetIntersection(topPlaneBm, p_top_plane, pcp.Offset(par.C4));

            var p_p_n = Tools.GetIntersection(topPlaneBm, p_top_plane, pcp);

            var p_n_n = Tools.GetIntersection(topPlaneBm, p_btm_ext_plane, pcp);

            var p_n_p = Tools.GetIntersection(topPlaneBm, p_btm_ext_plane, pcp.Offset(par.C4));

            // The corners are added in loop order: outer top, inner top, inner bottom, outer
            // bottom. Reordering them would cross the contour.
            p.Contour.AddContourPoint(new ContourPoint(p_p_p, new Chamfer()));
            p.Contour.AddContourPoint(new ContourPoint(p_p_n, new Chamfer()));
            p.Contour.AddContourPoint(new ContourPoint(p_n_n, new Chamfer()));
            p.Contour.AddContourPoint(new ContourPoint(p_n_p, new Chamfer()));

            p.Insert();
            partIndex.AddPlate(p, PartCategory.ShearTab, beamIndex, 0);

            // Type 1 adds a bar under the tab, centred on the inner bottom corner, and welds it to
            // the connecting part and to the tab.
            if (par.Type == 1)
            {
                // nv lies in the connecting face and is horizontal, because it is perpendicular to
                // both the face normal and global Y. The bar runs along it.
                var nv = pcp.Normal.Cross(new Vector(0, 1, 0)).GetNormal();

                var pp = o.Z > 0
                    ? Position.DepthEnum.FRONT
                    : Position.DepthEnum.BEHIND;

                var pr = nv.X > 0
                    ? Position.PlaneEnum.RIGHT
                    : Position.PlaneEnum.LEFT;

                var pScp = att.InitBeam(
                    par.T4,
                    par.C4,
                    pp,
                    pr,
                    Position.RotationEnum.TOP);

                // The bar has length L and is centred on p_n_n, half of it on each side along nv.
                pScp.StartPoint = p_n_n - 0.5 * par.L * nv;
                pScp.EndPoint = p_n_n + 0.5 * par.L * nv;

                pScp.Insert();
                partIndex.AddPlate(pScp, PartCategory.ShearTabStop, beamIndex, 0);

                var weldPositionEnum = beamIndex == 2
                    ? Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z
                    : Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z;

                InsertWeld(
                    pScp,
                    pc,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    par.W5,
                    par.W5,
                    weldPositionEnum);

                InsertWeld(
                    pScp,
                    p,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    par.W5,
                    par.W5,
                    Weld.WeldPositionEnum.WELD_POSITION_PLUS_Y);
                // From here on, the bottom weld below joins the tab to the stop bar instead of the
                // bottom continuity plate.
                p_btm_ext = pScp;
            }

            // The plane through the beam origin with normal local Y, together with the web face
            // and the face moved out by C5, fixes the bolt line origin.
            var planeTSC = new GeometricPlane(
                lcs.Origin,
                lcs.UnitY());

            var tsc_origin = Tools.GetIntersection(
                topPlaneBm,
                planeTSC,
                pcp.Offset(par.C5));

            // The work X axis follows the beam axis, oriented to agree with o. Global Y is kept
            // vertical, so the bolt and cut coordinates below are relative to the tab.
            var x = lcs.AxisX.Dot(o) > 0
                ? lcs.UnitX()
                : -1 * lcs.UnitX();

            // This replaces the shared work plane until RestorePlane at the end. Any early exit
            // between the two calls would leave the model in this frame.
            workPlaneTool.SetPlane(
                new CoordinateSystem(
                    tsc_origin,
                    x,
                    new Vector(0, 1000, 0)));

            // G is used as the bolt count. For G=3 and s=76.2, L_p = -152.4, so P_s = (0, 76.2, 0)
            // and P_e = (0, -76.2, 0). That is a top-to-bottom line holding two 76.2 spaces.
            var L_p = (1 - par.G) * s;
            var P_s = new Point(0, -0.5 * L_p, 0);
            var P_e = new Point(0, 0.5 * L_p, 0);
            var spc = new Spacing(par.G - 1, s);
            boltTemplate.Position.Rotation = Position.RotationEnum.FRONT;
            InsertBolt(boltTemplate, p, beam, P_s, P_e, 0, spc, 0);

            // The beam end is cut by a plane at x = -bolt_x_offset in the work frame, facing -X.
            Tools.CreateFitting(
                beam,
                new GeometricPlane(
                    new Point(-bolt_x_offset, 0, 0),
                    new Vector(-1, 0, 0)));

            // The work origin sits C5 from the face, so dD puts the notch corner at C4+N1 from the
            // face, N1 beyond the tab. dR reaches 100 past that back toward the column.
            var dD = par.C4 + par.N1 - par.C5;
            var dR = par.C4 + par.N1 + 100;
            // With N2 > 0 the notch edge is N2 inside each flange face. Otherwise it sits at half
            // the profile T dimension.
            var dH_flange = par.N2 > 0
                ? 0.5 * h - par.N2
                : 0.5 * Tools.GetProfileTDimension(beam);

            // The notch runs 6.35 past the flange face. For h=400 and N2=30, dH_flange = 170 and
            // dY = 36.35.
            var dY = 0.5 * h - dH_flange + 6.35;

            // The top and bottom notches mirror each other about the beam axis. Their depth of 1.5
            // times the beam width cuts through the full width.
            Tools.CreateNotch(
                beam,
                new Point(dD, dH_flange, 0),
                new Vector(-dR, 0, 0),
                new Vector(0, dY, 0),
                1.5 * w_bm,
                par.NR);

            Tools.CreateNotch(
                beam,
                new Point(dD, -dH_flange, 0),
                new Vector(-dR, 0, 0),
                new Vector(0, -dY, 0),
                1.5 * w_bm,
                par.NR);

            // The tab is welded on three sides: top plate, connecting face, and bottom plate or
            // stop bar. Each weld is a W5 fillet on both sides.
            InsertWeld(
                weldTo: p,
                weldFrom: p_top_ext,
                typeAbove: BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                typeBelow: BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                sizeAbove: par.W5,
                sizeBelow: par.W5,
                position: Weld.WeldPositionEnum.WELD_POSITION_MINUS_Y);

            InsertWeld(
                weldTo: p,
                weldFrom: pc,
                typeAbove: BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                typeBelow: BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                sizeAbove: par.W5,
                sizeBelow: par.W5,
                position: Weld.WeldPositionEnum.WELD_POSITION_PLUS_X);

            InsertWeld(
                weldTo: p,
                weldFrom: p_btm_ext,
                typeAbove: BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                typeBelow: BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                sizeAbove: par.W5,
                sizeBelow: par.W5,
                position: Weld.WeldPositionEnum.WELD_POSITION_PLUS_Y);

            // This restores the work plane replaced above. It must stay the last step so that
            // every bolt and cut above uses the tab frame.
            workPlaneTool.RestorePlane();
        }

        private Part CreateMainShearTab(
            Part beam,
            GeometricPlane columnFace,
            double beamDepth,
            bool front,
            double edgeV,
            double edgeH,
            double cc,
            ConnectionXData.Parameters param,
            ConnectionXData.PartAttributes attributes,
            BoltArray bolt,
            bool IsRoofCap)
        {
            var p = attributes.InitContourPlate(
                param.T3,
                front
                    ? Position.DepthEnum.FRONT
                    : Position.DepthEnum.BEHIND);

            var c = p.Contour;
            // With a pitch, p_len = (N-1)·cc + 2·edgeV; for example, N=4, cc=76.2 and edgeV=38.1
            // give 304.8. Without a pitch (cc ≤ 0), the tab is the beam's T dimension less one
            // inch.
            var p_len = cc > 0
                ? (param.N - 1) * cc + 2 * edgeV
                : Tools.GetProfileTDimension(beam) - AiscTables.OneInch;

            // The pitch is recovered from p_len. It equals cc when cc > 0 and otherwise spreads N
            // bolts over the T-based length.
            var s = (p_len - 2 * edgeV) / (param.N - 1);
            // L is the tab's free edge in beam X, S2 + S3 from the origin.
            var L = param.S2 + param.S3;
            var P_y = 0.5 * p_len;
            // The upper extent is reduced by T6 for a roof cap and by T8 otherwise. The lower
            // extent always uses T8.
            var P_zf = 0.5 * beamDepth - (IsRoofCap ? param.T6 : param.T8);
            var P_zb = 0.5 * beamDepth - param.T8;
            // A line along Z through the beam origin crosses the beam solid. The front tab takes
            // the second hit and the back tab the first, so the tab sits on that web face. Fewer
            // than two hits fall back to z = 0.
            var points = beam.GetSolid()
                .GetInterSections(new Point(), new Vector(0, 0, 1000));

            var z_beam = points.Count > 1
                ? front
                    ? points[1].Z
                    : points[0].Z
                : 0d;

            // The free edge runs from -P_y to P_y at x = L. These two points open the contour, and
            // the rest is added toward the column.
            var P_4s = new Point(L, -P_y, z_beam);
            var P_5s = new Point(L, P_y, z_beam);

            c.AddContourPoint(new ContourPoint(P_4s, new Chamfer()));
            c.AddContourPoint(new ContourPoint(P_5s, new Chamfer()));

            // The bridge plate path needs the option on and C3 of at least 6.35. Otherwise the tab
            // is a plain rectangle to the column face.
            if (param.IsBridgePlateOn && param.C3 >= 6.35)
            {
                var pb = partIndex.GetPlate(
                    PartCategory.CoverPlate,
                    0,
                    0);

                var vb = new Vector(1, 0, 0);
                // Each point is projected along X onto the cover plate's +X face or onto the
                // column face. A missed plane falls back to x = 0 at the same Y and Z.
                var P_2e = Intersection.LineToPlane(new Line(P_5s, new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, P_y, z_beam);
                var P_3s = Intersection.LineToPlane(new Line(new Point(L, P_zf, z_beam), new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, P_zf, z_beam);
                var P_3e = Intersection.LineToPlane(new Line(new Point(L, P_zf, z_beam), new Vector(1, 0, 0)), columnFace)
                            ?? new Point(0, P_zf, z_beam);
                var P_4e = Intersection.LineToPlane(new Line(new Point(L, -P_zb, z_beam), new Vector(1, 0, 0)), columnFace)
                            ?? new Point(0, -P_zb, z_beam);
                var P_5e = Intersection.LineToPlane(new Line(new Point(L, -P_zb, z_beam), new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, -P_zb, z_beam);
                var P_5_5e = Intersection.LineToPlane(new Line(P_4s, new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, -P_y, z_beam);

                // The tab steps in from the cover plate at ±P_y out to the column face between
                // P_zf and -P_zb. The two cover-plate corners are rounded with radius NR when NR >
                // 0.
                p.Contour.AddContourPoint(new ContourPoint(P_2e, param.NR > 0
                        ? new Chamfer(param.NR, param.NR, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)
                        : new Chamfer()));

                p.Contour.AddContourPoint(new ContourPoint(P_3s, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_3e, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_4e, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_5e, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_5_5e, param.NR > 0
                    ? new Chamfer(param.NR, param.NR, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)
                    : new Chamfer()));
            }
            else
            {
                // Without a bridge plate, both free-edge corners are carried along X to the column
                // face. A missed intersection falls back to x = 0.
                var PInter_P_5s = Intersection.LineToPlane(new Line(P_5s, new Vector(1, 0, 0)), columnFace);
                var PInter_P_4s = Intersection.LineToPlane(new Line(P_4s, new Vector(1, 0, 0)), columnFace);

                p.Contour.AddContourPoint(new ContourPoint(PInter_P_5s != null ? PInter_P_5s : new Point(0, P_y, z_beam), new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(PInter_P_4s != null ? PInter_P_4s : new Point(0, -P_y, z_beam), new Chamfer()));
            }

            p.Insert();

            // The bolt row sits at x = (S2 - S1)/2 on the tab face. That face is T2 in front of
            // the web point or T5 behind it.
            var L_r = 0.5 * (param.S2 - param.S1);
            var R_py = 0.5 * p_len;
            var R_pz = front
                ? z_beam + param.T2
                : z_beam - param.T5;

            var R_s = new Point(L_r, -R_py, R_pz);
            var R_e = new Point(L_r, R_py, R_pz);
            var boltSpacing = new Spacing(
                        param.N - 1,
                        s);

            // Holes are slotted only in the first part. The slot length is S1 + S2 less the bolt
            // size and tolerance, floored at 0; for example, 10 + 60 - 19.05 - 1.59 = 49.36.
            bolt.HoleType = BoltGroup.BoltHoleTypeEnum.HOLE_TYPE_SLOTTED;
            bolt.SlottedHoleX = 0.0;
            bolt.SlottedHoleY = Math.Max(0.0, param.S1 + param.S2 - bolt.BoltSize - bolt.Tolerance);
            bolt.Hole1 = true;
            bolt.Hole2 = false;
            bolt.Position.Rotation = front
                ? Position.RotationEnum.FRONT
                : Position.RotationEnum.BACK;

            InsertBolt(bolt, p, beam, R_s, R_e, edgeV, boltSpacing, 0);

            // The beam end is cut by a plane at x = -edgeH facing -X.
            var R_c = new Point(-edgeH, 0, 0);
            var R_plane = new GeometricPlane(R_c, new Vector(-100, 0, 0));
            Tools.CreateFitting(beam, R_plane);

            // The flange cope needs connection type 0 and positive B3 and B2. It starts B3 from
            // the fitting at the beam bottom, offset B2 toward the tab side. Its width is the tab
            // thickness plus 6.35, and it extends 50 past the cut.
            if (param.df_conn_type == 0)
                if (param.B3 > 0 && param.B2 > 0)
                {
                    var dP = new Point(R_c.X + param.B3, -0.5 * beamDepth, front
                        ? param.B2
                        : -param.B2);

                    var p_w = param.T3 + 6.35;
                    var dD = new Vector(-param.B3 - 50, 0, 0);
                    var dR = new Vector(0, 0, front ? p_w : -p_w);
                    var B = 0.25 * beamDepth;
                    var S = 0.5 * p_w;

                    Tools.CreateFlangeCope(beam, dP, dD, dR, B, S);
                }

            // The tab is welded to primary with W3 fillets on both sides and marked "Typ".
            InsertWeld(
                p,
                primary,
                BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                param.W3,
                param.W3,
                Weld.WeldPositionEnum.WELD_POSITION_PLUS_X,
                "Typ");

            return p;
        }

        private Part Create_R3_MainShearTab(
            Part beam,
            GeometricPlane columnFace,
            double beamDepth,
            bool front,
            double edgeV,
            double edgeH,
            double cc,
            ConnectionXData.Parameters param,
            ConnectionXData.PartAttributes attributes,
            BoltArray bolt,
            bool IsRoofCap)
        {
            var p = attributes.InitContourPlate(
                param.T3,
                front
                    ? Position.DepthEnum.FRONT
                    : Position.DepthEnum.BEHIND);

            var c = p.Contour;
            var p_len = cc > 0
                ? (param.N - 1) * cc + 2 * edgeV
                : Tools.GetProfileTDimension(beam) - AiscTables.OneInch;

            var s = (p_len - 2 * edgeV) / (param.N - 1);
            // Here the bolt row sits at -C1 + S3 and the free edge lies edgeH beyond it.
            var L = -param.C1 + param.S3 + edgeH;
            var P_y = 0.5 * p_len;
            var P_zf = 0.5 * beamDepth - (IsRoofCap ? param.T6 : param.T8);
            var P_zb = 0.5 * beamDepth - param.T8;
            var points = beam.GetSolid()
                .GetInterSections(new Point(), new Vector(0, 0, 1000));

            var z_beam = points.Count > 1
                ? front
                    ? points[1].Z
                    : points[0].Z
                : 0d;

            var P_4s = new Point(L, -P_y, z_beam);
            var P_5s = new Point(L, P_y, z_beam);

            c.AddContourPoint(new ContourPoint(P_4s, new Chamfer()));
            c.AddContourPoint(new ContourPoint(P_5s, new Chamfer()));

            if (param.IsBridgePlateOn && param.C3 >= 6.35)
            {
                var pb = partIndex.GetPlate(
                    PartCategory.CoverPlate,
                    0,
                    0);

                var vb = new Vector(1, 0, 0);
                var P_2e = Intersection.LineToPlane(new Line(P_5s, new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, P_y, z_beam);
                var P_3s = Intersection.LineToPlane(new Line(new Point(L, P_zf, z_beam), new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, P_zf, z_beam);
                var P_3e = Intersection.LineToPlane(new Line(new Point(L, P_zf, z_beam), new Vector(1, 0, 0)), columnFace)
                            ?? new Point(0, P_zf, z_beam);
                var P_4e = Intersection.LineToPlane(new Line(new Point(L, -P_zb, z_beam), new Vector(1, 0, 0)), columnFace)
                            ?? new Point(0, -P_zb, z_beam);
                var P_5e = Intersection.LineToPlane(new Line(new Point(L, -P_zb, z_beam), new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, -P_zb, z_beam);
                var P_5_5e = Intersection.LineToPlane(new Line(P_4s, new Vector(1, 0, 0)), pb.GetLocalExtremaPlane(vb))
                            ?? new Point(0, -P_y, z_beam);

                p.Contour.AddContourPoint(new ContourPoint(P_2e, param.NR > 0
                        ? new Chamfer(param.NR, param.NR, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)
                        : new Chamfer()));

                p.Contour.AddContourPoint(new ContourPoint(P_3s, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_3e, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_4e, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_5e, new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(P_5_5e, param.NR > 0
                    ? new Chamfer(param.NR, param.NR, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)
                    : new Chamfer()));
            }
            else
            {
                var PInter_P_5s = Intersection.LineToPlane(new Line(P_5s, new Vector(1, 0, 0)), columnFace);
                var PInter_P_4s = Intersection.LineToPlane(new Line(P_4s, new Vector(1, 0, 0)), columnFace);

                p.Contour.AddContourPoint(new ContourPoint(PInter_P_5s != null ? PInter_P_5s : new Point(0, P_y, z_beam), new Chamfer()));
                p.Contour.AddContourPoint(new ContourPoint(PInter_P_4s != null ? PInter_P_4s : new Point(0, -P_y, z_beam), new Chamfer()));
            }

            p.Insert();

            var L_r = -param.C1 + param.S3;
            var R_py = 0.5 * p_len;
            // Unlike CreateMainShearTab, both sides use T5 for the bolt row's offset from the web
            // point.
            var R_pz = front
                ? z_beam + param.T5
                : z_beam - param.T5;

            var R_s = new Point(L_r, -R_py, R_pz);
            var R_e = new Point(L_r, R_py, R_pz);
            var boltSpacing = new Spacing(
                        param.N - 1,
                        s);

            bolt.HoleType = BoltGroup.BoltHoleTypeEnum.HOLE_TYPE_SLOTTED;
            bolt.SlottedHoleX = 0.0;
            bolt.SlottedHoleY = Math.Max(0.0, param.S1 + param.S2 - bolt.BoltSize - bolt.Tolerance);
            bolt.Hole1 = true;
            bolt.Hole2 = false;
            bolt.Position.Rotation = front
                ? Position.RotationEnum.FRONT
                : Position.RotationEnum.BACK;

            InsertBolt(bolt, p, beam, R_s, R_e, edgeV, boltSpacing, 0);

            // The fitting lies edgeH behind the bolt row, so the bolts sit midway between the cut
            // and the free edge. No flange cope is made in this variant.
            var R_c = new Point(-param.C1 + param.S3 - edgeH, 0, 0);
            var R_plane = new GeometricPlane(R_c, new Vector(-100, 0, 0));
            Tools.CreateFitting(beam, R_plane);

            InsertWeld(
                p,
                primary,
                BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                param.W3,
                param.W3,
                Weld.WeldPositionEnum.WELD_POSITION_PLUS_X,
                "Typ");

            return p;
        }
    }
}
