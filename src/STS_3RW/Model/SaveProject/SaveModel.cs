using STS_3RW.Model.SoftStarterFilter;

namespace STS_3RW.Model.SaveProject
{
    /// <summary>
    /// An opened project as the engine takes it over: the filterer around the calculation model,
    /// the data quality, the report header and how the data tab chooses motors.
    /// </summary>
    public class SaveModel
    {
        public SaveModel(Motor viewMotor, SoftStarterFilterer filterer, DataQualityModel qualityModel, ReportHeaderData reportHeaderData, bool isAutoSelectionWrtRatedCurrent)
        {
            ViewMotor = viewMotor;
            Filterer = filterer;
            QualityModel = qualityModel;
            ReportHeaderData = reportHeaderData;
            IsAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent;
        }

        /// <summary>The motor the data tab shows; the model computes with the same object.</summary>
        public Motor ViewMotor { get; }

        public SoftStarterFilterer Filterer { get; }

        public CalculationModel CalculationModel => Filterer.Model;

        public DataQualityModel QualityModel { get; }

        public ReportHeaderData ReportHeaderData { get; }

        public bool IsAutoSelectionWrtRatedCurrent { get; }
    }
}
