/*
 * Flattens one reseller and one of its addresses into display-ready values for the map and its
 * detail card. The constructor derives everything once: certification badges from the reseller's
 * flags, scanner names without their brand prefix, and HTML-decoded text for the description,
 * address and email. Phone is pulled out of the free-text phone field with patterns and stays null
 * when nothing matches. Certification texts are not set here, so SetTranslations must be called
 * afterwards with a text provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MelneLin.Helpers;
using Business.Definitions.Responses.Brinotro3D;
using Business.Definitions.Types.Brinotro3D;
using MvvmCross.Localization;

namespace MelneLin.ViewModels.Resellers
{
    public class SearchResellerItem
    {
        public SearchResellerItem(ResellerItemResponse reseller, ResellerAddressItem address)
        {
            Reseller = reseller;
            Address = address;

            // Certifications
            var certificationItems = new List<CertificationItem>();
            
            // Each badge is added at most once, in a fixed order: certificate level, ambassador,
            // Geomagic. A reseller with none gets an empty list.
            if (reseller.CertificateType is { } certificateType)
            {
                certificationItems.Add(new BrinotroCertificationItem(certificateType));
            }

            // IsAmbassador is nullable; null counts as false.
            if (reseller.IsAmbassador == true)
            {
                certificationItems.Add(new AmbassadorCertificationItem());
            }
            
            if (reseller.Geomagic?.Any() == true)
            {
                certificationItems.Add(new GeomagicCertificationItem());
            }

            // Unlike CertificationItems, which is never null, ScannerItems below is null when
            // Scanners is null, because the null-conditional skips the whole chain.
            CertificationItems = certificationItems;

            // Scanners
            ScannerItems = reseller.Scanners?.Select(x =>
                    {
                        // Every scanner name is assumed to start with the 8-character prefix
                        // "Brinotro ", so "Brinotro Tor" becomes "Tor". A name shorter than the
                        // prefix makes Substring throw.
                        int removeLength = "Brinotro ".Length;
                        return x.Substring(removeLength, x.Length - removeLength);
                    })
                .Select(x => new ScannerItem(x))
                .ToList();
            
            // About
            if (reseller.Description != null)
            {
                // Decoding first turns encoded markup such as &lt;b&gt;Hi&lt;/b&gt; into
                // <b>Hi</b>, which the non-greedy tag pattern then strips to Hi. Without a
                // description, About stays null.
                About = WebUtility.HtmlDecode(reseller.Description);
                About = Regex.Replace(About, "<.*?>", string.Empty);
            }
            
            // Address
            AddressStr = WebUtility.HtmlDecode(address.Address);

            // Phone
            var phoneStr = address.Phone;
            // Phone is left null when the field is empty or contains DEL-SCAN in any letter case.
            if (!string.IsNullOrEmpty(phoneStr)
                && !phoneStr.Contains("DEL-SCAN", System.StringComparison.InvariantCultureIgnoreCase))
            {
                phoneStr = phoneStr.Trim();
                // The first pattern takes a leading run of digits, spaces, parentheses and
                // hyphens, with an optional plus, up to a comma: "+49 (0) 123-456, ext. 7" gives
                // "+49 (0) 123-456". The second handles text that starts with a parenthesised
                // label, so "(Sales) 123 456" gives "123 456".
                var phonePatterns = new[]
                {
                    @"^([+]?[\d ()-]*\d[\d ()-]*),?.*$",
                    @"^[(]\S*[)] ([+]?[\d ()-]*),?.*$"
                };

                foreach (var phonePattern in phonePatterns)
                {
                    // A failed match yields an empty group value, so the loop moves on to the next
                    // pattern; the first non-empty capture wins.
                    var phone = Regex.Match(phoneStr, phonePattern).Groups[1].Value;

                    if (phone is not null && !string.IsNullOrEmpty(phone))
                    {
                        Phone = phone;
                        break;
                    }
                }
            }

            // Email
            Email = WebUtility.HtmlDecode(reseller.Email);
        }

        public ResellerItemResponse Reseller { get; }
        
        public ResellerAddressItem Address { get; }
        
        public IEnumerable<CertificationItem> CertificationItems { get; }
        
        public IEnumerable<ScannerItem> ScannerItems { get; }
        
        public string About { get; }
        
        public string AddressStr { get; }

        public string Phone { get; }

        public string Email { get; }

        /// <summary>
        /// Needed before display, because the constructor creates certification items without their
        /// text.
        /// </summary>
        public void SetTranslations(IMvxTextProvider textProvider)
        {
            CertificationItems?.ForEach(x => x.SetText(textProvider));
        }
    }
}
