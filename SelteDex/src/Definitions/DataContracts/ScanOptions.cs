/*
 * Carries the secondary scan options through DataContractSerializer and is nested in
 * SurphaserParams as SecondaryOptions. ScanOptionsData holds the same fourteen values, with its
 * twelve flags under Is-prefixed names, so an option added or renamed here has a counterpart to
 * change there.
 */
using System.Runtime.Serialization;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Secondary scan options, as sent on the wire.
    /// </summary>
    [DataContract]
    public class ScanOptions
    {
        /// <summary>
        /// The two calibration types are the only strings; every other option is a flag.
        /// </summary>
        [DataMember]
        public string CalibrationType { get; set; }

        [DataMember]
        public string PreviewCalibrationType { get; set; }

        [DataMember]
        public bool DeletePreview { get; set; }

        [DataMember]
        public bool DetailedLog { get; set; }

        [DataMember]
        public bool FansOn { get; set; }

        [DataMember]
        public bool InsertDate { get; set; }

        [DataMember]
        public bool MirrorDown { get; set; }

        [DataMember]
        public bool PanCur { get; set; }

        [DataMember]
        public bool PanRet { get; set; }

        [DataMember]
        public bool SoundOn { get; set; }

        [DataMember]
        public bool ForceFindZero { get; set; }

        [DataMember]
        public bool IgnoreCameraError { get; set; }

        [DataMember]
        public bool PreviewAutoExport { get; set; }

        [DataMember]
        public bool ScanDelayOn { get; set; }
    }
}
