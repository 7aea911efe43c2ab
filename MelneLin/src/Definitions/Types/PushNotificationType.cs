/*
 * Push notification kinds, where a new Zendesk ticket comment, value 0, is the only one.
 */
namespace MelneLin.Definitions.Types
{
    public enum PushNotificationType
    {
        ZendeskTicketNewComment,
    }
}
