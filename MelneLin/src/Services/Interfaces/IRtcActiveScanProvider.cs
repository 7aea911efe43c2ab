/*
 * Exposes the active RtcActiveScan as a settable property that may be null.
 */
using MelneLin.Definitions.Models;

namespace MelneLin.Services.Interfaces
{
    public interface IRtcActiveScanProvider
    {
        public RtcActiveScan? ActiveScan { get; set; }
    }
}
