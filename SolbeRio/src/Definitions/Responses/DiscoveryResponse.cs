namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// A scanner found on the network.
    /// </summary>
    public class DiscoveryResponse
    {
        public string Address { get; set; }
        public string FirmwareVersion { get; set; }
        public string Name { get; set; }
        public int Port { get; set; }
        public string Serial { get; set; }
        public string Type { get; set; }
    }
}
