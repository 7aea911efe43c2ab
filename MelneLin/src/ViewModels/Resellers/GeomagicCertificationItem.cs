/*
 * Makes a certification entry whose display text is the localized Geomagic title, set when SetText
 * runs.
 */
using MelneLin.Helpers;
using MvvmCross.Localization;

namespace MelneLin.ViewModels.Resellers
{
    public class GeomagicCertificationItem : CertificationItem
    {
        public override void SetText(IMvxTextProvider textProvider)
        {
            Text = textProvider.GetText("ResellerCertification.Geomagic.Title");
        }
    }
}
