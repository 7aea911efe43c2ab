/*
 * Messenger message announcing a new scan. It carries the ScanRequest and a time estimate, both
 * fixed at construction.
 */
using System;
using SolbeRio.Definitions.Requests;
using MvvmCross.Plugin.Messenger;

namespace MelneLin.Definitions.Messages
{
    public class RtcNewScanMessage : MvxMessage
    {
        public RtcNewScanMessage(object sender, ScanRequest scanRequest, TimeSpan estimation) : base(sender)
        {
            ScanRequest = scanRequest;
            Estimation = estimation;
        }

        public ScanRequest ScanRequest { get; }
        public TimeSpan Estimation { get; }
    }
}
