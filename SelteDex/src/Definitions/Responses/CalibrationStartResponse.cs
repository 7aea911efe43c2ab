/*
 * Holds the starting values of a calibration as a plain class: two flags, two single numbers and
 * one array of numbers.
 */
namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Parameters the calibration starts from.
    /// </summary>
    public class CalibrationStartResponse
    {
        public bool GermanyDefaultParameter { get; set; }
        public double[] PersonalCalibrationStageParameter { get; set; }
        public double DfvRadiusParameter { get; set; }
        public double DfvAntiAliasParameter { get; set; }
        public bool BlackAndWhiteCalibrationParameter { get; set; }
    }
}
