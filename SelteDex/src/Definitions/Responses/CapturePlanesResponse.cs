namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Result of capturing the calibration planes.
    /// </summary>
    public class CapturePlanesResponse
    {
        public string DebugMessage { get; set; }
    }
}
