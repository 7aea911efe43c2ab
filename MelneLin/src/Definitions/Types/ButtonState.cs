/*
 * Visual button states, where Default is 0, so an unset field reads as Default.
 */
namespace MelneLin.Definitions.Types
{
    public enum ButtonState
    {
        Default,
        Loading,
        Disabled,
        Selected,
        Warning,
    }
}
