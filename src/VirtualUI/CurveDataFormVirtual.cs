/*
 * Models the load-curve editing form as input elements. Initialize runs when the presenter is
 * assigned and builds the buttons, the header, the curve-type list, a two-series torque chart and
 * eleven pairs of speed and torque point elements. Speed points are read-only references and
 * torque points are editable, with each torque edit calling the presenter's ValueChanged with that
 * point's index. InitPoints, ActualPoints, SetDataUnits and SetTextBoxProperties read or write the
 * two point lists, which must already hold their entries from Initialize. RegisterElements passes
 * every element to a registry.
 */
using STS_3RW.Helpers;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ralranor.Engine.VirtualUI
{
    public class CurveDataFormVirtual : BaseFormVirtual<CurveDataFormPresenter>, ICurveDataForm, IVirtualUI
    {
        /// <summary>
        /// Sets the size of both point lists; InitPoints reads this many entries from each input
        /// array, so a shorter array throws.
        /// </summary>
        private const int PointCount = 11;

        private readonly List<NumericInputElement> motorSpeedPointElements = new List<NumericInputElement>(PointCount);
        private readonly List<NumericInputElement> torquePointElements = new List<NumericInputElement>(PointCount);
        private TextInputElement headerElement;
        private ListInputElement curveTypeElement;
        private ChartElement loadTorqueChartElement;

        public CurveDataFormVirtual()
        {
        }

        protected override void Initialize()
        {
            OkButtonElement = elementBuilder.New("CurveDataForm.OkButton", LocalizationHelper.GetString("OKButton_Description"))
                .WithUpdateAction(Presenter.OkButtonClicked);
            OkButtonElement.Value = true;

            CancelButtonElement = elementBuilder.New("CurveDataForm.CancelButton", LocalizationHelper.GetString("CancelButton_Description"))
                .WithUpdateAction(Presenter.CancelButtonClicked);

            headerElement = elementBuilder.New("CurveDataForm.Header", LocalizationHelper.GetString("EditLoadCurve_Title")).Readonly();

            curveTypeElement = elementBuilder.New("CurveDataForm.CurveType", LocalizationHelper.GetString("LoadType_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormLoadCurveType_ToolTip"))
                .WithUpdateAction(() => Presenter.CurveTypeChanged());

            loadTorqueChartElement = elementBuilder.New("CurveDataForm.TorqueChart", LocalizationHelper.GetString("LoadTorqueCurve_Description"))
                .WithTooltip(LocalizationHelper.GetString("Load_Torque_Curve_ToolTip"))
                .WithSeriesCount(2)
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Torque_AxisTitle")).Readonly();

            // Each pass adds element i to both lists, with ids suffixed by i, e.g.
            // CurveDataForm.LoadTorquePoints.3 for the fourth torque point.
            for (var i = 0; i < PointCount; i++)
            {
                motorSpeedPointElements.Add(AsMotorSpeedPoint("0", i));
                torquePointElements.Add(AsTorquePoint("0", i));
            }
        }

        public void InitPoints(string[] referencePoints, string[] editablePoints)
        {
            ArgumentHelper.IsArgumentNull(referencePoints);
            ArgumentHelper.IsArgumentNull(editablePoints);

            for (var i = 0; i < PointCount; i++)
            {
                motorSpeedPointElements[i].Value = referencePoints[i];
                torquePointElements[i].Value = editablePoints[i];
            }
        }

        private NumericInputElement AsMotorSpeedPoint(string point, int i)
        {
            var speed = LocalizationHelper.GetString("MotorSpeed_Description");

            return elementBuilder.New($"CurveDataForm.MotorSpeedPoints.{i}", speed).WithValue(point).Disabled().Readonly();
        }

        private NumericInputElement AsTorquePoint(string point, int i)
        {
            var torque = LocalizationHelper.GetString("LoadTorque_Description");
            // The lambda captures the parameter i, so each element reports its own index, e.g. the
            // element with suffix 3 calls ValueChanged(3).
            return elementBuilder.New($"CurveDataForm.LoadTorquePoints.{i}", torque).WithUpdateAction(() => Presenter.ValueChanged(i)).WithValue(point);
        }

        public string[] ActualPoints
        {
            get => ActualPointsArray();
            set
            {
                ArgumentHelper.IsArgumentNull(value);
                // Writes only the first value.Length torque points and leaves the rest unchanged;
                // an array longer than PointCount throws ArgumentOutOfRangeException.
                for (int i = 0; i < value.Length; i++)
                {
                    this.torquePointElements[i].Value = value[i];
                }
            }
        }

        public string[] ActualPointsArray()
        {
            // Builds a new array of the torque values in index order, so changing the returned
            // array does not change the form.
            return this.torquePointElements.Select(s => s.Value).ToArray();
        }

        public void SetDataUnits(string speedUnit, string torqueUnit)
        {
            motorSpeedPointElements.ForEach(e => e.Unit = speedUnit);
            torquePointElements.ForEach(e => e.Unit = torqueUnit);
        }

        public void AddDataPointToLoadTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            // Series 0 carries the given point with the caller's marker and label choices.
            loadTorqueChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
            // Series 1 gets a point at the same x with y fixed at 100 and no marker or label.
            loadTorqueChartElement.AddDataPointToSeries(1, xValue, 100, false, false, value);
        }

        public void ClearCurve()
        {
            loadTorqueChartElement.ClearAndStart();
        }

        public void UpdateCurveTypeOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            curveTypeElement.Items = values.ToList();
            // Selects the first option's key; First throws InvalidOperationException if values is
            // empty.
            curveTypeElement.Value = curveTypeElement.Items.First().Key;
        }

        public string CurveType
        {
            get => curveTypeElement.Value;
            set => curveTypeElement.Value = value;
        }

        public void SetTextBoxProperties(Expression<Func<ICurveDataForm, string[]>> selector, int scale)
        {
            // Sets the allowed decimal digits on every torque point, e.g. scale 2 allows values
            // such as 12.34; speed points keep their own setting.
            torquePointElements.ForEach(k => k.AllowedDecimalDigits = scale);
        }

        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            registry.RegisterInputElement(headerElement);
            // Speed points are registered before torque points, each list in index order.
            motorSpeedPointElements.ForEach(registry.RegisterInputElement);
            torquePointElements.ForEach(registry.RegisterInputElement);
            registry.RegisterInputElement(curveTypeElement);
            registry.RegisterInputElement(loadTorqueChartElement);
            registry.RegisterInputElement(OkButtonElement);
            registry.RegisterInputElement(CancelButtonElement);
        }
    }
}
