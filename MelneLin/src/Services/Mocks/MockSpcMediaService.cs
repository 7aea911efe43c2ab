/*
 * Reports a fixed amount of free space, and reports the media as always present and ready, without
 * any device.
 */
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Interfaces;

namespace MelneLin.Services.Mocks
{
    public class MockSpcMediaService : ISpcMediaService
    {
        #region ISpcMediaServiceClient implementation
        public Task<long> GetFreeSpaceAsync(CancellationToken token)
        {
            // The literal exceeds int range, so it is typed long and matches Task<long>. It is
            // about 15.4 GiB.
            return Task.FromResult(16508665856);
        }

        public Task<bool> IsMediaPresentAsync(CancellationToken token)
        {
            return Task.FromResult(true);
        }

        public Task<bool> IsMediaReadyAsync(CancellationToken token)
        {
            return Task.FromResult(true);
        }
        #endregion
    }
}
