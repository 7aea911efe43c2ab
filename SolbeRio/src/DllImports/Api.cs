/*
 * Declares the library-wide entry points of the native RTC360 library. They create and release the
 * API instance, read its last error, and register a log sink and a thread pool.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.DllImports
{
    // https://survey-developer.alrinor-geosystems.com/reference/rtc360_for_android/latest/class_rtc360_1_1_api.html
    internal class Api
    {
        /// <summary>
        /// Takes the challenge-response callback when the API instance is created.
        /// Rtc360_Api_Release is its counterpart.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Api_New")]
        internal static extern void Rtc360_Api_New(ApiChallengeResponseCallback challengeResponseCallback);

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Api_Release")]
        internal static extern void Rtc360_Api_Release();

        /// <summary>
        /// Returns the error code recorded by the native library for its last call.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Api_GetLastError")]
        internal static extern Rtc360_Error Rtc360_Api_GetLastError();

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Api_DIRegisterLogSink")]
        internal static extern void Rtc360_Api_DIRegisterLogSink(Rtc360_LogSinkHandle logSink);

        /// <summary>
        /// Makes the library run its long operations on the given worker pool.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Api_DIRegisterThreadPool")]
        internal static extern void Rtc360_Api_DIRegisterThreadPool(Rtc360_ThreadPoolHandle threadPool);
    }
}
