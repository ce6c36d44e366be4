using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the additional functions form with the current choice. The result is not returned
    /// here: OK publishes AdditionalFunctionsSelected, Cancel leaves everything as it was.
    /// </summary>
    public class SelectAdditionalFunctionsCommandData
    {
        /// <param name="current">The functions the filterer uses now (the form edits a copy).</param>
        /// <param name="isSimulationBasedOnLoadClass">Whether the simulation runs on a load class;
        /// only then may motor overload protection be switched off.</param>
        /// <param name="communicationModules">The communication modules the catalogue offers
        /// (null = none besides "without").</param>
        public SelectAdditionalFunctionsCommandData(AdditionalFunctions current, bool isSimulationBasedOnLoadClass, IEnumerable<string> communicationModules = null)
        {
            Current = current;
            IsSimulationBasedOnLoadClass = isSimulationBasedOnLoadClass;
            CommunicationModules = communicationModules?.ToList() ?? new List<string>();
        }

        public AdditionalFunctions Current { get; }

        public bool IsSimulationBasedOnLoadClass { get; }

        public IList<string> CommunicationModules { get; }
    }

    /// <summary>
    /// Shows the additional functions form through its presenter.
    /// </summary>
    public class SelectAdditionalFunctionsCommand : ICommand<SelectAdditionalFunctionsCommandData>
    {
        private readonly AdditionalFunctionsFormPresenter presenter;

        public SelectAdditionalFunctionsCommand(AdditionalFunctionsFormPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Execute(SelectAdditionalFunctionsCommandData data)
        {
            presenter.Open(data.Current, data.IsSimulationBasedOnLoadClass, data.CommunicationModules);
        }
    }
}
