namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// Battery state of the scanner; the percentages are per side.
    /// </summary>
    public class BatteryResponse
    {
        public bool IsPresented { get; set; }
        public bool IsAuthenticated { get; set; }
        public double LowSidePercent { get; set; }
        public double HighSidePercent { get; set; }
    }
}
