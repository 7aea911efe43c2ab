namespace SolbeRio.Definitions.Types
{
    /// <summary>
    /// The scanner notifications the app acts on; every other native code is Other.
    /// </summary>
    public enum NotificationCode
    {
        Other,
        NoBattery,
        NotEnoughDiskSpace,
        ScanFinished
    }
}
