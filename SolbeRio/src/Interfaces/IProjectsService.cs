using System.Collections.Generic;
using System.Threading;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Responses;

namespace SolbeRio.Interfaces
{
    /// <summary>
    /// Project ids are passed as raw byte arrays rather than Guid values. The two obsolete members
    /// duplicate operations now found on IScansService.
    /// </summary>
    public interface IProjectsService
    {
        /// <summary>
        /// Get scan point cloud.
        /// </summary>
        /// <param name="scanInternalUuid">Scan internal id.</param>
        /// <param name="simplifyDivider">Simplify divider (divides original amount of points in scan to <paramref name="simplifyDivider"/> times.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Point cloud.</returns>
        [System.Obsolete("Use scans service")]
        IEnumerable<PointCloud> GetScanPointCloud(byte[] scanInternalUuid, int simplifyDivider,
            CancellationToken cancellationToken);

        /// <summary>
        /// Get created projects in the scanner.
        /// </summary>
        /// <param name="skip">Skip params for pagination.</param>
        /// <param name="take">Take params for pagination.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>Paginated repsonse with projects.</returns>
        PaginationResponse<ProjectItemResponse> GetProjects(int skip, int take, CancellationToken token);

        /// <summary>
        /// Get internal id of current active project.
        /// </summary>
        /// <returns>Internal id of current active project.</returns>
        byte[] GetActiveProjectId();

        /// <summary>
        /// Get current active project.
        /// </summary>
        /// <returns>Current active project.</returns>
        ProjectItemResponse GetActiveProject();

        /// <summary>
        /// Get project by internal id.
        /// </summary>
        /// <param name="projectInternalUuid">Project internal id.</param>
        /// <returns>Project.</returns>
        ProjectItemResponse GetProject(byte[] projectInternalUuid);

        /// <summary>
        /// Create new project.
        /// </summary>
        /// <returns>New project.</returns>
        ProjectItemResponse CreateProject();

        /// <summary>
        /// Delete project by internal id.
        /// </summary>
        /// <param name="projectInternalUuid">Project internal id.</param>
        void DeleteProject(byte[] projectInternalUuid);

        /// <summary>
        /// Rename project by internal id.
        /// </summary>
        /// <param name="projectInternalUuid">Project internal id.</param>
        void RenameProject(byte[] projectInternalUuid, string name);

        /// <summary>
        /// Delete scan by internal id.
        /// </summary>
        /// <param name="scanInternalUuid">Scan internal id.</param>
        [System.Obsolete("Use scans service")]
        void DeleteScan(byte[] scanInternalUuid);
    }
}
