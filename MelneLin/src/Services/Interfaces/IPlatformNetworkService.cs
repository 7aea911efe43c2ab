/*
 * Declares Wi-Fi control: an enabled check, reading the current SSID, which may be null,
 * connecting by exact SSID or by a list of SSID prefixes, and disconnecting. Both connect calls
 * default to a 15000 ms timeout and report the outcome as a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformNetworkService
    {
        Boolean IsWifiEnabled();
        Task<string?> GetCurrentWifiSsidAsync(CancellationToken token);
        Task<Boolean> ConnectToWifiAsync(String ssid, String password, CancellationToken token, int timeoutMilliseconds = 15000);
        Task<Boolean> ConnectToWifiAsync(IEnumerable<String> ssidPrefixes, String password, CancellationToken token, int timeoutMilliseconds = 15000);
        void DisconnectFromCurrentWifi();
    }
}
