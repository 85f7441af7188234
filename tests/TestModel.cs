using System;
using System.IO;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace PridaNix.Tests
{
    // A new, empty model folder opened as the model of Tekla Structures, with helpers that add members to it.
    internal class TestModel
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pridanix-" + Guid.NewGuid().ToString("N"));
        public readonly Model Model;

        public TestModel()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("TEKLA_MODEL", Folder);
            Model = new Model();
        }

        public Beam AddMember(Beam.BeamTypeEnum type, string profile, Point start, Point end, string userField4 = "DF")
        {
            var beam = new Beam(type) { StartPoint = start, EndPoint = end };
            beam.Profile.ProfileString = profile;
            beam.Material.MaterialString = "A992";
            beam.SetUserProperty("USER_FIELD_4", userField4);
            beam.Insert();
            return beam;
        }

        public Beam AddColumn(string profile, double x, double y) =>
            AddMember(Beam.BeamTypeEnum.COLUMN, profile, new Point(x, y, 0), new Point(x, y, 4000));

        public Beam AddBeam(string profile, Point start, Point end) => AddMember(Beam.BeamTypeEnum.BEAM, profile, start, end);
    }
}
