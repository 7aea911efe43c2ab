/*
 * Keeps the signed-in user and the matching Zendesk user in memory as bindable properties, and
 * mirrors each one in secure storage under its own key. StoreAsync writes to storage before it
 * sets the property. RestoreAsync reloads both users from storage, and Reset wipes both keys and
 * both properties.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Services.Interfaces;
using MvvmCross.ViewModels;

namespace MelneLin.Services
{
    public class UserContext : MvxNotifyPropertyChanged, IUserContext
    {
        private readonly ISecureStorageService _secureStorageService;

        private const string MA_USER_INFO = "MyBrinotroUserInfo";
        private const string ZENDESK_USER_INFO = "ZendeskUserInfo";

        private MyBrinotroUser _maUser;
        private ZendeskUser _zendeskUser;

        public UserContext(ISecureStorageService secureStorageService)
        {
            _secureStorageService = secureStorageService;
        }

        public MyBrinotroUser MaUser
        {
            get => _maUser;
            private set
            {
                SetProperty(ref _maUser, value);
                // IsAuthenticated is computed from MaUser, so its change has to be raised by hand
                // whenever MaUser is set, including when it is set to null.
                RaisePropertyChanged(nameof(IsAuthenticated));
            }
        }

        public ZendeskUser ZendeskUser
        {
            get => _zendeskUser;
            private set => SetProperty(ref _zendeskUser, value);
        }

        public bool IsAuthenticated => MaUser != null;

        public async Task StoreAsync(MyBrinotroUser user)
        {
            // Storage is written first, so if that write throws, MaUser keeps its old value.
            await StoreUserDataAsync(user, MA_USER_INFO);
            MaUser = user;
        }

        public async Task StoreAsync(ZendeskUser user)
        {
            await StoreUserDataAsync(user, ZENDESK_USER_INFO);
            ZendeskUser = user;
        }

        public void Reset()
        {
            _secureStorageService.Remove(MA_USER_INFO);
            _secureStorageService.Remove(ZENDESK_USER_INFO);

            MaUser = null;
            ZendeskUser = null;
        }

        public async Task RestoreAsync()
        {
            MaUser = await _secureStorageService.GetValueAsync<MyBrinotroUser>(MA_USER_INFO);
            ZendeskUser = await _secureStorageService.GetValueAsync<ZendeskUser>(ZENDESK_USER_INFO);
        }

        private async Task StoreUserDataAsync<TUser>(TUser user, string key)
        {
            // An existing non-empty value is removed before the new one is written, while an empty
            // or missing value is simply written over.
            if (!string.IsNullOrEmpty(await _secureStorageService.GetValueAsync(key)))
            {
                _secureStorageService.Remove(key);
            }

            await _secureStorageService.SetValueAsync(key, user);
        }
    }
}
