/*
 * Keeps an in-memory list of projects that the app can page through, look up, create and delete,
 * each identified by 32 random bytes compared by content. The constructor seeds 60 projects with
 * five generated scans each. Lookups, deletion and GetScans find a project with First, which
 * throws InvalidOperationException when no identity matches. Renaming projects and deleting scans
 * change nothing, no project is ever active, and point-cloud requests return an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolbeRio;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Responses;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    public class MockAlrinorRtcProjectsService : IProjectsService
    {
        private readonly IList<ProjectItemResponse> _projects;

        public MockAlrinorRtcProjectsService()
        {
            _projects = new List<ProjectItemResponse>();

            var random = new Random();
            // Project i takes its id and name from i and a creation time i days ahead of now, so
            // the list runs from now to 59 days ahead.
            for (var i = 0; i < 60; ++i)
            {
                var uuidRaw = new byte[32];
                random.NextBytes(uuidRaw);

                // Scans holds the lazy iterator from GetScansInternal, so every enumeration of it
                // builds five new scans with fresh random identities.
                _projects.Add(
                    new ProjectItemResponse
                    {
                        Id = i.ToString(),
                        InternalUuid = uuidRaw,
                        Name = $"Project {i}",
                        CreatedAt = DateTimeOffset.Now.AddDays(i),
                        Scans = GetScansInternal(i),
                    });
            }
        }

        public IEnumerable<PointCloud> GetScanPointCloud(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken)
        {
            return Array.Empty<PointCloud>();
        }

        public PaginationResponse<ProjectItemResponse> GetProjects(int skip, int take, CancellationToken token)
        {
            var arr = _projects.Skip(skip).Take(take).ToArray();
            // With 60 projects, skip 40 and take 30 return 20 items, and CanLoadMore is false
            // because 60 > 60 fails. Skip 0 and take 20 leave 40 more, so it is true.
            return
                new PaginationResponse<ProjectItemResponse>()
                {
                    Items = arr, CanLoadMore = _projects.Count > (skip + arr.Length)
                };
        }

        public IEnumerable<ScanItemResponse> GetScans(byte[] projectInternalUuid)
        {
            return _projects.First(x => x.InternalUuid.SequenceEqual(projectInternalUuid)).Scans;
        }

        public byte[] GetActiveProjectId()
        {
            return null;
        }

        public ProjectItemResponse GetActiveProject()
        {
            // The project the active id points at, or null when no project is active.
            var activeProjectId = GetActiveProjectId();
            return activeProjectId is null ? null : GetProject(activeProjectId);
        }

        public ProjectItemResponse GetProject(byte[] projectInternalUuid)
        {
            return _projects.First(x => x.InternalUuid.SequenceEqual(projectInternalUuid));
        }

        public ProjectItemResponse CreateProject()
        {
            // The id is the current count, so after a delete it can repeat a live id: deleting
            // project 3 of 60 gives the next new project id 59, which project 59 still holds.
            var projectId = _projects.Count;

            var random = new Random();
            var uuidRaw = new byte[32];
            random.NextBytes(uuidRaw);
            
            var newProject =
                new ProjectItemResponse
                {
                    Id = projectId.ToString(),
                    InternalUuid = uuidRaw,
                    Name = $"Project {projectId}",
                    CreatedAt = DateTimeOffset.Now.AddDays(projectId),
                };
            
            _projects.Add(newProject);
            return newProject;
        }

        public void DeleteProject(byte[] projectInternalUuid)
        {
            _projects.Remove(_projects.First(x => x.InternalUuid.SequenceEqual(projectInternalUuid)));
        }

        public void RenameProject(byte[] projectInternalUuid, string name)
        {
        }

        public void DeleteScan(byte[] scanInternalUuid)
        {
        }

        private IEnumerable<ScanItemResponse> GetScansInternal(int projectId)
        {
            var scansUuidRandomizer = new Random();
            for (var i = 0; i < 5; ++i)
            {
                var uuidRaw = new byte[32];
                scansUuidRandomizer.NextBytes(uuidRaw);

                // Size is (i + 1) × (projectId + 1) MiB. Scan 4 of project 2 is 5 × 3 = 15 MiB,
                // and the largest, scan 4 of project 59, is 300 MiB, within int.
                yield return
                    new ScanItemResponse
                    {
                        Id = i.ToString(),
                        InternalUuid = uuidRaw,
                        Name = $"Scan {i}",
                        Size = (i + 1) * (projectId + 1) * 1024 * 1024
                    };
            }
        }
    }
}
