using System;
using SolbeRio.Definitions.Events;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using Xunit;

namespace SolbeRio.Tests
{
    /// <summary>
    /// Native events and codes as the app sees them.
    /// </summary>
    public class EventsTests
    {
        /// <summary>
        /// An event as popped from the queue: the payload follows the sender, one value per
        /// 8 bytes for 64-bit fields or per 4 bytes for 32-bit ones.
        /// </summary>
        private static Rtc360_Event Event(int fieldSize, params long[] fields)
        {
            var payload = new byte[32];
            for (var i = 0; i < fields.Length; i++)
            {
                var bytes = BitConverter.GetBytes(fields[i]);
                Array.Copy(bytes, 0, payload, i * fieldSize, fieldSize);
            }

            return new Rtc360_Event { sender = new Rtc360_SubscriptionHandle { handle = 7 }, payload = payload };
        }

        [Theory]
        [InlineData(30, 120, false)]
        [InlineData(120, 120, true)]
        public void Progress_ReadsCurrentAndFinal(long current, long final, bool isFinished)
        {
            var args = new ProgressEventArgs(Event(8, current, final));

            Assert.Equal((ulong)current, args.Current);
            Assert.Equal((ulong)final, args.Final);
            Assert.Equal(isFinished, args.IsFinished);
        }

        [Theory]
        [InlineData("NotEnoughSpaceInDisk", NotificationCode.NotEnoughDiskSpace)]
        [InlineData("OperationCompleted", NotificationCode.ScanFinished)]
        [InlineData("TiltChanged", NotificationCode.Other)]
        public void Notification_MapsTheNativeCode(string nativeCode, NotificationCode code)
        {
            var native = Enum.Parse<Rtc360_NotificationCode>("Rtc360_NotificationCode_" + nativeCode);

            var args = new NotificationEventArgs(Event(4, (long)Rtc360_NotificationSeverity.Rtc360_NotificationSeverity_Error, 3, (long)native));

            Assert.Equal(code, args.Code);
            Assert.Equal(NotificationSeverity.Error, args.Severity);
        }

        // The connect policies retry Device errors on the Wi-Fi and Sdk errors by re-initialising;
        // a code not listed (null here) counts as Sdk.
        [Theory]
        [InlineData("Timeout", SolbeRioExceptionType.Device)]
        [InlineData("InvalidArgument", SolbeRioExceptionType.InvalidArgument)]
        [InlineData("ResourceMissing", SolbeRioExceptionType.ResourceMissingError)]
        [InlineData(null, SolbeRioExceptionType.Sdk)]
        public void NativeError_GivesTheExceptionType(string name, SolbeRioExceptionType type)
        {
            var error = name == null ? (Rtc360_Error)99 : Enum.Parse<Rtc360_Error>("Rtc360_Error_" + name);

            Assert.Equal(type, new SolbeRioException(error).Type);
        }
    }
}
