using System;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW
{
    /// <summary>
    /// A load as the load list shows it: values in the load's unit system.
    /// </summary>
    public class ViewLoad
    {
        private readonly Load load;

        public ViewLoad(Load load)
        {
            this.load = load;
        }

        public string Designation => load.DisplayName;

        public double RatedPower => Math.Round(Shown(load.RatedPower, Quantity.Power), 2);

        public double RatedSpeed => Math.Round(load.RatedSpeed, 0);

        public double AbsTorqueAtRatedSpeed => Math.Round(Shown(load.AbsTorqueAtRatedSpeed, Quantity.Torque), 1);

        public double MomentOfInertia => Math.Round(Shown(load.MomentOfInertia, Quantity.MomentOfInertia), 4);

        /// <summary>Localized name of the curve type.</summary>
        public string CurveType => LocalizationHelper.GetString("LoadCurveType_" + load.CurveType + "_Description");

        private double Shown(double si, Quantity quantity)
        {
            return UnitConverter.ToDisplay(si, quantity, load.Metric);
        }
    }
}
