/*
 * Exposes project (job) operations over a native measurement library: listing with paging,
 * reading, creating, renaming and deleting projects, plus two older scan calls. Each public method
 * opens its own data-manipulation proxy in a using scope and works through its Workflow until the
 * method returns. Reads go through the private GetProject helper, which fills name, id, creation
 * time and thumbnail. Listing and single-project reads then enumerate the project's setups to
 * attach scan sizes and to borrow a scan thumbnail when the project has none. Mutating calls
 * always end with CommitTransaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Responses;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using SolbeRio.Interfaces;
using SolbeRio.Helpers;

namespace SolbeRio
{
    public class ProjectsService : IProjectsService
    {
        [Obsolete("Use scans service")]
        public IEnumerable<PointCloud> GetScanPointCloud(byte[] scanInternalUuid, int simplifyDivider,
            CancellationToken cancellationToken)
        {
            // The proxy is disposed when the method returns, so the workflow taken from it is only
            // used inside this call.
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;

            using var cancellation = new DllImports.Cancellation();
            // When the caller cancels, the native cancellation object is disposed, which is how
            // cancellation reaches the native side.
            cancellationToken.Register(cancellation.Dispose);

            // Builds a native thread pool tied to that cancellation with at most four threads,
            // e.g. eight cores give 4 and two cores give 2.
            new DllImports.ThreadPool(cancellation, Math.Min(Environment.ProcessorCount, 4));

            var setupId = new Rtc360_Uuid { bytes = scanInternalUuid };
            using var cubemap = dataManipulation.GetPointsCubemap(setupId);
            return cubemap.GetPointClouds(simplifyDivider);
        }

        public PaginationResponse<ProjectItemResponse> GetProjects(int skip, int take, CancellationToken token)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;

            using var projectIdsEnumerator =
                EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Uuid, Rtc360_UuidEnumeratorHandle>(
                    dataManipulation.GetAllJobs());
            // All project ids are materialised first, because the total count is needed later to
            // compute CanLoadMore.
            var projectIds = projectIdsEnumerator.ToArray();
            var projects = new List<ProjectItemResponse>();
            var response = new PaginationResponse<ProjectItemResponse>
            {
                Items = projects
            };
            token.ThrowIfCancellationRequested();
            // Paging runs over the reversed id order, so the id the enumerator yields last comes
            // first; skip and take count projects, not scans.
            foreach (var projectId in projectIds.Reverse().Skip(skip).Take(take))
            {
                var project = GetProject(dataManipulation, projectId);
                projects.Add(project);
                var scans = new List<ScanItemResponse>();
                project.Scans = scans;
                // Cancellation is checked once per project before its setups are enumerated.
                token.ThrowIfCancellationRequested();
                using var scanIds =
                    EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Uuid, Rtc360_UuidEnumeratorHandle>(
                        dataManipulation.GetSetupsInJob(projectId));
                var projectHasThumbnail = project.Thumbnail != null;
                // AddRange evaluates the lambda eagerly while the scanIds enumerator is still in
                // scope; each scan item only gets its Size.
                scans.AddRange(scanIds.Select(setupId =>
                {
                    var scan = new ScanItemResponse
                    {
                        Size = dataManipulation.GetSetupSize(setupId)
                    };
                    // Once a thumbnail is known, later setups skip the native thumbnail read
                    // entirely.
                    if (projectHasThumbnail)
                    {
                        return scan;
                    }

                    using var thumbnail = new DllImports.Thumbnail(
                        dataManipulation.GetSetupThumbnail(setupId));
                    // Setups are tried in order until one yields a non-null thumbnail, which then
                    // becomes the project thumbnail.
                    projectHasThumbnail = (project.Thumbnail = thumbnail.GetThumbItem()) != null;
                    token.ThrowIfCancellationRequested();
                    return scan;
                }));
            }

            // Example: 25 projects, skip 20, take 10 gives 5 items and 25 > 25 is false; skip 0,
            // take 10 gives 10 items and 25 > 10 is true.
            response.CanLoadMore = projectIds.Length > skip + projects.Count;
            token.ThrowIfCancellationRequested();
            return response;
        }

        public byte[] GetActiveProjectId()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            var projectId = measurementWorkflow.GetActiveJob();
            // A null active-job uuid is reported as null rather than as its bytes.
            return new DllImports.Uuid(projectId).IsNull() ? null : projectId.bytes;
        }

        public ProjectItemResponse GetActiveProject()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            var projectId = measurementWorkflow.GetActiveJob();
            // Both workflows stay open until return because GetProject reads from the data
            // workflow after the active job is known.
            return new DllImports.Uuid(projectId).IsNull() ? null : GetProject(dataManipulation, projectId);
        }

        public ProjectItemResponse GetProject(byte[] projectInternalUuid)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            var projectId = new Rtc360_Uuid { bytes = projectInternalUuid };
            var project = GetProject(dataManipulation, projectId);
            var scans = new List<ScanItemResponse>();
            project.Scans = scans;
            using var scanIds =
                EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Uuid, Rtc360_UuidEnumeratorHandle>(
                    dataManipulation.GetSetupsInJob(projectId));
            // Same thumbnail fallback as in GetProjects, without cancellation checks.
            var projectHasThumbnail = project.Thumbnail != null;
            scans.AddRange(scanIds.Select(setupId =>
            {
                var scan = new ScanItemResponse
                {
                    Size = dataManipulation.GetSetupSize(setupId)
                };
                if (projectHasThumbnail)
                {
                    return scan;
                }

                using var thumbnail = new DllImports.Thumbnail(
                    dataManipulation.GetSetupThumbnail(setupId));
                projectHasThumbnail = (project.Thumbnail = thumbnail.GetThumbItem()) != null;
                return scan;
            }));
            return project;
        }

        public ProjectItemResponse CreateProject()
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            Rtc360_Uuid rootId;
            using (var rootIds =
                   EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Uuid, Rtc360_UuidEnumeratorHandle>(
                       dataManipulation.GetAllMounts()))
            {
                // The first mount returned is used as the parent for the new job.
                rootIds.MoveNext();
                rootId = rootIds.Current;
            }
            var sysWorkflow = new DllImports.SystemWorkflow(AlrinorRtc.Instance.Session);
            // The job name comes from the system workflow's naming template, not from the caller.
            using var name = new DllImports.Utf8String(sysWorkflow.GetNextJobNameFromTemplate());
            var projectId = dataManipulation.CreateJob(rootId, name.Handle);
            // The new job is committed before it is read back through GetProject.
            dataManipulation.CommitTransaction();

            return GetProject(dataManipulation, projectId);
        }

        public void DeleteProject(byte[] projectInternalUuid)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            dataManipulation.DeleteJob(new Rtc360_Uuid {bytes = projectInternalUuid});
            dataManipulation.CommitTransaction();
        }

        public void RenameProject(byte[] projectInternalUuid, string name)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            using var nameNative = new DllImports.Utf8String(name);
            dataManipulation.RenameJob(new Rtc360_Uuid {bytes = projectInternalUuid}, nameNative.Handle);
            dataManipulation.CommitTransaction();
        }

        [Obsolete("Use scans service")]
        public void DeleteScan(byte[] scanInternalUuid)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            dataManipulation.DeleteSetup(new Rtc360_Uuid { bytes = scanInternalUuid });
            dataManipulation.CommitTransaction();
        }

        /// <summary>
        /// Builds a project item from native job data; Scans is left for callers to fill.
        /// </summary>
        private ProjectItemResponse GetProject(DllImports.DataManipulationWorkflow dataManipulation,
            Rtc360_Uuid id)
        {
            using var idString = new DllImports.Utf8String(id);
            using var name = new DllImports.Utf8String(dataManipulation.GetJobName(id));
            var createdAt = dataManipulation.GetJobCreationTime(id);
            var project = new ProjectItemResponse
            {
                Id = idString.ToString(),
                InternalUuid = id.bytes,
                Name = name.ToString(),
                CreatedAt = DateTimeOffset.FromUnixTimeSeconds((long)createdAt)
            };
            try
            {
                using var thumbnail = new DllImports.Thumbnail(
                    dataManipulation.GetJobThumbnail(id));
                project.Thumbnail = thumbnail.GetThumbItem();
            }
            catch (Definitions.Exceptions.SolbeRioException ex) when (ex.Type ==
                                                                          Definitions.Types
                                                                              .SolbeRioExceptionType
                                                                              .InvalidArgument)
            {
            }

            return project;
        }
    }
}
