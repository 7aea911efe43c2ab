namespace MelneLin.ViewModels.Support.MasterDetail
{
    /// <summary>
    /// The list entry of a new request being written; IsCreating is true while it is being sent.
    /// </summary>
    public class DraftTicketItemViewModel : SupportSelectableItem
    {
        private bool _isCreating;

        public bool IsCreating
        {
            get => _isCreating;
            set => SetProperty(ref _isCreating, value);
        }
    }
}
