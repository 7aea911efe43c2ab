/*
 * Declares discovery: Discover returns a DiscoveryResponse and Clear resets the service.
 */
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Responses;

namespace SolbeRio.Interfaces
{
    public interface IDiscoveryService
    {
        DiscoveryResponse Discover();
        void Clear();
    }
}
