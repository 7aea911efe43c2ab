/*
 * Messenger message pairing an RtcScanMessageType with the ScanItem it concerns; both are set at
 * construction and read-only afterwards.
 */
using MvvmCross.Plugin.Messenger;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Alrinor;

namespace MelneLin.Definitions.Messages
{
    public class RtcScanMessage : MvxMessage
    {
        public RtcScanMessage(object sender, RtcScanMessageType messageType, ScanItem scanItem) : base(sender)
        {
            MessageType = messageType;
            ScanItem = scanItem;
        }

        public RtcScanMessageType MessageType { get; }
        public ScanItem ScanItem { get; }
    }
}
