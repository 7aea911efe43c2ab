using SelteDex.Definitions.Types;

namespace SelteDex.Definitions.Requests
{
    /// <summary>
    /// One step of a file transfer. Length is sent as given; for Hash steps it is replaced by the
    /// digest length.
    /// </summary>
    public class TransferRequest
    {
        public byte[] Data { get; set; }
        public long Length { get; set; }
        public TransferRequestType Status { get; set; }
    }
}
