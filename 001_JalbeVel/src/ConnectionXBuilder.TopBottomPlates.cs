/*
 * Builds and inserts contour plates for a beam-to-column connection: an extended plate shaped to
 * optional length and width extensions, and a top or bottom flange plate with its bolts and welds.
 * Both methods lay out the outline in a local frame, with X along the beam and Y across it, then
 * call Insert, so the corner order sets the final shape. CreateTopBotPlate also moves the
 * column-side edge to where the beam axis meets a line offset by half the gap, adds two bolt
 * lines, and welds the plate's long edges to two cover plates taken from partIndex.
 */
using System;
using Tsm = Tekla.Structures.Model;
using Tsmp = Tekla.Structures.Model.Position;
using Tsg3d = Tekla.Structures.Geometry3d;
using Extensions = WelriVo.Common.Extensions;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        #region CreateExtendedExtContPlt
        /// <summary>
        /// Picks the bolt count and extension sizes for one side, then traces a closed outline that
        /// starts at the column-side edge, steps out to the extension width, may cut a notch with
        /// rounded corners, and ends one edge distance past the last bolt. It counts as a two-beam
        /// case only when the beam1 and beam2 fields are both set, and the plate is inserted before
        /// it is returned.
        /// </summary>
        private Tsm.Part CreateExtendedExtContPlt(int beamIndex, Tsm.Part topPlate, bool left, double bfcol, double dCol, double edgeXstd, double spacing, ConnectionXData.Parameters beam1param, ConnectionXData.PartAttributes attributes, ConnectionXData.Parameters beam2param, double heightc, bool DragCond)
        {
            // With DragCond set, the PTop bolt counts are used instead of P, for both beams.
            int beam1n = DragCond ? beam1param.PTop : beam1param.P;
            int beam2n = DragCond ? beam2param.PTop : beam2param.P;
            bool IsTwoBeam = beam1 != null && beam2 != null;

            // The left flag chooses the left or right extension values, and it also flips the sign
            // of every Y coordinate below.
            double beam1ext = left ? beam1param.LExtLeft : beam1param.LExtRight;
            double beam1wExt = left ? beam1param.WExtLeft : beam1param.WExtRight;
            // Beam 2 extensions stay zero unless both beams exist and beam2param is given.
            double beam2ext = (IsTwoBeam && beam2param != null) ? left ? beam2param.LExtLeft : beam2param.LExtRight : 0;
            double beam2wExt = (IsTwoBeam && beam2param != null) ? left ? beam2param.WExtLeft : beam2param.WExtRight : 0;
            
            // Thickness comes from beam1param.T5, and the plate sits BEHIND its contour.
            var plate = attributes.InitContourPlate(beam1param.T5, Tsmp.DepthEnum.BEHIND);
            var cont = plate.Contour;
            double columnLeftFace = -(beam1param.C1 - beam1param.C3 + heightc);
            double extStartPt = -(beam1param.C1 + dCol / 2 + spacing);
            // Both end lines are measured from the first bolt: extEndPt2 is the far plate edge and
            // extEndPt1 is that edge pulled back by the length extension. For example, 4 bolts at
            // 75 with edgeXstd 40 give extEndPt2 = 265, and with beam1ext 100 they give extEndPt1
            // = 165.
            double extEndPt1 = (beam1n - 1) * spacing + edgeXstd - beam1ext;
            double extEndPt2 = (beam1n - 1) * spacing + edgeXstd;

            double beam2extStartPt = 0.0;
            // Y values grow outward from the flange edge: for example, bfcol 200, T1 10, C4 20 and
            // a width extension of 50 give 110, 130 and 180 on the left, or -110, -130 and -180 on
            // the right.
            double beam1extTopPt = (left ? 1 : -1) * (bfcol / 2 + beam1param.T1);
            double beam1extBotPt = (left ? 1 : -1) * (bfcol / 2 + beam1param.T1 + beam1param.C4);
            double beam1extEdgeHoldBackPt = (left ? 1 : -1) * (bfcol / 2 + beam1param.T1 + beam1param.C4 + beam1wExt);
            double beam2extTopPt = 0.0;
            // The notch corners are rounded with a radius of half F6.
            double holdbackAvoid = beam1param.F6 / 2;
            // edgeAvoidPt is the single-beam limit: the notch is drawn only while the length
            // extension is shorter than this distance.
            double edgeAvoidPt = dCol / 2 + beam1param.C1 + (beam1n - 1) * spacing + edgeXstd;
            double beam2extEndPt = 0.0;

            // In the two-beam case the outline starts from beam 2's bolt group on the far side of
            // the column, not from the column face.
            if (IsTwoBeam)
            {
                // Beam 2's far edge lies one column depth plus beam 2's bolt run and edge distance
                // behind the origin.
                beam2extStartPt = -beam1param.C1 - dCol - ((beam2n - 1) * spacing + edgeXstd);
                beam2extTopPt = (left ? 1 : -1) * (bfcol / 2 + beam1param.T1 + beam1param.C4 + beam2wExt);
                // The notch now starts where beam 2's length extension ends, so extStartPt moves
                // forward from beam2extStartPt by beam2ext.
                extStartPt = beam2extStartPt + beam2ext;
                beam2extEndPt = dCol / 2 + beam2param.C1 + (beam2n - 1) * spacing + edgeXstd;

                // These two corners rise from the flange line to beam 2's extension width at the
                // far end.
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extStartPt, beam1extTopPt, 0), new Tsm.Chamfer()));
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extStartPt, beam2extTopPt, 0), new Tsm.Chamfer()));

                // When beam 2's extension reaches past extEndPt1, no notch is drawn and the
                // outline jumps straight to the beam 1 corners.
                if (extStartPt < extEndPt1)
                {
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extStartPt, beam2extTopPt, 0), new Tsm.Chamfer()));
                    // The notch drops back to the C4 line between the two extensions, and both of
                    // its inner corners are rounded.
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extStartPt, beam1extBotPt, 0), new Tsm.Chamfer(holdbackAvoid, holdbackAvoid, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt1, beam1extBotPt, 0), new Tsm.Chamfer(holdbackAvoid, holdbackAvoid, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt1, beam1extEdgeHoldBackPt, 0), new Tsm.Chamfer()));
                }

                // The last two corners close the outline at the far edge; Tekla joins the final
                // point back to the first.
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt2, beam1extEdgeHoldBackPt, 0), new Tsm.Chamfer()));
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt2, beam1extTopPt, 0), new Tsm.Chamfer()));
            }
            else
            {
                // With one beam, the outline starts at the column-side face and goes straight out
                // to the full extension width.
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1extTopPt, 0), new Tsm.Chamfer()));
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1extEdgeHoldBackPt, 0), new Tsm.Chamfer()));

                // The notch is added only when the length extension is shorter than edgeAvoidPt,
                // so the width extension covers the bolt end only.
                if (beam1ext < edgeAvoidPt)
                {
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extStartPt, beam1extEdgeHoldBackPt, 0), new Tsm.Chamfer()));
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extStartPt, beam1extBotPt, 0), new Tsm.Chamfer(holdbackAvoid, holdbackAvoid, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt1, beam1extBotPt, 0), new Tsm.Chamfer(holdbackAvoid, holdbackAvoid, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                    cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt1, beam1extEdgeHoldBackPt, 0), new Tsm.Chamfer()));
                }

                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt2, beam1extEdgeHoldBackPt, 0), new Tsm.Chamfer()));
                cont.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(extEndPt2, beam1extTopPt, 0), new Tsm.Chamfer()));
            }

            // Insert commits the plate to the model, which needs all the contour points added
            // beforehand.
            plate.Insert();

            return plate;
        }
        #endregion CreateExtendedExtContPlt
        
        #region CreateTopBotPlate
        /// <summary>
        /// Makes one flange plate for the beam at beamIndex (0 or 1). Its column-side edge comes
        /// from the geometry when two beams meet, its outline takes the extension cut-outs when it
        /// is a top plate, and it then gets two bolt lines and two polyline welds.
        /// </summary>
        private Tsm.Part CreateTopBotPlate(Tsm.Part beam, int beamIndex, bool topPlate, ConnectionXData.Parameters BMparam, ConnectionXData.Parameters BM2param, double width, double depth, double edge, double spacing, ConnectionXData.PartAttributes attributes, Tsm.BoltArray bolt, double heightc, double wExtension, double lExtension, bool DragCond, bool ExtendPlate = false, Tsg3d.CoordinateSystem columnCsys = null, Tsg3d.GeometricPlane beam1Plane = null, Tsg3d.GeometricPlane beam2Plane = null, Tsg3d.Point beam1zero = null, Tsg3d.Point beam2zero = null, Tsm.Beam myBeam = null, Tsm.Beam myColumn = null, Tsg3d.Vector AxisX = null, Tsg3d.CoordinateSystem beamCsys = null, bool slopeupward = false)
        {
            bool IsTwoBeam = beam1 != null && beam2 != null;

            double thickness = BMparam.T2;
            // Top plates are offset to FRONT and bottom plates to BEHIND, so each grows away from
            // the flange it sits on.
            var plate = topPlate ? attributes.InitContourPlate(thickness, Tsmp.DepthEnum.FRONT) : attributes.InitContourPlate(thickness, Tsmp.DepthEnum.BEHIND);

            double columnLeftFace = -(BMparam.C1 - BMparam.C3 + heightc);
        
            // With two beams and no ExtendPlate, the column-side edge is moved to where this
            // beam's axis meets a line parallel to the column X axis, shifted half the gap toward
            // this beam. This keeps the two plates apart by Gap.
            if (IsTwoBeam && !ExtendPlate)
            {
                double gap = BMparam.Gap * 0.5;
                // signOfChange tells which way along column Y to shift. For example, with a column
                // Y X-part of 0.5, AxisX.X of 0.2 gives -1 and 0.8 gives +1; a negative column Y
                // X-part reverses both results.
                int signOfChange = Extensions.UnitY(columnCsys).X < 0 ? AxisX.X < Extensions.UnitY(columnCsys).X ? 1 : -1 : AxisX.X < Extensions.UnitY(columnCsys).X ? -1 : 1;
                // The start point is where the column X axis crosses the plane of beam 1 (index 0)
                // or beam 2.
                Tsg3d.Point intersectionPoint = beamIndex == 0 ? Tsg3d.Intersection.LineToPlane(new Tsg3d.Line(columnCsys.Origin, columnCsys.AxisX), beam1Plane) : Tsg3d.Intersection.LineToPlane(new Tsg3d.Line(columnCsys.Origin, columnCsys.AxisX), beam2Plane);
                // lineY is the column X axis moved by half the gap along the signed column Y
                // direction.
                Tsg3d.Line lineY = new Tsg3d.Line(columnCsys.Origin + (signOfChange * Extensions.UnitY(columnCsys) * gap), columnCsys.AxisX);
                if (topPlate)
                {
                    // For a top plate on an upward slope, the meeting point is found one thickness
                    // out along beam Y and then moved back, so it is measured at the plate face
                    // and not at the beam line.
                    if (slopeupward)
                    {
                        // Point1 of the segment returned by LineToLine lies on the first line,
                        // which is the beam-direction line, so the result stays on the beam axis.
                        Tsg3d.Point intersectionpointY = intersectionPoint + (Extensions.UnitY(beamCsys) * thickness);
                        Tsg3d.Line AxisXnewY = new Tsg3d.Line(intersectionpointY, AxisX);
                        intersectionPoint = Tsg3d.Intersection.LineToLine(AxisXnewY, lineY).Point1 - (Extensions.UnitY(beamCsys) * thickness);
                    }
                    else
                    {
                        Tsg3d.Point pointA = intersectionPoint;
                        Tsg3d.Line AxisXnewY = new Tsg3d.Line(pointA, AxisX);
                        intersectionPoint = Tsg3d.Intersection.LineToLine(AxisXnewY, lineY).Point1;
                    }
                }
                else
                {
                    // Bottom plates need the thickness offset in the opposite slope case from top
                    // plates, and then in the negative beam Y direction.
                    if (slopeupward)
                    {
                        Tsg3d.Point pointA = intersectionPoint;
                        Tsg3d.Line AxisXnewY = new Tsg3d.Line(pointA, AxisX);
                        intersectionPoint = Tsg3d.Intersection.LineToLine(AxisXnewY, lineY).Point1;
                    }
                    else
                    {
                        Tsg3d.Point intersectionpointY = intersectionPoint - (Extensions.UnitY(beamCsys) * thickness);
                        Tsg3d.Line AxisXnewY = new Tsg3d.Line(intersectionpointY, AxisX);
                        intersectionPoint = Tsg3d.Intersection.LineToLine(AxisXnewY, lineY).Point1 + (Extensions.UnitY(beamCsys) * thickness);
                    }
                }
                // Here the column-side edge becomes the negative distance from the meeting point
                // to this beam's zero point, so it sits behind the origin.
                columnLeftFace = topPlate & ExtendPlate ? columnLeftFace : -(beamIndex == 0 ? Tsg3d.Distance.PointToPoint(intersectionPoint, beam1zero) : Tsg3d.Distance.PointToPoint(intersectionPoint, beam2zero));
            }

            // Bolt rows come from M, or from MTop for a top plate under DragCond.
            int n = BMparam.M;
            if (topPlate)
            {
                n = DragCond ? BMparam.MTop : BMparam.M;
            }

            // For beamIndex 0, beam1 means the left extension and beam2 the right; index 1 swaps
            // them, and these values mark the two sides of the same plate.
            double beam1ext = beamIndex == 0 ? BMparam.LExtLeft : BMparam.LExtRight;
            double beam1wExt = beamIndex == 0 ? BMparam.WExtLeft : BMparam.WExtRight;
            // An extension counts only when its width and length are both positive; a zero in
            // either drops it.
            bool beam1ExtPlate = (beam1wExt > 0.0 && beam1ext > 0.0);

            double beam2ext = beamIndex == 0 ? BMparam.LExtRight : BMparam.LExtLeft;
            double beam2wExt = beamIndex == 0 ? BMparam.WExtRight : BMparam.WExtLeft;
            bool beam2ExtPlate = (beam2wExt > 0.0 && beam2ext > 0.0);

            // The plate ends one edge distance before the first bolt at X = 0 and one edge
            // distance past the last bolt.
            double endPt1 = -edge;
            double beam1extendedEndPt = (n - 1) * spacing + edge;
            // Outline widths are half the flange width plus T1 for the narrow part, and plus C4 as
            // well for the wider part.
            double beam1holdbackLineTop = width / 2 + BMparam.T1;
            double beam1holdbackLineBottom = width / 2 + BMparam.T1 + BMparam.C4;
            double radius2 = BMparam.PltRad;

            // The extension start is clamped so it never reaches behind the column-side edge. For
            // example, with the end at 265 and ext 100 it starts at 165; with ext 700 it would
            // start at -435, so it stops at columnLeftFace.
            double beam1extendedStartPt = beam1ExtPlate ? Math.Max(columnLeftFace, beam1extendedEndPt - beam1ext) : columnLeftFace;
            double beam2extendedStartPt = beam2ExtPlate ? Math.Max(columnLeftFace, beam1extendedEndPt - beam2ext) : columnLeftFace;

            // The extension line lies wExt beyond the C4 line.
            double beam1holdbackLineEnd = beam1ExtPlate ? Math.Max(beam1holdbackLineBottom, beam1wExt + beam1holdbackLineBottom) : beam1holdbackLineBottom;
            double beam2holdbackLineEnd = beam2ExtPlate ? Math.Max(beam1holdbackLineBottom, beam2wExt + beam1holdbackLineBottom) : beam1holdbackLineBottom;

            // The HoldbackAvoid flags are true when there is no extension or when the extension
            // was clamped to the column face; then no stepped notch is drawn on that side.
            bool beam1HoldbackAvoid = beam1ExtPlate ? (columnLeftFace == beam1extendedStartPt) : true;
            bool beam2HoldbackAvoid = beam2ExtPlate ? (columnLeftFace == beam2extendedStartPt) : true;

            // Bottom plates, and top plates with no extension, get the plain outline with the
            // narrow part and the wider bolted part.
            if (!(beam1ExtPlate || beam2ExtPlate) || !topPlate)
            {
                plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0), new Tsm.Chamfer()));
                plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
            }

            // Top plates with an extension get one of three outlines, chosen by which sides
            // (positive Y for beam1, negative Y for beam2) have an extension.
            if ((beam1ExtPlate || beam2ExtPlate) && topPlate)
            {
                if (beam1ExtPlate && !beam2ExtPlate)
                {
                    // When the extension runs the full length, a slanted edge goes straight from
                    // the narrow column corner out to the extension line.
                    if (beam1HoldbackAvoid)
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0),  new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedStartPt, beam1holdbackLineEnd, 0),  new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, -beam1holdbackLineBottom, 0),  new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                    }
                    else
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0),  new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineBottom, 0),  new Tsm.Chamfer()));
                        // Otherwise the outline steps out at the extension start, and that inner
                        // corner is rounded with PltRad.
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedStartPt, beam1holdbackLineBottom, 0),  new Tsm.Chamfer(radius2, radius2, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedStartPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                    }
                }
                // Only the negative-Y side is extended here, so the positive side keeps the plain
                // shape and the last point leads on to the shared closing corners.
                if (!beam1ExtPlate & beam2ExtPlate)
                {
                    if (beam2HoldbackAvoid)
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extendedStartPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));
                    }
                    else
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));

                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extendedStartPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extendedStartPt, -beam1holdbackLineBottom, 0), new Tsm.Chamfer(radius2, radius2, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                    }
                }
                // Both sides are extended: the positive side is drawn first, then the far corner
                // on the negative side, then the negative side's start.
                if (beam1ExtPlate & beam2ExtPlate)
                {
                    if (beam1HoldbackAvoid)
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedStartPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                    }
                    else
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedStartPt, beam1holdbackLineBottom, 0), new Tsm.Chamfer(radius2, radius2, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedStartPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, beam1holdbackLineEnd, 0), new Tsm.Chamfer()));
                    }
                    plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam1extendedEndPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));
                    // The negative-Y extension adds the rounded step only when it did not reach
                    // the column face.
                    if (beam2HoldbackAvoid)
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extendedStartPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));
                    }
                    else
                    {
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extendedStartPt, -beam2holdbackLineEnd, 0), new Tsm.Chamfer()));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(beam2extendedStartPt, -beam1holdbackLineBottom, 0), new Tsm.Chamfer(radius2, radius2, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
                        plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, -beam1holdbackLineBottom, 0), new Tsm.Chamfer()));
                    }
                }
            }

            // These corners are added to every outline: the narrow strip runs to the near end line
            // at -edge, and both of its corners there are rounded with PltRad.
            plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(columnLeftFace, -beam1holdbackLineTop, 0), new Tsm.Chamfer()));
            plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(endPt1, -beam1holdbackLineTop, 0), new Tsm.Chamfer(radius2, radius2, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
            plate.Contour.AddContourPoint(new Tsm.ContourPoint(new Tsg3d.Point(endPt1, beam1holdbackLineTop, 0), new Tsm.Chamfer(radius2, radius2, Tsm.Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));

            // The plate must be inserted before the bolts and welds refer to it.
            plate.Insert();

            // Top plates turn on Hole1 and bottom plates turn on Hole2; the later bottom-plate
            // block sets the same values again.
            bolt.Hole1 = topPlate ? true : false;
            bolt.Hole2 = topPlate ? false : true;
            // The bolt lines run from the first bolt at X = 0 to the last bolt at the far end
            // line, less the edge distance.
            double colStartPt = (n - 1) * spacing + edge;

            // The two bolt lines sit at +C5 and -C5 across the plate, at a height of T2.
            double boltSpacing = BMparam.C5;
            double doubleBoltSpacing = -BMparam.C5;
            double boltY = BMparam.T2;

            Tsg3d.Point boltPt1 = new Tsg3d.Point(0, boltSpacing, boltY);
            Tsg3d.Point boltPt2 = new Tsg3d.Point(colStartPt, boltSpacing, boltY);
            Tsg3d.Point boltPt3 = new Tsg3d.Point(0, doubleBoltSpacing, boltY);
            Tsg3d.Point boltPt4 = new Tsg3d.Point(colStartPt, doubleBoltSpacing, boltY);
            // The Spacing object holds n-1 gaps of the given spacing between the bolts on each
            // line.
            Spacing spacingClass = new Spacing(n - 1, spacing);

            bolt.Position.Rotation = Tsmp.RotationEnum.FRONT;
            if (!topPlate)
            {
                bolt.Hole1 = false;
                bolt.Hole2 = true;
            }

            // The same bolt object is used for both lines, so its holes and rotation must be set
            // before the first call.
            InsertBolt(bolt, plate, beam, boltPt1, boltPt2, 0.0, spacingClass);
            InsertBolt(bolt, plate, beam, boltPt3, boltPt4, 0.0, spacingClass);

            // Left and right cover plates swap with beamIndex, so each weld goes to the cover
            // plate on its own side.
            Tsm.Part containingPlateLeft = partIndex.GetPlate(PartCategory.CoverPlate, 0, beamIndex == 0 ? 0 : 1);
            Tsm.Part containingPlateRight = partIndex.GetPlate(PartCategory.CoverPlate, 0, beamIndex == 0 ? 1 : 0);

            // Weld the vertical side of the contour plate to the holdback plate 
            Tsg3d.Point startPt1 = new Tsg3d.Point(columnLeftFace, beam1holdbackLineTop, 0);
            // Each weld line runs along one narrow edge, at ±(half width plus T1), from the
            // column-side edge to X = -(C1 - C3).
            Tsg3d.Point endPt2 = new Tsg3d.Point(-(BMparam.C1 - BMparam.C3), beam1holdbackLineTop, 0);
            Tsg3d.Point startPt3 = new Tsg3d.Point(columnLeftFace, -beam1holdbackLineTop, 0);
            Tsg3d.Point endPt4 = new Tsg3d.Point(-(BMparam.C1 - BMparam.C3), -beam1holdbackLineTop, 0);

            double moveOutOfBounds = 0;
            // Both ends of each weld line are pulled in by W2 or by OneInch, whichever is smaller.
            double weldHoldback = Math.Min(BMparam.W2, Common.AiscTables.OneInch);
            startPt1.Translate(weldHoldback + moveOutOfBounds, 0, 0);
            endPt2.Translate(-weldHoldback, 0, 0);
            startPt3.Translate(weldHoldback + moveOutOfBounds, 0, 0);
            endPt4.Translate(-weldHoldback, 0, 0);

            var weldPointsArray1 = new Tsg3d.Point[2] { startPt1, endPt2 };
            var weldPointsArray2 = new Tsg3d.Point[2] { startPt3, endPt4 };

            // Both welds are fillets on both sides, with size W2 and the note Weld2Note.
            var weldObject1 = InitializeSimpleWeld(
                    Tsm.BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 
                    Tsm.BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 
                    BMparam.W2, 
                    BMparam.W2, 
                    Weld2Note);
            var weldObject2 = InitializeSimpleWeld(
                    Tsm.BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 
                    Tsm.BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 
                    BMparam.W2, 
                    BMparam.W2, 
                    Weld2Note);

            // The positive-Y edge is welded to the left cover plate and the negative-Y edge to the
            // right one.
            InsertPolyWeld(weldObject1, containingPlateLeft, plate, weldPointsArray1);
            InsertPolyWeld(weldObject2, containingPlateRight, plate, weldPointsArray2);

            return plate;
        }
        #endregion CreateTopBotPlate
    }
}
