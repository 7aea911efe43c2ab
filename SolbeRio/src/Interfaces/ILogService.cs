/*
 * Declares logging control: log to a file or the console, or turn logging off.
 */
using SolbeRio.DllImports;

namespace SolbeRio.Interfaces
{
    public interface ILogService
    {
        void EnableFileLogging(string filename);
        void EnableConsoleLogging();
        void DisableLogging();
    }
}
