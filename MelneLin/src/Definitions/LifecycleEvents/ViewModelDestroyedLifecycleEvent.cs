/*
 * Lifecycle event marking a view model as destroyed; it adds no data to its base.
 */
using MvvmCross.ViewModels;

namespace MelneLin.Definitions.LifecycleEvents
{
    public class ViewModelDestroyedLifecycleEvent : ViewModelLifecycleEvent
    {
        public ViewModelDestroyedLifecycleEvent(IMvxViewModel viewModel) : base(viewModel)
        {
        }
    }
}
