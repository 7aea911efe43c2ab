/*
 * Describes a generic error reply: an error string plus a description.
 */
namespace Business.Definitions.Responses.Zendesk
{
    public class BaseError
    {
        public string Error { get; set; }
        public string Description { get; set; }
    }
}
