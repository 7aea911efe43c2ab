namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Whether a scan image was taken after the PC6100 update.
    /// </summary>
    public class IsScanImageAfterPC6100UpdateResponse
    {
        public bool IsScanAfterPC6100Update { get; set; }
    }
}
