/*
 * Holds a news entry's title and details, plus a settable remove command that receives the entry
 * itself.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Home
{
    public class NewsItemViewModel : MvxNotifyPropertyChanged
    {
        public IMvxCommand<NewsItemViewModel> RemoveCommand { get; set; }

        public string Title { get; set; }
        public string Details { get; set; }
    }
}
