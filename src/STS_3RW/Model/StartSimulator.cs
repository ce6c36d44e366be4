using System;
using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model
{
    internal enum StartOutcome
    {
        Finished,
        Stalled,
        StalledAtCurrentLimit,
        TooLong
    }

    /// <summary>State and result of a (possibly continued) simulated start.</summary>
    internal sealed class StartRun
    {
        public List<SimulationPoint> Points { get; } = new List<SimulationPoint>();

        public double Time { get; set; }

        public double Speed { get; set; }

        public double MaxCurrent { get; set; }

        public StartOutcome Outcome { get; set; }

        public bool IsFinished => Outcome == StartOutcome.Finished;
    }

    /// <summary>
    /// Integrates J dω/dt = M_motor(n) u² - M_load(n) over time for one motor and load. The time
    /// step adapts so one step changes the speed by at most 0.2 % of n0 and lasts at most 50 ms,
    /// which keeps a start within a few thousand steps.
    /// </summary>
    internal sealed class StartSimulator
    {
        private const double SpeedStepShare = 0.002;
        private const double MaxTimeStep = 0.05;
        private const double RecordSpeedShare = 0.01;
        private const double RecordInterval = 0.5;
        private const double RpmPerRadPerSecond = 30.0 / Math.PI;

        // A motor that gains less than 0.1 % of n0 in 5 s while its voltage cannot rise any more
        // hangs at a balance of torques below its end speed.
        private const double ProgressWindow = 5;
        private const double MinProgressShare = 0.001;

        // The start counts as finished this share of the rated slip below the operating point,
        // since the speed only approaches the operating point asymptotically.
        private const double EndSlipShare = 0.2;

        private readonly IList<KeyValuePair<double, double>> torquePoints;
        private readonly IList<KeyValuePair<double, double>> currentPoints;
        private readonly double ratedTorque;
        private readonly double ratedCurrent;
        private readonly Func<double, double> loadTorque;

        /// <summary>loadTorque gives the load torque in Nm at the motor shaft for a speed in rpm.</summary>
        public StartSimulator(Motor motor, Func<double, double> loadTorque)
        {
            torquePoints = motor.TorquePoints().ToArray();
            currentPoints = motor.CurrentPoints().ToArray();
            ratedTorque = motor.EffectiveRatedTorque;
            ratedCurrent = motor.RatedCurrent;
            SynchronousSpeed = motor.SynchronousSpeed;
            RatedSpeed = motor.RelRatedSpeed * SynchronousSpeed;
            BreakdownSpeed = torquePoints.OrderByDescending(p => p.Value).First().Key * SynchronousSpeed;
            this.loadTorque = loadTorque;
        }

        public double SynchronousSpeed { get; }

        public double RatedSpeed { get; }

        /// <summary>Speed of the highest motor torque; below it a motor cannot keep running.</summary>
        public double BreakdownSpeed { get; }

        public double LoadTorque(double n)
        {
            return loadTorque(n);
        }

        /// <summary>
        /// The stable operating point at voltage factor u: the highest speed at which the motor
        /// torque still covers the load torque; NaN when there is none.
        /// </summary>
        public double OperatingSpeed(double u)
        {
            var n0 = SynchronousSpeed;
            if (AcceleratingTorque(n0, u) >= 0)
            {
                return n0;
            }

            var step = n0 / 1000;
            for (var k = 1; k <= 1000; k++)
            {
                var low = n0 - k * step;
                if (AcceleratingTorque(low, u) < 0)
                {
                    continue;
                }

                return Bisect(low, low + step, 40, middle => AcceleratingTorque(middle, u) >= 0);
            }

            return double.NaN;
        }

        /// <summary>Speed at which a start at voltage factor u counts as finished.</summary>
        public double EndSpeed(double u)
        {
            return EndSpeedAt(OperatingSpeed(u));
        }

        public double EndSpeedAt(double operatingSpeed)
        {
            return Math.Max(0, operatingSpeed - EndSlipShare * (SynchronousSpeed - RatedSpeed));
        }

        /// <summary>
        /// Runs (or continues) a start until endSpeed. voltageAtTime reaches finalVoltage at the end
        /// of its ramp; a currentLimit (A, 0 = none) cuts the voltage. The start fails when the motor
        /// does not accelerate although the voltage can no longer rise, or after maxTime.
        /// </summary>
        public StartRun Run(StartRun run, double inertia, Func<double, double> voltageAtTime, double finalVoltage,
            double currentLimit, double endSpeed, double maxTime)
        {
            var t = run.Time;
            var n = run.Speed;
            var maxSpeedStep = SpeedStepShare * SynchronousSpeed;
            var lastRecorded = run.Points.LastOrDefault();
            var progressTime = t;
            var progressSpeed = n;
            while (true)
            {
                var u = Voltage(t, n, voltageAtTime, currentLimit, out var isLimited);
                var torque = MotorTorque(n, u);
                var current = MotorCurrent(n, u);
                var acceleratingTorque = torque - LoadTorque(n);
                run.MaxCurrent = Math.Max(run.MaxCurrent, current);
                var isFinished = n >= endSpeed;
                if (lastRecorded == null || isFinished
                    || Math.Abs(n - lastRecorded.Speed) >= RecordSpeedShare * SynchronousSpeed
                    || t - lastRecorded.Time >= RecordInterval)
                {
                    lastRecorded = new SimulationPoint { Speed = n, Torque = torque, Current = current, Time = t };
                    run.Points.Add(lastRecorded);
                }

                run.Time = t;
                run.Speed = n;
                if (isFinished)
                {
                    run.Outcome = StartOutcome.Finished;
                    return run;
                }

                var isWindowOver = t - progressTime >= ProgressWindow;
                var isStuck = acceleratingTorque <= 0 || (isWindowOver && n - progressSpeed < MinProgressShare * SynchronousSpeed);
                if (isStuck && (isLimited || voltageAtTime(t) >= finalVoltage - 1e-9))
                {
                    run.Outcome = isLimited ? StartOutcome.StalledAtCurrentLimit : StartOutcome.Stalled;
                    return run;
                }

                if (isWindowOver)
                {
                    progressTime = t;
                    progressSpeed = n;
                }

                if (t >= maxTime)
                {
                    run.Outcome = StartOutcome.TooLong;
                    return run;
                }

                // Heun's method; a motor at rest with too little torque stays at rest.
                var rate = SpeedRate(t, n, inertia, voltageAtTime, currentLimit);
                var dt = Math.Abs(rate) * MaxTimeStep > maxSpeedStep ? maxSpeedStep / Math.Abs(rate) : MaxTimeStep;
                var predicted = Math.Max(0, n + rate * dt);
                var next = Math.Max(0, n + 0.5 * (rate + SpeedRate(t + dt, predicted, inertia, voltageAtTime, currentLimit)) * dt);
                if (next >= endSpeed && next > n)
                {
                    dt *= (endSpeed - n) / (next - n);
                    next = endSpeed;
                }

                t += dt;
                n = next;
            }
        }

        /// <summary>Halves [low, high] steps times, keeping low where isLow holds.</summary>
        internal static double Bisect(double low, double high, int steps, Func<double, bool> isLow)
        {
            for (var i = 0; i < steps; i++)
            {
                var middle = (low + high) / 2;
                if (isLow(middle))
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }

            return low;
        }

        private double MotorTorque(double n, double u)
        {
            return ratedTorque * Motor.Interpolate(torquePoints, n / SynchronousSpeed) * u * u;
        }

        private double MotorCurrent(double n, double u)
        {
            return ratedCurrent * Motor.Interpolate(currentPoints, n / SynchronousSpeed) * u;
        }

        private double AcceleratingTorque(double n, double u)
        {
            return MotorTorque(n, u) - LoadTorque(n);
        }

        /// <summary>Speed change in rpm/s.</summary>
        private double SpeedRate(double t, double n, double inertia, Func<double, double> voltageAtTime, double currentLimit)
        {
            var u = Voltage(t, n, voltageAtTime, currentLimit, out _);
            var acceleratingTorque = AcceleratingTorque(n, u);
            if (n <= 0 && acceleratingTorque <= 0)
            {
                return 0;
            }

            return acceleratingTorque / inertia * RpmPerRadPerSecond;
        }

        private double Voltage(double t, double n, Func<double, double> voltageAtTime, double currentLimit, out bool isLimited)
        {
            var u = voltageAtTime(t);
            isLimited = false;
            if (currentLimit > 0)
            {
                var fullVoltageCurrent = MotorCurrent(n, 1);
                if (fullVoltageCurrent * u > currentLimit)
                {
                    u = currentLimit / fullVoltageCurrent;
                    isLimited = true;
                }
            }

            return u;
        }
    }
}
