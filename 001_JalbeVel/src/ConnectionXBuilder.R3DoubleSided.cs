/*
 * Builds a moment connection where two beams frame into opposite faces of one column. Each beam's
 * plate-tolerance setbacks, end directions and slope come first, followed by the flange and column
 * planes and the flange pair that spans the greatest depth. Cover plates come next, either flat or
 * sloped depending on IsSlopedCxn. That branch also fixes the width and setback values that the
 * top, bottom and roof cap plates use afterwards, so the order matters. Shear tabs and, for beam
 * index 0 only, column stiffener plates follow. Every plate is created inside a workPlaneTool
 * SetPlane/RestorePlane pair and recorded in partIndex by category, beam index and slot.
 */
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using System.Collections.Generic;
using WelriVo.Common;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Creates the 3-Plate Moment Connection Component (R3)
        /// </summary>
        private void CreateR3DoubleSidedCXN(Beam column, Beam beam, int beamIndex, Beam beam2, int beam2Index)
        {
            // get beam setback parameters
            ConnectionXData.Parameters b1p = data.GetParameters(beamIndex);
            // PlateShift 0 puts the whole PlateTol on this top setback and 2 splits it in half;
            // any other value gives zero. For example, PlateTol 4 with shift 2 gives 2 here and 2
            // for the bottom setback.
            double beamSetback1 =
                (b1p.PlateShift == 0) ? b1p.PlateTol :
                (b1p.PlateShift == 2) ? (0.5 * b1p.PlateTol) : 0;
            // This is the bottom counterpart: shift 1 puts the whole tolerance here, shift 2 puts
            // half, and shift 0 or any other value gives zero.
            double beamSetback2 =
                (b1p.PlateShift == 1) ? b1p.PlateTol :
                (b1p.PlateShift == 2) ? (0.5 * b1p.PlateTol) : 0;
            // The second beam follows the same shift rule using its own parameters, so the two
            // beams can carry different setbacks.
            ConnectionXData.Parameters b2p = data.GetParameters(beam2Index);
            double beamSetback3 =
                (b2p.PlateShift == 0) ? b2p.PlateTol :
                (b2p.PlateShift == 2) ? (0.5 * b2p.PlateTol) : 0;
            double beamSetback4 =
                (b2p.PlateShift == 1) ? b2p.PlateTol :
                (b2p.PlateShift == 2) ? (0.5 * b2p.PlateTol) : 0;

            // The beam coordinate systems supply the end directions and the origins of the
            // horizontal cutting planes used below.
            CoordinateSystem csBeam1 = beam.GetCoordinateSystem();
            CoordinateSystem csBeam2 = beam2.GetCoordinateSystem();

            // beam end directions: first beam along positive X, second beam along negative X
            Vector beam1End = (csBeam1.AxisX.X > 0)
                ? csBeam1.AxisX : -1 * csBeam1.AxisX;
            // The second beam is forced to point toward negative X, opposite to the first, so each
            // beam's plates are laid out away from its own column face.
            Vector beam2End = (csBeam2.AxisX.X < 0)
                ? csBeam2.AxisX : -1 * csBeam2.AxisX;

            // beam slopes upward along positive X direction
            bool beamSlopeIsUp =
                Common.Tools.IsBeamSlopeUpward(beam, column);
            // Each beam's slope flag later decides whether its top or its bottom flange sets the
            // reference point on the column top plane.
            bool beam2SlopeIsUp =
                Common.Tools.IsBeamSlopeUpward(beam2, column);

            // The column height is the Z span of the column's local extrema and is passed to every
            // plate builder.
            CoordinateSystem csColumn = column.GetCoordinateSystem();
            AABB extremaColumn = Common.Tools.GetLocalExtrema(column);
            double columnHeight = extremaColumn.MaxPoint.Z - extremaColumn.MinPoint.Z;

            // These are the column's extreme planes toward +X and -X; the first beam meets the
            // front one and the second beam meets the back one.
            GeometricPlane columnFrontFlangePlane =
                Common.Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
            GeometricPlane columnBackFlangePlane =
                Common.Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0));
            double columnFlangeWidth = extremaColumn.MaxPoint.Y - extremaColumn.MinPoint.Y;

            // Both cover-plate branches below assign these four setbacks before any plate uses
            // them.
            double topBeamSetback1 = 0;
            double topBeamSetback2 = 0;
            double botBeamSetback1 = 0;
            double botBeamSetback2 = 0;


            // The beams' Y extents later give the beam widths used for the shear tabs.
            AABB extremaBeam = Common.Tools.GetLocalExtrema(beam);
            AABB extremaBeam2 = Common.Tools.GetLocalExtrema(beam2);
            // For each beam, the top and bottom flange planes are taken as its local extrema
            // toward +Y and -Y.
            GeometricPlane beamTopFlangePlane =
                Common.Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0));
            GeometricPlane beam2TopFlangePlane =
                Common.Tools.GetLocalExtremaPlane(beam2, new Vector(0, 1, 0));
            GeometricPlane beamBotFlangePlane =
                Common.Tools.GetLocalExtremaPlane(beam, new Vector(0, -1, 0));
            GeometricPlane beam2BotFlangePlane =
                Common.Tools.GetLocalExtremaPlane(beam2, new Vector(0, -1, 0));

            // The line along the column's X axis through the column origin serves as a common
            // ruler, and the beam flange planes are measured where they cross it.
            Point beamTopFlangeL =
                Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), beamTopFlangePlane);
            Point beamBotFlangeL =
                Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), beamBotFlangePlane);

            // The starting candidate depth is the first beam's depth, top flange to bottom flange,
            // measured along that ruler.
            double dim1 = Distance.PointToPoint(beamTopFlangeL, beamBotFlangeL);

            GeometricPlane beamTopFlangeL1 = beamTopFlangePlane;
            GeometricPlane beamBotFlangeL1 = beamBotFlangePlane;

            // These are the offsets between the two beams' top flanges (hCxn) and between their
            // bottom flanges (rCxn) along the same ruler. PointToPoint is never negative, so the
            // flags below record only whether the offset reaches BeamFlangeTolerance, not which
            // beam sits higher.
            double hCxn = Distance.PointToPoint(Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), beamTopFlangePlane), Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), beam2TopFlangePlane));
            double rCxn = Distance.PointToPoint(Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), beamBotFlangePlane), Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), beam2BotFlangePlane));
            bool IsCloseJoinBeamIsHigher, IsCloseJoinBeam2IsHigher;
            // The top-flange flag goes to both top plate builders and the bottom-flange flag goes
            // to both bottom plate builders.
            if (hCxn >= Tools.BeamFlangeTolerance)
            {
                IsCloseJoinBeamIsHigher = true;
            }
            else
            {
                IsCloseJoinBeamIsHigher = false;
            }

            if (rCxn >= Tools.BeamFlangeTolerance)
            {
                IsCloseJoinBeam2IsHigher = true;
            }
            else
            {
                IsCloseJoinBeam2IsHigher = false;
            }

            // The loop tests all four pairings of a top plane with a bottom plane and keeps the
            // pair that spans the greatest depth.
            List<GeometricPlane> beamAndBeam2FlangePlanes = new List<GeometricPlane>() { beamTopFlangePlane, beam2TopFlangePlane };
            List<GeometricPlane> beamAndBeam2BotFlangePlanes = new List<GeometricPlane>() { beamBotFlangePlane, beam2BotFlangePlane };

            foreach (GeometricPlane plane in beamAndBeam2FlangePlanes)
            {
                Point lineToPLaneIntersectL = Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), plane);

                foreach (GeometricPlane plane2 in beamAndBeam2BotFlangePlanes)
                {
                    Point LineToPLaneIntersectR = Intersection.LineToPlane(new Line(csColumn.Origin, csColumn.AxisX), plane2);
                    double dimension1 = Distance.PointToPoint(lineToPLaneIntersectL, LineToPLaneIntersectR);

                    // A strict comparison means a tie keeps the earlier pair. For example, if beam
                    // 1 is 400 deep, beam 2's top plane is 50 higher and the bottom planes
                    // coincide, the pair becomes beam 2's top with either bottom and dim1 becomes
                    // 450.
                    if (dimension1 > dim1)
                    {
                        dim1 = Distance.PointToPoint(lineToPLaneIntersectL, LineToPLaneIntersectR);
                        beamTopFlangeL1 = plane;
                        beamBotFlangeL1 = plane2;
                    }
                }
            }

            // These are the column's extreme planes toward +Z and -Z, used as the planes where the
            // cover-plate corners and stiffener planes are found.
            Vector topVect = new Vector(0, 0, 1);
            GeometricPlane colTopFlangePlane = Common.Tools.GetLocalExtremaPlane(column, topVect);

            Vector botVect = new Vector(0, 0, -1);
            GeometricPlane colBotFlangePlane = Common.Tools.GetLocalExtremaPlane(column, botVect);

            // Without a roof cap (DF_Roof_Cap 0), the top plane is pushed out by C2 + T2; with a
            // roof cap it stays on the flange. The bottom plane is always offset.
            GeometricPlane beamTopFlangeRCustom = (data.DF_Roof_Cap == 0) ? beamTopFlangeL1.Offset(b1p.C2 + b1p.T2) : beamTopFlangeL1;
            GeometricPlane beamBotFlangeRCustom = beamBotFlangeL1.Offset(b1p.C2 + b1p.T2);

            // By default, the second beam shares the first beam's enveloping planes.
            GeometricPlane beam2TopFlangeLCustom = beamTopFlangeRCustom;
            GeometricPlane beam2BotFlangeLCustom = beamBotFlangeRCustom;

            // When the connection is not single sloped, each beam keeps its own planes. Beam 2's
            // offset uses the first beam's C2 together with its own T2.
            if (!IsSingleSlopedCxn)
            {
                beamTopFlangeRCustom = (data.DF_Roof_Cap == 0) ? beamTopFlangePlane.Offset(b1p.C2 + b1p.T2) : beamTopFlangePlane;
                beamBotFlangeRCustom = beamBotFlangePlane.Offset(b1p.C2 + b1p.T2);

                beam2TopFlangeLCustom = (data.DF_Roof_Cap == 0) ? beam2TopFlangePlane.Offset(b1p.C2 + b2p.T2) : beam2TopFlangePlane;
                beam2BotFlangeLCustom = beam2BotFlangePlane.Offset(b1p.C2 + b2p.T2);
            }

            // Each point lies where a flange plane meets the column face, cut by a plane with the
            // column's Z normal passing through that beam's origin. The points with suffix 1 use
            // the flange plane moved by that flange's setback.
            Point ptLT = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangePlane, columnFrontFlangePlane), new GeometricPlane(csBeam1.Origin, csColumn.UnitZ()));
            Point ptLT1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangePlane.Offset(beamSetback1), columnFrontFlangePlane), new GeometricPlane(csBeam1.Origin, csColumn.UnitZ()));
            Point ptLB = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangePlane, columnFrontFlangePlane), new GeometricPlane(csBeam1.Origin, csColumn.UnitZ()));
            Point ptLB1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangePlane.Offset(beamSetback2), columnFrontFlangePlane), new GeometricPlane(csBeam1.Origin, csColumn.UnitZ()));
            Point ptRT = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangePlane, columnBackFlangePlane), new GeometricPlane(csBeam2.Origin, csColumn.UnitZ()));
            Point ptRT1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangePlane.Offset(beamSetback3), columnBackFlangePlane), new GeometricPlane(csBeam2.Origin, csColumn.UnitZ()));
            Point ptRB = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangePlane, columnBackFlangePlane), new GeometricPlane(csBeam2.Origin, csColumn.UnitZ()));
            Point ptRB1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangePlane.Offset(beamSetback4), columnBackFlangePlane), new GeometricPlane(csBeam2.Origin, csColumn.UnitZ()));

            // Each beam gets a reference point where the column top plane crosses the line of its
            // top flange if the beam slopes up, or of its bottom flange otherwise.
            Point ptLT2 = null;
            Point ptRT2 = null;
            if (beamSlopeIsUp)
            {
                ptLT2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangePlane, columnFrontFlangePlane), colTopFlangePlane);
            }
            else
            {
                ptLT2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangePlane, columnFrontFlangePlane), colTopFlangePlane);
            }
            // The same choice is made for the second beam against the column's back face.
            if (beam2SlopeIsUp)
            {
                ptRT2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangePlane, columnBackFlangePlane), colTopFlangePlane);
            }
            else
            {
                ptRT2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangePlane, columnBackFlangePlane), colTopFlangePlane);
            }
            // Planes normal to each beam's end direction pass through those reference points. The
            // Bot planes are offset by C3 and bound the cover plates; the TopBF planes are offset
            // by C1 and locate the plates.
            GeometricPlane beamFrontPlaneBot = new GeometricPlane(ptLT2, beam1End).Offset(b1p.C3);
            GeometricPlane beamBackPlaneBot = new GeometricPlane(ptRT2, beam2End).Offset(b2p.C3);
            GeometricPlane beamFrontPlaneTopBF = new GeometricPlane(ptLT2, beam1End).Offset(b1p.C1);
            GeometricPlane beamBackPlaneTopBF = new GeometricPlane(ptRT2, beam2End).Offset(b2p.C1);


            // The beam widths come from the local Y extents and feed the shear tab builders.
            double b1Width = extremaBeam.MaxPoint.Y - extremaBeam.MinPoint.Y;
            double b2Width = extremaBeam2.MaxPoint.Y - extremaBeam2.MinPoint.Y;

            // base part locations
            Point ptBLT = Intersection.LineToPlane(new Line(ptLT, beam1End), beamFrontPlaneTopBF);
            // The flange-to-column corner points are carried along each beam's direction onto its
            // TopBF plane. These base points position the top and bottom plates and the shear tab
            // origins.
            Point ptBLB = Intersection.LineToPlane(new Line(ptLB, beam1End), beamFrontPlaneTopBF);
            Point ptBRT = Intersection.LineToPlane(new Line(ptRT, beam2End), beamBackPlaneTopBF);
            Point ptBRB = Intersection.LineToPlane(new Line(ptRB, beam2End), beamBackPlaneTopBF);

            // coordinate systems for the R3 plates
            CoordinateSystem topPlateCS = new CoordinateSystem(Intersection.LineToPlane(new Line(ptLT1, beam1End), beamFrontPlaneTopBF), beam1End, beamTopFlangePlane.Normal.Cross(beam1End));
            // The plate systems start at the setback-adjusted corners. X runs along the beam
            // direction and Y is the top flange normal crossed with that direction, so bottom
            // plates share the top plate's orientation.
            CoordinateSystem botPlateCS = new CoordinateSystem(Intersection.LineToPlane(new Line(ptLB1, beam1End), beamFrontPlaneTopBF), beam1End, beamTopFlangePlane.Normal.Cross(beam1End));
            CoordinateSystem topPlateCSRight = new CoordinateSystem(Intersection.LineToPlane(new Line(ptRT1, beam2End), beamBackPlaneTopBF), beam2End, beam2TopFlangePlane.Normal.Cross(beam2End));
            CoordinateSystem botPlateCSRight = new CoordinateSystem(Intersection.LineToPlane(new Line(ptRB1, beam2End), beamBackPlaneTopBF), beam2End, beam2TopFlangePlane.Normal.Cross(beam2End));

            // This flag is passed as false to the oversize and short-slot template requests below.
            bool boltUsingOversize = false;
            // The standard-hole templates serve only the shear tabs. Their out values give the
            // bolt offset, which also sizes the roof cap and shear tabs, and the governing edge
            // distance.
            BoltArray boltTemplate_TBStandard = data.GetBoltTemplate(beamIndex, out double topBoltOffset, out double govBoltEdgeDistance);
            BoltArray boltTemplate2_TBStandard = data.GetBoltTemplate(beam2Index, out double beam2TopBoltOffset, out double beam2GovBoltEdgeDistance);

            // The oversize templates and their edge distances feed the top, bottom and roof cap
            // plates.
            BoltArray boltTemplate_TBOversize = data.GetBoltTemplate(beamIndex, out double topBoltOffset_Oversize, out double govBoltEdgeDistance_Oversize, boltUsingOversize, Common.AiscTables.HoleType.Oversize);
            BoltArray boltTemplate2_TBOversize = data.GetBoltTemplate(beam2Index, out double beam2TopBoltOffset_Oversize, out double beam2GovBoltEdgeDistance_Oversize, boltUsingOversize, Common.AiscTables.HoleType.Oversize);

            // From the short-slot requests, only the edge distances are used, and only by the roof
            // cap plate.
            BoltArray boltTemplate_TBShortSlot = data.GetBoltTemplate(beamIndex, out double topBoltOffset_ShortSlot, out double govBoltEdgeDistance_ShortSlot, boltUsingOversize, Common.AiscTables.HoleType.ShortSlot);
            BoltArray boltTemplate2_TBShortSlot = data.GetBoltTemplate(beam2Index, out double beam2TopBoltOffset_ShortSlot, out double beam2GovBoltEdgeDistance_ShortSlot, boltUsingOversize, Common.AiscTables.HoleType.ShortSlot);

            // The stiffener planes default to the enveloping flange pair; each cover-plate branch
            // replaces them.
            GeometricPlane stiffColPlane = beamBotFlangeL1;
            GeometricPlane stiffColPlane2 = beamTopFlangeL1;

            Part coverPlate1 = null;
            Part coverPlate2 = null;
            // In the flat case, two cover plates are created, one facing +Z and one facing -Z,
            // both spanning the enveloping flange pair. The downward plate goes in slot 0 and the
            // upward plate in slot 1.
            if (!IsSlopedCxn)
            {
                coverPlate1 = Create_R3_CoverPlate(column, beamTopFlangeL1, beamBotFlangeL1, new Vector(0, 0, 1), b1p, b2p, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                coverPlate2 = Create_R3_CoverPlate(column, beamTopFlangeL1, beamBotFlangeL1, new Vector(0, 0, -1), b1p, b2p, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 1);

                // The stiffener planes follow the custom flange planes. Under a roof cap, the top
                // stiffener plane instead sits T7 below the enveloping top flange.
                stiffColPlane2 = (data.DF_Roof_Cap == 0) ? beamTopFlangeRCustom : beamTopFlangeL1.Offset(-1 * b1p.T7);
                stiffColPlane = beamBotFlangeRCustom;
                // The width becomes the gap between the back and front cover-plate bounding
                // planes, measured along beam 1's axis, and all four plate setbacks take this same
                // value.
                columnFlangeWidth = Distance.PointToPoint(Intersection.LineToPlane(new Line(csBeam1.Origin, beam1End), beamBackPlaneBot), Intersection.LineToPlane(new Line(csBeam1.Origin, beam1End), beamFrontPlaneBot));

                workPlaneTool.SetPlane(topPlateCS);
                topBeamSetback1 = columnFlangeWidth;
                topBeamSetback2 = columnFlangeWidth;
                botBeamSetback1 = columnFlangeWidth;
                botBeamSetback2 = columnFlangeWidth;

                workPlaneTool.RestorePlane();
            }
            else
            {
                // In the sloped case, the cover-plate corners p1 to p4 are where the custom top
                // and bottom flange planes cross the front and back bounding planes on the column
                // top plane.
                Point p1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangeRCustom, beamFrontPlaneBot), colTopFlangePlane);
                Point p2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangeLCustom, beamBackPlaneBot), colTopFlangePlane);
                Point p3 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangeLCustom, beamBackPlaneBot), colTopFlangePlane);
                Point p4 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangeRCustom, beamFrontPlaneBot), colTopFlangePlane);

                // The plate width is the top-edge span from the front corner to the back corner.
                columnFlangeWidth = Distance.PointToPoint(p1, p2);

                // Each setback is the span of one beam flange plane between the front and back
                // bounding planes at the column top plane. The top values come from beam 1's top
                // and bottom flanges and feed beam 1's plates; the bottom values come from beam
                // 2's and feed beam 2's plates.
                topBeamSetback2 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangePlane, beamFrontPlaneBot), colTopFlangePlane), Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangePlane, beamBackPlaneBot), colTopFlangePlane));
                topBeamSetback1 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangePlane, beamFrontPlaneBot), colTopFlangePlane), Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangePlane, beamBackPlaneBot), colTopFlangePlane));
                botBeamSetback2 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangePlane, beamFrontPlaneBot), colTopFlangePlane), Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangePlane, beamBackPlaneBot), colTopFlangePlane));
                botBeamSetback1 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangePlane, beamFrontPlaneBot), colTopFlangePlane), Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangePlane, beamBackPlaneBot), colTopFlangePlane));

                // The top stiffener plane contains the top edge p1 to p2 and the Z direction.
                stiffColPlane2 = new GeometricPlane(p1, new Vector(p2 - p1), topVect);
                coverPlate1 = CreateSlopedCoverPlate(column, p1, p2, p3, p4, topVect, b1p, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                // The top sloped cover plate goes in slot 1, matching the flat case.
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 1);

                // The same corners are recomputed on the column bottom plane for the lower cover
                // plate and its stiffener plane.
                p1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopFlangeRCustom, beamFrontPlaneBot), colBotFlangePlane);
                p2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2TopFlangeLCustom, beamBackPlaneBot), colBotFlangePlane);
                p3 = Intersection.LineToPlane(Intersection.PlaneToPlane(beam2BotFlangeLCustom, beamBackPlaneBot), colBotFlangePlane);
                p4 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBotFlangeRCustom, beamFrontPlaneBot), colBotFlangePlane);
                stiffColPlane = new GeometricPlane(p4, new Vector(p3 - p4), botVect);
                coverPlate2 = CreateSlopedCoverPlate(column, p1, p2, p3, p4, botVect, b1p, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                // The lower cover plate goes in slot 0.
                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);

            }

            // normal part creation
            bool IsTop = false;

            // The top plates are built in topPlateCS coordinates; a roof cap replaces them with a
            // single plate.
            workPlaneTool.SetPlane(topPlateCS);
            ConnectionXData.PartAttributes topTopPlateAttributes = data.GetPartAttributes(beamIndex, PartCategory.TopPlate);
            double topPlateWidth = topBoltOffset;
            double topPlateLength = b1p.Edge3;
            ConnectionXData.PartAttributes btmTopPlateAttributes = data.GetPartAttributes(beam2Index, PartCategory.TopPlate);

            if (IsRoofCap)
            {
                workPlaneTool.RestorePlane();
                workPlaneTool.SetPlane(topPlateCS);

                // The roof cap plate receives both beams' parameters and short-slot edge distances
                // together with the oversize bolt template.
                Create_R3_RoofCapPlate(column, beam, beam2, true, columnHeight, topBoltOffset_Oversize, topPlateLength, govBoltEdgeDistance_ShortSlot, beam2GovBoltEdgeDistance_ShortSlot, b1p, b2p, topTopPlateAttributes, columnFlangeWidth, topBoltOffset, govBoltEdgeDistance_Oversize, boltTemplate_TBOversize, true, beamIndex, beam2Index, beamTopFlangePlane, DiffTopMPB);
                // The welds look up the cap plate in partIndex under RoofCapPlate, beam 0 and slot
                // 0, so the call above has to have stored it there.
                Part tPlate = partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);
                Point point = new Point(0, 0, 0);
                // The fitting plane passes through the work-plane origin with normal +Z, at the
                // corner of topPlateCS.
                Common.Tools.CreateFitting(column, new GeometricPlane(point, new Vector(0, 0, 100)));
                CreateRoofCapColumnWelds(column, beam, tPlate, beamTopFlangePlane, b1p, 0, columnHeight);

                workPlaneTool.RestorePlane();
            }
            else
            {
                workPlaneTool.RestorePlane();
                workPlaneTool.SetPlane(topPlateCS);

                IsTop = true;

                // Each top plate's width is its beam's Edge2. The other beam's parameters are
                // passed as the second set.
                topPlateWidth = b1p.Edge2;

                Part extPlate = CreateTopBotPlate(beam, beamIndex, IsTop, b1p, b2p, columnHeight, columnFlangeWidth, topPlateWidth, govBoltEdgeDistance_Oversize, topTopPlateAttributes, boltTemplate_TBOversize, topBeamSetback2,
                    b1p.WExtLeft, b1p.LExtLeft, DiffTopMPB, IsCloseJoinBeamIsHigher, csColumn, beamTopFlangePlane, beam2TopFlangePlane, ptBLT, ptBRT,
                    beam1, primary, beam1End, csBeam1, beamSlopeIsUp);

                workPlaneTool.RestorePlane();

                // The second beam's top plate is built in its own coordinate system and uses the
                // bottom setback values derived from beam 2's flanges.
                workPlaneTool.SetPlane(topPlateCSRight);

                IsTop = true;
                topPlateWidth = b2p.Edge2;

                Part extPlate1 = CreateTopBotPlate(beam2, beam2Index, IsTop, b2p, b1p, columnHeight, columnFlangeWidth, topPlateWidth, beam2GovBoltEdgeDistance_Oversize, btmTopPlateAttributes, boltTemplate2_TBOversize, botBeamSetback2, b2p.WExtLeft, b2p.LExtLeft,
                    DiffTopMPB, IsCloseJoinBeamIsHigher, csColumn, beamTopFlangePlane, beam2TopFlangePlane, ptBLT, ptBRT, this.beam2, primary,
                    beam2End, csBeam2, beam2SlopeIsUp);

                workPlaneTool.RestorePlane();
            }

            // The bottom plates pass zero for both extension values and use the bottom-flange flag
            // and the bottom flange planes.
            workPlaneTool.SetPlane(botPlateCS);
            ConnectionXData.PartAttributes botTopPlateAttributes = data.GetPartAttributes(beamIndex, PartCategory.BtmPlate);

            IsTop = false;
            topPlateWidth = b1p.Edge2;

            Part btmPlate = CreateTopBotPlate(beam, beamIndex, IsTop, b1p, b2p, columnHeight, columnFlangeWidth, topPlateWidth, govBoltEdgeDistance_Oversize, botTopPlateAttributes, boltTemplate_TBOversize, topBeamSetback1, 0, 0, DiffTopMPB, IsCloseJoinBeam2IsHigher, csColumn,
                 beamBotFlangePlane, beam2BotFlangePlane, ptBLB, ptBRB, beam1, primary,
                 beam1End, csBeam1, beamSlopeIsUp);

            workPlaneTool.RestorePlane();

            // The second beam's bottom plate mirrors the first, using beam 2's parameters,
            // template and setback.
            workPlaneTool.SetPlane(botPlateCSRight);

            ConnectionXData.PartAttributes btmBotPlateAttributes = data.GetPartAttributes(beam2Index, PartCategory.BtmPlate);
            IsTop = false;
            topPlateWidth = b2p.Edge2;

            Part btmPlate2 = CreateTopBotPlate(beam2, beam2Index, IsTop, b2p, b1p, columnHeight, columnFlangeWidth, topPlateWidth, beam2GovBoltEdgeDistance_Oversize, btmBotPlateAttributes, boltTemplate2_TBOversize, botBeamSetback1, 0, 0, DiffTopMPB, IsCloseJoinBeam2IsHigher, csColumn,
                 beamBotFlangePlane, beam2BotFlangePlane, ptBLB, ptBRB, this.beam2, primary,
                  beam2End, csBeam2, beam2SlopeIsUp);

            workPlaneTool.RestorePlane();

            // Averaging the top and bottom base points gives the web mid-depth on beam 1's side.
            // For example, points at Z 200 and Z -200 give an origin at Z 0.
            Vector totalShearPlateOffset = 0.5 * new Vector(ptBLB + ptBLT);

            // shear tab creation
            workPlaneTool.SetPlane(new CoordinateSystem(totalShearPlateOffset, beam1End, new Vector(0, 1000, 0)));

            // Both tabs receive the column's +X extreme plane.
            GeometricPlane beamWebPlane = Common.Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));

            ConnectionXData.PartAttributes shearTabAttributes = data.GetPartAttributes(beamIndex, PartCategory.ShearTab);
            bool tabOnFrontSide = shearTabOnFrontSide;

            double edgeDist = b1p.Edge4;
            double cutDist = b1p.ShearTabSpacing;

            // The shear tab uses the standard-hole template and the top bolt offset, and is stored
            // in slot 0 under its beam's index.
            Part mainShearTab = Create_R3_MainShearTab(beam, beamWebPlane, b1Width, tabOnFrontSide, edgeDist, topBoltOffset, cutDist, b1p, shearTabAttributes, boltTemplate_TBStandard, IsRoofCap);
            partIndex.AddPlate(mainShearTab, PartCategory.ShearTab, beamIndex, 0);
            workPlaneTool.RestorePlane();

            // The second tab is centred the same way between beam 2's base points.
            Vector totalShearPlateOffset2 = 0.5 * new Vector(ptBRB + ptBRT);
            workPlaneTool.SetPlane(new CoordinateSystem(totalShearPlateOffset2, beam2End, new Vector(0, 1000, 0)));

            beamWebPlane = Common.Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));

            ConnectionXData.PartAttributes shearTabAttributes2 = data.GetPartAttributes(beam2Index, PartCategory.ShearTab);

            // Inverting the side flag puts the second beam's tab on the opposite side from the
            // first.
            tabOnFrontSide = !shearTabOnFrontSide;
            edgeDist = b2p.Edge4;
            cutDist = b2p.ShearTabSpacing;
            Part mainShearTab2 = Create_R3_MainShearTab(beam2, beamWebPlane, b2Width, tabOnFrontSide, edgeDist, beam2TopBoltOffset, cutDist, b2p, shearTabAttributes2, boltTemplate2_TBStandard, IsRoofCap);
            partIndex.AddPlate(mainShearTab2, PartCategory.ShearTab, beam2Index, 0);
            workPlaneTool.RestorePlane();

            // dimension for column shear plate setback
            if (beamIndex == 0)
            {
                // Stiffener plates are added only once per connection, for beam index 0 when its
                // shear plate option is on. Each plane is shifted by half the plate thickness T4,
                // so a 10 thick plate shifts it by 5.
                double R3SPThk = b1p.T4;
                double R3SPHThk = 0.5 * R3SPThk;
                ConnectionXData.PartAttributes r3ShearPlateProperties = data.GetPartAttributes(beamIndex, PartCategory.R3TopShearPlate);
                double R3SPKr = data.DF_ChamfK;
                double R3SPKr1 = data.DF_ChamfK1;
                double R3SPZr1 = data.DF_ChamfTol1;

                if (b1p.IsShearPlateOn)
                {

                    if (!IsRoofCap)
                    {
                        // The top stiffeners are skipped under a roof cap; the bottom ones are
                        // always created when this branch runs.
                        IList<Part> R3TopStiffenerPlates = CreateStiffenerPlates(column, stiffColPlane2.Offset(R3SPHThk), b1p, r3ShearPlateProperties, R3SPKr, R3SPKr1, R3SPZr1, columnHeight, R3SPThk);
                        partIndex.AddPlates(R3TopStiffenerPlates, PartCategory.R3TopShearPlate, beamIndex);
                    }

                    IList<Part> R3BottomStiffenerPlates = CreateStiffenerPlates(column, stiffColPlane.Offset(R3SPHThk), b1p, r3ShearPlateProperties, R3SPKr, R3SPKr1, R3SPZr1, columnHeight, R3SPThk);
                    partIndex.AddPlates(R3BottomStiffenerPlates, PartCategory.R3BtmShearPlate, beamIndex);
                }
            }
        }
    }
}
