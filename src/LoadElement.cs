/*
 * Groups the input elements that describe a load: its designation and curve type as text, and its
 * rated speed, power, torque and inertia as numbers.
 */
using STS_3RW.Helpers;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine
{
    public struct LoadElement
    {
        public InputElement<string> Designation { get; set; }

        public InputElement<double> RatedSpeed { get; set; }

        public InputElement<double> RatedPower { get; set; }

        public InputElement<double> AbsTorqueAtRatedSpeed { get; set; }

        public InputElement<double> MomentOfInertia { get; set; }

        public InputElement<string> CurveType { get; set; }
    }
}
