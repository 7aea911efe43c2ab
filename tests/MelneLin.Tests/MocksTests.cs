using System.Linq;
using System.Threading;
using MelneLin.Helpers;
using Services.Mocks.SolbeRio;
using SolbeRio.Definitions.Requests;
using Xunit;

namespace MelneLin.Tests
{
    public class MocksTests
    {
        /// <summary>
        /// The simulated RTC scanner is idle until a scan runs and again after Stop (jobs 35, 38).
        /// </summary>
        [Fact]
        public void RtcScanStateFollowsTheSimulatedScan()
        {
            var scanService = new MockAlrinorRtcScanService(new MockAlrinorRtcEventsService());

            Assert.False(scanService.GetState().IsScanning());
            scanService.Scan(new ScanRequest());
            Assert.True(scanService.GetState().IsScanning());
            scanService.Stop();
            Assert.False(scanService.GetState().IsScanning());
        }

        /// <summary>
        /// Deleting a scan drops only that one (job 37); a VIS group gets one placed cloud per
        /// scan (job 40).
        /// </summary>
        [Fact]
        public void ScansDeleteAndVisPointClouds()
        {
            var scansService = new MockScansService();
            var scans = scansService.GetScans(null).ToArray();

            scansService.DeleteScan(scans[1].InternalUuid);
            Assert.Equal(scans.Where((_, i) => i != 1), scansService.GetScans(null));

            var clouds = scansService.GetPointClouds(scans.Take(3).Select(x => x.InternalUuid), 1, CancellationToken.None).ToArray();
            Assert.Equal(3, clouds.Length);
            Assert.All(clouds, x => Assert.Equal(x.Coordinates.Length, x.Colors.Length));
            Assert.NotEqual(clouds[0].Transformation, clouds[1].Transformation);
        }
    }
}
