/*
 * Holds one process-wide instance that keeps the logger factory and, once a device is discovered,
 * that device's details, its session, the policy and a proxy factory built on the session. Init
 * must run before Instance is read, and SetDiscoveredDevice must run before the device getters,
 * which throw until then. Clear disposes the session and policy and drops every device field, so
 * those getters throw again until another device is set.
 */
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Responses;
using SolbeRio.DllImports;
using SolbeRio.Helpers;
using Microsoft.Extensions.Logging;

namespace SolbeRio
{
    /// <summary>
    /// Used internally to cache the singletons used by classes in this SDK
    /// </summary>
    public class AlrinorRtc
    {
        private static AlrinorRtc _instance;
        private DiscoveryResponse? _connectedDevice;
        private ThirdPartySystemPolicy? _policy;
        private Session? _session;
        private DataManipulationWorkflowProxyFactory? _dataManipulationWorkflowProxyFactory;

        private AlrinorRtc(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
        }

        public static AlrinorRtc Instance
        {
            // Throws instead of returning null, so a missing Init call fails with a clear message.
            get => _instance ?? throw new SolbeRioException("Call Init() first");
            private set => _instance = value;
        }

        public DiscoveryResponse ConnectedDevice
        {
            get => _connectedDevice ?? throw new SolbeRioException("Call DiscoveryService.Discover() first");
            private set => _connectedDevice = value;
        }

        public static void Init(ILoggerFactory loggerFactory)
        {
            // A second Init call is ignored, so the logger factory from the first call is kept.
            if (_instance != null)
            {
                return;
            }

            Instance = new AlrinorRtc(loggerFactory);
        }

        public void Clear()
        {
            // The session and policy are disposed before their references are dropped, while the
            // device details and proxy factory are only set to null.
            _session?.Dispose();
            _session = null;
            _policy?.Dispose();
            _policy = null;
            _connectedDevice = null;
            _dataManipulationWorkflowProxyFactory = null;
        }

        internal ILoggerFactory LoggerFactory { get; }

        internal ThirdPartySystemPolicy Policy
        {
            get => _policy ?? throw new SolbeRioException("Discover device via DiscoveryService or call SetDiscoveredDevice() first");
            private set => _policy = value;
        }

        internal Session Session
        {
            get => _session ?? throw new SolbeRioException("Discover device via DiscoveryService or call SetDiscoveredDevice() first");
            private set => _session = value;
        }

        internal DataManipulationWorkflowProxyFactory DataManipulationWorkflowProxyFactory
        {
            get => _dataManipulationWorkflowProxyFactory ?? throw new SolbeRioException("Discover device via DiscoveryService or call SetDiscoveredDevice() first");
            private set => _dataManipulationWorkflowProxyFactory = value;
        }

        /// <summary>
        /// Called when the discovery service has discovered a deivce on the network
        /// </summary>
        /// <param name="policy">A policy allowing devices to connect</param>
        /// <param name="discoveryResponse">The discovered device details</param>
        internal void SetDiscoveredDevice(ThirdPartySystemPolicy policy, DiscoveryResponse discoveryResponse)
        {
            // The new session is built before the old one is disposed, so if its constructor
            // throws, the existing state stays as it was.
            var session = new Session(discoveryResponse.Address);
            _session?.Dispose();
            // Passing the same policy object again must not dispose it, because it is stored again
            // below.
            if (!ReferenceEquals(_policy, policy))
            {
                _policy?.Dispose();
            }
            Session = session;
            Policy = policy;
            ConnectedDevice = discoveryResponse;
            // _session already holds the new session here, set through the Session property above.
            DataManipulationWorkflowProxyFactory = new DataManipulationWorkflowProxyFactory(_session);
        }
    }
}
