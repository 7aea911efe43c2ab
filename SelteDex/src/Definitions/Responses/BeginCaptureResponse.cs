namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Reply to the start of a calibration capture.
    /// </summary>
    public class BeginCaptureResponse
    {
    }
}
