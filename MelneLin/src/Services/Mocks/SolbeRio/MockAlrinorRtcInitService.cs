/*
 * Stands in for SDK initialisation: InitAsync reports success at once for any key, null included,
 * and Clear does nothing.
 */
using System.Threading.Tasks;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    public class MockAlrinorRtcInitService : IInitService
    {
        public Task<bool> InitAsync(string apiKe)
        {
            return Task.FromResult(true);
        }

        public void Clear()
        {
            // Do nothing
        }
    }
}
