using System;
using System.Collections.Generic;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Graphics;
using System.Threading;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    /// <summary>
    /// Serves one fixed list of seven sample scans, whatever project is asked for.
    /// </summary>
    public class MockScansService : IScansService
    {
        private readonly List<ScanItemResponse> _scans;

        public MockScansService()
        {
            // The samples include scans without an Id and repeated names. Some share a Vis group
            // id ("123" three times, "234" twice) and some have no Vis. Dates range from five days
            // back to fifteen ahead.
            _scans = new List<ScanItemResponse>
            {
                new ScanItemResponse
                {
                    Name = "test 1",
                    Size = 1000,
                    CreatedAt = DateTimeOffset.Now
                },
                new ScanItemResponse
                {
                    Id = "123",
                    Name = "test 2",
                    Size = 4000,
                    CreatedAt = DateTimeOffset.Now.AddDays(15),
                    Vis = new VisData
                    {
                        GroupId = "123"
                    }
                },
                new ScanItemResponse
                {
                    Name = "test 3",
                    Size = 8000,
                    CreatedAt = DateTimeOffset.Now.AddDays(-5),
                    Vis = new VisData
                    {
                        GroupId = "123"
                    }
                },
                new ScanItemResponse
                {
                    Name = "test 1",
                    Size = 10000,
                    CreatedAt = DateTimeOffset.Now.AddDays(4),
                    Vis = new VisData
                    {
                        GroupId = "123"
                    }
                },
                new ScanItemResponse
                {
                    Id = "2345",
                    Name = "test 1",
                    Size = 10000,
                    CreatedAt = DateTimeOffset.Now.AddDays(4),
                },
                new ScanItemResponse
                {
                    Id = "234",
                    Name = "test 1",
                    Size = 10000,
                    CreatedAt = DateTimeOffset.Now.AddDays(4),
                    Vis = new VisData
                    {
                        GroupId = "234"
                    }
                },
                new ScanItemResponse
                {
                    Name = "test 1",
                    Size = 23000,
                    CreatedAt = DateTimeOffset.Now.AddDays(5),
                    Vis = new VisData
                    {
                        GroupId = "234"
                    }
                }
            };
        }

        public IEnumerable<PointCloud> GetPointClouds(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<PointCloud> GetPointClouds(IEnumerable<byte[]> scansInternalUuids, int simplifyDivider, CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ScanItemResponse> GetScans(byte[] projectInternalUuid)
        {
            // The project identity is ignored, so every project gets the same list instance.
            return _scans;
        }

        public ScanItemResponse GetActiveScan()
        {
            throw new System.NotImplementedException();
        }

        public byte[] GetActiveScanId()
        {
            // Null means no scan is active.
            return null;
        }

        public void DeleteScan(byte[] scanInternalUuid)
        {
            throw new System.NotImplementedException();
        }

        public void RenameScan(byte[] scanInternalUuid, string name)
        {
        }
    }
}
