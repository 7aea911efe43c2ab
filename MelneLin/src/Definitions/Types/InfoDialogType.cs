/*
 * Info dialog kinds are success, error or warning, and an unset value reads as Success.
 */
namespace MelneLin.Definitions.Types
{
    public enum InfoDialogType
    {
        Success,
        Error,
        Warning,
    }
}
