/*
 * Declares generic permission calls over Xamarin.Essentials BasePermission types that have a
 * parameterless constructor. The calls check status, ask whether to show a rationale, and request
 * the permission.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<TPermission>() where TPermission : BasePermission, new();
        Boolean ShouldShowRationaleForPermission<TPermission>() where TPermission : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<TPermission>() where TPermission : BasePermission, new();
    }
}
