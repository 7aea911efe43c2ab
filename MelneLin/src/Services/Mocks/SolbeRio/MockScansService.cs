using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Graphics;
using System.Threading;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    /// <summary>
    /// Serves one list of seven sample scans, whatever project is asked for. Deletions change it
    /// for every project.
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

            // Each sample gets 32 random bytes as its identity, as the projects mock does. Lookups
            // compare them by content with SequenceEqual.
            var random = new Random();
            foreach (var scan in _scans)
            {
                var uuidRaw = new byte[32];
                random.NextBytes(uuidRaw);
                scan.InternalUuid = uuidRaw;
            }
        }

        public IEnumerable<PointCloud> GetPointClouds(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// One generated cloud per scan, in the order asked for. Each cloud after the first stands
        /// 2 m further along x, as the VIS poses place linked scans.
        /// </summary>
        public IEnumerable<PointCloud> GetPointClouds(IEnumerable<byte[]> scansInternalUuids, int simplifyDivider, CancellationToken cancellationToken)
        {
            var pointClouds = scansInternalUuids.Select(x => CreatePointCloud(x, simplifyDivider, cancellationToken)).ToArray();
            for (var i = 1; i < pointClouds.Length; i++)
            {
                pointClouds[i].Transformation = Matrix4x4.CreateTranslation(2f * i, 0, 0);
            }

            return pointClouds;
        }

        public IEnumerable<ScanItemResponse> GetScans(byte[] projectInternalUuid)
        {
            // The project identity is ignored, so every project gets the same list instance.
            return _scans;
        }

        public ScanItemResponse GetActiveScan()
        {
            // The scan the active id points at, or null when no scan is active.
            var activeScanId = GetActiveScanId();
            return activeScanId is null ? null : _scans.First(x => x.InternalUuid.SequenceEqual(activeScanId));
        }

        public byte[] GetActiveScanId()
        {
            // Null means no scan is active.
            return null;
        }

        public void DeleteScan(byte[] scanInternalUuid)
        {
            // First throws InvalidOperationException when no scan has a matching identity.
            _scans.Remove(_scans.First(x => x.InternalUuid.SequenceEqual(scanInternalUuid)));
        }

        public void RenameScan(byte[] scanInternalUuid, string name)
        {
        }

        /// <summary>
        /// 360 points (divided by simplifyDivider) on a 3 m ring around the scanner at three
        /// heights, coloured from the scan's first identity byte.
        /// </summary>
        private static PointCloud CreatePointCloud(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var count = 360 / simplifyDivider;
            var shade = scanInternalUuid[0] / 255f;
            var coordinates = new float[count * 3];
            var colors = new float[count * 3];
            for (var i = 0; i < count; i++)
            {
                var angle = 2 * MathF.PI * i / count;
                coordinates[i * 3] = 3 * MathF.Cos(angle);
                coordinates[i * 3 + 1] = 3 * MathF.Sin(angle);
                coordinates[i * 3 + 2] = i % 3 - 1;
                colors[i * 3] = shade;
                colors[i * 3 + 1] = (float)i / count;
                colors[i * 3 + 2] = 1 - shade;
            }

            return new PointCloud(coordinates, colors);
        }
    }
}
