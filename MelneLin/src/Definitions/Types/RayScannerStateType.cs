/*
 * Scanner link states are disconnected, connected or reconnecting, and Disconnected is the default
 * 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum RayScannerStateType
    {
        Disconnected,
        Connected,
        Reconnecting
    }
}
