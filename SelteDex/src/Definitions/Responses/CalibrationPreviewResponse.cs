namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Preview taken during calibration.
    /// </summary>
    public class CalibrationPreviewResponse
    {
    }
}
