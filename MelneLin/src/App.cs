/*
 * Configures the MvvmCross application: it loads settings from bundled JSON files, registers
 * services, HTTP clients, storage, retry policies, translations and validators in the IoC
 * container, then builds and checks the object mapper. Initialize needs a fixed order. It sets up
 * the file provider first, because configuration loading reads through it. It then builds the
 * configuration, which later factories and the mock switch read. Next come the scans and explicit
 * registrations. It resolves the mapper last, and optionally lets mocks replace earlier
 * registrations. Almost everything is a lazy singleton, so constructors run on first resolve
 * rather than during Initialize. Startup then starts the network observer before handing over to
 * the base startup.
 */
using RestSharp;
using AutoMapper;
using AutoMapper.Internal;
using Business.Clients;
using Business.Interfaces.MyBrinotro;
using FluentValidation;
using SolbeRio;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;
using LiteDB;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.Json;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Polly;
using Polly.Caching;
using Polly.Caching.Memory;
using Polly.Registry;
using SelteDex;
using SelteDex.Interfaces;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using MelneLin.Cache;
using MelneLin.Definitions.BackgroundTasks;
using MelneLin.Definitions.Clients;
using MelneLin.Definitions;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Types;
using MelneLin.Definitions.Validators;
using MelneLin.Helpers;
using MelneLin.Helpers.Interfaces;
using MelneLin.Services;
using MelneLin.Services.Interfaces;
using MelneLin.Services.Mocks;
using Services.Mocks.SolbeRio;
using MelneLin.States;
using MelneLin.States.Contexts;
using MelneLin.States.Interfaces;
using MelneLin.ViewModels.Auth;
using MelneLin.ViewModels.Alrinor;
using Xamarin.Essentials;

namespace MelneLin
{
    public class App : MvxApplication
    {
        /// <summary>
        /// Set once by RegisterConfiguration; the client factories capture it and read it only when
        /// each client is first resolved.
        /// </summary>
        private IConfiguration _configuration;
        /// <summary>
        /// Kept in a field because the configuration loader and the text-provider factory both open
        /// bundled files through it.
        /// </summary>
        private IFileProvider _fileProvider;

        public override void Initialize()
        {
            base.Initialize();

            // Registered and resolved before anything else, since RegisterConfiguration cannot run
            // without it.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IFileProvider, FileProvider>();
            _fileProvider = Mvx.IoCProvider.Resolve<IFileProvider>();

            // Must come before the registration calls below, because their factories and the
            // UseMocks check read this field.
            _configuration = RegisterConfiguration();

            // Most of these calls only register lazy factories, so their order matters little. The
            // exception is replacement: a later registration for the same interface wins.
            RegisterSelteDex();
            RegisterSolbeRio();
            RegisterBusiness();
            RegisterStorage();
            RegisterInternalServices();
            RegisterCache();
            RegisterValidators();
            // Runs after RegisterInternalServices because it resolves the mapper immediately, and
            // the mapper factory looks up JsonConverterService and IHumanizerService, which are
            // registered there.
            RegisterAndValidateMapper();

            // The scanners are devices: the "UseMocks" setting puts the project's mocks in their place.
            if (_configuration.GetValue<bool>("UseMocks"))
                UseMocks();

            // Hands the first navigation decision to AppStart instead of a fixed start view model.
            RegisterCustomAppStart<AppStart>();
        }

        public override Task Startup()
        {
            // This resolve is the first use of the lazy NetworkObserver singleton, so it is
            // constructed here and started before the base startup runs.
            Mvx.IoCProvider!.Resolve<INetworkObserver>().Start();

            return base.Startup();
        }

        private void RegisterAndValidateMapper()
        {
            // The factory builds a MapperConfiguration from both profiles and registers the
            // resulting IMapper as a lazy singleton.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton(() => new MapperConfiguration(
                x =>
                {
                    // AutoMapper 10 tries every Enumerable extension method, private ones too; on
                    // .NET 10 those reject types such as Rectangle, so only public ones are kept.
                    ((List<MethodInfo>)((AutoMapper.Configuration.IProfileConfiguration)x).SourceExtensionMethods).RemoveAll(m => !m.IsPublic);
                    x.AddProfile<MapperProfile>();
                    // TryResolve returns null for an unregistered service rather than throwing, so
                    // the profile can be built even if either service is missing.
                    x.AddProfile(new AppMapperProfile(
                        Mvx.IoCProvider.TryResolve<JsonConverterService>(),
                        Mvx.IoCProvider.TryResolve<IHumanizerService>()
                    ));
                }).
                CreateMapper());

            // Resolving here forces the mapper to be created at startup.
            // AssertConfigurationIsValid throws on unmapped destination members, so mapping errors
            // surface during Initialize instead of at first use.
            Mvx.IoCProvider!.Resolve<IMapper>().ConfigurationProvider.AssertConfigurationIsValid();
        }

        private void RegisterSelteDex()
        {
            // Scans the assembly that declares IMaintenanceOperationsService for creatable classes
            // whose names end in "Service". It registers each under every interface it implements,
            // as a lazy singleton.
            CreatableTypes(Assembly.GetAssembly(typeof(IMaintenanceOperationsService)))
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();
        }

        private void RegisterSolbeRio()
        {
            // Registered under its own concrete type, so callers resolve the class itself rather
            // than an interface.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<AlrinorFacadeSubscriber, AlrinorFacadeSubscriber>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAlrinorRtcFacade, AlrinorRtcFacade>();

            // Resolve is immediate, so ILoggerFactory must already be in the container when
            // Initialize runs; nothing in this class registers it.
            AlrinorRtc.Init(Mvx.IoCProvider.Resolve<ILoggerFactory>());

            // Same scan as RegisterSelteDex, applied to the assembly that declares
            // IDiscoveryService.
            CreatableTypes(Assembly.GetAssembly(typeof(IDiscoveryService)))
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();
        }

        private void RegisterBusiness()
        {
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IMyBrinotroClient>(() =>
            {
                // The two settings are joined with no separator, so the values themselves must
                // supply any slash between the base URL and the API path.
                var client = new MyBrinotroClient(_configuration.GetValue<string>("MyBrinotroBaseUrl")
                                               + _configuration.GetValue<string>("MyBrinotroApiPath"));

                client.AddDefaultHeader("Content-Type", "application/json");
                // Sends camelCase property names and leaves null properties out of request bodies.
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });

                //LocalCache policy is not configured because MyBrinotro API doesn't support Etag/last-modified response headers

                return client;
            });

            // Registers a factory delegate: the Func itself is a single shared instance, but every
            // call runs the platform check and returns a new WebClient.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Func<WebClient>>(() => (() =>
            {
                //Fix for Scanners web request error madness.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                    return new IgnoreCertificateValidationWebClient();
                else
                    return new WebClient();
            }));

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IZendeskClient>(() =>
            {
                var config = Mvx.IoCProvider.Resolve<IConfiguration>();
                // The URL comes from the captured field, while the credentials below come from the
                // resolved IConfiguration; both refer to the same registered instance.
                var client = new ZendeskClient(_configuration.GetValue<string>("ZendeskApiUrl"));

                client.AddDefaultHeader("Content-Type", "application/json");
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });

                // Every request from this client carries HTTP basic credentials taken from the
                // ZendeskUser and ZendeskPassword settings.
                client.Authenticator = new HttpBasicAuthenticator(
                    config.GetValue<string>("ZendeskUser"),
                    config.GetValue<string>("ZendeskPassword"));

                return client;
            });

            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IBrinotro3DClient>(() =>
            {
                var config = Mvx.IoCProvider.Resolve<IConfiguration>();
                // Configured like the MyBrinotro client: JSON content type, camelCase names and
                // omitted nulls.
                var client = new Brinotro3DClient(_configuration.GetValue<string>("Brinotro3DApiUrl"));

                client.AddDefaultHeader("Content-Type", "application/json");
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });

                //LocalCache policy is not configured because Brinotro3D API doesn't support Etag/last-modified response headers

                return client;
            });

            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IYouTubeClient>(() =>
            {
                var config = Mvx.IoCProvider.Resolve<IConfiguration>();
                var client = new YouTubeClient(config.GetValue<string>("YouTubeApiUrl"));

                client.AddDefaultHeader("Content-Type", "application/json");
                // Adds the configured key as a "key" query parameter on every request.
                client.AddDefaultQueryParameter("key", config.GetValue<string>("YouTubeApiKey"));
                // This client has no contract resolver, so property names are serialized as
                // declared rather than in camelCase.
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                return client;
            });

            // Registers the business-layer services found in the assembly that declares
            // IMyBrinotroUsersService.
            CreatableTypes(Assembly.GetAssembly(typeof(IMyBrinotroUsersService)))
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();
        }

        private void RegisterStorage()
        {
            // A single LiteDatabase opened on "local.db" in the personal folder; being a
            // singleton, one database instance is shared by every consumer.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<ILiteDatabase>(() => new LiteDatabase(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "local.db")
            ));

            // Registers each creatable class ending in "Repository" from the storage assembly
            // under its interfaces.
            CreatableTypes(Assembly.GetAssembly(typeof(Storage.Interfaces.IBaseRepository<>)))
                .EndingWith("Repository")
                .AsInterfaces()
                .RegisterAsLazySingleton();
        }

        private void RegisterInternalServices()
        {
            // With no assembly argument, CreatableTypes scans this application's own assembly.
            CreatableTypes()
                .EndingWith("XamarinEssentialsWrapper")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IRtcScanSettingsProvider, RtcScanSettingsProvider>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRtcActiveScanProvider, RtcActiveScanProvider>();

            // Registered under its concrete type, like JsonConverterService and
            // UpdateRaySdkInfoBackgroundTask below.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<RequestFactory, RequestFactory>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxJsonConverter, MvxJsonConverter>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<JsonConverterService, JsonConverterService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IIdiomNavigationStrategy, IdiomNavigationStrategy>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPushNotificationHandler, PushNotificationHandler>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserContext, UserContext>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITimeSpanService, TimeSpanService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISecureStorageService, SecureStorageService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserService, UserService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMediaService, MediaService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPermissionsService, PermissionsService>();

            // A general-purpose shared memory cache; the two-hour Polly policy below uses its own
            // separate MemoryCache.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMemoryCache>(() => new MemoryCache(
                new MemoryCacheOptions()
            ));

            //State
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<
                IRayScannerStateStrategy<RayScannerConnectedStateContext>,
                RayScannerConnectedStateStrategy>();

            // The connected and disconnected states have dedicated strategy classes, while the
            // reconnected and reconnecting states share the generic RayScannerStateStrategy closed
            // over their context type.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<
                IRayScannerStateStrategy<RayScannerDisconnectedStateContext>,
                RayScannerDisconnectedStateStrategy>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<
                IRayScannerStateStrategy<RayScannerReconnectedStateContext>,
                RayScannerStateStrategy<RayScannerReconnectedStateContext>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<
                IRayScannerStateStrategy<RayScannerReconnectingStateContext>,
                RayScannerStateStrategy<RayScannerReconnectingStateContext>>();

            // Registered after the strategies for readability only; the lazy registrations are
            // resolved on first use, whatever their order here.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRayScannerStateMachine, RayScannerStateMachine>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRayScannerStorage, RayScannerStorage>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBackgroundTaskService, BackgroundTaskService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<UpdateRaySdkInfoBackgroundTask, UpdateRaySdkInfoBackgroundTask>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IHumanizerService, HumanizerService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INetworkObserver, NetworkObserver>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppLicensesService, AppLicensesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFileInfoFactory, FileInfoFactory>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IViewModelLifecycleObserver, ViewModelLifecycleObserver>();

            // Policies are looked up by string key. The first three keys come from
            // PolicyType.ToString() and the last two are literals, so callers must use exactly
            // these strings.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IReadOnlyPolicyRegistry<string>>(() =>
            {
                // For ReconnectToRayWifi, a one-minute timeout wraps two retry-forever layers. The
                // middle layer retries every two seconds on NetworkException, and the innermost
                // layer retries every two seconds while the call returns false. The attempts
                // therefore continue until a call returns true or the minute runs out, which is
                // about 30 attempts if each call returns quickly. The Alrinor reconnect policy
                // retries only Device-type SolbeRioException, at most twice, three seconds apart
                // (three attempts in total); any other exception type propagates at once.
                // ReinitAlrinorSdk allows one retry, after one second, and only for Sdk-type
                // errors. In Polly, the cache policy uses the execution's operation key as the
                // cache key, so executions without one are not cached.
                var policyRegistry = new PolicyRegistry
                {
                    {
                        PolicyType.OneMinuteTimeout.ToString(),
                        Polly.Policy.TimeoutAsync(TimeSpan.FromMinutes(1))
                    },
                    {
                        PolicyType.CacheTwoHours.ToString(), Polly.Policy.CacheAsync(
                            new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())),
                            TimeSpan.FromHours(2))
                    },
                    {
                        PolicyType.ReconnectToRayWifi.ToString(),
                        Polly.Policy
                            .TimeoutAsync(TimeSpan.FromMinutes(1))
                            .WrapAsync(
                                Polly.Policy.Handle<NetworkException>()
                                    .WaitAndRetryForeverAsync(_ => TimeSpan.FromSeconds(2)))
                            .WrapAsync(Polly.Policy.HandleResult<bool>(false)
                                .WaitAndRetryForeverAsync(_ => TimeSpan.FromSeconds(2)))
                    },
                    {
                        "ReconnectToAlrinorWifi",
                        Polly.Policy
                            .Handle<SolbeRioException>(lEx => lEx.Type == SolbeRioExceptionType.Device)
                            .WaitAndRetryAsync(2, _ => TimeSpan.FromSeconds(3))
                    },
                    {
                        "ReinitAlrinorSdk",
                        Polly.Policy
                            .Handle<SolbeRioException>(lEx => lEx.Type == SolbeRioExceptionType.Sdk)
                            .WaitAndRetryAsync(1, _ => TimeSpan.FromSeconds(1))
                    }
                };

                return policyRegistry;
            });

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxTextProvider>(() =>
            {
                // The base translations are always loaded first, and a missing "translations.json"
                // stops the text provider from being built.
                var jsonTextProvider = new JsonTextProvider();
                jsonTextProvider.LoadJsonFromStream(
                    _fileProvider.GetStream(InternalFileType.Localization, "translations.json"));

                //Secondary, localized source
                var translationsFileName = $"translations.{CultureInfo.CurrentUICulture.TwoLetterISOLanguageName}.json";

                // The culture file is optional: for a French UI culture the name is
                // "translations.fr.json", and if it is absent only the base texts are loaded.
                if (_fileProvider.Exists(InternalFileType.Localization, translationsFileName))
                {
                    jsonTextProvider.LoadJsonFromStream(_fileProvider.GetStream(InternalFileType.Localization,
                        translationsFileName));
                }

                return jsonTextProvider;
            });
        }

        private static void RegisterCache()
        {
            // An open-generic mapping that is not a singleton: each resolve of
            // IAsyncCacheProvider<T> creates a new PreferencesCacheProvider<T> for that T.
            Mvx.IoCProvider.RegisterType(typeof(IAsyncCacheProvider<>), typeof(PreferencesCacheProvider<>));
        }

        private static void RegisterValidators()
        {
            // Each view model that has input rules gets one shared validator instance, resolved as
            // IValidator of that view model type.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IValidator<MyBrinotroLoginViewModel>,
                MyBrinotroLoginValidator>();
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IValidator<PasswordRecoveryViewModel>,
                PasswordRecoveryValidator>();
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IValidator<ResetPasswordViewModel>,
                ResetPasswordValidator>();
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IValidator<RtcConnectViewModel>,
                RtcConnectValidator>();
        }

        private IConfiguration RegisterConfiguration()
        {
            var configurationBuilder = new ConfigurationBuilder();

            //Load configuration
            configurationBuilder.AddJsonStream(_fileProvider.GetStream(InternalFileType.Secrets, "secrets.json"));
            // Both base files are opened unconditionally, so each must exist in the bundle.
            configurationBuilder.AddJsonStream(_fileProvider.GetStream(InternalFileType.Secrets, "appSettings.json"));

            // The staging files are optional and are added after the base files;
            // ConfigurationBuilder lets later sources override earlier keys, so staging values
            // win.
            if (_fileProvider.Exists(InternalFileType.Secrets, "secrets.Staging.json"))
            {
                configurationBuilder.AddJsonStream(
                    _fileProvider.GetStream(InternalFileType.Secrets, "secrets.Staging.json"));
            }

            if (_fileProvider.Exists(InternalFileType.Secrets, "appSettings.Staging.json"))
            {
                configurationBuilder.AddJsonStream(
                    _fileProvider.GetStream(InternalFileType.Secrets, "appSettings.Staging.json"));
            }

            var configuration = configurationBuilder.Build();

            // Registered as well as returned, so factories that resolve IConfiguration get this
            // same instance.
            Mvx.IoCProvider!.RegisterSingleton(typeof(IConfiguration), configuration);

            return configuration;
        }

        /// <summary>
        /// Use during development to override with mocks.
        /// Interfaces are marked with specific comments to indicate they don't have real implementations and are
        /// useablesolely for manual testing/development.
        /// </summary>
        private void UseMocks()
        {
            // Runs after the assembly scans, so each registration here replaces the scanned
            // implementation for its interface.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<ISpcModelService, MockSpcModelService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<ISpcMediaService, MockSpcMediaService>(); //*
            Mvx.IoCProvider!
                .LazyConstructAndRegisterSingleton<IMaintenanceOperationsService, MockMaintenanceOperationsService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IScannerCalculatorService, MockScannerCalculatorService>
                (); //*

            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<ISystemService, MockAlrinorRtcSystemService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IScanService, MockAlrinorRtcScanService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IProjectsService, MockAlrinorRtcProjectsService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IScansService, MockScansService>();
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<ILogService, MockAlrinorRtcLogService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IInitService, MockAlrinorRtcInitService>(); //*
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IEventsService, MockAlrinorRtcEventsService>(); //*

            // Discovery is replaced as well, so scanner discovery uses the mock whenever mocks are
            // on.
            Mvx.IoCProvider!.LazyConstructAndRegisterSingleton<IDiscoveryService, MockAlrinorRtcDiscoveryService>();
        }
    }
}
