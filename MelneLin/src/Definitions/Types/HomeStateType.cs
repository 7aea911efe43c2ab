using System;

namespace MelneLin.Definitions.Types
{
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1; None (zero) means nothing is loading.
    /// </summary>
    [Flags]
    public enum HomeStateType
    {
        None = 0,
        ZendeskInfoLoading = 1 << 1,
        ScannersLoading = 1 << 2,
        SoftwareLoading = 1 << 3,
    }
}
