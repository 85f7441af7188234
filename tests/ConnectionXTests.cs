/*
 * Exercises the connection plug-in on a live model: each test adds a column and beams through
 * TestModel, inserts a connection with named attributes, runs it and inspects only what that run
 * added. Run records the IDs of all objects before running and keeps the objects whose IDs are new
 * afterwards. Parts and Bolts then filter that difference by part name or by the part a bolt array
 * bolts. Tests that need another joint in the same model place a new column further along X, so
 * earlier parts never mix with the new ones. Assertions count parts by name and compare profile
 * and material strings, bolt counts and solid extents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalriVan;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using WelriVo;
using WelriVo.Common;
using WelriVo.Example;
using Xunit;

namespace PridaNix.Tests
{
    public class ConnectionXTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh model folder and
        /// its own column from the constructor.
        /// </summary>
        private readonly TestModel model = new TestModel();
        private readonly Beam column;

        public ConnectionXTests()
        {
            // The column stands at the origin from Z 0 to 4000, the height AddColumn always uses.
            column = model.AddColumn("W14X90", 0, 0);
        }

        /// <summary>
        /// Every beam starts on the column axis at Z 3600 and ends at (x, y). rise lifts only the
        /// far end, so a nonzero rise gives a sloped beam. For example, Beam(6000, 0) runs along +X
        /// and Beam(0, -6000, 0, "W16X40") is a side beam along -Y.
        /// </summary>
        private Beam Beam(double x, double y, double rise = 0, string profile = "W24X76") =>
            model.AddBeam(profile, new Point(0, 0, 3600), new Point(x, y, 3600 + rise));

        /// <summary>
        /// The column parameter hides the field, so callers can pass a different column. The code
        /// is always X1.
        /// </summary>
        private Connection Connection(Beam column, IEnumerable<Beam> beams, params (string name, object value)[] attributes) =>
            model.AddConnection(column, "X1", beams, attributes);

        // Runs the plug-in as the example does and returns what it created.
        private List<ModelObject> Run(Connection connection, bool built = true)
        {
            // The IDs are taken before the run so the result leaves out objects from earlier runs
            // in the same model.
            var before = All().Select(o => o.Identifier.ID).ToList();
            // built is the success value the run must report. A mismatch fails the test before any
            // comparison of objects.
            Assert.Equal(built, Example.Run(connection));
            return All().Where(o => !before.Contains(o.Identifier.ID)).ToList();
        }

        private List<ModelObject> All() => model.Objects<ModelObject>();

        /// <summary>
        /// The name must match exactly. Any Part type passes, so beams, contour plates and bent
        /// plates are all included.
        /// </summary>
        private static List<Part> Parts(IEnumerable<ModelObject> created, string name) => created.OfType<Part>().Where(p => p.Name == name).ToList();

        // The bolt counts of the bolt arrays that bolt the given parts.
        private static List<int> Bolts(IEnumerable<ModelObject> created, IEnumerable<Part> parts) =>
            created.OfType<BoltArray>().Where(b => parts.Any(p => p.Identifier.ID == b.PartToBeBolted.Identifier.ID))
                .Select(b => b.GetBoltDistXCount() * b.GetBoltDistYCount()).ToList();

        // Runs a connection of the given type on a new column and two W24X76 beams that rise by rise away from it.
        private List<ModelObject> TwoSided(int type, double rise, params (string name, object value)[] attributes)
        {
            // Objects<Beam> also counts columns, so the offset grows with every member added. With
            // only the constructor's column the count is 1 and x is 20000. After one TwoSided call
            // it is 4 and x is 80000.
            var x = model.Objects<Beam>().Count * 20000.0;
            var c = model.AddColumn("W14X90", x, 0);
            // One beam leaves the column towards +X and the other towards -X, and both far ends
            // rise by rise.
            var beams = new[] { 6000.0, -6000.0 }.Select(dx => model.AddBeam("W24X76", new Point(x, 0, 3600), new Point(x + dx, 0, 3600 + rise)));
            // The connection type comes first, followed by the caller's attributes, in one array.
            return Run(model.AddConnection(c, "X1", beams.ToList(), new[] { ("DF_Conn_Type", (object)type) }.Concat(attributes).ToArray()));
        }

        [Fact]
        public void R8ConnectionWithSideBeamsBuildsPlatesFromTheAttributes()
        {
            // Two W24X76 beams lie on the X axis and two W16X40 side beams lie on the Y axis.
            var beams = new[] { Beam(6000, 0), Beam(0, -6000, 0, "W16X40"), Beam(-6000, 0), Beam(0, 6000, 0, "W16X40") };
            var created = Run(Connection(column, beams, ("DF_Conn_Type", 0), ("DF_B1_T1", 31.75), ("B1_T1MtlGrade", "A36"),
                ("DF_B1_M", 3), ("DF_B1_P", 4), ("DF_B1_B", 2), ("DF_B1_T4", 22.225), ("b1_t4name", "TP")));

            var coverPlates = Parts(created, "COVER PLATE");
            Assert.Equal(2, coverPlates.Count);
            Assert.All(coverPlates, p => Assert.Equal(("PL31.75", "A36"), (p.Profile.ProfileString, p.Material.MaterialString)));
            var topPlates = Parts(created, "TP");
            Assert.Equal(2, topPlates.Count);
            Assert.All(topPlates, p => Assert.Equal("PL22.225", p.Profile.ProfileString));
            // The expected counts 2, 2, 7, 7 match DF_B1_B and DF_B1_M plus DF_B1_P (3 + 4). They
            // are sorted so that the order of creation does not matter.
            Assert.Equal(new[] { 2, 2, 3 + 4, 3 + 4 }, Bolts(created, topPlates).OrderBy(c => c));
            Assert.Equal(4, Parts(created, "SHEAR TAB").Count);
            // Compares the set of members that received fittings with the IDs of the two W16X40
            // side beams.
            Assert.Subset(new HashSet<int>(created.OfType<Fitting>().Select(f => f.Father.Identifier.ID)), new HashSet<int> { beams[1].Identifier.ID, beams[3].Identifier.ID });
        }

        [Theory]
        [InlineData(1, 2, 2)]
        [InlineData(2, 2, 2)]
        public void R3ConnectionsBuildTopAndBottomPlatesAndShearTabs(int type, int fusePlates, int shearTabs)
        {
            // Uses one beam along +X. Both data rows set the same plate thickness, grade and
            // DF_B1_M.
            var created = Run(Connection(column, new[] { Beam(6000, 0) }, ("DF_Conn_Type", type), ("DF_B1_T2", 25.4), ("R3_B1_T2MtlGrade", "A588"), ("DF_B1_M", 3)));

            var plates = Parts(created, "FUSE PLATE");
            Assert.Equal(fusePlates, plates.Count);
            Assert.All(plates, p => Assert.Equal(("PL25.4", "A588"), (p.Profile.ProfileString, p.Material.MaterialString)));
            Assert.All(Bolts(created, plates), count => Assert.Equal(3, count));
            Assert.Equal(2, Parts(created, "COVER PLATE").Count);
            // Both rows pass 2, so the single beam is expected to get exactly one shear tab.
            Assert.Equal(shearTabs - 1, Parts(created, "SHEAR TAB").Count);
            Assert.Empty(Parts(created, "CONT PLATE"));
        }

        [Fact]
        public void RoofCapReplacesTheTopContinuationPlates()
        {
            var created = Run(Connection(column, new[] { Beam(6000, 0), Beam(0, -6000, 0, "W16X40") }, ("DF_Conn_Type", 0), ("DF_Roof_Cap", 1), ("DF_B1_T6", 15.875)));
            // A second column at X 20000 with one beam and no roof cap gives a count to compare
            // against.
            var withoutCap = Run(Connection(model.AddColumn("W14X90", 20000, 0),
                new[] { model.AddBeam("W24X76", new Point(20000, 0, 3600), new Point(26000, 0, 3600)) }, ("DF_Conn_Type", 0)));

            // The cap is the only contour plate named CONT PLATE. Its thickness comes from
            // DF_B1_T6.
            var cap = Assert.Single(created.OfType<ContourPlate>(), p => p.Name == "CONT PLATE");
            Assert.Equal("PL15.875", cap.Profile.ProfileString);
            // The side beam's shear tab reaches up to the cap plate.
            Assert.Contains(Parts(created, "SHEAR TAB"), p => Math.Abs(p.GetSolid().MaximumPoint.Z - cap.GetSolid().MinimumPoint.Z) < 0.01);
            // With the cap, two CONT PLATE beams remain. The joint without it has four.
            Assert.Equal(2, Parts(created, "CONT PLATE").OfType<Beam>().Count());
            Assert.Equal(4, Parts(withoutCap, "CONT PLATE").OfType<Beam>().Count());
            // Exactly one fitting cuts the column itself.
            Assert.Single(created.OfType<Fitting>(), f => f.Father.Identifier.ID == column.Identifier.ID);
        }

        [Fact]
        public void OptionsChangeTheParts()
        {
            // Every variant uses connection type 0 and differs only in rise and attributes.
            List<ModelObject> Build(double rise, params (string name, object value)[] attributes) => TwoSided(0, rise, attributes);

            var plain = Build(0);
            var differentTop = Build(0, ("DF_DiffTopMPB", 1), ("DF_B1_BTop", 3), ("DF_B2_BTop", 3));
            // Keeps only top plate bolt arrays with fewer than 5 bolts. With DF_B1_BTop and
            // DF_B2_BTop set to 3, four arrays of 3 are expected.
            Assert.Equal(new[] { 3, 3, 3, 3 }, Bolts(differentTop, Parts(differentTop, "TOP PLATE")).Where(c => c < 5));
            var erectionAid = Build(0, ("DF_ErectionAid", 1));
            // The erection aid option adds exactly eight bolt arrays to the plain joint.
            Assert.Equal(plain.OfType<BoltArray>().Count() + 8, erectionAid.OfType<BoltArray>().Count());
            var sloped = Build(600);
            // A rise of 600 on both beams doubles the number of continuation plates.
            Assert.Equal(2 * Parts(plain, "CONT PLATE").Count, Parts(sloped, "CONT PLATE").Count);
            var bent = Build(600, ("DF_Bent_Ext_Plate", 1));
            Assert.Equal(4, bent.OfType<BentPlate>().Count());
            // Plate extensions from both ends that meet leave no notch between them.
            var extended = Build(0, ("DF_B1_P", 5), ("DF_B2_P", 2), ("DF_B1_LExtLeft", 380.0), ("DF_B2_LExtLeft", 400.0), ("DF_B1_WExtLeft", 50.0), ("DF_B2_WExtLeft", 50.0));
            // The meeting extensions form a single CONT PLATE whose outline has four points.
            Assert.Equal(4, Assert.Single(extended.OfType<ContourPlate>(), p => p.Name == "CONT PLATE").Contour.ContourPoints.Count);
        }

        [Fact]
        public void R3ConnectionsPlaceTheSecondBeamsPlatesByItsOwnDimensions()
        {
            // Sloped: the second beam's thicker plate moves the cover plates' top and bottom edges alike.
            var thin = Parts(TwoSided(1, 600, ("DF_Roof_Cap", 0), ("DF_B2_T2", 19.05)), "COVER PLATE").Select(p => p.GetSolid()).ToList();
            var thick = Parts(TwoSided(1, 600, ("DF_Roof_Cap", 0), ("DF_B2_T2", 31.75)), "COVER PLATE").Select(p => p.GetSolid()).ToList();
            // rise is how much higher the top edge sits with the thicker DF_B2_T2. The next check
            // requires the bottom edge to drop by the same amount, to six decimals.
            var rise = thick.Max(s => s.MaximumPoint.Z) - thin.Max(s => s.MaximumPoint.Z);
            Assert.True(rise > 0);
            Assert.Equal(rise, thin.Min(s => s.MinimumPoint.Z) - thick.Min(s => s.MinimumPoint.Z), 6);

            // Roof cap: the cap plate and its bolts sit as far from the column on the second beam's side as on the first's.
            var x0 = model.Objects<Beam>().Count * 20000.0;
            // x0 equals the X that TwoSided computes for this column, because nothing is added to
            // the model in between.
            var created = TwoSided(1, 0, ("DF_Roof_Cap", 1), ("DF_B2_C3", 19.05));
            // The highest fuse plate is taken to be the cap.
            var cap = Parts(created, "FUSE PLATE").OrderBy(p => p.GetSolid().MaximumPoint.Z).Last();
            // The cap must reach equally far to either side of the column axis.
            Assert.Equal(cap.GetSolid().MaximumPoint.X - x0, x0 - cap.GetSolid().MinimumPoint.X, 6);
            var boltX = created.OfType<BoltArray>().Where(b => b.PartToBeBolted.Identifier.ID == cap.Identifier.ID)
                .SelectMany(b => new[] { b.FirstPosition.X - x0, b.SecondPosition.X - x0 }).ToList();
            // The bolt end positions must also be symmetric about the column axis.
            Assert.Equal(boltX.Max(), -boltX.Min(), 6);
        }

        [Fact]
        public void PlatesFollowHowTheTwoBeamsFacesMeet()
        {
            // Flanges at different levels: each beam's continuation plates take its own size.
            var beams = new[] { Beam(6000, 0), model.AddBeam("W24X76", new Point(0, 0, 3400), new Point(-6000, 0, 3400)) };
            // The second beam lies 200 lower, at Z 3400, and only its DF_B2_C4 is set to 152.4.
            var plates = Parts(Run(Connection(column, beams, ("DF_Conn_Type", 0), ("DF_Roof_Cap", 0), ("DF_B2_C4", 152.4))), "CONT PLATE");
            Assert.Equal(8, plates.Count);
            // A plate whose midpoint X is positive is on the first beam's side and keeps
            // PL12.7*101.6. A plate on the -X side takes 152.4 from DF_B2_C4.
            Assert.All(plates, p => Assert.Equal(p.GetSolid().MinimumPoint.X + p.GetSolid().MaximumPoint.X > 0 ? "PL12.7*101.6" : "PL12.7*152.4", p.Profile.ProfileString));

            // One straight sloped line through the column keeps its roof cap: a fuse plate across the column.
            var c = model.AddColumn("W14X90", 20000, 0);
            // One beam rises from 3600 to 4200 towards +X and the other falls to 3000 towards -X,
            // so both lie on one straight slope.
            beams = new[] { model.AddBeam("W24X76", new Point(20000, 0, 3600), new Point(26000, 0, 4200)), model.AddBeam("W24X76", new Point(20000, 0, 3600), new Point(14000, 0, 3000)) };
            var fusePlates = Parts(Run(Connection(c, beams, ("DF_Conn_Type", 1), ("DF_Roof_Cap", 1))), "FUSE PLATE");
            // A fuse plate reaching more than 200 beyond the column axis on both sides counts as
            // crossing the column.
            Assert.Contains(fusePlates, p => p.GetSolid().MinimumPoint.X < 20000 - 200 && p.GetSolid().MaximumPoint.X > 20000 + 200);
        }

        [Fact]
        public void SecondariesAreSortedBySide()
        {
            var right = Beam(6000, 0);
            var left = Beam(-6000, 0);
            var side = Beam(0, -6000, 0, "W16X40");
            // Both connections sit on the same column. The second run's difference still holds
            // only its own objects.
            var inOrder = Run(Connection(column, new[] { right, left, side }, ("DF_Conn_Type", 0)));
            var shuffled = Run(Connection(column, new[] { right, side, left }, ("DF_Conn_Type", 0)));

            // Describes a part by its name and solid extents, and any other object by its type
            // name. Sorting the two lists lets them be compared regardless of creation order and
            // IDs.
            string Shape(ModelObject o) => o is Part p ? $"{p.Name} {p.GetSolid().MinimumPoint} {p.GetSolid().MaximumPoint}" : o.GetType().Name;
            Assert.Equal(inOrder.Select(Shape).OrderBy(s => s), shuffled.Select(Shape).OrderBy(s => s));
            Assert.Equal(3, Parts(inOrder, "SHEAR TAB").Count);
        }

        [Fact]
        public void ConnectionWithoutMainBeamBuildsNothing()
        {
            // The only secondary is a W16X40 side beam along -Y.
            var connection = Connection(column, new[] { Beam(0, -6000, 0, "W16X40") }, ("DF_Conn_Type", 0));
            // Builds the plug-in directly so its false result can be checked without Run's
            // assertion.
            var plugin = new ConnectionX(Example.Data(connection)) { Primary = column.Identifier, Secondaries = { connection.GetSecondaryObjects().Cast<Beam>().Single().Identifier } };
            var before = All().Count;

            Assert.False(plugin.Run());
            // A failed run adds no objects to the model.
            Assert.Equal(before, All().Count);
        }

        [Fact]
        public void ConnectionsTheImportSetAreBuiltWithTheFilesValues()
        {
            // The path climbs from the test assembly's folder to a sample model folder in the
            // source tree.
            var sample = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "../../../../002_RalriVan/example/model");
            var folder = Directory.CreateDirectory(Path.Combine(model.Folder, "imported")).FullName;
            File.Copy(Path.Combine(sample, "model.txt"), Path.Combine(folder, "model.txt"));
            // TEKLA_MODEL now names the folder holding the copied model.txt.
            Environment.SetEnvironmentVariable("TEKLA_MODEL", folder);
            new ImportTool().ImportFile(Path.Combine(sample, "PridaNix.xml"), out _);

            // The sample import is expected to yield exactly two connections.
            Assert.Equal(2, model.Objects<Connection>().Count);
            foreach (var connection in model.Objects<Connection>())
            {
                var created = Run(connection);
                Assert.All(Parts(created, "COVER PLATE"), p => Assert.Equal(("PL25.4", "A572-50"), (p.Profile.ProfileString, p.Material.MaterialString)));
                Assert.All(Parts(created, "TOP PLATE"), p => Assert.Equal("PL12.7", p.Profile.ProfileString));
                Assert.All(Parts(created, "CONT PLATE"), p => Assert.Equal(("PL12.7*38.1", "A36"), (p.Profile.ProfileString, p.Material.MaterialString)));
                // Each connection needs at least one bolt array with size 22.225 and standard
                // A325N.
                Assert.Contains(created.OfType<BoltArray>(), b => Math.Abs(b.BoltSize - 22.225) < 1e-6 && b.BoltStandard == "A325N");
                Assert.NotEmpty(Parts(created, "BRIDGE PLATE"));
            }
        }
    }
}
