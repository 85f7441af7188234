using RalriVan.ImportModel;
using Xunit;

namespace PridaNix.Tests
{
    public class ImportRulesTests
    {
        [Theory]
        [InlineData("Inches", 25.4)]
        [InlineData("feet", 304.8)]
        [InlineData("Foot", 304.8)]
        [InlineData("cm", 10.0)]
        [InlineData("Decimeter", 100.0)]
        [InlineData("Millimeters", 1.0)]
        [InlineData("Meters", 1000.0)]
        public void UnitNamesBecomeMillimetreFactors(string units, double factor)
        {
            var globalData = new GlobalData { UnitsLength = units, BoltGrade = "A325N" };

            Assert.Equal(factor, globalData.SetDimFactorAndDefaultGrades(), 6);
            Assert.Equal(factor, GlobalData.DimFactor, 6);
            Assert.Equal("A325N", GlobalData.DefaultBoltGrade);
        }
    }
}
