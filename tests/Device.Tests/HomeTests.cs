using System;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Home and products on the device: the signed-in user's scanners and software, the Studio
    /// licences, the Cloud page and a scanner's certificate.
    /// </summary>
    public class HomeTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public HomeTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Home lists the user's scanners and software again after a pull to refresh.
        /// </summary>
        [Fact]
        public async Task RefreshedHomeListsScannersAndSoftware()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn, "refresh home_swipe_refresh_layout"]);

            var home = screen.Substring(screen.IndexOf("> refresh", StringComparison.Ordinal));
            Assert.Contains("#scanners_collection MvxRecyclerView 3 items", home);
            Assert.Contains("\"LEO-3310042\"", home);
            Assert.Contains("#title TextView \"Brinotro Studio 17\"", home);
            Assert.Contains("#name TextView \"Brinotro Cloud\"", home);
        }

        /// <summary>
        /// The Studio licence shows its activations and only the installation with a version.
        /// </summary>
        [Fact]
        public async Task StudioShowsActivationsAndVersionedInstallations()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn, "item software_list 0"]);

            Assert.Contains("#installationsListView MvxRecyclerView 2 items", screen);
            Assert.Contains("#holder_studio_info_title TextView \" (2/2 activated)\"", screen);
            Assert.Contains("#holder_studio_info_version TextView \"17.0.2\"", screen);
        }

        /// <summary>
        /// The Cloud page's button opens the landing page in the browser.
        /// </summary>
        [Fact]
        public async Task CloudOpensLandingPage()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn, "item software_list 1", "tap landingButton"]);

            Assert.Contains("opened url: https://www.vendor.example/3d-software/cloud", screen);
        }

        /// <summary>
        /// The tapped scanner's info opens its certificate in the browser.
        /// </summary>
        [Fact]
        public async Task ScannerInfoOpensItsCertificate()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn, "item scanners_collection 1", "tap cert_button"]);

            Assert.Contains("#serial_number TextView \"EVA-5521830\"", screen);
            Assert.Contains("opened url: " + _servers.BaseUrl + "mybrinotro/certificates/EVA-5521830", screen);
        }
    }
}
