/*
 * Wraps one native data-manipulation workflow handle, obtained from a Session, in managed methods
 * for listing, reading, renaming and deleting jobs and setups, for reading per-setup data such as
 * thumbnails, tilt, compass and cubemaps, and for committing. Each wrapper passes _handle and its
 * arguments to a matching libRay2API.so entry point, then calls the inherited CheckError with its
 * own name before returning the native result unchanged. The constructor is private, and the shown
 * code creates instances only through the nested Proxy. Release hands the handle back to the
 * native library once; later calls do nothing.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
  /// <summary>
  /// Inherits from LibraryInvoker, which receives the logger built in the constructor and supplies
  /// the CheckError and LogError helpers called after the native calls.
  /// </summary>
  internal class DataManipulationWorkflow : LibraryInvoker
  {
    /// <summary>
    /// Created once in the constructor and passed as the first argument to every native call below.
    /// It is readonly, so it keeps the same value even after Release.
    /// </summary>
    private readonly Rtc360_DataManipulationWorkflowHandle _handle;

    /// <summary>
    /// Only Release reads or sets this flag. Its job is to make sure Release hands the handle to
    /// the native library at most once per instance.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// Being private, this constructor can only be called from code inside this class, such as
    /// Proxy. The logger comes from the shared AlrinorRtc instance's LoggerFactory, with this class
    /// as the category.
    /// </summary>
    private DataManipulationWorkflow(Session session) : base(AlrinorRtc.Instance.LoggerFactory
      .CreateLogger<DataManipulationWorkflow>())
    {
      // The session supplies the native handle, and Release later passes this same handle back to
      // the native library.
      _handle = session.CreateDataManipulationWorkflow();
    }

    /// <summary>
    /// Returns whatever Rtc360_Uuid the native call produces for the given mount and job name,
    /// after the error check.
    /// </summary>
    internal Rtc360_Uuid CreateJob(Rtc360_Uuid mountId, Rtc360_Utf8StringHandle jobName)
    {
      var res = Rtc360_DataManipulationWorkflow_CreateJob(_handle, mountId, jobName);
      // The result is stored before CheckError runs, so the error state of this exact call is
      // checked before the value reaches the caller.
      CheckError(nameof(CreateJob));
      return res;
    }

    internal void DeleteJob(Rtc360_Uuid jobId)
    {
      Rtc360_DataManipulationWorkflow_DeleteJob(_handle, jobId);
      CheckError(nameof(DeleteJob));
    }

    /// <summary>
    /// Returns the raw native enumerator handle rather than a managed list, so the caller is the
    /// one who walks it.
    /// </summary>
    internal Rtc360_UuidEnumeratorHandle GetAllJobs()
    {
      var res = Rtc360_DataManipulationWorkflow_GetAllJobs(_handle);
      CheckError(nameof(GetAllJobs));
      return res;
    }

    internal Rtc360_Utf8StringHandle GetJobName(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetJobName(_handle, jobId);
      CheckError(nameof(GetJobName));
      return (res);
    }

    internal Rtc360_Utf8StringHandle GetJobDescription(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetJobDescription(_handle, jobId);
      CheckError(nameof(GetJobDescription));
      return res;
    }

    /// <summary>
    /// The native ulong is returned with no unit conversion; GetJobModificationTime and the setup
    /// time getters work the same way.
    /// </summary>
    internal ulong GetJobCreationTime(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetJobCreationTime(_handle, jobId);
      CheckError(nameof(GetJobCreationTime));
      return res;
    }

    internal ulong GetJobModificationTime(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetJobModificationTime(_handle, jobId);
      CheckError(nameof(GetJobModificationTime));
      return res;
    }

    internal Rtc360_ThumbnailHandle GetJobThumbnail(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetJobThumbnail(_handle, jobId);
      CheckError(nameof(GetJobThumbnail));
      return res;
    }

    /// <summary>
    /// Builds one Cubemap from four separate native cubemap handles for the same setup.
    /// </summary>
    internal Cubemap GetPointsCubemap(Rtc360_Uuid setupId)
    {
      // The handles are fetched in a fixed order (color, intensity, range, validity) and passed to
      // the Cubemap constructor in that same order. Each fetch is followed by a check labelled
      // GetPointsCubemap, so any report names this method rather than the individual channel.
      var color = Rtc360_DataManipulationWorkflow_GetColorLwpo(_handle, setupId);
      LogError(nameof(GetPointsCubemap));
      var intensity = Rtc360_DataManipulationWorkflow_GetIntensityLwpo(_handle, setupId);
      CheckError(nameof(GetPointsCubemap));
      var range = Rtc360_DataManipulationWorkflow_GetRangeLwpo(_handle, setupId);
      CheckError(nameof(GetPointsCubemap));
      var validity = Rtc360_DataManipulationWorkflow_GetValidityLwpo(_handle, setupId);
      CheckError(nameof(GetPointsCubemap));
      return new Cubemap(color, intensity, range, validity);
    }

    /// <summary>
    /// Returns a raw enumerator handle over the setup ids of the given job.
    /// </summary>
    internal Rtc360_UuidEnumeratorHandle GetSetupsInJob(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupsInJob(_handle, jobId);
      CheckError(nameof(GetSetupsInJob));
      return res;
    }

    internal void DeleteSetup(Rtc360_Uuid setupId)
    {
      Rtc360_DataManipulationWorkflow_DeleteSetup(_handle, setupId);
      CheckError(nameof(DeleteSetup));
    }

    /// <summary>
    /// Returns the count as the native int, with no conversion.
    /// </summary>
    internal int GetNumberOfSetupsInJob(Rtc360_Uuid jobId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetNumberOfSetupsInJob(_handle, jobId);
      CheckError(nameof(GetNumberOfSetupsInJob));
      return res;
    }

    internal Rtc360_Utf8StringHandle GetSetupName(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupName(_handle, setupId);
      CheckError(nameof(GetSetupName));
      return res;
    }

    internal Rtc360_Utf8StringHandle GetSetupDescription(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupDescription(_handle, setupId);
      CheckError(nameof(GetSetupDescription));
      return res;
    }

    internal ulong GetSetupCreationTime(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupCreationTime(_handle, setupId);
      CheckError(nameof(GetSetupCreationTime));
      return res;
    }

    internal ulong GetSetupModificationTime(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupModificationTime(_handle, setupId);
      CheckError(nameof(GetSetupModificationTime));
      return res;
    }

    /// <summary>
    /// Unlike the timestamps, the size comes back as a signed long.
    /// </summary>
    internal long GetSetupSize(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupSize(_handle, setupId);
      CheckError(nameof(GetSetupSize));
      return res;
    }

    internal Rtc360_ThumbnailHandle GetSetupThumbnail(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetSetupThumbnail(_handle, setupId);
      CheckError(nameof(GetSetupThumbnail));
      return res;
    }

    /// <summary>
    /// Takes no id: the native call lists mounts for the whole workflow handle.
    /// </summary>
    internal Rtc360_UuidEnumeratorHandle GetAllMounts()
    {
      var res = Rtc360_DataManipulationWorkflow_GetAllMounts(_handle);
      CheckError(nameof(GetAllMounts));
      return res;
    }

    /// <summary>
    /// Takes no id and acts on the workflow handle as a whole.
    /// </summary>
    internal void CommitTransaction()
    {
      Rtc360_DataManipulationWorkflow_CommitTransaction(_handle);
      CheckError(nameof(CommitTransaction));
    }

    /// <summary>
    /// Although named Rename, this forwards to the native SetJobName entry point, and any error is
    /// reported under the name RenameJob.
    /// </summary>
    internal void RenameJob(Rtc360_Uuid jobId, Rtc360_Utf8StringHandle name)
    {
      Rtc360_DataManipulationWorkflow_SetJobName(_handle, jobId, name);
      CheckError(nameof(RenameJob));
    }

    /// <summary>
    /// Forwards to the native SetSetupName entry point, and any error is reported under the name
    /// RenameSetup.
    /// </summary>
    internal void RenameSetup(Rtc360_Uuid setupId, Rtc360_Utf8StringHandle name)
    {
      Rtc360_DataManipulationWorkflow_SetSetupName(_handle, setupId, name);
      CheckError(nameof(RenameSetup));
    }

    internal bool HasVisResult(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_HasVisResult(_handle, setupId);
      CheckError(nameof(HasVisResult));
      return res;
    }

    /// <summary>
    /// The Rtc360_VisResult struct is returned by value, exactly as the native function produced
    /// it.
    /// </summary>
    internal Rtc360_VisResult GetVisResult(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetVisResult(_handle, setupId);
      CheckError(nameof(GetVisResult));
      return res;
    }

    /// <summary>
    /// The affine matrix struct is returned by value, with no change.
    /// </summary>
    internal Rtc360_AffineMatrix GetTiltMatrix(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetTiltMatrix(_handle, setupId);
      CheckError(nameof(GetTiltMatrix));
      return res;
    }

    internal Rtc360_CompassMeasurement GetCompassMeasurement(Rtc360_Uuid setupId)
    {
      var res = Rtc360_DataManipulationWorkflow_GetCompassMeasurement(_handle, setupId);
      CheckError(nameof(GetCompassMeasurement));
      return res;
    }

    /// <summary>
    /// Safe to call more than once: the first call releases the handle, and every later call
    /// returns at once.
    /// </summary>
    internal void Release()
    {
      if (_isDisposed)
      {
        return;
      }

      // The flag is set before the native call. So even if the release or its error check does not
      // finish normally, a repeated call will not pass the same handle to the native library a
      // second time.
      _isDisposed = true;
      Rtc360_DataManipulationWorkflow_Release(_handle);
      CheckError(nameof(Release));
    }

    /// <summary>
    /// Every import below binds to libRay2API.so. ExactSpelling = true makes the runtime look up
    /// each entry point by exactly this name, without trying suffixed character-set variants.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Uuid Rtc360_DataManipulationWorkflow_CreateJob(
      Rtc360_DataManipulationWorkflowHandle instance, Rtc360_Uuid mountId,
      Rtc360_Utf8StringHandle jobName);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DataManipulationWorkflow_DeleteJob(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_UuidEnumeratorHandle
      Rtc360_DataManipulationWorkflow_GetAllJobs(
        Rtc360_DataManipulationWorkflowHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Utf8StringHandle Rtc360_DataManipulationWorkflow_GetJobName(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Utf8StringHandle
      Rtc360_DataManipulationWorkflow_GetJobDescription(
        Rtc360_DataManipulationWorkflowHandle instance,
        Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern ulong Rtc360_DataManipulationWorkflow_GetJobCreationTime(
      Rtc360_DataManipulationWorkflowHandle instance, Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern ulong Rtc360_DataManipulationWorkflow_GetJobModificationTime(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_ThumbnailHandle Rtc360_DataManipulationWorkflow_GetJobThumbnail(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_UuidEnumeratorHandle
      Rtc360_DataManipulationWorkflow_GetSetupsInJob(
        Rtc360_DataManipulationWorkflowHandle instance,
        Rtc360_Uuid jobId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DataManipulationWorkflow_DeleteSetup(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern int Rtc360_DataManipulationWorkflow_GetNumberOfSetupsInJob(
      Rtc360_DataManipulationWorkflowHandle instance, Rtc360_Uuid jobId);

    /// <summary>
    /// The four Lwpo imports each return their own Rtc360_CubemapHandle. GetPointsCubemap calls all
    /// four for a single setup.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_CubemapHandle Rtc360_DataManipulationWorkflow_GetColorLwpo(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_CubemapHandle Rtc360_DataManipulationWorkflow_GetIntensityLwpo(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_CubemapHandle Rtc360_DataManipulationWorkflow_GetRangeLwpo(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_CubemapHandle Rtc360_DataManipulationWorkflow_GetValidityLwpo(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Utf8StringHandle Rtc360_DataManipulationWorkflow_GetSetupName(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Utf8StringHandle
      Rtc360_DataManipulationWorkflow_GetSetupDescription(
        Rtc360_DataManipulationWorkflowHandle instance,
        Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern ulong Rtc360_DataManipulationWorkflow_GetSetupCreationTime(
      Rtc360_DataManipulationWorkflowHandle instance, Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern ulong Rtc360_DataManipulationWorkflow_GetSetupModificationTime(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern long Rtc360_DataManipulationWorkflow_GetSetupSize(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_ThumbnailHandle Rtc360_DataManipulationWorkflow_GetSetupThumbnail(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_UuidEnumeratorHandle Rtc360_DataManipulationWorkflow_GetAllMounts(
      Rtc360_DataManipulationWorkflowHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DataManipulationWorkflow_CommitTransaction(
      Rtc360_DataManipulationWorkflowHandle instance);

    /// <summary>
    /// Within this class it is called only from Release, whose flag keeps it from running twice for
    /// the same instance.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DataManipulationWorkflow_Release(
      Rtc360_DataManipulationWorkflowHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DataManipulationWorkflow_SetJobName(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid jobId, Rtc360_Utf8StringHandle name);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DataManipulationWorkflow_SetSetupName(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId, Rtc360_Utf8StringHandle name);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_CompassMeasurement
      Rtc360_DataManipulationWorkflow_GetCompassMeasurement(
        Rtc360_DataManipulationWorkflowHandle instance,
        Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_AffineMatrix Rtc360_DataManipulationWorkflow_GetTiltMatrix(
      Rtc360_DataManipulationWorkflowHandle instance,
      Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern bool Rtc360_DataManipulationWorkflow_HasVisResult(
      Rtc360_DataManipulationWorkflowHandle instance, Rtc360_Uuid setupId);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_VisResult Rtc360_DataManipulationWorkflow_GetVisResult(
      Rtc360_DataManipulationWorkflowHandle instance, Rtc360_Uuid setupId);

    /// <summary>
    /// Pairs a newly created workflow with a cleanup action supplied by the caller. The workflow is
    /// created in the constructor and exposed through Workflow.
    /// </summary>
    internal class Proxy : IDisposable
    {
      private readonly Action _disposeAction;

      internal Proxy(Session session, Action disposeAction)
      {
        _disposeAction = disposeAction;
        Workflow = new DataManipulationWorkflow(session);
      }

      public DataManipulationWorkflow Workflow { get; }

      /// <summary>
      /// Runs only the supplied action and does not call Workflow.Release itself, so releasing the
      /// native handle is left to that action.
      /// </summary>
      public void Dispose()
      {
        _disposeAction.Invoke();
      }
    }
  }
}
