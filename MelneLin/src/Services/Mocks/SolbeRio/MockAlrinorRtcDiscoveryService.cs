/*
 * Stands in for device discovery: Discover returns a new, default DiscoveryResponse on every call,
 * and Clear does nothing.
 */
using SolbeRio.Definitions.Responses;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    public class MockAlrinorRtcDiscoveryService : IDiscoveryService
    {
        public DiscoveryResponse Discover()
        {
            return new DiscoveryResponse();
        }
        public void Clear() { }
    }
}
