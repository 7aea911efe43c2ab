/*
 * Drives a scan on the device through the measurement workflow of the shared session. Every method
 * creates and disposes its own workflow wrapper, so calls carry no state between them: Scan starts
 * a measurement into the given job, Stop ends it, and GetState and GetProgress poll it.
 * GetEstimation asks for the duration a measurement with the given options would take.
 */
using System;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports.Enums;
using SolbeRio.DllImports.Structs;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    public class ScanService : IScanService
    {
        public void Scan(ScanRequest request)
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            var jobId =
                new Rtc360_Uuid
                {
                    bytes = request.JobInternalUuid
                };
            // Request enums and flags are cast straight to the native parameter struct, so their
            // numeric values must match the native ones.
            measurementWorkflow.Start(new Rtc360_MeasurementParameters
            {
                activeJob = jobId,
                resolution = (Rtc360_ScanResolution)request.Resolution,
                enableImaging = request.IsCapturingImages,
                enableVis = request.IsVisualTracking,
                enableDoubleScan = request.IsDoubleScanning,
                setupName = new DllImports.Utf8String(request.ScanName).Handle
            });
        }

        public void Stop()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            measurementWorkflow.Stop();
        }

        public TimeSpan GetEstimation(GetEstimationRequest estimationRequest)
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            // No job or setup name is set here, since only the measurement options affect the
            // estimate.
            var result = measurementWorkflow.GetEstimatedDuration(new Rtc360_MeasurementParameters
            {
                resolution = (Rtc360_ScanResolution)estimationRequest.Resolution,
                enableImaging = estimationRequest.IsCapturingImages,
                enableVis = estimationRequest.IsVisualTracking,
                enableDoubleScan = estimationRequest.IsDoubleScanning
            });
            // The native estimate is in seconds, e.g. 90 becomes a 1 min 30 s TimeSpan.
            return TimeSpan.FromSeconds((double)result);
        }

        public ScanningState GetState()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            // The native state value is cast directly to ScanningState.
            return (ScanningState)measurementWorkflow.GetMeasurementState();
        }

        public double GetProgress()
        {
            using var measurementWorkflow = new DllImports.MeasurementWorkflow(AlrinorRtc.Instance.Session);
            return measurementWorkflow.GetProgress();
        }
    }
}
