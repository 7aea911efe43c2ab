using System;

namespace MelneLin.Definitions.Types
{
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1, so no member is zero; an empty value matches no named flag.
    /// </summary>
    [Flags]
    public enum HomeStateType
    {
        ZendeskInfoLoading = 1 << 1,
        ScannersLoading = 1 << 2,
        SoftwareLoading = 1 << 3,
    }
}
