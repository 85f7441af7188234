/*
 * Checks the rules that turn imported design data into connection attributes: unit names become
 * millimetre factors, option strings become numeric codes, and nested XML groups are read into
 * beam objects. Each test builds its input object or a temporary file directly and reads the
 * result back, without any model.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RalriVan;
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

            // The factor is returned and also stored in the static GlobalData.DimFactor, along
            // with the default bolt grade taken from BoltGrade. These values persist for the rest
            // of the process.
            Assert.Equal(factor, globalData.SetDimFactorAndDefaultGrades(), 6);
            Assert.Equal(factor, GlobalData.DimFactor, 6);
            Assert.Equal("A325N", GlobalData.DefaultBoltGrade);
        }

        [Theory]
        [InlineData("R8", 0)]
        [InlineData("R3", 1)]
        [InlineData("R3Narrow", 2)]
        public void ConnectionOptionBecomesConnectionType(string option, int type)
        {
            var attributes = new AttributeSet();

            // R8 maps to 0, R3 to 1 and R3Narrow to 2.
            new Members().SetAttributes(attributes, new GlobalData { R8_R3Opt = option });

            Assert.Equal(type, attributes.GetValue("DF_Conn_Type"));
        }

        [Theory]
        [InlineData("Top", 0)]
        [InlineData("Bottom", 1)]
        [InlineData("Both", 2)]
        public void PlateShiftBecomesItsNumber(string shift, int number)
        {
            var attributes = new AttributeSet();

            // The prefix "DF_B2_" becomes the start of the attribute name, giving
            // DF_B2_PlateShift.
            new PlateThickDims().SetAttributes(attributes, "DF_B2_", new GlobalData { PlateShift = shift }, "W18X50");

            Assert.Equal(number, attributes.GetValue("DF_B2_PlateShift"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadBeamReadsTheNestedGroupsOfEachBeam(bool withoutWhitespace)
        {
            var path = Path.GetTempFileName();
            var xml = "<PridaNix>\n  <PridaNixComponent>\n    <Members>\n      <ID>C7</ID>\n    </Members>\n"
                + "    <Beam>\n      <BeamSize>W24X76</BeamSize>\n      <Welds>\n        <W2HB>0.375</W2HB>\n      </Welds>\n"
                + "      <Bolts>\n        <BoltGrade>A490</BoltGrade>\n        <P>3</P>\n      </Bolts>\n    </Beam>\n"
                + "    <Beam>\n      <BeamSize>W18X50</BeamSize>\n      <ShearTabDims>\n        <S2>12</S2>\n      </ShearTabDims>\n    </Beam>\n"
                + "  </PridaNixComponent>\n</PridaNix>\n";
            // The second row removes all whitespace between tags, so reading must not depend on
            // the file's formatting.
            File.WriteAllText(path, withoutWhitespace ? Regex.Replace(xml, @">\s+<", "><") : xml);
            var file = new XmlImportFile();

            file.ImportFile(path);

            var beams = file.Components.Single().Beams;
            Assert.Equal("C7", file.Components[0].Members.ID);
            Assert.Equal(new[] { "W24X76", "W18X50" }, beams.Select(b => b.BeamSize));
            // The values are compared exactly as written in the file, with no unit factor applied.
            Assert.Equal((0.375, "A490", 3, 12.0), (beams[0].Welds.W2HB, beams[0].Bolts.BoltGrade, beams[0].Bolts.P, beams[1].ShearTabDims.S2));
        }
    }
}
