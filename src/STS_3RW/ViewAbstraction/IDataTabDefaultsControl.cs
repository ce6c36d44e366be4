using System.Collections.Generic;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The data tab of the application defaults form: default supply, environment, load type and
    /// motor selection type, per unit system. IsSI decides which unit system's fields the
    /// supply and environment members reach.
    /// </summary>
    public interface IDataTabDefaultsControl
    {
        DataTabDefaultsControlPresenter Presenter { get; set; }

        void UpdateTemperatureOptions(string unit, IEnumerable<KeyValuePair<string, string>> values);

        void UpdateAltitudeOptions(string unit, IEnumerable<KeyValuePair<string, string>> values);

        void UpdateFrequencyOptions(string unit, IEnumerable<KeyValuePair<string, string>> values);

        void UpdateVoltageOptions(string unit, IEnumerable<KeyValuePair<string, string>> values);

        void UpdateLoadTypeOptions(IEnumerable<KeyValuePair<string, string>> values);

        string Temperature { get; set; }

        string Altitude { get; set; }

        string Frequency { get; set; }

        string Voltage { get; set; }

        /// <summary>Id string of the default load.</summary>
        string LoadType { get; set; }

        /// <summary>True when the motor is chosen automatically by rated current, not rated power.</summary>
        bool IsRatedCurrentSelection { get; set; }

        bool IsSI { get; set; }
    }
}
