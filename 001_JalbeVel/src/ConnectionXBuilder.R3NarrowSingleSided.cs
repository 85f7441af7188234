/*
 * Builds a narrow, single-sided R3 beam-to-column connection in the Tekla model from one beam's
 * parameter set. It takes local extrema planes of the column and beam, intersects them into
 * reference points, and forms two connection coordinate systems, one offset from the beam top and
 * one from the beam bottom. Cover plates are then created, flat or sloped depending on
 * IsSlopedCxn. After that come a roof cap or top plate, a bottom plate, the main shear tab and
 * optional stiffener plates, each registered in partIndex. Each plate group is created after
 * workPlaneTool.SetPlane and followed by RestorePlane, so its geometry is placed in that group's
 * local frame.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using WelriVo.Common;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        private void CreateR3NarrowSingleSidedCXN(Beam column, Beam beam, int beamIndex)
        {
            // All plate sizes, edge distances, tolerances and switches below come from this one
            // parameter set for beamIndex, which is also the key under which parts are registered.
            ConnectionXData.Parameters parameters = data.GetParameters(beamIndex);

            //Steel Shift of Cover Plate
            double d1 = parameters.PlateShift == 0 ? parameters.PlateTol : parameters.PlateShift == 2 ? parameters.PlateTol * .5  : 0;
            // PlateShift decides where the tolerance goes: 0 puts all of PlateTol on the top (d1),
            // 1 puts all of it on the bottom (d2), and 2 splits it. For example, PlateTol = 4
            // gives d1 = d2 = 2. Any other value gives no shift.
            double d2 = parameters.PlateShift == 1 ? parameters.PlateTol : parameters.PlateShift == 2 ? parameters.PlateTol * .5 : 0;

            //Get column and Beam Coords
            CoordinateSystem beamCoord = beam.GetCoordinateSystem();
            CoordinateSystem colCoord = column.GetCoordinateSystem();

            //Get Beam Normal direction, if not the margin is not correct
            Vector beamNormal = beamCoord.AxisX.X > 0 ? beamCoord.AxisX : -1 * beamCoord.AxisX;

            //Get column plane without Cover Plate offset
            AABB colAABB = Tools.GetLocalExtrema(column);

            // Depth of the column in its local Z. It sets the top and bottom plate width
            // (colThickness - 2*W1) and is passed to the roof cap, its welds and the stiffeners.
            double colThickness = colAABB.MaxPoint.Z - colAABB.MinPoint.Z;

            bool topFlgSlopeUp = Tools.IsBeamSlopeUpward(beam, column);

            //Define original CXN Number
            double H1orig = colAABB.MaxPoint.Y - colAABB.MinPoint.Y;
            // H2 and H3 stay 0 until the cover plate branch below sets them. Both branches also
            // replace the Y-extent value of H1orig.
            double H2 = 0;
            double H3 = 0;

            //Determine Plate Lengths
            AABB beamAABB = Tools.GetLocalExtrema(beam);
            // The beam's top and bottom faces are its local extrema along +Y and -Y; most
            // intersections below are built from these two planes.
            GeometricPlane beamTopPlane = Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0)); //Use SpecialPlane
                                                                                                 //Determine Bottom Plane
            GeometricPlane beamBottomPlane = Tools.GetLocalExtremaPlane(beam, new Vector(0, -1, 0));


            //Determine Plate Planes - Will be performed later to avoid conflicts
            GeometricPlane coverPlateTopPlane = beamTopPlane;
            // At this point the cover plate planes are the beam faces themselves, so the sloped
            // branch measures along the beam top and bottom.
            GeometricPlane coverPlateBottomPlane = beamBottomPlane;

            //Start layout of Top Cover Plates
            Vector colTopPlateNormal = new Vector(0, 0, 1); //top of column
                                                            //Use Front face of Column
            GeometricPlane localColBeamFacePlane = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));

            // The column back face is pushed out by C3; it bounds the cover plate length on the
            // far side.
            GeometricPlane localBackPlane = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0)).Offset(parameters.C3);


            GeometricPlane colTopFlgPlane = Tools.GetLocalExtremaPlane(column, colTopPlateNormal);


            Vector colBottomPlateNormal = new Vector(0, 0, -1); //bottom of column

            // Column face on the local -Z side; used below to fix where the controlling beam face
            // meets the column.
            GeometricPlane localBtmFlgPlane = Tools.GetLocalExtremaPlane(column, colBottomPlateNormal);


            // The beam face and column front face meet in a line; cutting that line with the plane
            // through the beam origin normal to column Z picks one point on it.
            Point frontColBeamTop = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlane, localColBeamFacePlane),
                new GeometricPlane(beamCoord.Origin, colCoord.UnitZ()));
            Point frontColBeamBtm = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBottomPlane, localColBeamFacePlane),
                new GeometricPlane(beamCoord.Origin, colCoord.UnitZ()));

            // Same construction with the beam faces shifted by the plate tolerances d1 and d2;
            // these points give the origins of the two plate work planes.
            Point frontColBeamOffsetTop = Intersection.LineToPlane(
                Intersection.PlaneToPlane(beamTopPlane.Offset(d1), localColBeamFacePlane),
                new GeometricPlane(beamCoord.Origin, colCoord.UnitZ()));
            Point frontColBeamOffsetBtm = Intersection.LineToPlane(
                Intersection.PlaneToPlane(beamBottomPlane.Offset(d2), localColBeamFacePlane),
                new GeometricPlane(beamCoord.Origin, colCoord.UnitZ()));

            Point localColInterBtm = null;

            //Determine Cover Plate Inter Plane Point Based on rise or fall of beam
            if (topFlgSlopeUp) //Upward
            {
                // On an upward slope the beam top face controls where the beam meets the column
                // bottom plane; otherwise the bottom face does.
                localColInterBtm = Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlane, localColBeamFacePlane), localBtmFlgPlane);
            }
            else
            {
                localColInterBtm = Intersection.LineToPlane(Intersection.PlaneToPlane(beamBottomPlane, localColBeamFacePlane), localBtmFlgPlane);
            }

            // Plane normal to the beam axis through that meeting point. With offset C3 it bounds
            // the cover plates; with offset C1 (next line) it locates the connection origins.
            GeometricPlane localSpBtmPlane = new GeometricPlane(localColInterBtm, beamNormal).Offset(parameters.C3);

            GeometricPlane localSpBtmPlane2 = new GeometricPlane(localColInterBtm, beamNormal).Offset(parameters.C1);



            // Front-face top and bottom points are carried along the beam axis onto the C1 plane;
            // their midpoint becomes the shear tab origin.
            Point frontColBtmBeamTop = Intersection.LineToPlane(new Line(frontColBeamTop, beamNormal), localSpBtmPlane2);
            Point frontColBtmBeamBtm = Intersection.LineToPlane(new Line(frontColBeamBtm, beamNormal), localSpBtmPlane2);

            // X runs along beamNormal and Y is the beam top normal crossed with it; the origin is
            // the d1-shifted top point carried onto the C1 plane.
            CoordinateSystem connectionCoord = new CoordinateSystem(
                Intersection.LineToPlane(new Line(frontColBeamOffsetTop, beamNormal), localSpBtmPlane2), beamNormal,
                beamTopPlane.Normal.Cross(beamNormal));

            // Same axes as connectionCoord, but the origin comes from the d2-shifted bottom point,
            // so the bottom plate gets its own frame.
            CoordinateSystem connectionCoord2 = new CoordinateSystem(
                Intersection.LineToPlane(new Line(frontColBeamOffsetBtm, beamNormal), localSpBtmPlane2), beamNormal,
                beamTopPlane.Normal.Cross(beamNormal));


            BoltArray bolts;
            double e4;
            double e5;
            // Three templates for the same beam differ in hole type: standard for the shear tab,
            // oversize for the top and bottom plates, and short slot. Only the edge distances e4,
            // e5_1, e4_1 and e5_2 are read from them later.
            bolts = data.GetBoltTemplate(beamIndex,out e4, out e5, false, AiscTables.HoleType.Standard);
            bool boltsEnabled = false;

            BoltArray bolts2;
            double e4_1;
            double e5_1;
            bolts2 = data.GetBoltTemplate(beamIndex, out e4_1, out e5_1, boltsEnabled, AiscTables.HoleType.Oversize);

            BoltArray bolts3;
            double e4_2;
            double e5_2;
            bolts3 = data.GetBoltTemplate(beamIndex, out e4_2, out e5_2, boltsEnabled, AiscTables.HoleType.ShortSlot);


            Part topCoverPlateNear = null;
            Part topCoverPlateFar = null;


            //Start Cover Plate Location Check
            Point pointArrow = Intersection.LineToPlane(new Line(beamCoord.Origin, beamNormal), localBackPlane);
            // Both points lie on the line along the beam axis through the beam origin; in the flat
            // case their distance between the back plane and the C3 plane is the plate length.
            Point pointArrow2 = Intersection.LineToPlane(new Line(beamCoord.Origin, beamNormal), localSpBtmPlane);

            // Flat connection: two identical R3 cover plates facing -Z and +Z, with index 0 and 1,
            // and all three lengths equal.
            if (!IsSlopedCxn)
            {
                topCoverPlateNear = Create_R3_CoverPlate(column, beamTopPlane,
                    beamBottomPlane, new Vector(0, 0, -1), parameters, parameters,
                    data.GetPartAttributes(beamIndex,PartCategory.CoverPlate), data.DF_Roof_Cap);
                topCoverPlateFar = Create_R3_CoverPlate(
                    column, beamTopPlane,
                    beamBottomPlane, new Vector(0, 0, 1), parameters, parameters,
                    data.GetPartAttributes(beamIndex,PartCategory.CoverPlate), data.DF_Roof_Cap);

                //Register the plates in the index
                partIndex.AddPlate(topCoverPlateNear, PartCategory.CoverPlate, beamIndex, 0);
                partIndex.AddPlate(topCoverPlateFar, PartCategory.CoverPlate, beamIndex, 1);

                H1orig = Distance.PointToPoint(pointArrow, pointArrow2);

                H2 = H1orig;
                H3 = H1orig;
            }
            else
            {
                // Sloped connection: p1 to p4 are where the cover plate top and bottom faces cross
                // the C3 plane and the back plane, all on the column +Z face. H1orig is the top
                // edge length and H3 the bottom edge length.
                Point p1 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateTopPlane, localSpBtmPlane), colTopFlgPlane);
                Point p2 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateTopPlane, localBackPlane), colTopFlgPlane);

                H1orig = Distance.PointToPoint(p1, p2);

                Point p3 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateBottomPlane, localBackPlane), colTopFlgPlane);
                Point p4 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateBottomPlane, localSpBtmPlane), colTopFlgPlane);

                H3 = Distance.PointToPoint(p3, p4);

                H2 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlane, localSpBtmPlane), colTopFlgPlane),
                            Intersection.LineToPlane(Intersection.PlaneToPlane(beamTopPlane, localBackPlane), colTopFlgPlane));

                //Assign it the top plane
                topCoverPlateNear = CreateSlopedCoverPlate(column, p1, p2, p3, p4, colTopPlateNormal,
                    parameters,
                    data.GetPartAttributes(beamIndex,PartCategory.CoverPlate), data.DF_Roof_Cap);
                // In this branch the +Z plate is registered at index 1 and the -Z plate at index
                // 0, the reverse of the flat branch.
                partIndex.AddPlate(topCoverPlateNear, PartCategory.CoverPlate, beamIndex, 1);


                //Repeate the same for the bottom plane
                colTopPlateNormal = new Vector(0, 0, -1);
                // colTopPlateNormal now points to -Z, so the same four intersections are repeated
                // on the opposite column face.
                GeometricPlane colBotPlane = Tools.GetLocalExtremaPlane(column, colTopPlateNormal);

                p1 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateTopPlane, localSpBtmPlane), colBotPlane);
                p2 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateTopPlane, localBackPlane), colBotPlane);
                p3 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateBottomPlane, localBackPlane), colBotPlane);
                p4 = Intersection.LineToPlane(Intersection.PlaneToPlane(coverPlateBottomPlane, localSpBtmPlane), colBotPlane);

                topCoverPlateFar = CreateSlopedCoverPlate(column, p1, p2, p3, p4, colTopPlateNormal,
                    parameters,
                    data.GetPartAttributes(beamIndex,PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(topCoverPlateFar, PartCategory.CoverPlate, beamIndex, 0);
            }


            //Plate Details
            //WP 1
            #region WORKPLANE 1 - Roof cap plate or top plate
            bool isTopPlate = false;
            // From here until RestorePlane, the roof cap or top plate is built in the frame offset
            // from the beam top.
            workPlaneTool.SetPlane(connectionCoord);
            double WG1 = parameters.Edge3;
            double S3 = e4;

            //Create Flange Plate Details
            ConnectionXData.PartAttributes flangeTopParams = data.GetPartAttributes(beamIndex, PartCategory.TopPlate);


            // A roof cap replaces the top plate. It takes its length from H1orig and uses oversize
            // bolts2.
            if (IsRoofCap)
            {
                Create_R3_RoofCapPlate(column, beam, beam, true, colThickness, e4_1, WG1, e5_2, e5_2, parameters, parameters, flangeTopParams, H1orig, e4, e5_1, bolts2, true, beamIndex, beamIndex, beamTopPlane, DiffTopMPB);

                // The roof cap plate is read back from partIndex at category index 0,0 so it can
                // be welded to the column.
                Part topCapPlate = partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);

                //Create Fitting on the column to account for any bolt overlap
                //Only create a top fitting
                Point pt = new Point(0, 0, 0);

                // The fitting plane passes through the work plane origin with normal +Z; only a
                // top fitting is made.
                Tools.CreateFitting(column, new GeometricPlane(pt, new Vector(0, 0, 100)));
                CreateRoofCapColumnWelds(column, beam, topCapPlate, beamTopPlane, parameters, 0, colThickness);

                workPlaneTool.RestorePlane();
            }
            else
            {
                isTopPlate = true;
                S3 = parameters.Edge2;
                // Plate width is the column depth less two W1 margins, e.g. 300 - 2*10 = 280.
                // H1orig and H2 give the lengths, and only the top plate gets the left extensions.
                Part topPlate = CreateR3NarrowTopBotPlate(beam, beamIndex,
                        isTopPlate, parameters, parameters,
                        colThickness - 2 * parameters.W1, H1orig,
                        S3, e5_1, flangeTopParams, bolts2, H2,
                        parameters.WExtLeft, parameters.LExtLeft, DiffTopMPB, column,beamNormal);

                workPlaneTool.RestorePlane();
            }
            #endregion

            #region WORKPLANE 2 - Bottom plate
            // Bottom plate frame, offset from the beam bottom by d2.
            workPlaneTool.SetPlane(connectionCoord2);

            //Get New attributes for the b
            ConnectionXData.PartAttributes btmFlangeTopParams = data.GetPartAttributes(beamIndex, PartCategory.BtmPlate);

            isTopPlate = false;
            S3 = parameters.Edge2;
            // Same call as the top plate, but with the bottom attributes, H3 and no left
            // extensions.
            Part btmPlate = CreateR3NarrowTopBotPlate(beam, beamIndex,
                    isTopPlate, parameters, parameters,
                    colThickness - 2 * parameters.W1, H1orig,
                    S3, e5_1, btmFlangeTopParams, bolts2, H3,
                    0, 0, DiffTopMPB, column,beamNormal);

            workPlaneTool.RestorePlane();

            #endregion

            #region WORKPLANE 3 - MainShearTab
            // The tab frame sits midway between the projected top and bottom points, with X along
            // the beam axis.
            Point tabMidPoint = 0.5 * new Vector(frontColBtmBeamBtm + frontColBtmBeamTop);

            workPlaneTool.SetPlane(new CoordinateSystem(tabMidPoint, beamNormal, new Vector(0, 1000, 0)));

            GeometricPlane spPlane2 = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));

            ConnectionXData.PartAttributes shearTabParams = data.GetPartAttributes(beamIndex, PartCategory.ShearTab);

            // Tab depth is the beam's local Y extent. Standard-hole bolts and e4 are used, and the
            // roof cap flag is passed through.
            Part mainShearPlate = Create_R3_MainShearTab(
                beam,
                spPlane2, beamAABB.MaxPoint.Y - beamAABB.MinPoint.Y, 
                shearTabOnFrontSide,
                parameters.Edge4, 
                e4, 
                parameters.ShearTabSpacing,
                parameters, 
                shearTabParams, 
                bolts, this.IsRoofCap);

            partIndex.AddPlate(mainShearPlate, PartCategory.ShearTab, beamIndex, 0);

            workPlaneTool.RestorePlane();
            #endregion

            #region WORKPLANE 4 - Stiffener plates
            //Shear Plate on Bottom Flange
            double WP = parameters.T4;
            // Stiffener planes are shifted by half the plate thickness from the beam faces, e.g.
            // T4 = 12 gives 6.
            double WP1 = 0.5 * WP;
            ConnectionXData.PartAttributes topShearPlateParams = data.GetPartAttributes(beamIndex, PartCategory.R3TopShearPlate);

            double e_K = data.DF_ChamfK;
            double e_K1 = data.DF_ChamfK1;
            double e_TOL1 = data.DF_ChamfTol1;

            if (parameters.IsShearPlateOn)
            {
                // With a roof cap no top stiffeners are made, so only the bottom ones are created.
                if (!this.IsRoofCap)
                {
                    IList<Part> topShearPlates = CreateStiffenerPlates(column, beamTopPlane.Offset(WP1), parameters, topShearPlateParams, e_K, e_K1, e_TOL1, colThickness, WP);
                    partIndex.AddPlates(topShearPlates, PartCategory.R3TopShearPlate, beamIndex);
                }

                // Bottom stiffeners reuse the top shear plate attributes but are registered under
                // R3BtmShearPlate.
                IList<Part> btmShearPlates = CreateStiffenerPlates(column, beamBottomPlane.Offset(WP1), parameters, topShearPlateParams, e_K, e_K1, e_TOL1, colThickness, WP);
                partIndex.AddPlates(btmShearPlates, PartCategory.R3BtmShearPlate, beamIndex);
            }
            #endregion
        }
    }
}
