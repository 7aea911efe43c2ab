/*
 * Declares the WCF scan contract a client channel uses: GetState and GetScannerID, Stop,
 * CreateCalculator, NewScan and Scan with ScanModeParams, reading the image size, line count and
 * compressed raw lines, a detailed state poll, and setting the scan file name and tilt mode.
 * Because it extends ISurphaserModel, the same contract also carries GetParams and SetParams. Each
 * synchronous operation is followed by its Begin and End methods. These repeat all of its
 * parameters in the same order, with Begin adding callback and asyncState and End adding result,
 * so adding, removing or reordering a parameter means changing all three signatures together.
 */
using System;
using System.ServiceModel;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.Types;

namespace SelteDex.Wcf.Interfaces
{
    /// <summary>
    /// Scan service of the scanner: state, scanning and the image being scanned, with the stored
    /// parameters of ISurphaserModel.
    /// Every operation also has a Begin/End pair with the same parameters: the client channels
    /// call operations through BeginInvoke and EndInvoke, which place arguments and results by
    /// the positions of these two methods. They describe the operation only and are never called.
    /// </summary>
    [ServiceContract]
    public interface ISPCModel : ISurphaserModel
    {
        /// <summary>
        /// GetState returns only the SPCState, while GetStateDetails returns the same type together
        /// with its many out values in one round trip.
        /// </summary>
        [OperationContract]
        SPCState GetState();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetState(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        SPCState EndGetState(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        int GetScannerID();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetScannerID(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        int EndGetScannerID(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        void Stop();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginStop(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        void EndStop(IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// The SPCRectangle array and the pixConverter string go in and a flat double array comes
        /// back. EndConvertPixelsToRegions repeats both inputs ahead of result, so its arguments
        /// line up with the synchronous method by position.
        /// </summary>
        [OperationContract]
        double[] ConvertPixelsToRegions(SPCRectangle[] inr, string pixConverter);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginConvertPixelsToRegions(SPCRectangle[] inr, string pixConverter,
            AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        double[] EndConvertPixelsToRegions(SPCRectangle[] inr, string pixConverter,
            IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        void CreateCalculator();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginCreateCalculator(AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        void EndCreateCalculator(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        void NewScan();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginNewScan(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        void EndNewScan(IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// Scan takes the ScanModeParams and answers with a bool, and EndScan lists _scanPars
        /// before result for the same positional reason.
        /// </summary>
        [OperationContract]
        bool Scan(ScanModeParams _scanPars);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginScan(ScanModeParams _scanPars, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndScan(ScanModeParams _scanPars, IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// There are no inputs and no return value: nlines and closed come back only as outs, and
        /// both Begin and End list those two outs ahead of their own trailing parameters.
        /// </summary>
        [OperationContract]
        void GetImageCurrentNLines(out int nlines, out bool closed);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetImageCurrentNLines(out int nlines, out bool closed, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        void EndGetImageCurrentNLines(out int nlines, out bool closed,
            IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// Returns a bool together with four outs, and the End method keeps NX, NY, idxF and idxB
        /// in this order before result.
        /// </summary>
        [OperationContract]
        bool GetImageSize(out int NX, out int NY, out int idxF, out int idxB);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetImageSize(out int NX, out int NY, out int idxF, out int idxB,
            AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        bool EndGetImageSize(out int NX, out int NY, out int idxF, out int idxB,
            IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// idx1 and idx2 are the only inputs, and xpix comes back as doubles and buf as an array of
        /// byte arrays.
        /// </summary>
        [OperationContract]
        void GetNCompressedRawScanLines(int idx1, int idx2, out double[] xpix, out byte[][] buf);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetNCompressedRawScanLines(int idx1, int idx2, out double[] xpix, out byte[][] buf,
            AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        void EndGetNCompressedRawScanLines(int idx1, int idx2, out double[] xpix, out byte[][] buf,
            IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// Two inputs, pos and oldSessionID, sit among twelve outs, with oldSessionID between _id
        /// and _sessionID. Begin and End keep it at that place, because arguments are matched by
        /// position rather than by name.
        /// </summary>
        [OperationContract]
        SPCState GetStateDetails(long pos, out long newPos, out string logData, out int progress,
            out long paramsTicks, out long imageTicks, out long imageStartedTicks, out long imageUpdateTicks,
            out string _id, string oldSessionID, out string _sessionID,
            out BatteryInfo _bi, out int _scanDelay, out bool _umount);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetStateDetails(long pos, out long newPos, out string logData, out int progress,
            out long paramsTicks, out long imageTicks, out long imageStartedTicks, out long imageUpdateTicks,
            out string _id, string oldSessionID, out string _sessionID, out BatteryInfo _bi,
            out int _scanDelay, out bool _umount, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        /// <summary>
        /// End repeats all fourteen parameters, inputs included, and takes result last.
        /// </summary>
        SPCState EndGetStateDetails(long pos, out long newPos, out string logData, out int progress,
            out long paramsTicks, out long imageTicks, out long imageStartedTicks, out long imageUpdateTicks,
            out string _id, string oldSessionID, out string _sessionID, out BatteryInfo _bi,
            out int _scanDelay, out bool _umount, IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// SetScanFileName and SetTiltMode each take one input and return nothing, and their End
        /// methods repeat that input before result.
        /// </summary>
        [OperationContract]
        void SetScanFileName(string fileName);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetScanFileName(string fileName, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        void EndSetScanFileName(string fileName, IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        void SetTiltMode(int val);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetTiltMode(int val, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        void EndSetTiltMode(int val, IAsyncResult result) => throw new NotSupportedException();
    }
}
