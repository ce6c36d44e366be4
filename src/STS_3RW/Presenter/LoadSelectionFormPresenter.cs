/*
 * Lists the repository's custom loads in the caller's metric, and passes a copy of the load picked
 * on OK to the callback given to Open. Create, copy and edit go through the controller as
 * CreateItemCommandData, and their saved callback refreshes the list with the saved load picked.
 * Delete and import refresh it too. listedLoads holds the last list read, and every pick is
 * resolved against it by designation. Buttons that change loads are enabled only when a writable
 * repository is present.
 */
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
    /// the caller.
    /// </summary>
    public class LoadSelectionFormPresenter : FormPresenter
    {
        private readonly ILoadSelectionForm view;
        private readonly ICustomLoadRepository repository;
        private readonly IApplicationController controller;

        /// <summary>
        /// The loads currently shown. Find searches only this list, so a pick always refers to a
        /// row of the grid.
        /// </summary>
        private List<Load> listedLoads = new List<Load>();
        private Action<Load> loadSelected;
        /// <summary>
        /// Taken from the last Open. It sets the grid headers, the metric the list is read in, and
        /// the metric of a newly created load.
        /// </summary>
        private MetricSystem metric = MetricSystem.SI;

        public LoadSelectionFormPresenter(ILoadSelectionForm view, ICustomLoadRepository repository, IApplicationController controller)
            : base(view.Run, view.CloseForm)
        {
            this.view = view;
            this.repository = repository;
            this.controller = controller;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
            MarkClosed();
        }

        /// <summary>
        /// Opens the form with the current load picked when it is a custom one.
        /// </summary>
        public void Open(SelectLoadCommandData data)
        {
            loadSelected = data.LoadSelected;
            metric = data.Metric;
            view.InsertUnitsIntoDataGridViewHeaders(
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.Speed, metric),
                UnitConverter.Unit(Quantity.Torque, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric));
            // The list holds custom loads only, so a non-custom current load leaves nothing
            // picked.
            RefreshLoads(data.Current?.IsCustom == true ? data.Current.Designation : null);

            // Returns while the form stays open; OK or Cancel closes it later.
            Run();
        }

        /// <summary>
        /// Copy, edit and delete need a picked load.
        /// </summary>
        public void LoadSelectionChanged()
        {
            // A null repository disables every changing button, the same as a read-only one.
            var canChange = repository != null && !repository.IsReadOnly;
            var hasPick = SelectedLoad() != null;
            view.CreateNewEnabled = canChange;
            view.ImportEnabled = canChange;
            view.CreateCopyEnabled = canChange && hasPick;
            view.EditEnabled = canChange && hasPick;
            view.DeleteEnabled = canChange && hasPick;
        }

        public void OkButtonClicked()
        {
            var load = SelectedLoad();
            if (load == null)
            {
                RefuseOk("Error_NoSuitableCustomLoad");
                return;
            }

            // The form closes before the callback runs, and the caller gets a copy rather than the
            // listed instance.
            CancelButtonClicked();
            loadSelected?.Invoke(new Load(load, false));
        }

        public void CreateNewButtonClicked()
        {
            if (CanChangeCustomLoads())
            {
                controller.Execute(new CreateItemCommandData<Load>(new Load { Metric = metric }, LoadSaved));
            }
        }

        public void CreateCopyButtonClicked()
        {
            var load = SelectedLoad();
            if (load != null && CanChangeCustomLoads())
            {
                controller.Execute(new CreateItemCommandData<Load>(new Load(load, false), LoadSaved));
            }
        }

        public void EditButtonClicked()
        {
            var load = SelectedLoad();
            if (load != null && CanChangeCustomLoads())
            {
                // Differs from the copy only in the final flag passed to the command.
                controller.Execute(new CreateItemCommandData<Load>(new Load(load, false), LoadSaved, true));
            }
        }

        /// <summary>
        /// Asks first; the data tab learns of the deletion through ItemDeleted.
        /// </summary>
        public void DeleteButtonClicked()
        {
            var load = SelectedLoad();
            if (load != null && CanChangeCustomLoads())
            {
                view.AskYesOrNo(
                    LocalizationHelper.GetString("DeleteButton_Description"),
                    LocalizationHelper.GetString("LoadSelection_DeleteLoad_Question"),
                    () =>
                    {
                        // The refresh that follows picks nothing, which disables copy, edit and
                        // delete again.
                        repository.Delete(load.Designation);
                        EventAggregator.Instance.Publish(new ItemDeleted<Load>(load));
                        RefreshLoads(null);
                    });
            }
        }

        public void ImportButtonClicked()
        {
            if (CanChangeCustomLoads())
            {
                // After the import, the previous pick is kept when its designation is still
                // listed.
                controller.Execute(new ImportLoadTemplateCommandData(view, metric, () => RefreshLoads(SelectedDesignation())));
            }
        }

        private void LoadSaved(Load load)
        {
            // Picks the saved load by its designation as saved, which may differ after an edit.
            RefreshLoads(load.Designation);
        }

        private void RefreshLoads(string designationToSelect)
        {
            // Reread from the repository in the form's metric on every refresh.
            listedLoads = repository == null ? new List<Load>() : repository.GetLoads(metric).ToList();
            view.SetLoads(listedLoads.Select(l => new ViewLoad(l)).ToList());
            var match = Find(designationToSelect);
            // An empty sequence clears the pick when nothing matches.
            view.SelectedCustomLoads = match == null ? Enumerable.Empty<string>() : new[] { match.Designation };
            // Applied here so the button states follow the pick just set.
            LoadSelectionChanged();
        }

        private bool CanChangeCustomLoads()
        {
            // The error is raised on each attempt against a read-only repository; a null
            // repository returns false with no message.
            if (repository?.IsReadOnly == true)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("CustomLoadRepository_ReadOnly_Error")));
            }

            return repository?.IsReadOnly == false;
        }

        private Load SelectedLoad()
        {
            return Find(SelectedDesignation());
        }

        private string SelectedDesignation()
        {
            return view.SelectedCustomLoads?.FirstOrDefault();
        }

        private Load Find(string designation)
        {
            // A null designation never matches. Both sides are trimmed and case is ignored, so "
            // Fan" finds "fan".
            return listedLoads.FirstOrDefault(l => designation != null && string.Equals(l.Designation?.Trim(), designation.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
