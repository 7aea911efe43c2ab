/*
 * The Wi-Fi connect mode is automatic or manual, and Auto is the default 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum RtcWifiConnectMode
    {
        Auto,
        Manual,
    }
}
