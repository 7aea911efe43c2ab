/*
 * Configures MvvmCross startup on Android for App. Log output goes through the factory from
 * SharedLoggerFactory, and no separate provider is created. Property injection applies only to
 * MvxInject-marked members. Views are shown through a custom presenter built over the Android view
 * assemblies. The platform service implementations are registered in the IoC container as
 * singletons during the first-chance phase, and named custom binding factories are added to the
 * target binding registry. Both InitializeFirstChance and FillTargetFactories call the base
 * implementation before adding their own entries, so the framework defaults are in place first.
 */
using MelneLin.Android.Bindings;
using MelneLin.Android.MvxPresentations;
using MelneLin.Android.Services;
using MelneLin.Android.Services.Interfaces;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Google.Android.Material.Button;
using Google.Android.Material.ProgressIndicator;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using AView = Android.Views.View;

namespace MelneLin.Android
{
    public class Setup : MvxAndroidSetup<App>
    {
        protected override ILoggerProvider? CreateLogProvider() => null;

        protected override ILoggerFactory CreateLogFactory() => SharedLoggerFactory.Create();

        protected override IMvxIocOptions CreateIocOptions()
        {
            // MvxInject limits property injection to properties carrying the MvxInject attribute,
            // instead of filling every public settable property.
            return new MvxIocOptions()
            {
                PropertyInjectorOptions = MvxPropertyInjectorOptions.MvxInject
            };
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new CustomViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            // The framework's own registrations are made before the platform services below are
            // added.
            base.InitializeFirstChance(iocProvider);

            // The lookup builder is lazy and is built only when first resolved. The
            // ConstructAndRegisterSingleton calls below build each instance at once, so any
            // constructor dependency they have must already be registered at that point.
            iocProvider.LazyConstructAndRegisterSingleton<IMvxTypeToTypeLookupBuilder, PlatformMvxViewModelViewLookupBuilder>();
            iocProvider.ConstructAndRegisterSingleton<IPushNotificationPlatformService, PushNotificationPlatformService>();
            iocProvider.ConstructAndRegisterSingleton<INavigationServiceHelper, NavigationServiceHelper>();

            iocProvider.ConstructAndRegisterSingleton<IDialogService, DialogService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformMediaService, PlatformMediaService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformNetworkService, PlatformNetworkService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformEventTracker, PlatformEventTracker>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformFileProvider, PlatformFileProvider>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformFileViewer, PlatformFileViewer>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformMapService, PlatformMapService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformAppLifecycleService, PlatformAppLifecycleService>();
            iocProvider.ConstructAndRegisterSingleton<ILocalNetworkPermissionService, LocalNetworkPermissionService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformBackgroundTaskService, PlatformBackgroundTaskService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformLocationService, PlatformLocationService>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformDeviceInfo, PlatformDeviceInfo>();
            iocProvider.ConstructAndRegisterSingleton<IPlatformPermissionsService, PlatformPermissionsService>();
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);

            // Binding expressions refer to each factory by its string name. The lambda's parameter
            // type decides which view type the factory applies to.
            registry.RegisterCustomBindingFactory("MvxImageViewResourceNameTargetBinding", (global::Android.Widget.ImageView imageView) => new MvxImageViewResourceNameTargetBinding(imageView));
            registry.RegisterCustomBindingFactory("ViewVisibleAnimatedBinding", (AView imageView) => new ViewVisibleAnimatedBinding(imageView));
            // The logger is resolved from the container each time a ByteImageBinding is created,
            // not once when the factory is registered.
            registry.RegisterCustomBindingFactory("ByteImageBinding", (global::Android.Widget.ImageView imageView) => new ByteImageBinding(
                imageView,
                Mvx.IoCProvider.Resolve<ILogger<ByteImageBinding>>()));
            registry.RegisterCustomBindingFactory("LinearProgressIndicatorProgressBinding", (LinearProgressIndicator imageView) => new LinearProgressIndicatorProgressBinding(imageView));
            registry.RegisterCustomBindingFactory("ImageButtonIconResourceBinding", (MaterialButton imageButton) => new ImageButtonIconResourceBinding(imageButton));
            registry.RegisterCustomBindingFactory("ViewClickOnlyBinding", (AView view) => new ViewClickOnlyBinding(view));
            registry.RegisterCustomBindingFactory("TextViewTextColorBinding", (global::Android.Widget.TextView textView) => new TextViewTextColorBinding(textView));
        }
    }
}
