using SolbeRio.Definitions.Responses;

namespace SolbeRio.Interfaces
{
    /// <summary>
    /// Exposes battery and memory status snapshots read from the scanner.
    /// </summary>
    public interface ISystemService
    {
        /// <summary>
        /// Get status of battery.
        /// </summary>
        /// <returns>status of battery.</returns>
        BatteryResponse GetBatteryStatus();

        /// <summary>
        /// Get status of memory.
        /// </summary>
        /// <returns>Status of memory.</returns>
        MemoryResponse GetMemoryStatus();
    }
}
