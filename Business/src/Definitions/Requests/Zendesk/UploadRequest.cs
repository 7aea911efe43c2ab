/*
 * File bytes and name for a Zendesk upload, plus a token.
 */
namespace Business.Definitions.Requests.Zendesk
{
    public class UploadRequest
    {
        public byte[] Data { get; set; }
        public string Token { get; set; }
        public string FileName { get; set; }
    }
}
