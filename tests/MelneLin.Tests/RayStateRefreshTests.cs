using System;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.BackgroundTasks;
using MelneLin.Services;
using MelneLin.Services.Mocks;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace MelneLin.Tests
{
    public class RayStateRefreshTests
    {
        /// <summary>
        /// While connected the Ray state is read again and again, and the disconnect's cancel ends
        /// it (job 33); a preview waits on that refresh to see the scanner busy (job 28).
        /// </summary>
        [Fact]
        public async Task StateIsRefreshedUntilCancelled()
        {
            var storage = new RayScannerStorage(null, new ConfigurationBuilder().Build());
            var refreshes = 0;
            storage.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(RayScannerStorage.SdkScannerDetails))
                {
                    Interlocked.Increment(ref refreshes);
                }
            };
            var task = new UpdateRaySdkInfoBackgroundTask(storage, new MockSpcModelService(), new MockSpcMediaService(), null, null);
            using var cts = new CancellationTokenSource();

            var run = task.RunAsync(cts.Token);
            await Task.Delay(TimeSpan.FromSeconds(2.5));
            cts.Cancel();

            Assert.True(refreshes >= 2, $"{refreshes} refreshes");
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);
        }
    }
}
