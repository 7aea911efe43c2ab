/*
 * Gathers the GetStateDetails outputs into named properties: each out parameter has a matching
 * property, and State holds the call's return value. It has no member for the oldSessionID input.
 */
using SelteDex.Definitions.Types;

namespace SelteDex.Definitions.Responses
{
    public class StateDetailsResponse
    {
        public long NewPos { get; set; }
        public string LogData { get; set; }
        public int Progress { get; set; }
        public long ParamsTicks { get; set; }
        public long ImageTicks { get; set; }
        public long ImageStartedTicks { get; set; }
        public long ImageUpdateTicks { get; set; }
        public string Id { get; set; }
        public string SessionId { get; set; }
        public BatteryInfoData BatteryInfo { get; set; }
        public int ScanDelay { get; set; }
        public bool IsUmount { get; set; }
        public SPCState State { get; set; }
    }
}
