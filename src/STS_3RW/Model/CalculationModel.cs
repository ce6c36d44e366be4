using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Presenter.Events;

namespace STS_3RW.Model
{
    /// <summary>
    /// The simulation: supply, site, motor, load and the soft starter's application parameters,
    /// and the start computed from them. Every change of them recomputes the
    /// start and raises <see cref="CalculationHappened"/>. Values are SI.
    /// </summary>
    public class CalculationModel
    {
        /// <summary>A start that has not ended this long after the ramp is impossible.</summary>
        public const double MaxStartTimeAfterRamp = 120;

        // Floor of the total inertia, so motor data without an inertia still give a finite acceleration.
        private const double MinimumInertia = 1e-4;

        private static readonly IReadOnlyList<SimulationPoint> NoPoints = new SimulationPoint[0];

        private Supply supply;
        private EnvironmentalCondition environmentalCondition;
        private Motor motor;
        private Load load;
        private double loadTorqueAtRatedSpeed;
        private double loadMomentOfInertia;
        private MomentOfInertiaEstimatorType estimatorType = MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad;
        private double measuredStartingTime = 5;
        private StartingTimeType measuredStartingType;
        private bool isSimulationBasedOnLoadClass;
        private ReducedOverLoadClassType loadClass;
        private double relStartingCurrentLimit;
        private double startingVoltage = 0.4;
        private double rampTime = 10;
        private bool isCurrentLimiting;
        private double currentLimit = 4;
        private double startsPerHour = 10;
        private double onPeriod = 0.3;

        // True while the load torque follows the motor's rated torque (a predefined load whose
        // torque the user has not set).
        private bool loadTorqueFollowsMotor = true;

        public CalculationModel(MetricSystem metric)
        {
            Metric = metric;
            supply = new Supply(metric);
            supply.PropertyChanged += OnConditionChanged;
            environmentalCondition = new EnvironmentalCondition(metric);
            environmentalCondition.PropertyChanged += OnConditionChanged;
            motor = Motor.EmptyMotor(metric);
            load = Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear);
            load.ChangeMetric(metric);
            Calculate();
        }

        public event EventHandler CalculationHappened;

        /// <summary>Raised when the selection switches between simulation (false) and load class (true).</summary>
        public event EventHandler<bool> SimulationTypeChanged;

        public MetricSystem Metric { get; }

        public Supply Supply
        {
            get => supply;
            set => ReplaceCondition(ref supply, value);
        }

        public EnvironmentalCondition EnvironmentalCondition
        {
            get => environmentalCondition;
            set => ReplaceCondition(ref environmentalCondition, value);
        }

        public Motor Motor => motor;

        public Load Load => load;

        /// <summary>Load torque at the motor's rated speed in Nm at the motor shaft.</summary>
        public double LoadTorqueAtRatedSpeed
        {
            get => loadTorqueAtRatedSpeed;
            set => SetParameter(ref loadTorqueAtRatedSpeed, Math.Max(0, value), () => loadTorqueFollowsMotor = false);
        }

        /// <summary>
        /// Load moment of inertia at the motor shaft. While an estimator is on, each calculation
        /// replaces it; entering a different value turns the estimator off.
        /// </summary>
        public double LoadMomentOfInertia
        {
            get => loadMomentOfInertia;
            set => SetParameter(ref loadMomentOfInertia, Math.Max(0, value),
                () => estimatorType = MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator);
        }

        public MomentOfInertiaEstimatorType EstimatorType
        {
            get => estimatorType;
            set => SetParameter(ref estimatorType, value);
        }

        public double MeasuredStartingTime
        {
            get => measuredStartingTime;
            set => SetParameter(ref measuredStartingTime, Math.Max(0, value));
        }

        public StartingTimeType MeasuredStartingType
        {
            get => measuredStartingType;
            set => SetParameter(ref measuredStartingType, value);
        }

        /// <summary>True: starters are chosen by <see cref="LoadClass"/>, not by the simulated start.</summary>
        public bool IsSimulationBasedOnLoadClass
        {
            get => isSimulationBasedOnLoadClass;
            set
            {
                if (SetParameter(ref isSimulationBasedOnLoadClass, value))
                {
                    InvokeSimulationTypeChangedHandlers(value);
                }
            }
        }

        public ReducedOverLoadClassType LoadClass
        {
            get => loadClass;
            set => SetParameter(ref loadClass, value);
        }

        /// <summary>Starting current the supply allows over the motor's rated current; 0 = no limit.</summary>
        public double RelStartingCurrentLimit
        {
            get => relStartingCurrentLimit;
            set => SetParameter(ref relStartingCurrentLimit, Math.Max(0, value));
        }

        /// <summary>Voltage at the start of the ramp as a factor of the supply voltage.</summary>
        public double StartingVoltage
        {
            get => startingVoltage;
            set => SetParameter(ref startingVoltage, Math.Min(1, Math.Max(0, value)));
        }

        public double RampTime
        {
            get => rampTime;
            set => SetParameter(ref rampTime, Math.Max(0, value));
        }

        public bool IsCurrentLimiting
        {
            get => isCurrentLimiting;
            set => SetParameter(ref isCurrentLimiting, value);
        }

        /// <summary>Current limit over the motor's rated current.</summary>
        public double CurrentLimit
        {
            get => currentLimit;
            set => SetParameter(ref currentLimit, Math.Max(0, value));
        }

        public double StartsPerHour
        {
            get => startsPerHour;
            set => SetParameter(ref startsPerHour, Math.Max(0, value));
        }

        /// <summary>Share of the cycle the motor runs.</summary>
        public double OnPeriod
        {
            get => onPeriod;
            set => SetParameter(ref onPeriod, Math.Min(1, Math.Max(0, value)));
        }

        /// <summary>
        /// Soft start torque over rated torque, Ma/Mn × StartingVoltage²; setting it sets the starting voltage.
        /// </summary>
        public double RelStartingTorque
        {
            get => motor.RelStartingTorque * startingVoltage * startingVoltage;
            set
            {
                if (motor.RelStartingTorque > 0)
                {
                    StartingVoltage = Math.Sqrt(Math.Max(0, value) / motor.RelStartingTorque);
                }
            }
        }

        public IReadOnlyList<SimulationPoint> SoftStartCurve { get; private set; }

        public IReadOnlyList<SimulationPoint> DolCurve { get; private set; }

        public IReadOnlyList<SimulationPoint> LoadCurve { get; private set; }

        /// <summary>Duration of the soft start in s, 0 when it is impossible.</summary>
        public double RealStartingTime { get; private set; }

        public double DolStartingTime { get; private set; }

        public double StartingCurrent { get; private set; }

        public double DolStartingCurrent { get; private set; }

        public bool IsStartPossible { get; private set; }

        public IList<NotificationMessage> Messages { get; private set; }

        private double TotalInertia => Math.Max(MinimumInertia, motor.MomentOfInertia + loadMomentOfInertia);

        private double LoadGearRatio => load.GearRatio > 0 ? load.GearRatio : 1;

        /// <summary>A load torque that follows the motor takes the new motor's rated torque.</summary>
        public void SetMotor(Motor newMotor)
        {
            motor = newMotor;
            if (loadTorqueFollowsMotor)
            {
                loadTorqueAtRatedSpeed = DefaultLoadTorque();
            }

            Calculate();
        }

        /// <summary>
        /// A custom load brings its torque and inertia, referred to the motor shaft through the
        /// gear ratio; a predefined load's torque follows the motor's rated torque.
        /// </summary>
        public void SetLoad(Load newLoad)
        {
            load = newLoad;
            if (load.IsCustom)
            {
                loadTorqueFollowsMotor = false;
                loadTorqueAtRatedSpeed = load.AbsTorqueAtRatedSpeed / LoadGearRatio;
                loadMomentOfInertia = load.MomentOfInertia / (LoadGearRatio * LoadGearRatio);
            }
            else
            {
                loadTorqueFollowsMotor = true;
                loadTorqueAtRatedSpeed = DefaultLoadTorque();
            }

            Calculate();
        }

        /// <summary>
        /// Sets the ramp time so the soft start takes the given time, as far as a ramp can. False
        /// when no ramp gives a finished start; the ramp is then left as it is.
        /// </summary>
        public bool SetRealStartingTime(double seconds)
        {
            var simulator = CreateSimulator();
            if (simulator == null || seconds <= 0)
            {
                return false;
            }

            var endSpeed = simulator.EndSpeed(1);
            if (double.IsNaN(endSpeed))
            {
                return false;
            }

            var inertia = TotalInertia;
            double StartingTimeWithRamp(double ramp)
            {
                var run = RunSoftStart(simulator, inertia, ramp, endSpeed);
                return run.IsFinished ? run.Time : double.PositiveInfinity;
            }

            double low = 0;
            double high = Math.Max(1, seconds);
            var fastest = StartingTimeWithRamp(low);
            if (double.IsPositiveInfinity(fastest))
            {
                return false;
            }

            if (fastest >= seconds)
            {
                RampTime = 0;
                return true;
            }

            while (StartingTimeWithRamp(high) < seconds && high < 1000)
            {
                low = high;
                high *= 2;
            }

            RampTime = Math.Round(StartSimulator.Bisect(low, high, 30, middle => StartingTimeWithRamp(middle) < seconds), 2);
            return true;
        }

        /// <summary>Lets the data quality follow each calculation.</summary>
        public void PublishSimulationDetailsForDataQuality(object sender, EventArgs e)
        {
            EventAggregator.Instance.Publish(new SimulationHappened(this));
        }

        public void InvokeSimulationTypeChangedHandlers(bool value)
        {
            SimulationTypeChanged?.Invoke(this, value);
        }

        /// <summary>An empty motor gives empty results and no message.</summary>
        private void Calculate()
        {
            var messages = new List<NotificationMessage>();
            ClearResults();
            var simulator = CreateSimulator();
            if (simulator != null)
            {
                if (estimatorType != MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator)
                {
                    loadMomentOfInertia = EstimateLoadMomentOfInertia(simulator, out var isEstimated);
                    if (!isEstimated)
                    {
                        messages.Add(Message(NotificationType.Warning, "Simulation_InertiaEstimationNotPossible_Warning"));
                    }
                }

                Simulate(simulator, messages);
            }

            Messages = messages;
            CalculationHappened?.Invoke(this, EventArgs.Empty);
        }

        private void Simulate(StartSimulator simulator, List<NotificationMessage> messages)
        {
            LoadCurve = Enumerable.Range(0, 21)
                .Select(i => simulator.SynchronousSpeed * i / 20)
                .Concat(new[] { simulator.RatedSpeed })
                .OrderBy(n => n)
                .Select(n => new SimulationPoint { Speed = n, Torque = simulator.LoadTorque(n) })
                .ToList();

            // A motor whose torque balances the load only below its breakdown speed (or nowhere)
            // hangs there even at full voltage; the runs still give the curves up to that point.
            var operatingSpeed = simulator.OperatingSpeed(1);
            var runsUp = !double.IsNaN(operatingSpeed) && operatingSpeed >= simulator.BreakdownSpeed;
            var endSpeed = double.IsNaN(operatingSpeed) ? simulator.SynchronousSpeed : simulator.EndSpeedAt(operatingSpeed);
            if (!runsUp)
            {
                messages.Add(Message(NotificationType.Error, "Simulation_StartNotPossible_Stall_Error"));
            }
            else if (operatingSpeed < simulator.RatedSpeed - 0.05 * (simulator.SynchronousSpeed - simulator.RatedSpeed))
            {
                messages.Add(Message(NotificationType.Warning, "Simulation_MotorOverloaded_Warning"));
            }

            var inertia = TotalInertia;
            var dol = simulator.Run(new StartRun(), inertia, t => 1, 1, 0, endSpeed, MaxStartTimeAfterRamp);
            DolCurve = dol.Points;
            DolStartingCurrent = dol.MaxCurrent;
            DolStartingTime = runsUp && dol.IsFinished ? dol.Time : 0;

            var soft = RunSoftStart(simulator, inertia, rampTime, endSpeed);
            SoftStartCurve = soft.Points;
            StartingCurrent = soft.MaxCurrent;
            IsStartPossible = runsUp && soft.IsFinished;
            RealStartingTime = IsStartPossible ? soft.Time : 0;
            var error = soft.Outcome switch
            {
                StartOutcome.Stalled => "Simulation_StartNotPossible_Stall_Error",
                StartOutcome.StalledAtCurrentLimit => "Simulation_StartNotPossible_CurrentLimit_Error",
                StartOutcome.TooLong => "Simulation_StartNotPossible_TooLong_Error",
                _ => null
            };
            if (runsUp && error != null)
            {
                messages.Add(Message(NotificationType.Error, error));
            }
        }

        private StartRun RunSoftStart(StartSimulator simulator, double inertia, double ramp, double endSpeed)
        {
            var u0 = startingVoltage;
            Func<double, double> voltage = ramp > 0
                ? t => Math.Min(1, u0 + (1 - u0) * t / ramp)
                : t => 1;
            var limit = isCurrentLimiting ? currentLimit * motor.RatedCurrent : 0;
            return simulator.Run(new StartRun(), inertia, voltage, 1, limit, endSpeed, ramp + MaxStartTimeAfterRamp);
        }

        /// <summary>
        /// The load's moment of inertia by the estimator: the load type's inertia factor times the
        /// motor's inertia (a custom load's own inertia), or the inertia for which the measured
        /// start takes the measured time; otherwise the current value.
        /// </summary>
        private double EstimateLoadMomentOfInertia(StartSimulator simulator, out bool isEstimated)
        {
            isEstimated = true;
            switch (estimatorType)
            {
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad:
                    return load.IsCustom
                        ? load.MomentOfInertia / (LoadGearRatio * LoadGearRatio)
                        : load.InertiaFactor * motor.MomentOfInertia;
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime:
                    return EstimateFromStartingTime(simulator, out isEstimated);
                default:
                    return loadMomentOfInertia;
            }
        }

        /// <summary>
        /// With a constant voltage the starting time is proportional to the total inertia, so one
        /// start with a reference inertia inverts the measured time exactly. Star-delta runs up in
        /// star (1/√3 of the voltage) to its operating point, then in delta.
        /// </summary>
        private double EstimateFromStartingTime(StartSimulator simulator, out bool isEstimated)
        {
            isEstimated = false;
            if (measuredStartingTime <= 0)
            {
                return loadMomentOfInertia;
            }

            var operatingSpeed = simulator.OperatingSpeed(1);
            if (double.IsNaN(operatingSpeed) || operatingSpeed < simulator.BreakdownSpeed)
            {
                return loadMomentOfInertia;
            }

            var endSpeed = simulator.EndSpeedAt(operatingSpeed);
            var referenceInertia = Math.Max(MinimumInertia, motor.MomentOfInertia);
            var run = new StartRun();
            if (measuredStartingType == StartingTimeType.SD)
            {
                var starVoltage = 1 / Math.Sqrt(3);
                var starEndSpeed = Math.Min(endSpeed, simulator.EndSpeed(starVoltage));
                if (double.IsNaN(starEndSpeed))
                {
                    return loadMomentOfInertia;
                }

                run = simulator.Run(run, referenceInertia, t => starVoltage, starVoltage, 0, starEndSpeed, MaxStartTimeAfterRamp);
                if (!run.IsFinished)
                {
                    return loadMomentOfInertia;
                }
            }

            run = simulator.Run(run, referenceInertia, t => 1, 1, 0, endSpeed, run.Time + MaxStartTimeAfterRamp);
            if (!run.IsFinished || run.Time <= 0)
            {
                return loadMomentOfInertia;
            }

            // A measured time shorter than the motor's own start gives no load inertia.
            var estimate = measuredStartingTime / run.Time * referenceInertia - motor.MomentOfInertia;
            isEstimated = estimate >= 0;
            return Math.Max(0, estimate);
        }

        /// <summary>Null when the motor is empty or lacks the data a start needs.</summary>
        private StartSimulator CreateSimulator()
        {
            if (motor.IsEmpty || motor.SynchronousSpeed <= 0 || motor.EffectiveRatedTorque <= 0 || motor.RatedCurrent <= 0)
            {
                return null;
            }

            var ratedSpeed = motor.RelRatedSpeed * motor.SynchronousSpeed;
            var torque = loadTorqueAtRatedSpeed;
            var currentLoad = load;
            return new StartSimulator(motor, n => torque * currentLoad.RelTorqueAt(n / ratedSpeed));
        }

        private double DefaultLoadTorque()
        {
            return load.LoadType == LoadType.None ? 0 : motor.EffectiveRatedTorque;
        }

        private void ClearResults()
        {
            SoftStartCurve = NoPoints;
            DolCurve = NoPoints;
            LoadCurve = NoPoints;
            RealStartingTime = 0;
            DolStartingTime = 0;
            StartingCurrent = 0;
            DolStartingCurrent = 0;
            IsStartPossible = true;
        }

        /// <summary>Sets a parameter and recalculates when it changed; onChange runs before the calculation.</summary>
        private bool SetParameter<T>(ref T field, T value, Action onChange = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            onChange?.Invoke();
            Calculate();
            return true;
        }

        private static NotificationMessage Message(NotificationType type, string id)
        {
            return new NotificationMessage(type, LocalizationHelper.GetString(id));
        }

        /// <summary>Replacing the supply or site, and each change of its values, recalculates.</summary>
        private void ReplaceCondition<T>(ref T condition, T value)
            where T : INotifyPropertyChanged
        {
            condition.PropertyChanged -= OnConditionChanged;
            condition = value;
            condition.PropertyChanged += OnConditionChanged;
            Calculate();
        }

        private void OnConditionChanged(object sender, PropertyChangedEventArgs e)
        {
            Calculate();
        }
    }
}
