using System;
using STS_3RW.Helpers;
using STS_3RW.Model.SoftStarterFilter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// One row of the selection tab's starter list: the catalogue data of a filtered starter and
    /// its thermal results, in the shapes the list cells take.
    /// </summary>
    public class ViewSoftStarter
    {
        public ViewSoftStarter(FilteredSoftStarter s)
        {
            ArgumentHelper.IsArgumentNull(s);
            this.FilteredSoftStarter = s;
        }

        public FilteredSoftStarter FilteredSoftStarter { get; }

        /// <summary>
        /// The starter's catalogue id; the view writes it back as the selected starter.
        /// </summary>
        public string Id => this.FilteredSoftStarter.Starter.Model;

        /// <summary>
        /// The base article number (with '*' where the order options go).
        /// </summary>
        public string MLFB => this.FilteredSoftStarter.Starter.ArticleNumber;

        public int MaxNumStartsPerHour => this.FilteredSoftStarter.MaxStartsPerHour;

        /// <summary>
        /// Rated operational current Ie in A.
        /// </summary>
        public double RatedCurrent => this.FilteredSoftStarter.Starter.RatedCurrent;

        public string OverloadClass => this.FilteredSoftStarter.Starter.OverloadClass;

        /// <summary>
        /// Thermal load in whole percent, rounded up so the list never shows less than the load.
        /// </summary>
        public int ThermalLoadPercentage
        {
            get
            {
                double load = this.FilteredSoftStarter.ThermalLoadPercentage;
                return double.IsFinite(load) ? (int)Math.Ceiling(load - 1e-9) : int.MaxValue;
            }
        }

        public bool IsOverloadClassApplicable => this.FilteredSoftStarter.Starter.IsOverloadClassApplicable;

        public bool HasAdditionalFan => this.FilteredSoftStarter.Starter.HasAdditionalFan;

        /// <summary>
        /// The family text, e.g. "3RW40".
        /// </summary>
        public object Family => this.FilteredSoftStarter.Starter.Family ?? string.Empty;

        public bool IsInsideDelta => this.FilteredSoftStarter.Starter.IsInsideDelta;

        /// <summary>
        /// True for fail-safe starters, which the list shows in their own section.
        /// </summary>
        public bool IsFailSafe => this.FilteredSoftStarter.Starter.IsFailSafe;
    }
}
