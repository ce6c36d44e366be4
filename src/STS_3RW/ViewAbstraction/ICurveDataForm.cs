using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The load curve form: 11 speed points (read only) and the 11 torque points, as texts.
    /// </summary>
    public interface ICurveDataForm
    {
        CurveDataFormPresenter Presenter { get; set; }

        /// <summary>Both arrays need 11 entries.</summary>
        void InitPoints(string[] referencePoints, string[] editablePoints);

        string[] ActualPoints { get; set; }

        string[] ActualPointsArray();

        void SetDataUnits(string speedUnit, string torqueUnit);

        void AddDataPointToLoadTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void ClearCurve();

        /// <summary>Replaces the options and selects the first one.</summary>
        void UpdateCurveTypeOptions(IEnumerable<KeyValuePair<string, string>> values);

        string CurveType { get; set; }

        void SetTextBoxProperties(Expression<Func<ICurveDataForm, string[]>> selector, int scale);

        Task Run();

        void CloseForm();
    }
}
