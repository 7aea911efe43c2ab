/*
 * Message kinds for a finished or an aborted scan.
 */
namespace MelneLin.Definitions.Types
{
    public enum RayScannerMessageType
    {
        ScanFinished,
        ScanAborted
    }
}
