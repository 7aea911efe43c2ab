/*
 * Messenger message carrying an RtcProjectMessageType and an internal identifier as raw bytes. The
 * array is stored as passed, not copied, so later changes to it show through.
 */
using MvvmCross.Plugin.Messenger;
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.Messages
{
    public class RtcProjectMessage : MvxMessage
    {
        public RtcProjectMessage(object sender, RtcProjectMessageType messageType, byte[] internalUuid)
            : base(sender)
        {
            MessageType = messageType;
            InternalUuid = internalUuid;
        }

        public RtcProjectMessageType MessageType { get; }

        public byte[] InternalUuid { get; }
    }
}
