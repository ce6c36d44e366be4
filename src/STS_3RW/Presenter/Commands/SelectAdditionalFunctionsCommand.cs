using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the additional functions form with the current choice; OK publishes
    /// AdditionalFunctionsSelected, Cancel leaves everything as it was.
    /// </summary>
    public class SelectAdditionalFunctionsCommandData
    {
        public SelectAdditionalFunctionsCommandData(AdditionalFunctions current, bool isSimulationBasedOnLoadClass, IEnumerable<string> communicationModules)
        {
            Current = current;
            IsSimulationBasedOnLoadClass = isSimulationBasedOnLoadClass;
            CommunicationModules = communicationModules;
        }

        public AdditionalFunctions Current { get; }

        public bool IsSimulationBasedOnLoadClass { get; }

        /// <summary>The modules the catalogue offers besides "without".</summary>
        public IEnumerable<string> CommunicationModules { get; }
    }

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
