/*
 * Messenger message announcing a push notification of a given type. Its typed payload is set after
 * construction and holds its default until then.
 */
using MvvmCross.Plugin.Messenger;
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.Messages
{
    public class PushNotificationMessage<TPayload> : MvxMessage
    {
        public PushNotificationMessage(object sender, PushNotificationType type)
            : base(sender)
        {
            Type = type;
        }

        public PushNotificationType Type { get; }
        public TPayload Payload { get; set; }
    }
}
