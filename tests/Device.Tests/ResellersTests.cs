using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Resellers on the device: from Account to the reseller map, its filters, an office's details
    /// with its contacts and certifications, and from Account's own reseller to the map of its offices.
    /// </summary>
    public class ResellersTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public ResellersTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// A country found by its search text narrows the map to that country's located
        /// offices (the reseller's New York office has no coordinates).
        /// </summary>
        [Fact]
        public async Task CountryFilterShowsOnlyItsLocatedOffices()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email li.wei@example.com", "type password Passw0rd!", "tap loginButton", "wait 3",
                "tap toolbar", "wait 1", "tap openMyBrinotroButton", "wait 1", "tap filters", "tap MapSearchFiltersFilterCountryButton",
                "type searchTextInput states", "item recyclerView 0", "tap MapSearchFiltersFilterApply");

            Assert.Contains("MapView 1 markers [0]  (37.7936, -122.396)", screen);
        }

        /// <summary>
        /// A marker opens its office's details, whose e-mail is composed to its reseller.
        /// </summary>
        [Fact]
        public async Task MarkerOpensOfficeDetails()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email li.wei@example.com", "type password Passw0rd!", "tap loginButton", "wait 3",
                "tap toolbar", "wait 1", "tap openMyBrinotroButton", "wait 2", "marker map_fragment 0", "tap officeEmail", "dialog 0");

            Assert.Contains("#officeName TextView \"Nordscan GmbH\"", screen);
            // The office's phone is given with a label before the number.
            Assert.Contains("#officePhone MaterialButton \"+49 40 555100\"", screen);
            Assert.Contains("e-mail to info@nordscan.example: \"Request from Li Wei\"", screen);
        }

        /// <summary>
        /// The own reseller's map shows its located offices; a marker chooses the office to
        /// open in the map app and to call.
        /// </summary>
        [Fact]
        public async Task OwnResellerMarkerChoosesOfficeToOpenAndCall()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn,
                "tap toolbar", "wait 1", "item resellersRecyclerView 0", "marker map_fragment 1", "tap address", "tap phone", "dialog 0"]);

            // Nordscan's Munich office has no coordinates, so only Hamburg (the default) and Bremen show.
            Assert.Contains("MapView 2 markers [0]  (53.5436, 9.9872) [1]  (53.0758, 8.8072)", screen);
            Assert.Contains("#address MaterialButton \"Hamburg\\nGermany\\nAm Hafen 3\"", screen);
            Assert.Contains("#address MaterialButton \"Bremen\\nGermany\\nAm Wall 120\"", screen);
            Assert.Contains("geo:0,0?q=53.0758,8.8072(Nordscan GmbH)", screen);
            Assert.Contains("dialed: +49 421 555300", screen);
        }

        /// <summary>
        /// Tapping an office's certification explains that certification.
        /// </summary>
        [Fact]
        public async Task CertificationTapExplainsIt()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email li.wei@example.com", "type password Passw0rd!", "tap loginButton", "wait 3",
                "tap toolbar", "wait 1", "tap openMyBrinotroButton", "wait 1", "marker map_fragment 0", "item officeCertifications 1");

            Assert.Contains("#toastCertCardViewText TextView \"Ambassador\"", screen);
            Assert.Contains("#toastDescription TextView \"Ambassadors are experienced users who share their knowledge of the products.\"", screen);
        }
    }
}
