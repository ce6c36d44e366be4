using System;
using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model
{
    /// <summary>
    /// How trustworthy the simulation's input data are, in percent: the motor data, the load data,
    /// the load's moment of inertia, and a weighted total (motor 40 %, load 30 %, inertia 30 %).
    /// The figures follow simple rules: catalogue data beat custom data, more curve points beat
    /// fewer, given or measured values beat estimates.
    /// </summary>
    public class DataQualityModel
    {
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
            MomentOfInertiaQuality = 50;
            momentOfInertiaTips.Add("DataQuality_Tip_MeasureStartingTime");
        }

        public MetricSystem Metric { get; }

        /// <summary>Quality of the motor data in percent.</summary>
        public int MotorQuality { get; private set; }

        /// <summary>Quality of the load data in percent.</summary>
        public int LoadQuality { get; private set; }

        /// <summary>Quality of the load's moment of inertia in percent.</summary>
        public int MomentOfInertiaQuality { get; private set; }

        /// <summary>Weighted total in percent.</summary>
        public int TotalQuality => (int)Math.Round(MotorWeight * MotorQuality + LoadWeight * LoadQuality + MomentOfInertiaWeight * MomentOfInertiaQuality);

        /// <summary>
        /// Text ids of what would raise the figures (motor, load, then inertia tips).
        /// </summary>
        public IEnumerable<string> Tips
        {
            get
            {
                var tips = new List<string>(motorTips);
                tips.AddRange(loadTips);
                tips.AddRange(momentOfInertiaTips);
                return tips;
            }
        }

        /// <summary>
        /// Rates the motor: none 0 %, catalogue 100 %; a custom motor by the curve points it gives
        /// (pull-up and breakdown 90 %, breakdown 75 %, starting torque only 55 %), 20 points less
        /// without a moment of inertia.
        /// </summary>
        public void Update(Motor motor)
        {
            motorTips.Clear();
            if (motor == null || motor.IsEmpty)
            {
                MotorQuality = 0;
                motorTips.Add("DataQuality_Tip_SelectMotor");
                return;
            }

            if (!motor.IsCustom)
            {
                MotorQuality = 100;
                return;
            }

            switch (motor.CurveType)
            {
                case MotorCurveType.WithPullUpAndBreakdownTorque:
                    MotorQuality = 90;
                    break;
                case MotorCurveType.WithBreakdownTorque:
                    MotorQuality = 75;
                    motorTips.Add("DataQuality_Tip_AddMotorCurvePoints");
                    break;
                default:
                    MotorQuality = 55;
                    motorTips.Add("DataQuality_Tip_AddMotorCurvePoints");
                    break;
            }

            if (motor.MomentOfInertia <= 0)
            {
                MotorQuality -= 20;
                motorTips.Add("DataQuality_Tip_AddMotorMomentOfInertia");
            }

            motorTips.Add("DataQuality_Tip_UseCatalogueMotor");
        }

        /// <summary>
        /// Rates the load: a custom load with its own 11-point curve 100 %, a custom load with a
        /// standard curve 85 %, a predefined machine type (pump, fan, ...) 70 %, a generic curve
        /// (linear, constant, quadratic) 50 %, no load 30 %.
        /// </summary>
        public void Update(Load load)
        {
            loadTips.Clear();
            if (load == null)
            {
                LoadQuality = 0;
                loadTips.Add("DataQuality_Tip_SelectLoad");
                return;
            }

            if (load.IsCustom)
            {
                LoadQuality = load.CurveType == LoadCurveType.Custom ? 100 : 85;
                if (load.CurveType != LoadCurveType.Custom)
                {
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

            loadTips.Add("DataQuality_Tip_CreateCustomLoad");
        }

        /// <summary>
        /// Rates motor and load of the model and the load's moment of inertia: from custom load
        /// data or entered 100 % (an entered 0 only 40 %), inverted from a measured starting time
        /// 80 %, estimated from the load type 50 % (a custom load's own inertia 100 %).
        /// </summary>
        public void Update(CalculationModel model)
        {
            if (model == null)
            {
                return;
            }

            Update(model.Motor);
            Update(model.Load);
            momentOfInertiaTips.Clear();
            switch (model.EstimatorType)
            {
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime:
                    MomentOfInertiaQuality = 80;
                    break;
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad:
                    MomentOfInertiaQuality = model.Load != null && model.Load.IsCustom ? 100 : 50;
                    break;
                default:
                    MomentOfInertiaQuality = model.LoadMomentOfInertia > 0 || model.Load?.LoadType == LoadType.None ? 100 : 40;
                    break;
            }

            if (MomentOfInertiaQuality < 100)
            {
                momentOfInertiaTips.Add(MomentOfInertiaQuality < 80 ? "DataQuality_Tip_MeasureStartingTime" : "DataQuality_Tip_EnterMomentOfInertia");
            }
        }
    }
}
