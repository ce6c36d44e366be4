using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Commands;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Drives the load curve form: the eleven torque points of a custom load curve at 0, 10 ..
    /// 100 % of the rated speed, shown in percent of the torque at rated speed. Picking a standard
    /// curve type fills the points with its shape; editing a point makes the curve custom. OK hands
    /// the points (as factors) to the caller.
    /// </summary>
    public class CurveDataFormPresenter : PresenterBase
    {
        private const int PointDecimals = 1;
        private const double MaxPointPercent = 1000;
        private const string PointFieldIdFormat = "CurveDataForm.LoadTorquePoints.";

        private readonly ICurveDataForm view;

        private double[] points = Load.DefaultCurvePoints(LoadCurveType.Linear);
        private double[] speeds = new double[Load.CurvePointCount];
        private Action<double[]> curveChanged;
        private bool isOpen;

        /// <param name="controller">Taken for the container's uniform wiring; this form starts no
        /// further command.</param>
        public CurveDataFormPresenter(ICurveDataForm view, IApplicationController controller)
        {
            ArgumentHelper.IsArgumentNull(view);
            this.view = view;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
        }

        /// <summary>
        /// Opens the form with the load's curve: its custom points, or the shape of its standard
        /// curve type. The speeds are in rpm when the load has a rated speed, else in percent.
        /// </summary>
        public void Open(EditCurveCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            ArgumentHelper.IsArgumentNull(data.Load);

            var load = data.Load;
            curveChanged = data.CurveChanged;
            points = load.CurveType == LoadCurveType.Custom && LoadDataFormPresenter.IsCurveValid(load.CurvePoints)
                ? load.CurvePoints.ToArray()
                : Load.DefaultCurvePoints(load.CurveType == LoadCurveType.Custom ? LoadCurveType.Linear : load.CurveType);

            var hasRatedSpeed = load.RatedSpeed > 0;
            speeds = Enumerable.Range(0, Load.CurvePointCount)
                .Select(i => i / (double)(Load.CurvePointCount - 1) * (hasRatedSpeed ? load.RatedSpeed : 100.0))
                .ToArray();

            view.UpdateCurveTypeOptions(Enum.GetValues<LoadCurveType>()
                .Select(t => new KeyValuePair<string, string>(t.ToString(), LocalizationHelper.GetString("LoadCurveType_" + t + "_Description"))));
            view.CurveType = load.CurveType.ToString();
            view.SetDataUnits(
                hasRatedSpeed ? UnitConverter.Unit(Quantity.Speed, data.Metric) : UnitConverter.Unit(Quantity.Percent, data.Metric),
                UnitConverter.Unit(Quantity.Percent, data.Metric));
            view.SetTextBoxProperties(f => f.ActualPoints, PointDecimals);
            view.InitPoints(speeds.Select(s => s.ToDisplayString(0)).ToArray(), PointTexts());
            ClearNotification();
            DrawCurve();

            isOpen = true;
            // Not awaited: the form stays open until OK or Cancel closes it.
            _ = view.Run();
        }

        /// <summary>
        /// A standard curve type fills the points with its shape; Custom keeps them.
        /// </summary>
        public void CurveTypeChanged()
        {
            if (!Enum.TryParse<LoadCurveType>(view.CurveType, out var curveType) || curveType == LoadCurveType.Custom)
            {
                return;
            }

            points = Load.DefaultCurvePoints(curveType);
            view.ActualPoints = PointTexts();
            ClearNotification();
            DrawCurve();
        }

        /// <summary>
        /// Takes a typed point (percent, 0 to 1000) and makes the curve custom; a bad one is
        /// reported on its field.
        /// </summary>
        public void ValueChanged(int index)
        {
            if (index < 0 || index >= Load.CurvePointCount)
            {
                return;
            }

            if (!TryReadPoint(index, out var value))
            {
                return;
            }

            points[index] = value;
            view.CurveType = LoadCurveType.Custom.ToString();
            ClearNotification();
            DrawCurve();
        }

        /// <summary>
        /// Checks all points; a bad one is reported and the form stays open. Otherwise the form
        /// closes and the caller gets the points as factors of the torque at rated speed.
        /// </summary>
        public void OkButtonClicked()
        {
            if (!isOpen)
            {
                return;
            }

            var result = new double[Load.CurvePointCount];
            for (var i = 0; i < Load.CurvePointCount; i++)
            {
                if (!TryReadPoint(i, out result[i]))
                {
                    // The OK click already set the OK element to true, which the host reads as closed.
                    _ = view.Run();
                    return;
                }
            }

            points = result;
            var callback = curveChanged;
            Close();
            callback?.Invoke(result.ToArray());
        }

        public void CancelButtonClicked()
        {
            Close();
        }

        private bool TryReadPoint(int index, out double value)
        {
            value = 0;
            var texts = view.ActualPointsArray();
            var text = index < texts.Length ? texts[index] : null;
            string errorId = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                errorId = "Validation_FieldEmpty_Error";
            }
            else if (!text.TryParseDouble(out var percent))
            {
                errorId = "Validation_NotANumber_Error";
            }
            else if (percent < 0 || percent > MaxPointPercent)
            {
                errorId = "Validation_OutOfRange_Error";
            }
            else
            {
                value = UnitConverter.FromDisplay(percent, Quantity.Percent, MetricSystem.SI);
            }

            if (errorId == null)
            {
                return true;
            }

            // No field map exists for this form, so the element id itself is the field id.
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), PointFieldIdFormat + index));
            return false;
        }

        private string[] PointTexts()
        {
            return points.Select(p => UnitConverter.ToDisplay(p, Quantity.Percent, MetricSystem.SI).ToDisplayString(PointDecimals)).ToArray();
        }

        private void DrawCurve()
        {
            view.ClearCurve();
            for (var i = 0; i < Load.CurvePointCount; i++)
            {
                view.AddDataPointToLoadTorqueCurve(Math.Round(speeds[i], 1), UnitConverter.ToDisplay(points[i], Quantity.Percent, MetricSystem.SI), true, false);
            }
        }

        private void Close()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            curveChanged = null;
            view.CloseForm();
        }
    }
}
