/*
 * Push notification data with a raw string payload. The generic subclass hides it with a typed
 * Payload, so which one is read depends on the reference's static type.
 */
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.PushNotifications
{
    public class PushNotification
    {
        public int Identifier { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string BigBody { get; set; }
        public PushNotificationType? Type { get; set; }
        public string Payload { get; set; }
    }

    public class PushNotification<TPayload> : PushNotification
    {
        public new TPayload Payload { get; set; }
    }
}
