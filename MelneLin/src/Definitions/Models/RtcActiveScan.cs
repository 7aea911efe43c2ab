/*
 * Immutable description of an active scan: its name, a time estimate, and scan and project ids as
 * raw byte arrays stored by reference.
 */
using System;

namespace MelneLin.Definitions.Models
{
    public class RtcActiveScan
    {
        public RtcActiveScan(string scanName, byte[] scanId, byte[] projectId, TimeSpan estimation)
        {
            ScanName = scanName;
            ScanId = scanId;
            ProjectId = projectId;
            Estimation = estimation;
        }

        public string ScanName { get; }
        public TimeSpan Estimation { get; }
        public byte[] ScanId { get; }
        public byte[] ProjectId { get; }
    }
}
