using System;
using System.Text.Json.Nodes;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 00.99 the load's moment of inertia was always entered. The estimator came then: a
    /// file with an entered inertia keeps it (no estimator), one without gets the model's default
    /// estimator; the measured start takes the model's defaults. Parameters were still fields of
    /// the file itself at that version.
    /// </summary>
    public class MomentOfInertiaUpdateRule : SaveModelUpdateRule
    {
        public MomentOfInertiaUpdateRule()
            : base("00.99")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var defaults = new ProjectParameters();
            var estimator = GetDouble(file, nameof(ProjectParameters.LoadMomentOfInertia)) > 0
                ? MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator
                : defaults.EstimatorType;
            var changed = SetIfMissing(file, nameof(ProjectParameters.EstimatorType), estimator.ToString());
            changed |= SetIfMissing(file, nameof(ProjectParameters.MeasuredStartingTime), defaults.MeasuredStartingTime);
            changed |= SetIfMissing(file, nameof(ProjectParameters.MeasuredStartingType), defaults.MeasuredStartingType.ToString());
            return changed;
        }
    }

    /// <summary>
    /// Before 01.02 the on-period the thermal load is computed with was saved in percent; since
    /// then as a factor (0..1) like in the model.
    /// </summary>
    public class ThermalLoadPercentageUpdateRule : SaveModelUpdateRule
    {
        public ThermalLoadPercentageUpdateRule()
            : base("01.02")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var parameters = Section(file, nameof(ProjectFile.Parameters));
            var percent = GetDouble(parameters, nameof(ProjectParameters.OnPeriod));
            if (percent == null)
            {
                return false;
            }

            parameters[nameof(ProjectParameters.OnPeriod)] = percent.Value / 100;
            return true;
        }
    }

    /// <summary>
    /// Before 01.03 the supply voltage was saved in kV; since then in V.
    /// </summary>
    public class SupplyVoltageChangeRule : SaveModelUpdateRule
    {
        public SupplyVoltageChangeRule()
            : base("01.03")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var supply = Section(file, nameof(ProjectFile.Supply));
            var kiloVolt = GetDouble(supply, nameof(ProjectSupply.Voltage));
            if (kiloVolt == null)
            {
                return false;
            }

            supply[nameof(ProjectSupply.Voltage)] = Math.Round(kiloVolt.Value * 1000, 6);
            return true;
        }
    }

    /// <summary>
    /// Before 01.04 the ambient temperature was saved in kelvin; since then in °C.
    /// </summary>
    public class TemperatureScaleRule : SaveModelUpdateRule
    {
        private const double ZeroCelsiusInKelvin = 273.15;

        public TemperatureScaleRule()
            : base("01.04")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var environment = Section(file, nameof(ProjectFile.Environment));
            var kelvin = GetDouble(environment, nameof(ProjectEnvironment.Temperature));
            if (kelvin == null)
            {
                return false;
            }

            // Rounded, so 308.15 K gives 35 °C and not 34.99999999999997 °C.
            environment[nameof(ProjectEnvironment.Temperature)] = Math.Round(kelvin.Value - ZeroCelsiusInKelvin, 6);
            return true;
        }
    }

    /// <summary>
    /// Before 01.06 a current limit of 0 meant "no current limiting"; since then a flag says
    /// whether the limit is used, and a file without a limit gets the model's default limit.
    /// </summary>
    public class CalculationUpdateRule : SaveModelUpdateRule
    {
        public CalculationUpdateRule()
            : base("01.06")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var parameters = Section(file, nameof(ProjectFile.Parameters));
            if (parameters == null || Has(parameters, nameof(ProjectParameters.IsCurrentLimiting)))
            {
                return false;
            }

            var limit = GetDouble(parameters, nameof(ProjectParameters.CurrentLimit)) ?? 0;
            parameters[nameof(ProjectParameters.IsCurrentLimiting)] = limit > 0;
            if (limit <= 0)
            {
                parameters[nameof(ProjectParameters.CurrentLimit)] = new ProjectParameters().CurrentLimit;
            }

            return true;
        }
    }

    /// <summary>
    /// Since 01.15 the parameters are checked on input; values of older files outside the
    /// accepted ranges are clamped into them.
    /// </summary>
    public class PlausibilityUpdateRule : SaveModelUpdateRule
    {
        /// <summary>
        /// Accepted range of each parameter: starting voltage 20..100 % of the supply, ramp up to
        /// 360 s, current limit 1..8 times the rated current, 1..100 starts per hour (as the
        /// selection tab accepts), on-period 1..100 %, a supply current limit up to 10 times the
        /// rated current (0 = none), and no negative load values.
        /// </summary>
        private static readonly (string Name, double Min, double Max)[] Ranges =
        {
            (nameof(ProjectParameters.StartingVoltage), 0.2, 1),
            (nameof(ProjectParameters.RampTime), 0, 360),
            (nameof(ProjectParameters.CurrentLimit), 1, 8),
            (nameof(ProjectParameters.StartsPerHour), 1, 100),
            (nameof(ProjectParameters.OnPeriod), 0.01, 1),
            (nameof(ProjectParameters.RelStartingCurrentLimit), 0, 10),
            (nameof(ProjectParameters.LoadTorqueAtRatedSpeed), 0, double.MaxValue),
            (nameof(ProjectParameters.LoadMomentOfInertia), 0, double.MaxValue),
            (nameof(ProjectParameters.MeasuredStartingTime), 0, double.MaxValue)
        };

        public PlausibilityUpdateRule()
            : base("01.15")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var parameters = Section(file, nameof(ProjectFile.Parameters));
            var changed = false;
            foreach (var (name, min, max) in Ranges)
            {
                var value = GetDouble(parameters, name);
                if (value < min || value > max)
                {
                    parameters[name] = Math.Min(max, Math.Max(min, value.Value));
                    changed = true;
                }
            }

            return changed;
        }
    }

    /// <summary>
    /// Since 01.21 the starter can be chosen by a load class instead of the simulated start; older
    /// files simulate and have no load class.
    /// </summary>
    public class LoadClassSimulationUpdateRule : SaveModelUpdateRule
    {
        public LoadClassSimulationUpdateRule()
            : base("01.21")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var parameters = EnsureSection(file, nameof(ProjectFile.Parameters));
            var changed = SetIfMissing(parameters, nameof(ProjectParameters.IsSimulationBasedOnLoadClass), false);
            changed |= SetIfMissing(parameters, nameof(ProjectParameters.LoadClass), ReducedOverLoadClassType.None.ToString());
            return changed;
        }
    }
}
