/*
 * Builds a connection where two beams frame into opposite sides of one column, and adds its
 * plates, bolts and welds to the model. It first derives planes and points from the extreme faces
 * of the column and both beams. From these it creates the cover plates, the top fuse plates and
 * either roof cap plates or top continuation and bridge plates, then the bottom bridge, fuse and
 * continuation plates, the shear tabs with their welds, and the stiffener plates. Most parts are
 * placed in a work plane that is set on workPlaneTool just before the part is created and restored
 * afterwards. Each created plate is registered in partIndex under its category and the index of
 * the beam it belongs to.
 */
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using System.Linq;
using WelriVo.Common;
using Model = Tekla.Structures.Model;

using Part = Tekla.Structures.Model.Part;
using Math = System.Math;

namespace WelriVo
{
	public partial class ConnectionXBuilder
	{

        /// <summary>
        /// The first beam sits on the side reached by a positive X step and beam2 on the negative X
        /// side. beamIndex and beam2Index select each beam's parameters, bolt templates and part
        /// attributes in this.data.
        /// </summary>
        private void CreateDoubleSidedCXN(Model.Beam column, Model.Beam beam, int beamIndex, Model.Beam beam2, int beam2Index)
        {
            // p supplies the cover plates, the column-side planes and most shared offsets; p2 is
            // used only for parts that belong to beam2.
            ConnectionXData.Parameters p = this.data.GetParameters(beamIndex);
            ConnectionXData.Parameters p2 = this.data.GetParameters(beam2Index);

			// Get top MP flange P location parameters
			var P = this.DiffTopMPB ? p.PTop : p.P;
			// P and P2 switch to the PTop values when DiffTopMPB is set, and only the top flip
			// offsets use them; the bottom offsets further down always use p.P and p2.P.
			var P2 = this.DiffTopMPB ? p2.PTop : p2.P;

            var cs = beam.GetCoordinateSystem();
			var cs2 = beam2.GetCoordinateSystem();

            // Identify direction away from column
            var sideVec = cs.AxisX.X > 0 ? cs.AxisX : -1 * cs.AxisX;
			// The two tests have opposite signs, so both vectors point away from the column. For
			// example, a beam axis of (-1,0,0) gives sideVec (1,0,0), and a beam2 axis of (1,0,0)
			// gives sideVec2 (-1,0,0).
			var sideVec2 = cs2.AxisX.X < 0 ? cs2.AxisX : -1 * cs2.AxisX;

            // Check if the beams are Top flanged
            var isTopFlanged = Tools.IsBeamSlopeUpward(beam, column);
            var isTopFlanged2 = Tools.IsBeamSlopeUpward(beam2, column);

            // Get column extreme positions
            var o1 = column.GetCoordinateSystem();
            // columnDepth is the column's extent along its local Z; columnWidth gets a new value
            // in both cover-plate branches before any use.
            var colAABB = Tools.GetLocalExtrema(column);
            var plane = Tools.GetLocalExtremaPlane(column, sideVec);
            var columnDepth = colAABB.MaxPoint.Z - colAABB.MinPoint.Z;

            var colPlaneXMax = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
            var colPlaneXMin = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0));
            var columnWidth = colAABB.MaxPoint.Y - colAABB.MinPoint.Y;

            // These four lengths are filled by the cover-plate branch: with flat cover plates all
            // four equal columnWidth, and with sloped ones each is measured along one beam face.
            var dist1 = 0.0;
			var dist2 = 0.0;
			var dist1End = 0.0;
			var dist2End = 0.0;

            // Get beam extreme positions
            
			var aabb = Tools.GetLocalExtrema(beam);
			var aabb2 = Tools.GetLocalExtrema(beam2);

						
			// beamPlane1 and beamPlane2 are the +Y extreme faces of beam and beam2; beamPlane3 and
			// beamPlane4 are their -Y faces.
			var beamPlane1 = Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0));
			var beamPlane2 = Tools.GetLocalExtremaPlane(beam2, new Vector(0, 1, 0));
			var beamPlane3 = Tools.GetLocalExtremaPlane(beam, new Vector(0, -1, 0));
			var beamPlane4 = Tools.GetLocalExtremaPlane(beam2, new Vector(0, -1, 0));

			// Cutting the column axis with each face turns face positions into points on one line,
			// so the distances between them are gaps measured along the column.
			var i1 = Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane1);
			var i2 = Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane2);
			var i3 = Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane3);
			var i4 = Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane4);

            // The search below starts from the gap between the first beam's own two faces.
            var colBeamWidthTop = Distance.PointToPoint(i1, i3);

            var maxPlane1 = beamPlane1;
			var maxPlane2 = beamPlane3;

            // This is the gap between the two beams' +Y faces along the column axis.
            var columnBeamWidth = Distance.PointToPoint(Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane1), Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane2));

			var isSingleSlopedCxn1 = true;
			var isSingleSlopedCxn2 = true;
			// With IsSingleSlopedCxn set, a side counts as single sloped only when its two faces
			// are at least BeamFlangeTolerance apart. For example, two +Y faces at the same height
			// give 0, which makes isSingleSlopedCxn1 false. When IsSingleSlopedCxn is not set,
			// both flags stay true.
			if (this.IsSingleSlopedCxn)
			{
				isSingleSlopedCxn1 = columnBeamWidth >= Tools.BeamFlangeTolerance;
				isSingleSlopedCxn2 = Distance.PointToPoint(Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane3), Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), beamPlane4)) >= Tools.BeamFlangeTolerance;
			}

            // Get max column-side vertical plane -> col plate and beam intersection
            List<GeometricPlane> planes = new List<GeometricPlane>() { beamPlane1, beamPlane2 };
			List<GeometricPlane> planes2 = new List<GeometricPlane>() { beamPlane3, beamPlane4 };
			
			// Picks the pair of one +Y face and one -Y face that lies farthest apart along the
			// column axis. For example, with +Y faces at 500 and 520 and -Y faces at 0 and 10, the
			// distances are 500, 490, 520 and 510, so maxPlane1 becomes beamPlane2 and maxPlane2
			// becomes beamPlane3. The test is strict, so ties keep the earlier pair.
			foreach(var plane1 in planes)
			{
				var ip1 = Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), plane1);
				foreach(var plane2 in planes2)
				{
					var ip2 = Intersection.LineToPlane(new Line(o1.Origin, o1.AxisX), plane2);
					if(Distance.PointToPoint(ip1, ip2) > colBeamWidthTop)
					{
                        colBeamWidthTop = Distance.PointToPoint(ip1, ip2);
                        maxPlane1 = plane1;
						maxPlane2 = plane2;
                    }
				}
			}

            // Get column extrema planes
			var upVec = new Vector(0, 0, 1);
			var colPlaneTop = Tools.GetLocalExtremaPlane(column, upVec);
			var downVec = new Vector(0, 0, -1);
			var colPlaneBtm = Tools.GetLocalExtremaPlane(column, downVec);

            // CoverPlate orientation depends on the Roof / Cap orientation
            GeometricPlane topPlane1 = colPlaneTop;
			GeometricPlane topPlane2 = colPlaneBtm;
            
            // When DF_Roof_Cap is 0 the near face moves by C6; otherwise it moves by -T6. The far
            // face always moves by C6.
            var nearPlane1 = this.data.DF_Roof_Cap == 0 ? maxPlane1.Offset(p.C6) : maxPlane1.Offset(-p.T6);
			var farPlane1 = maxPlane2.Offset(p.C6);
            
			var nearPlane1End = nearPlane1;
			var farPlane1End = farPlane1;

            // For sloped connections, nearPlane and farPlane from different elements
            if (!this.IsSingleSlopedCxn)
			{  
                nearPlane1 = this.data.DF_Roof_Cap == 0 ? beamPlane1.Offset(p.C6) : beamPlane1.Offset(-p.T6);
				farPlane1 = beamPlane3.Offset(p.C6);
				nearPlane1End = this.data.DF_Roof_Cap == 0 ? beamPlane2.Offset(p.C6) : beamPlane2.Offset(-p.T6);
				farPlane1End = beamPlane4.Offset(p.C6); 
            }

            // Workplanes
            var pt1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane1, colPlaneXMax), new GeometricPlane(cs.Origin, o1.UnitZ()));
			var pt2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane3, colPlaneXMax), new GeometricPlane(cs.Origin, o1.UnitZ()));
			var pt3 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane2, colPlaneXMin), new GeometricPlane(cs2.Origin, o1.UnitZ()));
			var pt4 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane4, colPlaneXMin), new GeometricPlane(cs2.Origin, o1.UnitZ()));
			
			Point refPlane1 = null;
			Point refPlane2 = null;
			// The reference point lies on the column top plane, on the line of the beam face
			// picked by the slope test.
			if (isTopFlanged)
			{
				refPlane1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane1, colPlaneXMax), colPlaneTop);
			}
			else
			{
				refPlane1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane3, colPlaneXMax), colPlaneTop);
			}
			if (isTopFlanged2)
			{
				refPlane2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane2, colPlaneXMin), colPlaneTop);
			}
			else
			{
				refPlane2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane4, colPlaneXMin), colPlaneTop);
			}

			// These planes have sideVec or sideVec2 as normal and pass through the reference
			// points, shifted by C3 (plate edge) and C1 (bolt line).
			var edgePlane1 = new GeometricPlane(refPlane1, sideVec).Offset(p.C3);
			var edgePlane2 = new GeometricPlane(refPlane2, sideVec2).Offset(p2.C3);
			var boltLinePlane1 = new GeometricPlane(refPlane1, sideVec).Offset(p.C1);
			var boltLinePlane2 = new GeometricPlane(refPlane2, sideVec2).Offset(p2.C1);

			var beamWidth1 = aabb.MaxPoint.Y - aabb.MinPoint.Y;
			var beamWidth2 = aabb2.MaxPoint.Y - aabb2.MinPoint.Y;

			// Projecting pt1 to pt4 along the side vectors onto the bolt-line planes gives one
			// origin per beam face. Each work plane has the side vector as X and the face normal
			// crossed with it as Y; workPlane2 and workPlane4 reuse the +Y face normals.
			var origin1 = Intersection.LineToPlane(new Line(pt1, sideVec), boltLinePlane1);
			var origin2 = Intersection.LineToPlane(new Line(pt2, sideVec), boltLinePlane1);
			var origin3 = Intersection.LineToPlane(new Line(pt3, sideVec2), boltLinePlane2);
			var origin4 = Intersection.LineToPlane(new Line(pt4, sideVec2), boltLinePlane2);

			var workPlane1 = new CoordinateSystem(origin1, sideVec, beamPlane1.Normal.Cross(sideVec));
			var workPlane2 = new CoordinateSystem(origin2, sideVec, beamPlane1.Normal.Cross(sideVec));
			var workPlane3 = new CoordinateSystem(origin3, sideVec2, beamPlane2.Normal.Cross(sideVec2));
			var workPlane4 = new CoordinateSystem(origin4, sideVec2, beamPlane2.Normal.Cross(sideVec2));

			// The out values are the spacing distances that go with each template and feed the
			// plate sizes and offsets below. The standard templates are requested with false; the
			// oversized and short-slot templates pass CombinePlates.
			var boltTemplate = data.GetBoltTemplate(beamIndex, out double dist1x, out double dist1yc, false);
			var boltTemplate2 = data.GetBoltTemplate(beam2Index, out double dist2x, out double dist2yc, false);

            var boltTemplateOversized = this.data.GetBoltTemplate(beamIndex, out double dist1xOversized, out double dist1ycOversized, this.CombinePlates, Common.AiscTables.HoleType.Oversize);
			var boltTemplateOversized2 = this.data.GetBoltTemplate(beam2Index, out double dist2xOversized, out double dist2ycOversized, this.CombinePlates, Common.AiscTables.HoleType.Oversize);

			var boltTemplateShortSlot = this.data.GetBoltTemplate(beamIndex, out double dist1xShortSlot, out double dist1ycShortSlot, this.CombinePlates, Common.AiscTables.HoleType.ShortSlot);
			var boltTemplateShortSlot2 = this.data.GetBoltTemplate(beam2Index, out double dist2xShortSlot, out double dist2ycShortSlot, this.CombinePlates, Common.AiscTables.HoleType.ShortSlot);

            // last and last2 start as the enclosing faces, are replaced in both branches, and
            // later locate the stiffener plates.
            var minimalFlangeBoltTemplate = boltTemplate2;
			var last = maxPlane2;
			var last2 = maxPlane1;

			Part coverPlate = null, coverPlate2 = null;
			// Flat case: both cover plates span maxPlane1 to maxPlane2, one facing +Z (index 1)
			// and one facing -Z (index 0), and both use the first beam's parameters and
			// attributes.
			if (!this.IsSlopedCxn)
			{
				coverPlate = CreateCoverPlate(column, maxPlane1, maxPlane2, new Vector(0, 0, 1), p, this.data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), this.data.DF_Roof_Cap);
				coverPlate2 = CreateCoverPlate(column, maxPlane1, maxPlane2, new Vector(0, 0, -1), p, this.data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), this.data.DF_Roof_Cap);

                this.partIndex.AddPlate(coverPlate, PartCategory.CoverPlate, beamIndex, 1);
				this.partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);
             
            
                last2 = this.data.DF_Roof_Cap == 0 ? maxPlane1.Offset(p.C6) : maxPlane1.Offset(-p.T6);
				last = maxPlane2.Offset(p.C6);

                // columnWidth becomes the distance between the two edge planes along a line from
                // the beam origin in sideVec; the four dist values copy it.
                columnWidth = Distance.PointToPoint(Intersection.LineToPlane(new Line(cs.Origin, sideVec), edgePlane2), Intersection.LineToPlane(new Line(cs.Origin, sideVec), edgePlane1));
				// workPlane1 stays set after the branch, so the top fuse plates below are created
				// in it.
				this.workPlaneTool.SetPlane(workPlane1);
                dist2End = columnWidth;
				dist2 =  columnWidth;
                dist1End = columnWidth;
				dist1 = columnWidth;
            }
			else
			{
				// Sloped case: the four cover-plate corners on the column top. Corners 1 and 4 lie
				// on edgePlane1 (first beam side), and corners 2 and 3 lie on edgePlane2 (beam2
				// side).
				var temppoint1 = Intersection.LineToPlane(Intersection.PlaneToPlane(nearPlane1, edgePlane1), colPlaneTop);
				var temppoint2 = Intersection.LineToPlane(Intersection.PlaneToPlane(nearPlane1End, edgePlane2), colPlaneTop);
				var temppoint3 = Intersection.LineToPlane(Intersection.PlaneToPlane(farPlane1End, edgePlane2), colPlaneTop);
				var temppoint4 = Intersection.LineToPlane(Intersection.PlaneToPlane(farPlane1, edgePlane1), colPlaneTop);

				columnWidth = Distance.PointToPoint(temppoint1, temppoint2);
				// Each dist value is the length along one beam face between the two edge planes,
				// taken on the column top.
				dist1 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane1, edgePlane1), colPlaneTop), Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane1, edgePlane2), colPlaneTop));
				dist2 = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane3, edgePlane1), colPlaneTop), Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane3, edgePlane2), colPlaneTop));
				dist1End = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane2, edgePlane1), colPlaneTop), Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane2, edgePlane2), colPlaneTop));
				dist2End = Distance.PointToPoint(Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane4, edgePlane1), colPlaneTop), Intersection.LineToPlane(Intersection.PlaneToPlane(beamPlane4, edgePlane2), colPlaneTop));
				
				// last2 is the plane through corner 1 that contains both the direction to corner 2
				// and the vertical.
				last2 = new GeometricPlane(temppoint1, new Vector(temppoint2 - temppoint1), upVec);
				
				coverPlate = CreateSlopedCoverPlate(column, temppoint1, temppoint2, temppoint3, temppoint4, new Vector(0, 0, 1), p, this.data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), this.data.DF_Roof_Cap);
				this.partIndex.AddPlate(coverPlate, PartCategory.CoverPlate, beamIndex, 1);

                // The same corners are taken again on the column bottom for the lower cover plate.
                temppoint1 = Intersection.LineToPlane(Intersection.PlaneToPlane(nearPlane1, edgePlane1), colPlaneBtm);
				temppoint2 = Intersection.LineToPlane(Intersection.PlaneToPlane(nearPlane1End, edgePlane2), colPlaneBtm);
				temppoint3 = Intersection.LineToPlane(Intersection.PlaneToPlane(farPlane1End, edgePlane2), colPlaneBtm);
				temppoint4 = Intersection.LineToPlane(Intersection.PlaneToPlane(farPlane1, edgePlane1), colPlaneBtm);
                
                // last is built the same way from the bottom corners 4 and 3, with downVec.
                last = new GeometricPlane(temppoint4, new Vector(temppoint3 - temppoint4), downVec);

				coverPlate2 = CreateSlopedCoverPlate(column, temppoint1, temppoint2, temppoint3, temppoint4, new Vector(0, 0, -1), p, this.data.GetPartAttributes(beamIndex, PartCategory.CoverPlate), this.data.DF_Roof_Cap);
				this.partIndex.AddPlate(coverPlate2, PartCategory.CoverPlate, beamIndex, 0);

                this.workPlaneTool.SetPlane(workPlane1);
            }

            // Create top fuse plate (left)
			var tfp = this.data.GetPartAttributes(beamIndex, PartCategory.TopFusePlate);
            
			var topFuseEdge3 = p.Edge3;
			// The top fuse bolts are set to site bolts, and both sides of the beam are built from
			// oversized x spacing and short-slot yc spacing.
			var tbt = boltTemplateOversized.Clone();
			tbt.BoltType = BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE;
			
            var topFusePlateL = CreateTopFusePlate(beam, true, columnDepth, dist1xOversized, topFuseEdge3, dist1ycShortSlot, p, tfp, boltTemplateShortSlot, tbt, this.DiffTopMPB, this.ErectionAid);
			var topFusePlateR = CreateTopFusePlate(beam, false, columnDepth, dist1xOversized, topFuseEdge3, dist1ycShortSlot, p, tfp, boltTemplateShortSlot, tbt, this.DiffTopMPB, this.ErectionAid);
			// The left plate is stored at index 0 and the right plate at index 1 for each beam.
			this.partIndex.AddPlate(topFusePlateL, PartCategory.TopFusePlate, beamIndex, 0);
			this.partIndex.AddPlate(topFusePlateR, PartCategory.TopFusePlate, beamIndex, 1);

            // Create attributes for bridge plate and other end's top fuse plate
			var tecp = this.data.GetPartAttributes(beamIndex, PartCategory.TopExtContPlate);
			var bp = this.data.GetPartAttributes(beamIndex, PartCategory.BridgePlate);
            
			// Restoring before setting workPlane3 keeps the SetPlane and RestorePlane calls
			// paired, with workPlane1 from the cover-plate branch undone first.
			this.workPlaneTool.RestorePlane();
			this.workPlaneTool.SetPlane(workPlane3);
            
			var tbtL = boltTemplateOversized2.Clone();
			tbtL.BoltType = BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE;

            var tfp2 = this.data.GetPartAttributes(beam2Index, PartCategory.TopFusePlate);
			var topFuseEdge32 = p2.Edge3;

            var topFusePlateL2 = CreateTopFusePlate(beam2, true, columnDepth, dist2xOversized, topFuseEdge32, dist2ycShortSlot, p2, tfp2, boltTemplateShortSlot2, tbtL, this.DiffTopMPB, this.ErectionAid);
			var topFusePlateR2 = CreateTopFusePlate(beam2, false, columnDepth, dist2xOversized, topFuseEdge32, dist2ycShortSlot, p2, tfp2, boltTemplateShortSlot2, tbtL, this.DiffTopMPB, this.ErectionAid);
			this.partIndex.AddPlate(topFusePlateL2, PartCategory.TopFusePlate, beam2Index, 0);
			
            this.partIndex.AddPlate(topFusePlateR2, PartCategory.TopFusePlate, beam2Index, 1);

            var tecp2 = this.data.GetPartAttributes(beam2Index, PartCategory.TopExtContPlate);
			var bp2 = this.data.GetPartAttributes(beam2Index, PartCategory.BridgePlate);

            Model.Part bridgePlate = null;
			Model.Part bridgePlate2 = null;
			// A negative DF_ChamfTol2 counts as 0, and weldHoldback never exceeds
			// AiscTables.OneInch; for example, a W2 above one inch becomes exactly one inch.
			var tolVal1 = Math.Max(0, this.data.DF_ChamfTol2);
			var weldHoldback = Math.Min(p.W2, AiscTables.OneInch);

            // Roof cap case: each beam gets a roof cap plate in its own work plane instead of top
            // continuation and bridge plates.
            if (this.IsRoofCap)
			{
				this.workPlaneTool.RestorePlane();
                this.workPlaneTool.SetPlane(workPlane1);
				this.CreateRoofCapPlate(column, beam, true, columnDepth, dist1xOversized, topFuseEdge3, dist1ycShortSlot, dist2ycShortSlot, p, p2, tecp, columnWidth, dist1x, dist1ycOversized, tbt, true, beamIndex, beamPlane1, this.DiffTopMPB);
                
                var roofCapPlate = this.partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);

				// When F3 is below 0.01, beam2 uses the standard template; otherwise it uses the
				// oversized one. Either way the bolts are set to site bolts.
				minimalFlangeBoltTemplate = p2.F3 < 0.01 ? boltTemplate2 : boltTemplateOversized2;
				minimalFlangeBoltTemplate.BoltType = BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE;

                this.workPlaneTool.RestorePlane();
                this.workPlaneTool.SetPlane(workPlane3);

				this.CreateRoofCapPlate(column, beam2, true, columnDepth, dist2xOversized, topFuseEdge32, dist2ycShortSlot, dist2ycShortSlot, p2, p2, tecp2, columnWidth, dist2x, dist2ycOversized, minimalFlangeBoltTemplate, true, beam2Index, beamPlane2, this.DiffTopMPB);

                // The fitting cuts the column with a plane through (0, 0, -T6) of the current work
                // plane, which at this point is workPlane3.
                var fittingPoint = new Point(0, 0, -p.T6);
				Tools.CreateFitting(column, new GeometricPlane(fittingPoint, new Vector(0, 0, 100)));

				// Create filler welds between column and web plates
				this.CreateRoofCapColumnWelds(column, beam, roofCapPlate, beamPlane1.Offset(-p.T6), p, 0.0, columnDepth);

                this.workPlaneTool.RestorePlane();
			}
            else
			{
				this.workPlaneTool.RestorePlane();
                this.workPlaneTool.SetPlane(workPlane1);
				// Each flip offset is a bolt span plus weldHoldback. For example, P = 3, yc = 75,
				// x = 40, C1 = 50, C3 = 35 and weldHoldback = 25.4 give 2*75 + 40 + 50 - 35 + 25.4
				// = 230.4. flipLocVal1 takes beam2's span negated, and flipLocVal2 takes the first
				// beam's span.
				var flipLocVal1 = -(((P2 - 1) * dist2ycOversized + dist2x + p2.C1 - p2.C3) + weldHoldback);
				var flipLocVal2 = ((P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback;
                
                // Single sloped: flipLocVal1 becomes weldHoldback alone, and flipLocVal2 becomes
                // beam2's negated span.
                if (isSingleSlopedCxn1)
				{
					flipLocVal1 = weldHoldback;
					flipLocVal2 = -(((P2 - 1) * dist2ycOversized + dist2x + p2.C1 - p2.C3) + weldHoldback);
				}
				
                // Create end continuation flange plates at non primary beam
				var flippable1 = this.CreateExtContinuationPlates(beamIndex, topFusePlateL, true, true, columnDepth, columnWidth, dist1x, dist1ycOversized, tecp, tbt, -flipLocVal1, -flipLocVal2, false, true, dist1, 0.0, this.DiffTopMPB, dist2x, dist2ycOversized);
                var flippable2 = this.CreateExtContinuationPlates(beamIndex, topFusePlateR, false, true, columnDepth, columnWidth, dist1x, dist1ycOversized, tecp, tbt, -flipLocVal1, -flipLocVal2, false, true, dist1, 0.0, this.DiffTopMPB, dist2x, dist2ycOversized);
                this.workPlaneTool.RestorePlane();
				
                // Create Bridge Plates
				bridgePlate = CreateBridgePlate(beamIndex, column, true, p, bp, this.data.DF_Chamf, beamPlane1, colPlaneXMax, edgePlane1, topPlane2.Offset(-tolVal1), topPlane1.Offset(-tolVal1), coverPlate, coverPlate2, false);
				bridgePlate2 = CreateBridgePlate(beam2Index, column, true, p2, bp2, this.data.DF_Chamf, beamPlane2, colPlaneXMin, edgePlane2, topPlane1.Offset(-tolVal1), topPlane2.Offset(-tolVal1), coverPlate, coverPlate2, true);
                this.workPlaneTool.SetPlane(workPlane3);

                minimalFlangeBoltTemplate = p2.F3 < 0.01 ? boltTemplate2 : tbtL;

				var flippable3 = this.CreateExtContinuationPlates(beam2Index, topFusePlateR2, true, true, columnDepth, columnWidth, dist2x, dist2ycOversized, tecp2, minimalFlangeBoltTemplate, flipLocVal1, flipLocVal2, true, isSingleSlopedCxn1, dist1End, (P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3 + weldHoldback, this.DiffTopMPB, null, null);
                var flippable4 = this.CreateExtContinuationPlates(beam2Index, topFusePlateL2, false, true, columnDepth, columnWidth, dist2x, dist2ycOversized, tecp2, minimalFlangeBoltTemplate, flipLocVal1, flipLocVal2, true, isSingleSlopedCxn1, dist1End, (P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3 + weldHoldback, this.DiffTopMPB, null, null);
                this.workPlaneTool.RestorePlane();
            }

            // Create bridge plates on the other beam
            var bridgePlate21 = CreateBridgePlate(beamIndex, column, false, p, bp, this.data.DF_Chamf, beamPlane3, colPlaneXMax, edgePlane1, topPlane2.Offset(-tolVal1), topPlane1.Offset(-tolVal1), coverPlate, coverPlate2, false);
			var bridgePlate22 = CreateBridgePlate(beam2Index, column, false, p2, bp2, this.data.DF_Chamf, beamPlane4, colPlaneXMin, edgePlane2, topPlane1.Offset(-tolVal1), topPlane2.Offset(-tolVal1), coverPlate, coverPlate2, true);

            // Beam centric bottom left fuse plate
            this.workPlaneTool.SetPlane(workPlane2);
			
            var bfp = this.data.GetPartAttributes(beamIndex, PartCategory.BtmFusePlate);
			// This call overwrites dist1xOversized and dist1ycOversized with values requested
			// without CombinePlates, so every bottom offset below uses the new values.
			var bfpBoltTemplate = this.data.GetBoltTemplate(beamIndex, out dist1xOversized, out dist1ycOversized, false, Common.AiscTables.HoleType.Oversize);
			
            var bottomFusePlateL = CreateBottomFusePlate(beam, columnDepth, dist1xOversized, dist1ycOversized, p, bfp, bfpBoltTemplate);

            this.partIndex.AddPlate(bottomFusePlateL, PartCategory.BtmFusePlate, beamIndex, 0);

            this.workPlaneTool.RestorePlane();

			// Column centric bottom right fuse plate
            this.workPlaneTool.SetPlane(workPlane4);
            
			var bfpBoltTemplate2 = this.data.GetBoltTemplate(beam2Index, out dist2xOversized, out dist2ycOversized, false, Common.AiscTables.HoleType.Oversize);
            var bfp2 = this.data.GetPartAttributes(beam2Index, PartCategory.BtmFusePlate);

			var bottomFusePlateR = CreateBottomFusePlate(beam2, columnDepth, dist2xOversized, dist2ycOversized, p2, bfp2, bfpBoltTemplate2);
			this.partIndex.AddPlate(bottomFusePlateR, PartCategory.BtmFusePlate, beam2Index, 0);
            this.workPlaneTool.RestorePlane();

            // Create attributes for other end's bottom fuse plate
			this.workPlaneTool.SetPlane(workPlane2);
			var bf2p = this.data.GetPartAttributes(beamIndex, PartCategory.BtmExtContPlate);

            // Create furthest bottom left end continuation plate
			var ecp1 = this.CreateExtContinuationPlates(beamIndex, bottomFusePlateL, true, false, columnDepth, columnWidth, dist1x, dist1ycOversized, bf2p, boltTemplateOversized, weldHoldback, -(((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback), false, true, dist2, 0.0, false, null, null);
            ecp1.EndPoint.Translate(-(((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback), 0.0, 0.0);
			
			// Create closest bottom left end continuation plate
            var ecp2 = this.CreateExtContinuationPlates(beamIndex, bottomFusePlateL, false, false, columnDepth, columnWidth, dist1x, dist1ycOversized, bf2p, boltTemplateOversized, weldHoldback, -(((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback), false, true, dist2, 0.0, false, null, null);
            ecp2.EndPoint.Translate(-(((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback), 0.0, 0.0);
			this.workPlaneTool.RestorePlane();

            // Create attributes for other end's bottom fuse plate
			this.workPlaneTool.SetPlane(workPlane4);
			var bf2p2 = this.data.GetPartAttributes(beam2Index, PartCategory.BtmExtContPlate);
			// Same flip rule as the top side, but controlled by isSingleSlopedCxn2, which compares
			// the -Y faces.
			var flipLocVal21 = -(((p2.P - 1) * dist2ycOversized + dist2x + p2.C1 - p2.C3) + weldHoldback);
			var flipLocVal22 = ((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback;
			
            if (isSingleSlopedCxn2)
			{
				flipLocVal21 = weldHoldback;
				flipLocVal22 = -(((p2.P - 1) * dist2ycOversized + dist2x + p2.C1 - p2.C3) + weldHoldback);
			}

            // With CombinePlates set these bolts are workshop bolts; otherwise they are site
            // bolts. The type is set again on whichever template F3 selects.
            var ebt = boltTemplate2.Clone();
			ebt.BoltType = this.CombinePlates ? BoltGroup.BoltTypeEnum.BOLT_TYPE_WORKSHOP : BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE;
            minimalFlangeBoltTemplate = p2.F3 < 0.01 ? ebt : boltTemplateOversized2;
			minimalFlangeBoltTemplate.BoltType = this.CombinePlates ? BoltGroup.BoltTypeEnum.BOLT_TYPE_WORKSHOP : BoltGroup.BoltTypeEnum.BOLT_TYPE_SITE;

            // Create furthest bottom right end continuation plate
			var ecp3 = this.CreateExtContinuationPlates(beam2Index, bottomFusePlateR, true, false, columnDepth, columnWidth, dist2x, dist2ycOversized, bf2p2, minimalFlangeBoltTemplate, flipLocVal21, flipLocVal22, true, isSingleSlopedCxn2, dist2End, ((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback, false, null, null);
			
            // Create closest bottom right end continuation plate
            var ecp4 = this.CreateExtContinuationPlates(beam2Index, bottomFusePlateR, false, false, columnDepth, columnWidth, dist2x, dist2ycOversized, bf2p2, minimalFlangeBoltTemplate, flipLocVal21, flipLocVal22, true, isSingleSlopedCxn2, dist2End, ((p.P - 1) * dist1ycOversized + dist1x + p.C1 - p.C3) + weldHoldback, false, null, null);
            
            this.workPlaneTool.RestorePlane();
			// The shear tab work plane starts midway between the two bolt-line origins of the
			// first beam, with sideVec as X.
			var pos1 = 0.5 * new Vector(origin2 + origin1);

            // Create top Shear Tabs
			this.workPlaneTool.SetPlane(new CoordinateSystem(pos1, sideVec, new Vector(0, 1000, 0)));
			var lEdge = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
			var partAttribSt = this.data.GetPartAttributes(beamIndex, PartCategory.ShearTab);
			// beam2's shear tab goes on the side opposite to the first beam's tab.
			var mainPlateOnFrontSide = this.shearTabOnFrontSide;
			var edge1 = p.Edge4;
			var space = p.ShearTabSpacing;
			var shearTab = this.CreateMainShearTab(beam, lEdge, beamWidth1, mainPlateOnFrontSide, edge1, dist1x, space, p, partAttribSt, boltTemplate, IsRoofCap);

			this.partIndex.AddPlate(shearTab, PartCategory.ShearTab, beamIndex, 0);
			this.workPlaneTool.RestorePlane();
			// Shear Tab 2
			var pos2 = 0.5 * new Vector(origin4 + origin3);
			this.workPlaneTool.SetPlane(new CoordinateSystem(pos2, sideVec2, new Vector(0, 1000, 0)));
			lEdge = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
			partAttribSt = this.data.GetPartAttributes(beam2Index, PartCategory.ShearTab);
			mainPlateOnFrontSide = !this.shearTabOnFrontSide;
			edge1 = p2.Edge4;
			space = p2.ShearTabSpacing;
			var shearTab2 = this.CreateMainShearTab(beam2, lEdge, beamWidth2, mainPlateOnFrontSide, edge1, dist2x, space, p2, partAttribSt, boltTemplate2, IsRoofCap);
			this.partIndex.AddPlate(shearTab2, PartCategory.ShearTab, beam2Index, 0);
			this.workPlaneTool.RestorePlane();

			// The condition reads only the first beam's parameters but welds both tabs. For
			// example, C3 = 6.35 alone is enough. The tabs are welded on their MINUS_Z side to the
			// roof cap plate or to the top bridge plates.
			if (p.IsBridgePlateOn || p.C3 >= 6.35)
			{
				if (IsRoofCap) // It's a roof cap so weld to the roof cap plate
				{
					Part roofCapPlate = this.partIndex.GetPlate(PartCategory.RoofCapPlate, 0, 0);
					InsertWeld(roofCapPlate, shearTab, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, p.W7, p.W7, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z);
					InsertWeld(roofCapPlate, shearTab2, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, p2.W7, p2.W7, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z);
				}
				else
				{
					InsertWeld(bridgePlate, shearTab, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, p.W7, p.W7, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z);
					InsertWeld(bridgePlate2, shearTab2, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, p2.W7, p2.W7, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z);
				}
			}
			// Every shear tab is welded to its bottom bridge plate on the PLUS_Z side, whatever
			// the condition above.
			InsertWeld(bridgePlate21, shearTab, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, p.W7, p.W7, Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z);
			InsertWeld(bridgePlate22, shearTab2, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, p2.W7, p2.W7, Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z);

			// Stiffener plates
			var spacing = 0.5 * p.T7;
			var attribs = this.data.GetPartAttributes(beamIndex, PartCategory.TopShearPlate);
			var legLen = this.data.DF_ChamfK;
			var legLen1 = this.data.DF_ChamfK1;
			var tolVal2 = this.data.DF_ChamfTol1;

			if (p.IsShearPlateOn)
			{
				// With a roof cap there is no top stiffener set, but the bottom set is still
				// created and is stored as BtmShearPlate using TopShearPlate attributes.
				if (!this.IsRoofCap)
				{
                    var oplates1 = this.CreateStiffenerPlates(column, last2.Offset(spacing), p, attribs, legLen, legLen1, tolVal2, columnDepth,  p.T7);
					this.partIndex.AddPlates(oplates1, PartCategory.TopShearPlate, beamIndex);
				}
			var oplates2 = this.CreateStiffenerPlates(column, last.Offset(spacing), p, attribs, legLen, legLen1, tolVal2, columnDepth, p.T7);
			this.partIndex.AddPlates(oplates2, PartCategory.BtmShearPlate, beamIndex);
			}
		}
	}
}
