/*
 * Describes a not-found reply, whose error is a nested object with a title and a message rather
 * than BaseError's plain string.
 */
namespace Business.Definitions.Responses.Zendesk
{
    public class NotFoundError
    {
        public NotFoundErrorData Error { get; set; }
    }

    public class NotFoundErrorData
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
