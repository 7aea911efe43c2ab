using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    /// <summary>
    /// Owns a native UTF-8 string handle, made from managed text or a uuid, or taken over from a
    /// native call; Dispose releases it.
    /// </summary>
    internal sealed class Utf8String : LibraryInvoker, IDisposable
    {
        internal Utf8String(string value) : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Utf8String>())
        {
            Handle = Rtc360_Utf8String_New(value);
            CheckError();
        }

        /// <summary>
        /// The uuid's text form is the bytes' Guid form.
        /// </summary>
        internal Utf8String(Rtc360_Uuid uuid) : this(new Guid(uuid.bytes).ToString())
        {
        }

        internal Utf8String(Rtc360_Utf8StringHandle handle) : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Utf8String>())
        {
            Handle = handle;
        }

        internal Rtc360_Utf8StringHandle Handle { get; }

        public override string ToString()
        {
            var data = Rtc360_Utf8String_Data(Handle);
            CheckError();
            return Marshal.PtrToStringUTF8(data);
        }

        public void Dispose()
        {
            // Errors are only logged, so Dispose never throws.
            Rtc360_Utf8String_Release(Handle);
            LogError();
        }

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_Utf8StringHandle Rtc360_Utf8String_New(
            [MarshalAs(UnmanagedType.LPUTF8Str), In] string value);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Rtc360_Utf8String_Data(Rtc360_Utf8StringHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_Utf8String_Release(Rtc360_Utf8StringHandle instance);
    }
}
