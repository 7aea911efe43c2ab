/*
 * Wraps a native thumbnail handle. GetThumbItem checks the pixel format, reads the width, height
 * and data pointer, and copies width × height × 3 bytes into a managed ThumbItem. Dispose releases
 * the native handle. In GetThumbItem every native call is followed by CheckError before the next
 * step, while Dispose follows its release with LogError. A zero handle makes both methods return
 * at once.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    /// <summary>
    /// Owns a native thumbnail handle; a handle of 0 means the item has no thumbnail.
    /// </summary>
    internal sealed class Thumbnail : LibraryInvoker, IDisposable
    {
        private readonly Rtc360_ThumbnailHandle _handle;

        internal Thumbnail(Rtc360_ThumbnailHandle handle) : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Thumbnail>())
        {
            _handle = handle;
        }

        public void Dispose()
        {
            // A zero handle is skipped, so Release is never called for an item without a
            // thumbnail.
            if (_handle.handle == 0)
            {
                return;
            }

            Rtc360_Thumbnail_Release(_handle);
            LogError();
        }

        /// <summary>
        /// Copies the RGB pixels out, or returns null when there is no thumbnail.
        /// </summary>
        internal ThumbItem GetThumbItem()
        {
            if (_handle.handle == 0)
            {
                return null;
            }

            var format = Rtc360_Thumbnail_PixelFormat(_handle);
            CheckError();
            // Only RgbU8 is accepted, because the copy below assumes three bytes per pixel. Any
            // other format throws InvalidArgument before a wrong byte count could be read.
            if (format != Rtc360_PixelFormat.RgbU8)
            {
                throw new SolbeRioException(
                    SolbeRioExceptionType.InvalidArgument,
                    $"Unsupported pixel format {format}, can't convert thumbnail");
            }

            var width = Rtc360_Thumbnail_Width(_handle);
            CheckError();
            var height = Rtc360_Thumbnail_Height(_handle);
            CheckError();
            var data = Rtc360_Thumbnail_Data(_handle);
            CheckError();

            // For example, a 160 by 120 thumbnail gives 160 × 120 × 3 = 57,600 bytes to copy from
            // the native pointer.
            var pixels = new byte[width * height * 3];
            // Marshal.Copy fills a managed array, so the returned pixels no longer depend on the
            // native buffer once Dispose releases the handle.
            Marshal.Copy(data, pixels, 0, pixels.Length);

            return new ThumbItem
            {
                Width = width,
                Height = height,
                Data = pixels
            };
        }

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_PixelFormat Rtc360_Thumbnail_PixelFormat(Rtc360_ThumbnailHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Rtc360_Thumbnail_Width(Rtc360_ThumbnailHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Rtc360_Thumbnail_Height(Rtc360_ThumbnailHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Rtc360_Thumbnail_Data(Rtc360_ThumbnailHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_Thumbnail_Release(Rtc360_ThumbnailHandle instance);
    }
}
