/*
 * Lists background task kinds, and RaySdkInfoUpdate, the only one, is 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum BackgroundTaskType
    {
        RaySdkInfoUpdate,
    }
}
