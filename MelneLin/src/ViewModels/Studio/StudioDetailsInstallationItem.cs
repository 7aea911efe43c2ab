/*
 * Builds the expiry label for one installation. Lifetime installations show "Lifetime"; all others
 * show the localized Common.Till text followed by EndsAt as day, abbreviated month and year in
 * invariant culture.
 */
using System.Globalization;
using MelneLin.Helpers;
using Business.Definitions.Responses.MyBrinotro;
using MvvmCross.Localization;

namespace MelneLin.ViewModels.Studio
{
    public class StudioDetailsInstallationItem : StudioDetailsBaseItem
    {
        public StudioDetailsInstallationItem(IMvxTextProvider textProvider, InstallationItem item, bool isLifetime)
        {
            Item = item;
            ExpirationStr = isLifetime ? "Lifetime" : $"{textProvider.GetText("Common.Till")} {item.EndsAt?.ToString("d MMM yyyy", CultureInfo.InvariantCulture)}";
        }

        public InstallationItem Item { get; }
        public string ExpirationStr { get; }
    }
}
