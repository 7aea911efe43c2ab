using System;

namespace MelneLin.Definitions.Types
{
    /// <summary>
    /// Fourteen single-bit flags; combined states are tested with HasFlag or bitwise AND.
    /// </summary>
    [Flags]
    public enum RayScanViewStateType
    {
        BaseSettings = 1 << 0,
        AdvancedSettings = 1 << 1,
        PerformingPreview = 1 << 2,
        PerformingScan = 1 << 3,
        StartingScanProcess = 1 << 4,
        AbortingScanProcess = 1 << 5,
        /// <summary>
        /// Flags such as HasPreview stay set while other activity bits change.
        /// </summary>
        HasPreview = 1 << 6,
        ObservingScanPreview = 1 << 7,
        ScanPreviewZoneSelection = 1 << 8,
        HasSelectedZone = 1 << 9,
        StartingPreviewing = 1 << 10,
        TakingImages = 1 << 11,
        WaitingForImage = 1 << 12,
        /// <summary>
        /// A settings flag cleared with the panels on each main-state transition. The highest bit
        /// is 1 &lt;&lt; 13, i.e. 8192, well inside the int range.
        /// </summary>
        SensitivitySettings = 1 << 13,
    }
}
