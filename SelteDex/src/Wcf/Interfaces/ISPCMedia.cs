using System;
using System.ServiceModel;

namespace SelteDex.Wcf.Interfaces
{
    /// <summary>
    /// Storage media of the scanner.
    /// Every operation also has a Begin/End pair with the same parameters: the client channels
    /// call operations through BeginInvoke and EndInvoke, which place arguments and results by
    /// the positions of these two methods. They describe the operation only and are never called.
    /// </summary>
    [ServiceContract]
    public interface ISPCMedia
    {
        [OperationContract]
        long GetFreeSpace();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetFreeSpace(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        long EndGetFreeSpace(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        bool IsMediaReady();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginIsMediaReady(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        bool EndIsMediaReady(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        bool IsMediaPresent();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginIsMediaPresent(AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndIsMediaPresent(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        long GetTotalSize();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetTotalSize(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        long EndGetTotalSize(IAsyncResult result) => throw new NotSupportedException();
    }
}
