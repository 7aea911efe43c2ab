/*
 * Owns a native composite log sink and routes the library's log output to a file or to a console
 * logger. The constructor creates the sink and throws if that fails. EnableFile and EnableConsole
 * each register the sink with the API before adding a logger to it. Disable registers an empty
 * handle in its place and then releases the sink.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal sealed class LogSink : LibraryInvoker, IDisposable
    {
        internal LogSink() :
            base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<LogSink>())
        {
            Handle = CompositeLogSink.Rtc360_CompositeLogSink_New();
            CheckError();
        }

        internal Rtc360_LogSinkHandle Handle { get; }

        public void Dispose()
        {
            Rtc360_LogSink_Release(Handle);
            LogError();
        }

        internal void EnableFile(string filename)
        {
            Api.Rtc360_Api_DIRegisterLogSink(Handle);
            CheckError();

            // The filename is converted to a native UTF-8 string, and its handle is what
            // AddFileLogger receives.
            var utf8String = new Utf8String(filename);

            CompositeLogSink.Rtc360_CompositeLogSink_AddFileLogger(Handle, utf8String.Handle);
            CheckError();
        }

        internal void EnableConsole()
        {
            Api.Rtc360_Api_DIRegisterLogSink(Handle);
            CheckError();
            CompositeLogSink.Rtc360_CompositeLogSink_AddVisualStudioLogger(Handle);
            CheckError();
        }

        internal void Disable()
        {
            // A default-constructed handle replaces this sink as the registered one before Dispose
            // releases it. Errors on this path are only logged.
            Api.Rtc360_Api_DIRegisterLogSink(new Rtc360_LogSinkHandle());
            LogError();
            Dispose();
        }

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_LogSink_Release(Rtc360_LogSinkHandle instance);
    }
}
