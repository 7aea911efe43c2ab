/*
 * Wires the connected and disconnected strategies to a BackgroundTaskService, an in-memory LiteDB
 * repository and mock scanner services, then counts how often SdkScannerDetails changes on the
 * storage. Connecting should start a repeating refresh and disconnecting should stop it. The count
 * therefore has to grow while connected and stay fixed afterwards.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using MelneLin.Definitions.BackgroundTasks;
using MelneLin.Services;
using MelneLin.Services.Mocks;
using MelneLin.States;
using MelneLin.States.Contexts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.IoC;
using Storage;
using Xunit;

namespace MelneLin.Tests
{
    public class RayStateRefreshTests
    {
        /// <summary>
        /// The connect starts the Ray state refresh through the background task service,
        /// which reads the state again and again, and the disconnect cancels it.
        /// </summary>
        [Fact]
        public async Task StateIsRefreshedFromConnectUntilDisconnect()
        {
            var storage = new RayScannerStorage(null, new ConfigurationBuilder().Build());
            var refreshes = 0;
            // Interlocked is used because the refresh raises this event on another thread while
            // the test reads the count.
            storage.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(RayScannerStorage.SdkScannerDetails))
                {
                    Interlocked.Increment(ref refreshes);
                }
            };
            // The task and the state machine's strategies as App registers them, on the mocks.
            MvxIoCProvider.Initialize().RegisterSingleton(new UpdateRaySdkInfoBackgroundTask(storage, new MockSpcModelService(), new MockSpcMediaService(), null, null));
            var tasks = new BackgroundTaskService();
            // The LiteDB database lives on a MemoryStream, so the repository never touches disk,
            // and it is disposed when the test ends.
            using var db = new LiteDatabase(new MemoryStream());
            var machine = new RayScannerStateMachine(
                new RayScannerConnectedStateStrategy(storage, new RayScannerRepository(db, NullLogger<RayScannerRepository>.Instance), tasks, null),
                new RayScannerDisconnectedStateStrategy(tasks, storage),
                new RayScannerStateStrategy<RayScannerReconnectedStateContext>(),
                new RayScannerStateStrategy<RayScannerReconnectingStateContext>(),
                NullLogger<RayScannerStateMachine>.Instance);

            await machine.TransitToAsync(new RayScannerConnectedStateContext("RY1-0001", "123456"), CancellationToken.None);
            // The assertion below requires these 1.5 seconds of connection to produce at least two
            // refreshes.
            await Task.Delay(TimeSpan.FromSeconds(1.5));
            await machine.TransitToAsync(new RayScannerDisconnectedStateContext(), CancellationToken.None);
            // The count is sampled right after the disconnect, and a further wait follows; any
            // refresh that is still running would raise the count and fail the equality check.
            var whileConnected = refreshes;
            await Task.Delay(TimeSpan.FromSeconds(1.5));

            Assert.True(whileConnected >= 2, $"{whileConnected} refreshes");
            Assert.Equal(whileConnected, refreshes);
        }
    }
}
