namespace SelteDex.Definitions.Types
{
    /// <summary>
    /// White balance mode of the camera; WhiteBalanceTemperature applies in Manual mode.
    /// </summary>
    public enum CameraModeWhiteBalance
    {
        Auto = 0,
        Manual = 1
    }
}
