/*
 * Hand-written WCF proxy for the maintenance contract. The public methods forward to Channel,
 * which ClientBase builds by calling the CreateChannel override, so every call ends up in the
 * nested channel class. There, each method packs its arguments into an object array, starts the
 * operation by name with BeginInvoke and blocks on EndInvoke for the reply. Every call is
 * therefore synchronous. The constructor attaches a logging behaviour to the endpoint, so traffic
 * passes through the message inspector.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Extensions.Logging;
using SelteDex.Definitions.DataContracts;
using SelteDex.Wcf.Interfaces;

namespace SelteDex.Wcf.Clients
{
    internal class MaintenanceOperationsClient : ClientBase<IMaintOperations>, IMaintOperations
    {
        /// <summary>
        /// The behaviour is added in the constructor, before the first Channel access creates the
        /// channel, so it is in place for every call.
        /// </summary>
        public MaintenanceOperationsClient(Binding binding, EndpointAddress remoteAddress, ILogger logger) : base(
            binding,
            remoteAddress) => Endpoint.EndpointBehaviors.Add(new LoggingEndpointBehavior(new LoggingMessageInspector(logger), logger));

        public string GetTime()
        {
            return Channel.GetTime();
        }

        public ZoneInfo GetZone()
        {
            return Channel.GetZone();
        }

        public bool NewRpr(string path)
        {
            return Channel.NewRpr(path);
        }

        public bool NewSoft(string path)
        {
            return Channel.NewSoft(path);
        }

        public bool NextBoot(string sfrSD)
        {
            return Channel.NextBoot(sfrSD);
        }

        public bool SetTime(string time)
        {
            return Channel.SetTime(time);
        }

        public bool SetZone(string zpath)
        {
            return Channel.SetZone(zpath);
        }

        public bool Transfer(byte[] data, long len, int status)
        {
            return Channel.Transfer(data, len, status);
        }

        public string TransferedFileName()
        {
            return Channel.TransferedFileName();
        }

        public string GetVersion()
        {
            return Channel.GetVersion();
        }

        public string GetFileList(string dir)
        {
            return Channel.GetFileList(dir);
        }

        public bool GetFile(out byte[] data, string fn)
        {
            return Channel.GetFile(out data, fn);
        }

        /// <summary>
        /// ClientBase calls this when it needs the channel, and gets the nested class below instead
        /// of a generated proxy.
        /// </summary>
        protected override IMaintOperations CreateChannel()
        {
            return new MaintenanceOperationsClientChannel(this);
        }

        /// <summary>
        /// Each method names its operation as a string that BeginInvoke resolves against the
        /// contract interface. Renaming a contract method means changing the matching string here.
        /// </summary>
        private class MaintenanceOperationsClientChannel
            : ChannelBase<IMaintOperations>, IMaintOperations
        {
            public MaintenanceOperationsClientChannel(ClientBase<IMaintOperations> client) : base(client)
            {
            }

            public string GetTime()
            {
                // Operations without parameters still pass an array. With no out parameters, the
                // same array also serves as EndInvoke's out-argument array.
                var inValues = new object[] { };
                // No callback or state is given, and EndInvoke is called right afterwards on the
                // same thread. The call therefore blocks until the reply arrives or a timeout
                // occurs.
                var result = BeginInvoke("GetTime", inValues, null, null);
                return (string) EndInvoke("GetTime", inValues, result);
            }

            public ZoneInfo GetZone()
            {
                var inValues = new object[] { };
                var result = BeginInvoke("GetZone", inValues, null, null);
                return (ZoneInfo) EndInvoke("GetZone", inValues, result);
            }

            public bool NewRpr(string path)
            {
                var inValues = new object[] {path};
                var result = BeginInvoke("NewRpr", inValues, null, null);
                return (bool) EndInvoke("NewRpr", inValues, result);
            }

            public bool NewSoft(string path)
            {
                var inValues = new object[] {path};
                var result = BeginInvoke("NewSoft", inValues, null, null);
                return (bool) EndInvoke("NewSoft", inValues, result);
            }

            public bool NextBoot(string sfrSD)
            {
                var inValues = new object[] {sfrSD};
                var result = BeginInvoke("NextBoot", inValues, null, null);
                return (bool) EndInvoke("NextBoot", inValues, result);
            }

            public bool SetTime(string time)
            {
                var inValues = new object[] {time};
                var result = BeginInvoke("SetTime", inValues, null, null);
                return (bool) EndInvoke("SetTime", inValues, result);
            }

            public bool SetZone(string zpath)
            {
                var inValues = new object[] {zpath};
                var result = BeginInvoke("SetZone", inValues, null, null);
                return (bool) EndInvoke("SetZone", inValues, result);
            }

            public bool Transfer(byte[] data, long len, int status)
            {
                var inValues = new object[] {data, len, status};
                var result = BeginInvoke("Transfer", inValues, null, null);
                return (bool) EndInvoke("Transfer", inValues, result);
            }

            public string TransferedFileName()
            {
                var inValues = new object[] { };
                var result = BeginInvoke("TransferedFileName", inValues, null, null);
                return (string) EndInvoke("TransferedFileName", inValues, result);
            }

            public string GetVersion()
            {
                var inValues = new object[] { };
                var result = BeginInvoke("GetVersion", inValues, null, null);
                return (string) EndInvoke("GetVersion", inValues, result);
            }

            public string GetFileList(string dir)
            {
                var inValues = new object[] {dir};
                var result = BeginInvoke("GetFileList", inValues, null, null);
                return (string) EndInvoke("GetFileList", inValues, result);
            }

            public bool GetFile(out byte[] data, string fn)
            {
                // The null slot takes the place of the out parameter data among the request
                // arguments; only fn carries a value.
                var inValues = new object[] {null, fn};
                // EndInvoke fills this array with the out values in declaration order, so data
                // arrives at index 0.
                var outValues = new object[2];
                var result = BeginInvoke("GetFile", inValues, null, null);
                var returnValue = (bool) EndInvoke("GetFile", outValues, result);
                // If the slot is null, data is null; casting null to byte[] does not throw.
                data = (byte[]) outValues[0];

                return returnValue;
            }
        }
    }
}
