namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Result of the time zone shooting step of the calibration.
    /// </summary>
    public class CalibrationTimeZoneShotingResponse
    {
        public bool IsDfvActive { get; set; }
        public double TimeOfDfvShoting { get; set; }
    }
}
