/*
 * Groups the input elements shown for a motor: text fields for article number, manufacturer and
 * efficiency class, numeric fields for ratings, speed, inertia and starting torque, and a boolean
 * element for the catalog horsepower flag. Relative breakdown and pull-up torque are held as text,
 * not numbers.
 */
using STS_3RW.Helpers;
using STS_3RW.ViewAbstraction;


namespace Ralranor.Engine
{
    public struct MotorElement
    {
        public InputElement<string> ArticleNumber { get; set; }
        public InputElement<string> Manufacturer { get; set; }
        public InputElement<double> RatedCurrent { get; set; }
        public InputElement<double> RatedPower { get; set; }
        public InputElement<double> RatedTorque { get; set; }
        public InputElement<double> StartingCurrentFactor { get; set; }
        public InputElement<string> EfficiencyClass { get; set; }
        public InputElement<double> RatedSpeed { get; set; }
        public InputElement<double> MomentOfInertia { get; set; }
        public InputElement<double> RelStartingTorque { get; set; }
        public InputElement<string> RelBreakdownTorque { get; set; }
        public InputElement<string> RelPullupTorque { get; set; }
        public BooleanInputElement IsHpValueFromCatalog { get; set; }
    }
}
