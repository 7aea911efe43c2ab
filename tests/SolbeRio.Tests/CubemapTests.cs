/*
 * Checks the private geometry and colour helpers of Cubemap through reflection, and the divider
 * check of GetPointClouds. The instance is built from default arguments after AlrinorRtc.Init.
 * CalculatePosition is tried for each cube side with the same pixel and range, and Tonemap is
 * tried on four pixels.
 */
using System;
using System.Reflection;
using Microsoft.Extensions.Logging.Abstractions;
using SolbeRio.DllImports;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using Xunit;

namespace SolbeRio.Tests
{
    /// <summary>
    /// The point-cloud maths of Cubemap, which needs no native call.
    /// </summary>
    public class CubemapTests
    {
        private readonly Cubemap _cubemap;

        public CubemapTests()
        {
            AlrinorRtc.Init(NullLoggerFactory.Instance);
            _cubemap = new Cubemap(default, default, default, default);
        }

        /// <summary>
        /// Looks up a non-public instance method by name and invokes it; if the helper is renamed,
        /// GetMethod returns null, and if its parameters change, Invoke throws.
        /// </summary>
        private T Call<T>(string name, params object[] args) =>
            (T)typeof(Cubemap).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(_cubemap, args);

        // Resolution 4 (inverse focal length 0.5, centre offset 0.5), top-right pixel (column 3,
        // row 0), range 2: each side points along its own axis, the other two from the pixel.
        [Theory]
        [InlineData("PosX", 2f, -2f, 1f)]
        [InlineData("NegX", -2f, 2f, 1f)]
        [InlineData("PosY", 2f, 2f, 1f)]
        [InlineData("NegY", -2f, -2f, 1f)]
        [InlineData("PosZ", 2f, -1f, 2f)]
        [InlineData("NegZ", 2f, 1f, -2f)]
        public void CalculatePosition_ProjectsThePixelOntoItsSide(string side, float x, float y, float z)
        {
            var sideName = Enum.Parse<Rtc360_CubemapSide>("Rtc360_CubemapSide_" + side);

            // The tuple is compared exactly, so each float component must match the expected value
            // with no tolerance.
            var position = Call<(float, float, float)>("CalculatePosition", sideName, 3, 0, 2f, 0.5f, 0.5f);

            Assert.Equal((x, y, z), position);
        }

        [Fact]
        public void Tonemap_KeepsPixelOrderAndClampsToUnitRange()
        {
            // The twelve floats are four RGB pixels alternating between 0 and 100; the 100s clamp
            // to 1 and the zeros stay 0, in source order.
            var source = new float[] { 0, 0, 0, 100, 100, 100, 0, 0, 0, 100, 100, 100 };

            var colors = Call<(float, float, float)[]>("Tonemap", source, 2);

            Assert.Equal(new[] { (0f, 0f, 0f), (1f, 1f, 1f), (0f, 0f, 0f), (1f, 1f, 1f) }, colors);
        }

        [Fact]
        public void GetPointClouds_RejectsADividerBelowOne()
        {
            // A divider of zero is rejected with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => _cubemap.GetPointClouds(0));
        }
    }
}
