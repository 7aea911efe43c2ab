/*
 * Owns a native third-party system policy handle. The constructor creates the handle and throws
 * through CheckError if creation failed. Dispose releases it and only logs any error, so disposal
 * does not throw.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal sealed class ThirdPartySystemPolicy : LibraryInvoker, IDisposable
    {
        /// <summary>
        /// Assigned only in the constructor and released only in Dispose.
        /// </summary>
        private readonly Rtc360_PolicyHandle _handle;

        internal ThirdPartySystemPolicy() :
            base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<ThirdPartySystemPolicy>())
        {
            _handle = Rtc360_ThirdPartySystemPolicy_New();
            CheckError();
        }

        public void Dispose()
        {
            Rtc360_Policy_Release(_handle);
            LogError();
        }

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_PolicyHandle Rtc360_ThirdPartySystemPolicy_New();

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_Policy_Release(Rtc360_PolicyHandle instance);
    }
}
