// Stand-in for MvvmCross's base helpers (MvvmCross.Base: value event args, the main-thread
// dispatcher) and app lifetime events (MvvmCross.Core).
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public static class MvxEventHandlerExtensions
    {
        public static void Raise<T>(this EventHandler<MvxValueEventArgs<T>> eventHandler, object sender, T value) =>
            eventHandler?.Invoke(sender, new MvxValueEventArgs<T>(value));
    }

    /// <summary>
    /// Runs actions on the UI thread. The platform registers one in the IoC container; without it
    /// actions run inline on the calling thread.
    /// </summary>
    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action);
    }

    public static class MvxMainThread
    {
        public static Task ExecuteOnMainThreadAsync(Action action)
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
                return dispatcher.ExecuteOnMainThreadAsync(action);

            action();
            return Task.CompletedTask;
        }
    }
}

namespace MvvmCross.Core
{
    public enum MvxLifetimeEvent
    {
        ActivatedFromMemory,
        Deactivated,
        Closing,
        Resumed,
        Dormant
    }

    public class MvxLifetimeEventArgs : EventArgs
    {
        public MvxLifetimeEventArgs(MvxLifetimeEvent lifetimeEvent)
        {
            LifetimeEvent = lifetimeEvent;
        }

        public MvxLifetimeEvent LifetimeEvent { get; }
    }

    public interface IMvxLifetime
    {
        event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;
    }

    /// <summary>
    /// The app's lifetime source: the platform registers it as IMvxLifetime and reports each
    /// change through <see cref="FireLifetimeChanged"/>.
    /// </summary>
    public class MvxLifetimeMonitor : IMvxLifetime
    {
        public event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;

        public void FireLifetimeChanged(MvxLifetimeEvent lifetimeEvent) =>
            LifetimeChanged?.Invoke(this, new MvxLifetimeEventArgs(lifetimeEvent));
    }
}
