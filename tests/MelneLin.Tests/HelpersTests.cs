/*
 * Pins three helpers: the divider used to thin point clouds by size, the IsScanning extension on
 * ScanningState, and GroupWhile, which cuts a sequence into runs for as long as a predicate holds
 * between neighbours.
 */
using System.Linq;
using MelneLin.Helpers;
using SolbeRio.Definitions.Types;
using Xunit;

namespace MelneLin.Tests
{
    public class HelpersTests
    {
        private const long Mb = 1024 * 1024;

        /// <summary>
        /// Scans over 100 MB are thinned by one step per started 100 MB.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(100 * Mb, 1)]
        [InlineData(100 * Mb + 1, 2)]
        [InlineData(250 * Mb, 3)]
        public void PointCloudsSimplifyDivider(long size, int divider)
        {
            // The data fits the ceiling of size divided by 100 MB, with a floor of 1: 0 gives 1,
            // exactly 100 MB gives 1, one byte more gives 2, and 250 MB gives 3.
            Assert.Equal(divider, AlrinorRtcHelpers.GetPointCloudsSimplifyDivider(size));
        }

        [Theory]
        [InlineData(ScanningState.NotStarted, true)]
        [InlineData(ScanningState.Waiting, false)]
        public void IsScanning(ScanningState state, bool isScanning)
        {
            Assert.Equal(isScanning, state.IsScanning());
        }

        [Fact]
        public void GroupWhileSplitsRunsOfNeighbours()
        {
            var source = new[] { 1, 2, 3, 7, 8, 10 };

            // The predicate gets each adjacent pair, and a false result starts a new group; for
            // example, 3 followed by 7 closes {1, 2, 3}.
            var groups = source.GroupWhile((prev, next) => next == prev + 1).Select(x => x.ToArray()).ToArray();

            Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 7, 8 }, new[] { 10 } }, groups);
        }
    }
}
