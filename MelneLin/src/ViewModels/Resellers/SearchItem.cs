/*
 * Wraps a filter option with a selection flag that raises property-changed notifications, so bound
 * rows update as it toggles.
 */
namespace MelneLin.ViewModels.Resellers
{
    public class SearchItem<TParameter> : MvvmCross.ViewModels.MvxNotifyPropertyChanged
        where TParameter : class
    {
        public SearchItem(TParameter item)
        {
            Item = item;
        }
        
        public TParameter Item { get; }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
