namespace MelneLin.Services.Interfaces
{
    /// <summary>
    /// Update intervals of location requests.
    /// </summary>
    public interface ILocationService
    {
        /// <summary>
        /// Interval at which location updates are wanted.
        /// </summary>
        const long UpdateIntervalInMs = 10000;

        /// <summary>
        /// Shortest interval at which updates are accepted.
        /// </summary>
        const long FastestIntervalInMs = 5000;
    }
}
