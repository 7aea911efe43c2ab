/*
 * Two-valued side choice where Top is 0 and Bottom is 1.
 */
namespace MelneLin.Android.Definitions.Types
{
    public enum ToastTranslationSide
    {
        Top,
        Bottom
    }
}
