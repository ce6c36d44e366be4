using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the data form of a custom item type to create an item (empty or as a copy) or to edit
    /// a stored one (IsEdit); the saved item goes to the data's callback.
    /// </summary>
    public class CreateItemCommand<T> : ICommand<CreateItemCommandData<T>>
    {
        private readonly IItemCreationService<T> creationService;

        public CreateItemCommand(IItemCreationService<T> creationService)
        {
            this.creationService = creationService;
        }

        public void Execute(CreateItemCommandData<T> data)
        {
            if (data.IsEdit)
            {
                creationService.Edit(data.Template, data.Created);
            }
            else
            {
                creationService.Create(data.Template, data.Created);
            }
        }
    }
}
