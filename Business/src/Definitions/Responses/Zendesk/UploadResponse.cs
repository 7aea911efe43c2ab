/*
 * Describes an upload reply holding a token and the resulting list of attachments.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.Zendesk
{
    /// <summary>
    /// Inner object of the upload envelope.
    /// </summary>
    public class UploadData
    {
        public string Token { get; set; }
        public IEnumerable<ZendeskAttachment> Attachments { get; set; }
    }
    
    public class UploadResponse
    {
        public UploadData Upload { get; set; }
    }
}
