namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Whether recent black and white calibration matrices exist.
    /// </summary>
    public class HasRecentCalibrationMatricesResponse
    {
        public bool IsHaveRecentBlackAndWhiteMatrices { get; set; }
    }
}
