namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Result of the Z_FAUS shooting step of the calibration.
    /// </summary>
    public class CalibrationZFausZSShotingResponse
    {
        public double Z_FAUS { get; set; }
    }
}
