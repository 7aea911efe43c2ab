/*
 * Declares Notify for view model lifecycle events and an OnDestroy event carrying
 * ViewModelDestroyedEventArgs.
 */
using System;
using MelneLin.Definitions.EventArguments;
using MelneLin.Definitions.LifecycleEvents;

namespace MelneLin.Services.Interfaces
{
    public interface IViewModelLifecycleObserver
    {
        event EventHandler<ViewModelDestroyedEventArgs> OnDestroy;
        void Notify(ViewModelLifecycleEvent lifecycleEvent);
    }
}
