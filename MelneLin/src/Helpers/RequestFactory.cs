/*
 * Creates request objects for the MyBrinotro calls, pre-filled with the device platform and app
 * version. The authorized variant also attaches the current user's auth token.
 */
using System;
using MelneLin.Services.Interfaces;
using Business.Definitions.Requests.MyBrinotro;
using Xamarin.Essentials;

namespace MelneLin.Helpers
{
    public class RequestFactory
    {
        private readonly IXamarinEssentialsAppInfo _xamarinEssentialsAppInfo;
        private readonly IUserContext _userContext;

        public RequestFactory(IXamarinEssentialsAppInfo xamarinEssentialsAppInfo, IUserContext userContext)
        {
            _xamarinEssentialsAppInfo = xamarinEssentialsAppInfo;
            _userContext = userContext;
        }

        public TRequest CreateDefaultMyBrinotroRequest<TRequest>()
            where TRequest : BaseRequest
        {
            // TRequest needs a public constructor taking the platform string and the version
            // string. The generic constraint does not check this, so a missing constructor throws
            // MissingMethodException at runtime.
            return (TRequest)Activator.CreateInstance(typeof(TRequest), DeviceInfo.Platform.ToString(), _xamarinEssentialsAppInfo.GetAppVersionString());
        }

        public TRequest CreateAuthorizedMyBrinotroRequest<TRequest>()
            where TRequest : AuthorizedRequest
        {
            var result = (TRequest)Activator.CreateInstance(typeof(TRequest), DeviceInfo.Platform.ToString(), _xamarinEssentialsAppInfo.GetAppVersionString());
            // When MaUser is null the token stays null instead of throwing.
            result.AuthToken = _userContext.MaUser?.AuthToken;
            return result;
        }
    }
}
