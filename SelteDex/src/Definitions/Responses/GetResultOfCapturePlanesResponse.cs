namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Result of capturing the calibration planes; ErrorDebug is 0 when none occurred.
    /// </summary>
    public class GetResultOfCapturePlanesResponse
    {
        public byte PlanesCaptured { get; set; }
        public int ErrorDebug { get; set; }
    }
}
