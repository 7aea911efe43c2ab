namespace SelteDex.Definitions.Types
{
    /// <summary>
    /// Step of a file transfer, sent to the device as its int value: the file name opens the
    /// transfer, the file bytes follow, and the last step sends the digest of the bytes to check
    /// them. The calibration and software updates name the same three steps differently, so the
    /// names of one step share its value.
    /// </summary>
    public enum TransferRequestType
    {
        New = 0,
        Initialized = New,

        InProgress = 1,
        Upload = InProgress,

        /// <summary>
        /// TransferAsync replaces the data by its RIPEMD-160 digest.
        /// </summary>
        Hash = 2,
        Finish = Hash,
        Confirmed = Hash
    }
}
