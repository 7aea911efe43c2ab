/*
 * Reports local-network permission as already granted on Android, completing at once with true
 * without requesting anything.
 */
using System.Threading.Tasks;
using MelneLin.Services.Interfaces;

namespace MelneLin.Android.Services;

public class LocalNetworkPermissionService : ILocalNetworkPermissionService
{
    public Task<bool> CheckAndRequestIfNeededAsync()
    {
        return Task.FromResult(true);
    }
}
