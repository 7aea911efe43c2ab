/*
 * Data needed to resume a scan: its name and the active project.
 */
using SolbeRio.Definitions.Responses;

namespace MelneLin.Definitions.Models
{
    public class ReconnectScanRequest
    {
        public string ScanName { get; set; }
        public ProjectItemResponse ActiveProject { get; set; }
    }
}
