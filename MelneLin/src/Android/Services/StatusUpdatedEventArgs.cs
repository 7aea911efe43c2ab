using System;
using Android.App;
using Android.Content;

namespace MelneLin.Android.Services
{
    /// <summary>
    /// An activity result: the request it answers, its status and its data.
    /// </summary>
    public class StatusUpdatedEventArgs : EventArgs
    {
        public StatusUpdatedEventArgs(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }

        public Result ResultCode { get; }

        public Intent Data { get; }
    }
}
