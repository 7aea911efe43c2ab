namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// A thumbnail image: Width by Height pixels, three bytes (R, G, B) per pixel, row by row.
    /// </summary>
    public class ThumbItem
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Data { get; set; }
    }
}
