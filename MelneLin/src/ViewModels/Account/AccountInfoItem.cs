/*
 * Base account list row holding a title and description, with change notification.
 */
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Account
{
    public class AccountInfoItem : MvxNotifyPropertyChanged
    {
        public string Title { get; set; }

        public string Description { get; set; }
    }
}
