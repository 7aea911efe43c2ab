/*
 * Messenger message carrying a sender and a RayScannerMessageType, both fixed at construction.
 */
using MvvmCross.Plugin.Messenger;
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.Messages
{
    public class RayScannerMessage : MvxMessage
    {
        public RayScannerMessage(object sender, RayScannerMessageType messageType)
            : base(sender)
        {
            MessageType = messageType;
        }

        public RayScannerMessageType MessageType { get; }
    }
}
