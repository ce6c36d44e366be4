using STS_3RW.Presenter.Commands;

namespace STS_3RW.Core
{
    /// <summary>
    /// Runs the command registered for a data object on the caller's thread; a command that opens
    /// a form may return while the form is open.
    /// </summary>
    public class ApplicationController : IApplicationController
    {
        private readonly IDependencyContainer container;

        public ApplicationController(IDependencyContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// The command is looked up at each call, so commands registered after this controller
        /// are found; an unregistered one throws KeyNotFoundException.
        /// </summary>
        public void Execute<TCommandData>(TCommandData commandData)
        {
            container.GetInstance<ICommand<TCommandData>>().Execute(commandData);
        }
    }
}
