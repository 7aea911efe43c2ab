namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Result of a calibration capture; ErrorDebug is 0 when none occurred.
    /// </summary>
    public class GetResultBeginCaptureResponse
    {
        public bool IsZFaus { get; set; }
        public int ErrorDebug { get; set; }
    }
}
