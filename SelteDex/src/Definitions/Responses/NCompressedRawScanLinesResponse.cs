/*
 * Holds the xpix and buf outputs of GetNCompressedRawScanLines. Either one may be null.
 */
namespace SelteDex.Definitions.Responses
{
    public class NCompressedRawScanLinesResponse
    {
        public double[]? XPix { get; set; }
        public byte[][]? Buffer { get; set; }
    }
}
