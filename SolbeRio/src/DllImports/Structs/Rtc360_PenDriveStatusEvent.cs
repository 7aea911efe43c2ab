namespace SolbeRio.DllImports.Structs
{
    #region CallbackEvent
    /// <summary>
    /// A pen-drive event read over Rtc360_Event: the sender, then the new drive status.
    /// </summary>
    internal struct Rtc360_PenDriveStatusEvent
    {
        public Rtc360_SubscriptionHandle sender;
        public Rtc360_PenDriveStatus status;
    }
    #endregion
}
