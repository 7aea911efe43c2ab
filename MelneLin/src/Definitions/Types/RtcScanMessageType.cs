/*
 * Message kinds for a renamed or a deleted scan.
 */
namespace MelneLin.Definitions.Types
{
    public enum RtcScanMessageType
    {
        Renamed,
        Deleted,
    }
}
