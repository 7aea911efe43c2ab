/*
 * Hand-written WCF proxy for the scanner calculator contract. One call returns time, point-count
 * and file-size estimates for a set of scan parameters. The other applies a configuration string
 * and returns scan parameters. Public methods forward to the nested channel, which starts each
 * operation by name and blocks on EndInvoke. A logging behaviour on the endpoint sees every
 * message.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Extensions.Logging;
using SelteDex.Definitions.DataContracts;
using SelteDex.Wcf.Interfaces;

namespace SelteDex.Wcf.Clients
{
    internal class ScannerCalculatorClient : System.ServiceModel.ClientBase<IScannerCalculator>, IScannerCalculator
    {
        public ScannerCalculatorClient(Binding binding, EndpointAddress remoteAddress, ILogger logger) : base(binding,
            remoteAddress) => Endpoint.EndpointBehaviors.Add(new LoggingEndpointBehavior(new LoggingMessageInspector(logger), logger));

        public void GetScanEstimations(ref ScanModeParams _cont, out double aTime, out long aNbPoints, out double aFileSize)
        {
            Channel.GetScanEstimations(ref _cont, out aTime, out aNbPoints, out aFileSize);
        }

        public ScanModeParams SetConfiguration(ScanModeParams _cont, string _cfg)
        {
            return Channel.SetConfiguration(_cont, _cfg);
        }

        protected override IScannerCalculator CreateChannel()
        {
            return new ScannerCalculatorClientChannel(this);
        }

        private class ScannerCalculatorClientChannel
            : ChannelBase<IScannerCalculator>, IScannerCalculator
        {
            public ScannerCalculatorClientChannel(System.ServiceModel.ClientBase<IScannerCalculator> client) : base(
                client)
            {
            }

            public void GetScanEstimations(ref ScanModeParams _cont, out double aTime, out long aNbPoints, out double aFileSize)
            {
                // Slot 0 carries the parameters in; slots 1 to 3 are placeholders for the out
                // values.
                var inValues = new object[] {_cont, null, null, null};
                var result = BeginInvoke("GetScanEstimations", inValues, null, null);
                // EndInvoke writes the returned values into the same array. After it returns,
                // indices 1 to 3 hold the time, point count and file size read below.
                EndInvoke("GetScanEstimations", inValues, result);
                aTime = (double) inValues[1];
                aNbPoints = (long) inValues[2];
                aFileSize = (double) inValues[3];
            }

            public ScanModeParams SetConfiguration(ScanModeParams _cont, string _cfg)
            {
                var inValues = new object[] {_cont, _cfg};
                var result = BeginInvoke("SetConfiguration", inValues, null, null);

                return (ScanModeParams) EndInvoke("SetConfiguration", inValues, result);
            }
        }
    }
}
