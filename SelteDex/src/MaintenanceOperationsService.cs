/*
 * Exposes remote maintenance operations as task-returning methods over a WCF SOAP client. These
 * cover time, time zone, software and boot settings, file transfer and file listing. Each method
 * runs the blocking client call on the thread pool inside BaseService.Execute, so every call gets
 * the retry policy and the exception mapping. Where needed, replies are then parsed or mapped with
 * AutoMapper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto.Digests;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Interfaces;
using SelteDex.Wcf.Clients;

namespace SelteDex
{
    public class MaintenanceOperationsService : BaseService, IMaintenanceOperationsService
    {
        private readonly IMapper _mapper;
        private readonly MaintenanceOperationsClient _client;
        /// <summary>
        /// Month, day, hour, minute, year, then seconds after a dot; used both to parse the reply
        /// in GetTimeAsync and to format the value in SetTimeAsync.
        /// </summary>
        private const string TIME_FORMAT = "MMddHHmmyyyy.ss";

        public MaintenanceOperationsService(IMapper mapper, ILogger<MaintenanceOperationsService> logger)
        {
            _mapper = mapper;
            var timeout = TimeSpan.FromSeconds(10);
            // Allows responses up to 16 MiB (16777216 bytes) and lifts reader quotas so large
            // arrays and strings are not rejected. Open, send and close each time out after 10
            // seconds.
            var httpBinding = new BasicHttpBinding
            {
                OpenTimeout = timeout,
                SendTimeout = timeout,
                CloseTimeout = timeout,
                MaxReceivedMessageSize = 16777216,
                ReaderQuotas = {MaxArrayLength = int.MaxValue, MaxStringContentLength = int.MaxValue, MaxBytesPerRead = int.MaxValue}
            };
            // The logger is passed to the client rather than used in this class.
            _client = new MaintenanceOperationsClient(httpBinding, new EndpointAddress("http://192.168.123.1:8080/"), logger);
        }

        public async Task<DateTimeOffset> GetTimeAsync(CancellationToken token)
        {
            // The token only prevents the work from starting if it is cancelled before Task.Run
            // schedules it. A client call already in progress keeps running.
            var response = await Task.Run(() => Execute(() => _client.GetTime()), token);
            // The reply is read as UTC. This runs outside Execute, so a null or mismatched string
            // throws directly instead of being retried or wrapped.
            return DateTimeOffset.ParseExact(response, TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        public async Task<ZoneInfoResponse> GetTimeZoneAsync(CancellationToken token)
        {
            var response = await Task.Run(() => Execute(() => _client.GetZone()), token);
            return _mapper.Map<ZoneInfo, ZoneInfoResponse>(response);
        }

        public Task<bool> SetNewRprAsync(string path, CancellationToken token) =>
            Task.Run(() => Execute(() => _client.NewRpr(path)), token);
        
        public Task<bool> SetNewSoftAsync(string path, CancellationToken token) =>
            Task.Run(() => Execute(() => _client.NewSoft(path + " True")), token);

        public Task<bool> SetNextBootAsync(string sfrSd, CancellationToken token) =>
            Task.Run(() => Execute(() => _client.NextBoot(sfrSd)), token);

        public Task<bool> SetTimeAsync(DateTimeOffset time, CancellationToken token) =>
            Task.Run(() => Execute(() => _client.SetTime(time.UtcDateTime.ToString(TIME_FORMAT, CultureInfo.InvariantCulture))), token);

        public Task<bool> SetTimeZoneAsync(string zonePath, CancellationToken token) =>
            Task.Run(() => Execute(() => _client.SetZone(zonePath)), token);

        public Task<bool> TransferAsync(TransferRequest request, CancellationToken token)
        {
            if (request.Status != Definitions.Types.TransferRequestType.Hash)
            {
                return Task.Run(() => Execute(() => _client.Transfer(request.Data, request.Length, (int)request.Status)), token);
            }
            
            // For a hash request, the client receives the 20-byte RIPEMD-160 digest of all of
            // Data, and request.Length is ignored. The digest is computed before Task.Run, so
            // errors here are neither retried nor wrapped.
            var ripemd160 = new RipeMD160Digest();
            ripemd160.BlockUpdate(request.Data, 0, request.Data.Length);
            var hash = new byte[ripemd160.GetDigestSize()];
            ripemd160.DoFinal(hash, 0);
            return Task.Run(() => Execute(() => _client.Transfer(hash, hash.Length, (int)Definitions.Types.TransferRequestType.Hash)), token);
        }

        public Task<string> GetTransferredFileNameAsync(CancellationToken token)
            => Task.Run(() => Execute(() => _client.TransferedFileName()), token);

        public Task<string> GetVersionAsync(CancellationToken token) => 
            Task.Run(() => Execute(() => _client.GetVersion()), token);

        public Task<IEnumerable<string>> GetFilesListAsync(CancellationToken token) => 
            Task.Run(() => Execute(() =>
            {
                // The listing arrives as one comma-separated string. A null reply yields a null
                // sequence, not an empty one.
                var response = _client.GetFileList("/media/mmc/Scan");
                return response?.Split(",").AsEnumerable();
            }), token);

        public async Task<byte[]> GetFileAsync(string filePath, CancellationToken token)
        {
            // Replaced through the out parameter. The lambda captures this local, so the received
            // array is visible after the await.
            var data = new byte[] { };
            await Task.Run(() => Execute(() => _client.GetFile(out data, filePath)), token);
            return data;
        } 
    }
}
