/*
 * Groups the connect, send and receive timeouts as three 64-bit unsigned values.
 */
using System.Diagnostics.CodeAnalysis;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_SocketTimeout
    {
        public ulong connectTimeout;
        public ulong sendTimeout;
        public ulong receiveTimeout;
    }
}
