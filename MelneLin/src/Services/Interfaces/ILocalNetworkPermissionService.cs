/*
 * Checks local network permission, requesting it if needed, and returns a bool.
 */
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface ILocalNetworkPermissionService
    {
        Task<bool> CheckAndRequestIfNeededAsync();
    }
}
