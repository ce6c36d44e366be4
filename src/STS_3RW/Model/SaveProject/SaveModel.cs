using STS_3RW.Helpers;
using STS_3RW.Model.SoftStarterFilter;

namespace STS_3RW.Model.SaveProject
{
    /// <summary>
    /// An opened project as the engine takes it over: the calculation model with all values set,
    /// the filterer around it with the chosen functions and starter, the data quality of motor,
    /// load and model, the report header and how the data tab chooses motors.
    /// </summary>
    public class SaveModel
    {
        public SaveModel(Motor viewMotor, SoftStarterFilterer filterer, DataQualityModel qualityModel, ReportHeaderData reportHeaderData, bool isAutoSelectionWrtRatedCurrent)
        {
            ArgumentHelper.IsArgumentNull(viewMotor);
            ArgumentHelper.IsArgumentNull(filterer);
            ArgumentHelper.IsArgumentNull(qualityModel);
            ArgumentHelper.IsArgumentNull(reportHeaderData);

            ViewMotor = viewMotor;
            Filterer = filterer;
            QualityModel = qualityModel;
            ReportHeaderData = reportHeaderData;
            IsAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent;
        }

        /// <summary>The motor the data tab shows; the model computes with the same object.</summary>
        public Motor ViewMotor { get; }

        public SoftStarterFilterer Filterer { get; }

        /// <summary>The filterer's model.</summary>
        public CalculationModel CalculationModel => Filterer.Model;

        public DataQualityModel QualityModel { get; }

        public ReportHeaderData ReportHeaderData { get; }

        public bool IsAutoSelectionWrtRatedCurrent { get; }
    }
}
