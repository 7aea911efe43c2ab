/*
 * Pairs a zone string, which may be null, with a TimeSpan named Gmt.
 */
using System;

namespace SelteDex.Definitions.Responses
{
    public class ZoneInfoResponse
    {
        public string? Zone { get; set; }
        public TimeSpan Gmt { get; set; }
    }
}
