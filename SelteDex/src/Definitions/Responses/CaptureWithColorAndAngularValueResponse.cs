namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Matrices captured for one color and angular value.
    /// </summary>
    public class CaptureWithColorAndAngularValueResponse
    {
        public GetMatrixResponse[] Items { get; set; }
    }
}
