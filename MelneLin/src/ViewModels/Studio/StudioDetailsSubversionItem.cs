/*
 * Builds a subversion title with used over allowed installations; for example, title "Pro" with 2
 * of 5 used gives "Pro (2/5 " followed by the localized hint and ")".
 */
using MelneLin.Helpers;
using MvvmCross.Localization;

namespace MelneLin.ViewModels.Studio
{
    public class StudioDetailsSubversionItem : StudioDetailsBaseItem
    {
        public StudioDetailsSubversionItem(IMvxTextProvider textProvider, string title, int usedInstallations, int allowedInstallations)
        {
            Title = $"{title} ({usedInstallations}/{allowedInstallations} {textProvider.GetText("StudioDetails.SubversionInstallationsActivatedHint")})";
        }

        public string Title { get; }
    }
}
