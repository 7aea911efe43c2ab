/*
 * Policy kinds: a one-minute timeout, two-hour caching, two Wi-Fi reconnects and an SDK reinit.
 */
namespace MelneLin.Definitions.Types
{
    public enum PolicyType
    {
        OneMinuteTimeout,
        CacheTwoHours,
        ReconnectToRayWifi,
        ReconnectToAlrinorWifi,
        ReinitAlrinorSdk
    }
}
