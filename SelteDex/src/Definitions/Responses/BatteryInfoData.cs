/*
 * Holds one battery reading: availability and use flags, electrical and thermal values, wear,
 * cycle count and a change flag. StateDetailsResponse carries it as its BatteryInfo.
 */
namespace SelteDex.Definitions.Responses
{
    public class BatteryInfoData
    {
        public bool IsAvailable { get; set; }
        public bool IsInUse { get; set; }
        public bool IsCalibrated { get; set; }
        public double TimeToEmpty { get; set; }
        public double Energy { get; set; }
        public double Temperature { get; set; }
        public double Voltage { get; set; }
        public double Current { get; set; }
        public double Gauge { get; set; }
        public double WearOff { get; set; }
        /// <summary>
        /// SerialNumber is the only nullable member. Every other value defaults to false or zero
        /// when it is not set.
        /// </summary>
        public string? SerialNumber { get; set; }
        public int CycleCount { get; set; }
        public bool IsBatteryStateChanged { get; set; }
    }
}
