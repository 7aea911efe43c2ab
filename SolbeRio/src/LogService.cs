/*
 * Creates one log sink on first use and shares it between file and console logging, so both
 * outputs can be enabled together.
 */
using SolbeRio.DllImports;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    public class LogService : ILogService
    {
        private LogSink? _logSink;

        public void EnableFileLogging(string filename)
        {
            if (_logSink == null)
            {
                _logSink = new LogSink();
            }

            _logSink.EnableFile(filename);
        }

        public void EnableConsoleLogging()
        {
            if (_logSink == null)
            {
                _logSink = new LogSink();
            }

            _logSink.EnableConsole();
        }

        public void DisableLogging()
        {
            // Dropping the sink after disabling it means the next enable call creates a fresh one.
            _logSink?.Disable();
            _logSink = null;
        }
    }
}
