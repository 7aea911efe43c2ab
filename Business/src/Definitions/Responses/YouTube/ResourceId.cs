/*
 * Points a playlist entry at its video by id.
 */
namespace Business.Definitions.Responses.YouTube
{
    public class ResourceId
    {
        public string VideoId { get; set; }
    }
}
