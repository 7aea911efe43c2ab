using System;
using System.ServiceModel;
using SelteDex.Definitions.DataContracts;

namespace SelteDex.Wcf.Interfaces
{
    /// <summary>
    /// Scan parameters stored on the scanner.
    /// Every operation also has a Begin/End pair with the same parameters: the client channels
    /// call operations through BeginInvoke and EndInvoke, which place arguments and results by
    /// the positions of these two methods. They describe the operation only and are never called.
    /// </summary>
    [ServiceContract]
    public interface ISurphaserModel
    {
        [OperationContract]
        SurphaserParams GetParams();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetParams(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        SurphaserParams EndGetParams(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        void SetParams(SurphaserParams surphaserParams, string _id, out long savedTimeStamp);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetParams(SurphaserParams surphaserParams, string _id, out long savedTimeStamp,
            AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        void EndSetParams(SurphaserParams surphaserParams, string _id, out long savedTimeStamp,
            IAsyncResult result) => throw new NotSupportedException();
    }
}
