using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Drives the load selection form: lists the custom loads and hands the load picked with OK to
    /// the caller. Creating, copying and editing go to the load data form through
    /// CreateItemCommandData; deleting and importing are done from here.
    /// </summary>
    public class LoadSelectionFormPresenter : PresenterBase
    {
        private readonly ILoadSelectionForm view;
        private readonly ICustomLoadRepository repository;
        private readonly IApplicationController controller;

        private List<Load> listedLoads = new List<Load>();
        private Action<Load> loadSelected;
        private MetricSystem metric = MetricSystem.SI;
        private bool isOpen;

        public LoadSelectionFormPresenter(ILoadSelectionForm view, ICustomLoadRepository repository, IApplicationController controller)
        {
            ArgumentHelper.IsArgumentNull(view);
            this.view = view;
            this.repository = repository;
            this.controller = controller;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;

            // The view builds its OK element with the value false, which the host reads as
            // "shown"; one open-and-close pair gives it the closed state before the first Open.
            _ = view.Run();
            view.CloseForm();
        }

        /// <summary>
        /// Opens the form with the current load picked when it is a custom one; the load chosen
        /// with OK goes to data.LoadSelected.
        /// </summary>
        public void Open(SelectLoadCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            loadSelected = data.LoadSelected;
            metric = data.Metric;
            view.InsertUnitsIntoDataGridViewHeaders(
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.Speed, metric),
                UnitConverter.Unit(Quantity.Torque, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric));

            var current = data.Current;
            RefreshLoads(current != null && current.IsCustom ? current.Designation : null);

            isOpen = true;
            // Not awaited: the form stays open until OK or Cancel closes it.
            _ = view.Run();
        }

        /// <summary>
        /// Copy, edit and delete need a picked load.
        /// </summary>
        public void LoadSelectionChanged()
        {
            UpdateButtons();
        }

        /// <summary>
        /// Hands the picked load to the caller and closes the form; without a pick the form stays
        /// open with a notice.
        /// </summary>
        public void OkButtonClicked()
        {
            var load = SelectedLoad();
            if (load == null)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Error_NoSuitableCustomLoad")));
                KeepOpen();
                return;
            }

            Close();
            loadSelected?.Invoke(new Load(load, false));
        }

        public void CancelButtonClicked()
        {
            Close();
        }

        public void CreateNewButtonClicked()
        {
            if (!CanChangeCustomLoads())
            {
                return;
            }

            var template = new Load { Metric = metric };
            controller.Execute(new CreateItemCommandData<Load>(template, LoadSaved));
        }

        public void CreateCopyButtonClicked()
        {
            var load = SelectedLoad();
            if (load == null || !CanChangeCustomLoads())
            {
                return;
            }

            controller.Execute(new CreateItemCommandData<Load>(new Load(load, false), LoadSaved));
        }

        public void EditButtonClicked()
        {
            var load = SelectedLoad();
            if (load == null || !CanChangeCustomLoads())
            {
                return;
            }

            controller.Execute(new CreateItemCommandData<Load>(new Load(load, false), LoadSaved, true));
        }

        /// <summary>
        /// Asks first, then removes the picked load and tells the data tab (ItemDeleted).
        /// </summary>
        public void DeleteButtonClicked()
        {
            var load = SelectedLoad();
            if (load == null || !CanChangeCustomLoads())
            {
                return;
            }

            view.AskYesOrNo(
                LocalizationHelper.GetString("DeleteButton_Description"),
                LocalizationHelper.GetString("LoadSelection_DeleteLoad_Question"),
                () => DeleteLoad(load));
        }

        public void ImportButtonClicked()
        {
            if (!CanChangeCustomLoads())
            {
                return;
            }

            controller.Execute(new ImportLoadTemplateCommandData(view, metric, () => RefreshLoads(SelectedDesignation())));
        }

        private void DeleteLoad(Load load)
        {
            repository.Delete(load.Designation);
            EventAggregator.Instance.Publish(new ItemDeleted<Load>(load));
            RefreshLoads(null);
        }

        private void LoadSaved(Load load)
        {
            if (load != null)
            {
                RefreshLoads(load.Designation);
            }
        }

        private void RefreshLoads(string designationToSelect)
        {
            listedLoads = repository == null ? new List<Load>() : repository.GetLoads(metric).ToList();
            view.SetLoads(listedLoads.Select(l => new ViewLoad(l)).ToList());
            var match = listedLoads.FirstOrDefault(l => SameDesignation(l.Designation, designationToSelect));
            view.SelectedCustomLoads = match == null ? Enumerable.Empty<string>() : new[] { match.Designation };
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            var canChange = repository != null && !repository.IsReadOnly;
            var hasPick = SelectedLoad() != null;
            view.CreateNewEnabled = canChange;
            view.ImportEnabled = canChange;
            view.CreateCopyEnabled = canChange && hasPick;
            view.EditEnabled = canChange && hasPick;
            view.DeleteEnabled = canChange && hasPick;
        }

        private bool CanChangeCustomLoads()
        {
            if (repository == null)
            {
                return false;
            }

            if (repository.IsReadOnly)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("CustomLoadRepository_ReadOnly_Error")));
                return false;
            }

            return true;
        }

        private Load SelectedLoad()
        {
            var designation = SelectedDesignation();
            return string.IsNullOrEmpty(designation) ? null : listedLoads.FirstOrDefault(l => SameDesignation(l.Designation, designation));
        }

        private string SelectedDesignation()
        {
            return view.SelectedCustomLoads?.FirstOrDefault();
        }

        private static bool SameDesignation(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The OK click has already set the OK element's value to true, which the host reads as
        /// "closed"; running the form again marks it open.
        /// </summary>
        private void KeepOpen()
        {
            if (isOpen)
            {
                _ = view.Run();
            }
        }

        private void Close()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            view.CloseForm();
        }
    }
}
