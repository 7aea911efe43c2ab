namespace SolbeRio.Definitions.Requests
{
    /// <summary>
    /// A scan to start: its settings, the project (job) it goes into and its name.
    /// </summary>
    public class ScanRequest : GetEstimationRequest
    {
        public byte[] JobInternalUuid { get; set; }
        public string ScanName { get; set; }
    }
}
