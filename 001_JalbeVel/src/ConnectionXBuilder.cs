/*
 * Drives the whole column connection and holds the part-creation helpers its builders share.
 * BuildConnection stores the input data, sorts the beams, reads the option flags and picks a
 * single- or double-sided builder by connection type inside a WorkPlaneTool scope; success means
 * at least one part was recorded. InsertBolt, InsertWeld, InsertPolyWeld and InitializeSimpleWeld
 * wrap bolt and weld insertion, while the fuse plate, surface treatment and R3 cover plate methods
 * build contour plates from parameter offsets in the current work plane. The option fields are
 * instance state set during each BuildConnection call and read by the builders.
 */
namespace WelriVo
{
    using WelriVo.Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Tekla.Structures.Geometry3d;
    using Tekla.Structures.Model;
    using Point = Tekla.Structures.Geometry3d.Point;

    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Reference texts for the note welds along the cover plate edges.
        /// </summary>
        private const string Weld2Note = "See Holdback Detail";
        private const string Weld2Note_Continuous = "See Holdback Detail. Weld shall be continuous between sloped segments.";
        private const double FlangeCopeTolerance = AiscTables.OneInch / 4;
        public bool MainBeamTopCoPlanar { get; set; }
        public bool MainBeamBtmCoPlanar { get; set; }
        private const double MinSize = AiscTables.OneInch / 4;
        /// <summary>
        /// MinShearThick is three eighths of AiscTables.OneInch, i.e. 1.5 quarter inches.
        /// </summary>
        private const double MinShearThick = AiscTables.OneInch / 4 * 1.5;
        private ConnectionXData data;
        private WorkPlaneTool workPlaneTool;
        private Tekla.Structures.Model.Beam primary;
        private Tekla.Structures.Model.Beam beam1;
        private Tekla.Structures.Model.Beam beam2;
        private Tekla.Structures.Model.Beam beam3;
        private Tekla.Structures.Model.Beam beam4;
        /// <summary>
        /// Flags filled by SetInputBeams and BuildConnection before any builder runs; they are
        /// instance state shared by the builder methods for the current call.
        /// </summary>
        private bool shearTabOnFrontSide = false;
        private bool IsRoofCap = false;
        private bool IsExtBentPlate = false;
        private bool IsSlopedCxn = false;
        private bool IsSingleSlopedCxn = false;
        private bool CombinePlates = false;
        private bool DiffTopMPB = false;
        private bool ErectionAid = false;

        /// <summary>
        /// Returns false when there is no column or no beam on the positive X side (beam1), when a
        /// builder throws, or when no part ended up in partIndex. The beam sort must come before
        /// the side flip and the slope checks, because SetInputBeams resets shearTabOnFrontSide and
        /// fills beam1 and beam2.
        /// </summary>
        public bool BuildConnection(ConnectionXData datax, Tekla.Structures.Model.Beam column, Tekla.Structures.Model.Beam secondary1, Tekla.Structures.Model.Beam secondary2, Tekla.Structures.Model.Beam secondary3, Tekla.Structures.Model.Beam secondary4)
        {
            this.data = datax;
            this.primary = column;
            this.partIndex = new PartIndex();
            this.SetInputBeams(secondary1, secondary2, secondary3, secondary4);
            // DF_B1_Side above zero flips the side chosen from beam1's direction.
            if (datax.DF_B1_Side > 0)
            {
                this.shearTabOnFrontSide = !shearTabOnFrontSide;
            }
            this.IsRoofCap = datax.DF_Roof_Cap == 1;
            this.IsExtBentPlate = datax.DF_Bent_Ext_Plate == 1;
            this.CombinePlates = datax.DF_Combine_Plates == 1;
            this.DiffTopMPB = datax.DF_DiffTopMPB == 1;
            this.ErectionAid = datax.DF_ErectionAid == 1;
            // The option flags are set before this check, so they reflect datax even when nothing
            // is built.
            if (column == null || beam1 == null)
            {
                return false;
            }
            if (beam2 != null)
            {
                this.IsSlopedCxn = Tools.IsSlopedCnx(beam1, beam2, column, new Vector(1, 0, 0), 0, 0, 0);
            }
            else
            {
                // Without beam2 the slope is judged with beam1 against itself.
                this.IsSlopedCxn = Tools.IsSlopedCnx(beam1, beam1, column, new Vector(1, 0, 0), 0, 0, 0);
            }

            // Stays true unless both beams are present and sloped; then the X-direction dot
            // product of the two beams must reach 0.9999999999, so they are effectively parallel.
            // The roof cap is dropped when two sloped beams are not parallel.
            this.IsSingleSlopedCxn = true;
            if (this.IsSlopedCxn)
            {
                if(beam2 != null)
                {
                    this.IsSingleSlopedCxn = Tools.GetBeamsDotProduct(beam1, beam2, new Vector(1, 0, 0)) >= .9999999999;
                    if (!this.IsSingleSlopedCxn && this.IsRoofCap)
                    {
                        this.IsRoofCap = false;
                    }
                }
            }

            // The work plane tool lives only for this build; the using block disposes it on the
            // exception path too.
            using (this.workPlaneTool = new WorkPlaneTool())
            {
                try
                {
                    if (beam2 != null)
                    {
                        // Connection type 0 uses the standard builders, 1 the R3 builders, and any
                        // other value the narrow R3 builders.
                        if (data.DF_Conn_Type == 0)
                        {
                            this.CreateDoubleSidedCXN(column, beam1, 0, beam2, 1);
                        }
                        else if (data.DF_Conn_Type == 1)
                        {
                            this.CreateR3DoubleSidedCXN(column, beam1, 0, beam2, 1);
                        }
                        else
                        {
                            this.CreateR3NarrowDoubleSidedCXN(column, beam1, 0, beam2, 1);
                        }
                    }                        
                    else
                    {
                        if (data.DF_Conn_Type == 0)
                        {
                            this.CreateSingleSidedCXN(column, beam1, 0);
                        }
                        else if (data.DF_Conn_Type == 1)
                        {
                            this.CreateR3SingleSidedCXN(column, beam1, 0);
                        }
                        else
                        {
                            this.CreateR3NarrowSingleSidedCXN(column, beam1, 0);
                        }
                           
                    }
                    // Only type 0 adds plates for the Z-side beams, at beam indexes 2 and 3.
                    if(data.DF_Conn_Type == 0)
                    {
                        if(beam3 != null)
                            this.CreateSecondaryBeamPlates(column, beam3, 2);
                        if (beam4 != null)
                            this.CreateSecondaryBeamPlates(column, beam4, 3);
                    }                    
                }
                catch (Exception e)
                {
                    // Any exception from a builder is shown in a message box and the build reports
                    // failure; parts inserted before the exception are not removed here.
                    MessageBox.Show(e.ToString());
                    return false;
                }
            }
            // Success means at least one part was recorded.
            return this.partIndex.Any();
        }

        /// <summary>
        /// Places a bolt array configured from a clone of the template between start and end, with
        /// edgeX and edgeY as start offsets. A null spacing adds a single zero distance in that
        /// direction; PartToBoltTo stays as the template had it when partToBoltTo is null. Returns
        /// the inserted array, or null when Insert fails.
        /// </summary>
        private static BoltArray InsertBolt(BoltArray boltTemplate, Part partToBeBolted, Part partToBoltTo, Point start, Point end,
                                                              double edgeX, ConnectionXBuilder.Spacing spacingX, double edgeY = 0.0, ConnectionXBuilder.Spacing spacingY = null)
        {
            BoltArray ba = boltTemplate.Clone();
            ba.FirstPosition = start;
            ba.SecondPosition = end;
            ba.StartPointOffset = new Offset { Dx = edgeX, Dy = edgeY, Dz = 0.0 };
            ba.PartToBeBolted = partToBeBolted;
            if(partToBoltTo != null)
                ba.PartToBoltTo = partToBoltTo;

            if (spacingX != null)
                spacingX.SetBoltSpacingX(ba);
            else
                ba.AddBoltDistX(0.0);

            if (spacingY != null)
                spacingY.SetBoltSpacingY(ba);
            else
                ba.AddBoltDistY(0.0);

            return ba.Insert() ? ba : null;
        }

        /// <summary>
        /// weldTo becomes the main object and weldFrom the secondary one; nothing is inserted and
        /// false is returned when either part is null.
        /// </summary>
        private static bool InsertWeld(Part weldFrom, Part weldTo, BaseWeld.WeldTypeEnum typeAbove, BaseWeld.WeldTypeEnum typeBelow, double sizeAbove, double sizeBelow,
                                       Weld.WeldPositionEnum position, string refText = null, double angleabove = 0.0)
        {
            Weld weld = InitializeSimpleWeld(typeAbove, typeBelow, sizeAbove, sizeBelow, refText);
            if (weld != null && weldFrom != null && weldTo != null)
            {
                weld.Position = position;
                weld.MainObject = weldTo;
                weld.SecondaryObject = weldFrom;
                weld.AngleAbove = angleabove;
                return weld.Insert();
            }
            return false;
        }

        /// <summary>
        /// Polygon weld that copies sizes, types, shop and around flags and reference text from the
        /// template; the points form the polygon in the given order. Returns false on any null
        /// input.
        /// </summary>
        private static bool InsertPolyWeld(BaseWeld weldTemplate, Part partWelded, Part partWeldTo, IList<Point> points)
        {
            if (weldTemplate != null && partWelded != null && partWeldTo != null)
            {
                PolygonWeld polyWeld = new PolygonWeld
                {
                    MainObject = partWeldTo,
                    SecondaryObject = partWelded,
                    SizeAbove = weldTemplate.SizeAbove,
                    TypeAbove = weldTemplate.TypeAbove,
                    SizeBelow = weldTemplate.SizeBelow,
                    TypeBelow = weldTemplate.TypeBelow,
                    AroundWeld = weldTemplate.AroundWeld,
                    ShopWeld = weldTemplate.ShopWeld,
                    ReferenceText = weldTemplate.ReferenceText,
                    Polygon = new Polygon { Points = new ArrayList(points.ToArray()) }
                };
                return polyWeld.Insert();
            }
            return false;
        }

        /// <summary>
        /// Builds an uninserted shop weld that is not all-around; a null reference text becomes
        /// empty.
        /// </summary>
        private static Weld InitializeSimpleWeld(BaseWeld.WeldTypeEnum aboveType, BaseWeld.WeldTypeEnum belowType, double aboveSize, double belowSize, string refText = null)
        {
            var weld = new Weld
            {
                SizeAbove = aboveSize,
                TypeAbove = aboveType,
                SizeBelow = belowSize,
                TypeBelow = belowType,
                AroundWeld = false,
                ShopWeld = true,
                ReferenceText = refText ?? string.Empty
            };
            return weld;
        }

        /// <summary>
        /// Builds an L-shaped top fuse plate of thickness T4 in the current work plane, mirrored
        /// across local X by left, and bolts it to the beam. Example with C1 25, C2 10, M 3,
        /// spacing 76.2, edgeX 38.1, P1 50 and B 2: x4 = -(25 + 10 + 152.4 + 38.1) = -225.5, x3 =
        /// -50, x2 = 76.2 + 50 = 126.2. DragCond switches the counts to MTop and BTop.
        /// </summary>
        private static Part CreateTopFusePlate(Part beam, bool left, double width, double edgeX, double edgeY, double spacing, ConnectionXData.Parameters param, ConnectionXData.PartAttributes attributes, BoltArray bolt, BoltArray oversizebolt, bool DragCond, bool ErectionAid)
        {
            ContourPlate cp = attributes.InitContourPlate(param.T4, Position.DepthEnum.FRONT);

            int M = param.M;
            int B = param.B;

            if (DragCond)
            {
                M = param.MTop;
                B = param.BTop;
            }

            double x4 = -(param.C1 + param.C2 + (M - 1) * spacing + edgeX);
            double x3 = -param.P1;
            double x2 = (B - 1) * spacing + param.P1;

            // y1 is the bolt-side edge (P2 less edgeY); y2 and y3 bound the outer leg around
            // 0.5·width + T1 + C5, less P4 and plus P5.
            double y1 = (left ? 1 : -1) * (param.P2 - edgeY);
            double y2 = (left ? 1 : -1) * (0.5 * width + param.T1 + param.C5 - param.P4);
            double y3 = (left ? 1 : -1) * (0.5 * width + param.T1 + param.C5 + param.P5);

            double chamfer = param.P3;

            //create fuse plate
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x3, y1), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x2, y1), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x2, y3), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x4, y3), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x4, y2), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x3, y2), new Chamfer(chamfer, chamfer, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
            cp.Insert();

            // These settings change the caller's template object itself; the first hole is off
            // when F3 is below 0.01.
            bolt.Hole1 = param.F3 < 0.01 ? false : true;
            bolt.Hole2 = false;

            //create bolts attached to fuse figure
            double y5 = (left ? 1 : -1) * param.P2;
            double z = param.T5;
            Point boltStart = new Point(0, y5, z);
            Point boltEnd = new Point(x2, y5, z);

            Spacing spacingX = new Spacing(B - 1, spacing);
            bolt.Position.Rotation = Position.RotationEnum.FRONT;
            InsertBolt(bolt, cp, beam, boltStart, boltEnd, 0, spacingX);

            if (ErectionAid)
            {
                var erectionaidbolt = bolt.Clone();
                erectionaidbolt.Washer2 = erectionaidbolt.Washer1 = erectionaidbolt.Washer3 = erectionaidbolt.Nut1 = erectionaidbolt.Nut2 = erectionaidbolt.Bolt = false;
                erectionaidbolt.Hole2 = erectionaidbolt.Hole1 = false;
                Point st = new Point(x2 + (param.B1 - param.P1), y5, 0);
                Point end = st + new Vector(100, 0, 0);
                InsertBolt(erectionaidbolt, beam, null, st, end, 0, new Spacing(0, 0), 0, null);

                Solid sld = cp.GetSolid();
                BoltArray oversizeboltnew = param.F3 < 0.01 ? bolt.Clone() : oversizebolt.Clone();
                oversizeboltnew.Washer2 = oversizeboltnew.Washer1 = oversizeboltnew.Washer3 = oversizeboltnew.Nut1 = oversizeboltnew.Nut2 = oversizeboltnew.Bolt = false;
                oversizeboltnew.Hole1 = param.F3 < 0.01 ? false : true;
                double erectAidY = (left ? 1 : -1) * (0.5 * width + param.T1 + param.C5);
                double erectAidx = sld.MaximumPoint.X;
                Point erectstart = new Point(erectAidx, erectAidY, z);
                Point erectend = new Point(erectAidx - 101.6, erectAidY, z);
                InsertBolt(oversizeboltnew, cp, null, erectstart, erectend, param.P1, new Spacing(0, 0), 0, null);
            }

            return cp;
        }

        /// <summary>
        /// Builds the bottom fuse plate of thickness T2 behind the current work plane: a body from
        /// x4 to x2 between ±y3 with a notch between ±y2 open at x4, and a tongue between ±y1
        /// running on to x1. Example: F1 40, F2 20 and F3 30 give x3 = -40 and x2 = -40 + 40 + 30 =
        /// 30. The notch base and tongue root corners are rounded with radius F6/2.
        /// </summary>
        private static Part CreateBottomFusePlate(Part beam, double width, double edge, double spacing, ConnectionXData.Parameters param, ConnectionXData.PartAttributes attributes, BoltArray bolt)
        {
            ContourPlate cp = attributes.InitContourPlate(param.T2, Position.DepthEnum.BEHIND);

            double x4 = -(param.C1 + param.C2 + (param.M - 1) * spacing + edge);
            double x3 = -(param.F1);
            double x2 = x3 + 2 * param.F2 + param.F3;
            double x1 = (param.B - 1) * spacing + edge;

            double y1 = 0.5 * width + param.T1 + param.C5 - param.F4 - param.F6;
            double y2 = 0.5 * width + param.T1 + param.C5 - param.F4;
            double y3 = 0.5 * width + param.T1 + param.C5 + param.F5;

            double bevel = param.F6 / 2.0;

            //create fuse plate
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x4, -y3), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x2, -y3), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x2, -y1), new Chamfer(bevel, bevel, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x1, -y1), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x1, y1), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x2, y1), new Chamfer(bevel, bevel, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x2, y3), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x4, y3), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x4, y2), new Chamfer()));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x3, y2), new Chamfer(bevel, bevel, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x3, -y2), new Chamfer(bevel, bevel, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
            cp.Contour.AddContourPoint(new ContourPoint(new Point(x4, -y2), new Chamfer()));
            cp.Insert();

            // Two passes, one per side (i = 0 positive Y, i = 1 negative), each placing a bolt row
            // at ±F7 and, when F3 is at least 0.01, a slot and a protected-zone surface treatment.
            for (int i = 0; i < 2; i++)
            {
                //create bolts attached to fuse figure
                bolt.Hole1 = false;
                bolt.Hole2 = param.F3 < 0.01 ? false : true;
                double y5 = (i == 0 ? 1 : -1) * param.F7;
                double z = -param.T5;
                Point boltStart = new Point((param.B - 1) * spacing, y5, z);
                Point boltEnd = new Point(0.0, y5, z);

                Spacing spacingX = new Spacing(param.B - 1, spacing);
                bolt.Position.Rotation = Position.RotationEnum.FRONT;
                InsertBolt(bolt, cp, beam, boltStart, boltEnd, 0, spacingX);

                if (param.F3 < 0.01)
                    continue;

                BoltArray boltSlot = bolt.Clone();
                // The slot width is bolt size 12.7 plus the tolerance F6 - 12.7, i.e. F6; e.g. F6
                // 19.05 gives a tolerance of 6.35. The slot length is F3 - F6 with a floor of
                // 3.175.
                boltSlot.Tolerance = param.F6 - 12.7;
                boltSlot.BoltSize = 12.7;
                boltSlot.HoleType = BoltGroup.BoltHoleTypeEnum.HOLE_TYPE_SLOTTED;
                boltSlot.SlottedHoleX = Math.Max(param.F3 - param.F6, 3.175);
                boltSlot.Hole1 = true;
                boltSlot.Nut2 = boltSlot.Nut1 = boltSlot.Washer3 = boltSlot.Washer2 = boltSlot.Washer1 = boltSlot.Bolt = false;

                // The slot sits midway between x3 and x2 and midway between y1 and y2 on the
                // current side.
                double x = 0.5 * (x3 + x2);
                double y = (i == 0 ? 1 : -1) * (y2 - 0.5 * param.F6);
                double z2 = -param.T5;

                // yf makes -y·yf land on the same side as the slot: positive Y for i = 0.
                int yf = i == 0 ? -1 : 1;
                InsertBolt(boltSlot, cp, null, new Point(x, y, z2), new Point(x + 100.0, y, z2), 0, new Spacing(0, 0.0));

                // The treatment outline spans the band between y1 and y2, extended by bevel past
                // x3 and x2.
                var Ct = new Contour();
                Ct.AddContourPoint(new ContourPoint(new Point(x2 + bevel, -y1 * yf, 0), new Chamfer()));
                Ct.AddContourPoint(new ContourPoint(new Point(x2 + bevel, -y2 * yf, 0), new Chamfer()));
                Ct.AddContourPoint(new ContourPoint(new Point(x3 - bevel, -y2 * yf, 0), new Chamfer()));
                Ct.AddContourPoint(new ContourPoint(new Point(x3 - bevel, -y1 * yf, 0), new Chamfer()));

                SurfaceTreatmentInput(cp, Ct, new Point(x2 + bevel, -y1 * yf, 0), new Point(x3, -y1 * yf, 0), 1.5875);
            }
            return cp;
        }

        /// <summary>
        /// Inserts a surface treatment on part over contour c, from start to end, behind the plane,
        /// with a fixed name, class, colour, type, material and type name; the object is returned
        /// whether or not Insert succeeded.
        /// </summary>
        private static SurfaceTreatment SurfaceTreatmentInput(Part part, Contour c, Point start, Point end, double thickness)
        {
            SurfaceTreatment sur = new SurfaceTreatment();
            sur.Father = part;
            sur.Polygon = c;
            sur.StartPoint = start;
            sur.EndPoint = end;
            sur.Position.Depth = Position.DepthEnum.BEHIND;
            sur.Name = "DF ProtectedZone";
            sur.Class = "66";
            sur.Thickness = thickness;
            sur.Color = SurfaceTreatment.SurfaceColorEnum.BLUE;
            sur.Type = SurfaceTreatment.SurfaceTypeEnum.DIFFERENT_ON_BOTH_SIDES;
            Material mt = new Material();
            mt.MaterialString = "Zero_Density";
            sur.Material = mt;
            sur.TypeName = "SM1 - Special mix 1";
            sur.Insert();

            return sur;

        }

        /// <summary>
        /// Builds an R3 cover plate of thickness T1 on the column face that normal points to,
        /// placed in front for a +Z normal and behind otherwise. Its corners are where the top and
        /// bottom reference planes meet the column's ±X extreme planes offset by C3. For
        /// df_conn_type 1 both references are offset by C2 + T2, except the top one when roofCap is
        /// nonzero. A note weld of size W1 then runs along each column edge.
        /// </summary>
        private static Part Create_R3_CoverPlate(Part column, GeometricPlane beamTop, GeometricPlane beamBtm, Vector normal, ConnectionXData.Parameters param, ConnectionXData.Parameters beam2param, ConnectionXData.PartAttributes attributes, int roofCap)
        {
            ContourPlate l_cp = attributes.InitContourPlate(param.T1, normal.Z > 0 ? Position.DepthEnum.FRONT : Position.DepthEnum.BEHIND);
            var norm = new Vector(1, 0, 0);
            //find local extrema of the column
            GeometricPlane columnExtremaLeft = Tools.GetLocalExtremaPlane(column, norm).Offset(param.C3);

            GeometricPlane columnExtremaRight = Tools.GetLocalExtremaPlane(column, new Vector(-1, 0, 0)).Offset(param.C3);

            GeometricPlane columnExtrema = Tools.GetLocalExtremaPlane(column, normal);

            GeometricPlane TopSide = beamTop;
            GeometricPlane BtmSide = beamBtm;

            if (param.df_conn_type == 1)
            {
                TopSide = roofCap == 0 ? beamTop.Offset(param.C2 + param.T2) : beamTop;
                BtmSide = beamBtm.Offset(param.C2 + param.T2);
            }
            var start = Intersection.LineToPlane(Intersection.PlaneToPlane(TopSide, columnExtremaLeft), columnExtrema);
            var end = Intersection.LineToPlane(Intersection.PlaneToPlane(TopSide, columnExtremaRight), columnExtrema);
            var mid2 = Intersection.LineToPlane(Intersection.PlaneToPlane(BtmSide, columnExtremaRight), columnExtrema);
            var mid = Intersection.LineToPlane(Intersection.PlaneToPlane(BtmSide, columnExtremaLeft), columnExtrema);

            l_cp.Contour.AddContourPoint(new ContourPoint(start, new Chamfer()));
            l_cp.Contour.AddContourPoint(new ContourPoint(end, new Chamfer()));
            l_cp.Contour.AddContourPoint(new ContourPoint(mid2, new Chamfer()));
            l_cp.Contour.AddContourPoint(new ContourPoint(mid, new Chamfer()));

            l_cp.Insert();

            // Removing the C3 offset brings the planes back to the column's X faces, so the weld
            // polygons follow the column edges rather than the plate edges.
            columnExtremaLeft = columnExtremaLeft.Offset(-param.C3);
            columnExtremaRight = columnExtremaRight.Offset(-param.C3);

            Point[] polypoints = new Point[] { Intersection.LineToPlane(Intersection.PlaneToPlane(TopSide, columnExtremaLeft), columnExtrema),
                                                Intersection.LineToPlane(Intersection.PlaneToPlane(BtmSide, columnExtremaLeft), columnExtrema)};

            Point[] polypoints2 = new Point[] { Intersection.LineToPlane(Intersection.PlaneToPlane(TopSide, columnExtremaRight), columnExtrema),
                                                Intersection.LineToPlane(Intersection.PlaneToPlane(BtmSide, columnExtremaRight), columnExtrema)};

            // Note weld with nothing above, a fillet of W1 below and Weld2Note as reference text;
            // one polygon weld is placed on each side.
            Weld note2 = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, 0, param.W1, Weld2Note);
            InsertPolyWeld(note2, l_cp, column, polypoints);
            InsertPolyWeld(note2, l_cp, column, polypoints2);

            return l_cp;
        }
    }
}
