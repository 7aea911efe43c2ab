/*
 * Wraps a system workflow proxy from a Session. It reads battery and pen drive status, fetches the
 * next job name from the configured template, and subscribes to power and pen drive change events.
 * Each query passes the stored handle to native code and throws through CheckError on failure.
 * Each subscription keeps its handle in a nullable property, and subscribing again releases the
 * old handle first. The release helpers are internal, so the owner decides when to drop each
 * subscription.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal sealed class SystemWorkflow : LibraryInvoker
    {
        private readonly Rtc360_SystemWorkflowHandle _handle;

        internal SystemWorkflow(Session session) :
            base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<SystemWorkflow>())
        {
            // Session.CreateSystemWorkflow runs its own error check, so a failed proxy creation
            // throws from this constructor.
            _handle = session.CreateSystemWorkflow();
        }

        /// <summary>
        /// Null when no power subscription is held. SubscribeToOnPowerUpdated sets it and
        /// ReleasePowerSubscriptionHandle clears it.
        /// </summary>
        internal Rtc360_SubscriptionHandle? PowerSubscriptionHandle { get; private set; }

        /// <summary>
        /// Same nullable pattern as the power subscription, for pen drive status events.
        /// </summary>
        internal Rtc360_SubscriptionHandle? PenDriveSubscriptionHandle { get; private set; }

        internal Rtc360_BatteryStatus GetBatteryStatus()
        {
            var result = Rtc360_SystemWorkflow_Power_BatteryStatus(_handle);
            CheckError();
            return result;
        }

        internal Rtc360_PenDriveStatus GetPenDriveStatus()
        {
            var result = Rtc360_SystemWorkflow_PenDrive_Status(_handle);
            CheckError();
            return result;
        }

        /// <summary>
        /// Returns a native UTF-8 string handle rather than a managed string, so converting it is
        /// left to the caller.
        /// </summary>
        internal Rtc360_Utf8StringHandle GetNextJobNameFromTemplate()
        {
            var result = Rtc360_SystemWorkflow_Configuration_NextJobNameFromTemplate(_handle);
            CheckError();
            return result;
        }

        internal void SubscribeToOnPowerUpdated(EventQueue queue)
        {
            // Without this release, resubscribing would overwrite the property and leave the
            // earlier native subscription held.
            ReleasePowerSubscriptionHandle();
            // Binds Rtc360_SystemWorkflow_Power_OnRSOCChanged to the queue. The handle is stored
            // before CheckError, so it is kept even when the call reports an error.
            PowerSubscriptionHandle = Rtc360_SystemWorkflow_Power_OnRSOCChanged(_handle, queue.Handle);
            CheckError();
        }

        internal void SubscribeToOnPenDriveUpdated(EventQueue queue)
        {
            ReleasePenDriveSubscriptionHandle();
            PenDriveSubscriptionHandle = Rtc360_SystemWorkflow_PenDrive_OnStatusChanged(_handle, queue.Handle);
            CheckError();
        }

        /// <summary>
        /// Logs instead of throwing and then clears the property, so a second call, or a call with
        /// no subscription, does nothing.
        /// </summary>
        internal void ReleasePowerSubscriptionHandle()
        {
            if (PowerSubscriptionHandle is null)
                return;

            Subscription.Rtc360_Subscription_Release(PowerSubscriptionHandle.Value);
            LogError();
            PowerSubscriptionHandle = null;
        }

        internal void ReleasePenDriveSubscriptionHandle()
        {
            if (PenDriveSubscriptionHandle is null)
                return;

            Subscription.Rtc360_Subscription_Release(PenDriveSubscriptionHandle.Value);
            LogError();
            PenDriveSubscriptionHandle = null;
        }

        /// <summary>
        /// Status structs are returned by value straight from the native calls.
        /// </summary>
        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_BatteryStatus Rtc360_SystemWorkflow_Power_BatteryStatus(
            Rtc360_SystemWorkflowHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_SystemWorkflow_Power_OnRSOCChanged(
            Rtc360_SystemWorkflowHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_PenDriveStatus Rtc360_SystemWorkflow_PenDrive_Status(
            Rtc360_SystemWorkflowHandle instance);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_SubscriptionHandle Rtc360_SystemWorkflow_PenDrive_OnStatusChanged(
            Rtc360_SystemWorkflowHandle instance, Rtc360_EventQueueHandle queue);

        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rtc360_Utf8StringHandle Rtc360_SystemWorkflow_Configuration_NextJobNameFromTemplate(
            Rtc360_SystemWorkflowHandle instance);
    }
}
