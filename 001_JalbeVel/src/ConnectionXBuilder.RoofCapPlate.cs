/*
 * Builds a contour plate that bridges two long strips around a member, welds it to two cover
 * plates and bolts it to two top fuse plates. When beamIndex is 0 the outline is traced point by
 * point in local X/Y, inserted, stored in partIndex as RoofCapPlate at index 0, and welded along
 * its two inner long edges. For every beamIndex the bolt step then reads back the RoofCapPlate at
 * index 0, so the call with beamIndex 0 must come first. When both beam1 and beam2 are set, the
 * outline also reaches across the second beam's bolt rows.
 */
using WelriVo.Common;
using System;
using Tekla.Structures.Geometry3d;
using T3D = Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        #region Private methods

        // ReSharper disable InconsistentNaming
        private Part CreateRoofCapPlate(Part column, Part beam, bool left, double width, double edgeX, double edgeY,
           double spacing, double beam2spacing, ConnectionXData.Parameters param, ConnectionXData.Parameters beam2param,
           ConnectionXData.PartAttributes attributes, double heightc, double edge, double spacingO,
           BoltArray overSizeBolt, bool behind, int beamIndex, GeometricPlane centerPlane, bool DragCond)
        // ReSharper restore InconsistentNaming
        {
            // Twin mode holds only when both beam fields are set. In twin mode the outline runs
            // out to x4; otherwise it stops at x3.
            bool twin = beam1 != null && beam2 != null;
            // The two top fuse plates stored for this beam are the parts that the oversized bolts
            // join to the plate at the end.
            var topFusePlate1 = partIndex.GetPlate(PartCategory.TopFusePlate, beamIndex);
            var topFusePlate2 = partIndex.GetPlate(PartCategory.TopFusePlate, beamIndex, 1);
            CoordinateSystem Primary_coordinateSystem = column.GetCoordinateSystem();
            Vector normal = centerPlane.Normal.Cross(new Vector(1, 0, 0)).GetNormal();
            // zOffset is the outer long edge on the negative side: half the width plus T1 plus the
            // strip width C4. For example, width 200, T1 10 and C4 50 give -160.
            double zOffset = -(0.5 * width + param.T1 + param.C4);
            var P = param.P;
            var BeamP = beam2param.P;
            var M = param.M;
            // With DragCond the bolt counts come from PTop and MTop instead of P and M. This moves
            // both the outline end y and the ends of the bolt groups.
            if (DragCond)
            {
                P = param.PTop;
                BeamP = beam2param.PTop;
                M = param.MTop;
            }
            // Only the first beam creates, inserts and welds the plate; calls for other beams only
            // add bolts to it.
            if (beamIndex == 0)
            {
                var plate = attributes.InitContourPlate(param.T6, Position.DepthEnum.BEHIND);
                // offset5 and offset7 are the inner long edges at minus and plus (half width +
                // T1), and offset6 is the outer edge on the positive side. With width 200 and T1
                // 10 they are -110, 110 and 160, so each strip is C4 wide.
                double offset5 = -(0.5 * width + param.T1);
                double offset6 = 0.5 * width + param.T1 + param.C4;
                double offset7 = 0.5 * width + param.T1;
                // y is the plate end on the positive X side: (P - 1) bolt spaces plus P1. For
                // example, P 3, spacing 75 and P1 40 give 190.
                double y = (P - 1) * spacing + param.P1;
                // x1 and x3 bound the middle band that links the strips, heightc apart. x4 reaches
                // further by another C1 - C3 plus the second beam's bolt rows. For example, C1 60,
                // C3 10, heightc 300, BeamP 3, beam2spacing 75 and beam2 P1 40 give x1 -50, x3
                // -350 and x4 -590.
                double x1 = -(param.C1 - param.C3);
                double x3 = -(param.C1 - param.C3 + heightc);
                double x4 = -((param.C1 - param.C3) * 2 + heightc + (BeamP - 1) * beam2spacing + beam2param.P1);
                // chamfer1 rounds corners on the first member's side and chamfer2 those at x3 and
                // x4; each takes its radius from its own P3.
                double chamfer1 = param.P3;
                double chamfer2 = beam2param.P3;
                #region Dimensions
                //Main Member
                double N1 = param.LExtLeft;
                // A tab is drawn only when both its length N and its width L are positive; a zero
                // or negative value in either skips that tab.
                double L1 = param.WExtLeft;
                double N2 = param.LExtRight;
                double L2 = param.WExtRight;
                //Beam 1
                double N3 = beam2param.LExtLeft;
                double L3 = beam2param.WExtLeft;
                double N4 = beam2param.LExtRight;
                double L4 = beam2param.WExtRight;
                #endregion
                if (twin)
                {
                    // Any active tab needs the detailed outline. Without tabs, the plain twin
                    // outline below traces the same points minus the tabs.
                    if ((N1 > 0 && L1 > 0) || (N2 > 0 && L2 > 0) || (N4 > 0 && L4 > 0) || (N3 > 0 && L3 > 0))
                    {
                        //*********Define Top Fuse Plate Points*********
                        #region top Member
                        if (N1 > 0 && L1 > 0)
                        {
                            // The outline starts at the y end and runs along the negative outer
                            // edge toward x4. It goes round the x4 notch, back along the positive
                            // outer edge, and round the y notch. A tab steps out by L over the
                            // last N of length at its end, and its inner corner is rounded.
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, zOffset - L1, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N1, zOffset - L1, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N1, zOffset, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        }
                        else
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, zOffset, 0), new Chamfer()));
                        }
                        // The second beam's tabs mirror the first member's tabs, but they are
                        // measured from x4 inward by N3 and N4.
                        if (N3 > 0 && L3 > 0)
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4 + N3, zOffset, 0), new Chamfer(chamfer2, chamfer2, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4 + N3, zOffset - L3, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, zOffset - L3, 0), new Chamfer()));
                        }
                        else
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, zOffset, 0), new Chamfer()));
                        }
                        // From x4 the outline steps in to offset5, runs to x3 and comes back out
                        // at offset7. This cuts a notch between the inner edges that is open on
                        // the x4 side.
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset5, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset5, 0), new Chamfer(chamfer2, chamfer2, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset7, 0), new Chamfer(chamfer2, chamfer2, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset7, 0), new Chamfer()));
                        if (N4 > 0 && L4 > 0)
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset6 + L4, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4 + N4, offset6 + L4, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4 + N4, offset6, 0), new Chamfer(chamfer2, chamfer2, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        }
                        else
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset6, 0), new Chamfer()));
                        }
                        // The positive side's y-end tab is traced in reverse order so that the
                        // contour keeps one winding direction.
                        if (N2 > 0 && L2 > 0)
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N2, offset6, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N2, offset6 + L2, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset6 + L2, 0), new Chamfer()));
                        }
                        else
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset6, 0), new Chamfer()));
                        }
                        // The matching notch on the y side runs in to x1. This leaves the band
                        // between x3 and x1 as the only link between the two strips.
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset7, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset7, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset5, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset5, 0), new Chamfer()));
                        #endregion
                    }
                    else
                    {
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, zOffset, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, zOffset, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset5, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset5, 0), new Chamfer(chamfer2, chamfer2, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset7, 0), new Chamfer(chamfer2, chamfer2, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset7, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x4, offset6, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset6, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset7, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset7, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset5, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset5, 0), new Chamfer()));
                    }
                }
                else
                {
                    // The plane passes through the column origin with the column Y axis as its
                    // normal. The edge line along zOffset must cross this plane, because the X of
                    // the crossing point is read directly.
                    GeometricPlane gPlane = new GeometricPlane(Primary_coordinateSystem.Origin, Primary_coordinateSystem.AxisY);
                    T3D.Point beamFlangeLocation = Intersection.LineToPlane(new T3D.Line(new T3D.Point(y, zOffset, 0), new T3D.Point(x3, zOffset, 0)), gPlane);
                    if ((N1 > 0 && L1 > 0) || (N2 > 0 && L2 > 0))
                    {
                        //*********Define Top Fuse Plate Points*********
                        #region top Member
                        if (N1 > 0 && L1 > 0)
                        {
                            //like the weld cut coping cut
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, zOffset - L1, 0), new Chamfer()));
                            // In single-beam mode the tab is split in two. It covers y - N1 to y,
                            // returns to zOffset until beamFlangeLocation.X - DF_B1_SPACING, and
                            // then steps out by L1 again up to x3.
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N1, zOffset - L1, 0), new Chamfer()));
                            // top left
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N1, zOffset, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                            // this for middle cut
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(beamFlangeLocation.X - this.data.DF_B1_SPACING, zOffset, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                            // go down half way
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(beamFlangeLocation.X - this.data.DF_B1_SPACING, zOffset - L1, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, zOffset - L1, 0), new Chamfer()));
                        }
                        else
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, zOffset, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, zOffset, 0), new Chamfer()));
                        }
                        if (N2 > 0 && L2 > 0)
                        {
                            //to top middle
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset6 + L2, 0), new Chamfer()));
                            // The positive side mirrors the split tab. It runs from x3 at offset6
                            // + L2, steps back at the same middle X, and steps out again over the
                            // last N2 before y.
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(beamFlangeLocation.X - this.data.DF_B1_SPACING, offset6 + L2, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(beamFlangeLocation.X - this.data.DF_B1_SPACING, offset6, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                            //end of middle left side vertical - this is where we extend halfway
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N2, offset6, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                            //Cut to coping
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y - N2, offset6 + L2, 0), new Chamfer()));
                            //Go to Top
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset6 + L2, 0), new Chamfer()));
                        }
                        else
                        {
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset6, 0), new Chamfer()));
                            plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset6, 0), new Chamfer()));
                        }
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset7, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset7, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset5, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset5, 0), new Chamfer()));

                        #endregion
                    }
                    else
                    {
                        // Without tabs both outer edges run straight from x3 to y, and only the
                        // y-side notch is cut.
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, zOffset, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, zOffset, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x3, offset6, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset6, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset7, 0), new Chamfer()));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset7, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(x1, offset5, 0), new Chamfer(chamfer1, chamfer1, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new ContourPoint(new T3D.Point(y, offset5, 0), new Chamfer()));
                    }
                }
                plate.Insert();
                // The plate is stored under the current beamIndex. Inside this branch that index
                // is always 0, which is the slot the bolt step reads back.
                partIndex.AddPlate(plate, PartCategory.RoofCapPlate, beamIndex);
                #region Welds to cover plates
                // The outermost planes of primary in -X and +X, each offset by C3 minus the
                // holdback, set where the weld lines start and end.
                var PlaneVerticalExtrema1 = Tools.GetLocalExtremaPlane(primary, new Vector(-1, 0, 0));
                var PlaneVerticalExtrema2 = Tools.GetLocalExtremaPlane(primary, new Vector(1, 0, 0));
                // The holdback is W2 capped at one inch. For example, W2 of half an inch keeps
                // half an inch, and a larger W2 keeps one inch.
                var weldHoldback = Math.Min(param.W2, AiscTables.OneInch);
                // In twin mode cover plate index 1 takes the offset5 edge and index 0 the offset7
                // edge; the single-beam case swaps them.
                var coverPlate = partIndex.GetPlate(PartCategory.CoverPlate, 0, 1);
                var coverPlate2 = partIndex.GetPlate(PartCategory.CoverPlate, 0, 0);
                if (!twin)
                {
                    coverPlate = partIndex.GetPlate(PartCategory.CoverPlate, 0, 0);
                    coverPlate2 = partIndex.GetPlate(PartCategory.CoverPlate, 0, 1);
                }
                // Each weld point is where a line along an inner edge, at z = -T6 (the plate
                // thickness), crosses one of the offset planes.
                var verPoints1 = new[]
                {
                    Intersection.LineToPlane(new T3D.Line(new T3D.Point(y, offset5,-param.T6) ,new T3D.Point(x4, offset5,-param.T6)),PlaneVerticalExtrema2.Offset(param.C3 - weldHoldback)),
                    Intersection.LineToPlane(new T3D.Line(new T3D.Point(y, offset5,-param.T6) ,new T3D.Point(x4, offset5,-param.T6)),PlaneVerticalExtrema1.Offset(param.C3 - weldHoldback))
                };
                // Both welds are built from the same W2 and Weld2Note, so changing either value
                // changes both edge welds.
                var WpTop = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W2, Weld2Note);
                InsertPolyWeld(WpTop, plate, coverPlate, verPoints1);

                // The second weld lists its end points in the opposite plane order to the first.
                var verPoints2 = new[]
                {
                    Intersection.LineToPlane(new T3D.Line(new T3D.Point(y, offset7,-param.T6) ,new T3D.Point(x4, offset7,-param.T6)),PlaneVerticalExtrema1.Offset(param.C3 - weldHoldback)),
                    Intersection.LineToPlane(new T3D.Line(new T3D.Point(y, offset7,-param.T6) ,new T3D.Point(x4, offset7,-param.T6)),PlaneVerticalExtrema2.Offset(param.C3 - weldHoldback)),

                };
                var WpBottom = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W2, Weld2Note);
                InsertPolyWeld(WpBottom, plate, coverPlate2, verPoints2);

                #endregion
            }
            //Over sized bolt holes in plate
            var oversizeBoltGroup = overSizeBolt.Clone();
            // The plate is read back from partIndex rather than taken from the local plate. This
            // lets calls with beamIndex above 0 bolt through the plate made by the first call.
            var plateNew = partIndex.GetPlate(PartCategory.RoofCapPlate, 0);
            // The bolt line's positive end is (P - 1) spaces plus edge. For example, P 3, spacing
            // 75 and edge 40 give 190.
            var firstPoint = new Point((P - 1) * spacing + edge, zOffset, 0.0);
            // The negative end adds C1 + C2, (M - 1) spaces and edge. For example, M 2, C1 + C2 of
            // 100, spacing 75 and edge 40 give -215.
            double num1 = -(param.C1 + param.C2 + (M - 1) * spacing + edge);
            double x5 = firstPoint.X;
            // y3 puts the first bolt line on the side chosen by left, at half width + T1 + C5;
            // width 200, T1 10 and C5 30 give 140 or -140.
            double y3 = (left ? 1.0 : -1.0) * (0.5 * width + param.T1 + param.C5);
            double z = param.T6;
            Point point1 = new Point(num1, y3, z);
            Point point2 = new Point(x5, y3, z);
            ConnectionXBuilder.Spacing spacing1 = new ConnectionXBuilder.Spacing(
                M - 1,
                spacing,
                1,
                param.C1 + param.C2,
                P - 1,
                spacing);
            // behind decides which of the two hole flags is set; exactly one of them is true.
            oversizeBoltGroup.Hole1 = behind;
            oversizeBoltGroup.Hole2 = !behind;
            oversizeBoltGroup.Position.Rotation = Position.RotationEnum.FRONT;
            // This joins topFusePlate1 to the plate along y3, using the same spacing object for
            // both bolt inserts.
            InsertBolt(oversizeBoltGroup, topFusePlate1, plateNew, point1, point2, edge, spacing1, 0.0, null);
            // The second bolt line is always on the negative side, whatever left is.
            var y1 = -(0.5 * width + param.T1 + param.C5);
            var point3 = new Point(num1, y1, z);
            var point4 = new Point(x5, y1, z);
            // The same bolt group object and spacing are reused here to join topFusePlate2 along
            // y1.
            InsertBolt(oversizeBoltGroup, topFusePlate2, plateNew, point3, point4, edge, spacing1, 0.0, null);
            // For every beamIndex this returns the plate stored at index 0, not a newly built one.
            return plateNew;
        }
        #endregion
    }
}
