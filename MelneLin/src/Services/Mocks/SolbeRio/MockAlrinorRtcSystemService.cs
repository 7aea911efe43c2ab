/*
 * Reports a fixed device status. Every call returns a battery that is present and authenticated at
 * 55.66% and 77.88%, and attached, identified memory with 123,000 bytes free and 321,000 used.
 */
using SolbeRio.Definitions.Responses;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    public class MockAlrinorRtcSystemService : ISystemService
    {
        public BatteryResponse GetBatteryStatus()
        {
            return
                new BatteryResponse
                {
                    IsPresented = true,
                    IsAuthenticated = true,
                    HighSidePercent = 55.66,
                    LowSidePercent = 77.88
                };
        }

        public MemoryResponse GetMemoryStatus()
        {
            return
                new MemoryResponse
                {
                    IsAttached = true,
                    IsAlrinorVendorIdentified = true,
                    FreeBytes = 123000,
                    UsedBytes = 321000
                };
        }
    }
}
