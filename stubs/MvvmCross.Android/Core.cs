// Stand-in for MvvmCross's Android setup and platform services as the Android head calls them
// (MvvmCross.Platforms.Android.Core, MvvmCross.Platforms.Android, the IoC options and the view
// lookup of MvvmCross.IoC / MvvmCross.ViewModels, MvvmCross.Exceptions, the resource loader plugin's
// namespace): the setup builds the IoC container, registers the platform services, the presenter and
// the target bindings, then constructs and initializes the App; the top activity is tracked from the
// activity lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using View = Android.Views.View;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }

        public MvxException(Exception innerException, string message) : base(message, innerException)
        {
        }
    }
}

namespace MvvmCross.Plugin.ResourceLoader
{
    /// <summary>
    /// Named by the head (a using only); no member of it is called.
    /// </summary>
    public interface IMvxResourceLoader
    {
    }
}

namespace MvvmCross.IoC
{
    /// <summary>
    /// Which properties the container injects. The stand-in container always injects the
    /// [MvxInject] properties only, which is the one choice the head makes (MvxInject).
    /// </summary>
    public class MvxPropertyInjectorOptions
    {
        public static MvxPropertyInjectorOptions MvxInject { get; } = new MvxPropertyInjectorOptions();
    }

    public interface IMvxIocOptions
    {
        MvxPropertyInjectorOptions PropertyInjectorOptions { get; }
    }

    public class MvxIocOptions : IMvxIocOptions
    {
        public MvxPropertyInjectorOptions PropertyInjectorOptions { get; set; } = MvxPropertyInjectorOptions.MvxInject;
    }

    /// <summary>
    /// The property injector (the head only names it): injection is done by the container.
    /// </summary>
    public class MvxPropertyInjector
    {
    }

    /// <summary>
    /// Builds a map (view model type → view type) from the given assemblies.
    /// </summary>
    public interface IMvxTypeToTypeLookupBuilder
    {
        IDictionary<Type, Type> Build(IEnumerable<Assembly> sourceAssemblies);
    }
}

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Finds each concrete view (activity or fragment typed to a view model) and maps its view model
    /// type to it; <see cref="FilterViews"/> may drop candidates, the first view left per view model
    /// wins.
    /// </summary>
    public class MvxViewModelViewLookupBuilder : IMvxTypeToTypeLookupBuilder
    {
        public virtual IDictionary<Type, Type> Build(IEnumerable<Assembly> sourceAssemblies)
        {
            var views = sourceAssemblies
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .Select(t => new KeyValuePair<Type, Type>(ViewModelTypeOf(t), t))
                .Where(p => p.Key != null);

            var lookup = new Dictionary<Type, Type>();
            foreach (var pair in FilterViews(views))
                lookup.TryAdd(pair.Key, pair.Value);

            return lookup;
        }

        protected virtual IEnumerable<KeyValuePair<Type, Type>> FilterViews(IEnumerable<KeyValuePair<Type, Type>> views) => views;

        /// <summary>
        /// The view model type a view is typed to (IMvxAndroidView&lt;T&gt; or IMvxFragmentView&lt;T&gt;).
        /// </summary>
        internal static Type ViewModelTypeOf(Type viewType) =>
            viewType.GetInterfaces()
                .Where(i => i.IsGenericType &&
                            (i.GetGenericTypeDefinition() == typeof(IMvxAndroidView<>) || i.GetGenericTypeDefinition() == typeof(IMvxFragmentView<>)))
                .Select(i => i.GetGenericArguments()[0])
                .FirstOrDefault();

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>
    /// The live activities in start order, from the activity lifecycle (the Mvx views report their
    /// own creation too, so an activity is known while its OnCreate still runs). Also the app's
    /// lifetime: Deactivated when the last activity stops, ActivatedFromMemory when one starts again.
    /// </summary>
    public class MvxAndroidCurrentTopActivity : Java.Lang.Object, IMvxAndroidCurrentTopActivity, Application.IActivityLifecycleCallbacks
    {
        private readonly List<Activity> _activities = new List<Activity>();
        private readonly MvxLifetimeMonitor _lifetime;
        private int _started;
        private bool _wentToBackground;

        public MvxAndroidCurrentTopActivity(MvxLifetimeMonitor lifetime)
        {
            _lifetime = lifetime;
        }

        public Activity Activity
        {
            get
            {
                lock (_activities)
                    return _activities.LastOrDefault(a => !a.IsFinishing && !a.IsDestroyed);
            }
        }

        internal IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (_activities)
                    return _activities.Where(a => !a.IsDestroyed).ToList();
            }
        }

        internal void Created(Activity activity)
        {
            lock (_activities)
            {
                if (!_activities.Contains(activity))
                    _activities.Add(activity);
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Created(activity);

        public void OnActivityStarted(Activity activity)
        {
            if (_started++ == 0 && _wentToBackground)
                _lifetime?.FireLifetimeChanged(MvxLifetimeEvent.ActivatedFromMemory);
        }

        public void OnActivityResumed(Activity activity)
        {
            if (activity.IsFinishing || activity.IsDestroyed)
                return;

            lock (_activities)
            {
                // The resumed one is on top.
                _activities.Remove(activity);
                _activities.Add(activity);
            }
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
            if (_started > 0 && --_started == 0)
            {
                _wentToBackground = true;
                _lifetime?.FireLifetimeChanged(MvxLifetimeEvent.Deactivated);
            }
        }

        public void OnActivityDestroyed(Activity activity)
        {
            lock (_activities)
                _activities.Remove(activity);
        }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    using MvvmCross.Platforms.Android;

    /// <summary>
    /// Runs actions on the main thread: at once when called on it, else from its queue. An
    /// exception of the action is logged, and the caller goes on.
    /// </summary>
    public class MvxAndroidMainThreadDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public Task ExecuteOnMainThreadAsync(Action action)
        {
            if (global::Android.OS.Looper.IsMainThread)
            {
                Run(action);
                return Task.CompletedTask;
            }

            // From another thread the action waits in the main thread's queue.
            var done = new TaskCompletionSource<bool>();
            new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper).Post(() =>
            {
                Run(action);
                done.SetResult(true);
            });
            return done.Task;
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (Mvx.IoCProvider.TryResolve<ILoggerFactory>(out var factory))
                    factory.CreateLogger("MvvmCross").LogError(exception, "Exception masked in an action on the main thread");
            }
        }
    }

    /// <summary>
    /// The Android setup. <see cref="Initialize"/> runs once: IoC container, logging, the platform
    /// services (top activity, main thread dispatcher, lifetime, presenter, target bindings),
    /// InitializeFirstChance, then the App: constructed through the container, registered as
    /// IMvxApplication, Initialize(). Starting the app is left to the splash screen.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup()
        {
        }

        /// <summary>
        /// The assemblies holding the views: the one the setup subclass lives in.
        /// </summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        internal void Initialize()
        {
            var iocProvider = MvxIoCProvider.Initialize();
            iocProvider.RegisterSingleton<IMvxIocOptions>(CreateIocOptions());

            var loggerFactory = CreateLogFactory() ?? NullLoggerFactory.Instance;
            var loggerProvider = CreateLogProvider();
            if (loggerProvider != null)
                loggerFactory.AddProvider(loggerProvider);
            iocProvider.RegisterSingleton<ILoggerFactory>(loggerFactory);

            RegisterPlatformServices(iocProvider);
            InitializeFirstChance(iocProvider);

            var application = CreateApp(iocProvider);
            iocProvider.RegisterSingleton<IMvxApplication>(application);
            application.Initialize();
        }

        protected virtual ILoggerProvider CreateLogProvider() => null;

        protected virtual ILoggerFactory CreateLogFactory() => null;

        protected virtual IMvxIocOptions CreateIocOptions() => new MvxIocOptions();

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);

        /// <summary>
        /// Platform registrations of the app; the base registers the default view lookup builder.
        /// </summary>
        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) =>
            iocProvider.LazyConstructAndRegisterSingleton<IMvxTypeToTypeLookupBuilder, MvxViewModelViewLookupBuilder>();

        /// <summary>
        /// The base registers "Click" and "Visible" for every view.
        /// </summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<View>("Click", view => new MvxViewClickBinding(view));
            registry.RegisterCustomBindingFactory<View>("Visible", view => new MvxViewVisibleBinding(view));
        }

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        private void RegisterPlatformServices(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxAndroidMainThreadDispatcher());

            var lifetime = new MvxLifetimeMonitor();
            iocProvider.RegisterSingleton<IMvxLifetime>(lifetime);

            var topActivity = new MvxAndroidCurrentTopActivity(lifetime);
            (Application.Context as Application)?.RegisterActivityLifecycleCallbacks(topActivity);
            iocProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(topActivity);
            iocProvider.RegisterSingleton(topActivity);

            var registry = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(registry);
            iocProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);

            var presenter = CreateViewPresenter();
            iocProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            iocProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => iocProvider.IoCConstruct<TApplication>();
    }

    /// <summary>
    /// The one setup of the process: made and initialized by the first one that needs it (the
    /// splash screen, an activity or a service started before any setup ran).
    /// </summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Gate = new object();
        private static MvxAndroidSetupSingleton _instance;
        private MvxAndroidSetup _setup;

        private MvxAndroidSetupSingleton()
        {
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Gate)
                return _instance ??= new MvxAndroidSetupSingleton();
        }

        /// <summary>
        /// Runs the setup class found among the loaded assemblies, once.
        /// </summary>
        public void EnsureInitialized() => EnsureInitialized(null);

        /// <summary>
        /// Runs the given setup class (or the one found) once; later calls do nothing.
        /// </summary>
        internal void EnsureInitialized(Type setupType)
        {
            lock (Gate)
            {
                if (_setup != null)
                    return;

                setupType ??= FindSetupType()
                              ?? throw new InvalidOperationException("No MvxAndroidSetup class with a parameterless constructor is loaded");
                var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType);
                setup.Initialize();
                _setup = setup;
            }
        }

        private static Type FindSetupType() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .FirstOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
    }

}
