/*
 * Builds a roof cap plate as a contour in a local frame, with x along the bolt lines and y across
 * them, symmetric about y = 0. One beam's bolts sit near the right edge, and a second beam's bolts
 * sit toward the far edge when the builder's beam1 and beam2 fields are both set. The plate is
 * inserted and registered in partIndex under RoofCapPlate. It is then fillet-welded along both
 * long edges to the two cover plates already stored in partIndex. Finally, two rows of
 * oversize-hole bolts are placed through it into each beam, so the cover plates must be registered
 * before this runs.
 */
using WelriVo.Common;
using System;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Line = Tekla.Structures.Geometry3d.Line;
using Point = Tekla.Structures.Geometry3d.Point;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Of the parameters, column, left, edgeX, edgeY, behind and centerPlane feed nothing that
        /// reaches the plate, welds or bolts. The incoming edge and spacingO values are overwritten
        /// by the bolt template lookups.
        /// </summary>
        private Part Create_R3_RoofCapPlate(Part column, Part beam, Part beam2, bool left, double width, double edgeX, double edgeY, double spacing, double beam2spacing, ConnectionXData.Parameters param, ConnectionXData.Parameters beam2param, ConnectionXData.PartAttributes attributes, double heightc, double edge, double spacingO, BoltArray overSizeBolt, bool behind, int beamIndex, int beam2Index, GeometricPlane centerPlane, bool DragCond)
        {
            // Unified Cap Plate

            bool has_two_beams = beam1 != null && this.beam2 != null;

            var columnAxis = column.GetCoordinateSystem();
            Vector planeX = centerPlane.Normal.Cross(new Vector(1, 0, 0)).GetNormal();

            //
            // Edge Offsets 
            //
            var beamA_CopeWidth = param.LExtLeft;
            // Each LExt/WExt pair is a length and depth for one corner of the plate, and a pair
            // only takes effect when both values are positive.
            var beamA_CopeHight = param.WExtLeft;
            var beamA_CopeRightWidth = param.LExtRight;
            var beamA_CopeRightHight = param.WExtRight;
            var beamB_CopeWidth = beam2param.LExtLeft;
            var beamB_CopeHight = beam2param.WExtLeft;
            var beamB_CopeRightWidth = beam2param.LExtRight;
            var beamB_CopeRightHight = beam2param.WExtRight;
            var beamA_Rad = param.PltRad;
            var beamB_Rad = beam2param.PltRad;


            // The gap between the cover plate face and the cap plate edge depends on the
            // connection type. Type 0 uses C4; any other type uses the weld size W2 plus 6.35. For
            // example, W2 = 8 gives 14.35.
            var WeldSpace = param.df_conn_type == 0 ? param.C4 : param.W2 + 6.35;
            // Negative y is the top side. For example, width 200, T1 10 and WeldSpace 14.35 give
            // top = -124.35, and bottom below mirrors it at +124.35.
            var top = -(0.5 * width + param.T1 + WeldSpace);

            // DragCond switches both beams to their MTop bolt counts, which changes both the plate
            // length and the number of bolts per row.
            var M = DragCond ? param.MTop : param.M;
            var M2 = DragCond ? beam2param.MTop : beam2param.M;

            var DepthEnumOBJ = Position.DepthEnum.FRONT;

            var plate = attributes.InitContourPlate(param.T2, DepthEnumOBJ);

            var bottom = 0.5 * width + param.T1 + WeldSpace;
            var halfWidth = width / 2;
            var centerToEdgeOfColumn_FLANGE = halfWidth + param.W4 + param.T1 + 6.35;            

            // The right edge lies Edge2 past the outermost bolt. For example, M = 3, spacing 76.2
            // and Edge2 38.1 put the bolts at 152.4 and 0, and the edge at 190.5.
            var right = (M - 1) * spacing + param.Edge2;

            // With one beam, the far edge is -(C1 - C3 + heightc). For example, C1 50, C3 20 and
            // heightc 30 give -60.
            var bottomEdgeOfCapPlate = -(param.C1 - param.C3 + heightc);

            var tf = 0.0;
            column.GetReportProperty("PROFILE.FLANGE_THICKNESS", ref tf);


            if (has_two_beams)
            {
                // With two beams, the far edge is the second beam's first bolt position c
                // (computed the same way at the bolt loop), less its bolt run and Edge2. For
                // example, C1 50, C3 20, heightc 30, beam2 C3 20, beam2 C1 50, M2 2, beam2spacing
                // 76.2 and Edge2 38.1 give c = -90, bolts at -90 and -166.2, and an edge at
                // -204.3.
                bottomEdgeOfCapPlate = -param.C1 + param.C3 - heightc +  beam2param.C3 - (beam2param.C1 + (M2 - 1) * beam2spacing + beam2param.Edge2); // Offgauge of beam2 minus ( edge distance of last bolt2 - plate height )
            }

            // When no corner has both dimensions positive, the plain rectangle in the else branch
            // is used instead.
            if (
                ((beamA_CopeWidth > 0 && beamA_CopeHight > 0) ||
                (beamA_CopeRightWidth > 0 && beamA_CopeRightHight > 0) ||
                (beamB_CopeWidth > 0 && beamB_CopeHight > 0) ||
                (beamB_CopeRightWidth > 0 && beamB_CopeRightHight > 0))
            )
            {
                // The points are added in one fixed walk: from the right-top corner along the top
                // edge to the far edge, across, and back along the bottom edge. Reordering any of
                // them would twist the polygon.
                if (beamA_CopeWidth > 0 && beamA_CopeHight > 0)
                {
                    // The tab pushes the corner out past the top edge by WExtLeft over a length
                    // LExtLeft measured back from the right edge. The rounding with PltRad sits
                    // where the tab rejoins the edge.
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right, top - beamA_CopeHight, 0), new Tekla.Structures.Model.Chamfer()));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right - beamA_CopeWidth, top - beamA_CopeHight, 0), new Tekla.Structures.Model.Chamfer()));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right - beamA_CopeWidth, top, 0), new Tekla.Structures.Model.Chamfer(beamA_Rad, beamA_Rad, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                }
                else
                {
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right, top, 0), new Tekla.Structures.Model.Chamfer()));
                }

                // The second beam's tabs are skipped when only one beam is present, even if
                // beam2param carries tab sizes.
                if (has_two_beams && beamB_CopeWidth > 0 && beamB_CopeHight > 0) {
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate + beamB_CopeWidth, top, 0), new Tekla.Structures.Model.Chamfer(beamB_Rad, beamB_Rad, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate + beamB_CopeWidth, top - beamB_CopeHight, 0), new Tekla.Structures.Model.Chamfer()));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate, top - beamB_CopeHight, 0), new Tekla.Structures.Model.Chamfer()));
                }
                else {
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate, top, 0), new Tekla.Structures.Model.Chamfer()));
                }
                if (has_two_beams && beamB_CopeRightWidth > 0 && beamB_CopeRightHight > 0)
                {
                    // This mirrors the top-side tab for beam B onto the bottom side, growing y
                    // past bottom by WExtRight.
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate, bottom + beamB_CopeRightHight, 0), new Tekla.Structures.Model.Chamfer()));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate + beamB_CopeRightWidth, bottom + beamB_CopeRightHight, 0), new Tekla.Structures.Model.Chamfer()));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate + beamB_CopeRightWidth, bottom, 0), new Tekla.Structures.Model.Chamfer(beamB_Rad, beamB_Rad, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                }
                else {
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate, bottom, 0), new Tekla.Structures.Model.Chamfer()));
                }
                    if (beamA_CopeRightWidth > 0 && beamA_CopeRightHight > 0)
                {
                    // The last corner returns toward the right edge, and the contour closes back
                    // to the first point added.
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right - beamA_CopeRightWidth, bottom, 0), new Tekla.Structures.Model.Chamfer(beamA_Rad, beamA_Rad, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right - beamA_CopeRightWidth, bottom + beamA_CopeRightHight, 0), new Tekla.Structures.Model.Chamfer()));
                        plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right, bottom + beamA_CopeRightHight, 0), new Tekla.Structures.Model.Chamfer()));
                }
                else {
                    plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right, bottom, 0), new Tekla.Structures.Model.Chamfer()));
                }
            } else {
                // The plain rectangle spans right to bottomEdgeOfCapPlate in x and top to bottom
                // in y.
                plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right, top, 0), new Tekla.Structures.Model.Chamfer()));
                plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate, top, 0), new Tekla.Structures.Model.Chamfer()));
                plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(bottomEdgeOfCapPlate, bottom, 0), new Tekla.Structures.Model.Chamfer()));
                plate.Contour.AddContourPoint(new Tekla.Structures.Model.ContourPoint(new Point(right, bottom, 0), new Tekla.Structures.Model.Chamfer()));
            }
            plate.Insert();
            partIndex.AddPlate(plate, PartCategory.RoofCapPlate, beamIndex);

            // The planes bounding the primary part along -x and +x limit how far each weld runs.
            var beamLeftExtremaPlane = Common.Tools.GetLocalExtremaPlane(primary, new Vector(-1, 0, 0));
            var beamRightExtremaPlane = Common.Tools.GetLocalExtremaPlane(primary, new Vector(1, 0, 0));
            // The holdback is the weld size capped at one inch. The planes are shifted by C3 minus
            // it, so a smaller weld leaves a longer run.
            var weldHoldback = Math.Min(param.W2, AiscTables.OneInch);
            // Cover plate index 1 pairs with the top edge and index 0 with the bottom edge.
            var covP1 = partIndex.GetPlate(PartCategory.CoverPlate, 0, 1);
            var covP2 = partIndex.GetPlate(PartCategory.CoverPlate, 0, 0);

            // The weld lines sit on the cover plate faces at ±(0.5 * width + T1), without
            // WeldSpace, which is inside the plate outline.
            top = -(0.5 * width + param.T1);
            bottom = 0.5 * width + param.T1;
            // Each point is where the top edge line crosses one offset plane. The result is a
            // two-point weld path from the right-side plane to the left-side plane.
            Point[] p1 = {
                Intersection.LineToPlane(
                    new Line(new Point(right, top, 0), new Point(bottomEdgeOfCapPlate, top, 0)),
                    beamRightExtremaPlane.Offset(param.C3 - weldHoldback)),
                Intersection.LineToPlane(
                    new Line(new Point(right, top, 0), new Point(bottomEdgeOfCapPlate, top, 0)),
                    beamLeftExtremaPlane.Offset(param.C3 - weldHoldback))
            };
            Tekla.Structures.Model.Weld w1 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W2, Weld2Note);
            InsertPolyWeld(w1, plate, covP1, p1);
           
            // The bottom path lists the left plane first, the reverse of the top path.
            Point[] p2 = {
                Intersection.LineToPlane(
                    new Line(new Point(right, bottom, 0), new Point(bottomEdgeOfCapPlate, bottom, 0)),
                    beamLeftExtremaPlane.Offset(param.C3 - weldHoldback)),
                Intersection.LineToPlane(
                    new Line(new Point(right, bottom, 0), new Point(bottomEdgeOfCapPlate, bottom, 0)),
                    beamRightExtremaPlane.Offset(param.C3 - weldHoldback))
            };
            Tekla.Structures.Model.Weld w2 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W2, Weld2Note);
            InsertPolyWeld(w2, plate, covP2, p2);

            // The plate bolted and returned is whichever one sits at index 0 of RoofCapPlate in
            // partIndex.
            var CapPlate = partIndex.GetPlate(PartCategory.RoofCapPlate, 0);

            var overSizeBoltTop = overSizeBolt.Clone();
            overSizeBoltTop.Hole1 = true;

            // Pass 0 places the row at y = +C5 and pass 1 at y = -C5, so each beam gets two
            // parallel rows.
            for (int i = 0; i < 2; i++)
            {
                // The template is fetched fresh on each pass with oversize holes, and it
                // overwrites edge and spacingO.
                var bolt = data.GetBoltTemplate(beamIndex, out edge, out spacingO, false, AiscTables.HoleType.Oversize);
                bolt.Hole1 = true;
                bolt.Hole2 = false;

                double offsetY = (i == 0 ? 1 : -1) * param.C5;
                // The row runs from (M - 1) * spacing down to 0. For example, M = 3 and spacing
                // 76.2 put bolts at 152.4, 76.2 and 0.
                Point startPoint = new Point((M - 1) * spacing, offsetY, 0);
                Point endPoint = new Point(0, offsetY, 0);

                Spacing patternSpacing = new Spacing(M - 1, spacing);


                bolt.Position.Rotation = Position.RotationEnum.FRONT;

                InsertBolt(bolt, CapPlate, beam, startPoint, endPoint, 0, patternSpacing);

                if (has_two_beams) {

                    bolt = data.GetBoltTemplate(beam2Index, out edge, out spacingO, false, AiscTables.HoleType.Oversize);
                    bolt.Hole1 = true;
                    bolt.Hole2 = false;
                    
                    // The value c is the second beam's bolt nearest the first beam, and its row
                    // extends toward negative x by (M2 - 1) * beam2spacing.
                    var c = -param.C1 + param.C3 - heightc + beam2param.C3 - beam2param.C1;
                    startPoint = new Point(c - (M2 - 1) * beam2spacing, offsetY, 0);
                    endPoint = new Point(c, offsetY, 0);
                    patternSpacing = new Spacing(M2 - 1, beam2spacing);
                    bolt.Position.Rotation = Position.RotationEnum.FRONT;

                    // Bolts for the second beam connect the cap plate to the beam2 parameter,
                    // while the two-beam check relies on the builder's fields.
                    InsertBolt(bolt, CapPlate, beam2, startPoint, endPoint, 0, patternSpacing);

                }
            }

            // The caller receives the indexed cap plate after its welds and bolts are in the
            // model.
            return CapPlate;


        }
    }
}
