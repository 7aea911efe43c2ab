/*
 * Declares an item with a settable Name plus MvvmCross and standard property change notifications.
 */
using System.ComponentModel;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Alrinor
{
    public interface IRenamableItem : IMvxNotifyPropertyChanged, INotifyPropertyChanged, INotifyPropertyChanging
    {
        public string Name { get; set; }
    }
}
