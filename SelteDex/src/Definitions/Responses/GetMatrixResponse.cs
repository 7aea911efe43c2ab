namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// One matrix captured during a color and angular calibration shot.
    /// </summary>
    public class GetMatrixResponse
    {
    }
}
