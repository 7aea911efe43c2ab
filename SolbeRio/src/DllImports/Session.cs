/*
 * Opens a native session to a server address and serves as the factory for the workflow proxy
 * handles that other wrappers build on. The address-only constructor uses 5000 for the connect,
 * receive and send timeouts. A session can hold one connection-lost subscription bound to an
 * EventQueue. Dispose releases that subscription before releasing the session itself and does
 * nothing on a second call.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal sealed class Session : LibraryInvoker, IDisposable
    {
        private readonly Rtc360_SessionHandle _handle;
        /// <summary>
        /// Set on the first Dispose, so a later call returns without releasing the native handle
        /// again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// A single value is shared by all three socket timeouts in the address-only constructor.
        /// </summary>
        private const int TIMEOUT = 5000;

        internal Session(string serverAddress)
            : this(serverAddress, new Rtc360_SocketTimeout
            {
                connectTimeout = TIMEOUT,
                receiveTimeout = TIMEOUT,
                sendTimeout = TIMEOUT
            })
        {
        }

        internal Session(string serverAddress, Rtc360_SocketTimeout socketTimeout) :
            base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Session>())
        {
            // The address is marshalled as an LPStr C string. CheckError throws if the native side
            // reported an error, so the constructor does not complete after a failed creation.
            _handle = Rtc360_Session_NewWithCustomTimeout(serverAddress, socketTimeout);
            CheckError();
        }

        internal Rtc360_SubscriptionHandle? ConnectionLostSubscriptionHandle { get; private set; }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (ConnectionLostSubscriptionHandle is not null)
            {
                // release before session termination
                Subscription.Rtc360_Subscription_Release(ConnectionLostSubscriptionHandle.Value);
                ConnectionLostSubscriptionHandle = null;
            }

            // Release errors are logged rather than thrown, so Dispose itself does not fail during
            // teardown.
            Rtc360_Session_Release(_handle);
            LogError();
        }

        internal Rtc360_MeasurementWorkflowHandle CreateMeasurementWorkflowProxy()
        {
            // Each Create method returns the raw native handle, and CheckError throws first if the
            // native side reported an error.
            var result = Rtc360_Session_DICreateMeasurementWorkflowProxy(_handle);
            CheckError();
            return result;
        }

        internal Rtc360_DataManipulationWorkflowHandle CreateDataManipulationWorkflow()
        {
            var result = Rtc360_Session_DICreateDataManipulationWorkflow(_handle);
            CheckError();
            return result;
        }

        internal Rtc360_SystemWorkflowHandle CreateSystemWorkflow()
        {
            var result = Rtc360_Session_DICreateSystemWorkflowProxy(_handle);
            CheckError();
            return result;
        }

        internal void SubscribeToOnConnectionLostEvent(EventQueue queue)
        {
            // Any earlier connection-lost subscription is released first, so only one is held. The
            // new handle is stored before the error check runs.
            ReleaseConnectionLostSubscriptionHandle();

            ConnectionLostSubscriptionHandle = Rtc360_Session_OnConnectionLost(
                _handle,
                queue.Handle);

            CheckError();
        }

        /// <summary>
        /// Internal so that a caller can drop the connection-lost subscription without disposing
        /// the session. With no subscription held it returns immediately.
        /// </summary>
        internal void ReleaseConnectionLostSubscriptionHandle()
        {
            if (ConnectionLostSubscriptionHandle is null)
                return;

            Subscription.Rtc360_Subscription_Release(ConnectionLostSubscriptionHandle.Value);
            LogError();
            ConnectionLostSubscriptionHandle = null;
        }

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_DataManipulationWorkflowHandle Rtc360_Session_DICreateDataManipulationWorkflow(
            Rtc360_SessionHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_MeasurementWorkflowHandle Rtc360_Session_DICreateMeasurementWorkflowProxy(
            Rtc360_SessionHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SystemWorkflowHandle Rtc360_Session_DICreateSystemWorkflowProxy(
            Rtc360_SessionHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_Session_OnConnectionLost(
            Rtc360_SessionHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SessionHandle Rtc360_Session_NewWithCustomTimeout(
            [MarshalAs(UnmanagedType.LPStr), In] string serverAddress,
            Rtc360_SocketTimeout timeout);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_Session_Release(Rtc360_SessionHandle instance);
    }
}
