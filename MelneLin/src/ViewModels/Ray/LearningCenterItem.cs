/*
 * Turns a YouTube playlist entry into display values: a title, the standard thumbnail URL and an
 * embeddable player link, with null for any missing snippet part.
 */
using Business.Definitions.Responses.YouTube;

namespace MelneLin.ViewModels.Ray
{
    public class LearningCenterItem
    {
        public LearningCenterItem(PlaylistItem item)
        {
            Title = item.Snippet?.Title;
            ThumbnailUrl = item.Snippet?.Thumbnails?.Standard?.Url;
            // A missing video id still yields a link, with an empty id segment.
            VideoUrl = $"https://www.youtube.com/embed/{item.Snippet?.ResourceId?.VideoId}?modestbranding=1&rel=0";
        }
        
        public string Title { get; }

        public string ThumbnailUrl { get; }
        
        public string VideoUrl { get; }
    }
}
