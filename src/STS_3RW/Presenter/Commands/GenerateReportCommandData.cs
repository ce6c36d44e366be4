using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using STS_3RW.Model;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// What a report is made from: the presenters that hold the simulation (read through a
    /// visitor), the culture the report is written in, and what to do when no report can be made
    /// (no starter chosen).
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
    /// The order-list model of the chosen starter (GenerateReportCommand.GetContactorsForOrder,
    /// taken by SelectionTabPresenter.GetReportModel): its final article number, the line
    /// contactors that go with it, and one row per article number of that starter on the order
    /// list (the final one first) with the contactor article numbers to order with it. Empty
    /// (StarterModel null, no rows) when no starter is chosen.
    /// </summary>
    public class ContactorOrderModel
    {
        public ContactorOrderModel(string starterModel, string finalMLFB, IList<LineContactor> contactors, IList<ContactorOrderRow> rows)
        {
            StarterModel = starterModel;
            FinalMLFB = finalMLFB;
            Contactors = contactors ?? new List<LineContactor>();
            Rows = rows ?? new List<ContactorOrderRow>();
        }

        /// <summary>Model id of the chosen starter, or null when none is chosen.</summary>
        public string StarterModel { get; }

        public string FinalMLFB { get; }

        /// <summary>The line contactors of the chosen starter (mandatory and optional).</summary>
        public IList<LineContactor> Contactors { get; }

        /// <summary>True when the chosen starter cannot run without a line contactor.</summary>
        public bool IsContactorMandatory => Contactors.Any(c => c.IsMandatory);

        public IList<ContactorOrderRow> Rows { get; }
    }

    /// <summary>
    /// One article number of the chosen starter with the contactor article numbers ordered with it.
    /// </summary>
    public class ContactorOrderRow
    {
        public ContactorOrderRow(string mlfb, IList<string> contactorArticleNumbers)
        {
            MLFB = mlfb;
            ContactorArticleNumbers = contactorArticleNumbers ?? new List<string>();
        }

        public string MLFB { get; }

        public IList<string> ContactorArticleNumbers { get; }
    }
}
