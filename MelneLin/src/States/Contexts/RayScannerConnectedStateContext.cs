/*
 * Carries the Wi-Fi SSID and serial number. The connected strategy stores the SSID and uses the
 * serial number to look up saved scan settings.
 */
namespace MelneLin.States.Contexts
{
    public class RayScannerConnectedStateContext : IRayScannerStateContext
    {
        public RayScannerConnectedStateContext(string wifiSsid, string serialNumber)
        {
            WifiSsid = wifiSsid;
            SerialNumber = serialNumber;
        }

        public string WifiSsid { get; }

        public string SerialNumber { get; }
    }
}
