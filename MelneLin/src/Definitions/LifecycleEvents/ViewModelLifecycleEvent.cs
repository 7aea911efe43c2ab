/*
 * Abstract base for lifecycle events; each holds the view model it concerns, set once at
 * construction.
 */
using MvvmCross.ViewModels;

namespace MelneLin.Definitions.LifecycleEvents
{
    public abstract class ViewModelLifecycleEvent
    {
        protected ViewModelLifecycleEvent(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }
}
