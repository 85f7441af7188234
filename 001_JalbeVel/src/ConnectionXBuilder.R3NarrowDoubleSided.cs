/*
 * Builds a double-sided narrow R3 connection in which two beams frame into opposite faces of one
 * column. It derives reference planes and corner points from the local extrema of the column and
 * both beams. From these it creates cover plates (flat or sloped), then either top plates or a
 * roof cap plate, then bottom plates, shear tabs and, for the first beam index, stiffener plates.
 * Each created plate is registered in partIndex under a category, a beam index and a slot. Most
 * plate helpers run between workPlaneTool.SetPlane and RestorePlane, so they see a local system
 * built from the beam direction and a beam face normal.
 */
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using WelriVo.Common;
using static WelriVo.Common.AiscTables;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Left-beam settings are read with beamIndex and right-beam settings with beam2Index. In
        /// the corner calculations, beam is tied to the column's +X face and beam2 to its -X face.
        /// </summary>
        void CreateR3NarrowDoubleSidedCXN(Beam column, Beam beam, int beamIndex, Beam beam2, int beam2Index)
        {

            var lp = data.GetParameters(beamIndex);
            // PlateShift decides how the PlateTol gap is split: 0 puts it all on the offset, 1 all
            // on the bend, and 2 halves it between them. Any other value gives zero for both. For
            // example, PlateTol 4 with PlateShift 2 gives offset 2 and bend 2, while PlateShift 1
            // gives offset 0 and bend 4.
            double lPlateOffset = lp.PlateShift == 0 ? lp.PlateTol : (lp.PlateShift == 2 ? lp.PlateTol * 0.5 : 0);
            double lPlateBend = lp.PlateShift == 1 ? lp.PlateTol : (lp.PlateShift == 2 ? lp.PlateTol* 0.5 : 0);
            var rp = data.GetParameters(beam2Index);
            // Same split for the second beam, taken from its own parameters.
            double rPlateOffset = rp.PlateShift == 0 ? rp.PlateTol : (rp.PlateShift == 2 ? rp.PlateTol * 0.5 : 0);
            double rPlateBend = rp.PlateShift == 1 ? rp.PlateTol : (rp.PlateShift == 2 ? rp.PlateTol * 0.5 : 0);

            var bcslb = beam.GetCoordinateSystem();
            var bcsrb = beam2.GetCoordinateSystem();
            // Each beam X axis is flipped as needed so the left vector's global X component is not
            // negative and the right one's is not positive. The two direction vectors therefore
            // point to opposite sides along X, whichever way each beam was drawn.
            Vector bvecl1 = bcslb.AxisX.X > 0 ? bcslb.AxisX : -1 * bcslb.AxisX;
            Vector bvecr1 = bcsrb.AxisX.X < 0 ? bcsrb.AxisX : -1 * bcsrb.AxisX;
            // The slope direction of each beam relative to the column later decides which beam
            // face defines its corner on the column top plane.
            bool leftSlopeUp = WelriVo.Common.Tools.IsBeamSlopeUpward(beam, column, 0);
            bool rightSlopeUp = WelriVo.Common.Tools.IsBeamSlopeUpward(beam2, column, 0);
            var csc = column.GetCoordinateSystem();
            
            // Column height is the Z extent of its local box. It sizes the roof cap, and twice
            // lp.W1 is subtracted from it for the top and bottom plates.
            var bb1 = WelriVo.Common.Tools.GetLocalExtrema(column);
            //Get Column height
            double column_height = bb1.MaxPoint.Z - bb1.MinPoint.Z;



            Vector cvec = new Vector(1, 0, 0);
            // page2 and page3 are the column's outermost faces in +X and -X. The left beam's
            // corners are taken on page2 and the right beam's on page3.
            var page2 = WelriVo.Common.Tools.GetLocalExtremaPlane(column, cvec);
            Vector cvec2 = new Vector(-1, 0, 0);
            var page3 = WelriVo.Common.Tools.GetLocalExtremaPlane(column, cvec2);
            // Starting depth from the Y extent; both branches below overwrite it before it is
            // used.
            double column_depth = bb1.MaxPoint.Y - bb1.MinPoint.Y;


 
            // Widths for the plates: 1 and 3 go to the left and right top plates, 2 and 4 to the
            // left and right bottom plates. Both branches set all four.
            double attribpage1x = 0;
            double attribpage2x = 0;
            double attribpage3x = 0;
            double attribpage4x = 0;




            // The Y extents of the beams are passed to the shear tabs as r1beamlength and
            // r2beamlength.
            Tekla.Structures.Geometry3d.AABB bb2 = WelriVo.Common.Tools.GetLocalExtrema(beam);
            Tekla.Structures.Geometry3d.AABB bbr = WelriVo.Common.Tools.GetLocalExtrema(beam2);
            // page1b and page2b are the +Y faces of the left and right beam; page3b and page4b are
            // their -Y faces.
            var page1b = WelriVo.Common.Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0));
            var page2b = WelriVo.Common.Tools.GetLocalExtremaPlane(beam2, new Vector(0, 1, 0));

            var page3b = WelriVo.Common.Tools.GetLocalExtremaPlane(beam, new Vector(0, -1, 0));
            var page4b = WelriVo.Common.Tools.GetLocalExtremaPlane(beam2, new Vector(0, -1, 0));

            //Find planes of beams + column
            var page1c = Intersection.LineToPlane(new Line(csc.Origin, csc.AxisX), page1b);
            var page3c = Intersection.LineToPlane(new Line(csc.Origin, csc.AxisX), page3b);

            //Check distance from left to right
            double intdist = Distance.PointToPoint(page1c, page3c);
            var pagef = page1b;
            var pagef2 = page3b;

  
            // All four pairings of a +Y face with a -Y face, from either beam, are tried. The pair
            // whose crossings with the column X axis lie furthest apart is kept, which gives the
            // outer envelope of both beams. The starting pair is one of the four, and only a
            // strictly larger distance replaces it, so ties keep the earlier pair.
            var check = new List<Tekla.Structures.Geometry3d.GeometricPlane>() { page1b, page2b };
            var check2 = new List<Tekla.Structures.Geometry3d.GeometricPlane>() { page3b, page4b };          

            foreach (var item in check)
            {
                page1c = Intersection.LineToPlane(new Line(csc.Origin, csc.AxisX), item);
                foreach (var item2 in check2)
                {
                    page3c = Intersection.LineToPlane(new Line(csc.Origin, csc.AxisX), item2);
                    if (Distance.PointToPoint(page1c, page3c) > intdist)
                    {
                        intdist = Distance.PointToPoint(page1c, page3c);
                        pagef = item;
                        pagef2 = item2;
                    }
                }
            }

            var vecz = new Vector(0, 0, 1);
            var vecz2 = new Vector(0, 0, -1);
            // Column top (+Z) and bottom (-Z) extreme planes; the cover plate corners are placed
            // on these.
            var pagefaz = WelriVo.Common.Tools.GetLocalExtremaPlane(column, vecz);
            var pagefaz2 = WelriVo.Common.Tools.GetLocalExtremaPlane(column, vecz2);
            var page_plate_1 = pagefaz;
            var page_plate_2 = pagefaz2;
            var page_next_l = pagef;
            var page_next_r = pagef2;
            var page_next_l2 = page_next_l;
            var page_next_r2 = page_next_r;
            // A single sloped connection uses the outermost pair for both beams. Otherwise each
            // beam uses its own faces: page1b/page3b for the left beam and page2b/page4b for the
            // right.
            if(!IsSingleSlopedCxn)
            {
                page_next_l = page1b;
                page_next_r = page3b;
                page_next_l2 = page2b;
                page_next_r2 = page4b;
            }
            //Get H Corners
            Tekla.Structures.Geometry3d.Point ccpl = Intersection.LineToPlane(Intersection.PlaneToPlane(page1b, page2), new Tekla.Structures.Geometry3d.GeometricPlane(bcslb.Origin, Extensions.UnitZ(csc)));
            Tekla.Structures.Geometry3d.Point ccpr = Intersection.LineToPlane(Intersection.PlaneToPlane(page3b, page2), new Tekla.Structures.Geometry3d.GeometricPlane(bcslb.Origin, Extensions.UnitZ(csc)));

            Tekla.Structures.Geometry3d.Point ccpl2 = Intersection.LineToPlane(Intersection.PlaneToPlane(page2b, page3), new Tekla.Structures.Geometry3d.GeometricPlane(bcsrb.Origin, Extensions.UnitZ(csc)));
            Tekla.Structures.Geometry3d.Point ccpr2 = Intersection.LineToPlane(Intersection.PlaneToPlane(page4b, page3), new Tekla.Structures.Geometry3d.GeometricPlane(bcsrb.Origin, Extensions.UnitZ(csc)));

            // Same corners with the +Y face shifted by the offset amount and the -Y face by the
            // bend amount from the top. These become the origins of the plate and hole coordinate
            // systems.
            Tekla.Structures.Geometry3d.Point ccpl0 = Intersection.LineToPlane(Intersection.PlaneToPlane(Extensions.Offset(page1b, lPlateOffset), page2), new Tekla.Structures.Geometry3d.GeometricPlane(bcslb.Origin, Extensions.UnitZ(csc)));
            Tekla.Structures.Geometry3d.Point ccpr0 = Intersection.LineToPlane(Intersection.PlaneToPlane(Extensions.Offset(page3b, lPlateBend), page2), new Tekla.Structures.Geometry3d.GeometricPlane(bcslb.Origin, Extensions.UnitZ(csc)));

            Tekla.Structures.Geometry3d.Point ccpl20 = Intersection.LineToPlane(Intersection.PlaneToPlane(Extensions.Offset(page2b, rPlateOffset), page3), new Tekla.Structures.Geometry3d.GeometricPlane(bcsrb.Origin, Extensions.UnitZ(csc)));
            Tekla.Structures.Geometry3d.Point ccpr20 = Intersection.LineToPlane(Intersection.PlaneToPlane(Extensions.Offset(page4b, rPlateBend), page3), new Tekla.Structures.Geometry3d.GeometricPlane(bcsrb.Origin, Extensions.UnitZ(csc)));

            //Determine O Corners
            Tekla.Structures.Geometry3d.Point ccsl;
            Tekla.Structures.Geometry3d.Point ccsr;
            // An upward-sloping beam uses its +Y face and any other beam its -Y face. For both
            // beams the corner is taken on the column top plane page_plate_1.
            if(leftSlopeUp)
            {
                ccsl = Intersection.LineToPlane(Intersection.PlaneToPlane(page1b, page2), page_plate_1);
            } else
            {
                ccsl = Intersection.LineToPlane(Intersection.PlaneToPlane(page3b, page2), page_plate_1);
            }
            if (rightSlopeUp)
            {
                ccsr = Intersection.LineToPlane(Intersection.PlaneToPlane(page2b, page3), page_plate_1);
            }
            else
            {
                ccsr = Intersection.LineToPlane(Intersection.PlaneToPlane(page4b, page3), page_plate_1);
            }
            
            // Planes normal to each beam direction pass through the top corners. s1pl1 and s1pl2
            // are offset by C3, while s1pl3 and s1pl4 are offset by C1.
            Tekla.Structures.Geometry3d.GeometricPlane s1pl1 = Extensions.Offset(new Tekla.Structures.Geometry3d.GeometricPlane(ccsl, bvecl1), lp.C3);
            Tekla.Structures.Geometry3d.GeometricPlane s1pl2 = Extensions.Offset(new Tekla.Structures.Geometry3d.GeometricPlane(ccsr, bvecr1), rp.C3);

            Tekla.Structures.Geometry3d.GeometricPlane s1pl3 = Extensions.Offset(new Tekla.Structures.Geometry3d.GeometricPlane(ccsl, bvecl1), lp.C1);
            Tekla.Structures.Geometry3d.GeometricPlane s1pl4 = Extensions.Offset(new Tekla.Structures.Geometry3d.GeometricPlane(ccsr, bvecr1), rp.C1);

            double r1beamlength = bb2.MaxPoint.Y - bb2.MinPoint.Y;
            double r2beamlength = bbr.MaxPoint.Y - bbr.MinPoint.Y;

            // The H corners are carried along the beam direction onto the C1 planes. The midpoints
            // of cs1/cs2 and of cs3/cs4 later locate the two shear tabs.
            var cs1 = Intersection.LineToPlane(new Line(ccpl, bvecl1), s1pl3);
            var cs2 = Intersection.LineToPlane(new Line(ccpr, bvecl1), s1pl3);
            var cs3 = Intersection.LineToPlane(new Line(ccpl2, bvecr1), s1pl4);
            var cs4 = Intersection.LineToPlane(new Line(ccpr2, bvecr1), s1pl4);

            // Each system's origin is a shifted corner projected onto the C1 plane, with X along
            // the beam direction and Y equal to the beam's +Y face normal crossed with that
            // direction. plate_cs starts from the offset corner on the +Y face and holds the top
            // plates; hole_cs starts from the bend corner on the -Y face and holds the bottom
            // plates. plate_cs2 and hole_cs2 do the same for the right beam.
            Tekla.Structures.Geometry3d.CoordinateSystem plate_cs = new Tekla.Structures.Geometry3d.CoordinateSystem(Intersection.LineToPlane(new Line(ccpl0, bvecl1), s1pl3), bvecl1, page1b.Normal.Cross(bvecl1));
            Tekla.Structures.Geometry3d.CoordinateSystem hole_cs = new Tekla.Structures.Geometry3d.CoordinateSystem(Intersection.LineToPlane(new Line(ccpr0, bvecl1), s1pl3), bvecl1, page1b.Normal.Cross(bvecl1));
            Tekla.Structures.Geometry3d.CoordinateSystem plate_cs2 = new Tekla.Structures.Geometry3d.CoordinateSystem(Intersection.LineToPlane(new Line(ccpl20, bvecr1), s1pl4), bvecr1, page2b.Normal.Cross(bvecr1));
            Tekla.Structures.Geometry3d.CoordinateSystem hole_cs2 = new Tekla.Structures.Geometry3d.CoordinateSystem(Intersection.LineToPlane(new Line(ccpr20, bvecr1), s1pl4), bvecr1, page2b.Normal.Cross(bvecr1));

            bool oversample = false;

            double boltlength_l;
            double boltwidth_l;
            double boltlength_r;
            double boltwidth_r;
            // Standard-hole templates also return the bolt group length and width through out
            // parameters. boltlength_l and boltlength_r later size the shear tabs.
            var bolttemplatel = data.GetBoltTemplate(beamIndex, out boltlength_l, out boltwidth_l, false, AiscTables.HoleType.Standard);
            var bolttemplater = data.GetBoltTemplate(beam2Index, out boltlength_r, out boltwidth_r, false, AiscTables.HoleType.Standard);


            // Oversize templates feed the top plates, the bottom plates and the roof cap. The
            // short-slot calls provide boltwidth_l2 and boltwidth_r2 for the roof cap.
            var bolttemplatel1 = data.GetBoltTemplate(beamIndex, out double boltlength_l1, out double boltwidth_l1, oversample, AiscTables.HoleType.Oversize);
            var bolttemplatel21 = data.GetBoltTemplate(beam2Index, out double boltlength_r1, out double boltwidth_r1, oversample, AiscTables.HoleType.Oversize);

            var bolttemplatel12 = data.GetBoltTemplate(beamIndex, out double boltlength_l2, out double boltwidth_l2, oversample, AiscTables.HoleType.ShortSlot);
            var bolttemplatel212 = data.GetBoltTemplate(beam2Index, out double boltlength_r2, out double boltwidth_r2, oversample, AiscTables.HoleType.ShortSlot);

            // page_l and page_r are the planes the stiffener plates are later offset from; each
            // branch below sets them.
            GeometricPlane page_r = pagef2;
            GeometricPlane page_l = pagef;
            Part coverPlate1 = null;
            Part coverPlate2 = null;
            // Level connection: flat cover plates on top and bottom span the outermost beam faces,
            // both using the left beam's parameters and attributes. The bottom plate goes in slot
            // 0 and the top plate in slot 1, the same slots the sloped branch uses.
            if (!IsSlopedCxn)
            {
                coverPlate1 = Create_R3_CoverPlate(column, pagef, pagef2, new Vector(0, 0, 1), lp, rp, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                coverPlate2 = Create_R3_CoverPlate(column, pagef, pagef2, new Vector(0, 0, -1), lp, rp, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 1);
                page_l = pagef;
                page_r = pagef2;
                // Depth is measured along the left beam direction between the two C3 planes. All
                // four plate widths take this same value.
                column_depth = Distance.PointToPoint(Intersection.LineToPlane(new Line(bcslb.Origin, bvecl1), s1pl2), Intersection.LineToPlane(new Line(bcslb.Origin, bvecl1), s1pl1));

                workPlaneTool.SetPlane(plate_cs);
                attribpage1x = column_depth;
                attribpage2x = column_depth;
                attribpage3x = column_depth;
                attribpage4x = column_depth;
                workPlaneTool.RestorePlane();
            } else
            {
                // Sloped connection: each top cover plate corner is where a chosen beam face meets
                // a C3 plane on the column top plane. sc1 and sc4 use the left C3 plane; sc2 and
                // sc3 use the right one.
                Tekla.Structures.Geometry3d.Point sc1 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_l, s1pl1), page_plate_1);
                Tekla.Structures.Geometry3d.Point sc2 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_l2, s1pl2), page_plate_1);
                Tekla.Structures.Geometry3d.Point sc3 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_r2, s1pl2), page_plate_1);
                Tekla.Structures.Geometry3d.Point sc4 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_r, s1pl1), page_plate_1);

                column_depth = Distance.PointToPoint(sc1, sc2);

                //Set H for top and bottom columns
                attribpage1x = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(page1b, s1pl1), page_plate_1), Intersection.LineToPlane(Intersection.PlaneToPlane(page1b, s1pl2), page_plate_1));
                attribpage2x = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(page3b, s1pl1), page_plate_1), Intersection.LineToPlane(Intersection.PlaneToPlane(page3b, s1pl2), page_plate_1));
                attribpage3x = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(page2b, s1pl1), page_plate_1), Intersection.LineToPlane(Intersection.PlaneToPlane(page2b, s1pl2), page_plate_1));
                attribpage4x = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(page4b, s1pl1), page_plate_1), Intersection.LineToPlane(Intersection.PlaneToPlane(page4b, s1pl2), page_plate_1));

                // Stiffener reference plane through sc1, spanned by the sc1-to-sc2 direction and
                // global Z.
                page_l = new Tekla.Structures.Geometry3d.GeometricPlane(sc1, new Vector(sc2 - sc1), vecz);
                //Create cover plates
                coverPlate1 = CreateSlopedCoverPlate(column, sc1, sc2, sc3, sc4, vecz, lp, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);
                partIndex.AddPlate(coverPlate1, PartCategory.CoverPlate, beamIndex, 1);

                //Get H and Page for bottom 
                sc1 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_l, s1pl1), page_plate_2);
                sc2 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_l2, s1pl2), page_plate_2);
                sc3 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_r2, s1pl2), page_plate_2);
                sc4 = Intersection.LineToPlane(Intersection.PlaneToPlane(page_next_r, s1pl1), page_plate_2);
                page_r = new Tekla.Structures.Geometry3d.GeometricPlane(sc4, new Vector(sc3 - sc4), vecz2);

                coverPlate2 = CreateSlopedCoverPlate(column, sc1, sc2, sc3, sc4, vecz2, lp, data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), data.DF_Roof_Cap);

                partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);
            }

            bool oversample2 = false;

            
            workPlaneTool.SetPlane(plate_cs);
            //Widen topplate for CXN

            ConnectionXData.PartAttributes topPlateAttributes = data.GetPartAttributes(beamIndex, PartCategory.TopPlate);
            double w2_topplate = boltlength_l; 
            double hole_divider = lp.Edge3;
            
            ConnectionXData.PartAttributes topPlateAttributes2 = data.GetPartAttributes(beam2Index, PartCategory.TopPlate);

            // With a roof cap, one cap plate built in the left beam's plate_cs serves both beams.
            // Otherwise each beam gets its own top plate in its own system.
            if (IsRoofCap)
            {
                workPlaneTool.RestorePlane();
                //Roof Cap Connection***********
                workPlaneTool.SetPlane(plate_cs);
                Create_R3_RoofCapPlate(column, beam, beam2, true, column_height,
                    boltlength_l1, hole_divider, boltwidth_l2, boltwidth_r2, lp, rp, topPlateAttributes, column_depth,
                    boltlength_l, boltwidth_l1, bolttemplatel1, true, beamIndex, beam2Index, page1b, DiffTopMPB);

                // The cap plate is read back from partIndex under RoofCapPlate and then used for
                // the column welds.
                var plate = partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);
                Tekla.Structures.Geometry3d.Point plan_origin = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
                // The fitting plane is given as the origin with a Z normal while plate_cs is the
                // active work plane.
                WelriVo.Common.Tools.CreateFitting(column, new Tekla.Structures.Geometry3d.GeometricPlane(plan_origin, new Vector(0, 0, 100)));
                CreateRoofCapColumnWelds(column, beam, plate, page1b, lp, 0, column_height);

                workPlaneTool.RestorePlane();
            }
            else
            {
                workPlaneTool.RestorePlane();
                // Create CXN without Cap 

                workPlaneTool.SetPlane(plate_cs);
                // Top plates get oversample2 set to true, width attribpage1x or attribpage3x, and
                // the beam's WExtLeft and LExtLeft extensions. The bottom plates below get false
                // and zero extensions.
                oversample2 = true;
                w2_topplate = lp.Edge2;
                var rtopplate = CreateR3NarrowTopBotPlate(beam, beamIndex, oversample2, lp, rp, column_height - (lp.W1 * 2), column_depth,
                    w2_topplate, boltwidth_l1, topPlateAttributes, bolttemplatel1, attribpage1x, lp.WExtLeft, lp.LExtLeft, DiffTopMPB, column, bvecl1);


                workPlaneTool.RestorePlane();

                workPlaneTool.SetPlane(plate_cs2);
                oversample2 = true;
                w2_topplate = rp.Edge2;
                // For the right top plate the parameter sets are passed swapped (rp first, lp
                // second). The height still subtracts twice lp.W1.
                var rtopplate1 = CreateR3NarrowTopBotPlate(beam2, beam2Index, oversample2, rp, lp, column_height - (lp.W1 * 2), column_depth,
                    w2_topplate, boltwidth_r1, topPlateAttributes2, bolttemplatel21, attribpage3x, rp.WExtLeft, rp.LExtLeft, DiffTopMPB, column, bvecr1);

                workPlaneTool.RestorePlane();

            }

            // Bottom plates are built in the hole systems, whose origins follow the -Y face
            // shifted by the bend amount. They are created whether or not a roof cap exists.
            workPlaneTool.SetPlane(hole_cs);
            //WideBotPlates for CXN


            ConnectionXData.PartAttributes bottomPlateAttributes = data.GetPartAttributes(beamIndex, PartCategory.BtmPlate);

            oversample2 = false;
            w2_topplate = lp.Edge2;
            var botplate = CreateR3NarrowTopBotPlate(beam, beamIndex, oversample2, lp, rp, column_height - (lp.W1 * 2), column_depth,
                w2_topplate, boltwidth_l1, bottomPlateAttributes, bolttemplatel1, attribpage2x, 0, 0, DiffTopMPB, column, bvecl1);

            workPlaneTool.RestorePlane();

            workPlaneTool.SetPlane(hole_cs2);


            ConnectionXData.PartAttributes bottomPlateAttributes2 = data.GetPartAttributes(beam2Index, PartCategory.BtmPlate);

            oversample2 = false;
            w2_topplate = rp.Edge2;
            var botplate1 = CreateR3NarrowTopBotPlate(beam2, beam2Index, oversample2, rp, lp, column_height - (lp.W1 * 2), column_depth,
                w2_topplate, boltwidth_r1, bottomPlateAttributes2, bolttemplatel21, attribpage4x, 0, 0, DiffTopMPB, column, bvecr1);

            workPlaneTool.RestorePlane();

            //Create ShearTabs*********************************
            var spcl = 0.5 * new Vector(cs2 + cs1);
            workPlaneTool.SetPlane(new Tekla.Structures.Geometry3d.CoordinateSystem(spcl, bvecl1, new Vector(0, 1000, 0)));
            var page_final = WelriVo.Common.Tools.GetLocalExtremaPlane(column, cvec);
            

            ConnectionXData.PartAttributes shearTabAttributes = data.GetPartAttributes(beamIndex, PartCategory.ShearTab);
            // The two tabs receive opposite values of shearTabOnFrontSide, so exactly one of them
            // is created with the flag set.
            oversample = shearTabOnFrontSide;
            double minEdgeDist = lp.Edge4;
            double spacing = lp.ShearTabSpacing;

            var shearTabl = Create_R3_MainShearTab(beam, page_final, r1beamlength,
                oversample, minEdgeDist, boltlength_l, spacing, lp, shearTabAttributes, bolttemplatel, IsRoofCap);

            partIndex.AddPlate(shearTabl, PartCategory.ShearTab, beamIndex, 0);
            workPlaneTool.RestorePlane();

            // Same construction for the right beam, using cs3 and cs4, its own edge distance and
            // spacing, and its standard-hole template.
            var spcr = 0.5 * new Vector(cs4 + cs3);
            workPlaneTool.SetPlane(new Tekla.Structures.Geometry3d.CoordinateSystem(spcr, bvecr1, new Vector(0, 1000, 0)));
            var page_final2 = WelriVo.Common.Tools.GetLocalExtremaPlane(column, cvec);
            
            
            ConnectionXData.PartAttributes shearTabAttributes2 = data.GetPartAttributes(beam2Index, PartCategory.ShearTab);
            oversample = !(shearTabOnFrontSide);
            minEdgeDist = rp.Edge4;
            double spacing2 = rp.ShearTabSpacing;

            var shearTabr = Create_R3_MainShearTab(beam2, page_final2, r2beamlength,
                oversample, minEdgeDist, boltlength_r, spacing2, rp, shearTabAttributes2, bolttemplater, IsRoofCap);

            partIndex.AddPlate(shearTabr, PartCategory.ShearTab, beam2Index, 0);
            workPlaneTool.RestorePlane();

            // Stiffener plates are added only for beamIndex 0 and only when IsShearPlateOn is set.
            // With a roof cap, only the bottom set is created. Each set sits half of T4 away from
            // page_l or page_r; for example, T4 = 20 shifts the plane by 10.
            if (beamIndex == 0)
            {
                double max_plate_thickness = lp.T4;
                double plateHOffset = 0.5 * max_plate_thickness;
                ConnectionXData.PartAttributes shearPlateAttributes = data.GetPartAttributes(beamIndex, PartCategory.R3TopShearPlate);
                var w2_chamf = data.DF_ChamfK;
                var w1_chamf = data.DF_ChamfK1;
                var chamfer_tol = data.DF_ChamfTol1;

                if (lp.IsShearPlateOn)
                {
                    if (!IsRoofCap)
                    {
                        var topShearPlates = CreateStiffenerPlates(column, Extensions.Offset(page_l, plateHOffset), lp, shearPlateAttributes,
                            w2_chamf, w1_chamf, chamfer_tol, column_height, max_plate_thickness);
                        partIndex.AddPlates(topShearPlates, PartCategory.R3TopShearPlate, beamIndex);
                    }

                    var botShearPlates = CreateStiffenerPlates(column, Extensions.Offset(page_r, plateHOffset), lp, shearPlateAttributes,
                        w2_chamf, w1_chamf, chamfer_tol, column_height, max_plate_thickness);
                    partIndex.AddPlates(botShearPlates, PartCategory.R3BtmShearPlate, beamIndex);
                }
            }

        }
    }
}
