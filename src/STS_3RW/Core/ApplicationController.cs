using System;
using System.Collections.Generic;
using STS_3RW.Helpers;
using STS_3RW.Presenter.Commands;

namespace STS_3RW.Core
{
    /// <summary>
    /// Finds the command for a data object in the dependency container and runs it on the
    /// caller's thread. A command that opens a form may start the form's Run without awaiting it,
    /// so Execute returns while the form is open.
    /// </summary>
    public class ApplicationController : IApplicationController
    {
        private readonly IDependencyContainer container;

        public ApplicationController(IDependencyContainer container)
        {
            ArgumentHelper.IsArgumentNull(container);
            this.container = container;
        }

        /// <summary>
        /// Throws InvalidOperationException when no command is registered for the data type (e.g.
        /// a custom-item command on a mobile platform). The command is looked up at each call, so
        /// commands registered after this controller are found.
        /// </summary>
        public void Execute<TCommandData>(TCommandData commandData)
        {
            ICommand<TCommandData> command;
            try
            {
                command = container.GetInstance<ICommand<TCommandData>>();
            }
            catch (KeyNotFoundException e)
            {
                throw new InvalidOperationException($"No command is registered for {typeof(TCommandData).Name}.", e);
            }

            if (command == null)
            {
                throw new InvalidOperationException($"No command is registered for {typeof(TCommandData).Name}.");
            }

            command.Execute(commandData);
        }
    }
}
