/*
 * Keeps the data-quality panel in step with the rest of the application. Three event subscriptions
 * update the shared DataQualityModel and the presenter's own copies of the motor, the load and the
 * last simulation. After each update, RefreshView rebuilds every message from scratch. RefreshView
 * sorts the model's tip ids into motor, load and inertia groups by substring and adds a
 * supply-mismatch tip. It then formats a total message plus one message per area. The presenter is
 * also a visitor target, so the report can read its model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the data-quality panel: follows motor, load and each simulation and gives the
    /// view the four messages IDataQualityControl.SetInfoMessage describes.
    /// </summary>
    public class DataQualityPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>Prefix of a tip line, which the view removes again.</summary>
        private const string TipPrefix = "\t\t- ";

        /// <summary>Relative difference of motor and supply voltage that counts as a mismatch.</summary>
        private const double VoltageTolerance = 0.05;

        private const int InertiaDecimals = 4;

        private readonly IDataQualityControl view;
        private readonly Supply supply;
        private Motor motor;
        private Load load;
        private CalculationModel calculationModel;

        public DataQualityPresenter(IDataQualityControl view, Supply supply, DataQualityModel model)
        {
            this.view = view;
            this.supply = supply;
            Model = model;

            view.Presenter = this;

            // StsEngine unsubscribes these handlers when it replaces the presenters.
            EventAggregator.Instance.Subscribe<MotorSelected>(HandleMotorSelection);
            EventAggregator.Instance.Subscribe<SelectedLoadChanged>(HandleLoadChange);
            EventAggregator.Instance.Subscribe<SimulationHappened>(HandleSimulationHappened);

            // The first refresh runs with no motor, load or simulation, so the view starts with
            // the no-motor, no-load and not-simulated summaries.
            RefreshView();
        }

        public DataQualityModel Model { get; }

        public void Accept(IPresenterVisitor visitor)
        {
            visitor.Visit(this);
        }

        public void HandleMotorSelection(MotorSelected e)
        {
            motor = e.Motor;
            Model.Update(e.Motor);
            RefreshView();
        }

        public void HandleLoadChange(SelectedLoadChanged e)
        {
            load = e.Load;
            Model.Update(e.Load);
            RefreshView();
        }

        public void HandleSimulationHappened(SimulationHappened e)
        {
            calculationModel = e.Model;
            // A simulation replaces the motor and load kept from earlier events with the ones it
            // used.
            motor = e.Model.Motor;
            load = e.Model.Load;
            Model.Update(e.Model);
            RefreshView();
        }

        private void RefreshView()
        {
            // The model gives one list of tips; their ids name the motor, the load, or else concern
            // the moment of inertia.
            var tips = Model.Tips.ToList();
            // Matching is by ordinal substring of the tip id. A tip id containing both "Motor" and
            // "Load" goes to motor only, because load tips exclude motor tips first.
            var motorTips = tips.Where(t => t.Contains("Motor", StringComparison.Ordinal)).ToList();
            var loadTips = tips.Except(motorTips).Where(t => t.Contains("Load", StringComparison.Ordinal)).ToList();
            // Every remaining tip is shown under moment of inertia.
            var inertiaTips = tips.Except(motorTips).Except(loadTips).ToList();

            // A motor rated for another supply is simulated with data that do not hold.
            var supplyLine = MotorSupplyMismatch();
            if (supplyLine != null)
            {
                // The tip is added after the split, so it appears under motor and in the total,
                // while the model's tip list stays unchanged.
                motorTips.Add("DataQuality_Tip_MotorRatedForOtherSupply");
            }

            // The total's summary repeats the three area percentages, one line each.
            var totalSummary = new[]
            {
                SummaryLine("MotorData_Description", Percent(Model.MotorQuality)),
                SummaryLine("LoadData_Description", Percent(Model.LoadQuality)),
                SummaryLine("MomentOfInertia_Description", Percent(Model.MomentOfInertiaQuality))
            };

            view.DataQualityPercentage = Model.TotalQuality;
            view.SetInfoMessage(new[]
            {
                Message("DataQuality_Description", Model.TotalQuality, totalSummary, motorTips.Concat(loadTips).Concat(inertiaTips)),
                Message("MotorData_Description", Model.MotorQuality, MotorSummary(supplyLine), motorTips),
                Message("LoadData_Description", Model.LoadQuality, LoadSummary(), loadTips),
                Message("MomentOfInertia_Description", Model.MomentOfInertiaQuality, InertiaSummary(), inertiaTips)
            });
        }

        private IEnumerable<string> MotorSummary(string supplyLine)
        {
            if (motor == null || motor.IsEmpty)
            {
                return new[] { LocalizationHelper.GetString("DataQuality_Motor_NoMotor_Summary") };
            }

            // Manufacturer and order number share one line, with blanks skipped. A null supplyLine
            // is dropped later by Message.
            return new[]
            {
                LocalizationHelper.GetString(motor.IsCustom ? "DataQuality_Motor_Custom_Summary" : "DataQuality_Motor_Catalogue_Summary"),
                string.Join(" ", new[] { motor.Manufacturer, motor.OrderNo }.Where(s => !string.IsNullOrWhiteSpace(s))),
                supplyLine
            };
        }

        private IEnumerable<string> LoadSummary()
        {
            if (load == null)
            {
                return new[] { LocalizationHelper.GetString("DataQuality_Load_NoLoad_Summary") };
            }

            // The curve type text is found by building the resource id from the CurveType enum
            // name.
            return new[]
            {
                LocalizationHelper.GetString(load.IsCustom ? "DataQuality_Load_Custom_Summary" : "DataQuality_Load_Predefined_Summary"),
                load.DisplayName,
                LocalizationHelper.GetString("LoadCurveType_" + load.CurveType + "_Description")
            };
        }

        private IEnumerable<string> InertiaSummary()
        {
            if (calculationModel == null)
            {
                return new[] { LocalizationHelper.GetString("DataQuality_MomentOfInertia_NotSimulated_Summary") };
            }

            // The estimator texts are the ones the data tab shows in its estimation list.
            var estimator = calculationModel.EstimatorType == MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator
                ? "None"
                : calculationModel.EstimatorType.ToString();
            // Inertia is converted to the model's unit system and shown with InertiaDecimals
            // places.
            var inertia = UnitConverter.ToDisplay(calculationModel.LoadMomentOfInertia, Quantity.MomentOfInertia, Model.Metric).ToDisplayString(InertiaDecimals)
                + " " + UnitConverter.Unit(Quantity.MomentOfInertia, Model.Metric);
            return new[]
            {
                LocalizationHelper.GetString("Mobile.MomentOfInertiaEstimatorType." + estimator),
                SummaryLine("MomentOfInertiaLoadShaft_Description", inertia)
            };
        }

        /// <summary>
        /// A summary line when the motor is rated for another frequency or voltage than the
        /// supply, else null.
        /// </summary>
        private string MotorSupplyMismatch()
        {
            if (motor == null || motor.IsEmpty)
            {
                return null;
            }

            // Frequency is compared against an absolute tolerance. A motor frequency of 0 never
            // counts as differing.
            var frequencyDiffers = motor.Frequency > 0 && Math.Abs(motor.Frequency - supply.Frequency) > MotorSelection.FrequencyTolerance;
            // Voltage is compared relative to the supply. With a 400 V supply the limit is 20 V,
            // so 380 V passes and 690 V differs.
            var voltageDiffers = motor.Voltage > 0 && supply.Voltage > 0 && Math.Abs(motor.Voltage - supply.Voltage) > VoltageTolerance * supply.Voltage;
            if (!frequencyDiffers && !voltageDiffers)
            {
                return null;
            }

            // The rating line shows both voltage and frequency even when only one of them differs.
            var rating = motor.Voltage.ToDisplayString(0) + " " + UnitConverter.Unit(Quantity.Voltage, Model.Metric) + " "
                + motor.Frequency.ToDisplayString(0) + " " + UnitConverter.Unit(Quantity.Frequency, Model.Metric);
            return SummaryLine("DataQuality_Motor_RatedForOtherSupply_Summary", rating);
        }

        private static string Message(string headingId, int percent, IEnumerable<string> summary, IEnumerable<string> tipIds)
        {
            // The first line is the heading with its percent, followed by a blank separator line.
            var lines = new List<string>
            {
                LocalizationHelper.GetString(headingId) + " " + Percent(percent),
                string.Empty
            };

            // Empty lines would end the summary block early; missing ones are left out.
            lines.AddRange(summary.Where(s => !string.IsNullOrWhiteSpace(s)));

            // Tip ids are deduplicated before lookup, so a supply tip that the model also lists is
            // shown only once.
            var tips = tipIds.Distinct().Select(LocalizationHelper.GetString).ToList();
            if (tips.Count > 0)
            {
                // The tips block is added only when there are tips: a blank line, the heading,
                // then each tip behind TipPrefix.
                lines.Add(string.Empty);
                lines.Add(LocalizationHelper.GetString("DataQuality_Tips_Description"));
                lines.AddRange(tips.Select(t => TipPrefix + t));
            }

            return string.Join(Environment.NewLine, lines);
        }

        private static string SummaryLine(string labelId, string value)
        {
            return LocalizationHelper.GetString(labelId) + ": " + value;
        }

        private static string Percent(int percent)
        {
            // Invariant formatting, so 85 gives "85 %" in every culture.
            return percent.ToString(CultureInfo.InvariantCulture) + " %";
        }
    }
}
