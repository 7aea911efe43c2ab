namespace SelteDex.Definitions.Requests
{
    /// <summary>
    /// Parameters sent to the device before a scan; keep it in step with SurphaserParamsResponse.
    /// </summary>
    public class SurphaserParamsRequest
    {
        public long TimeStampLastModified { get; set; }
        public bool IsParametersInitialized { get; set; }
        public string ScanFileName { get; set; }
        public string ConverterString { get; set; }
        public ScanModeParamsRequest ScanParams { get; set; }
        public ScanOptionsData SecondaryOptions { get; set; }
        public CameraParamsData CameraOptions { get; set; }
        public double BatteryWarningTime { get; set; }
        public byte[] XmlPrefs { get; set; }
    }
}
