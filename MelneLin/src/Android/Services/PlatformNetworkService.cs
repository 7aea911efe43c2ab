/*
 * Reads the current Wi-Fi SSID, connects to a network by exact SSID or by SSID prefix, and
 * disconnects, choosing between the legacy WifiManager path and ConnectivityManager network
 * requests by API level. Each asynchronous operation bridges an Android callback or broadcast
 * receiver to a TaskCompletionSource, usually raced against a TimeoutAfter fallback that returns a
 * value or throws. Callbacks and fallbacks each check the cancellation token and complete the
 * source with TrySet calls, so the first one to finish decides the result. The Q-and-later connect
 * callback is kept in a field so that disconnecting can unbind the process and unregister it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using MelneLin.Android.BroadcastReceivers;
using MelneLin.Android.Callbacks;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross;
using WifiInfo = Android.Net.Wifi.WifiInfo;

namespace MelneLin.Android.Services
{
    public class PlatformNetworkService : IPlatformNetworkService
    {
        private readonly ILogger<PlatformNetworkService> _logger;
        /// <summary>
        /// Both system managers are taken from the application context once, at construction, and
        /// reused by every call.
        /// </summary>
        private readonly ConnectivityManager _connectivityManager;
        private readonly WifiManager _wifiManager;

        /// <summary>
        /// Holds the callback of the latest Q-and-later connect request; each such request replaces
        /// it, and DisconnectFromCurrentWifi unregisters and clears it.
        /// </summary>
        private WifiConnectCallback _connectToWifiCallback;

        public PlatformNetworkService(ILogger<PlatformNetworkService> logger)
        {
            _logger = logger;
            _connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            _wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
        }

        public bool IsWifiEnabled()
        {
            return _wifiManager.IsWifiEnabled;
        }

        public Task<string> GetCurrentWifiSsidAsync(CancellationToken token)
        {
            // Below API 31 the SSID is read synchronously from WifiManager.ConnectionInfo; from 31
            // on it comes from the TransportInfo in the Wi-Fi network capabilities.
            if ((int)Build.VERSION.SdkInt < 31)
            {
                return Task.FromResult(TryGetWifiSsidLessQ());
            }

            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            // The request names only the Wi-Fi transport, so any Wi-Fi network can satisfy it.
            NetworkRequest.Builder builder = new NetworkRequest
                .Builder()
                .AddTransportType(TransportType.Wifi);

            WifiConnectCallback callback = null;
            // callback is declared before it is assigned so that the lambda can unregister itself;
            // it does so on its first invocation, so only one capabilities report is used.
            callback = new WifiConnectCallback((_, networkCapabilities) =>
            {
                _connectivityManager.UnregisterNetworkCallback(callback);
                
                if (token.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    return;
                }

                if (networkCapabilities.TransportInfo is not WifiInfo wifiInfo)
                {
                    tcs.TrySetResult(null);
                    return;
                }

                // An SSID containing "unknown ssid", in any case, falls back to the legacy
                // ConnectionInfo read; otherwise the surrounding quotes are stripped, so
                // "\"Home\"" becomes Home.
                tcs.TrySetResult(wifiInfo.SSID?.Contains("unknown ssid", StringComparison.OrdinalIgnoreCase) == true
                    ? TryGetWifiSsidLessQ()
                    : FormatSsidIfNeeded(wifiInfo.SSID));
            });
            
            // The system request gives up after 2000 ms, before the 3000 ms TimeoutAfter below,
            // whose fallback then unregisters the callback and tries the legacy read.
            _connectivityManager.RequestNetwork(builder.Build(), callback, 2000);

            return tcs.Task.TimeoutAfter(TimeSpan.FromMilliseconds(3000), () =>
            {
                _connectivityManager.UnregisterNetworkCallback(callback);

                // Cancellation is reported by throwing TaskCanceledException from the fallback,
                // after tcs is marked cancelled so that a late callback cannot set a result.
                if (token.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    throw new TaskCanceledException();
                }

                // Without a connected active network the result is null; otherwise the legacy
                // ConnectionInfo read supplies the SSID.
                return _connectivityManager.ActiveNetworkInfo?.IsConnected != true
                    ? null
                    : TryGetWifiSsidLessQ();
            });
        }

        public Task<bool> ConnectToWifiAsync(string ssid, string password, CancellationToken token, int timeoutMilliseconds = 15000)
        {
            // Before Android Q (API 29) the network is configured and enabled through WifiManager;
            // from Q on it is requested with a WifiNetworkSpecifier.
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.Q)
            {
                return ConnectToWifiLessQAsync(ssid, password, timeoutMilliseconds, token);
            }

            return ConnectToWifiGeqQAsync(ssid, password, timeoutMilliseconds, token);
        }

        /// <summary>
        /// The prefix scan runs on every API level; it throws WifiSsidNotFound
        /// when no SSID matches, then connects with the same timeout again, so the total wait can
        /// reach twice timeoutMilliseconds.
        /// </summary>
        public async Task<bool> ConnectToWifiAsync(IEnumerable<string> ssidPrefixes, string password, CancellationToken token, int timeoutMilliseconds = 15000)
        {
            // targetWifi is the full SSID of the first scan result whose name starts with one of
            // the prefixes.
            string targetWifi = await ScanForWifiPrefixesAsync(ssidPrefixes, token, timeoutMilliseconds);

            if (targetWifi == null)
            {
                throw new NetworkException(NetworkExceptionType.WifiSsidNotFound);
            }

            return await ConnectToWifiAsync(targetWifi, password, token, timeoutMilliseconds);
        }

        public void DisconnectFromCurrentWifi()
        {
            // From Q on, connecting binds the process to the requested network, so disconnecting
            // unbinds it and unregisters the stored callback; before Q, WifiManager.Disconnect
            // drops the current connection.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Q)
            {
                _connectivityManager.BindProcessToNetwork(null);

                // Nothing more to release when no Q-path connect is recorded, or after an earlier
                // disconnect has already cleared it.
                if (_connectToWifiCallback == null)
                {
                    return;
                }

                _connectivityManager.UnregisterNetworkCallback(_connectToWifiCallback);
                _connectToWifiCallback?.Dispose();
                _connectToWifiCallback = null;
            }
            else
            {
                _wifiManager.Disconnect();
            }
        }

        /// <summary>
        /// Requests the exact SSID and completes with true once the first delegate gets the network
        /// and binds the process to it; the second delegate unbinds the process and fails the task.
        /// </summary>
        private Task<bool> ConnectToWifiGeqQAsync(string ssid, string password, int timeoutMilliseconds, CancellationToken token)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            WifiNetworkSpecifier.Builder networkSpecifierBuilder = new WifiNetworkSpecifier.Builder().SetSsid(ssid);

            // With a null or empty password no passphrase is set, so the specifier describes an
            // open network.
            if (!string.IsNullOrEmpty(password))
            {
                networkSpecifierBuilder.SetWpa2Passphrase(password);
            }

            // A default request requires internet capability; removing it lets the request match a
            // Wi-Fi network that offers no internet.
            NetworkRequest.Builder builder = new NetworkRequest
                .Builder()
                .AddTransportType(TransportType.Wifi)
                .RemoveCapability(NetCapability.Internet)
                .SetNetworkSpecifier(networkSpecifierBuilder.Build());

            _connectToWifiCallback = null;
            _connectToWifiCallback = new WifiConnectCallback(network =>
            {
                if (token.IsCancellationRequested)
                {
                    _connectivityManager.BindProcessToNetwork(null);
                    tcs.TrySetCanceled();
                    return;
                }

                // Binding routes the app's network traffic over this network instead of the
                // default one, until DisconnectFromCurrentWifi unbinds it.
                _connectivityManager.BindProcessToNetwork(network);
                tcs.TrySetResult(true);
            }, () =>
            {
                // The process is unbound before the cancellation check, so neither outcome leaves
                // it bound to the failed network.
                _connectivityManager.BindProcessToNetwork(null);

                if (token.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    return;
                }

                tcs.TrySetException(new NetworkException(NetworkExceptionType.WifiConnectionIssues));
            });

            // No TimeoutAfter wraps this path: timeoutMilliseconds goes to RequestNetwork, and the
            // returned task completes only through the callback delegates.
            _connectivityManager.RequestNetwork(builder.Build(), _connectToWifiCallback, timeoutMilliseconds);

            return tcs.Task;
        }

        /// <summary>
        /// Reuses a configured network with the quoted SSID or adds one, enables it, and waits for
        /// a network-state broadcast that names that SSID.
        /// </summary>
        private async Task<bool> ConnectToWifiLessQAsync(string ssid, string password, int timeoutMilliseconds, CancellationToken token)
        {
            Context context = Application.Context;
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // WifiConfiguration and WifiInfo use quoted SSIDs, so Home becomes "\"Home\"", the
            // same form the receiver compares below.
            ssid = $"\"{ssid}\"";

            if (!string.IsNullOrEmpty(password))
            {
                password = $"\"{password}\"";
            }

            // A null ConfiguredNetworks list or no matching SSID falls through to AddNetwork, and
            // the id it returns is the one enabled.
            int networkId = _wifiManager
                .ConfiguredNetworks
                ?.FirstOrDefault(x => x.Ssid == ssid)
                ?.NetworkId ?? _wifiManager.AddNetwork(new WifiConfiguration
                {
                    Ssid = ssid,
                    PreSharedKey = password
                });

            ConnectedWifiInfoBroadcastReceiver receiver = null;
            // Broadcasts for other SSIDs, or with null info, are ignored and the receiver keeps
            // waiting, until a match or the timeout.
            receiver = new ConnectedWifiInfoBroadcastReceiver(info =>
            {
                if (token.IsCancellationRequested)
                {
                    TryUnregisterReceiver(context, receiver);
                    tcs.TrySetCanceled();
                    return;
                }

                if (info?.SSID != ssid)
                {
                    return;
                }

                tcs.TrySetResult(true);
                TryUnregisterReceiver(context, receiver);
            });

            context.RegisterReceiver(receiver, new IntentFilter(WifiManager.NetworkStateChangedAction));
            // Passing true asks WifiManager to attempt a connection to this network, disabling the
            // other configured ones.
            _wifiManager.EnableNetwork(networkId, true);

            // On timeout ExceptionCallback faults tcs, unregisters the receiver and returns the
            // WifiConnectionTimeout exception, which is then thrown here.
            return await tcs.Task.TimeoutAfter(TimeSpan.FromMilliseconds(timeoutMilliseconds), () =>
            {
                if (token.IsCancellationRequested)
                {
                    TryUnregisterReceiver(context, receiver);
                    tcs.TrySetCanceled();
                    throw new TaskCanceledException();
                }

                throw ExceptionCallback(NetworkExceptionType.WifiConnectionTimeout, tcs, context, receiver);
            });
        }

        /// <summary>
        /// Waits for scan-result broadcasts and returns the SSID of the first result starting with
        /// any of the prefixes, rescanning after each batch that has no match.
        /// </summary>
        private async Task<string> ScanForWifiPrefixesAsync(IEnumerable<string> ssidPrefixes, CancellationToken token, int timeoutMilliseconds = 15000)
        {
            Context context = Application.Context;
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            DefaultBroadcastReceiver receiver = null;
            receiver = new DefaultBroadcastReceiver(intent =>
            {
                if (token.IsCancellationRequested)
                {
                    TryUnregisterReceiver(context, receiver);
                    tcs.TrySetCanceled();
                    return;
                }

                if (intent.Action != WifiManager.ScanResultsAvailableAction)
                {
                    return;
                }

                // string.StartsWith(string) is case- and culture-sensitive, so the prefix "Cam-"
                // matches "Cam-01" but not "cam-01"; results with a null SSID never match.
                ScanResult result = _wifiManager.ScanResults?.FirstOrDefault(x => ssidPrefixes.Any(prefix => x.Ssid?.StartsWith(prefix) == true));

                if (result == null)
                {
                    // Starting another scan makes the loop repeat until a match is found,
                    // StartScan fails, or the timeout ends it.
                    ExecuteStartScan();
                    return;
                }

                tcs.TrySetResult(result.Ssid);
                TryUnregisterReceiver(context, receiver);
            });

            context.RegisterReceiver(receiver, new IntentFilter(WifiManager.ScanResultsAvailableAction));
            // The receiver is registered before the first scan starts, so that scan's results
            // cannot arrive while no receiver is registered.
            ExecuteStartScan();

            return await tcs.Task.TimeoutAfter(TimeSpan.FromMilliseconds(timeoutMilliseconds), () =>
            {
                if (token.IsCancellationRequested)
                {
                    TryUnregisterReceiver(context, receiver);
                    tcs.TrySetCanceled();
                    throw new TaskCanceledException();
                }

                throw ExceptionCallback(NetworkExceptionType.WifiScanTimeout, tcs, context, receiver);
            });

            void ExecuteStartScan()
            {
                // When StartScan returns false, the task is faulted with WifiStartScanIssue and
                // the receiver is unregistered; the returned exception is discarded because the
                // faulted task carries it.
                if (_wifiManager.StartScan())
                {
                    return;
                }

                ExceptionCallback(NetworkExceptionType.WifiStartScanIssue, tcs, context, receiver);
            }
        }

        /// <summary>
        /// Any exception from the legacy read is logged and yields null instead of propagating.
        /// </summary>
        private string TryGetWifiSsidLessQ()
        {
            try
            {
                return FormatSsidIfNeeded(_wifiManager.ConnectionInfo?.SSID);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Couldn't get wifi ssid via wifi manager");
                return null;
            }
        }

        private string FormatSsidIfNeeded(string ssid)
        {
            // Strips one pair of surrounding double quotes: "\"Home\"" becomes Home, and Home is
            // returned unchanged.
            return ssid != null && ssid.StartsWith("\"") && ssid.EndsWith("\"")
                ? ssid.Substring(1, ssid.Length - 2)
                : ssid;
        }

        /// <summary>
        /// Faults the task and unregisters the receiver, then returns the same exception so the
        /// timeout fallbacks can throw it; TrySetException has no effect on a task that has already
        /// completed.
        /// </summary>
        private Exception ExceptionCallback<TResult>(NetworkExceptionType exceptionType, TaskCompletionSource<TResult> tcs, Context context, BroadcastReceiver receiver)
        {
            NetworkException networkException = new NetworkException(exceptionType);
            tcs.TrySetException(networkException);
            TryUnregisterReceiver(context, receiver);

            return networkException;
        }

        private void TryUnregisterReceiver(Context context, BroadcastReceiver receiver)
        {
            try
            {
                context.UnregisterReceiver(receiver);
            }
            catch
            {
                // ignore - sometimes receiver is already unregistered
            }
        }
    }
}
