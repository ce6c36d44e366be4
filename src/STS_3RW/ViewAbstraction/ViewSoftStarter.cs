using System;
using STS_3RW.Model;
using STS_3RW.Model.SoftStarterFilter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// One row of the selection tab's starter list, in the shapes the list cells take.
    /// </summary>
    public class ViewSoftStarter
    {
        private readonly FilteredSoftStarter filtered;
        private readonly SoftStarter starter;

        public ViewSoftStarter(FilteredSoftStarter s)
        {
            this.filtered = s;
            this.starter = s.Starter;
        }

        public string Id => this.starter.Model;

        /// <summary>
        /// The base article number (with '*' where the order options go).
        /// </summary>
        public string MLFB => this.starter.ArticleNumber;

        public int MaxNumStartsPerHour => this.filtered.MaxStartsPerHour;

        public double RatedCurrent => this.starter.RatedCurrent;

        public string OverloadClass => this.starter.OverloadClass;

        /// <summary>
        /// Whole percent, rounded up so the list never shows less than the load.
        /// </summary>
        public int ThermalLoadPercentage
        {
            get
            {
                double load = this.filtered.ThermalLoadPercentage;
                return double.IsFinite(load) ? (int)Math.Ceiling(load - FilterValues.Tolerance) : int.MaxValue;
            }
        }

        public bool IsOverloadClassApplicable => this.starter.IsOverloadClassApplicable;

        public bool HasAdditionalFan => this.starter.HasAdditionalFan;

        public object Family => this.starter.Family ?? string.Empty;

        public bool IsInsideDelta => this.starter.IsInsideDelta;
    }
}
