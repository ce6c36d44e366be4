using System;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Carries what to do when the help cannot be shown.
    /// </summary>
    public class ShowHelpFileCommandData
    {
        public ShowHelpFileCommandData(Action onCannotRunHelpFile)
        {
            OnCannotRunHelpFile = onCannotRunHelpFile;
        }

        public Action OnCannotRunHelpFile { get; }
    }

    /// <summary>
    /// Asks the host's help service for the help in the UI language. A missing service, a
    /// refusal or a failure of the service runs the data's action instead.
    /// </summary>
    public class ShowHelpFileCommand : ICommand<ShowHelpFileCommandData>
    {
        private readonly IShowHelpService helpService;
        private readonly IApplicationSettings settings;

        public ShowHelpFileCommand(IShowHelpService helpService, IApplicationSettings settings)
        {
            this.helpService = helpService;
            this.settings = settings;
        }

        public void Execute(ShowHelpFileCommandData commandData)
        {
            bool shown;
            try
            {
                shown = helpService != null && helpService.ShowHelp(settings.ActiveUILanguage.Key);
            }
            catch (Exception)
            {
                // The host's viewer may fail in any way; the user only needs to know the help
                // could not be opened.
                shown = false;
            }

            if (!shown)
            {
                commandData.OnCannotRunHelpFile();
            }
        }
    }
}
