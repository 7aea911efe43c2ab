/*
 * Account row whose IsLoading flag raises property-change notification only when its value
 * actually changes.
 */
namespace MelneLin.ViewModels.Account
{
    public abstract class AccountInfoLoadableItem : AccountInfoItem
    {
        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
    }
}
