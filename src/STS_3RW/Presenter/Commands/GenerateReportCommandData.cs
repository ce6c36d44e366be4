using System;
using System.Collections.Generic;
using System.Globalization;
using STS_3RW.Model;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// What a report is made from: the presenters that hold the simulation, the report culture,
    /// and what to do when no report can be made (no starter chosen).
    /// </summary>
    public class GenerateReportCommandData
    {
        public GenerateReportCommandData(List<IVisitablePresenter> presenters, CultureInfo culture, Action invalidReportContentAction)
        {
            Presenters = presenters;
            Culture = culture;
            InvalidReportContentAction = invalidReportContentAction;
        }

        public List<IVisitablePresenter> Presenters { get; }

        public CultureInfo Culture { get; }

        public Action InvalidReportContentAction { get; }
    }

    /// <summary>
    /// The order model of the chosen starter, taken by SelectionTabPresenter.GetReportModel: its
    /// final article number and the line contactors ordered with it. StarterModel is null when no
    /// starter is chosen.
    /// </summary>
    public class ContactorOrderModel
    {
        public ContactorOrderModel(string starterModel, string finalMLFB, IList<LineContactor> contactors)
        {
            StarterModel = starterModel;
            FinalMLFB = finalMLFB;
            Contactors = contactors;
        }

        public string StarterModel { get; }

        public string FinalMLFB { get; }

        public IList<LineContactor> Contactors { get; }
    }
}
