/*
 * Toast icon kinds, where Done, value 0, is the only one.
 */
namespace MelneLin.Definitions.Types
{
    public enum ToastIconType
    {
        Done,
    }
}
