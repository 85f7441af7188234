using System;
using WelriVo.Common;
using Xunit;

namespace PridaNix.Tests
{
    public class ConnectionRulesTests
    {
        [Theory]
        [InlineData(AiscTables.HoleType.Standard, 22.225, 23.8125, 23.8125)]
        [InlineData(AiscTables.HoleType.Standard, 25.4, 28.575, 28.575)]
        [InlineData(AiscTables.HoleType.Oversize, 22.225, 26.9875, 26.9875)]
        [InlineData(AiscTables.HoleType.ShortSlot, 22.225, 23.8125, 28.575)]
        [InlineData(AiscTables.HoleType.LongSlot, 22.225, 23.8125, 55.5625)]
        [InlineData(AiscTables.HoleType.LongSlot, 31.75, 34.925, 79.375)]
        public void HoleSizesFollowAiscTableJ33(AiscTables.HoleType holeType, double bolt, double hole, double slot)
        {
            Assert.Equal(hole, AiscTables.GetHoleSize(holeType, bolt, out var slotLength), 6);
            Assert.Equal(slot, slotLength, 6);
        }

        [Fact]
        public void HoleSizeOfASlotParallelToTheEdgeIsNotInTheTable()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => AiscTables.GetHoleSize(AiscTables.HoleType.LongSlotParallelToEdge, 22.225, out _));
        }
    }
}
