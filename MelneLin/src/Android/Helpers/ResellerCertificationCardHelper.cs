/*
 * Picks a certification card's colour resources by the item's runtime type, and for Brinotro items
 * also by certification type; callers get (-1, -1) for unstyled kinds.
 */
using Business.Definitions.Types.Brinotro3D;
using MelneLin.ViewModels.Resellers;

namespace MelneLin.Android.Helpers
{
    public static class ResellerCertificationCardHelper
    {
        /// <summary>
        /// Background and text colour resources of a certification's card; (-1, -1) for a
        /// certification without a card style.
        /// </summary>
        public static (int BackgroundColorResourceId, int TextColorResourceId) GetCardCustomisation(this CertificationItem item)
        {
            // The Gold arm must stay above the general Brinotro arm, which would otherwise catch
            // it: a Gold Brinotro item gets (colorPrimary, c_FFFFFF), while any other Brinotro
            // type falls to (c_E5E5E5, c_313131).
            return item switch
            {
                BrinotroCertificationItem { Type: CertificationType.Gold } => (Resource.Color.colorPrimary, Resource.Color.c_FFFFFF),
                BrinotroCertificationItem => (Resource.Color.c_E5E5E5, Resource.Color.c_313131),
                AmbassadorCertificationItem => (Resource.Color.colorPrimary5, Resource.Color.c_313131),
                GeomagicCertificationItem => (Resource.Color.c_313131, Resource.Color.c_FFFFFF),
                _ => (-1, -1)
            };
        }
    }
}
