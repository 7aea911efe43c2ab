// Stand-in for MvvmCross's Android views as the Android head calls them
// (MvvmCross.Platforms.Android.Views, .Views.Fragments, MvvmCross.DroidX.Material): activities and
// dialog fragments typed to a view model, with a binding context whose data context is the view
// model; the view model comes from the navigation request the view was started with (or is loaded
// by type for a launcher / link start) and hears the view's lifecycle: ViewCreated (create),
// ViewAppearing (start), ViewAppeared (resume), ViewDisappearing (pause), ViewDisappeared (stop),
// ViewDestroy (destroy). The splash screen runs the setup once and starts the app.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.AppCompat.App;
using Google.Android.Material.BottomSheet;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxBindingContextOwner
    {
        IMvxViewModel ViewModel { get; set; }

        object DataContext { get; set; }
    }

    public interface IMvxAndroidView<TViewModel> : IMvxAndroidView where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    public interface IMvxFragmentView : IMvxBindingContextOwner
    {
        IMvxViewModel ViewModel { get; set; }

        object DataContext { get; set; }
    }

    public interface IMvxFragmentView<TViewModel> : IMvxFragmentView where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// The requests views are started with: the presenter stores one under a key the intent
    /// carries; the started view takes its view model from it.
    /// </summary>
    internal static class MvxViewModelRequests
    {
        public const string ExtraKey = "MvxViewModelRequest";

        private static readonly ConcurrentDictionary<string, MvxViewModelRequest> Pending = new ConcurrentDictionary<string, MvxViewModelRequest>();

        public static string Add(MvxViewModelRequest request)
        {
            var key = Guid.NewGuid().ToString("N");
            Pending[key] = request;
            return key;
        }

        public static MvxViewModelRequest Find(string key) => key != null && Pending.TryGetValue(key, out var request) ? request : null;

        public static void Remove(string key)
        {
            if (key != null)
                Pending.TryRemove(key, out _);
        }

        /// <summary>
        /// The request's view model instance, else a view model loaded for the request (or for the
        /// view's own view model type when there is no request).
        /// </summary>
        public static IMvxViewModel Load(MvxViewModelRequest request, Type viewModelType, MvxBundle savedState = null)
        {
            if (request is MvxViewModelInstanceRequest { ViewModelInstance: { } instance })
                return instance;

            request ??= viewModelType == null || viewModelType.IsAbstract || viewModelType.IsInterface ? null : new MvxViewModelRequest(viewModelType);
            return request == null ? null : Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, savedState);
        }
    }

    /// <summary>
    /// An activity with a view model and an Android binding context (itself the layout inflater
    /// holder).
    /// </summary>
    public class MvxActivity : AppCompatActivity, IMvxAndroidView, IMvxLayoutInflaterHolder
    {
        private IMvxViewModel _viewModel;

        public MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        /// <summary>
        /// A binding set owned by this view, typed as <typeparamref name="TTarget"/>.
        /// </summary>
        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>()
            where TTarget : class, IMvxBindingContextOwner =>
            MvxBindingContextOwnerExtensions.CreateBindingSet<TTarget, TSource>(this as TTarget);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            if (Mvx.IoCProvider.TryResolve<MvxAndroidCurrentTopActivity>(out var topActivity))
                topActivity.Created(this);

            base.OnCreate(savedInstanceState);

            ViewModel ??= MvxViewModelRequests.Load(MvxViewModelRequests.Find(Intent.GetStringExtra(MvxViewModelRequests.ExtraKey)),
                MvxViewModelViewLookupBuilder.ViewModelTypeOf(GetType()));
            ViewModel?.ViewCreated();
        }

        /// <summary>
        /// Inflates the content within this activity's binding context.
        /// </summary>
        public override void SetContentView(int layoutResId)
        {
            using (MvxAndroidBindingContext.Inflating(BindingContext))
                base.SetContentView(layoutResId);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
            BindingContext.ClearAllBindings();
            if (IsFinishing)
                MvxViewModelRequests.Remove(Intent.GetStringExtra(MvxViewModelRequests.ExtraKey));
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity, IMvxAndroidView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }

        public MvxFluentBindingDescriptionSet<IMvxAndroidView<TViewModel>, TViewModel> CreateBindingSet() =>
            this.CreateBindingSet<IMvxAndroidView<TViewModel>, TViewModel>();
    }

    /// <summary>
    /// The launcher activity: its OnCreate runs the setup (once per process) and shows the layout;
    /// once it is resumed it starts the app (IMvxAppStart.Start, unless already started), which
    /// navigates to the first view model.
    /// </summary>
    public abstract class MvxSplashScreenActivity<TSetup, TApplication> : MvxActivity
        where TSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId = 0)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized(typeof(TSetup));
            base.OnCreate(bundle);

            if (_resourceId != 0)
                SetContentView(_resourceId);
        }

        /// <summary>
        /// The start is posted to the main loop, so it runs once this activity's lifecycle call is
        /// over.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            var appStart = Mvx.IoCProvider.Resolve<IMvxAppStart>();
            if (!appStart.IsStarted)
                new Handler(Looper.MainLooper).Post(() => _ = StartAsync(appStart));
        }

        private static async Task StartAsync(IMvxAppStart appStart)
        {
            try
            {
                if (!appStart.IsStarted)
                    await appStart.Start();
            }
            catch (Exception exception)
            {
                Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger("MvvmCross").LogError(exception, "The app start failed");
                Console.Error.WriteLine("The app start failed: " + exception);
            }
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public static class MvxFragmentExtensions
    {
        /// <summary>
        /// The fragment class's name as Android knows it (lower-case namespace, class name).
        /// </summary>
        public static string FragmentJavaName(this Type fragmentType) =>
            (fragmentType.Namespace == null ? string.Empty : fragmentType.Namespace.ToLowerInvariant() + ".") + fragmentType.Name;

        /// <summary>
        /// Gives the fragment the request's view model (loading one when the request has none).
        /// </summary>
        public static void LoadViewModelFrom(this IMvxFragmentView fragment, MvxViewModelRequest request, MvxBundle savedState) =>
            fragment.ViewModel = MvxViewModelRequests.Load(request, request?.ViewModelType, savedState);
    }

    /// <summary>
    /// The view model side of a fragment's lifecycle, shared by the Mvx fragment classes.
    /// </summary>
    internal static class MvxFragmentLifecycle
    {
        public static void Created(IMvxFragmentView fragment)
        {
            fragment.ViewModel ??= MvxViewModelRequests.Load(null, MvxViewModelViewLookupBuilder.ViewModelTypeOf(fragment.GetType()));
            fragment.ViewModel?.ViewCreated();
        }

        public static void Destroyed(IMvxFragmentView fragment, bool finishing)
        {
            fragment.ViewModel?.ViewDestroy(finishing);
            fragment.BindingContext?.ClearAllBindings();
        }
    }

    /// <summary>
    /// A dialog fragment with a view model and an Android binding context (itself the layout
    /// inflater holder).
    /// </summary>
    public class MvxDialogFragment : AppCompatDialogFragment, IMvxFragmentView, IMvxLayoutInflaterHolder
    {
        private IMvxViewModel _viewModel;

        public MvxDialogFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        /// <summary>
        /// A binding set owned by this view, typed as <typeparamref name="TTarget"/>.
        /// </summary>
        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>()
            where TTarget : class, IMvxBindingContextOwner =>
            MvxBindingContextOwnerExtensions.CreateBindingSet<TTarget, TSource>(this as TTarget);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxFragmentLifecycle.Created(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            MvxFragmentLifecycle.Destroyed(this, IsRemoving || Activity?.IsFinishing == true);
        }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment, IMvxFragmentView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }

        public MvxFluentBindingDescriptionSet<IMvxFragmentView<TViewModel>, TViewModel> CreateBindingSet() =>
            this.CreateBindingSet<IMvxFragmentView<TViewModel>, TViewModel>();
    }
}

namespace MvvmCross.DroidX.Material
{
    /// <summary>
    /// A bottom sheet dialog fragment with a view model and an Android binding context.
    /// </summary>
    public class MvxBottomSheetDialogFragment : BottomSheetDialogFragment, IMvxFragmentView, IMvxLayoutInflaterHolder
    {
        private IMvxViewModel _viewModel;

        public MvxBottomSheetDialogFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        /// <summary>
        /// A binding set owned by this view, typed as <typeparamref name="TTarget"/>.
        /// </summary>
        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>()
            where TTarget : class, IMvxBindingContextOwner =>
            MvxBindingContextOwnerExtensions.CreateBindingSet<TTarget, TSource>(this as TTarget);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxFragmentLifecycle.Created(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            MvxFragmentLifecycle.Destroyed(this, IsRemoving || Activity?.IsFinishing == true);
        }
    }

    public class MvxBottomSheetDialogFragment<TViewModel> : MvxBottomSheetDialogFragment, IMvxFragmentView<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }

        public MvxFluentBindingDescriptionSet<IMvxFragmentView<TViewModel>, TViewModel> CreateBindingSet() =>
            this.CreateBindingSet<IMvxFragmentView<TViewModel>, TViewModel>();
    }
}
