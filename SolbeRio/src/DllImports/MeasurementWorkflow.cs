/*
 * Wraps a measurement workflow proxy obtained from a Session and exposes start, stop, status
 * queries and four event subscriptions. Each query or command passes the stored workflow handle to
 * a native function and then calls CheckError, so a reported failure becomes an exception. Each
 * subscription binds one kind of workflow event to an EventQueue and keeps the returned
 * subscription handle in a nullable property. Subscribing again releases the previous handle
 * first, so at most one handle per event kind is held. Dispose releases all four subscriptions,
 * logging rather than throwing on failure.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal sealed class MeasurementWorkflow : LibraryInvoker, IDisposable
    {
        /// <summary>
        /// Workflow proxy handle set once in the constructor; every native call in this class
        /// passes it as the instance argument.
        /// </summary>
        private readonly Rtc360_MeasurementWorkflowHandle _handle;

        internal MeasurementWorkflow(Session session) :
            base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<MeasurementWorkflow>())
        {
            // Session.CreateMeasurementWorkflowProxy already runs CheckError, so a failed creation
            // throws out of this constructor.
            _handle = session.CreateMeasurementWorkflowProxy();
        }

        /// <summary>
        /// Null means no subscription is held for that event kind. The Subscribe methods set these
        /// four properties and the private Release helpers clear them.
        /// </summary>
        internal Rtc360_SubscriptionHandle? MeasurementStateChangedSubscriptionHandle { get; private set; }
        internal Rtc360_SubscriptionHandle? MeasurementRequestedSubscriptionHandle { get; private set; }
        internal Rtc360_SubscriptionHandle? NotificationSubscriptionHandle { get; private set; }
        internal Rtc360_SubscriptionHandle? ProgressSubscriptionHandle { get; private set; }

        /// <summary>
        /// Each helper returns early on a null property, so calling Dispose with nothing
        /// subscribed, or a second time, makes no native calls.
        /// </summary>
        public void Dispose()
        {
            ReleaseMeasurementStateChangedSubscriptionHandle();
            ReleaseMeasurementRequestedSubscriptionHandle();
            ReleaseNotificationSubscriptionHandle();
            ReleaseProgressSubscriptionHandle();
        }

        internal void Start(Rtc360_MeasurementParameters parameters)
        {
            // The parameters struct is passed by value to the native start call, and any error it
            // reports is thrown by CheckError.
            Rtc360_MeasurementWorkflow_Start(_handle, parameters);
            CheckError();
        }

        internal void Stop()
        {
            Rtc360_MeasurementWorkflow_Stop(_handle);
            CheckError();
        }

        internal ulong GetEstimatedDuration(Rtc360_MeasurementParameters parameters)
        {
            // Takes the same parameter struct as Start, so the estimate can be computed for
            // exactly the settings a later Start would use.
            var result = Rtc360_MeasurementWorkflow_EstimatedDuration(_handle, parameters);
            CheckError();
            return result;
        }

        internal Rtc360_Uuid GetActiveJob()
        {
            var result = Rtc360_MeasurementWorkflow_GetActiveJob(_handle);
            CheckError();
            return result;
        }

        internal Rtc360_Uuid GetActiveSetup()
        {
            var result = Rtc360_MeasurementWorkflow_GetActiveSetup(_handle);
            CheckError();
            return result;
        }

        internal Rtc360_MeasurementState GetMeasurementState()
        {
            var result = Rtc360_MeasurementWorkflow_GetMeasurementState(_handle);
            CheckError();
            return result;
        }

        internal double GetProgress()
        {
            // The progress value is returned exactly as native code produced it, with no scaling
            // or clamping.
            var result = Rtc360_MeasurementWorkflow_GetProgress(_handle);
            CheckError();
            return result;
        }

        internal void SubscribeToOnMeasurementStateChanged(EventQueue queue)
        {
            // Releasing first matters. Without it, a second subscribe would overwrite the property
            // and the earlier native subscription would never be released.
            ReleaseMeasurementStateChangedSubscriptionHandle();

            // The handle is stored before CheckError runs. If the native call reports an error,
            // the returned handle is still kept, and the matching Release helper will later pass
            // it back.
            MeasurementStateChangedSubscriptionHandle =
                Rtc360_MeasurementWorkflow_OnMeasurementStateChanged(
                    _handle,
                    queue.Handle);

            CheckError();
        }

        internal void SubscribeToOnMeasurementRequested(EventQueue queue)
        {
            // Same release-then-subscribe order as the state-changed subscription, here for
            // measurement-requested events.
            ReleaseMeasurementRequestedSubscriptionHandle();

            MeasurementRequestedSubscriptionHandle =
                Rtc360_MeasurementWorkflow_OnMeasurementRequested(
                    _handle,
                    queue.Handle);

            CheckError();
        }

        internal void SubscribeToOnNotification(EventQueue queue)
        {
            // Drops any earlier notification subscription so only one is bound to a queue at a
            // time.
            ReleaseNotificationSubscriptionHandle();

            NotificationSubscriptionHandle =
                Rtc360_MeasurementWorkflow_OnNotification(
                    _handle,
                    queue.Handle);

            CheckError();
        }

        internal void SubscribeToOnProgress(EventQueue queue)
        {
            // Drops any earlier progress subscription first. Progress events then go only to the
            // queue passed in this call.
            ReleaseProgressSubscriptionHandle();

            ProgressSubscriptionHandle =
                Rtc360_MeasurementWorkflow_OnProgress(
                    _handle,
                    queue.Handle);

            CheckError();
        }

        /// <summary>
        /// A release failure is only logged, so Dispose goes on to the next subscription. The
        /// property is cleared afterwards either way, which makes a repeated release a no-op.
        /// </summary>
        private void ReleaseMeasurementRequestedSubscriptionHandle()
        {
            if (MeasurementRequestedSubscriptionHandle is null)
                return;

            Subscription.Rtc360_Subscription_Release(MeasurementRequestedSubscriptionHandle.Value);
            LogError();
            MeasurementRequestedSubscriptionHandle = null;
        }

        private void ReleaseMeasurementStateChangedSubscriptionHandle()
        {
            if (MeasurementStateChangedSubscriptionHandle is null)
                return;

            // Passes the stored handle by value to the shared subscription release entry point,
            // then clears the property.
            Subscription.Rtc360_Subscription_Release(MeasurementStateChangedSubscriptionHandle.Value);
            LogError();
            MeasurementStateChangedSubscriptionHandle = null;
        }

        private void ReleaseNotificationSubscriptionHandle()
        {
            if (NotificationSubscriptionHandle is null)
                return;

            Subscription.Rtc360_Subscription_Release(NotificationSubscriptionHandle.Value);
            LogError();
            NotificationSubscriptionHandle = null;
        }

        private void ReleaseProgressSubscriptionHandle()
        {
            if (ProgressSubscriptionHandle is null)
                return;

            Subscription.Rtc360_Subscription_Release(ProgressSubscriptionHandle.Value);
            LogError();
            ProgressSubscriptionHandle = null;
        }

        /// <summary>
        /// Native entry points in libRay2API.so use the C calling convention. Handles and parameter
        /// structs are marshalled by value, and results come back as plain return values rather
        /// than out parameters.
        /// </summary>
        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong Rtc360_MeasurementWorkflow_EstimatedDuration(
            Rtc360_MeasurementWorkflowHandle instance, Rtc360_MeasurementParameters measurementParameters);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_Uuid Rtc360_MeasurementWorkflow_GetActiveJob(
            Rtc360_MeasurementWorkflowHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_Uuid Rtc360_MeasurementWorkflow_GetActiveSetup(
            Rtc360_MeasurementWorkflowHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_MeasurementState Rtc360_MeasurementWorkflow_GetMeasurementState(
            Rtc360_MeasurementWorkflowHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double Rtc360_MeasurementWorkflow_GetProgress(
            Rtc360_MeasurementWorkflowHandle instance);

        /// <summary>
        /// Each On* call returns a new subscription handle that links this workflow to the given
        /// event queue. The wrapper keeps it until it is passed to Rtc360_Subscription_Release.
        /// </summary>
        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_MeasurementWorkflow_OnMeasurementRequested(
            Rtc360_MeasurementWorkflowHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_MeasurementWorkflow_OnMeasurementStateChanged(
            Rtc360_MeasurementWorkflowHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_MeasurementWorkflow_OnNotification(
            Rtc360_MeasurementWorkflowHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_MeasurementWorkflow_OnProgress(
            Rtc360_MeasurementWorkflowHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_MeasurementWorkflow_Start(
            Rtc360_MeasurementWorkflowHandle instance, Rtc360_MeasurementParameters measurementParameters);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_MeasurementWorkflow_Stop(
            Rtc360_MeasurementWorkflowHandle instance);
    }
}
