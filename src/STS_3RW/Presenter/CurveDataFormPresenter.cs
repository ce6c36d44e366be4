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
    /// Drives the load curve form: the eleven torque points at 0, 10 .. 100 % of the rated speed,
    /// shown in percent of the torque at rated speed; OK hands them (as factors) to the caller.
    /// </summary>
    public class CurveDataFormPresenter : FormPresenter
    {
        private const int PointDecimals = 1;

        private readonly ICurveDataForm view;

        private double[] points = Load.DefaultCurvePoints(LoadCurveType.Linear);
        private double[] speeds = new double[Load.CurvePointCount];
        private Action<double[]> curveChanged;

        public CurveDataFormPresenter(ICurveDataForm view, IApplicationController controller)
            : base(view.Run, view.CloseForm)
        {
            this.view = view;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
        }

        /// <summary>
        /// The speeds are in rpm when the load has a rated speed, else in percent.
        /// </summary>
        public void Open(EditCurveCommandData data)
        {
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
            view.SetDataUnits(UnitConverter.Unit(hasRatedSpeed ? Quantity.Speed : Quantity.Percent, data.Metric), UnitConverter.Unit(Quantity.Percent, data.Metric));
            view.SetTextBoxProperties(f => f.ActualPoints, PointDecimals);
            view.InitPoints(speeds.Select(s => s.ToDisplayString(0)).ToArray(), PointTexts());
            ClearNotification();
            DrawCurve();

            Run();
        }

        /// <summary>
        /// A standard curve type fills the points with its shape; Custom keeps them.
        /// </summary>
        public void CurveTypeChanged()
        {
            if (Enum.TryParse<LoadCurveType>(view.CurveType, out var curveType) && curveType != LoadCurveType.Custom)
            {
                points = Load.DefaultCurvePoints(curveType);
                view.ActualPoints = PointTexts();
                ClearNotification();
                DrawCurve();
            }
        }

        /// <summary>
        /// A typed point makes the curve custom.
        /// </summary>
        public void ValueChanged(int index)
        {
            if (TryReadPoint(index, out var point))
            {
                points[index] = point;
                view.CurveType = LoadCurveType.Custom.ToString();
                ClearNotification();
                DrawCurve();
            }
        }

        public void OkButtonClicked()
        {
            if (!IsOpen)
            {
                return;
            }

            var result = new double[Load.CurvePointCount];
            for (var i = 0; i < Load.CurvePointCount; i++)
            {
                if (!TryReadPoint(i, out result[i]))
                {
                    Run();
                    return;
                }
            }

            CancelButtonClicked();
            curveChanged?.Invoke(result);
        }

        /// <summary>
        /// A point is 0 to 1000 %.
        /// </summary>
        private bool TryReadPoint(int index, out double value)
        {
            var errorId = ReadShown(view.ActualPointsArray().ElementAtOrDefault(index), Quantity.Percent, MetricSystem.SI, v => v >= 0 && v <= 10, out value);
            if (errorId != null)
            {
                // No field map exists for this form, so the element id itself is the field id.
                RaiseFieldError("CurveDataForm.LoadTorquePoints." + index, errorId);
            }

            return errorId == null;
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
    }
}
