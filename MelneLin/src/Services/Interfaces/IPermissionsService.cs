/*
 * Declares permission checks that request when needed: a generic one for any Xamarin.Essentials
 * BasePermission type with a parameterless constructor, returning its status, and a local network
 * one returning a bool.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace MelneLin.Services.Interfaces
{
    public interface IPermissionsService
    {
        Task<PermissionStatus> CheckAndRequestPermissionIfNeededAsync<TPermission>() where TPermission : BasePermission, new();
        Task<Boolean> CheckAndRequestLocalNetworkPermissionIfNeededAsync();
    }
}
