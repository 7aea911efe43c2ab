using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    /// <summary>
    /// C# wrapper for Rtc360 Cancellation type from Alrinor RTC360 SDK.
    /// </summary>
    /// <remarks>
    /// A simple infrastructure type that can be used to cancel long-running methods like
    /// `Rtc360_GeoreferencingWorkflow_Georeference()`.
    /// Just pass an instance of this type to such a method and call the cancel() method to trigger the
    /// cancellation process.
    /// 
    /// You can use the same instance for different methods. That way you can create a cancel button that calls the
    /// cancel() method, just like a timer in a mobile app that shows how much time has passed.
    /// </remarks>
    internal class Cancellation : LibraryInvoker, IDisposable
    {
        /// <summary>
        /// Native handle owned by this instance until Dispose releases it.
        /// </summary>
        private readonly Rtc360_CancellationHandle _handle;
        private bool _isDisposed;

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cancellation_New")]
        internal static extern Rtc360_CancellationHandle Rtc360_Cancellation_New();

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cancellation_Release")]
        internal static extern void Rtc360_Cancellation_Release(Rtc360_CancellationHandle instance);

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cancellation_Cancel")]
        internal static extern void Rtc360_Cancellation_Cancel(Rtc360_CancellationHandle instance);

        [DllImport("libRay2API.so", EntryPoint = "Rtc360_Cancellation_IsCancelled")]
        internal static extern bool Rtc360_Cancellation_IsCancelled(Rtc360_CancellationHandle instance);

        /// <summary>
        /// The native cancellation object is created at construction, and CheckError raises
        /// straight away if creation failed.
        /// </summary>
        internal Cancellation() : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Cancellation>())
        {
            _handle = Rtc360_Cancellation_New();

            CheckError();
        }

        internal Rtc360_CancellationHandle Handle => _handle;

        /// <summary>
        /// Release the underlaying memory
        /// </summary>
        /// <remarks>
        /// Call this method when you don't need the instance of this object.
        /// </remarks>
        public void Dispose()
        {
            // Makes Dispose idempotent so the native handle is never released twice.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Cancels before releasing, so any native call still using this handle is told to stop
            // before the handle goes away.
            Cancel();

            Rtc360_Cancellation_Release(_handle);

            // Errors from release are only logged, not thrown, so Dispose does not throw because
            // of native failures.
            LogError();
        }

        /// <summary>
        /// Cancel the task
        /// </summary>
        /// <remarks>
        /// Trigger the cancellation process. The process is already started, calling this method should cancel
        /// it. Otherwise it should cancel on next start.
        /// </remarks>
        internal void Cancel()
        {
            // Skips a repeated native cancel once the flag is already set.
            if (IsCancelled())
            {
                return;
            }

            Rtc360_Cancellation_Cancel(_handle);

            LogError();
        }

        /// <summary>
        /// Check if the task was cancelled
        /// </summary>
        /// <returns>value indicating whether cancellation has been commited</returns>
        internal bool IsCancelled()
        {
            var result = Rtc360_Cancellation_IsCancelled(_handle);

            LogError();

            return result;
        }
    }
}
