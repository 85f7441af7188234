/*
 * Builds a one-sided beam-to-column connection from plane geometry. It derives the column and beam
 * face planes and the edge points where the beam meets the column. From those it places the cover
 * plates, then either a roof cap plate or a top clip angle, then a bottom clip angle, the shear
 * tab and, optionally, stiffener plates. Created plates are registered in partIndex under their
 * category and beamIndex. Each clip, cap and shear tab step runs between a workPlaneTool.SetPlane
 * and RestorePlane pair, so the next step starts from the restored plane.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Tekla.Structures;
using Tekla.Structures.Plugins;

using System.Linq;
using WelriVo.Common;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;



namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Reads the per-beam parameters once, computes every plane and point it needs, then
        /// creates and registers the parts in a fixed order.
        /// </summary>
        private void CreateR3SingleSidedCXN(Beam column, Beam beam, int beamIndex)
        {
            //
            // INITIALIZE OBJECTS
            //
            var dfData = data.GetParameters(beamIndex);

            // PlateShift chooses which clip gets the tolerance: 0 gives all of PlateTol to the
            // top, 1 gives it to the bottom, 2 splits it, and any other value gives none. For
            // example, PlateTol = 4 with PlateShift = 2 gives topShift = 2 and btmShift = 2.
            var topShift = (dfData.PlateShift == 0) ? dfData.PlateTol : dfData.PlateShift == 2 ? dfData.PlateTol * 0.5 : 0;
            var btmShift = (dfData.PlateShift == 1) ? dfData.PlateTol : dfData.PlateShift == 2 ? dfData.PlateTol * 0.5 : 0;


            // Connection coordinate systems
            var beamCoord = beam.GetCoordinateSystem();
            // The beam coordinate system supplies the origin and X axis used below, and the column
            // system supplies the Z axis of the cutting plane.
            var columnCoord = column.GetCoordinateSystem();

            // Outward normal for connection
            var n1 = (beamCoord.AxisX.X > 0) ? beamCoord.AxisX : -1 * beamCoord.AxisX;

            // Get column f-to-f width
            var colF2F_box = Tools.GetLocalExtrema(column);
            // The column depth between its Z faces, from its local bounding box, is passed to
            // every plate creator as the connection width.
            var colWidth = colF2F_box.MaxPoint.Z - colF2F_box.MinPoint.Z;

            // Decides whether the column end edge is taken on the beam top face or on the beam
            // bottom face.
            var topUptwd = Tools.IsBeamSlopeUpward(beam, column, 0);

            // This is only a starting value: both cover plate branches overwrite colLength with a
            // plate length.
            var colLength = colF2F_box.MaxPoint.Y - colF2F_box.MinPoint.Y;

            // Top and bottom plate lengths for clip angle options
            var topLength = 0.0;
            // These stay 0 until a cover plate branch sets them, and they later size the top and
            // bottom clips.
            var btmLength = 0.0;

            var beamF2F_box = Tools.GetLocalExtrema(beam);
            // The beam faces at local +Y and -Y are the top and bottom planes that most later
            // intersections start from.
            var beamTopPlate = Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0));
            var beamBotPlate = Tools.GetLocalExtremaPlane(beam, new Vector(0, -1, 0));

            // These names refer to the same plane objects and are only used for the sloped clip
            // lengths.
            var beamTopPlate2 = beamTopPlate;
            var beamBotPlate2 = beamBotPlate;

            //
            // Planes, Intersections, 
            //


            // Column shear plate planes

            var csSlope = new Vector(0, 0, 1);

            // The column face at local +X, where the beam edges are found.
            var columnC3plus = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));

            // The column face at local -X, moved by C3; it bounds one end of the cover plates.
            var columnC3minus = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0)).Offset(dfData.C3);

            var colTopPlateC2 = Tools.GetLocalExtremaPlane(column, csSlope);

            var colTopClipPlateC2 = Tools.GetLocalExtremaPlane(column, new Vector(0, 0, -1));

            // With DF_Roof_Cap == 0, the cover plate line is raised above the beam top by C2 + T2;
            // otherwise it stays on the beam top plane.
            var columnEnd = (data.DF_Roof_Cap == 0) ? beamTopPlate.Offset(dfData.C2 + dfData.T2) : beamTopPlate;
            var columnEndBack = beamBotPlate.Offset(dfData.C2 + dfData.T2);

            // Intersects a beam face with the column +X face to get a line, then cuts that line
            // with the plane through the beam origin normal to the column Z axis. The result is a
            // single point on each edge.
            var columnStartEdge = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlate, columnC3plus), new GeometricPlane(beamCoord.Origin, Extensions.UnitZ(columnCoord)));
            var columnEndEdge = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotPlate, columnC3plus), new GeometricPlane(beamCoord.Origin, Extensions.UnitZ(columnCoord)));

            // These clip edges use the planes shifted by topShift and btmShift, so only the clip
            // angles move with the plate tolerance and the shear tab holes do not.
            var columnStartEdgeClip = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlate.Offset(topShift), columnC3plus), new GeometricPlane(beamCoord.Origin, Extensions.UnitZ(columnCoord)));
            var columnEndEdgeClip = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotPlate.Offset(btmShift), columnC3plus), new GeometricPlane(beamCoord.Origin, Extensions.UnitZ(columnCoord)));


            Point columnEdgeAtEnd = null;
            if (topUptwd)
            {
                // The edge lies where the chosen beam face line meets the column face at local -Z.
                columnEdgeAtEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(
                    beamTopPlate, columnC3plus),
                    colTopClipPlateC2);
            }
            else
            {
                columnEdgeAtEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(
                    beamBotPlate, columnC3plus),
                    colTopClipPlateC2);
            }
            // Both planes pass through that edge point with normal n1, offset by C3 for the
            // stiffener and cover plate face and by C1 for the bolt line.
            var colStiffFaceC3 = new GeometricPlane(columnEdgeAtEnd, n1).Offset(dfData.C3);

            var colChipPlaneC1 = new GeometricPlane(columnEdgeAtEnd, n1).Offset(dfData.C1);

            var beamDepth = beamF2F_box.MaxPoint.Y - beamF2F_box.MinPoint.Y;


            // The top and bottom edge points are projected along n1 onto the C1 plane; their
            // midpoint later places the shear tab.
            var topHolesPoint = Intersection.LineToPlane(new Line(columnStartEdge, n1), colChipPlaneC1);


            var btmHolePoint = Intersection.LineToPlane(new Line(columnEndEdge, n1), colChipPlaneC1);

            // Each clip frame has its origin on the C1 plane, X along n1 and Y equal to the beam
            // top normal crossed with n1.
            var topClipSystem = new CoordinateSystem(Intersection.LineToPlane(new Line(columnStartEdgeClip, n1), colChipPlaneC1), n1, beamTopPlate.Normal.Cross(n1));
            var btmClipSystem = new CoordinateSystem(Intersection.LineToPlane(new Line(columnEndEdgeClip, n1), colChipPlaneC1), n1, beamTopPlate.Normal.Cross(n1));

            // Bolt templates
            double stdEdge, stdSpacing;
            // Standard holes feed the shear tab, and oversize holes feed the clips and the roof
            // cap.
            var stdBolts = data.GetBoltTemplate(beamIndex, out stdEdge, out stdSpacing, false, AiscTables.HoleType.Standard);
            var boltOption = false;
            double overEdge, overSpacing;
            var overBolts = data.GetBoltTemplate(beamIndex, out overEdge, out overSpacing, boltOption, AiscTables.HoleType.Oversize);
            double slotEdge, slotSpacing;
            var slotBolts = data.GetBoltTemplate(beamIndex, out slotEdge, out slotSpacing, boltOption, AiscTables.HoleType.ShortSlot);


            //
            // CreateCoverPlates
            //


            Part coverPlate1 = null;
            Part coverPlate2 = null;

            // The beam origin is projected along n1 onto both bounding planes; their distance is
            // the flat cover plate length.
            var topIn = Intersection.LineToPlane(new Line(beamCoord.Origin, n1), columnC3minus);
            var endIn = Intersection.LineToPlane(new Line(beamCoord.Origin, n1), colStiffFaceC3);

            // Create cover plates
            if (!IsSlopedCxn)
            {
                // The two flat plates differ only in the Z direction they are given. The -Z plate
                // is registered at index 0 and the +Z plate at index 1.
                coverPlate1 = Create_R3_CoverPlate(column, beamTopPlate, beamBotPlate, new Vector(0, 0, -1), dfData, dfData, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                coverPlate2 = Create_R3_CoverPlate(column, beamTopPlate, beamBotPlate, new Vector(0, 0, 1), dfData, dfData, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);


                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 0);

                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 1);

                // Flat plates share one length, so both clips get the same length.
                colLength = Distance.PointToPoint(topIn, endIn);
                btmLength = colLength;
                topLength = colLength;
            }
            else
            {

                // On a sloped connection each plate spans from the C3 stiffener face to the
                // C3-offset -X face, measured along the column top face. The back edge points come
                // from the lower line, and the clip lengths come from the beam's own faces.
                var coverStart = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEnd, colStiffFaceC3), colTopPlateC2);
                var coverEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEnd, columnC3minus), colTopPlateC2);
                colLength = Distance.PointToPoint(coverStart, coverEnd);

                var extPlateEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEndBack, columnC3minus), colTopPlateC2);
                var extPlateStart = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEndBack, colStiffFaceC3), colTopPlateC2);



                topLength = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlate2, colStiffFaceC3), colTopPlateC2), Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlate2, columnC3minus), colTopPlateC2));
                btmLength = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotPlate2, colStiffFaceC3), colTopPlateC2), Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotPlate2, columnC3minus), colTopPlateC2));

                coverPlate1 = CreateSlopedCoverPlate(column, coverStart, coverEnd, extPlateEnd, extPlateStart, csSlope, dfData, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                // The +Z sloped plate takes index 1, the same as the +Z flat plate.
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 1);



                // Reusing csSlope flipped to -Z builds the second plate on the opposite face,
                // which is registered at index 0.
                csSlope = new Vector(0, 0, -1);
                var colSlopePlane = Tools.GetLocalExtremaPlane(column, csSlope);
                coverStart = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEnd, colStiffFaceC3), colSlopePlane);
                coverEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEnd, columnC3minus), colSlopePlane);

                extPlateEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEndBack, columnC3minus), colSlopePlane);
                extPlateStart = Intersection.LineToPlane(Intersection.PlaneToPlane(columnEndBack, colStiffFaceC3), colSlopePlane);

                coverPlate2 = CreateSlopedCoverPlate(column, coverStart, coverEnd, extPlateEnd, extPlateStart, csSlope, dfData, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);

            }


            //
            // Top Clip Angle
            //

            var isTopPlate = false;

            // The top clip frame becomes the work plane, so the coordinates and vectors below up
            // to RestorePlane are given in that frame.
            workPlaneTool.SetPlane(topClipSystem);
            var clipEnd = dfData.Edge3;
            var clipTol = stdEdge;
            var clipAttributes = data.GetPartAttributes(beamIndex, PartCategory.TopPlate);


            if (IsRoofCap)
            {
                // Create Roof Cap Plate and connections 

                Create_R3_RoofCapPlate(column, beam, beam,
                    true, colWidth, overEdge, clipEnd, slotSpacing, slotSpacing, dfData, dfData, clipAttributes,
                    colLength, stdEdge, overSpacing, overBolts, true, beamIndex, beamIndex, beamTopPlate, DiffTopMPB);

                // Reads back the roof cap plate at category RoofCapPlate, index 0, 0 so that it
                // can be welded to the column.
                Tekla.Structures.Model.Part roofCap = partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);

                var startPt = new Point(0, 0, 0);

                // The fitting plane passes through the top clip frame origin and has the frame's Z
                // axis as its normal.
                Tools.CreateFitting(column, new GeometricPlane(startPt, new Vector(0, 0, 100)));

                // Make column welds
                CreateRoofCapColumnWelds(column, beam, roofCap, beamTopPlate, dfData, 0, colWidth);
                workPlaneTool.RestorePlane();
            }
            else
            {
                isTopPlate = true;
                // Without a roof cap the top clip uses Edge2 instead of Edge3 as its end distance,
                // plus the left width and length extensions.
                clipEnd = dfData.Edge2;


               Part topClipAngle = CreateTopBotPlate(beam, beamIndex, isTopPlate, dfData, dfData,
                    colWidth, colLength, clipEnd,
                    overSpacing, clipAttributes, overBolts,
                    topLength, dfData.WExtLeft, dfData.LExtLeft,
                    DiffTopMPB, false, null, null, null, null, null, null, null, null, null, false);

                // Both branches restore the plane, so the bottom clip frame is set on a clean
                // plane.
                workPlaneTool.RestorePlane();
            }
            //
            // Bottom Clip Angle
            // 

            workPlaneTool.SetPlane(btmClipSystem);

            clipEnd = dfData.Edge2;

            // The bottom clip gets no extensions and uses the length taken from the bottom beam
            // face.
            Part btmClipAngle = CreateTopBotPlate(beam, beamIndex, false, dfData, dfData,
                colWidth, colLength, clipEnd,
                overSpacing, data.GetPartAttributes(beamIndex, PartCategory.BtmPlate), overBolts,
                btmLength, 0, 0, DiffTopMPB, false, null, null, null, null, null, null, null, null, null, false);

            workPlaneTool.RestorePlane();

            //
            // Create Shear Tab Plate
            //

            var shearPlateMid = 0.5 * new Vector(btmHolePoint + topHolesPoint);

            // The shear tab frame sits midway between the top and bottom hole points, with X along
            // n1.
            workPlaneTool.SetPlane(new CoordinateSystem(
                shearPlateMid, n1, new Vector(0, 1000, 0)));
            // This is the same column +X face as columnC3plus, read again here while the shear tab
            // frame is active.
            var beamEndPlaneC3 = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));

            var shearTabAttributes = data.GetPartAttributes(beamIndex, PartCategory.ShearTab);

            // Create ShearTab
            Part mainShearTab = Create_R3_MainShearTab(beam, beamEndPlaneC3, beamDepth, shearTabOnFrontSide, dfData.Edge4, stdEdge, dfData.ShearTabSpacing, dfData, shearTabAttributes, stdBolts, IsRoofCap);

            
            // Registered at index 0; the plane is restored after registration.
            partIndex.AddPlate(mainShearTab, PartCategory.ShearTab, beamIndex, 0);
            workPlaneTool.RestorePlane();

            //
            // Create Stiffener Plates
            //


            var w2 = dfData.T4;
            // Puts the stiffener mid-thickness at C2 + T2 + T4/2 from each beam face. For example,
            // C2 = 10, T2 = 20 and T4 = 12 give 36.
            var planeOff = dfData.C2 + 0.5 * w2 + dfData.T2;

            var shearAttributes = data.GetPartAttributes(beamIndex, PartCategory.R3TopShearPlate);
            var k1 = data.DF_ChamfK;
            var k2 = data.DF_ChamfK1;
            var chamf = data.DF_ChamfTol1;

            if (dfData.IsShearPlateOn)
            {
                // With a roof cap there are no top stiffeners; the bottom pair is still made
                // whenever shear plates are on.
                if (!IsRoofCap)
                {
                    IList<Part> topShearPlate = CreateStiffenerPlates(column, beamTopPlate.Offset(planeOff), dfData, shearAttributes, k1, k2, chamf, colWidth, w2);

                    partIndex.AddPlates(topShearPlate, PartCategory.R3TopShearPlate, beamIndex);
                }
                // The bottom stiffeners take the R3TopShearPlate attributes but are registered
                // under R3BtmShearPlate.
                IList<Part> bottomShearPlate = CreateStiffenerPlates(column, beamBotPlate.Offset(planeOff), dfData, shearAttributes, k1, k2, chamf, colWidth, w2);
                partIndex.AddPlates(bottomShearPlate, PartCategory.R3BtmShearPlate, beamIndex);
            }
        }
    }
}
