/*
 * Signs the user in, either with email and password or through a browser-based social login, and
 * signs them out again. Both login paths end the same way: the auth token fetches the account
 * info, the mapped user and its token are stored in the IUserContext, and registration of the
 * device's Firebase token is started without being awaited. Logout clears the context,
 * notifications and preferences, then unregisters the Firebase token on a background task. The
 * Zendesk user is looked up separately by the stored user's email, so SearchAndStoreZendeskUser
 * needs MaUser to be set first.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Helpers;
using MelneLin.Definitions.Models;
using MyBrinotroModels = Business.Definitions.Responses.MyBrinotro;
using MyBrinotroRequests = Business.Definitions.Requests.MyBrinotro;
using ZendeskModels = Business.Definitions.Responses.Zendesk;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using AutoMapper;
using Business.Definitions.Types;
using Business.Interfaces.MyBrinotro;
using Business.Interfaces.Zendesk;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;

namespace MelneLin.Services
{
    public class UserService : IUserService
    {
        private readonly IZendeskUsersService _zendeskUsersService;
        private readonly IMyBrinotroUsersService _myBrinotroUsersService;
        private readonly IMaPushNotificationsService _maPushNotificationsService;
        private readonly IUserContext _userContext;
        private readonly IPushNotificationHandler _pushNotificationHandler;
        private readonly IPushNotificationPlatformService _pushNotificationPlatformService;
        private readonly RequestFactory _requestFactory;
        private readonly IConfiguration _configuration;
        private readonly IMapper _mapper;
        private readonly ILogger<UserService> _logger;
        
        public UserService(
            IZendeskUsersService zendeskUsersService,
            IMyBrinotroUsersService myBrinotroUsersService,
            IMaPushNotificationsService maPushNotificationsService,
            IUserContext userContext,
            IPushNotificationHandler pushNotificationHandler,
            IPushNotificationPlatformService pushNotificationPlatformService,
            RequestFactory requestFactory,
            IConfiguration configuration,
            IMapper mapper,
            ILogger<UserService> logger)
        {
            _zendeskUsersService = zendeskUsersService;
            _myBrinotroUsersService = myBrinotroUsersService;
            _maPushNotificationsService = maPushNotificationsService;
            _userContext = userContext;
            _pushNotificationHandler = pushNotificationHandler;
            _pushNotificationPlatformService = pushNotificationPlatformService;
            _requestFactory = requestFactory;
            _configuration = configuration;
            _mapper = mapper;
            _logger = logger;
        }

        public async Task SearchAndStoreZendeskUser(CancellationToken token)
        {
            var usersSearch = await _zendeskUsersService.SearchUsersAsync(_userContext.MaUser.Email, token);
            // Only the first match is kept. A null result, a null list or no match returns quietly
            // and leaves the stored Zendesk user unchanged.
            var zendeskUser = usersSearch?.Users?.FirstOrDefault();

            if (zendeskUser == null)
            {
                return;
            }

            var zendeskUserSaved = _mapper.Map<ZendeskModels.UserResponse, ZendeskUser>(zendeskUser);

            await _userContext.StoreAsync(zendeskUserSaved);
        }

        public async Task LoginAsync(string email, string password, CancellationToken token)
        {
            var loginRequest = _requestFactory.CreateDefaultMyBrinotroRequest<MyBrinotroRequests.LoginRequest>();
            loginRequest.User = new MyBrinotroRequests.LoginUserData { Email = email, Password = password };

            // Only the token from the login response is used here, and the profile is taken from
            // the info call below.
            var authResult = await _myBrinotroUsersService.LoginAsync(loginRequest, token);

            var infoRequest = _requestFactory.CreateDefaultMyBrinotroRequest<MyBrinotroRequests.AuthorizedRequest>();
            infoRequest.AuthToken = authResult.AuthToken;

            var user = _mapper.Map<MyBrinotroModels.InfoResponse, MyBrinotroUser>(await _myBrinotroUsersService.GetInfoAsync(infoRequest, token));
            // The token is copied onto the mapped user so that it is stored with it and can be
            // read back later, as Logout does.
            user.AuthToken = authResult.AuthToken;

            await _userContext.StoreAsync(user);

            // The task is discarded, so login completes without waiting for token registration,
            // and that method catches and logs its own failures.
            _ = SendFirebaseTokenToServerAsync();
        }

        public async Task LoginViaSocialAsync(SocialAuthType socialType, CancellationToken token)
        {
            // The callback scheme is the last dot-separated segment of the package name, so
            // "com.example.app" gives "app". A name with fewer than two dots yields an empty
            // string.
            var authScheme = System.Text.RegularExpressions.Regex.Match(AppInfo.PackageName, "^.*[.].*[.](.*)$").Groups[1].Value;

            string providerType;
            switch (socialType)
            {
                case SocialAuthType.Twitter:
                    providerType = "twitter_mobile";
                    break;
                case SocialAuthType.Facebook:
                    providerType = "facebook_mobile";
                    break;
                case SocialAuthType.Google:
                    providerType = "google_mobile";
                    break;
                default:
                    throw new System.NotImplementedException($"Social type {socialType} is not implemented");
            }

            // The base URL is joined as it stands, so the configured value must end with a slash
            // to form, for example, "<base>auth/google_mobile?callback=app".
            var authUrl = _configuration.GetValue<string>("MyBrinotroBaseUrl") + $"auth/{providerType}?callback={authScheme}";

            // Opens the system browser and waits until it returns through the "<scheme>://"
            // callback, whose values arrive in Properties and AccessToken.
            var authResult = await WebAuthenticator.AuthenticateAsync(new WebAuthenticatorOptions
            {
                Url = new System.Uri(authUrl),
                CallbackUrl = new System.Uri(authScheme + "://")
            });

            string errorCode = null;
            // A provider error becomes a validation failure that carries the first run of digits
            // in the code, so "err_403" gives 403.
            if (authResult.Properties?.TryGetValue("error_code", out errorCode) == true)
            {
                throw new Business.Definitions.Exceptions.BusinessException<MyBrinotroModels.SocialAuthError>(BusinessExceptionType.ValidationFailed)
                {
                    Error = new MyBrinotroModels.SocialAuthError(int.Parse(System.Text.RegularExpressions.Regex.Match(errorCode, @"\d+").Value))
                };
            }

            if (string.IsNullOrEmpty(authResult.AccessToken))
            {
                throw new Business.Definitions.Exceptions.BusinessException(BusinessExceptionType.ValidationFailed);
            }

            // Keeps only the leading letters and digits of the returned token, so "abc123#_=_"
            // becomes "abc123".
            var authToken = System.Text.RegularExpressions.Regex.Match(authResult.AccessToken, "^[a-zA-Z0-9]*").Value;

            var infoRequest = _requestFactory.CreateDefaultMyBrinotroRequest<MyBrinotroRequests.AuthorizedRequest>();
            infoRequest.AuthToken = authToken;

            var user = _mapper.Map<MyBrinotroModels.InfoResponse, MyBrinotroUser>(await _myBrinotroUsersService.GetInfoAsync(infoRequest, token));
            user.AuthToken = authToken;

            await _userContext.StoreAsync(user);

            _ = SendFirebaseTokenToServerAsync();
        }

        public void Logout()
        {
            // The token is captured before Reset sets MaUser to null, because the background
            // deletion below still needs it.
            var maAuthToken = _userContext.MaUser.AuthToken;
            _userContext.Reset();

            _pushNotificationHandler.RemovePushNotifications();

            // Clears every app preference, not only the keys this service wrote.
            Preferences.Clear();

            // Logout returns at once, and any failure of the server call is only logged, including
            // a false result that is turned into an exception.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var request = _requestFactory.CreateDefaultMyBrinotroRequest<MyBrinotroRequests.DeleteFirebaseTokenRequest>();
                    request.AuthToken = maAuthToken;
                    request.FirebaseToken = await _pushNotificationPlatformService.GetFirebaseTokenAsync();
                    if (!await _maPushNotificationsService.DeleteFirebaseTokenAsync(request, CancellationToken.None))
                    {
                        throw new Business.Definitions.Exceptions.BusinessException();
                    }
                }
                catch (System.Exception e)
                {
                    _logger.LogError(e, "Couldn't delete firebase token from server");
                }
            });
        }

        private async Task SendFirebaseTokenToServerAsync()
        {
            try
            {
                // Built with the authorized factory method instead of setting AuthToken by hand,
                // as Logout does.
                var request = _requestFactory.CreateAuthorizedMyBrinotroRequest<MyBrinotroRequests.SendFirebaseTokenRequest>();
                request.FirebaseToken = await _pushNotificationPlatformService.GetFirebaseTokenAsync();
                // A false result is turned into an exception so that both kinds of failure end in
                // the same log entry.
                if (!await _maPushNotificationsService.SendFirebaseTokenAsync(request, CancellationToken.None))
                {
                    throw new Business.Definitions.Exceptions.BusinessException();
                }
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Couldn't send firebase token to server");
            }
        }
    }
}
