/*
 * Holds the secondary scan options on the app side as a plain class with no serialization
 * attributes, so nothing here fixes a wire name; SurphaserParamsRequest carries it as
 * SecondaryOptions.
 */
namespace SelteDex.Definitions.Requests
{
    /// <summary>
    /// Secondary scan options sent and read back with the parameters.
    /// </summary>
    public class ScanOptionsData
    {
        public string CalibrationType { get; set; }
        public string PreviewCalibrationType { get; set; }
        /// <summary>
        /// The flags take an Is prefix that the ScanOptions contract lacks, so matching by name
        /// alone does not pair them.
        /// </summary>
        public bool IsDeletePreview { get; set; }
        public bool IsDetailedLog { get; set; }
        public bool IsFansOn { get; set; }
        public bool IsInsertDate { get; set; }
        public bool IsMirrorDown { get; set; }
        public bool IsPanCur { get; set; }
        public bool IsPanRet { get; set; }
        public bool IsSoundOn { get; set; }
        public bool IsForceFindZero { get; set; }
        public bool IsIgnoreCameraError { get; set; }
        public bool IsPreviewAutoExport { get; set; }
        public bool IsScanDelayOn { get; set; }
    }
}
