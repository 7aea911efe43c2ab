namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// State of the personal calibration.
    /// </summary>
    public class GetPersonalCalibrationResponse
    {
        public byte PersonalCalibrationPhotosTakenCount { get; set; }
    }
}
