using System;
using System.ServiceModel;

namespace SelteDex.Wcf.Interfaces
{
    /// <summary>
    /// Version of the scanner's service interface.
    /// Every operation also has a Begin/End pair with the same parameters: the client channels
    /// call operations through BeginInvoke and EndInvoke, which place arguments and results by
    /// the positions of these two methods. They describe the operation only and are never called.
    /// </summary>
    [ServiceContract]
    public interface ISurphaserVersionReporter
    {
        [OperationContract]
        int InterfaceVersion();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginInterfaceVersion(AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        int EndInterfaceVersion(IAsyncResult result) => throw new NotSupportedException();
    }
}
