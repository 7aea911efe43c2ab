namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// DST fix parameter after it is switched off.
    /// </summary>
    public class SetDSTFixOffResponse
    {
        public bool IsDstFixParameter { get; set; }
    }
}
