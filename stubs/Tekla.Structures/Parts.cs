// Stand-in for Tekla Structures' parts (Tekla.Structures.Model): beams and columns with profile, material and
// position; the profile's dimensions come from the catalog file profiles.txt beside this assembly.
using System;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Profile
    {
        public string ProfileString = string.Empty;
    }

    public class Material
    {
        public string MaterialString = string.Empty;
    }

    public class Position
    {
        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }
        public enum RotationEnum { FRONT, TOP, BACK, BELOW }
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }

        public PlaneEnum Plane = PlaneEnum.MIDDLE;
        public double PlaneOffset;
        public RotationEnum Rotation = RotationEnum.FRONT;
        public double RotationOffset;
        public DepthEnum Depth = DepthEnum.MIDDLE;
        public double DepthOffset;

        internal Position Copy() => (Position)MemberwiseClone();
    }

    public abstract class Part : ModelObject
    {
        public string Name = string.Empty;
        public string Class = string.Empty;
        public string Finish = string.Empty;
        public Profile Profile = new Profile();
        public Material Material = new Material();
        public Position Position = new Position();

        internal override void Map(Func<Point, Point> f)
        {
            Profile = new Profile { ProfileString = Profile.ProfileString };
            Material = new Material { MaterialString = Material.MaterialString };
            Position = Position.Copy();
        }

        // The part as the model holds it, in global coordinates: the stored one once inserted.
        internal Part Global() =>
            Store.Objects.TryGetValue(Identifier.ID, out var stored) && stored is Part part ? part : (Part)Copy(Store.Plane.ToParent);

        internal virtual Solid Shape() => throw new NotSupportedException();

        internal virtual CoordinateSystem GlobalSystem() => new CoordinateSystem();

        public Solid GetSolid() => Global().Shape();

        /// <summary>
        /// This stub ignores the creation type and returns the same solid for every type, unlike
        /// Tekla Structures, where the type chooses which cuts and fittings the solid includes.
        /// </summary>
        public Solid GetSolid(Solid.SolidCreationTypeEnum type) => GetSolid();

        // The part's coordinate system in the current work plane.
        public CoordinateSystem GetCoordinateSystem()
        {
            var system = Global().GlobalSystem();
            return new CoordinateSystem(Store.Plane.ToLocal(system.Origin), MapVector(Store.Plane.ToLocal, system.AxisX), MapVector(Store.Plane.ToLocal, system.AxisY));
        }

        public override bool GetReportProperty(string name, ref double value)
        {
            if (name.StartsWith("PROFILE."))
                return ProfileCatalog.Get(Profile.ProfileString, name.Substring(8), ref value);
            return base.GetReportProperty(name, ref value);
        }

        public override bool GetReportProperty(string name, ref string value)
        {
            // Only PROFILE, MATERIAL and NAME are answered from the part in this stub, and any
            // other name falls back to user properties. Tekla Structures reports many more
            // built-in string properties of a part.
            switch (name)
            {
                case "PROFILE": value = Profile.ProfileString; return true;
                case "MATERIAL": value = Material.MaterialString; return true;
                case "NAME": value = Name; return true;
            }
            return base.GetReportProperty(name, ref value);
        }
    }

    public class Beam : Part
    {
        public enum BeamTypeEnum { BEAM, PANEL, SLAB, STRIP_FOOTING, COLUMN }

        public Point StartPoint = new Point();
        public Point EndPoint = new Point();
        public BeamTypeEnum Type { get; private set; }

        public Beam() : this(BeamTypeEnum.BEAM) { }
        public Beam(BeamTypeEnum type) { Type = type; }

        internal override ModelObjectEnum Kind => ModelObjectEnum.BEAM;

        internal override void Map(Func<Point, Point> f)
        {
            base.Map(f);
            StartPoint = f(StartPoint);
            EndPoint = f(EndPoint);
        }

        internal override Solid Shape() => Solid.Member(this);

        // Points held in global coordinates: AxisX from start to end (the member's length), AxisY the unit height direction.
        internal override CoordinateSystem GlobalSystem()
        {
            var x = new Vector(EndPoint - StartPoint).GetNormal();
            var y = Math.Abs(x.Z) > 0.999999 ? new Vector(1, 0, 0) : new Vector(new Vector(0, 0, 1) - x * x.Z).GetNormal();
            var angle = ((int)Position.Rotation * 90 + Position.RotationOffset) * Math.PI / 180;
            return new CoordinateSystem(StartPoint, new Vector(EndPoint - StartPoint), y * Math.Cos(angle) + x.Cross(y) * Math.Sin(angle));
        }
    }
}
