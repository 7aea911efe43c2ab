/*
 * Declares access to the top MvvmCross view model, which may be null.
 */
using MvvmCross.ViewModels;

namespace MelneLin.Services.Interfaces
{
    public interface INavigationServiceHelper
    {
        IMvxViewModel? GetTopViewModel();
    }
}
