using System.Collections.Generic;
using STS_3RW.Model;
using STS_3RW.Model.SaveProject;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published when a project file or a saved state has been read; the engine replaces its
    /// model, filterer and presenters with the opened ones and shows the last message.
    /// </summary>
    public class ProjectOpened
    {
        public ProjectOpened(SaveModel saveModel, IEnumerable<NotificationMessage> notificationMessages)
        {
            SaveModel = saveModel;
            NotificationMessages = notificationMessages;
        }

        public SaveModel SaveModel { get; }

        /// <summary>What the user should learn about the opened project; may be empty.</summary>
        public IEnumerable<NotificationMessage> NotificationMessages { get; }
    }
}
