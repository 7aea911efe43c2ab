/*
 * Relays view model lifecycle notifications to OnDestroy subscribers.
 */
using System;
using MelneLin.Definitions.EventArguments;
using MelneLin.Definitions.LifecycleEvents;
using MelneLin.Services.Interfaces;

namespace MelneLin.Services
{
    public class ViewModelLifecycleObserver : IViewModelLifecycleObserver
    {
        public event EventHandler<ViewModelDestroyedEventArgs> OnDestroy;

        public void Notify(ViewModelLifecycleEvent lifecycleEvent)
        {
            // Every event is raised as OnDestroy with just its view model, whatever the kind of
            // event.
            OnDestroy?.Invoke(this, new ViewModelDestroyedEventArgs(lifecycleEvent.ViewModel));
        }
    }
}
