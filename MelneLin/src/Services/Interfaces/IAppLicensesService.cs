/*
 * Declares one asynchronous, cancellable call that returns licenses as a single string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IAppLicensesService
    {
        Task<string> GetLicensesAsync(CancellationToken token);
    }
}
