/*
 * Checks that turning a 16-element float array into a 4x4 matrix fills it row by row.
 */
using System.Linq;
using SolbeRio.Helpers;
using Xunit;

namespace SolbeRio.Tests
{
    public class MatrixHelperTests
    {
        [Fact]
        public void ToMatrix4x4_ReadsTheArrayRowByRow()
        {
            // Values 0 to 15 make each entry equal its array index, so M41 must be 12 and M44 must
            // be 15.
            var m = Enumerable.Range(0, 16).Select(i => (float)i).ToArray().ToMatrix4x4();

            Assert.Equal(new float[] { 0, 1, 2, 3 }, new[] { m.M11, m.M12, m.M13, m.M14 });
            Assert.Equal(new float[] { 4, 5, 6, 7 }, new[] { m.M21, m.M22, m.M23, m.M24 });
            Assert.Equal(new float[] { 12, 13, 14, 15 }, new[] { m.M41, m.M42, m.M43, m.M44 });
        }
    }
}
