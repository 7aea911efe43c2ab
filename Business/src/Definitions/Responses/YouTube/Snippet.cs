/*
 * Holds the display data of a playlist entry: its title, its thumbnails and a reference to its
 * video.
 */
namespace Business.Definitions.Responses.YouTube
{
    public class Snippet
    {
        public string Title { get; set; }
        public Thumbnails Thumbnails { get; set; }
        public ResourceId ResourceId { get; set; }
    }
}
