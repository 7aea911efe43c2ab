/*
 * Wi-Fi failure kinds: a connection issue or timeout, a scan start issue or timeout, and a missing
 * SSID.
 */
namespace MelneLin.Definitions.Types
{
    public enum NetworkExceptionType
    {
        WifiConnectionIssues,
        WifiConnectionTimeout,
        WifiStartScanIssue,
        WifiScanTimeout,
        WifiSsidNotFound
    }
}
