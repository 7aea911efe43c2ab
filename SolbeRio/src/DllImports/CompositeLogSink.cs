/*
 * Declares the native calls that build a composite log sink: create it, then attach file or Visual
 * Studio loggers to the returned handle.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.DllImports
{
    // https://survey-developer.alrinor-geosystems.com/reference/rtc360_for_android/latest/class_rtc360_1_1_composite_log_sink.html

    /// <summary>
    /// C# wrapper for Rtc360 CompositeLogSink type from Alrinor RTC360 SDK.
    /// </summary>
    internal class CompositeLogSink
    {
        /// <summary>
        /// The returned handle has the same type that Api.Rtc360_Api_DIRegisterLogSink accepts.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_CompositeLogSink_New")]
        internal static extern Rtc360_LogSinkHandle Rtc360_CompositeLogSink_New();

        /// <summary>
        /// The file name is passed as a native UTF-8 string handle, not as a managed string.
        /// </summary>
        [DllImport("libRay2API.so", EntryPoint = "Rtc360_CompositeLogSink_AddFileLogger")]
        internal static extern void Rtc360_CompositeLogSink_AddFileLogger(
            Rtc360_LogSinkHandle instance,
            Rtc360_Utf8StringHandle filenameHandle);

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_CompositeLogSink_AddVisualStudioLogger")]
        internal static extern void Rtc360_CompositeLogSink_AddVisualStudioLogger(Rtc360_LogSinkHandle instance);
    }
}
