// Stand-in for Tekla Structures' details (Tekla.Structures.Model): contour and bent plates, bolt arrays, welds,
// fittings, boolean cuts and surface treatments, kept in the model store. Cuts, fittings and chamfers are recorded,
// not applied to the solids.
// A bolt array's bolts stand on the line from FirstPosition to SecondPosition, moved by StartPointOffset; each
// BoltDistX (BoltDistY) value is the distance from the bolt before (from the start), so the array holds
// BoltDistX count x BoltDistY count bolts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Chamfer
    {
        public enum ChamferTypeEnum { CHAMFER_NONE, CHAMFER_LINE, CHAMFER_ROUNDING, CHAMFER_ARC, CHAMFER_ARC_POINT, CHAMFER_SQUARE, CHAMFER_SQUARE_PARALLEL, CHAMFER_LINE_AND_ARC, CUT_ROUND }

        public double X, Y;
        public ChamferTypeEnum Type = ChamferTypeEnum.CHAMFER_NONE;

        public Chamfer() { }
        public Chamfer(double x, double y, ChamferTypeEnum type) { X = x; Y = y; Type = type; }
    }

    public class ContourPoint : Point
    {
        public Chamfer Chamfer = new Chamfer();

        public ContourPoint() { }
        public ContourPoint(Point point, Chamfer chamfer) : base(point) { Chamfer = chamfer ?? new Chamfer(); }
    }

    public class Contour
    {
        public ArrayList ContourPoints = new ArrayList();

        public void AddContourPoint(ContourPoint point) { ContourPoints.Add(point); }

        internal Contour Mapped(Func<Point, Point> f) => new Contour
        {
            ContourPoints = new ArrayList(ContourPoints.Cast<Point>().Select(p => (object)new ContourPoint(f(p), (p as ContourPoint)?.Chamfer)).ToList())
        };
    }

    public class ContourPlate : Part
    {
        public Contour Contour = new Contour();
        internal Vector Front; // the side FRONT stands on, fixed by the work plane it is inserted in

        internal override ModelObjectEnum Kind => ModelObjectEnum.CONTOURPLATE;

        internal override void Map(Func<Point, Point> f)
        {
            base.Map(f);
            Contour = Contour.Mapped(f);
            Front = Front == null ? null : MapVector(f, Front);
        }

        internal override Solid Shape() => Solid.Plate(this);

        // Origin at the first contour point, X along the first edge, Z the plate's normal.
        internal override CoordinateSystem GlobalSystem()
        {
            var points = Contour.ContourPoints.Cast<Point>().ToList();
            var z = Front ?? Solid.Front(points, new CoordinateSystem());
            var x = new Vector(points[1] - points[0]);
            return new CoordinateSystem(points[0], x, z.Cross(x).GetNormal());
        }

        public override bool Insert()
        {
            if (Contour.ContourPoints.Count < 3)
                return false;
            Front = Solid.Front(Contour.ContourPoints.Cast<Point>().ToList(), new CoordinateSystem());
            return base.Insert();
        }
    }

    public class BentPlate : Part
    {
        public ArrayList Parts = new ArrayList();

        internal override Solid Shape() => Solid.Union(Parts.Cast<Part>().Select(p => p.Shape()));

        internal override void Map(Func<Point, Point> f)
        {
            base.Map(f);
            Parts = new ArrayList(Parts.Cast<Part>().Select(p => (object)p.Copy(f)).ToList());
        }
    }

    public class Offset
    {
        public double Dx, Dy, Dz;
    }

    public abstract class BoltGroup : ModelObject
    {
        public enum BoltTypeEnum { BOLT_TYPE_SITE, BOLT_TYPE_WORKSHOP }
        public enum BoltHoleTypeEnum { HOLE_TYPE_OVERSIZED, HOLE_TYPE_SLOTTED }
        public enum BoltThreadInMaterialEnum { THREAD_IN_MATERIAL_YES, THREAD_IN_MATERIAL_NO }

        public Point FirstPosition = new Point();
        public Point SecondPosition = new Point();
        public Position Position = new Position();
        public Offset StartPointOffset = new Offset();
        public Offset EndPointOffset = new Offset();
        public double BoltSize;
        public string BoltStandard = string.Empty;
        public double Tolerance, ExtraLength, CutLength, SlottedHoleX, SlottedHoleY;
        public bool Bolt = true, Washer1, Washer2 = true, Washer3, Nut1 = true, Nut2;
        public bool Hole1, Hole2, Hole3, Hole4, Hole5;
        public BoltTypeEnum BoltType;
        public BoltThreadInMaterialEnum ThreadInMaterial;
        public BoltHoleTypeEnum HoleType;
        public RotateSlotEnum RotateSlots;
        public Part PartToBeBolted;
        public Part PartToBoltTo;

        public enum RotateSlotEnum { ROTATE_SLOTS_ODD, ROTATE_SLOTS_EVEN, ROTATE_SLOTS_PARALLEL }

        internal override ModelObjectEnum Kind => ModelObjectEnum.BOLT_ARRAY;

        internal override void Map(Func<Point, Point> f)
        {
            FirstPosition = f(FirstPosition);
            SecondPosition = f(SecondPosition);
            Position = Position.Copy();
            StartPointOffset = new Offset { Dx = StartPointOffset.Dx, Dy = StartPointOffset.Dy, Dz = StartPointOffset.Dz };
            EndPointOffset = new Offset { Dx = EndPointOffset.Dx, Dy = EndPointOffset.Dy, Dz = EndPointOffset.Dz };
        }
    }

    public class BoltArray : BoltGroup
    {
        private List<double> distX = new List<double>();
        private List<double> distY = new List<double>();

        public void AddBoltDistX(double distance) { distX.Add(distance); }
        public void AddBoltDistY(double distance) { distY.Add(distance); }
        public int GetBoltDistXCount() => distX.Count;
        public int GetBoltDistYCount() => distY.Count;

        internal override void Map(Func<Point, Point> f)
        {
            base.Map(f);
            distX = new List<double>(distX);
            distY = new List<double>(distY);
        }

        public override bool Insert() => PartToBeBolted != null && distX.Count > 0 && base.Insert();
    }

    public abstract class BaseWeld : ModelObject
    {
        public enum WeldTypeEnum
        {
            WELD_TYPE_NONE, WELD_TYPE_EDGE_FLANGE, WELD_TYPE_SQUARE_GROOVE_SQUARE_BUTT, WELD_TYPE_BEVEL_GROOVE_SINGLE_V_BUTT,
            WELD_TYPE_BEVEL_GROOVE_SINGLE_BEVEL_BUTT, WELD_TYPE_SINGLE_V_BUTT_WITH_BROAD_ROOT_FACE, WELD_TYPE_SINGLE_BEVEL_BUTT_WITH_BROAD_ROOT_FACE,
            WELD_TYPE_U_GROOVE_SINGLE_U_BUTT, WELD_TYPE_J_GROOVE_J_BUTT, WELD_TYPE_BEVEL_BACKING, WELD_TYPE_FILLET,
            WELD_TYPE_PLUG, WELD_TYPE_SPOT, WELD_TYPE_SEAM, WELD_TYPE_SLOT, WELD_TYPE_FLARE_BEVEL_GROOVE, WELD_TYPE_FLARE_V_GROOVE,
            WELD_TYPE_CORNER_FLANGE, WELD_TYPE_PARTIAL_PENETRATION_SINGLE_BEVEL_BUTT_PLUS_FILLET, WELD_TYPE_PARTIAL_PENETRATION_SQUARE_GROOVE_PLUS_FILLET,
            WELD_TYPE_MELT_THROUGH, WELD_TYPE_STEEP_FLANKED_BEVEL_GROOVE_SINGLE_V_BUTT, WELD_TYPE_STEEP_FLANKED_BEVEL_GROOVE_SINGLE_BEVEL_BUTT,
            WELD_TYPE_EDGE, WELD_TYPE_ISO_SURFACING, WELD_TYPE_FOLD, WELD_TYPE_INCLINED
        }

        public ModelObject MainObject, SecondaryObject;
        public double SizeAbove, SizeBelow, AngleAbove, AngleBelow;
        public WeldTypeEnum TypeAbove, TypeBelow;
        public bool AroundWeld, ShopWeld;
        public string ReferenceText = string.Empty;

        internal override ModelObjectEnum Kind => ModelObjectEnum.WELD;

        public override bool Insert() => MainObject != null && SecondaryObject != null && base.Insert();
    }

    public class Weld : BaseWeld
    {
        public enum WeldPositionEnum { WELD_POSITION_PLUS_X, WELD_POSITION_MINUS_X, WELD_POSITION_PLUS_Y, WELD_POSITION_MINUS_Y, WELD_POSITION_PLUS_Z, WELD_POSITION_MINUS_Z }

        public WeldPositionEnum Position;
    }

    public class Polygon
    {
        public ArrayList Points = new ArrayList();
    }

    public class PolygonWeld : BaseWeld
    {
        public Polygon Polygon = new Polygon();

        internal override ModelObjectEnum Kind => ModelObjectEnum.POLYGON_WELD;

        internal override void Map(Func<Point, Point> f)
        {
            Polygon = new Polygon { Points = new ArrayList(Polygon.Points.Cast<Point>().Select(p => (object)f(p)).ToList()) };
        }
    }

    public class Plane
    {
        public Point Origin = new Point();
        public Vector AxisX = new Vector(1, 0, 0);
        public Vector AxisY = new Vector(0, 1, 0);
    }

    public class Fitting : ModelObject
    {
        public ModelObject Father;
        public Plane Plane = new Plane();

        internal override ModelObjectEnum Kind => ModelObjectEnum.FITTING;

        internal override void Map(Func<Point, Point> f)
        {
            Plane = new Plane { Origin = f(Plane.Origin), AxisX = MapVector(f, Plane.AxisX), AxisY = MapVector(f, Plane.AxisY) };
        }

        public override bool Insert() => Father != null && base.Insert();
    }

    public class BooleanPart : ModelObject
    {
        public enum BooleanTypeEnum { BOOLEAN_ADD, BOOLEAN_CUT, BOOLEAN_WELDPREP }

        public ModelObject Father;
        public Part OperativePart;
        public BooleanTypeEnum Type;

        internal override ModelObjectEnum Kind => ModelObjectEnum.BOOLEANPART;

        internal override void Map(Func<Point, Point> f)
        {
            OperativePart = (Part)OperativePart?.Copy(f);
        }

        public override bool Insert() => Father != null && OperativePart != null && base.Insert();
    }

    public class SurfaceTreatment : ModelObject
    {
        public enum SurfaceColorEnum { WHITE, RED, GREEN, BLUE, CYAN, YELLOW, MAGENTA }
        public enum SurfaceTypeEnum { CONCRETE_FINISH, SPECIAL_MIX, TILE_SURFACE, STEEL_FINISH, DIFFERENT_ON_BOTH_SIDES }

        public ModelObject Father;
        public Contour Polygon = new Contour();
        public Point StartPoint = new Point();
        public Point EndPoint = new Point();
        public Position Position = new Position();
        public string Name = string.Empty, Class = string.Empty, TypeName = string.Empty;
        public double Thickness;
        public SurfaceColorEnum Color;
        public SurfaceTypeEnum Type;
        public Material Material = new Material();

        internal override ModelObjectEnum Kind => ModelObjectEnum.SURFACE_TREATMENT;

        internal override void Map(Func<Point, Point> f)
        {
            Polygon = Polygon.Mapped(f);
            StartPoint = f(StartPoint);
            EndPoint = f(EndPoint);
            Position = Position.Copy();
        }

        public override bool Insert() => Father != null && base.Insert();
    }
}
