namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// State of the pen drive attached to the scanner.
    /// </summary>
    public class MemoryResponse
    {
        public bool IsAttached { get; set; }
        public bool IsAlrinorVendorIdentified { get; set; }
        public ulong FreeBytes { get; set; }
        public ulong UsedBytes { get; set; }
    }
}
