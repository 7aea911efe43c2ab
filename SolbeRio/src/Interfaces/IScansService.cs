using System.Collections.Generic;
using System.Threading;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Responses;

namespace SolbeRio.Interfaces
{
    /// <summary>
    /// Scan ids are raw byte arrays. simplifyDivider divides the point count; for example,
    /// 1,000,000 points with a divider of 4 leaves about 250,000. The results come back lazily as
    /// IEnumerable and take a cancellation token.
    /// </summary>
    public interface IScansService
    {
        /// <summary>
        /// Get scan point cloud.
        /// </summary>
        /// <param name="scanInternalUuid">Scan internal id.</param>
        /// <param name="simplifyDivider">Simplify divider (divides original amount of points in scan to <paramref name="simplifyDivider"/> times.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Point cloud.</returns>
        IEnumerable<PointCloud> GetPointClouds(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken);
        
        /// <summary>
        /// Get scan point cloud.
        /// </summary>
        /// <param name="scansInternalUuids">Scan internal id.</param>
        /// <param name="simplifyDivider">Simplify divider (divides original amount of points in scan to <paramref name="simplifyDivider"/> times.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Point cloud.</returns>
        IEnumerable<PointCloud> GetPointClouds(IEnumerable<byte[]> scansInternalUuids, int simplifyDivider, CancellationToken cancellationToken);

        /// <summary>
        /// Get scans of the project.
        /// </summary>
        /// <param name="projectInternalUuid">Project internal id.</param>
        IEnumerable<ScanItemResponse> GetScans(byte[] projectInternalUuid);

        /// <summary>
        /// Get current active scan.
        /// </summary>
        /// <returns>Current active scan.</returns>
        ScanItemResponse GetActiveScan();

        /// <summary>
        /// Get internal id of current active scan.
        /// </summary>
        /// <returns>Internal id of current active scan.</returns>
        byte[] GetActiveScanId();

        /// <summary>
        /// Delete scan by internal id.
        /// </summary>
        /// <param name="scanInternalUuid">Scan internal id.</param>
        void DeleteScan(byte[] scanInternalUuid);

        /// <summary>
        /// Rename scan by internal id.
        /// </summary>
        /// <param name="scanInternalUuid">Scan internal id.</param>
        /// <param name="name">New name for scan.</param>
        void RenameScan(byte[] scanInternalUuid, string name);
    }
}
