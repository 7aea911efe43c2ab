/*
 * Sets out checks of the scanner's storage media: whether a medium is present, whether it is
 * ready, and how much free space it has.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SelteDex.Interfaces
{
    /// <summary>
    /// Storage media of the scanner.
    /// </summary>
    public interface ISpcMediaService
    {
        Task<long> GetFreeSpaceAsync(CancellationToken token);
        Task<bool> IsMediaPresentAsync(CancellationToken token);
        Task<bool> IsMediaReadyAsync(CancellationToken token);
    }
}
