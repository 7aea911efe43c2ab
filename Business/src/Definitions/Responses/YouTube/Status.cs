/*
 * Holds the privacy setting of a playlist entry as raw text.
 */
namespace Business.Definitions.Responses.YouTube
{
    public class Status
    {
        public string PrivacyStatus { get; set; }
    }
}
