/*
 * Turns a native notification event into a severity, a category and an app notification code. The
 * event is read as the notification struct, the severity is cast because both enums share values,
 * the category is copied as is, and the native code is mapped.
 */
using System;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// A notification from the measurement workflow.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs()
        {
        }

        internal NotificationEventArgs(Rtc360_Event evt)
        {
            var notification = evt.As<Rtc360_NotificationEvent>();
            Severity = (NotificationSeverity)notification.severity;
            Category = notification.category;
            Code = ToNotificationCode(notification.code);
        }

        public NotificationSeverity Severity { get; set; }
        public int Category { get; set; }
        public NotificationCode Code { get; set; }

        /// <summary>
        /// PowerLow and MeasurementFailedPowerLow both become NoBattery, so Code cannot tell those
        /// two apart, and any native code not listed here becomes Other.
        /// </summary>
        private static NotificationCode ToNotificationCode(Rtc360_NotificationCode code) => code switch
        {
            Rtc360_NotificationCode.Rtc360_NotificationCode_PowerLow => NotificationCode.NoBattery,
            Rtc360_NotificationCode.Rtc360_NotificationCode_MeasurementFailedPowerLow => NotificationCode.NoBattery,
            Rtc360_NotificationCode.Rtc360_NotificationCode_NotEnoughSpaceInDisk => NotificationCode.NotEnoughDiskSpace,
            Rtc360_NotificationCode.Rtc360_NotificationCode_OperationCompleted => NotificationCode.ScanFinished,
            _ => NotificationCode.Other
        };
    }
}
