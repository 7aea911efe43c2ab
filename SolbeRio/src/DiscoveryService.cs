using System;
using System.Collections.Generic;
using SolbeRio.Definitions.Responses;
using SolbeRio.DllImports;
using SolbeRio.DllImports.Structs;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    public class DiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// Set only after a device is stored in AlrinorRtc, so a failed discovery leaves this false
        /// and the next call retries.
        /// </summary>
        private bool _isDiscovered;

        /// <summary>
        /// Discover the scanner device and establish connection. On successful connection AlrinorRtc.ConnectedDevice is set to the connected device
        /// </summary>
        /// <exception cref="Definitions.Exceptions.SolbeRioException">Thrown when unable to discover a device or if a unknown error occurred</exception>
        /// <returns>A response containing the connected devices details</returns>
        public DiscoveryResponse Discover()
        {
            // Declared outside the try so the catch can dispose a policy that was created before
            // discovery or registration failed.
            ThirdPartySystemPolicy policy = null;
            try
            {
                if (_isDiscovered)
                {
                    return AlrinorRtc.Instance.ConnectedDevice;
                }

                policy = new ThirdPartySystemPolicy();
                var discovery = new Discovery();
                // Discovery waits up to 1000 (the unit is set by SimpleDiscovery); the enumerator
                // is disposed when the method exits, after the first device has been copied out.
                using var enumerator = discovery.SimpleDiscovery(1000);

                var discoveryResponse = GetDiscoveredDevice(enumerator);
                AlrinorRtc.Instance.SetDiscoveredDevice(policy, discoveryResponse);
                _isDiscovered = true;
            }
            catch
            {
                // Once SetDiscoveredDevice has succeeded, AlrinorRtc owns the policy and disposes it
                // in its own Clear.
                policy?.Dispose();
                throw;
            }

            return AlrinorRtc.Instance.ConnectedDevice;
        }

        /// <summary>
        /// Use to release the hardware device from this application externally.
        /// </summary>
        public void Clear()
        {
            if (!_isDiscovered)
            {
                return;
            }

            // Only resets the flag so the next Discover runs again; the session and policy held by
            // AlrinorRtc stay until AlrinorRtc.Clear is called.
            _isDiscovered = false;
        }

        /// <summary>
        /// Extracts the discovered device from the enumerator
        /// </summary>
        /// <param name="enumerator">Enumerator of the network discovery, containing discovered devices</param>
        /// <returns>The first device discovered on the network</returns>
        /// <exception cref="Definitions.Exceptions.SolbeRioException">Thrown when no device is discovered</exception>
        private static DiscoveryResponse GetDiscoveredDevice(IEnumerator<Rtc360_Device> enumerator)
        {
            // let's not support multiple devices, deal with just the first
            if (!enumerator.MoveNext())
            {
                // An empty enumeration means no scanner answered within the discovery timeout.
                throw new Definitions.Exceptions.SolbeRioException(Definitions.Types.SolbeRioExceptionType.DeviceNotFound);
            }

            Rtc360_Device rtc360Device = enumerator.Current;
            return new DiscoveryResponse
            {
                Address = rtc360Device.address,
                FirmwareVersion = rtc360Device.version.ToString(),
                Name = rtc360Device.name,
                Port = rtc360Device.port,
                Serial = rtc360Device.serial,
                Type = rtc360Device.type
            };
        }
    }
}
