/*
 * Turns a scan preview held as four native cubemaps (range, validity, color and intensity) into
 * six colored point clouds, one per cube side. GetPointClouds checks the range format and picks a
 * color source: tone-mapped RGB when the color cubemap handle is positive, otherwise grey
 * intensity. For each side it copies the native buffers into managed arrays and walks the grid
 * with a step of simplifyDivider. Each pixel whose validity bit is set becomes a 3D point, built
 * from its range value and its position on the face, plus three color floats. The resolver must be
 * set up in a fixed order: format check, resolution, per-side data, then lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Types;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    // https://survey-developer.alrinor-geosystems.com/reference/rtc360_for_android/latest/class_rtc360_1_1_cubemap.html
    internal class Cubemap : LibraryInvoker, IDisposable
    {
        /// <summary>
        /// Color source for GetPointClouds, used in a fixed order: ValidateFormat once,
        /// CalculateResolution once with the range map's resolution, CalculateSideColors before
        /// each side, then GetColors for each kept pixel of that side. GetColors must yield exactly
        /// three floats so the colors stay aligned with the three vertex floats of each point.
        /// </summary>
        private interface IColorResolver
        {
            void ValidateFormat();
            void CalculateResolution(int cubemapResolution);
            void CalculateSideColors(Rtc360_CubemapSide sideName);
            IEnumerable<float> GetColors(int row, int column);
        }

        /// <summary>
        /// Takes colors from the color cubemap, which must be 32-bit float RGB, and tone-maps each
        /// side to values in 0 to 1 before lookup.
        /// </summary>
        private class ColorResolver : IColorResolver
        {
            private readonly Cubemap _cubemap;

            private int _colorResolution;
            private int _colorNumberOfPixelsOnASide;
            private int _colorsPerPixel;
            (float, float, float)[]? _ldrColors;


            internal ColorResolver(Cubemap cubemap)
            {
                _cubemap = cubemap;
            }

            public void ValidateFormat()
            {
                var colorFormat = _cubemap.GetColorFormat();

                if (colorFormat != Rtc360_PixelFormat.RgbF32)
                {
                    throw new SolbeRioException(
                        SolbeRioExceptionType.InvalidArgument,
                        $"Unsupported pixel format {colorFormat}, can't convert preview color data");
                }
            }

            public void CalculateResolution(int cubemapResolution)
            {
                _colorResolution = _cubemap.GetColorsMapResolution();
                // Float count of one side, with three channels per pixel: a resolution of 1024
                // gives 1024 * 1024 * 3 = 3145728 floats to copy.
                _colorNumberOfPixelsOnASide = _colorResolution * _colorResolution * 3;
                // Integer ratio of color to range resolution: 2048 over 512 gives 4, while a color
                // map smaller than the range map gives 0.
                _colorsPerPixel = _colorResolution / cubemapResolution;
            }

            public void CalculateSideColors(Rtc360_CubemapSide sideName)
            {
                var colorCubemapData = _cubemap.GetCubemapColorData(sideName);

                var colorCubemapPixels = new float[_colorNumberOfPixelsOnASide];

                // Copies the side out of native memory. The count is the full RGB float total, so
                // the native buffer must hold at least that many floats.
                Marshal.Copy(colorCubemapData, colorCubemapPixels, 0, _colorNumberOfPixelsOnASide);

                // Tone mapping produces one clamped RGB tuple per pixel, which GetColors then
                // indexes.
                _ldrColors = _cubemap.Tonemap(colorCubemapPixels, _colorResolution);
            }

            public IEnumerable<float> GetColors(int row, int column)
            {
                // The index is (row * color resolution + column) times the ratio, with row and
                // column taken from the range grid. The array is only filled after
                // CalculateSideColors has run.
                var ldrColor = _ldrColors![(row * _colorResolution + column) * _colorsPerPixel];
                return new[] { ldrColor.Item1, ldrColor.Item2, ldrColor.Item3 };
            }
        }

        /// <summary>
        /// Fallback color source from the intensity cubemap, which must be single-channel 32-bit
        /// float. Each value is used as grey in all three channels, without tone mapping.
        /// </summary>
        private class IntensityResolver : IColorResolver
        {
            private readonly Cubemap _cubemap;

            private int _intensityResolution;
            private int _intensityNumberOfPixelsOnASide;
            private int _intensityPerPixel;
            float[]? _intensityCubemapPixels;

            internal IntensityResolver(Cubemap cubemap)
            {
                _cubemap = cubemap;
            }

            public void ValidateFormat()
            {
                var intensityFormat = _cubemap.GetIntensityFormat();
                if (intensityFormat != Rtc360_PixelFormat.F32)
                {
                    throw new SolbeRioException(
                        SolbeRioExceptionType.InvalidArgument,
                        $"Unsupported pixel format {intensityFormat}, can't convert preview intensity data");
                }
            }

            public void CalculateResolution(int cubemapResolution)
            {
                _intensityResolution = _cubemap.GetIntensityMapResolution();
                // One float per pixel, unlike the three per pixel of the color map.
                _intensityNumberOfPixelsOnASide = _intensityResolution * _intensityResolution;
                _intensityPerPixel = _intensityResolution / cubemapResolution;
            }

            public void CalculateSideColors(Rtc360_CubemapSide sideName)
            {
                var intensityCubemapData = _cubemap.GetCubemapIntensityData(sideName);

                _intensityCubemapPixels = new float[_intensityNumberOfPixelsOnASide];

                Marshal.Copy(intensityCubemapData, _intensityCubemapPixels, 0, _intensityNumberOfPixelsOnASide);
            }

            public IEnumerable<float> GetColors(int row, int column)
            {
                var grey = _intensityCubemapPixels![(row * _intensityResolution + column) * _intensityPerPixel];

                // Repeats the same value as R, G and B so each point still gets three color
                // floats.
                return Enumerable.Repeat(grey, 3);
            }
        }

        /// <summary>
        /// The four native cubemaps for one preview. A color handle that is not positive means
        /// there is no color data, which both Dispose and GetPointClouds check.
        /// </summary>
        private readonly Rtc360_CubemapHandle _colorCubemapHandle;
        private readonly Rtc360_CubemapHandle _intensityCubemapHandle;
        private readonly Rtc360_CubemapHandle _rangeCubemapHandle;
        private readonly Rtc360_CubemapHandle _validityCubemapHandle;

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cubemap_PixelFormat")]
        internal static extern Rtc360_PixelFormat Rtc360_Cubemap_PixelFormat(Rtc360_CubemapHandle instance);

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cubemap_Resolution")]
        internal static extern int Rtc360_Cubemap_Resolution(Rtc360_CubemapHandle instance);

        /// <summary>
        /// Returns a pointer to the pixels of one side. Callers copy out of it with Marshal.Copy,
        /// using counts they compute from the resolution and format.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cubemap_Data")]
        internal static extern IntPtr Rtc360_Cubemap_Data(
            Rtc360_CubemapHandle instance,
            Rtc360_CubemapSide side);

        /// <summary>
        /// Static native call that takes two 2D white points and returns a linear matrix. It needs
        /// no cubemap handle.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cubemap_ColorAdaptionMatrix")]
        internal static extern Rtc360_LinearMatrix Rtc360_Cubemap_ColorAdaptionMatrix(
            Rtc360_CartesianVector2d fromWhitePoint,
            Rtc360_CartesianVector2d toWhitePoint);

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cubemap_Release")]
        internal static extern void Rtc360_Cubemap_Release(Rtc360_CubemapHandle instance);

        internal Cubemap(
            Rtc360_CubemapHandle colorCubemapHandle,
            Rtc360_CubemapHandle intensityCubemapHandle,
            Rtc360_CubemapHandle rangeCubemapHandle,
            Rtc360_CubemapHandle validityCubemapHandle)
            : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Cubemap>())
        {
            _colorCubemapHandle = colorCubemapHandle;
            _intensityCubemapHandle = intensityCubemapHandle;
            _rangeCubemapHandle = rangeCubemapHandle;
            _validityCubemapHandle = validityCubemapHandle;
        }

        /// <summary>
        /// Releases the color cubemap only when its handle is positive, matching the case where
        /// GetPointClouds falls back to intensity. The other three handles are released
        /// unconditionally, and errors are logged rather than checked.
        /// </summary>
        public void Dispose()
        {
            if (_colorCubemapHandle.handle > 0)
            {
                Rtc360_Cubemap_Release(_colorCubemapHandle);
            }

            Rtc360_Cubemap_Release(_intensityCubemapHandle);
            Rtc360_Cubemap_Release(_rangeCubemapHandle);
            Rtc360_Cubemap_Release(_validityCubemapHandle);

            LogError();
        }

        /// <summary>
        /// This getter and the ones below read one property of one cubemap and then call
        /// CheckError, so a native error is examined right after the call that set it.
        /// </summary>
        internal Rtc360_PixelFormat GetColorFormat()
        {
            var result = Rtc360_Cubemap_PixelFormat(_colorCubemapHandle);
            CheckError();
            return result;
        }

        internal int GetColorsMapResolution()
        {
            var result = Rtc360_Cubemap_Resolution(_colorCubemapHandle);
            CheckError();
            return result;
        }
        
        internal Rtc360_PixelFormat GetIntensityFormat()
        {
            var result = Rtc360_Cubemap_PixelFormat(_intensityCubemapHandle);
            CheckError();
            return result;
        }

        internal int GetIntensityMapResolution()
        {
            var result = Rtc360_Cubemap_Resolution(_intensityCubemapHandle);
            CheckError();
            return result;
        }

        /// <summary>
        /// simplifyDivider is the grid step: 1 keeps every pixel, and 2 keeps every second row and
        /// column, roughly a quarter of the pixels. Values below 1 throw.
        /// </summary>
        internal IEnumerable<PointCloud> GetPointClouds(int simplifyDivider)
        {
            if (simplifyDivider < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(simplifyDivider));
            }

            IColorResolver resolver;

            var pointFormat = GetPointFormat();
            // Range data must be one 32-bit float per pixel, since each side is copied as a float
            // array of resolution squared.
            if (pointFormat != Rtc360_PixelFormat.F32)
            {
                throw new SolbeRioException(
                    SolbeRioExceptionType.InvalidArgument,
                    $"Unsupported pixel format {pointFormat}, can't convert preview point cloud");
            }

            // Color is chosen when the color handle is positive; otherwise intensity supplies
            // grey. The format check runs before any side is read.
            IColorResolver colorResolver = _colorCubemapHandle.handle > 0 ? new ColorResolver(this) : new IntensityResolver(this);

            resolver = colorResolver;
            resolver.ValidateFormat();

            var retVal = new List<PointCloud>(6);

            var cubemapResolution = GetPointsMapResolution();

            // Assume the cubemap is perfect for simplicity (and for real life scenario)
            float inverseFocalLength = 2f / cubemapResolution;
            // Half-width of the face in normalized units, where (cubemapResolution - 1) / 2 is
            // integer division. For resolution 512, inverseFocalLength is 2 / 512 = 0.00390625 and
            // A14 is 255 * 0.00390625 = 0.99609375. Column 0 then maps to -0.996 and column 511 to
            // 1.0.
            float A14 = ((cubemapResolution - 1) / 2) * inverseFocalLength;

            int numberOfPixelsOnASide = cubemapResolution * cubemapResolution;

            // Validity holds one bit per pixel, so a side takes resolution squared divided by 8
            // bytes, using integer division. For 512 that is 262144 / 8 = 32768 bytes.
            int validityRequiredArraySize = numberOfPixelsOnASide / 8;
            // Must run before the side loop, because CalculateSideColors and GetColors use the
            // sizes and ratio it stores.
            resolver.CalculateResolution(cubemapResolution);

            // Sides are taken as enum values 0 to 5, producing the six clouds in that order.
            for (int sideIndex = 0; sideIndex < 6; sideIndex++)
            {
                Rtc360_CubemapSide sideName = (Rtc360_CubemapSide)sideIndex;

                var vertices = new List<float>();
                var colors = new List<float>();

                var rangeCubemapData = Rtc360_Cubemap_Data(_rangeCubemapHandle, sideName);
                // Each native call is followed by CheckError before its pointer is used.
                CheckError();
                var validityCubemapData = Rtc360_Cubemap_Data(_validityCubemapHandle, sideName);
                CheckError();

                var rangeCubemapPixels = new float[numberOfPixelsOnASide];
                var validityCubemapPixels = new byte[validityRequiredArraySize];

                // Both buffers are copied into managed arrays, so the per-pixel lookups below read
                // managed memory only.
                Marshal.Copy(rangeCubemapData, rangeCubemapPixels, 0, numberOfPixelsOnASide);
                Marshal.Copy(validityCubemapData, validityCubemapPixels, 0, validityRequiredArraySize);

                // Loads this side's colors into the resolver, replacing the previous side's data,
                // so it must run before the pixel loop.
                resolver.CalculateSideColors(sideName);

                // Row and column advance by simplifyDivider. With resolution 512 and divider 4,
                // the loop visits 128 * 128 = 16384 pixels per side, and only the valid ones
                // become points.
                for (int row = 0; row < cubemapResolution; row += simplifyDivider)
                {
                    for (int column = 0; column < cubemapResolution; column += simplifyDivider)
                    {
                        var validPixel = IsColumnByRowVisible(row, column, validityCubemapPixels, out var pixelOffsetInCubemap);
                        if (validPixel)
                        {
                            // The range value at the same pixel offset becomes the point's
                            // coordinate along the face axis.
                            var (x, y, z) = CalculatePosition(sideName, column, row, rangeCubemapPixels[pixelOffsetInCubemap], inverseFocalLength, A14);

                            vertices.Add(x);
                            vertices.Add(y);
                            vertices.Add(z);

                            // Colors are appended only for kept points, so colors[3k..3k+2]
                            // belongs to vertices[3k..3k+2].
                            colors.AddRange(resolver.GetColors(row, column));
                        }
                    }
                }

                // A side with no valid pixels still yields a cloud, with empty arrays.
                retVal.Add(new PointCloud(vertices.ToArray(), colors.ToArray()));
            }
            
            return retVal;

            // Bits are packed least significant first: pixel offset 13 is in byte 13 / 8 = 1,
            // under mask 1 << (13 % 8) = 32.
            bool IsColumnByRowVisible(int row, int column, byte[] validityCubemapPixels, out int pixelOffsetInCubemap)
            {
                pixelOffsetInCubemap = row * cubemapResolution + column;
                var validityPackedByte = validityCubemapPixels[pixelOffsetInCubemap / 8];
                var validPixel = 1 << (pixelOffsetInCubemap % 8);

                return (validityPackedByte & validPixel) != 0;
            }
        }

        internal Rtc360_PixelFormat GetPointFormat()
        {
            var result = Rtc360_Cubemap_PixelFormat(_rangeCubemapHandle);
            CheckError();
            return result;
        }

        internal int GetPointsMapResolution()
        {
            var result = Rtc360_Cubemap_Resolution(_rangeCubemapHandle);
            CheckError();
            return result;
        }

        internal IntPtr GetCubemapColorData(Rtc360_CubemapSide side)
        {
            var result = Rtc360_Cubemap_Data(_colorCubemapHandle, side);
            CheckError();
            return result;
        }

        internal IntPtr GetCubemapIntensityData(Rtc360_CubemapSide side)
        {
            var result = Rtc360_Cubemap_Data(_intensityCubemapHandle, side);
            CheckError();
            return result;
        }

        /// <summary>
        /// Maps a pixel to a point. a13 and a23 are the column and row in units of
        /// inverseFocalLength, and measuring them against A14 centers them so the face spans about
        /// -1 to 1. Every coordinate is then scaled by depth. Each side puts depth on its own axis
        /// with its sign and lays column and row on the other two; on the X and Y faces, higher
        /// rows give lower z.
        /// </summary>
        private (float, float, float) CalculatePosition(Rtc360_CubemapSide sideName, int column, int row, float depth, float inverseFocalLength, float A14)
        {
            float x = 0f;
            float y = 0f;
            float z = 0f;

            float a13 = (column) * inverseFocalLength;
            float a23 = (row) * inverseFocalLength;

            // A side outside the six cases leaves the point at the origin.
            switch (sideName)
            {
                case Rtc360_CubemapSide.Rtc360_CubemapSide_PosY:
                    // Example on this face with resolution 512 and depth 2: column 511, row 0
                    // gives x = 1.0 * 2 = 2, y = 2 and z = 0.996 * 2 ≈ 1.99.
                    x = (a13 - A14) * depth;
                    y = depth;
                    z = (A14 - a23) * depth;
                    break;
                case Rtc360_CubemapSide.Rtc360_CubemapSide_NegY:
                    x = (A14 - a13) * depth;
                    y = depth * -1;
                    z = (A14 - a23) * depth;
                    break;
                case Rtc360_CubemapSide.Rtc360_CubemapSide_PosX:
                    x = depth;
                    y = (A14 - a13) * depth;
                    z = (A14 - a23) * depth;
                    break;
                case Rtc360_CubemapSide.Rtc360_CubemapSide_NegX:
                    x = depth * -1;
                    y = (a13 - A14) * depth;
                    z = (A14 - a23) * depth;
                    break;
                case Rtc360_CubemapSide.Rtc360_CubemapSide_PosZ:
                    x = (a13 - A14) * depth;
                    y = (a23 - A14) * depth;
                    z = depth;
                    break;
                case Rtc360_CubemapSide.Rtc360_CubemapSide_NegZ:
                    x = (a13 - A14) * depth;
                    y = (A14 - a23) * depth;
                    z = depth * -1;
                    break;
            }

            return (x, y, z);
        }

        /// <summary>
        /// Tone-maps a square side of interleaved float RGB into per-pixel RGB in 0 to 1. It makes
        /// two passes over dimension * dimension pixels.
        /// </summary>
        private (float, float, float)[] Tonemap(float[] source, int dimension)
        {
            var retVal = new List<(float, float, float)>(source.Length);

            double ldw = 0;

            for (int row = 0; row < dimension; row++)
            {
                for (int column = 0; column < dimension; column++)
                {
                    double hdrR = source[(row * dimension + column) * 3 + 0];
                    double hdrG = source[(row * dimension + column) * 3 + 1];
                    double hdrB = source[(row * dimension + column) * 3 + 2];
                    // Luminance uses the Rec. 709 weights. The small offset below keeps the log
                    // finite for black pixels.
                    double luminance = 0.2126 * hdrR + 0.7152 * hdrG + 0.0722 * hdrB;
                    ldw += Math.Log(luminance + 0.0001);
                }
            }

            // ldw becomes the geometric mean of luminance over the side. For example, two pixels
            // with luminance 1 and 4 give exp((0 + ln 4) / 2) ≈ 2, ignoring the 0.0001 offset.
            ldw = Math.Exp(ldw / (dimension * dimension));

            for (int row = 0; row < dimension; row++)
            {
                for (int column = 0; column < dimension; column++)
                {
                    double hdrR = source[(row * dimension + column) * 3 + 0];
                    double hdrG = source[(row * dimension + column) * 3 + 1];
                    double hdrB = source[(row * dimension + column) * 3 + 2];
                    // Each channel is compressed with x / (x + 1), so 1 becomes 0.5 and 3 becomes
                    // 0.75. It is then raised to 1 / 1.6 and multiplied by 40.
                    double mappedR = hdrR / (hdrR + 1);
                    double mappedG = hdrG / (hdrG + 1);
                    double mappedB = hdrB / (hdrB + 1);


                    mappedR = Math.Pow(mappedR, 1 / 1.6f);
                    mappedG = Math.Pow(mappedG, 1 / 1.6f);
                    mappedB = Math.Pow(mappedB, 1 / 1.6f);

                    mappedR *= 40;
                    mappedG *= 40;
                    mappedB *= 40;

                    // Per-pixel exposure is the pixel's luminance relative to the side's geometric
                    // mean, raised to 0.05. A pixel at 32 times the mean gets a factor of 32^0.05
                    // ≈ 1.19.
                    double exposure = Math.Pow((0.2126 * hdrR + 0.7152 * hdrG + 0.0722 * hdrB) / (ldw + 0.001), 0.05f);

                    mappedR *= exposure;
                    mappedG *= exposure;
                    mappedB *= exposure;

                    // Clamped to 0 to 1. With exposure 1, a channel value of 1 gives 0.5^0.625 *
                    // 40 ≈ 26, which clamps to 1.
                    var a = Math.Max(0, Math.Min(1, mappedR));
                    var b = Math.Max(0, Math.Min(1, mappedG));
                    var c = Math.Max(0, Math.Min(1, mappedB));


                    retVal.Add(((float)a, (float)b, (float)c));
                }
            }

            return retVal.ToArray();
        }
    }
}
