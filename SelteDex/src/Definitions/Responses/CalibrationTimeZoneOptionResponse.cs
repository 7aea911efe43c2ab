namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Time zone option of the calibration and the chosen time zone map index.
    /// </summary>
    public class CalibrationTimeZoneOptionResponse
    {
        public bool IsSetTimeZoneOption { get; set; }
        public int TimeZoneOption { get; set; }
    }
}
