using System;
using System.Collections.Generic;

namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// A project (job) on the scanner with its scans.
    /// </summary>
    public class ProjectItemResponse
    {
        public string Id { get; set; }
        public byte[] InternalUuid { get; set; }
        public string Name { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public ThumbItem Thumbnail { get; set; }
        public IEnumerable<ScanItemResponse> Scans { get; set; }
    }
}
