/*
 * Zendesk user identity: numeric id, display name and email.
 */
namespace MelneLin.Definitions.Models
{
    public class ZendeskUser
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
