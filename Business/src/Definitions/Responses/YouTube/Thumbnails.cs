/*
 * Of the thumbnail sizes, only the standard one is read.
 */
namespace Business.Definitions.Responses.YouTube
{
    public class Thumbnails
    {
        public Thumbnail Standard { get; set; }
    }
}
