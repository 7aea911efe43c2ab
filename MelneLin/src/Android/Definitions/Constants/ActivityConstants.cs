/*
 * Combines the six keyboard, screen-size, screen-layout and orientation change flags into one
 * constant, so all of them can be given as one value.
 */
using Android.Content.PM;

namespace MelneLin.Android.Definitions.Constants
{
    public class ActivityConstants
    {
        public const ConfigChanges DEFAULT_CONFIG_CHANGES =
            ConfigChanges.KeyboardHidden |
            ConfigChanges.Keyboard |
            ConfigChanges.ScreenSize |
            ConfigChanges.SmallestScreenSize |
            ConfigChanges.ScreenLayout |
            ConfigChanges.Orientation;
    }
}
