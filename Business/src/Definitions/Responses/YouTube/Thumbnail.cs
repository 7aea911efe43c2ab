/*
 * Describes one thumbnail image, known only by its URL.
 */
namespace Business.Definitions.Responses.YouTube
{
    public class Thumbnail
    {
        public string Url { get; set; }
    }
}
