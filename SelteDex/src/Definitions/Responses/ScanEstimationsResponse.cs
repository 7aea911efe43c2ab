/*
 * Holds three scan estimates: a time, a point count and a file size.
 */
namespace SelteDex.Definitions.Responses
{
    public class ScanEstimationsResponse
    {
        public double Time { get; set; }
        public long Points { get; set; }
        public double FileSize { get; set; }
    }
}
