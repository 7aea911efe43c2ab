namespace SelteDex.Definitions.Types
{
    /// <summary>
    /// Exposure mode of the camera; Exposure applies in Manual mode.
    /// </summary>
    public enum CameraMode
    {
        Auto = 0,
        Manual = 1
    }
}
