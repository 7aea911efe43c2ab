using System;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Types;

namespace SolbeRio.Interfaces
{
    /// <summary>
    /// Interface for controlling Rtc scanner.
    /// </summary>
    public interface IScanService
    {
        /// <summary>
        /// Runs measurement on Rtc scanner.
        /// </summary>
        /// <param name="request">Measurement parameters.</param>
        void Scan(ScanRequest request);

        /// <summary>
        /// Stops measurement on Rtc scanner.
        /// </summary>
        void Stop();

        /// <summary>
        /// Get estimation for measurement.
        /// </summary>
        /// <param name="estimationRequest">Measurement parameters.</param>
        /// <returns>Time span.</returns>
        TimeSpan GetEstimation(GetEstimationRequest estimationRequest);

        /// <summary>
        /// Get scanner state.
        /// </summary>
        ScanningState GetState();

        /// <summary>
        /// Get progress of running measurement on Rtc scanner.
        /// </summary>
        /// <returns>0-1 value.</returns>
        double GetProgress();
    }
}
