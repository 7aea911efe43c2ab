/*
 * Holds the line count and closed flag that GetImageCurrentNLines returns.
 */
namespace SelteDex.Definitions.Responses
{
    public class ImageCurrentNLinesResponse
    {
        public int LinesCount { get; set; }
        public bool IsClosed { get; set; }
    }
}
