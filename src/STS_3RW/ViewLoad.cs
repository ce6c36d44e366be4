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
        public ViewLoad(Load load)
        {
            ArgumentHelper.IsArgumentNull(load);
            Load = load;
        }

        /// <summary>The load shown.</summary>
        public Load Load { get; }

        public string Designation => Load.DisplayName;

        /// <summary>Rated power in kW or hp.</summary>
        public double RatedPower => Math.Round(Shown(Load.RatedPower, Quantity.Power), 2);

        /// <summary>Rated speed in rpm.</summary>
        public double RatedSpeed => Math.Round(Load.RatedSpeed, 0);

        /// <summary>Torque at rated speed in Nm or lb ft.</summary>
        public double AbsTorqueAtRatedSpeed => Math.Round(Shown(Load.AbsTorqueAtRatedSpeed, Quantity.Torque), 1);

        /// <summary>Moment of inertia in kgm² or lb ft².</summary>
        public double MomentOfInertia => Math.Round(Shown(Load.MomentOfInertia, Quantity.MomentOfInertia), 4);

        /// <summary>Localized name of the curve type.</summary>
        public string CurveType => LocalizationHelper.GetString("LoadCurveType_" + Load.CurveType + "_Description");

        private double Shown(double si, Quantity quantity)
        {
            return UnitConverter.ToDisplay(si, quantity, Load.Metric);
        }
    }
}
