/*
 * Checks the connection rules against fixed millimetre values: AISC hole and slot sizes, bolt
 * templates read from connection attributes or their defaults, the markers for undefined values,
 * and the slope and orientation checks in Tools on beams placed in a TestModel. The bolt sizes are
 * whole sixteenths of an inch; for example, 22.225 mm is 14 × 1.5875. Data puts only the listed
 * attributes on a new Connection, so every other attribute stays undefined and falls back to its
 * default.
 */
using System;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using WelriVo;
using WelriVo.Common;
using WelriVo.Example;
using Xunit;

namespace PridaNix.Tests
{
    public class ConnectionRulesTests
    {
        /// <summary>
        /// A bolt without a slot reports its own hole size as the slot length, so hole and slot
        /// match for Standard and Oversize. For example, a 22.225 bolt gets a 23.8125 standard
        /// hole, one sixteenth (1.5875) larger.
        /// </summary>
        [Theory]
        [InlineData(AiscTables.HoleType.Standard, 22.225, 23.8125, 23.8125)]
        [InlineData(AiscTables.HoleType.Standard, 25.4, 28.575, 28.575)]
        [InlineData(AiscTables.HoleType.Oversize, 22.225, 26.9875, 26.9875)]
        [InlineData(AiscTables.HoleType.ShortSlot, 22.225, 23.8125, 28.575)]
        [InlineData(AiscTables.HoleType.LongSlot, 22.225, 23.8125, 55.5625)]
        [InlineData(AiscTables.HoleType.LongSlot, 31.75, 34.925, 79.375)]
        [InlineData(AiscTables.HoleType.LongSlotParallelToEdge, 22.225, 23.8125, 55.5625)]
        public void HoleSizesFollowAiscTableJ33(AiscTables.HoleType holeType, double bolt, double hole, double slot)
        {
            Assert.Equal(hole, AiscTables.GetHoleSize(holeType, bolt, out var slotLength), 6);
            Assert.Equal(slot, slotLength, 6);
        }

        // The plug-in's data as Tekla hands it over for a connection with these attributes (others undefined).
        private static ConnectionXData Data(params (string name, object value)[] attributes) =>
            Example.Data(TestModel.SetAttributes(new Connection(), attributes));

        /// <summary>
        /// These values match the first test. Adding the tolerance to the 22.225 bolt gives the
        /// holes: 22.225 + 1.5875 = 23.8125 and 22.225 + 4.7625 = 26.9875. SlottedHoleX is the slot
        /// length beyond the hole: 28.575 − 23.8125 = 4.7625 and 55.5625 − 23.8125 = 31.75.
        /// </summary>
        [Theory]
        [InlineData(AiscTables.HoleType.Standard, 31.75, 1.5875, 0.0)]
        [InlineData(AiscTables.HoleType.Oversize, 33.3375, 4.7625, 0.0)]
        [InlineData(AiscTables.HoleType.ShortSlot, 31.75, 1.5875, 4.7625)]
        [InlineData(AiscTables.HoleType.LongSlot, 31.75, 1.5875, 31.75)]
        public void BoltTemplateHolesAndEdgeDistancesFollowTheHoleType(AiscTables.HoleType holeType, double edge, double tolerance, double slot)
        {
            var bolts = Data().GetBoltTemplate(0, out var edgeDistance, out var spacing, false, holeType);

            Assert.Equal(edge, edgeDistance, 6);
            Assert.Equal(3 * 22.225, spacing, 6);
            Assert.Equal((22.225, "A325N"), (bolts.BoltSize, bolts.BoltStandard));
            Assert.Equal(tolerance, bolts.Tolerance, 6);
            Assert.Equal(slot, bolts.SlottedHoleX, 6);
            // When the fourth argument is false, Bolt is set only for standard holes.
            Assert.Equal(holeType == AiscTables.HoleType.Standard, bolts.Bolt);
        }

        [Fact]
        public void BoltTemplateTakesTheBeamsBoltAttributes()
        {
            var data = Data(("DF_B2_diameter", 25.4), ("DF_B2_EdgeDistance1", 40.0), ("DF_B2_SPACING", 90.0), ("DF_B2_Washer1", 1), ("DF_G1_Diameter", 19.05));

            // Index 1 reads the DF_B2_ attributes and index 2 the DF_G1_ ones. Passing true here
            // keeps Bolt set even with an oversize hole.
            var bolts = data.GetBoltTemplate(1, out var edge, out var spacing, true, AiscTables.HoleType.Oversize);
            var sideBolts = data.GetBoltTemplate(2, out var sideEdge, out var sideSpacing);

            Assert.Equal((25.4, 90.0, true, true), (bolts.BoltSize, spacing, bolts.Bolt, bolts.Washer1));
            // The given edge grows by half the hole's growth over the 28.575 standard hole of a
            // 25.4 bolt: 40 + 1.5875 = 41.5875.
            Assert.Equal(40.0 + 0.5 * (31.75 - 28.575), edge, 6);
            // DF_G1_ has no edge or spacing set, so these fall back to 28.575 and three diameters
            // (57.15), not to the DF_B2_ values.
            Assert.Equal((19.05, 28.575, 3 * 19.05), (sideBolts.BoltSize, sideEdge, sideSpacing));
        }

        [Fact]
        public void UndefinedAttributesTakeDefaults()
        {
            Assert.Equal(5, int.MinValue.ValueOrDefault(5));
            Assert.Equal(7, 7.ValueOrDefault(5));
            Assert.Equal(2.5, (-2147483648.0).ValueOrDefault(2.5));
            Assert.Equal("PL", "".ValueOrDefault("PL"));
            // int.MinValue, the same number as a double, and the empty string count as undefined;
            // zero does not.
            Assert.True(int.MinValue.IsDefault() && (-2147483648.0).IsDefault() && "".IsDefault() && !0.0.IsDefault());

            var parameters = Data(("DF_B1_C1", 20.0), ("DF_B1_M", 4), ("DF_B1_T8", 9.525)).GetParameters(0);
            Assert.Equal((20.0, 4, 4, 3, 50.8), (parameters.C1, parameters.M, parameters.MTop, parameters.P, parameters.C2));
            Assert.True(parameters.IsBridgePlateOn);
            Assert.False(parameters.IsShearPlateOn);
        }

        [Fact]
        public void SlopedBeamsAreTold()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            var level = model.AddBeam("W24X76", new Point(0, 0, 3600), new Point(6000, 0, 3600));
            var up = model.AddBeam("W24X76", new Point(0, 0, 3600), new Point(-6000, 0, 4200));
            var down = model.AddBeam("W24X76", new Point(0, 0, 3600), new Point(6000, 0, 3000));

            // The beam that rises 600 over 6000 makes the connection sloped, while the level beam
            // paired with itself does not. A level beam counts as upward; one falling 600 does
            // not.
            Assert.False(Tools.IsSlopedCnx(level, level, column, new Vector(1, 0, 0), 0, 0, 0));
            Assert.True(Tools.IsSlopedCnx(level, up, column, new Vector(1, 0, 0), 0, 0, 0));
            Assert.True(Tools.IsBeamSlopeUpward(level, column));
            Assert.True(Tools.IsBeamSlopeUpward(up, column));
            Assert.False(Tools.IsBeamSlopeUpward(down, column));
        }

        [Fact]
        public void ABeamSquareToARotatedColumnIsNormalToIt()
        {
            var model = new TestModel();
            var column = model.AddColumn("W14X90", 0, 0);
            column.Position.RotationOffset = 30;
            column.Modify();
            var angle = 120 * Math.PI / 180;
            // The beam runs at 120° in plan, the column's 30° rotation plus 90°, so it lies square
            // to one of the column's rotated axes; its end point is (−3000, 5196.15).
            var beam = model.AddBeam("W24X76", new Point(0, 0, 3600), new Point(6000 * Math.Cos(angle), 6000 * Math.Sin(angle), 3600));

            Assert.True(Tools.IsBeamNormaltoColumn(beam, column, new Vector(Math.Cos(angle), Math.Sin(angle), 0), 0, 0));
        }
    }
}
