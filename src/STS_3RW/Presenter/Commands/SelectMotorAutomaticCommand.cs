using System;
using System.Linq.Expressions;
using STS_3RW.Data;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Asks for the smallest motor whose rated power in kW (or rated current in A) is at least
    /// RatedValue, for the model's supply; MotorSelected gets null when none is large enough.
    /// </summary>
    public record SelectMotorAutomaticCommandData(CalculationModel Model, double RatedValue, bool IsRatedCurrent, Action<Motor> MotorSelected)
    {
        /// <summary>The data tab sets the chosen poles, which the empty motor does not carry.</summary>
        public int NumberOfPoles { get; init; } = 4;
    }

    /// <summary>
    /// Chooses a motor by rating: the catalogue first, then the custom motors.
    /// </summary>
    public class SelectMotorAutomaticCommand : ICommand<SelectMotorAutomaticCommandData>
    {
        private readonly ISiemensMotorRepository siemensRepository;
        private readonly ICustomMotorRepository customRepository;

        public SelectMotorAutomaticCommand(ISiemensMotorRepository siemens, ICustomMotorRepository custom)
        {
            siemensRepository = siemens;
            // Null on platforms without custom motors.
            customRepository = custom;
        }

        public void Execute(SelectMotorAutomaticCommandData data)
        {
            var metric = data.Model.Metric;
            var voltage = data.Model.Supply.Voltage;
            var frequency = data.Model.Supply.Frequency;
            Expression<Func<Motor, double>> selector = data.IsRatedCurrent
                ? m => m.RatedCurrent
                : m => m.RatedPower;

            var motor = siemensRepository.GetSuitableMotor(metric, voltage, frequency, data.NumberOfPoles, data.RatedValue, selector)
                ?? customRepository?.GetSuitableMotor(metric, voltage, frequency, data.NumberOfPoles, data.RatedValue, selector);
            if (motor != null)
            {
                motor.Metric = metric;
            }

            data.MotorSelected(motor);
        }
    }
}
