namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Dfv capture option after it is toggled.
    /// </summary>
    public class SetDfvOptionResponse
    {
        public bool IsDfvCaptureOption { get; set; }
    }
}
