/*
 * Makes a certification entry for one Brinotro certification tier, with localized display text
 * that depends on that tier.
 */
using MelneLin.Helpers;
using Business.Definitions.Types.Brinotro3D;
using MvvmCross.Localization;

namespace MelneLin.ViewModels.Resellers
{
    public class BrinotroCertificationItem : CertificationItem
    {
        public CertificationType Type { get; }

        public BrinotroCertificationItem(CertificationType type)
        {
            Type = type;
        }
        
        public override void SetText(IMvxTextProvider textProvider)
        {
            // Only Gold selects the gold title; Silver and any other CertificationType value fall
            // through to the silver title.
            Text = textProvider.GetText(Type == CertificationType.Gold ? 
                "ResellerCertification.BrinotroGold.Title" : "ResellerCertification.BrinotroSilver.Title");
        }
    }
}
