/*
 * Base for support list items, with an IsSelected flag that raises change notifications.
 */
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Support;

public abstract class SupportSelectableItem : MvxNotifyPropertyChanged
{
    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}
