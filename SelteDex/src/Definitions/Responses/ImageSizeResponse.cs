/*
 * Holds GetImageSize's bool result as IsImageReady, and its four out integers as width, height and
 * two indices.
 */
namespace SelteDex.Definitions.Responses
{
    public class ImageSizeResponse
    {
        public bool IsImageReady { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int FrontEnd { get; set; }
        public int BackEnd { get; set; }
    }
}
