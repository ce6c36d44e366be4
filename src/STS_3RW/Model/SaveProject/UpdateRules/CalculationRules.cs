using System;
using System.Text.Json.Nodes;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 00.99 the load's inertia was always entered: a file with one gets no estimator.
    /// Parameters were still fields of the file itself then.
    /// </summary>
    public class MomentOfInertiaUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "00.99";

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
    /// Before 01.02 the on-period was saved in percent.
    /// </summary>
    public class ThermalLoadPercentageUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.02";

        public override bool Apply(JsonObject file)
        {
            return ConvertNumber(file, nameof(ProjectFile.Parameters), nameof(ProjectParameters.OnPeriod), percent => percent / 100);
        }
    }

    /// <summary>
    /// Before 01.03 the supply voltage was saved in kV.
    /// </summary>
    public class SupplyVoltageChangeRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.03";

        public override bool Apply(JsonObject file)
        {
            return ConvertNumber(file, nameof(ProjectFile.Supply), nameof(ProjectSupply.Voltage), kiloVolt => kiloVolt * 1000);
        }
    }

    /// <summary>
    /// Before 01.04 the ambient temperature was saved in kelvin.
    /// </summary>
    public class TemperatureScaleRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.04";

        public override bool Apply(JsonObject file)
        {
            return ConvertNumber(file, nameof(ProjectFile.Environment), nameof(ProjectEnvironment.Temperature), kelvin => kelvin - 273.15);
        }
    }

    /// <summary>
    /// Before 01.06 a current limit of 0 meant "no current limiting"; since then a flag says so.
    /// </summary>
    public class CalculationUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.06";

        public override bool Apply(JsonObject file)
        {
            var parameters = Section(file, nameof(ProjectFile.Parameters));
            var limit = GetDouble(parameters, nameof(ProjectParameters.CurrentLimit)) ?? 0;
            if (!SetIfMissing(parameters, nameof(ProjectParameters.IsCurrentLimiting), limit > 0))
            {
                return false;
            }

            if (limit <= 0)
            {
                parameters[nameof(ProjectParameters.CurrentLimit)] = new ProjectParameters().CurrentLimit;
            }

            return true;
        }
    }

    /// <summary>
    /// Since 01.15 the parameters are checked on input; older values are clamped into range.
    /// </summary>
    public class PlausibilityUpdateRule : SaveModelUpdateRule
    {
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

        public override string SaveVersion => "01.15";

        public override bool Apply(JsonObject file)
        {
            var parameters = Section(file, nameof(ProjectFile.Parameters));
            var changed = false;
            foreach (var (name, min, max) in Ranges)
            {
                var value = GetDouble(parameters, name);
                if (value < min || value > max)
                {
                    parameters[name] = Math.Clamp(value.Value, min, max);
                    changed = true;
                }
            }

            return changed;
        }
    }

    /// <summary>
    /// Since 01.21 the starter can be chosen by a load class; older files simulate.
    /// </summary>
    public class LoadClassSimulationUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.21";

        public override bool Apply(JsonObject file)
        {
            var parameters = Section(file, nameof(ProjectFile.Parameters));
            var changed = SetIfMissing(parameters, nameof(ProjectParameters.IsSimulationBasedOnLoadClass), false);
            changed |= SetIfMissing(parameters, nameof(ProjectParameters.LoadClass), ReducedOverLoadClassType.None.ToString());
            return changed;
        }
    }
}
