using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    /// <summary>
    /// Creates a native worker pool, tied to a cancellation, and registers it as the one the
    /// library's long operations (such as loading cubemaps) run on.
    /// </summary>
    internal sealed class ThreadPool : LibraryInvoker
    {
        internal ThreadPool(Cancellation cancellation, int threadsCount) :
            base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<ThreadPool>())
        {
            Handle = Rtc360_ThreadPool_New(cancellation.Handle, threadsCount);
            CheckError();
            Api.Rtc360_Api_DIRegisterThreadPool(Handle);
            CheckError();
        }

        internal Rtc360_ThreadPoolHandle Handle { get; }

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_ThreadPoolHandle Rtc360_ThreadPool_New(
            Rtc360_CancellationHandle cancellation, int threadsCount);
    }
}
