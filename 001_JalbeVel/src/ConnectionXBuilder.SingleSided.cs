/*
 * Builds the plates, bolts and welds that join one beam to a column, and sorts the input beams
 * into the slots the builders read. SetInputBeams runs first from BuildConnection and fills beam1
 * to beam4, shearTabOnFrontSide and the coplanar flags. CreateSingleSidedCXN then derives column
 * and beam planes and creates, in order, cover plates, top and bottom fuse plates, continuation
 * and bridge plates (or a roof cap plate), a shear tab and optional shear plates. Parts are
 * recorded in partIndex by category, beam index and slot, and later steps read some of them back.
 * A work plane is set before each group of plates built from local coordinates and restored after
 * it.
 */
using System.Collections.Generic;
using System;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using WelriVo.Common;
using Model = Tekla.Structures.Model;
using System.Linq;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Classifies up to four beams by the coordinates of each middle point: the larger of |X|
        /// and |Z| picks the axis and its sign picks the slot. Example: a middle at (-300, 0, 120)
        /// has |X| &gt; |Z| and negative X, so it becomes beam2; a middle at (200, 0, 200) ties,
        /// goes to the Z branch and becomes beam4. A later beam landing in an occupied slot
        /// replaces the earlier one.
        /// </summary>
        private void SetInputBeams(Beam secondary1, Beam secondary2, Beam secondary3, Beam secondary4)
        {
            List<Beam> secondaryBeams = new List<Beam>() { secondary1, secondary2, secondary3, secondary4};

            // Resets the slots and flags so nothing from an earlier call survives; a slot with no
            // matching beam stays null.
            beam1 = beam2 = beam3 = beam4 = null;
            shearTabOnFrontSide = true;
            IsRoofCap = false;
            IsExtBentPlate = false;
            
            foreach (Beam beam in secondaryBeams)
            {                
                // Scanning stops at the first null argument, so a beam passed after a null one is
                // ignored.
                if (beam == null)
                    break;

                Point beamMiddlePoint = beam.Middle();
                if (Math.Abs(beamMiddlePoint.X) > Math.Abs(beamMiddlePoint.Z))
                {
                    if (beamMiddlePoint.X > 0)
                    {
                        beam1 = beam;
                        // Only the beam on the positive X side sets the shear tab side: true when
                        // that beam runs from start to end towards positive X. BuildConnection may
                        // flip this afterwards.
                        shearTabOnFrontSide = (beam.EndPoint - beam.StartPoint).X > 0;
                    }
                    else
                        beam2 = beam;
                }
                else
                {
                    if (beamMiddlePoint.Z > 0)
                        beam4 = beam;
                    else
                        beam3 = beam;
                }
            }
            
            // Both flags are false when there is no beam2; otherwise the top faces (+Y) and the
            // bottom faces (-Y) of beam1 and beam2 are compared.
            MainBeamTopCoPlanar = beam2 != null && 
                Tools.AreBeamFacesCoPlanar(beam1, beam2, new Vector(0.0, 1.0, 0.0), 0, 0);
            MainBeamBtmCoPlanar = beam2 != null && 
                Tools.AreBeamFacesCoPlanar(beam1, beam2, new Vector(0.0, -1.0, 0.0), 0, 0);
        }

        /// <summary>
        /// Builds every part of a one-beam connection for the beam stored at beamIndex. Parts are
        /// created in a fixed order because later ones take earlier ones as inputs: the cover
        /// plates feed the bridge plates, the top fuse plates feed the top continuation plates, the
        /// bottom fuse plate feeds the bottom ones, and the bridge or roof cap plate receives the
        /// shear tab weld.
        /// </summary>
        private void CreateSingleSidedCXN(Beam column, Beam beam, int beamIndex)
        {
            ConnectionXData.Parameters parameters = data.GetParameters(beamIndex);
            CoordinateSystem coordSystem = beam.GetCoordinateSystem();
            CoordinateSystem colCoordSys = column.GetCoordinateSystem();

            // Flips the beam X axis to point towards positive X whichever way the beam was drawn;
            // e.g. an axis (-1, 0, 0.2) becomes (1, 0, -0.2). The plate planes and cut systems
            // below all use this direction.
            Vector dirX = coordSystem.AxisX.X > 0 ? coordSystem.AxisX : -1 * coordSystem.AxisX;
            AABB colMinMax = Tools.GetLocalExtrema(column);            

            // Column extent along local Z; passed to the fuse and continuation plates as their
            // width.
            double colFlangeWidth = colMinMax.MaxPoint.Z - colMinMax.MinPoint.Z;
            
            bool slopeUpward = Tools.IsBeamSlopeUpward(beam, column);
            // Starting value only: both branches below replace camDepth before it is used.
            double camDepth = colMinMax.MaxPoint.Y - colMinMax.MinPoint.Y;
            double topCamDepth = 0, btmCamDepth = 0;

            AABB beamExtrema = Tools.GetLocalExtrema(beam);
            GeometricPlane beamTopSide = Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0));
            GeometricPlane beamBtmSide = Tools.GetLocalExtremaPlane(beam, new Vector(0, -1, 0));


            GeometricPlane cpTopPlane = beamTopSide;
            GeometricPlane cpBtmPlane = beamBtmSide;
            Vector cpPlateDir = new Vector(0, 0, 1);
            GeometricPlane topWebExt = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
            GeometricPlane beamByBtmPlateOS = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0)).Offset(parameters.C3);
            GeometricPlane btmWebBeamExt = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0));
            GeometricPlane topBtmFlgExt = Tools.GetLocalExtremaPlane(column, new Vector(0, 0, 1));
            Vector topBtmFlgExtDir = new Vector(0, 0, -1);
            GeometricPlane topBtmFlgInt = Tools.GetLocalExtremaPlane(column, topBtmFlgExtDir);
            
            // Without a roof cap the outer top reference is the beam top raised by C6; with one it
            // is lowered by T6 instead.
            GeometricPlane topBeamFlgExt = (data.DF_Roof_Cap == 0) ? 
                beamTopSide.Offset(parameters.C6) : beamTopSide.Offset(-parameters.T6);
            //  If roof cap plate is on, the IO has zero clearance from TOF's edge
            GeometricPlane btmBeamFlgExt = beamBtmSide.Offset(parameters.C6);

            // Points where the beam top and bottom faces meet the column's +X extreme plane, taken
            // on the plane through the beam origin normal to the column Z axis; they anchor the
            // two fuse plate cut systems.
            Point topBeamWebColFlgInt = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopSide, topWebExt),
                new GeometricPlane(coordSystem.Origin, colCoordSys.UnitZ()));
            Point btmlBeamWebColFlgInt = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBtmSide, topWebExt),
                new GeometricPlane(coordSystem.Origin, colCoordSys.UnitZ()));

            Point cutPoint = null;
            // The reference corner follows the slope: the top face for a beam sloping upward, the
            // bottom face otherwise, each taken on the column's -Z extreme plane.
            if (slopeUpward)
                cutPoint = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopSide, topWebExt), topBtmFlgInt);            
            else
                cutPoint = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBtmSide, topWebExt), topBtmFlgInt);
            
            // Both planes are normal to dirX through cutPoint, shifted by C3 and C1;
            // beamByTopPlateIP bounds the cover and bridge plates, topBtmFlgPlate places the fuse
            // plate corners.
            GeometricPlane beamByTopPlateIP = 
                new GeometricPlane(cutPoint, dirX).Offset(parameters.C3);
            GeometricPlane topBtmFlgPlate = 
                new GeometricPlane(cutPoint, dirX).Offset(parameters.C1);
            
            double beamDepth = beamExtrema.MaxPoint.Y - beamExtrema.MinPoint.Y;
            Point FlgCorner2 = Intersection.LineToPlane(
                new Line(topBeamWebColFlgInt, dirX), topBtmFlgPlate);
            Point FlgCorner3 = Intersection.LineToPlane(
                new Line(btmlBeamWebColFlgInt, dirX), topBtmFlgPlate);
            
            // Both cut systems take their Y axis from the top face normal crossed with dirX, so
            // the top and bottom fuse plates share one orientation and differ only by origin.
            CoordinateSystem topCutCS =
                new CoordinateSystem(FlgCorner2, dirX, beamTopSide.Normal.Cross(dirX));
            CoordinateSystem bottomCutCS =
                new CoordinateSystem(FlgCorner3, dirX, beamTopSide.Normal.Cross(dirX));
            Model.BoltArray topBoltTemplate, btmBoltTemplate, mpbCoverPlateTemplate;            
            // Three templates for the same beam: standard holes for the shear tab, oversize holes
            // (with CombinePlates) for the site and continuation bolts, short slots for the top
            // fuse plate bolt rows. Each call also returns its own top and bottom edge distances.
            topBoltTemplate = data.GetBoltTemplate(beamIndex, out double topTopEdge, out double topBtmEdge, false, 
                Common.AiscTables.HoleType.Standard);
            btmBoltTemplate = data.GetBoltTemplate(beamIndex, out double btmTopEdge, out double btmBtmEdge, CombinePlates, 
                Common.AiscTables.HoleType.Oversize);            
            mpbCoverPlateTemplate = 
                data.GetBoltTemplate(beamIndex, out double mpbTop, out double mpbBtm, CombinePlates,
                Common.AiscTables.HoleType.ShortSlot);
            
            Part coverPlate1 = null, coverPlate2 = null;
            // Where the beam axis line crosses the C3-offset planes on each side of the column;
            // their distance is the depth of a flat connection.
            Point topMPBOffsetOrigin = Intersection.LineToPlane(new Line(coordSystem.Origin, dirX), beamByBtmPlateOS);            
            Point botMPBOffsetOrigin = Intersection.LineToPlane(new Line(coordSystem.Origin, dirX), beamByTopPlateIP);
            
            if (!IsSlopedCxn)
            {
                coverPlate1 = CreateCoverPlate(column, cpTopPlane, cpBtmPlane, new Vector(0, 0, 1),
                    parameters, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                coverPlate2 = CreateCoverPlate(column, cpTopPlane, cpBtmPlane, new Vector(0, 0, -1),
                    parameters, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 0);
                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 1);

                // For a flat connection the general, top and bottom depths are all the distance
                // between these two crossings.
                btmCamDepth = camDepth = Distance.PointToPoint(topMPBOffsetOrigin, botMPBOffsetOrigin);
                topCamDepth = camDepth;
            }
            else
            {                
                // Sloped case: the corners of the +Z side cover plate come from the outer top and
                // bottom reference planes meeting the two C3-offset planes on the column's +Z
                // face. camDepth is measured along the outer top reference, while topCamDepth and
                // btmCamDepth use the beam's own faces.
                Point sideTopEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(topBeamFlgExt,
                    beamByTopPlateIP), topBtmFlgExt);
                Point sideTopStart = Intersection.LineToPlane(Intersection.PlaneToPlane(topBeamFlgExt,
                    beamByBtmPlateOS), topBtmFlgExt);                    
                camDepth = Distance.PointToPoint(sideTopStart, sideTopEnd);

                Point sideBtmEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(btmBeamFlgExt,
                    beamByTopPlateIP), topBtmFlgExt);
                Point sideBtmStart = Intersection.LineToPlane(Intersection.PlaneToPlane(btmBeamFlgExt,
                    beamByBtmPlateOS), topBtmFlgExt);

                btmCamDepth = Distance.PointToPoint(
                    Intersection.LineToPlane(Intersection.PlaneToPlane(beamBtmSide, beamByTopPlateIP), topBtmFlgExt),
                    Intersection.LineToPlane(Intersection.PlaneToPlane(beamBtmSide, beamByBtmPlateOS), topBtmFlgExt));
                topCamDepth = Distance.PointToPoint(
                    Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopSide, beamByTopPlateIP), topBtmFlgExt),
                    Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopSide, beamByBtmPlateOS), topBtmFlgExt));

                coverPlate1 = CreateSlopedCoverPlate(column, sideTopEnd, sideTopStart, sideBtmStart, sideBtmEnd, 
                    new Vector(0, 0, 1), parameters, 
                    data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 0);

                // The same four corners are rebuilt on the column's -Z face for the second plate;
                // cpPlateDir points to that face.
                cpPlateDir = new Vector(0, 0, -1);
                GeometricPlane otherFlgExt = Tools.GetLocalExtremaPlane(column, cpPlateDir);
                sideTopEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(topBeamFlgExt,
                    beamByTopPlateIP), otherFlgExt);
                sideTopStart = Intersection.LineToPlane(Intersection.PlaneToPlane(topBeamFlgExt,
                    beamByBtmPlateOS), otherFlgExt);
                sideBtmStart = Intersection.LineToPlane(Intersection.PlaneToPlane(btmBeamFlgExt,
                    beamByBtmPlateOS), otherFlgExt);
                sideBtmEnd = Intersection.LineToPlane(Intersection.PlaneToPlane(btmBeamFlgExt,
                    beamByTopPlateIP), otherFlgExt);

                coverPlate2 = CreateSlopedCoverPlate(column, sideTopEnd, sideTopStart, sideBtmStart, sideBtmEnd, 
                    cpPlateDir, parameters, 
                    data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 1);
            }

            // The fuse plate contours below are in topCutCS coordinates, so this plane must be set
            // first; each branch restores it after its local-coordinate parts.
            workPlaneTool.SetPlane(topCutCS);
            var topFusePltAttribute = data.GetPartAttributes(beamIndex, PartCategory.TopFusePlate);
            double fuseTopEdge = parameters.Edge3;
            // The site template is the oversize template with its bolt type set to site; it serves
            // the top fuse and top continuation bolts.
            Model.BoltArray siteBoltTemplate = btmBoltTemplate.Clone();
            siteBoltTemplate.BoltType = BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE;

            // Left (true) and right (false) top fuse plates; the spacing passed is mpbBtm from the
            // short-slot template, and with DiffTopMPB the plate uses the MTop and BTop counts.
            Part topFusePlate1 = CreateTopFusePlate(beam, true, colFlangeWidth, btmTopEdge, fuseTopEdge, mpbBtm, parameters,
                topFusePltAttribute, mpbCoverPlateTemplate, siteBoltTemplate, DragCond: DiffTopMPB, ErectionAid: ErectionAid);
            Part topFusePlate2 = CreateTopFusePlate(beam, false, colFlangeWidth, btmTopEdge, fuseTopEdge, mpbBtm, parameters,
                topFusePltAttribute, mpbCoverPlateTemplate, siteBoltTemplate, DragCond: DiffTopMPB, ErectionAid: ErectionAid);
            partIndex.AddPlate(topFusePlate1, PartCategory.TopFusePlate, beamIndex, 0);
            partIndex.AddPlate(topFusePlate2, PartCategory.TopFusePlate, beamIndex, 1);
            
            var topExtContAttrib = data.GetPartAttributes(beamIndex, PartCategory.TopExtContPlate);
            var bridgeAttributes = data.GetPartAttributes(beamIndex, PartCategory.BridgePlate);            
            // A negative chamfer tolerance is clamped to zero, so the flange planes below are
            // never offset by a negative amount.
            double chamferTol = Math.Max(0, data.DF_ChamfTol2);

            // Holdback is W2 capped at AiscTables.OneInch.
            double weldHoldback = Math.Min(parameters.W2, AiscTables.OneInch);
            //  ------------------------------------------------------------- \
            Part leftBridgePlate = null;
            // A roof cap replaces the top continuation and top bridge plates with a roof cap
            // plate; leftBridgePlate then stays null.
            if (IsRoofCap)
            {
                CreateRoofCapPlate(column, beam, left: true, colFlangeWidth, btmTopEdge, fuseTopEdge, mpbBtm, 
                    mpbBtm, parameters, parameters, topExtContAttrib, camDepth, topTopEdge, btmBtmEdge,
                    siteBoltTemplate, behind: true, beamIndex, beamTopSide, DiffTopMPB);

                // The roof cap plate is read back from partIndex at category RoofCapPlate, index
                // 0, slot 0, for the fitting and the column welds.
                Part rcPlate = partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);
                Point fittingCenter = new Point(0, 0, -parameters.T6);
                // The fitting plane lies T6 below the topCutCS origin, with its normal along local
                // Z.
                Tools.CreateFitting(column, new GeometricPlane(fittingCenter, new Vector(0,0 , 100)));

                CreateRoofCapColumnWelds(column, beam, rcPlate, 
                    beamTopSide.Offset(-parameters.T6), 
                    parameters, 0, colFlangeWidth);
                workPlaneTool.RestorePlane();
            }
            else
            {                
                // weldEndHoldback is negative: e.g. pitchCount 3, btmBtmEdge 76.2, topTopEdge
                // 38.1, C1 25, C3 12.7 and weldHoldback 25.4 give -(152.4 + 38.1 + 12.3 + 25.4) =
                // -228.2. btmBtmEdge here still holds the oversize template's value.
                int pitchCount = (DiffTopMPB ? parameters.PTop : parameters.P);
                object leftContPlates = CreateExtContinuationPlates(beamIndex, topFusePlate1, true, true, colFlangeWidth, 
                    camDepth, topTopEdge, btmBtmEdge, 
                    topExtContAttrib, siteBoltTemplate, 
                    weldHoldback, weldEndHoldback: -((pitchCount - 1) * btmBtmEdge + topTopEdge + 
                    parameters.C1 - parameters.C3 + weldHoldback), createWeld: true, 
                    addNewPlate: true, heightc: topCamDepth, beam1weldEndHoldback: 0, DragCond: DiffTopMPB);
                object rightContPlates = CreateExtContinuationPlates(beamIndex, topFusePlate2, false, true, colFlangeWidth, 
                    camDepth, topTopEdge, btmBtmEdge,
                    topExtContAttrib, siteBoltTemplate, 
                    weldHoldback, weldEndHoldback: -((pitchCount - 1) * btmBtmEdge + topTopEdge +
                    parameters.C1 - parameters.C3 + weldHoldback), createWeld: true, 
                    addNewPlate: true, heightc: topCamDepth, beam1weldEndHoldback: 0, DragCond: DiffTopMPB);
                workPlaneTool.RestorePlane();

                // The two top bridge plates mirror each other: the left uses the +X column face
                // and beamByTopPlateIP, the right the -X face and beamByBtmPlateOS, with the inner
                // and outer flange planes swapped.
                leftBridgePlate = CreateBridgePlate(beamIndex, column, true, parameters, bridgeAttributes, data.DF_Chamf, beamTopSide,
                    topWebExt, beamByTopPlateIP, topBtmFlgInt.Offset(-chamferTol), topBtmFlgExt.Offset(-chamferTol),
                    coverPlate1, coverPlate2, reverseWeldDir: false);
                Part rightBridgePlate = CreateBridgePlate(beamIndex, column, false, parameters, bridgeAttributes, data.DF_Chamf, beamTopSide,
                    btmWebBeamExt, beamByBtmPlateOS, topBtmFlgExt.Offset(-chamferTol), topBtmFlgInt.Offset(-chamferTol),
                    coverPlate1, coverPlate2, reverseWeldDir: false);
            }
            // Bottom parts are laid out in bottomCutCS, which is set here and restored after the
            // bottom continuation plates.
            workPlaneTool.SetPlane(bottomCutCS);
            //  ------------------------------------------------------------- \
            var botFusePltAttribute = data.GetPartAttributes(beamIndex, PartCategory.BtmFusePlate);
            // This call overwrites btmTopEdge and btmBtmEdge, so the bottom fuse plate and the
            // bottom continuation plates use the edges of this template (oversize holes, plates
            // not combined) rather than the earlier one.
            var botFuseBoltTemplate =
                data.GetBoltTemplate(beamIndex, out btmTopEdge, out btmBtmEdge, false, Common.AiscTables.HoleType.Oversize);
            Part bottomFusePlate = CreateBottomFusePlate(beam, colFlangeWidth, btmTopEdge, btmBtmEdge, parameters,
                botFusePltAttribute, botFuseBoltTemplate);
            partIndex.AddPlate(bottomFusePlate, PartCategory.BtmFusePlate, beamIndex, 0);

            //  -----------------------------------    -----------------------------------
            var btmExtContAttrib = data.GetPartAttributes(beamIndex, PartCategory.BtmExtContPlate);
            // The bottom continuation plates keep the oversize btmBoltTemplate, use P rows
            // whatever DiffTopMPB is, and are sized to btmCamDepth.
            object leftBtmContPlates = CreateExtContinuationPlates(beamIndex, bottomFusePlate, true, false, colFlangeWidth, camDepth,
                topTopEdge, btmBtmEdge, btmExtContAttrib, btmBoltTemplate,
                weldHoldback, weldEndHoldback: -((parameters.P - 1) * btmBtmEdge + topTopEdge + parameters.C1 - parameters.C3 + weldHoldback), 
                createWeld: true, addNewPlate: true, heightc: btmCamDepth, beam1weldEndHoldback: 0, DragCond: false);
            object rightBtmContPlates = 
                CreateExtContinuationPlates(beamIndex, bottomFusePlate, false, false, colFlangeWidth, camDepth,
                topTopEdge, btmBtmEdge, btmExtContAttrib, btmBoltTemplate, weldHoldback, 
                weldEndHoldback: -((parameters.P - 1) * btmBtmEdge + topTopEdge + parameters.C1 - parameters.C3 + weldHoldback), createWeld: true, 
                addNewPlate: true, heightc: btmCamDepth, beam1weldEndHoldback: 0, DragCond: false);
            workPlaneTool.RestorePlane();

            // The bottom bridge plates follow the beam bottom face; on each side the flange planes
            // are passed in the reverse order of the matching top plate.
            Part leftButtBridgePlate = CreateBridgePlate(beamIndex, column, true, parameters,
                bridgeAttributes, data.DF_Chamf, beamBtmSide, topWebExt, beamByTopPlateIP,
                topBtmFlgExt.Offset(-chamferTol), topBtmFlgInt.Offset(-chamferTol), coverPlate1, coverPlate2, reverseWeldDir: false);
            Part rightButtBridgePlate = CreateBridgePlate(beamIndex, column, false, parameters,
                bridgeAttributes, data.DF_Chamf, beamBtmSide, btmWebBeamExt, beamByBtmPlateOS,
                topBtmFlgInt.Offset(-chamferTol), topBtmFlgExt.Offset(-chamferTol), coverPlate1, coverPlate2, reverseWeldDir: false);

            //  ------------------------ ShearTab 1 -----------------------
            Point temp = 0.5 * new Vector(FlgCorner3 + FlgCorner2);
            // The shear tab plane is centred halfway between the two fuse plate corners, with X
            // along dirX.
            workPlaneTool.SetPlane(new CoordinateSystem(temp, dirX, new Vector(0, 1000, 0)));
            
            var beamFlgExtPlane = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
            var shearTab1Attribs = data.GetPartAttributes(beamIndex, PartCategory.ShearTab);
            Part mainShearTab1 = CreateMainShearTab(beam, beamFlgExtPlane, beamDepth, shearTabOnFrontSide, parameters.Edge4,
                topTopEdge, parameters.ShearTabSpacing, parameters, shearTab1Attribs, topBoltTemplate, IsRoofCap);
            partIndex.AddPlate(mainShearTab1, PartCategory.ShearTab, beamIndex, 0);
            workPlaneTool.RestorePlane();

            // The shear tab is welded to the roof cap or top bridge plate only when bridge plates
            // are on or C3 is at least 6.35. InsertWeld returns false without inserting when
            // either part is null.
            if (parameters.IsBridgePlateOn || (parameters.C3 >= 6.35))//  6.35 <=> 1/4 inch            
            {
                if (IsRoofCap)
                {
                    Part rcPlate = partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);                    
                    InsertWeld(rcPlate, mainShearTab1, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                        parameters.W7, parameters.W7, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z, null, 0);
                }
                else
                {
                    InsertWeld(leftBridgePlate, mainShearTab1, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                        parameters.W7, parameters.W7, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z, null, 0);
                }
            }
            // The weld to the bottom bridge plate does not depend on the bridge plate option or on
            // C3.
            InsertWeld(leftButtBridgePlate, mainShearTab1, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                parameters.W7, parameters.W7, Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z, null, 0);

            //  ------------------------ Shear Plates -----------------------
            double stiffenerOffset = parameters.C6 + 0.5 * parameters.T7;
            var shearPlateAttribs = data.GetPartAttributes(beamIndex, PartCategory.TopShearPlate);
            double chamferK = data.DF_ChamfK;
            double chamferK1 = data.DF_ChamfK1;
            double chamferTol1 = data.DF_ChamfTol1;
            if (parameters.IsShearPlateOn)
            {
                // With a roof cap only the bottom shear plates are made.
                if (!IsRoofCap)
                {
                    IList<Part> topShearPlates = CreateStiffenerPlates(column, beamTopSide.Offset(stiffenerOffset), parameters,
                        shearPlateAttribs, chamferK, chamferK1, chamferTol1, colFlangeWidth, parameters.T7);
                    partIndex.AddPlates(topShearPlates, PartCategory.TopShearPlate, beamIndex);
                }
                // The bottom plates reuse the TopShearPlate attributes but are recorded under
                // BtmShearPlate.
                IList<Part> btmShearPlates = CreateStiffenerPlates(column, beamBtmSide.Offset(stiffenerOffset), parameters,
                    shearPlateAttribs, chamferK, chamferK1, chamferTol1, colFlangeWidth, parameters.T7);
                partIndex.AddPlates(btmShearPlates, PartCategory.BtmShearPlate, beamIndex);
            }
        }
    }
}
