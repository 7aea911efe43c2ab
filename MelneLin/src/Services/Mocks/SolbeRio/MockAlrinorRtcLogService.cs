/*
 * Accepts the three logging switches and ignores them, so no log file or console output is
 * produced.
 */
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    public class MockAlrinorRtcLogService : ILogService
    {
        public void EnableFileLogging(string filename)
        {
        }

        public void EnableConsoleLogging()
        {
        }

        public void DisableLogging()
        {
        }
    }
}
