using System.Threading;
using System.Threading.Tasks;

namespace SelteDex.Interfaces
{
    /// <summary>
    /// Version of the scanner's service interface.
    /// </summary>
    public interface ISurphaserVersionReporterService
    {
        Task<int> GetInterfaceVersionAsync(CancellationToken token);
    }
}
