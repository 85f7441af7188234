// Stand-in for Tekla Structures' Tekla.Structures.Datatype: a length in millimetres.
using System;

namespace Tekla.Structures.Datatype
{
    public struct Distance
    {
        public double Millimeters;

        public Distance(double millimeters) { Millimeters = millimeters; }

        public string ToString(IFormatProvider provider) => Millimeters.ToString(provider);

        public override string ToString() => Millimeters.ToString();
    }
}
