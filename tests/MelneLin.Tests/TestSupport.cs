using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Services.Interfaces;
using MvvmCross.Localization;
using SolbeRio.Definitions.Events;
using Xamarin.Essentials;
using Xunit;

// The Essentials stand-in keeps preferences and secure storage in one app-data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelneLin.Tests
{
    /// <summary>
    /// Texts are their keys, so tests can tell which message was chosen.
    /// </summary>
    internal sealed class KeyTextProvider : IMvxTextProvider
    {
        public string GetText(string namespaceKey, string typeKey, string name) => name;
    }

    internal static class AppData
    {
        /// <summary>
        /// Points the Essentials stand-in at a fresh folder.
        /// </summary>
        public static void UseFreshFolder()
        {
            DeviceHost.AppDataDirectory = Path.Combine(Path.GetTempPath(), "melnelin-tests", Guid.NewGuid().ToString("N"));
        }
    }

    internal sealed class IdleFacade : IAlrinorRtcFacade
    {
        public event EventHandler ConnectionLost;
        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        public event EventHandler ScanStarted;
        public event EventHandler<MeasurementStateChangedEventArgs> ScanStateChanged;
        public event EventHandler<ExceptionEventArgs> ExceptionOccured;
        public event EventHandler<NotificationEventArgs> NotificationReceived;
        public TaskCompletionSource<bool> ReconnectionTcs => null;
        public Task StartAsync(CancellationToken token) => Task.CompletedTask;
        public Task ClearAsync() => Task.CompletedTask;
    }

    internal sealed class AndroidDevice : IXamarinEssentialsDeviceInfo
    {
        public DevicePlatform Platform => DevicePlatform.Android;
    }
}
