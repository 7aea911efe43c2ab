using System;
using System.ServiceModel;
using SelteDex.Definitions.DataContracts;

namespace SelteDex.Wcf.Interfaces
{
    /// <summary>
    /// Scan estimations and configurations computed by the scanner.
    /// Every operation also has a Begin/End pair with the same parameters: the client channels
    /// call operations through BeginInvoke and EndInvoke, which place arguments and results by
    /// the positions of these two methods. They describe the operation only and are never called.
    /// </summary>
    [ServiceContract]
    public interface IScannerCalculator
    {
        [OperationContract]
        void GetScanEstimations(ref ScanModeParams _cont, out double aTime, out long aNbPoints, out double aFileSize);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetScanEstimations(ref ScanModeParams _cont, out double aTime, out long aNbPoints,
            out double aFileSize, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        void EndGetScanEstimations(ref ScanModeParams _cont, out double aTime, out long aNbPoints,
            out double aFileSize, IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        ScanModeParams SetConfiguration(ScanModeParams _cont, string _cfg);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetConfiguration(ScanModeParams _cont, string _cfg, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        ScanModeParams EndSetConfiguration(ScanModeParams _cont, string _cfg,
            IAsyncResult result) => throw new NotSupportedException();
    }
}
