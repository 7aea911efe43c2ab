using System;

namespace SelteDex.Definitions.Types
{
    /// <summary>
    /// Scanner state flags returned by GetState and GetStateDetails. The ISPC_SCANNER_* flags are
    /// the scanner's run state; each SPC_ST_* flag that implies a run state holds that flag's bit
    /// as well, so checking the run state needs no list of the statuses behind it. The *Busy
    /// members are names for the statuses the app waits on.
    /// </summary>
    [Flags]
    public enum SPCState
    {
        ISPC_SCANNER_SCANNING = 1 << 0,
        ISPC_SCANNER_ABORTING = 1 << 1,
        ISPC_SCANNER_WAIT_FOR_SAVE = 1 << 2,

        SPC_ST_RES_READY = 1 << 3,
        SPC_ST_SCAN_STARTED = 1 << 4 | ISPC_SCANNER_SCANNING,
        SPC_ST_SCAN_PREVIEW_STARTED = 1 << 5 | ISPC_SCANNER_SCANNING,
        SPC_ST_TAKING_IMAGES = 1 << 6,
        SPC_ST_SCAN_PREVIEW_TAKING_IMAGES = 1 << 7,
        SPC_ST_SCAN_POWERING_OFF = 1 << 8 | ISPC_SCANNER_ABORTING,
        SPC_ST_SCAN_CAPTURE_FINISHED = 1 << 9 | ISPC_SCANNER_WAIT_FOR_SAVE,
        SPC_ST_SCAN_PREVIEW_CAPTURE_FINISHED = 1 << 10 | ISPC_SCANNER_WAIT_FOR_SAVE,
        SPC_ST_SCAN_ERROR = 1 << 11,
        SPC_ST_SCAN_PREVIEW_ERROR = 1 << 12,
        SPC_ST_SCAN_PREVIEW_GPS_ERROR = 1 << 13,
        SPC_ST_SCAN_PREVIEW_IMU_ERROR = 1 << 14,
        SPC_ST_SCAN_PREVIEW_OUT_OF_USER_RANGE = 1 << 15,

        /// <summary>
        /// A preview is running.
        /// </summary>
        PreviewBusy = SPC_ST_SCAN_PREVIEW_STARTED,

        /// <summary>
        /// A full scan is running.
        /// </summary>
        ScanBusy = SPC_ST_SCAN_STARTED,

        /// <summary>
        /// The scanner is stopping after a stop command and takes no other command until done.
        /// </summary>
        WaitingCommandBusy = SPC_ST_SCAN_POWERING_OFF
    }
}
