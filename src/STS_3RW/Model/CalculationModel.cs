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
    /// and the start computed from them (DESIGN.md section 5). Every parameter change recomputes
    /// the start and raises <see cref="CalculationHappened"/>; changes of Supply and
    /// EnvironmentalCondition do too. Values are SI; Metric only says how they are shown.
    /// </summary>
    public class CalculationModel
    {
        /// <summary>
        /// A start that has not ended this long after the voltage reached its final value is
        /// reported as impossible.
        /// </summary>
        public const double MaxStartTimeAfterRamp = 120;

        /// <summary>
        /// Floor of the total inertia, so motor data without an inertia still give a finite
        /// acceleration.
        /// </summary>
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
        private StartingTimeType measuredStartingType = StartingTimeType.DOL;
        private bool isSimulationBasedOnLoadClass;
        private ReducedOverLoadClassType loadClass = ReducedOverLoadClassType.None;
        private double relStartingCurrentLimit;
        private double startingVoltage = 0.4;
        private double rampTime = 10;
        private bool isCurrentLimiting;
        private double currentLimit = 4;
        private double startsPerHour = 10;
        private double onPeriod = 0.3;

        /// <summary>
        /// True while the load torque is the default that follows the motor's rated torque (a
        /// predefined load whose torque the user has not set).
        /// </summary>
        private bool loadTorqueFollowsMotor = true;

        /// <summary>
        /// A simulation with the built-in supply and site of the unit system, the empty motor and
        /// the linear load.
        /// </summary>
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

        /// <summary>
        /// Raised after every calculation.
        /// </summary>
        public event EventHandler CalculationHappened;

        /// <summary>
        /// Raised when the selection switches between simulation and load class (true = load
        /// class).
        /// </summary>
        public event EventHandler<bool> SimulationTypeChanged;

        public MetricSystem Metric { get; }

        /// <summary>
        /// The mains supply; replacing it, or changing one of its values, recalculates.
        /// </summary>
        public Supply Supply
        {
            get => supply;
            set
            {
                supply.PropertyChanged -= OnConditionChanged;
                supply = value ?? new Supply(Metric);
                supply.PropertyChanged += OnConditionChanged;
                Calculate();
            }
        }

        /// <summary>
        /// The site; replacing it, or changing one of its values, recalculates.
        /// </summary>
        public EnvironmentalCondition EnvironmentalCondition
        {
            get => environmentalCondition;
            set
            {
                environmentalCondition.PropertyChanged -= OnConditionChanged;
                environmentalCondition = value ?? new EnvironmentalCondition(Metric);
                environmentalCondition.PropertyChanged += OnConditionChanged;
                Calculate();
            }
        }

        /// <summary>
        /// The motor (the empty motor until one is chosen); setting it is <see cref="SetMotor"/>.
        /// </summary>
        public Motor Motor
        {
            get => motor;
            set => SetMotor(value);
        }

        /// <summary>
        /// The load; setting it is <see cref="SetLoad"/>.
        /// </summary>
        public Load Load
        {
            get => load;
            set => SetLoad(value);
        }

        /// <summary>
        /// Load torque at the motor's rated speed in Nm at the motor shaft.
        /// </summary>
        public double LoadTorqueAtRatedSpeed
        {
            get => loadTorqueAtRatedSpeed;
            set
            {
                if (SetParameter(ref loadTorqueAtRatedSpeed, Math.Max(0, value)))
                {
                    loadTorqueFollowsMotor = false;
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Load moment of inertia in kgm² referred to the motor shaft. While an estimator is on,
        /// each calculation replaces it with the estimate; entering a different value turns the
        /// estimator off, since the user then knows the inertia.
        /// </summary>
        public double LoadMomentOfInertia
        {
            get => loadMomentOfInertia;
            set
            {
                if (SetParameter(ref loadMomentOfInertia, Math.Max(0, value)))
                {
                    estimatorType = MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator;
                    Calculate();
                }
            }
        }

        public MomentOfInertiaEstimatorType EstimatorType
        {
            get => estimatorType;
            set
            {
                if (estimatorType != value)
                {
                    estimatorType = value;
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Measured starting time in s for <see cref="MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime"/>.
        /// </summary>
        public double MeasuredStartingTime
        {
            get => measuredStartingTime;
            set
            {
                if (SetParameter(ref measuredStartingTime, Math.Max(0, value)))
                {
                    Calculate();
                }
            }
        }

        /// <summary>
        /// How the measured start was made (direct on line or star-delta).
        /// </summary>
        public StartingTimeType MeasuredStartingType
        {
            get => measuredStartingType;
            set
            {
                if (measuredStartingType != value)
                {
                    measuredStartingType = value;
                    Calculate();
                }
            }
        }

        /// <summary>
        /// True: starters are chosen by <see cref="LoadClass"/> rather than by the simulated
        /// start. A change raises <see cref="SimulationTypeChanged"/>.
        /// </summary>
        public bool IsSimulationBasedOnLoadClass
        {
            get => isSimulationBasedOnLoadClass;
            set
            {
                if (isSimulationBasedOnLoadClass != value)
                {
                    isSimulationBasedOnLoadClass = value;
                    Calculate();
                    InvokeSimulationTypeChangedHandlers(value);
                }
            }
        }

        public ReducedOverLoadClassType LoadClass
        {
            get => loadClass;
            set
            {
                if (loadClass != value)
                {
                    loadClass = value;
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Starting current the supply allows, as a factor of the motor's rated current; 0 = no
        /// limit.
        /// </summary>
        public double RelStartingCurrentLimit
        {
            get => relStartingCurrentLimit;
            set
            {
                if (SetParameter(ref relStartingCurrentLimit, Math.Max(0, value)))
                {
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Voltage at the start of the ramp as a factor of the supply voltage (0..1).
        /// </summary>
        public double StartingVoltage
        {
            get => startingVoltage;
            set
            {
                if (SetParameter(ref startingVoltage, Math.Min(1, Math.Max(0, value))))
                {
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Time in s the voltage takes from the starting voltage to full voltage.
        /// </summary>
        public double RampTime
        {
            get => rampTime;
            set
            {
                if (SetParameter(ref rampTime, Math.Max(0, value)))
                {
                    Calculate();
                }
            }
        }

        public bool IsCurrentLimiting
        {
            get => isCurrentLimiting;
            set
            {
                if (isCurrentLimiting != value)
                {
                    isCurrentLimiting = value;
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Current limit as a factor of the motor's rated current, used while
        /// <see cref="IsCurrentLimiting"/>.
        /// </summary>
        public double CurrentLimit
        {
            get => currentLimit;
            set
            {
                if (SetParameter(ref currentLimit, Math.Max(0, value)))
                {
                    Calculate();
                }
            }
        }

        public double StartsPerHour
        {
            get => startsPerHour;
            set
            {
                if (SetParameter(ref startsPerHour, Math.Max(0, value)))
                {
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Share of the cycle the motor runs (0..1).
        /// </summary>
        public double OnPeriod
        {
            get => onPeriod;
            set
            {
                if (SetParameter(ref onPeriod, Math.Min(1, Math.Max(0, value))))
                {
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Starting torque of the soft start over rated torque: Ma/Mn × StartingVoltage². Setting
        /// it sets the starting voltage that gives it.
        /// </summary>
        public double RelStartingTorque
        {
            get => (motor?.RelStartingTorque ?? 0) * startingVoltage * startingVoltage;
            set
            {
                var motorStartingTorque = motor?.RelStartingTorque ?? 0;
                if (motorStartingTorque > 0)
                {
                    StartingVoltage = Math.Sqrt(Math.Max(0, value) / motorStartingTorque);
                }
            }
        }

        /// <summary>
        /// Total moment of inertia at the motor shaft in kgm² (motor + load) used by the last
        /// calculation.
        /// </summary>
        public double TotalMomentOfInertia => (motor?.MomentOfInertia ?? 0) + loadMomentOfInertia;

        /// <summary>Soft start: motor torque and current over speed and time.</summary>
        public IReadOnlyList<SimulationPoint> SoftStartCurve { get; private set; } = NoPoints;

        /// <summary>Direct-on-line start: motor torque and current over speed and time.</summary>
        public IReadOnlyList<SimulationPoint> DolCurve { get; private set; } = NoPoints;

        /// <summary>Load torque over speed from standstill to synchronous speed.</summary>
        public IReadOnlyList<SimulationPoint> LoadCurve { get; private set; } = NoPoints;

        /// <summary>Duration of the soft start in s (0 when it is impossible).</summary>
        public double RealStartingTime { get; private set; }

        /// <summary>Duration of the direct-on-line start in s (0 when it is impossible).</summary>
        public double DolStartingTime { get; private set; }

        /// <summary>Highest current of the soft start in A.</summary>
        public double StartingCurrent { get; private set; }

        /// <summary>Highest current of the direct-on-line start in A.</summary>
        public double DolStartingCurrent { get; private set; }

        /// <summary>False when the soft start stalls or does not end in time.</summary>
        public bool IsStartPossible { get; private set; } = true;

        /// <summary>What the last calculation found worth telling (stall, overload, ...).</summary>
        public IList<NotificationMessage> Messages { get; private set; } = new List<NotificationMessage>();

        /// <summary>
        /// Sets the motor (null = the empty motor). A load torque that follows the motor takes the
        /// new motor's rated torque.
        /// </summary>
        public void SetMotor(Motor newMotor)
        {
            motor = newMotor ?? Motor.EmptyMotor(Metric);
            if (loadTorqueFollowsMotor)
            {
                loadTorqueAtRatedSpeed = DefaultLoadTorque();
            }

            Calculate();
        }

        /// <summary>
        /// Sets the load (null = the linear load). A custom load brings its torque and inertia,
        /// referred to the motor shaft through the gear ratio; a predefined load's torque follows
        /// the motor's rated torque (none for the no-load type).
        /// </summary>
        public void SetLoad(Load newLoad)
        {
            load = newLoad ?? Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear);
            if (load.IsCustom)
            {
                var gearRatio = load.GearRatio > 0 ? load.GearRatio : 1;
                loadTorqueFollowsMotor = false;
                loadTorqueAtRatedSpeed = load.AbsTorqueAtRatedSpeed / gearRatio;
                loadMomentOfInertia = load.MomentOfInertia / (gearRatio * gearRatio);
            }
            else
            {
                loadTorqueFollowsMotor = true;
                loadTorqueAtRatedSpeed = DefaultLoadTorque();
            }

            Calculate();
        }

        /// <summary>
        /// Sets the ramp time so the soft start takes the given time, as far as the ramp can do
        /// it (a start shorter than with no ramp gives ramp time 0).
        /// </summary>
        public void SetRealStartingTime(double seconds)
        {
            var simulator = CreateSimulator();
            if (simulator == null || seconds <= 0)
            {
                return;
            }

            var endSpeed = simulator.EndSpeed(1);
            if (double.IsNaN(endSpeed))
            {
                return;
            }

            var inertia = Math.Max(MinimumInertia, TotalMomentOfInertia);
            double StartingTimeWithRamp(double ramp)
            {
                var run = RunSoftStart(simulator, inertia, ramp, endSpeed);
                return run.IsFinished ? run.Time : double.PositiveInfinity;
            }

            double low = 0;
            double high = Math.Max(1, seconds);
            if (StartingTimeWithRamp(low) >= seconds)
            {
                RampTime = 0;
                return;
            }

            while (StartingTimeWithRamp(high) < seconds && high < 1000)
            {
                low = high;
                high *= 2;
            }

            for (var i = 0; i < 30; i++)
            {
                var middle = (low + high) / 2;
                if (StartingTimeWithRamp(middle) < seconds)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }

            RampTime = Math.Round((low + high) / 2, 2);
        }

        /// <summary>
        /// The load's moment of inertia (kgm², at the motor shaft) by the estimator: the load type's
        /// inertia factor times the motor's inertia (a custom load's own inertia), or the inertia
        /// for which a direct-on-line or star-delta start takes the measured time. Without an
        /// estimator, or when the measured start cannot be reproduced, the current value.
        /// </summary>
        public double EstimateLoadMomentOfInertia()
        {
            return EstimateLoadMomentOfInertia(out _);
        }

        /// <summary>
        /// Recomputes the start and raises <see cref="CalculationHappened"/>. An empty motor gives
        /// empty results and no message.
        /// </summary>
        public void Calculate()
        {
            var messages = new List<NotificationMessage>();
            ClearResults();
            var simulator = CreateSimulator();
            if (simulator != null)
            {
                if (estimatorType != MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator)
                {
                    loadMomentOfInertia = EstimateLoadMomentOfInertia(out var isEstimated);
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

        /// <summary>
        /// Publishes <see cref="SimulationHappened"/> so the data quality follows each calculation.
        /// </summary>
        public void PublishSimulationDetailsForDataQuality(object sender, EventArgs e)
        {
            EventAggregator.Instance.Publish(new SimulationHappened(this));
        }

        /// <summary>
        /// Raises <see cref="SimulationTypeChanged"/> (true = selection by load class).
        /// </summary>
        public void InvokeSimulationTypeChangedHandlers(bool value)
        {
            SimulationTypeChanged?.Invoke(this, value);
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

            var inertia = Math.Max(MinimumInertia, TotalMomentOfInertia);
            var dol = simulator.Run(new StartRun(), inertia, t => 1, 1, 0, endSpeed, MaxStartTimeAfterRamp);
            DolCurve = dol.Points;
            DolStartingCurrent = dol.MaxCurrent;
            DolStartingTime = runsUp && dol.IsFinished ? dol.Time : 0;

            var soft = RunSoftStart(simulator, inertia, rampTime, endSpeed);
            SoftStartCurve = soft.Points;
            StartingCurrent = soft.MaxCurrent;
            IsStartPossible = runsUp && soft.IsFinished;
            RealStartingTime = IsStartPossible ? soft.Time : 0;
            if (!runsUp)
            {
                return;
            }

            switch (soft.Outcome)
            {
                case StartOutcome.Stalled:
                    messages.Add(Message(NotificationType.Error, "Simulation_StartNotPossible_Stall_Error"));
                    break;
                case StartOutcome.StalledAtCurrentLimit:
                    messages.Add(Message(NotificationType.Error, "Simulation_StartNotPossible_CurrentLimit_Error"));
                    break;
                case StartOutcome.TooLong:
                    messages.Add(Message(NotificationType.Error, "Simulation_StartNotPossible_TooLong_Error"));
                    break;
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

        private double EstimateLoadMomentOfInertia(out bool isEstimated)
        {
            isEstimated = true;
            switch (estimatorType)
            {
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad:
                    if (load.IsCustom)
                    {
                        var gearRatio = load.GearRatio > 0 ? load.GearRatio : 1;
                        return load.MomentOfInertia / (gearRatio * gearRatio);
                    }

                    return load.InertiaFactor * (motor?.MomentOfInertia ?? 0);
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime:
                    return EstimateFromStartingTime(out isEstimated);
                default:
                    return loadMomentOfInertia;
            }
        }

        /// <summary>
        /// With a constant voltage the starting time is proportional to the total inertia, so one
        /// start with a reference inertia inverts the measured time exactly. Star-delta runs up in star (1/√3
        /// of the voltage) to its operating point, then in delta.
        /// </summary>
        private double EstimateFromStartingTime(out bool isEstimated)
        {
            isEstimated = false;
            var simulator = CreateSimulator();
            if (simulator == null || measuredStartingTime <= 0)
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

            isEstimated = true;
            return Math.Max(0, measuredStartingTime / run.Time * referenceInertia - motor.MomentOfInertia);
        }

        /// <summary>
        /// A simulator for the motor and load, or null when the motor is empty or lacks the data
        /// a start needs.
        /// </summary>
        private StartSimulator CreateSimulator()
        {
            if (motor == null || motor.IsEmpty || motor.SynchronousSpeed <= 0 || motor.EffectiveRatedTorque <= 0 || motor.RatedCurrent <= 0)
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
            if (load == null || load.LoadType == LoadType.None || motor == null)
            {
                return 0;
            }

            return motor.EffectiveRatedTorque;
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

        private static bool SetParameter(ref double field, double value)
        {
            if (field.Equals(value))
            {
                return false;
            }

            field = value;
            return true;
        }

        private static NotificationMessage Message(NotificationType type, string id)
        {
            return new NotificationMessage(type, LocalizationHelper.GetString(id));
        }

        private void OnConditionChanged(object sender, PropertyChangedEventArgs e)
        {
            Calculate();
        }
    }
}
