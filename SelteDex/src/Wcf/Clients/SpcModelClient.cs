/*
 * A WCF client for the ISPCModel service that also satisfies ISurphaserModel. Each public method
 * forwards to Channel. On first use, ClientBase builds Channel through the overridden
 * CreateChannel, which returns the nested SpcModelClientChannel. That channel packs arguments into
 * object arrays, invokes the operation by its name through ChannelBase, and then blocks in
 * EndInvoke, so every call is synchronous. Out values are read back from the arrays after
 * EndInvoke returns. A logging behaviour attached in the constructor routes every message through
 * a LoggingMessageInspector.
 */
using Microsoft.Extensions.Logging;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.Types;
using SelteDex.Wcf.Interfaces;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SelteDex.Wcf.Clients
{
    internal class SpcModelClient : ClientBase<ISPCModel>, ISPCModel, ISurphaserModel
    {
        public SpcModelClient(Binding binding, EndpointAddress remoteAddress, ILogger logger)
            : base(binding, remoteAddress)
        {
            // The behaviour is added before any call opens the channel factory. Endpoint
            // behaviours are applied when the factory opens, so adding one after the first call
            // would not affect the open channel.
            Endpoint.EndpointBehaviors.Add(new LoggingEndpointBehavior(new LoggingMessageInspector(logger), logger));
        }

        public SPCState GetState()
        {
            // Reading Channel the first time calls CreateChannel below, so later calls reuse the
            // same SpcModelClientChannel.
            return Channel.GetState();
        }
        public int GetScannerID()
        {
            return Channel.GetScannerID();
        }
        public void Stop()
        {
            Channel.Stop();
        }
        public double[] ConvertPixelsToRegions(SPCRectangle[] inr, string pixConverter)
        {
            return Channel.ConvertPixelsToRegions(inr, pixConverter);
        }

        public void CreateCalculator()
        {
            Channel.CreateCalculator();
        }

        public void NewScan()
        {
            Channel.NewScan();
        }

        public bool Scan(ScanModeParams _scanPars)
        {
            return Channel.Scan(_scanPars);
        }


        /// <summary>
        /// Both outputs are assigned only after the round trip finishes. A transport or service
        /// error surfaces as an exception, and no values are set.
        /// </summary>
        public void GetImageCurrentNLines(out int nlines, out bool closed)
        {
            Channel.GetImageCurrentNLines(out nlines, out closed);
        }

        public bool GetImageSize(out int NX, out int NY, out int idxF, out int idxB)
        {
            return Channel.GetImageSize(out NX, out NY, out idxF, out idxB);
        }

        public void GetNCompressedRawScanLines(int idx1, int idx2, out double[] xpix, out byte[][] buf)
        {
            Channel.GetNCompressedRawScanLines(idx1, idx2, out xpix, out buf);
        }

        public SurphaserParams GetParams()
        {
            return Channel.GetParams();
        }
       

        /// <summary>
        /// Only pos and oldSessionID go to the service. The other twelve arguments are outputs that
        /// the channel fills and passes through unchanged.
        /// </summary>
        public SPCState GetStateDetails(long pos, out long newPos, out string logData, out int progress,
            out long paramsTicks, out long imageTicks, out long imageStartedTicks, out long imageUpdateTicks,
            out string _id, string oldSessionID, out string _sessionID,
            out BatteryInfo _bi, out int _scanDelay, out bool _umount)
        {
            return Channel.GetStateDetails(pos, out newPos, out logData, out progress, out paramsTicks, out imageTicks, out imageStartedTicks,
                out imageUpdateTicks, out _id, oldSessionID, out _sessionID, out _bi, out _scanDelay, out _umount);
        }
        public void SetParams(SurphaserParams surphaserParams, string _id, out long savedTimeStamp)
        {
            Channel.SetParams(surphaserParams, _id, out savedTimeStamp);
        }

        public void SetScanFileName(string fileName)
        {
            Channel.SetScanFileName(fileName);
        }

        public void SetTiltMode(int val)
        {
            Channel.SetTiltMode(val);
        }

        /// <summary>
        /// ClientBase calls this lazily, so the hand-written channel below handles every operation
        /// instead of a generated proxy.
        /// </summary>
        protected override ISPCModel CreateChannel()
        {
            return new SpcModelClientChannel(this);
        }

        /// <summary>
        /// Each method builds an array with one slot per operation parameter, in declaration order,
        /// and fills only the input slots. It calls BeginInvoke with no callback or state, then
        /// calls EndInvoke at once, which waits for the reply and writes the output slots.
        /// </summary>
        private class SpcModelClientChannel : ChannelBase<ISPCModel>, ISPCModel, ISurphaserModel
        {
            public SpcModelClientChannel(ClientBase<ISPCModel> client) : base(client)
            {

            }

            public double[] ConvertPixelsToRegions(SPCRectangle[] inr, string pixConverter)
            {
                // Slot positions must match the operation's parameter order, because ChannelBase
                // maps array positions to parameters, not names.
                object[] _args = new object[2];
                _args[0] = inr;
                _args[1] = pixConverter;
                var _result = base.BeginInvoke("ConvertPixelsToRegions", _args, null, null);
                return ((double[])(base.EndInvoke("ConvertPixelsToRegions", _args, _result)));
            }

            public void CreateCalculator()
            {
                // Parameterless operations pass an empty array. The result comes only from
                // EndInvoke's return value.
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("CreateCalculator", _args, null, null);
                base.EndInvoke("CreateCalculator", _args, _result);
            }

            public void GetImageCurrentNLines(out int nlines, out bool closed)
            {
                // Both slots start null and are pure outputs. EndInvoke fills them, and they are
                // then unboxed to int and bool.
                object[] _args = new object[2];
                var _result = base.BeginInvoke("GetImageCurrentNLines", _args, null, null);
                base.EndInvoke("GetImageCurrentNLines", _args, _result);
                nlines = ((int)(_args[0]));
                closed = ((bool)(_args[1]));
            }

            public bool GetImageSize(out int NX, out int NY, out int idxF, out int idxB)
            {
                // All four slots are outputs read after EndInvoke. The bool result comes from
                // EndInvoke's return value, not from the array.
                object[] _args = new object[4];
                var _result = base.BeginInvoke("GetImageSize", _args, null, null);
                var _returnValue = (bool)base.EndInvoke("GetImageSize", _args, _result);
                NX = ((int)(_args[0]));
                NY = ((int)(_args[1]));
                idxF = ((int)(_args[2]));
                idxB = ((int)(_args[3]));
                return _returnValue;
            }

            public void GetNCompressedRawScanLines(int idx1, int idx2, out double[] xpix, out byte[][] buf)
            {
                // Slots 0 and 1 carry the two indices, and slots 2 and 3 receive the outputs,
                // matching the parameter order.
                object[] _args = new object[4];
                _args[0] = idx1;
                _args[1] = idx2;
                var _result = base.BeginInvoke("GetNCompressedRawScanLines", _args, null, null);
                base.EndInvoke("GetNCompressedRawScanLines", _args, _result);
                // Both outputs are reference types, so a null slot simply yields a null array.
                xpix = ((double[])(_args[2]));
                buf = ((byte[][])(_args[3]));
            }

            public SurphaserParams GetParams()
            {
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("GetParams", _args, null, null);
                return ((SurphaserParams)(base.EndInvoke("GetParams", _args, _result)));
            }

            public SPCState GetState()
            {
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("GetState", _args, null, null);
                return ((SPCState)(base.EndInvoke("GetState", _args, _result)));
            }

            public SPCState GetStateDetails(long pos, out long newPos, out string logData, out int progress,
                out long paramsTicks, out long imageTicks, out long imageStartedTicks, out long imageUpdateTicks, out string _id,
                string oldSessionID, out string _sessionID, out BatteryInfo _bi, out int _scanDelay, out bool _umount)
            {
                // Inputs and outputs use separate 14-slot arrays so the indices line up with the
                // full parameter list. The inputs sit at 0 (pos) and 9 (oldSessionID), and the
                // outputs land in _outArgs at the other twelve positions. Slots 0 and 9 of
                // _outArgs are never read.
                object[] _args = new object[14];
                object[] _outArgs = new object[14];
                _args[0] = pos;
                _args[9] = oldSessionID;
                var _result = base.BeginInvoke("GetStateDetails", _args, null, null);
                var _returnValue = ((SPCState)(base.EndInvoke("GetStateDetails", _outArgs, _result)));
                // Value-type outputs are null-checked before unboxing, so an unfilled slot gives a
                // default instead of an exception. For example, if slot 3 comes back null,
                // progress is 0.
                newPos = _outArgs[1] == null ? 0 : ((long)(_outArgs[1]));
                logData = ((string)(_outArgs[2]));
                progress = _outArgs[3] == null ? 0 : ((int)(_outArgs[3]));
                paramsTicks = _outArgs[4] == null ? 0 : ((long)(_outArgs[4]));
                imageTicks = _outArgs[5] == null ? 0 : ((long)(_outArgs[5]));
                imageStartedTicks = _outArgs[6] == null ? 0 : ((long)(_outArgs[6]));
                imageUpdateTicks = _outArgs[7] == null ? 0 : ((long)(_outArgs[7]));
                // Reference-type outputs are cast directly, so a null slot leaves _id, _sessionID
                // or _bi null.
                _id = ((string)(_outArgs[8]));
                _sessionID = ((string)(_outArgs[10]));
                _bi = ((BatteryInfo)(_outArgs[11]));
                _scanDelay = _outArgs[12] == null ? 0 : ((int)(_outArgs[12]));
                // A missing slot 13 makes _umount false.
                _umount = _outArgs[13] != null && ((bool)(_outArgs[13]));
                return _returnValue;
            }

            public int GetScannerID()
            {
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("GetScannerID", _args, null, null);
                return ((int)(base.EndInvoke("GetScannerID", _args, _result)));
            }

            public void NewScan()
            {
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("NewScan", _args, null, null);
                base.EndInvoke("NewScan", _args, _result);
            }

            public void SetParams(SurphaserParams surphaserParams, string _id, out long savedTimeStamp)
            {
                // Slots 0 and 1 are the inputs, and slot 2 is left empty to receive the saved
                // timestamp.
                object[] _args = new object[3];
                _args[0] = surphaserParams;
                _args[1] = _id;
                var _result = base.BeginInvoke("SetParams", _args, null, null);
                base.EndInvoke("SetParams", _args, _result);
                // The timestamp defaults to 0 and is replaced only when slot 2 was filled.
                savedTimeStamp = 0;
                if ((_args[2] != null))
                {
                    savedTimeStamp = ((long)(_args[2]));
                }
            }

            public void SetScanFileName(string fileName)
            {
                object[] _args = new object[1];
                _args[0] = fileName;
                var _result = base.BeginInvoke("SetScanFileName", _args, null, null);
                base.EndInvoke("SetScanFileName", _args, _result);
            }

            public void SetTiltMode(int val)
            {
                object[] _args = new object[1];
                _args[0] = val;
                var _result = base.BeginInvoke("SetTiltMode", _args, null, null);
                base.EndInvoke("SetTiltMode", _args, _result);
            }

            public bool Scan(ScanModeParams _scanPars)
            {
                // The output array is passed to EndInvoke only because the call needs one. Scan
                // has no out parameters, so its contents are never read.
                object[] _args = new object[1];
                object[] _outArgs = new object[1];
                _args[0] = _scanPars;
                var _result = base.BeginInvoke("Scan", _args, null, null);
                // The result is EndInvoke's return value cast to bool.
                object _returnValue = (bool)base.EndInvoke("Scan", _outArgs, _result);
                return (bool)_returnValue;
            }

            public void Stop()
            {
                // Stop follows the same pattern with an empty argument array. Any fault raised by
                // the service surfaces from EndInvoke.
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("Stop", _args, null, null);
                base.EndInvoke("Stop", _args, _result);
            }
        }
    }
}
