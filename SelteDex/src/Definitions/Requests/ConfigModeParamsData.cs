/*
 * Holds per-configuration numbers: a pass count, a name, and three double-valued rates or factors.
 */
namespace SelteDex.Definitions.Requests
{
    public class ConfigModeParamsData
    {
        public int NPass { get; set; }
        public string ConfigName { get; set; }
        public double BytesPerPoint { get; set; }
        public double PointsRate { get; set; }
        public double CompressCf { get; set; }
    }
}
