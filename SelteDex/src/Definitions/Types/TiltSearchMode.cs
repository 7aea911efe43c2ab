namespace SelteDex.Definitions.Types
{
    /// <summary>
    /// Tilt correction setting; sent to the device as its int value.
    /// </summary>
    public enum TiltSearchMode
    {
        TiltCorrectionOff = 0,
        TiltCorrectionOn = 1
    }
}
