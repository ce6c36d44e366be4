using System;
using System.Linq.Expressions;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Asks for the smallest motor whose rated power (or rated current) is at least ratedValue,
    /// for the model's supply and the given number of poles. motorSelected gets the motor, or
    /// null when no motor is large enough.
    /// </summary>
    public class SelectMotorAutomaticCommandData
    {
        public SelectMotorAutomaticCommandData(CalculationModel model, double ratedValue, bool isRatedCurrent, Action<Motor> motorSelected)
        {
            Model = model;
            RatedValue = ratedValue;
            IsRatedCurrent = isRatedCurrent;
            MotorSelected = motorSelected;
            NumberOfPoles = model != null && model.Motor != null && model.Motor.NumberOfPoles > 0 ? model.Motor.NumberOfPoles : 4;
        }

        public CalculationModel Model { get; }

        /// <summary>
        /// Requested rated power in kW, or rated current in A when IsRatedCurrent.
        /// </summary>
        public double RatedValue { get; }

        public bool IsRatedCurrent { get; }

        public Action<Motor> MotorSelected { get; }

        /// <summary>
        /// Poles of the motor looked for; the model motor's poles unless the data tab asks for
        /// other ones (the empty motor does not carry the user's choice).
        /// </summary>
        public int NumberOfPoles { get; set; }
    }

    /// <summary>
    /// Chooses a motor by rating: the catalogue first, then the custom motors. When both have
    /// none large enough, the answer is null.
    /// </summary>
    public class SelectMotorAutomaticCommand : ICommand<SelectMotorAutomaticCommandData>
    {
        private readonly ISiemensMotorRepository siemensRepository;
        private readonly ICustomMotorRepository customRepository;

        public SelectMotorAutomaticCommand(ISiemensMotorRepository siemens, ICustomMotorRepository custom)
        {
            siemensRepository = siemens;
            // The custom repository is null on platforms without custom motors.
            customRepository = custom;
        }

        public void Execute(SelectMotorAutomaticCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            ArgumentHelper.IsArgumentNull(data.Model);

            Motor motor = null;
            if (data.RatedValue > 0)
            {
                var metric = data.Model.Metric;
                var voltage = data.Model.Supply.Voltage;
                var frequency = data.Model.Supply.Frequency;
                Expression<Func<Motor, double>> selector = data.IsRatedCurrent
                    ? m => m.RatedCurrent
                    : m => m.RatedPower;

                motor = siemensRepository?.GetSuitableMotor(metric, voltage, frequency, data.NumberOfPoles, data.RatedValue, selector)
                    ?? customRepository?.GetSuitableMotor(metric, voltage, frequency, data.NumberOfPoles, data.RatedValue, selector);
                if (motor != null)
                {
                    motor.Metric = metric;
                }
            }

            data.MotorSelected?.Invoke(motor);
        }
    }
}
