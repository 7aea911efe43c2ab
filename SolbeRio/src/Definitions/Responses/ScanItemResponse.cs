/*
 * Holds one scan listed on the scanner, with its two identifiers, its name, description and size,
 * its creation and update times, its thumbnail and its visual-tracking group.
 */
using System;

namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// A scan (setup) on the scanner.
    /// </summary>
    public class ScanItemResponse
    {
        public string Id { get; set; }
        public byte[] InternalUuid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long Size { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public ThumbItem Thumbnail { get; set; }
        public VisData Vis { get; set; }
    }
}
