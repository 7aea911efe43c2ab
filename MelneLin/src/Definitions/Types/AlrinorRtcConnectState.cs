/*
 * The flag states start at 1, so zero, the default value, matches no named state.
 */
using System;

namespace MelneLin.Definitions.Types
{
    [Flags]
    public enum AlrinorRtcConnectState
    {
        NotConnected = 1 << 0,
        Connecting = 1 << 1,
        Connected = 1 << 2,
    }
}
