/*
 * Describes one playlist entry, pairing its snippet with its privacy status.
 */
namespace Business.Definitions.Responses.YouTube
{
    public class PlaylistItem
    {
        public Snippet Snippet { get; set; }
        public Status Status { get; set; }
    }
}
