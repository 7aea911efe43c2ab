namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Parameter of the current calibration stage.
    /// </summary>
    public class CalibrationStageParameterResponse
    {
        public int IndexParameter { get; set; }
    }
}
