/*
 * Starts an HttpListener on a free loopback port and answers each SOAP request with an envelope
 * whose body depends on the operation named in SOAPAction. The generated SpcModelClient and
 * MaintenanceOperationsClient are then driven against this endpoint. The serving loop keeps the
 * last request body in _lastRequest, which the tests search for argument elements, while the
 * canned replies fill the clients' return values and out parameters. Dispose closes the listener.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.HttpBindings;
using SelteDex.Definitions.Types;
using SelteDex.Wcf.Clients;
using Xunit;

namespace SelteDex.Tests
{
    /// <summary>
    /// Runs the clients against a loopback SOAP 1.1 endpoint that answers each operation with a
    /// fixed reply body, so argument and result slots are checked against the contracts.
    /// </summary>
    public sealed class WcfClientTests : IDisposable
    {
        /// <summary>
        /// Declares the prefix a for the data-contract namespace; reply bodies use it for nested
        /// contract members such as the battery gauge.
        /// </summary>
        private const string DataContracts = "xmlns:a=\"http://schemas.datacontract.org/2004/07/SelteDex.Definitions.DataContracts\"";
        private readonly HttpListener _listener = new HttpListener();
        private readonly EndpointAddress _address;
        /// <summary>
        /// Written by the serving task and read by the test after the client call returns; only the
        /// most recent request is kept.
        /// </summary>
        private string _lastRequest;

        public WcfClientTests()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped at once so
            // that HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _address = new EndpointAddress($"http://127.0.0.1:{port}/");
            // The serving loop runs in the background and is never awaited.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                _lastRequest = new StreamReader(context.Request.InputStream).ReadToEnd();
                // The operation name is the last path segment of the SOAPAction header after its
                // quotes are removed.
                var operation = context.Request.Headers["SOAPAction"].Trim('"').Split('/').Last();
                // Operations not listed get an empty body, so the client receives a response
                // element with no children.
                var body = operation switch
                {
                    "GetStateDetails" => "<GetStateDetailsResult>SPC_ST_SCAN_STARTED SPC_ST_TAKING_IMAGES</GetStateDetailsResult>" +
                                         $"<newPos>5</newPos><progress>40</progress><_sessionID>S2</_sessionID><_bi {DataContracts}><a:Gauge>0.5</a:Gauge></_bi><_umount>true</_umount>",
                    "GetFile" => "<GetFileResult>true</GetFileResult><data>AQID</data>",
                    "SetParams" => "<savedTimeStamp>77</savedTimeStamp>",
                    _ => string.Empty
                };
                // The reply element is named after the operation plus Response, in the service's
                // default namespace, inside a SOAP 1.1 envelope.
                var reply = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                    $"<{operation}Response xmlns=\"http://tempuri.org/\">{body}</{operation}Response></s:Body></s:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }
        }

        [Fact]
        public void StateDetailsKeepsSlotsInContractOrder()
        {
            var client = new SpcModelClient(new ExtendedBasicHttpBinding(), _address, NullLogger.Instance);

            // Out values discarded with _ do not appear in the reply; scanDelay is absent as well,
            // so it is asserted as 0.
            var state = client.GetStateDetails(3, out var newPos, out _, out var progress, out _, out _, out _, out _,
                out _, "S1", out var sessionId, out var battery, out var scanDelay, out var umount);

            Assert.Contains("<pos>3</pos><oldSessionID>S1</oldSessionID>", _lastRequest);
            // The result text is two space-separated state names, which the client turns into
            // combined SPCState flags.
            Assert.True(state.HasFlag(SPCState.ScanBusy) && state.HasFlag(SPCState.ISPC_SCANNER_SCANNING));
            Assert.Equal((5L, 40, "S2", 0.5, 0, true), (newPos, progress, sessionId, battery.Gauge, scanDelay, umount));

            // Uses the same listener; the SetParams reply contains only savedTimeStamp.
            client.SetParams(new SurphaserParams(), "id", out var savedTimeStamp);

            Assert.Equal(77, savedTimeStamp);
        }

        [Fact]
        public void GetFileSendsNameAndReturnsData()
        {
            var client = new MaintenanceOperationsClient(new BasicHttpBinding(), _address, NullLogger.Instance);

            // The base64 text of the reply's data element becomes the byte array out parameter.
            var result = client.GetFile(out var data, "scan.jpg");

            Assert.Contains("<fn>scan.jpg</fn>", _lastRequest);
            Assert.True(result);
            Assert.Equal(new byte[] { 1, 2, 3 }, data);
        }

        public void Dispose() => _listener.Close();
    }
}
