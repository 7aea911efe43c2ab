/*
 * Declares the scanner's maintenance service contract for WCF. Each operation appears three times:
 * the synchronous method, which names the operation on the wire, and a Begin/End pair marked
 * AsyncPattern that WCF folds into that same operation, so the contract holds one operation per
 * name. The Begin and End bodies are default members that throw, so a class implementing the
 * contract needs only the synchronous methods.
 */
using System;
using System.ServiceModel;
using SelteDex.Definitions.DataContracts;

namespace SelteDex.Wcf.Interfaces
{
    /// <summary>
    /// Maintenance operations of the scanner: clock, time zone, file transfer and updates.
    /// Every operation also has a Begin/End pair with the same parameters: the client channels
    /// call operations through BeginInvoke and EndInvoke, which place arguments and results by
    /// the positions of these two methods. They describe the operation only and are never called.
    /// </summary>
    [ServiceContract]
    public interface IMaintOperations
    {
        /// <summary>
        /// No OperationContract here sets Name, so each method name is the operation name, and
        /// renaming a method changes what the device is asked for.
        /// </summary>
        [OperationContract]
        string GetTime();
        /// <summary>
        /// AsyncPattern pairs BeginGetTime with EndGetTime by their shared suffix; without an End
        /// method of that name, WCF refuses to build the contract.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetTime(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        string EndGetTime(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        ZoneInfo GetZone();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetZone(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        ZoneInfo EndGetZone(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        bool NewRpr(string path);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginNewRpr(string path, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        /// <summary>
        /// Like every End method here, EndNewRpr repeats the operation's input ahead of the
        /// IAsyncResult, so its positions line up with BeginNewRpr.
        /// </summary>
        bool EndNewRpr(string path, IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        bool NewSoft(string path);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginNewSoft(string path, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndNewSoft(string path, IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// WCF uses parameter names as message element names, so the sfrSD spelling here is what
        /// reaches the wire, whatever the callers name it.
        /// </summary>
        [OperationContract]
        bool NextBoot(string sfrSD);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginNextBoot(string sfrSD, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndNextBoot(string sfrSD, IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// The time travels as a string in both directions, as GetTime returns it, and SetTime
        /// answers with a bool.
        /// </summary>
        [OperationContract]
        bool SetTime(string time);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetTime(string time, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndSetTime(string time, IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        bool SetZone(string zpath);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetZone(string zpath, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndSetZone(string zpath, IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// status is the int value of a TransferRequestType, so renumbering that enum changes the
        /// step the device sees.
        /// </summary>
        [OperationContract]
        bool Transfer(byte[] data, long len, int status);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginTransfer(byte[] data, long len, int status, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndTransfer(byte[] data, long len, int status, IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        string TransferedFileName();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginTransferedFileName(AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        string EndTransferedFileName(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract]
        string GetVersion();
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetVersion(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        string EndGetVersion(IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// The whole listing for dir comes back as a single string.
        /// </summary>
        [OperationContract]
        string GetFileList(string dir);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetFileList(string dir, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        string EndGetFileList(string dir, IAsyncResult result) => throw new NotSupportedException();

        /// <summary>
        /// data is an out parameter, so WCF returns it in the reply next to the bool result.
        /// </summary>
        [OperationContract]
        bool GetFile(out byte[] data, string fn);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetFile(out byte[] data, string fn, AsyncCallback callback,
            object asyncState) => throw new NotSupportedException();
        bool EndGetFile(out byte[] data, string fn, IAsyncResult result) => throw new NotSupportedException();
    }
}
