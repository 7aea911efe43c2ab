/*
 * Name and email of a Zendesk ticket's requester.
 */
namespace Business.Definitions.Requests.Zendesk
{
    public class Requester
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
