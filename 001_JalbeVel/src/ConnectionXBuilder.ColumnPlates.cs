/*
 * Creates the plates and welds that join beams to a column: cover plates on a column face, bridge
 * plates between the column and two cover plates, stiffener plates through the column section, and
 * the welds from a roof cap to the column. Each creator builds a ContourPlate from intersections
 * of geometric planes, or from points in a work plane. It inserts the plate into the model and
 * then adds fillet welds that reference it. The stiffener method looks up cover plates through
 * partIndex, so those plates must be registered there before it runs. The roof cap method only
 * adds welds and hands back the part it was given.
 */
using WelriVo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// The contour lies in the column face plane columnPlane3. Its sides are the column's local
        /// X extrema planes offset by C3, and its top and bottom are the beam planes offset by C6.
        /// When a roof cap is present, the top is offset by -T6 instead.
        /// </summary>
        private static Part CreateCoverPlate(Part column, GeometricPlane beamTop, GeometricPlane beamBtm, Vector normal, ConnectionXData.Parameters param,
                ConnectionXData.PartAttributes attributes, int roofCap)
        {
            // The sign of normal.Z picks which side of the contour the thickness T1 is laid on, so
            // plates on opposite faces come out mirrored.
            bool bottom = normal.Z > 0;
            ContourPlate coverPlate = attributes.InitContourPlate(param.T1, bottom? Position.DepthEnum.FRONT: Position.DepthEnum.BEHIND);
            // local Y  plane of column extrema
            GeometricPlane columnPlane1 = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0)).Offset(param.C3);
            GeometricPlane columnPlane2 = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0)).Offset(param.C3);
            GeometricPlane columnPlane3 = Tools.GetLocalExtremaPlane(column, normal);
            GeometricPlane top;
            // Only roofCap == 0 takes the C6 branch; any other value, negative included, uses -T6.
            if(roofCap == 0)
                top =  beamTop.Offset(param.C6);
            else
                top = beamTop.Offset(-param.T6);
            GeometricPlane bottom1 = beamBtm.Offset(param.C6);

            // Each corner comes from two steps: a horizontal plane and a side plane meet in a
            // line, and that line pierces the face plane. The order top/side1, top/side2,
            // bottom/side2, bottom/side1 walks the rectangle without crossing.
            Point p0 = Intersection.LineToPlane(Intersection.PlaneToPlane(top,columnPlane1),columnPlane3);
            Point p1 = Intersection.LineToPlane(Intersection.PlaneToPlane(top,columnPlane2),columnPlane3);
            Point p2 = Intersection.LineToPlane(Intersection.PlaneToPlane(bottom1,columnPlane2),columnPlane3);
            Point p3 = Intersection.LineToPlane(Intersection.PlaneToPlane(bottom1,columnPlane1),columnPlane3);


            coverPlate.Contour.AddContourPoint(new ContourPoint(p0, new Chamfer()));
            coverPlate.Contour.AddContourPoint(new ContourPoint(p1, new Chamfer()));
            coverPlate.Contour.AddContourPoint(new ContourPoint(p2, new Chamfer()));
            coverPlate.Contour.AddContourPoint(new ContourPoint(p3, new Chamfer()));
            // The plate is inserted before welding because the welds below reference it as a model
            // part.
            coverPlate.Insert();

            // Removing the C3 offset puts the planes back on the column's own edges. That way the
            // two weld lines follow the column edges rather than the wider plate edges.
            columnPlane1 = columnPlane1.Offset(-param.C3);
            columnPlane2 = columnPlane2.Offset(-param.C3);

            Point[] hor1 = new Point[] { Intersection.LineToPlane(Intersection.PlaneToPlane(top, columnPlane1), columnPlane3),
                Intersection.LineToPlane(Intersection.PlaneToPlane(bottom1, columnPlane1), columnPlane3)};
            Point[] hor2 = new Point[] { Intersection.LineToPlane(Intersection.PlaneToPlane(top, columnPlane2), columnPlane3),
                Intersection.LineToPlane(Intersection.PlaneToPlane(bottom1, columnPlane2), columnPlane3)};

            // One weld object, set with types NONE/FILLET and sizes 0/W1, is reused for both
            // vertical edge lines.
            Weld weld1 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W1
                , Weld2Note);
            InsertPolyWeld(weld1, coverPlate, column, hor1);
            InsertPolyWeld(weld1, coverPlate, column, hor2);

            return coverPlate;
        }


        /// <summary>
        /// The caller supplies the corners, so their order sets the contour. The weld lines are
        /// found where edges p0–p1 and p2–p3 cross the unshifted column side planes. Those edges
        /// must therefore not run parallel to the side planes.
        /// </summary>
        private static Part CreateSlopedCoverPlate(Part column, Point p0, Point p1, Point p2, Point p3, Vector normal, ConnectionXData.Parameters param,
        ConnectionXData.PartAttributes attributes, int roofCap)
        {
            bool bottom = normal.Z > 0;
            ContourPlate coverPlate = attributes.InitContourPlate(param.T1, bottom ? Position.DepthEnum.FRONT : Position.DepthEnum.BEHIND);
            coverPlate.Contour.AddContourPoint(new ContourPoint(p0, new Tekla.Structures.Model.Chamfer()));
            coverPlate.Contour.AddContourPoint(new ContourPoint(p1, new Tekla.Structures.Model.Chamfer()));
            coverPlate.Contour.AddContourPoint(new ContourPoint(p2, new Tekla.Structures.Model.Chamfer()));
            coverPlate.Contour.AddContourPoint(new ContourPoint(p3, new Tekla.Structures.Model.Chamfer()));
            coverPlate.Insert();

            // local Y  plane of column extrema
            GeometricPlane columnPlane1 = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
            GeometricPlane columnPlane2 = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0));
            GeometricPlane columnPlane3 = Tools.GetLocalExtremaPlane(column, normal);

            Point[] hor1 = new Point[] { Tekla.Structures.Geometry3d.Intersection.LineToPlane(new Line(p0,p1), columnPlane1),
                Tekla.Structures.Geometry3d.Intersection.LineToPlane(new Line(p2,p3), columnPlane1)};
            Point[] hor2 = new Point[] { Tekla.Structures.Geometry3d.Intersection.LineToPlane(new Line(p0,p1), columnPlane2),
                Tekla.Structures.Geometry3d.Intersection.LineToPlane(new Line(p2,p3), columnPlane2)};

            Weld weld1 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W1
                , Weld2Note);
            InsertPolyWeld(weld1, coverPlate, column, hor1);
            InsertPolyWeld(weld1, coverPlate, column, hor2);

            return coverPlate;
        }

        /// <summary>
        /// Returns null, with no part inserted, when the bridge plate is switched off or C3 is
        /// below 6.35. Callers must accept a null result.
        /// </summary>
        private static Part CreateBridgePlate(int beamIndex, Part column, bool behind, ConnectionXData.Parameters param, ConnectionXData.PartAttributes partAttributes,
            double chamferInput, GeometricPlane beamplane, GeometricPlane columnRightSide,
            GeometricPlane beamc3Plane, GeometricPlane back, GeometricPlane front, Part coverPlate0, Part coverPlate1, 
            bool reverseWeldDir = false)
        {
            if (!param.IsBridgePlateOn || param.C3 < 6.35)
                return null;

            // All four corners lie in beamplane. point1 and point2 sit on its line with the column
            // side, and point3 and point4 on its line with beamc3Plane, each cut by the back and
            // front planes.
            Point point1 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamplane, columnRightSide), back);
            Point point2 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamplane, columnRightSide), front);
            Point point3 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamplane, beamc3Plane), front);
            Point point4 = Intersection.LineToPlane(Intersection.PlaneToPlane(beamplane, beamc3Plane), back);
            ContourPlate bridgePlate = partAttributes.InitContourPlate(param.T8, behind? Position.DepthEnum.BEHIND: Position.DepthEnum.FRONT);
            // A chamferInput of zero or less falls back to a size derived from weld size W1
            // through AiscTables.RoundUp. Only the two corners on the column side are chamfered.
            double chamfer = chamferInput > 0 ? chamferInput : AiscTables.RoundUp(param.W1, 8);
            bridgePlate.Contour.AddContourPoint(new ContourPoint(point1, new Chamfer(chamfer, chamfer, Chamfer.ChamferTypeEnum.CHAMFER_LINE)));
            bridgePlate.Contour.AddContourPoint(new ContourPoint(point2, new Chamfer(chamfer, chamfer, Chamfer.ChamferTypeEnum.CHAMFER_LINE)));
            bridgePlate.Contour.AddContourPoint(new ContourPoint(point3, new Chamfer()));
            bridgePlate.Contour.AddContourPoint(new ContourPoint(point4, new Chamfer()));
            bridgePlate.Insert();

            // The plate gets three welds: one to the column at size W6 on plus Y, and one to each
            // cover plate at size W5 on plus Z. reverseWeldDir moves the second cover plate weld
            // to minus Z.
            InsertWeld(column, bridgePlate, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, param.W6, param.W6, Weld.WeldPositionEnum.WELD_POSITION_PLUS_Y);

            InsertWeld(coverPlate0, bridgePlate, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, param.W5, param.W5, Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z);
            if(!reverseWeldDir)
                InsertWeld(coverPlate1, bridgePlate, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, param.W5, param.W5, Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z, "");
            else
                InsertWeld(coverPlate1, bridgePlate, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, param.W5, param.W5, Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z, "");

            return bridgePlate;
        }


        /// <summary>
        /// Builds one stiffener per side, i = -1 then i = +1, in a work plane at the point where
        /// the column's X axis meets centerPlane. The plates are placed by probing the column solid
        /// along lines. The work plane is restored when the using block ends.
        /// </summary>
        private IList<Part> CreateStiffenerPlates(Part column, GeometricPlane centerPlane, ConnectionXData.Parameters param,
        ConnectionXData.PartAttributes partAttributes, double chamferK, double chamferK1, double toleranceInput, double widthC, double thickness)
        {
            List<Part> plates = new List<Part>();
            CoordinateSystem calculation = column.GetCoordinateSystem();
            // view and normal together with centerPlane.Normal form an orthogonal frame. The work
            // plane takes normal as its X axis and view as its Y axis.
            Vector view = centerPlane.Normal.Cross(new Vector(1, 0, 0)).GetNormal();
            Vector normal = view.Cross(centerPlane.Normal).GetNormal();

            Point originPoint = Intersection.LineToPlane(new Line(calculation.Origin, calculation.AxisX), centerPlane);
            // tailShift narrows the plate by half of T5 projected through the tilt. For example, a
            // 30° tilt with T5 = 20 gives 0.5·20·tan 30° ≈ 5.77.
            double angle1 = new Vector(1000, 0, 0).GetAngleBetween(normal);
            double tailShift = 0.5 * param.T5 * Math.Tan(angle1);
            double rr = 0;
            column.GetReportProperty("PROFILE.ROUNDING_RADIUS_1", ref rr);
            // A negative tolerance is clamped to 0, so it can only narrow the plate.
            double tolerance = Math.Max(0, toleranceInput);


            using (WorkPlaneTool savedWorkPlane = new WorkPlaneTool())
            {
                savedWorkPlane.SetPlane(new CoordinateSystem(originPoint, normal, view));
                Solid columnSolid = column.GetSolid();
                // These are the Y coordinates where the local Y axis through the origin hits the
                // solid. Entry 0 serves side -1 and entry 1 serves side +1, so at least two hits
                // are needed or the indexing throws.
                List<double> flangeThicknesses = columnSolid.GetInterSections(new Point(), new Vector(0, 10000, 0)).Select(item => item.Y).ToList();


                for (int i = -1; i < 2; i += 2)
                {
                    // The probe runs 5 inside the solid's Y bounds. Hits at positive X set minX to
                    // the smallest such X less tailShift and tolerance, and other hits set maxX.
                    // For example, hits at -150 and 150 with tolerance 2 give maxX -148 and minX
                    // 148; a side with no hit keeps ±1000.
                    double pointY = i == -1 ? columnSolid.MinimumPoint.Y + 5 : columnSolid.MaximumPoint.Y - 5;
                    List<double> webThicknesses = columnSolid.GetInterSections(new Point(0, pointY, 0), new Vector(10000, 0, 0))
                        .Select(item => item.X).ToList();
                    double maxX = -1000;
                    double minX = 1000;
                    foreach (double x in webThicknesses)
                    {
                        if (x > 0)
                            minX = Math.Min(minX, x - tailShift - tolerance);
                        else
                            maxX = Math.Max(maxX, x + tailShift + tolerance);
                    }

                    double y = i == -1 ? flangeThicknesses[0] : flangeThicknesses[1];

                    // The outer edge exty lies past the solid by the cover plate thickness T1 plus
                    // shift. For example, W4 = 8 and Ext = 10 give shift 14.35.
                    double shift = Math.Max(param.W4 + 6.35, param.Ext);
                    double exty = i == -1 ? columnSolid.MinimumPoint.Y - param.T1 - shift : columnSolid.MaximumPoint.Y + param.T1 + shift;

                    // Positive chamfer inputs override the profile-derived sizes. By default, the
                    // K-dimension is reduced by tolerance and flange thickness, and K1 by |y|.
                    double value = chamferK > 0 ? chamferK : Tools.GetProfileKDimension(column) - tolerance - Tools.GetFlangeThickness(column);
                    double value1 = chamferK1 > 0 ? chamferK1 : Tools.GetProfileK1Dimension(column) - Math.Abs(y);

                    // The cross product's Z equals (minX-maxX)·(exty-y), which is negative when
                    // the contour winds the other way. In that case val1 and val2 swap.
                    bool flag = new Vector(minX - maxX, 0, 0).Cross(new Vector(0, exty - y, 0)).Z < 0;
                    double val1 = flag ? value1 : value;
                    double val2 = flag ? value : value1;

                    // With MIDDLE depth the plate straddles z = 0, so its faces are at ±z =
                    // ±thickness/2, where the welds are placed.
                    ContourPlate stiffenerPlate = partAttributes.InitContourPlate(thickness, Position.DepthEnum.MIDDLE);
                    stiffenerPlate.Contour.AddContourPoint(new ContourPoint(new Point(maxX, y), new Chamfer(val1, val2, Chamfer.ChamferTypeEnum.CHAMFER_LINE)));
                    stiffenerPlate.Contour.AddContourPoint(new ContourPoint(new Point(minX, y), new Chamfer(val2, val1, Chamfer.ChamferTypeEnum.CHAMFER_LINE)));
                    stiffenerPlate.Contour.AddContourPoint(new ContourPoint(new Point(minX, exty), new Chamfer()));
                    stiffenerPlate.Contour.AddContourPoint(new ContourPoint(new Point(maxX, exty), new Chamfer()));
                    stiffenerPlate.Insert();
                    plates.Add(stiffenerPlate);

                    double z = 0.5 * thickness;
                    // The inner-edge weld is pulled in by val2 at both ends so it stops at the
                    // chamfers.
                    Point[] upper = new List<Point>() { new Point(maxX + val2, y, z), new Point(minX - val2, y, z) }.ToArray();
                    double dim = param.W4;
                    Weld weld = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, dim, dim);
                    InsertPolyWeld(weld, stiffenerPlate, column, upper);
                    // The side welds start past the chamfer by val1 and run to the solid's Y
                    // extreme. They use W8 when df_conn_type is 0, otherwise W5.
                    y = i == -1 ? flangeThicknesses[0] - val1 : flangeThicknesses[1] + val1;
                    double ext = i == -1 ? columnSolid.MinimumPoint.Y : columnSolid.MaximumPoint.Y;

                    dim = (param.df_conn_type == 0) ? param.W8 : param.W5;

                    Weld weld2 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, dim, dim, "Typ");
                    InsertPolyWeld(weld2, stiffenerPlate, column, new Point[] { new Point(maxX, y, z), new Point(maxX, ext, z) });
                    InsertPolyWeld(weld2, stiffenerPlate, column, new Point[] { new Point(minX, y, z), new Point(minX, ext, z) });


                    // ext moves outward by T1 to the cover plate's outer face, where the
                    // bottom-face weld to the cover plate runs.
                    ext += i * param.T1;
                    // Checked case by case, num maps i = -1 to 1 and i = +1 to 0 when view.Z > 0,
                    // and the reverse otherwise. When beam2 is set or df_conn_type is not 0, the
                    // mapping flips.
                    int num = view.Z > 0 ? i == -1 ? 1 : 0 : i == -1 ? 0 : 1;
                    if (beam2 != null)
                    {
                        num = view.Z > 0 ? i == -1 ? 0 : 1 : i == -1 ? 1 : 0;
                    }

                    if (param.df_conn_type != 0)
                    {
                        num = view.Z > 0 ? i == -1 ? 0 : 1 : i == -1 ? 1 : 0;
                        
                        if (beam2 != null)
                        {
                            num = view.Z > 0 ? i == -1 ? 0 : 1 : i == -1 ? 1 : 0;
                        }
                    }

                    Part part = partIndex.GetPlate(PartCategory.CoverPlate,0, num);
                    Point[] under = new List<Point>() { new Point(maxX, ext, -z), new Point(minX, ext, -z) }.ToArray();
                    dim = param.W4;
                    Weld weld1 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, dim);
                    InsertPolyWeld(weld1, stiffenerPlate, part, under);
                }
            }

            return plates;
        }


        /// <summary>
        /// Welds roofcap to column at local height mp and returns roofcap unchanged. Per side, it
        /// adds a weld line at half the web thickness between the side planes offset by -K_dim. It
        /// also adds two flange welds from K1_dim1 out to half of widthc, on the side planes offset
        /// by -K1_dim. Two welds across widthc then follow on the unshifted side planes.
        /// </summary>
        private Part CreateRoofCapColumnWelds(Beam column, Beam beam, Part roofcap, GeometricPlane centerPlane, ConnectionXData.Parameters param, double toleranceInput, double widthc)
        {
            double rr = 0;
            column.GetReportProperty("PROFILE.ROUNDING_RADIUS_1", ref rr);
            double K1_dim = Tools.GetFlangeThickness(column);
            double T1_dim = Tools.GetWebThickness(column);
            double K_dim = Tools.GetProfileKDimension(column);
            double K1_dim1 = Tools.GetProfileK1Dimension(column);
            GeometricPlane columnleft = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0));
            GeometricPlane columnright = Tools.GetLocalExtremaPlane(column, new Vector(1, 0, 0));
            // W+P
            double dim = Math.Max(Tools.MinCapPlateColWeld, param.W2);
            // The welds sit at -T5, or at 0 when df_conn_type is not 0.
            double mp = -param.T5;
            if (param.df_conn_type != 0)
            {
                mp = 0;
            }
            for (int i = -1; i < 2; i += 2)
            {
                // Each point is a line parallel to local X at a given Y and height mp, pierced by
                // an offset side plane; only the line's direction and position matter.
                Point[] upper = new Point[]
                {
                    Intersection.LineToPlane(new Line(new Point(10,T1_dim*0.5*i,mp),new Point(-10,T1_dim*0.5*i,mp)),columnleft.Offset(-K_dim)),
                    Intersection.LineToPlane(new Line(new Point(10,T1_dim*0.5*i,mp),new Point(-10,T1_dim*0.5*i,mp)),columnright.Offset(-K_dim))
                };
                Weld weld1 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, dim, "Typ");
                InsertPolyWeld(weld1, roofcap, column, upper);

                Point[] lower = new Point[]
                {
                    Intersection.LineToPlane(new Line( new Point(10,K1_dim1*i,mp),new Point(-10,K1_dim1*i,mp)),columnright.Offset(-K1_dim)),
                    Intersection.LineToPlane(new Line( new Point(10,widthc*0.5*i,mp),new Point(-10,widthc*0.5*i,mp)),columnright.Offset(-K1_dim))
                };
                Weld weld2 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, dim, "Typ");
                InsertPolyWeld(weld2, roofcap, column, lower);

                Point[] lower1 = new Point[]
                {
                    Intersection.LineToPlane(new Line(new Point(10,K1_dim1*i,mp),new Point(-10,K1_dim1*i,mp)),columnleft.Offset(-K1_dim)),
                    Intersection.LineToPlane(new Line(new Point(10,widthc*0.5*i,mp),new Point(-10,widthc*0.5*i,mp)),columnleft.Offset(-K1_dim))
                };
                Weld weld3 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, dim, "Typ");
                InsertPolyWeld(weld3, roofcap, column, lower1);
            }

            // After the per-side loop, two full-width welds run along the right and left side
            // planes themselves.
            double dim1 = dim;
            BaseWeld.WeldTypeEnum type1 = BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET;
            double dim2 = dim;
            BaseWeld.WeldTypeEnum type2 = BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET;
            Point[] bt = new Point[]
            {
                    Intersection.LineToPlane(new Line(new Point(10,widthc*0.5,mp),new Point(-10,widthc*0.5,mp)),columnright),
                    Intersection.LineToPlane(new Line(new Point(10,-widthc*0.5,mp),new Point(-10,-widthc*0.5,mp)),columnright)
        };
            Weld weld4 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, type1, 0, dim1, "TYP");
            InsertPolyWeld(weld4, roofcap, column, bt);
            Point[] bt1 = new Point[]
            {
                    Intersection.LineToPlane(new Line(new Point(10,widthc*0.5,mp),new Point(-10,widthc*0.5,mp)),columnleft),
                    Intersection.LineToPlane(new Line(new Point(10,-widthc*0.5,mp),new Point(-10,-widthc*0.5,mp)),columnleft)
            };
            Weld weld5 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, type2, 0, dim2, "TYP");
            InsertPolyWeld(weld5, roofcap, column, bt1);

            return roofcap;
        }




    }
}
