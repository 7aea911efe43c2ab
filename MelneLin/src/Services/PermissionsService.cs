/*
 * Decides whether to ask the OS for a permission. A permission that is already granted is returned
 * at once. Otherwise, when Xamarin.Essentials says a rationale should be shown, a localized dialog
 * comes first and can stop the request. Local network access is handed to a separate service.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MvvmCross.Localization;
using Xamarin.Essentials;
using Permissions = Xamarin.Essentials.Permissions;

namespace MelneLin.Services
{
    public class PermissionsService : IPermissionsService
    {
        private readonly ILocalNetworkPermissionService _localNetworkPermissionService;
        private readonly IXamarinEssentialsPermissions _permissions;
        private readonly IDialogService _dialogService;
        private readonly IMvxTextProvider _textProvider;

        public PermissionsService(
            ILocalNetworkPermissionService localNetworkPermissionService,
            IXamarinEssentialsPermissions permissions,
            IDialogService dialogService,
            IMvxTextProvider textProvider)
        {
            _localNetworkPermissionService = localNetworkPermissionService;
            _permissions = permissions;
            _dialogService = dialogService;
            _textProvider = textProvider;
        }

        public async Task<PermissionStatus> CheckAndRequestPermissionIfNeededAsync<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            var permissionStatus = await _permissions.CheckPermissionStatusAsync<TPermission>();
            if (permissionStatus == PermissionStatus.Granted)
            {
                return permissionStatus;
            }

            // needPositiveFeedback ends true only when a rationale was due and the dialog returned
            // false, and then the current status is returned without a request. Example: status
            // Denied, rationale due, dialog false gives Denied with no system prompt.
            var needPositiveFeedback = _permissions.ShouldShowRationaleForPermission<TPermission>();
            if (needPositiveFeedback)
            {
                needPositiveFeedback =
                    !await _dialogService.ShowDialogAsync(new DialogConfig(
                        _textProvider.GetText("Permissions.RationaleDialog.Title"),
                        _textProvider.GetText("Permissions.RationaleDialog.Message"),
                        _textProvider.GetText("Permissions.RationaleDialog.PositiveButton"),
                        _textProvider.GetText("Common.Cancel")));
            }

            // When no rationale is due, or the dialog returned true, the system request runs and
            // its status becomes the result.
            return needPositiveFeedback ? permissionStatus : await _permissions.RequestPermissionAsync<TPermission>();
        }

        public Task<bool> CheckAndRequestLocalNetworkPermissionIfNeededAsync()
        {
            // Unlike the generic method, this yields only the bool from the delegated service.
            return _localNetworkPermissionService.CheckAndRequestIfNeededAsync();
        }
    }
}
