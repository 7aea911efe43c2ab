namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Current calibration stage; -1 when no stage is running.
    /// </summary>
    public class CurrentStageIndexResponse
    {
        public int Index { get; set; }
    }
}
