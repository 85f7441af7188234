/*
 * Geometry and modelling helpers for beam-to-column connections in a Tekla Structures model. Most
 * queries switch the model work plane to a part's own coordinate system through WorkPlaneTool,
 * read the plane-cut solid's bounding box there, and turn one of its faces into a GeometricPlane
 * in the caller's coordinates. The orientation checks (coplanar, sloped, perpendicular) compare
 * the normals of such planes. Profile sizes come from report properties, some with computed
 * fallbacks. The cut helpers insert a temporary contour plate, cut the beam with it, then delete
 * the plate, while WorkPlaneTool saves each replaced plane and puts them all back on dispose.
 */
using Tekla.Structures.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using TeklaModel = Tekla.Structures.Model;

namespace WelriVo.Common
{
    public static class Tools
    {
        public const double BeamFlangeTolerance = 152;
        /// <summary>
        /// Largest gap allowed along the face normal between two faces that AreBeamFacesCoPlanar
        /// still treats as one plane.
        /// </summary>
        private const double DimTolerance = 0.79;
        public const double MinCapPlateColWeld = 6.35;

        public static Line GetBeamAlignmentLine(Beam beam, int beamIndex, Beam column, ConnectionXData.Parameters param)
        {
            var coordSys = beam.GetCoordinateSystem();
            // The beam axis is flipped so that beam 0 points toward global +X and any other index
            // points toward -X.
            var vec = beamIndex == 0 ? coordSys.AxisX.X > 0 ? coordSys.AxisX : -1.0 * coordSys.AxisX
                : coordSys.AxisX.X < 0 ? coordSys.AxisX : -1.0 * coordSys.AxisX;
            // The column face picked is the one whose outward normal lies nearest to the beam
            // direction.
            var colPlane = Tools.GetLocalExtremaPlane(column, vec);
            var aabb = Tools.GetLocalExtrema(beam);
            var flangeSection = Tools.GetLocalExtremaPlane(beam, new Vector(0, 1, 0));

            // Width is the beam's extent along its own local Y, measured from the bounding box in
            // the beam's axes.
            var width = aabb.MaxPoint.Y - aabb.MinPoint.Y;

            Line beamLine = new Line(coordSys.Origin, vec);
            Point ip = Intersection.LineToPlane(beamLine, colPlane);

            // The angle is in radians, since it goes straight into Math.Tan, and is zero when the
            // beam meets the face square.
            var colBeamAngle = colPlane.Normal.GetAngleBetween(vec);
            // This is the setback from the face along the beam: half the width times the skew,
            // plus the C1 parameter. For example, width 200 at 30 degrees gives 200 * 0.577 / 2 =
            // 57.7 plus C1, and at 0 degrees it is just C1.
            var deltaH = width * Math.Tan(colBeamAngle) / 2 + param.C1;
            var cutPoint1 = ip + deltaH * vec.GetNormal() + 0.5 * width * flangeSection.Normal.GetNormal();
            var cutPoint2 = ip + deltaH * vec.GetNormal() - 0.5 * width * flangeSection.Normal.GetNormal();
            // The two side points sit half a width either way of the shifted point and cancel out,
            // so the midpoint is ip moved deltaH along the unit beam direction.
            var cutPoint = 0.5 * new Vector(cutPoint2 + cutPoint1);
            var dir = vec;
            return new Line(cutPoint, dir);
        }

        public static bool AreBeamFacesCoPlanar(Beam beamA, Beam beamB, Vector normal, double beamAOffset, double beamBOffset)
        {
            var beam0Plane = GetLocalExtremaPlane(beamA, normal).Offset(beamAOffset);
            var beam1Plane = GetLocalExtremaPlane(beamB, normal).Offset(beamBOffset);

            var up0 = beam0Plane.Normal.GetNormal();
            var up1 = beam1Plane.Normal.GetNormal();

            // Both tests must pass. The normals must point the same way, since opposite faces give
            // a dot near -1 and fail, and the gap between the plane origins measured along the
            // normal must be under DimTolerance.
            return up0.Dot(up1) >= .9999999999 && Math.Abs(up0.Dot(new Vector(beam1Plane.Origin - beam0Plane.Origin))) < DimTolerance;
        }

        public static double GetBeamsDotProduct(Beam beamA, Beam beamB, Vector normal)
        {
            var beam0Plane = GetLocalExtremaPlane(beamA, normal);
            var beam1Plane = GetLocalExtremaPlane(beamB, normal);

            var up0 = beam0Plane.Normal.GetNormal();
            var up1 = beam1Plane.Normal.GetNormal();

            // The result is the cosine between the two chosen faces' outward normals: 1 when they
            // face the same way, 0 when they are at right angles, and -1 when opposed.
            return up0.Dot(up1);
        }

        public static bool IsBeamNormaltoColumn(Beam beam, Beam column, Vector normal, double beamOffset, double columnOffset)
        {
            var slope = GetBeamSlopeToColumn(beam, column, normal, beamOffset, columnOffset);
            // True only when the beam face normal and the column's X-side face normal are at right
            // angles, within 1e-10.
            return Math.Abs(slope) < .0000000001;
        }

        public static bool IsBeamPerptoColumn(Beam beam, Beam column, Vector normal, double beamOffset, double columnOffset)
        {
            var slope = GetBeamSlopeToColumn(beam, column, normal, beamOffset, columnOffset);
            // True only when the two normals point the same way within 1e-10, so a result near -1
            // counts as not matching.
            return slope >= .9999999999;
        }

        public static bool IsSlopedCnx(Beam beamA, Beam beamB, Beam column, Vector normal, double beamAOffset, double beamBOffset, double columnoffset)
        {
            var aPerp = IsBeamPerptoColumn(beamA, column, normal, beamAOffset, columnoffset);
            if (beamB != null)
            {
                var bPerp = IsBeamPerptoColumn(beamB, column, normal, beamBOffset, columnoffset);
                // With two beams, the connection counts as sloped if either beam fails the check;
                // a null beamB leaves the answer to beamA alone.
                return !aPerp || !bPerp;
            }
            return !aPerp;
        }

        public static bool IsBeamSlopeUpward(Beam beam, Beam column, double columnOffset = 0)
        {
            var beamAngle = GetBeamAngleToColumn(beam, column, columnOffset);
            // Exactly 90 degrees, which is also what GetBeamAngleToColumn returns when no
            // intersection exists, counts as upward.
            return beamAngle <= 90.0;
        }
        public static double GetBeamSlopeToColumn(Beam beam, Beam column, Vector normal, double beamOffset, double columnOffset)
        {
            var beamStartTransPlane = GetLocalExtremaPlane(beam, normal).Offset(beamOffset);
            // The column face is chosen by the direction (1,0,0) in the caller's current
            // coordinates. The offsets only move the plane origins, so the result depends on the
            // normals alone.
            var columnStartTransPlane = GetLocalExtremaPlane(column, new Vector(1, 0, 0)).Offset(columnOffset);

            var upVector = beamStartTransPlane.Normal.GetNormal();
            var upVector1 = columnStartTransPlane.Normal.GetNormal();

            return upVector.Dot(upVector1);
        }

        /// <summary>
        ///     Calculates the beam to column angle
        /// </summary>
        public static double GetBeamAngleToColumn(Beam beam, Beam column, double columnOffset)
        {
            var columnStartTransPlane = GetLocalExtremaPlane(column, new Vector(1, 0, 0)).Offset(columnOffset);
            var coordSys = beam.GetCoordinateSystem();
            var iPoint = Intersection.LineToPlane(new Line(coordSys.Origin, new Vector(coordSys.AxisX)), columnStartTransPlane);
            // The beam axis does not meet the column face, so the beam is reported as square to
            // the column.
            if (iPoint == null) return 90.0;
            var dir = -1;
            // The beam axis runs from start point to end point. Using it as is when the start is
            // the nearer end makes beamVect point away from the column, and it is reversed when
            // the end is nearer.
            if (Distance.PointToPoint(iPoint, beam.StartPoint) <= Distance.PointToPoint(iPoint, beam.EndPoint))
            {
                dir = 1;
            }

            var beamVect = new Vector(coordSys.AxisX * dir);

            var columnCoordSys = column.GetCoordinateSystem();
            var columnAxisVect = new Vector(columnCoordSys.AxisX);

            // The angle is converted from radians to degrees against the column's local X axis.
            // For example, a level beam against a column whose X axis points straight up gives 90.
            var angle = beamVect.GetAngleBetween(columnAxisVect) * 180 / Math.PI;
            return angle;
        }

        public static AABB GetLocalExtrema(this Part beam)
        {
            AABB localAABB = null;
            using (var workPlane = new WorkPlaneTool())
            {
                // Setting the plane first makes the solid's minimum and maximum points come back
                // in the part's local axes, and the returned box stays in those local coordinates
                // after the plane is restored.
                workPlane.SetPlane(beam.GetCoordinateSystem());
                var beamSolid = beam.GetSolid(Solid.SolidCreationTypeEnum.PLANECUTTED);
                localAABB = new AABB(beamSolid.MinimumPoint, beamSolid.MaximumPoint);
            }
            return localAABB;
        }

        public static GeometricPlane GetOriginPlane(Part beam, Vector normal, double offset = 0)
        {
            GeometricPlane localPlane = null;
            using (var workPlane = new WorkPlaneTool())
            {
                var coordinateSystem = beam.GetCoordinateSystem();
                workPlane.SetPlane(coordinateSystem);
                // Each dot is the component of normal along one of the part's axes, and the
                // largest by magnitude selects which axis becomes the plane normal.
                var diffX = coordinateSystem.UnitX().Dot(normal);
                var diffY = coordinateSystem.UnitY().Dot(normal);
                var diffZ = coordinateSystem.UnitZ().Dot(normal);

                // Ties are settled this way: Y needs to be strictly larger than both other
                // components, then Z wins if it beats X, and otherwise X is used.
                if (Math.Abs(diffY) > Math.Abs(diffZ) && Math.Abs(diffY) > Math.Abs(diffX))
                {
                    // The plane always passes through the part origin. Only its normal follows the
                    // chosen axis and sign before the offset is applied.
                    localPlane = (diffY > 0)
                        ? new GeometricPlane(coordinateSystem.Origin, coordinateSystem.AxisY).Offset(offset)
                        : new GeometricPlane(coordinateSystem.Origin, -1 * coordinateSystem.AxisY).Offset(offset);
                }
                else if (Math.Abs(diffZ) > Math.Abs(diffX))
                {
                    localPlane = (diffZ > 0)
                        ? new GeometricPlane(coordinateSystem.Origin, coordinateSystem.UnitZ()).Offset(offset)
                        : new GeometricPlane(coordinateSystem.Origin, -1 * coordinateSystem.UnitZ()).Offset(offset);
                }
                else
                {
                    localPlane = (diffX > 0)
                        ? new GeometricPlane(coordinateSystem.Origin, coordinateSystem.UnitX()).Offset(offset)
                        : new GeometricPlane(coordinateSystem.Origin, -1 * coordinateSystem.UnitX()).Offset(offset);
                }
            }

            return localPlane;
        }

        public static GeometricPlane GetLocalExtremaPlane(this Part beam, Vector normal)
        {
            GeometricPlane localPlane = null;
            using (var workPlane = new WorkPlaneTool())
            {
                var coordinateSystem = beam.GetCoordinateSystem();
                workPlane.SetPlane(coordinateSystem);
                // The solid is read while the local plane is active, so its box is in the part's
                // axes. The coordinate system was read before the switch, so it places results
                // back in the caller's frame.
                var beamSolid = beam.GetSolid(Solid.SolidCreationTypeEnum.PLANECUTTED);
                var localAABB = new AABB(beamSolid.MinimumPoint, beamSolid.MaximumPoint);
                var diffX = coordinateSystem.UnitX().Dot(normal);
                var diffY = coordinateSystem.UnitY().Dot(normal);
                var diffZ = coordinateSystem.UnitZ().Dot(normal);

                if (Math.Abs(diffY) > Math.Abs(diffZ) && Math.Abs(diffY) > Math.Abs(diffX))
                {
                    // The positive side uses the box's maximum corner and the negative side its
                    // minimum corner. Only that corner's coordinate along the normal matters,
                    // because it alone fixes where the plane lies.
                    localPlane = (diffY > 0)
                        ? new GeometricPlane(coordinateSystem.FromLocal(localAABB.MaxPoint), coordinateSystem.AxisY)
                        : new GeometricPlane(coordinateSystem.FromLocal(localAABB.MinPoint), -1 * coordinateSystem.AxisY);
                }
                else if (Math.Abs(diffZ) > Math.Abs(diffX))
                {
                    localPlane = (diffZ > 0)
                        ? new GeometricPlane(coordinateSystem.FromLocal(localAABB.MaxPoint), coordinateSystem.UnitZ())
                        : new GeometricPlane(coordinateSystem.FromLocal(localAABB.MinPoint), -1 * coordinateSystem.UnitZ());
                }
                else
                {
                    localPlane = (diffX > 0)
                        ? new GeometricPlane(coordinateSystem.FromLocal(localAABB.MaxPoint), coordinateSystem.UnitX())
                        : new GeometricPlane(coordinateSystem.FromLocal(localAABB.MinPoint), -1 * coordinateSystem.UnitX());
                }
            }
            return localPlane;
        }


        public static double GetWebCenterZ(Part beam, out double tw)
        {
            var beamCoordSys = beam.GetCoordinateSystem();
            double z = 0;
            tw = 0;
            List<double> values = new List<double>();
            using (var workPlane = new WorkPlaneTool())
            {
                // The temporary plane keeps the beam's X and Y axes, so local Z runs across the
                // beam perpendicular to both.
                workPlane.SetPlane(new CoordinateSystem(beamCoordSys.Origin + 0.5 * beamCoordSys.AxisX,
                    beamCoordSys.AxisX, beamCoordSys.AxisY));
                // A line along local Z through the local origin is cut against the solid, and the
                // Z value of each hit is kept.
                values = beam.GetSolid().GetInterSections(new Point(), new Vector(0, 0, 1000))
                    .Select(item => item.Z)
                    .ToList();
                // The first two hits are taken as the two web faces. With fewer than two hits,
                // both tw and the returned centre stay at 0.
                if (values.Count > 1)
                {
                    tw = values[1] - values[0];
                    z = 0.5 * (values[0] + values[1]);
                }
            }
            return z;
        }

        public static double GetWidth(Part part)
        {
            // Starts at 0, and that value is returned if the property gives nothing.
            var profWidthDimension = 0.0;
            part.GetReportProperty("PROFILE.WIDTH", ref profWidthDimension);
            return profWidthDimension;
        }

        public static double GetFlangeThickness(Part part)
        {
            var profFlangeThickness = 0.0;
            part.GetReportProperty("PROFILE.FLANGE_THICKNESS", ref profFlangeThickness);
            return profFlangeThickness;
        }

        public static double GetWebThickness(Part part)
        {
            var profWebThickness = 0.0;
            part.GetReportProperty("PROFILE.WEB_THICKNESS", ref profWebThickness);
            return profWebThickness;
        }

        public static double GetProfileKDimension(Part part)
        {
            var profKDim = 0.0;
            // A stored K distance is used only when it reads as positive. Otherwise K is rebuilt
            // as the first rounding radius plus flange thickness, for example 10 + 12 = 22.
            if (part.GetReportProperty("PROFILE.K_DISTANCE_I", ref profKDim) && profKDim > 0)
            {
                return profKDim;
            }
            var topRndRadius = 0.0;
            part.GetReportProperty("PROFILE.ROUNDING_RADIUS_1", ref topRndRadius);
            var flgThickness = 0.0;
            part.GetReportProperty("PROFILE.FLANGE_THICKNESS", ref flgThickness);
            return topRndRadius + flgThickness;
        }
        public static double GetProfileK1Dimension(Part part)
        {
            var profK1Dim = 0.0;
            // The fallback is the rounding radius plus half the web thickness, for example 10 +
            // 0.5 * 8 = 14.
            if (part.GetReportProperty("PROFILE.K1_DISTANCE", ref profK1Dim) && profK1Dim > 0)
            {
                return profK1Dim;
            }
            var topRndRadius = 0.0;
            part.GetReportProperty("PROFILE.ROUNDING_RADIUS_1", ref topRndRadius);
            var webThickness = 0.0;
            part.GetReportProperty("PROFILE.WEB_THICKNESS", ref webThickness);
            return topRndRadius + 0.5 * webThickness;
        }
        public static double GetProfileTDimension(Part part)
        {
            var profHeight = 0.0;
            part.GetReportProperty("PROFILE.HEIGHT", ref profHeight);
            // For example, height 300 with K of 22 gives 300 - 44 = 256.
            return profHeight - 2 * GetProfileKDimension(part);
        }

        public static Point GetIntersection(GeometricPlane plane0, GeometricPlane plane1, GeometricPlane plane2)
        {
            var line = Intersection.PlaneToPlane(plane0, plane1);
            // A null line here means the first two planes are parallel. The third plane can still
            // give null from LineToPlane.
            if (line == null) return null;

            return Intersection.LineToPlane(line, plane2);
        }

        public static void CreateNotch(Part beam, Point cornerPoint, Vector axisX, Vector axisY, double thickness, double notchRadius)
        {
            // The cutting body is a temporary contour plate whose thickness is centred on the
            // contour.
            var plate = new ConnectionXData.PartAttributes().InitContourPlate(thickness, Position.DepthEnum.MIDDLE);
            var contour = plate.Contour;

            // The contour is the parallelogram cornerPoint, +axisY, +axisY+axisX, +axisX. Only the
            // first corner is rounded, and only when notchRadius is positive.
            contour.ContourPoints.Add(new ContourPoint(cornerPoint, notchRadius > 0 ? new Chamfer(notchRadius, notchRadius, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING) : new Chamfer()));
            contour.ContourPoints.Add(new ContourPoint(cornerPoint + axisY, new Chamfer()));
            contour.ContourPoints.Add(new ContourPoint(cornerPoint + axisY + axisX, new Chamfer()));
            contour.ContourPoints.Add(new ContourPoint(cornerPoint + axisX, new Chamfer()));

            // The plate has to exist in the model before a BooleanPart can use it as its operative
            // part.
            plate.Insert();
            plate.Class = "BlOpCl";
            var boolPart = new BooleanPart { Father = beam, OperativePart = plate, Type = BooleanPart.BooleanTypeEnum.BOOLEAN_CUT };
            boolPart.Insert();

            // The temporary plate is removed once the cut has been inserted on the beam.
            plate.Delete();
        }

        public static void CreateFlangeCope(Part beam, Point cornerPoint, Vector axisX, Vector axisY, double thickness, double notchRadius)
        {
            var plate = new ConnectionXData.PartAttributes().InitContourPlate(thickness, Position.DepthEnum.MIDDLE);
            var contour = plate.Contour;

            contour.ContourPoints.Add(new ContourPoint(cornerPoint, notchRadius > 0 ? new Chamfer(notchRadius, notchRadius, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING) : new Chamfer()));
            // Unlike CreateNotch, the second corner is rounded as well, so both corners along the
            // axisY edge get the radius.
            contour.ContourPoints.Add(new ContourPoint(cornerPoint + axisY, notchRadius > 0 ? new Chamfer(notchRadius, notchRadius, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING) : new Chamfer()));
            contour.ContourPoints.Add(new ContourPoint(cornerPoint + axisY + axisX, new Chamfer()));
            contour.ContourPoints.Add(new ContourPoint(cornerPoint + axisX, new Chamfer()));

            plate.Insert();
            plate.Class = "BlOpCl";
            var boolPart = new BooleanPart { Father = beam, OperativePart = plate, Type = BooleanPart.BooleanTypeEnum.BOOLEAN_CUT };
            boolPart.Insert();

            plate.Delete();
        }

        public static void CreateFitting(Part beam, GeometricPlane plane)
        {
            var beamCoordSys = beam.GetCoordinateSystem();
            var intersectPoint = Intersection.LineToPlane(new Line(beamCoordSys.Origin, new Vector(beamCoordSys.AxisX)), plane);
            // A beam axis parallel to the plane has no meeting point, and then no fitting is made.
            if (intersectPoint == null)
            {
                return;
            }
            // Both fitting axes lie in the plane. X is at right angles to the beam's Y axis and Y
            // is at right angles to X, each scaled to length 200 because only their direction
            // matters.
            var fittingXAxis = 200 * plane.Normal.Cross(beamCoordSys.AxisY).GetNormal();
            var fittingYAxis = 200 * plane.Normal.Cross(fittingXAxis).GetNormal();




            var fitting = new Fitting { Father = beam, Plane = new TeklaModel.Plane { Origin = intersectPoint, AxisX = fittingXAxis, AxisY = fittingYAxis } };
            fitting.Insert();
        }
        
    }

    /// <summary>
    /// Owns one model connection and a stack of the transformation planes it has replaced, so that
    /// nested SetPlane calls can be undone in reverse order.
    /// </summary>
    public class WorkPlaneTool : IDisposable
    {
        private readonly Model model;
        private readonly Stack<TransformationPlane> transformationPlanes;

        public WorkPlaneTool()
        {
            model = new Model();
            transformationPlanes = new Stack<TransformationPlane>();
        }

        /// <summary>
        /// The current plane is pushed before the new one is set, so every call can be undone by
        /// one pop.
        /// </summary>
        public void SetPlane(CoordinateSystem coordinateSystem)
        {
            var currentTransformationPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            transformationPlanes.Push(currentTransformationPlane);
            var localCoordinateSystem = new TransformationPlane(coordinateSystem);
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(localCoordinateSystem);
        }

        /// <summary>
        /// Undoes only the latest SetPlane. Calling it with nothing pushed makes Stack.Pop throw
        /// InvalidOperationException.
        /// </summary>
        public void RestorePlane()
        {
            var oldCoordinateSystem = transformationPlanes.Pop();
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(oldCoordinateSystem);
        }

        public void Dispose()
        {
            // Popping until the stack is empty leaves the plane that was active before the first
            // SetPlane, which is why every use in Tools sits in a using block.
            while (transformationPlanes.Count > 0)
            {
                var oldCoordinateSystem = transformationPlanes.Pop();
                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(oldCoordinateSystem);
            }
        }
    }
}
