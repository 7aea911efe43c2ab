/*
 * Shortens localized text lookups to a single key.
 */
using MvvmCross.Localization;

namespace MelneLin.Helpers
{
    public static class TextProviderExtensions
    {
        #region Public helpers
        public static string GetText(this IMvxTextProvider textProvider, string key)
        {
            // Passes null as the first two arguments of the three-argument GetText, so only the
            // key selects the text.
            return textProvider.GetText(null, null, key);
        }
        #endregion
    }
}
