/*
 * Rates how trustworthy the simulation's input data are, in percent, and collects text ids of tips
 * that would raise each rating. Update(CalculationModel) rates the motor and the load through
 * their own overloads, then rates the inertia from the estimator type. Each overload clears and
 * refills only its own tip list, and Tips joins the three lists in order. The constructor starts
 * from an empty motor and the predefined linear load.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model
{
    /// <summary>
    /// How trustworthy the simulation's input data are, in percent: motor data, load data, the
    /// load's moment of inertia and a weighted total. Catalogue data beat custom data, more curve
    /// points beat fewer, given or measured values beat estimates.
    /// </summary>
    public class DataQualityModel
    {
        /// <summary>
        /// The weights sum to 1, so the total stays on the same 0..100 scale as its parts.
        /// </summary>
        private const double MotorWeight = 0.4;
        private const double LoadWeight = 0.3;
        private const double MomentOfInertiaWeight = 0.3;

        private readonly List<string> motorTips = new List<string>();
        private readonly List<string> loadTips = new List<string>();
        private readonly List<string> momentOfInertiaTips = new List<string>();

        public DataQualityModel(MetricSystem metric)
        {
            Metric = metric;
            Update(Motor.EmptyMotor(metric));
            Update(Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear));
            // This matches what Update(CalculationModel) gives for a predefined load with
            // CalculationModel's default estimator (known type of load): 50 plus the tip to
            // measure the starting time.
            MomentOfInertiaQuality = 50;
            momentOfInertiaTips.Add("DataQuality_Tip_MeasureStartingTime");
        }

        public MetricSystem Metric { get; }

        public int MotorQuality { get; private set; }

        public int LoadQuality { get; private set; }

        public int MomentOfInertiaQuality { get; private set; }

        /// <summary>
        /// Example: a catalogue motor at 100, a linear load at 50 and an inertia at 50 give 0.4×100
        /// + 0.3×50 + 0.3×50 = 70.
        /// </summary>
        public int TotalQuality => (int)Math.Round(MotorWeight * MotorQuality + LoadWeight * LoadQuality + MomentOfInertiaWeight * MomentOfInertiaQuality);

        /// <summary>Text ids of what would raise the figures: motor, then load, then inertia tips.</summary>
        public IEnumerable<string> Tips => motorTips.Concat(loadTips).Concat(momentOfInertiaTips).ToList();

        public void Update(Motor motor)
        {
            motorTips.Clear();
            if (motor.IsEmpty)
            {
                MotorQuality = 0;
                motorTips.Add("DataQuality_Tip_SelectMotor");
                return;
            }

            // A catalogue motor rates full and gets no tip.
            if (!motor.IsCustom)
            {
                MotorQuality = 100;
                return;
            }

            // Example: a custom motor with breakdown torque only and no inertia gets 75 − 20 = 55.
            // It also gets three tips: add curve points, add the inertia and use a catalogue
            // motor.
            MotorQuality = motor.CurveType == MotorCurveType.WithPullUpAndBreakdownTorque ? 90
                : motor.CurveType == MotorCurveType.WithBreakdownTorque ? 75 : 55;
            if (MotorQuality < 90)
            {
                motorTips.Add("DataQuality_Tip_AddMotorCurvePoints");
            }

            if (motor.MomentOfInertia <= 0)
            {
                MotorQuality -= 20;
                motorTips.Add("DataQuality_Tip_AddMotorMomentOfInertia");
            }

            motorTips.Add("DataQuality_Tip_UseCatalogueMotor");
        }

        public void Update(Load load)
        {
            loadTips.Clear();
            // A custom load rates 100 only with its own curve; a standard curve shape drops it to
            // 85.
            if (load.IsCustom)
            {
                LoadQuality = 100;
                if (load.CurveType != LoadCurveType.Custom)
                {
                    LoadQuality = 85;
                    loadTips.Add("DataQuality_Tip_EnterLoadCurve");
                }

                return;
            }

            switch (load.LoadType)
            {
                case LoadType.None:
                    LoadQuality = 30;
                    break;
                case LoadType.Linear:
                case LoadType.Constant:
                case LoadType.Quadratic:
                    LoadQuality = 50;
                    break;
                default:
                    LoadQuality = 70;
                    break;
            }

            // Every predefined load gets this tip, the None load included.
            loadTips.Add("DataQuality_Tip_CreateCustomLoad");
        }

        /// <summary>Rates motor, load and the load's moment of inertia.</summary>
        public void Update(CalculationModel model)
        {
            Update(model.Motor);
            Update(model.Load);
            momentOfInertiaTips.Clear();
            switch (model.EstimatorType)
            {
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime:
                    MomentOfInertiaQuality = 80;
                    break;
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad:
                    MomentOfInertiaQuality = model.Load.IsCustom ? 100 : 50;
                    break;
                default:
                    // With no estimator, the entered inertia counts as given. Only a zero inertia
                    // on a real load drops to 40, since the None load needs no inertia.
                    MomentOfInertiaQuality = model.LoadMomentOfInertia > 0 || model.Load.LoadType == LoadType.None ? 100 : 40;
                    break;
            }

            if (MomentOfInertiaQuality < 100)
            {
                // Below 80 (the 50 and 40 cases) the tip is to measure the starting time; at 80 it
                // is to enter the inertia.
                momentOfInertiaTips.Add(MomentOfInertiaQuality < 80 ? "DataQuality_Tip_MeasureStartingTime" : "DataQuality_Tip_EnterMomentOfInertia");
            }
        }
    }
}
