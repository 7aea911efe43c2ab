/*
 * Interaction result pairing a reseller certification item with its description text.
 */
using MelneLin.ViewModels.Resellers;

namespace MelneLin.Definitions.Interactions
{
    public class ResellerCertificationItemInteractionResult : BaseInteractionResult
    {
        /// <summary>
        /// There is no failure constructor, so IsSuccess is true for every instance.
        /// </summary>
        public ResellerCertificationItemInteractionResult(CertificationItem certificationItem, string description)
        : base(true)
        {
            CertificationItem = certificationItem;
            Description = description;
        }

        public CertificationItem CertificationItem { get; }

        public string Description { get; }
    }
}
