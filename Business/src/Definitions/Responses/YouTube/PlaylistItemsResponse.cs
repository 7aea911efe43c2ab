/*
 * Wraps the entries of a playlist items reply as a list.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.YouTube
{
    public class PlaylistItemsResponse
    {
        public List<PlaylistItem> Items { get; set; }
    }
}
