/*
 * Sets out the maintenance calls the app makes on the scanner, each awaitable and cancellable
 * through its token. Setters report success as a bool, reads return typed results, and a file
 * transfer goes step by step through TransferAsync, whose request names the step.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;

namespace SelteDex.Interfaces
{
    /// <summary>
    /// Scanner maintenance: time zone, files, transfers and updates.
    /// </summary>
    public interface IMaintenanceOperationsService
    {
        Task<ZoneInfoResponse> GetTimeZoneAsync(CancellationToken token);
        Task<bool> SetNewRprAsync(string path, CancellationToken token);
        Task<bool> SetNewSoftAsync(string path, CancellationToken token);
        Task<bool> SetNextBootAsync(string sfrSd, CancellationToken token);
        Task<bool> SetTimeZoneAsync(string zonePath, CancellationToken token);
        Task<bool> TransferAsync(TransferRequest request, CancellationToken token);
        Task<string> GetTransferredFileNameAsync(CancellationToken token);
        /// <summary>
        /// The file list comes back as separate names, unlike the single string that the WCF
        /// GetFileList operation returns.
        /// </summary>
        Task<IEnumerable<string>> GetFilesListAsync(CancellationToken token);
        Task<byte[]> GetFileAsync(string filePath, CancellationToken token);
    }
}
