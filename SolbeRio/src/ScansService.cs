/*
 * Reads and edits scans (setups) and loads their point clouds. Point clouds can be loaded one scan
 * at a time, or for a sequence of scans that are merged per scan and placed in one frame. There,
 * the first scan is levelled by its tilt matrix and optionally turned by an accurate compass
 * reading, and each later scan is chained to the previous one through its VIS delta pose. GetScans
 * builds items through the private GetScan helper and then assigns VIS group ids from each scan's
 * source setup. Each public call opens its own proxy or measurement workflow and disposes it on
 * return.
 */
using SolbeRio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Responses;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    public class ScansService : IScansService
    {
        public IEnumerable<PointCloud> GetPointClouds(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;

            using var cancellation = new DllImports.Cancellation();
            // Cancelling the token disposes the native cancellation, which stops native work bound
            // to it.
            cancellationToken.Register(cancellation.Dispose);

            // Native thread pool limited to four threads and tied to the same cancellation.
            new DllImports.ThreadPool(cancellation, Math.Min(Environment.ProcessorCount, 4));

            var setupId = new Rtc360_Uuid { bytes = scanInternalUuid };
            using var cubemap = dataManipulation.GetPointsCubemap(setupId);
            return cubemap.GetPointClouds(simplifyDivider);
        }

        /// <summary>
        /// The input order matters: each scan after the first is placed relative to the one before
        /// it in this sequence.
        /// </summary>
        public IEnumerable<PointCloud> GetPointClouds(IEnumerable<byte[]> scansInternalUuids, int simplifyDivider,
            CancellationToken cancellationToken)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            
            // Turns the cloud about Z by the compass heading; skipped unless the reading is
            // Accurate, and a ResourceMissingError means no compass data and leaves the transform
            // unchanged.
            void CalculateRotation(Rtc360_Uuid setupId, PointCloud pointCloud)
            {
                try
                {
                    var compassMeasurement = dataManipulation.GetCompassMeasurement(setupId);
                    if (compassMeasurement.accuracy != Rtc360_MeasurementAccuracy.Accurate)
                    {
                        return;
                    }
                    // The transpose of a pure rotation is its inverse, so this is a rotation by
                    // minus (angle + pi/2), applied before the existing transform.
                    var rotationMatrix = Matrix4x4.Transpose(Matrix4x4.CreateRotationZ((float)(compassMeasurement.angleInRadians + Math.PI / 2)));
                    pointCloud.Transformation = rotationMatrix * pointCloud.Transformation;
                }
                catch (Definitions.Exceptions.SolbeRioException exception) when (exception.Type == Definitions.Types.SolbeRioExceptionType.ResourceMissingError)
                {

                }
            }

            using var cancellation = new DllImports.Cancellation();
            cancellationToken.Register(cancellation.Dispose);

            new DllImports.ThreadPool(cancellation, Math.Min(Environment.ProcessorCount, 4));

            cancellationToken.ThrowIfCancellationRequested();

            var setupIds = scansInternalUuids.ToArray();
            var pointClouds = new PointCloud[setupIds.Length];
            for (var i = 0; i < setupIds.Length; i++)
            {
                var setupId = setupIds[i];
                var currentSetupId = new Rtc360_Uuid { bytes = setupId };
                using var cubemap = dataManipulation.GetPointsCubemap(currentSetupId);
                cancellationToken.ThrowIfCancellationRequested();
                var setupPointClouds = cubemap.GetPointClouds(simplifyDivider).ToArray();
                cancellationToken.ThrowIfCancellationRequested();
                // The cubemap's per-face clouds are flattened into one cloud per scan, coordinates
                // and colours kept in matching order.
                pointClouds[i] = new PointCloud(setupPointClouds.SelectMany(x => x.Coordinates).ToArray(),
                    setupPointClouds.SelectMany(x => x.Colors).ToArray());
                if (i == 0)
                {
                    // The first scan's frame is its tilt matrix, converted element-wise from the
                    // native values to float.
                    pointClouds[i].Transformation =
                        MatrixHelper.ToMatrix4x4(
                            Array.ConvertAll(dataManipulation.GetTiltMatrix(currentSetupId).elements,
                                Convert.ToSingle));
                    CalculateRotation(currentSetupId, pointClouds[i]);
                    cancellationToken.ThrowIfCancellationRequested();
                    continue;
                }

                var result = dataManipulation.GetVisResult(currentSetupId);
                // Transforms accumulate along the chain: scan 2 gets T1·D2, scan 3 gets T1·D2·D3,
                // where D is that scan's VIS delta pose.
                pointClouds[i]
                    .Transformation = Matrix4x4.Multiply(
                        pointClouds[i - 1].Transformation,
                        MatrixHelper.ToMatrix4x4(Array.ConvertAll(result.pose.deltaPose.elements, Convert.ToSingle)));
                cancellationToken.ThrowIfCancellationRequested();
            }
            return pointClouds;
        }

        public IEnumerable<ScanItemResponse> GetScans(byte[] projectInternalUuid)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            using var scanIds =
                EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Uuid, Rtc360_UuidEnumeratorHandle>(
                    dataManipulation.GetSetupsInJob(new Rtc360_Uuid
                    {
                        bytes = projectInternalUuid
                    }));
            // Items are materialised so the grouping loop below can look up and modify other
            // items.
            var result =
                scanIds.Select(setupId => GetScan(dataManipulation, setupId)).ToArray();
            foreach (var scanItem in result)
            {
                var currentUuid = new Rtc360_Uuid
                {
                    bytes = scanItem.InternalUuid
                };
                // Scans without a VIS result keep a null Vis.
                if (!dataManipulation.HasVisResult(currentUuid))
                {
                    continue;
                }
                var visResult = dataManipulation.GetVisResult(currentUuid);
                var sourceId = new DllImports.Utf8String(visResult.sourceSetupId).ToString();
                scanItem.Vis = new VisData
                {
                    GroupId = sourceId
                }; 
                // The source is matched by its string id, so a source outside this project's list
                // leaves only this scan's group set.
                var sourceScanItem = result.FirstOrDefault(x => x.Id == sourceId);
                if (sourceScanItem == null) continue;
                // Example in order A, B, C where B's source is A and C's source is B: B gets group
                // A and A is given group A; C then copies B's group, so all three share A.
                if (sourceScanItem.Vis == null)
                {
                    sourceScanItem.Vis = new VisData
                    {
                        GroupId = sourceId,
                    };
                }
                else if (sourceScanItem.Vis != null)
                {
                    scanItem.Vis.GroupId = sourceScanItem.Vis.GroupId;
                }
            }

            return result;
        }
        
        public ScanItemResponse GetActiveScan()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            // The active setup is read without a null check; the thumbnail is skipped for the
            // active scan.
            return GetScan(dataManipulation, measurementWorkflow.GetActiveSetup(), isActiveScan: true);
        }

        public byte[] GetActiveScanId()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            var setupId = measurementWorkflow.GetActiveSetup();
            // A null active-setup uuid is reported as null.
            return new DllImports.Uuid(setupId).IsNull() ? null : setupId.bytes;
        }

        public void DeleteScan(byte[] scanInternalUuid)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            dataManipulation.DeleteSetup(new Rtc360_Uuid { bytes = scanInternalUuid });
            // The deletion only takes effect once committed.
            dataManipulation.CommitTransaction();
        }

        public void RenameScan(byte[] scanInternalUuid, string name)
        {
            using var projectsServiceProxy = AlrinorRtc.Instance.DataManipulationWorkflowProxyFactory.GetProxy();
            var dataManipulation = projectsServiceProxy.Workflow;
            using var nameNative = new DllImports.Utf8String(name);
            dataManipulation.RenameSetup(new Rtc360_Uuid { bytes = scanInternalUuid }, nameNative.Handle);
            dataManipulation.CommitTransaction();
        }

        /// <summary>
        /// Builds a scan item from native setup data; Vis is left null for GetScans to fill.
        /// </summary>
        private ScanItemResponse GetScan(DllImports.DataManipulationWorkflow dataManipulation,
            Rtc360_Uuid id, bool isActiveScan = false)
        {
            using var idString = new DllImports.Utf8String(id);
            using var name = new DllImports.Utf8String(dataManipulation.GetSetupName(id));
            using var description = new DllImports.Utf8String(dataManipulation.GetSetupDescription(id));
            var createdAt = dataManipulation.GetSetupCreationTime(id);
            var updatedAt = dataManipulation.GetSetupModificationTime(id);
            var size = dataManipulation.GetSetupSize(id);
            var scan = new ScanItemResponse
            {
                Id = idString.ToString(),
                InternalUuid = id.bytes,
                Name = name.ToString(),
                Description = description.ToString(),
                Size = size,
                CreatedAt = DateTimeOffset.FromUnixTimeSeconds((long)createdAt),
                UpdatedAt = DateTimeOffset.FromUnixTimeSeconds((long)updatedAt),
            };
            if (!isActiveScan)
            {
                using var thumbnail = new DllImports.Thumbnail(
                    dataManipulation.GetSetupThumbnail(id));
                scan.Thumbnail = thumbnail.GetThumbItem();
            }

            return scan;
        }
    }
}
