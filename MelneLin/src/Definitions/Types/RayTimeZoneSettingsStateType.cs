/*
 * Flag states with values 1, 2 and 4, so zero matches none and bits can combine.
 */
using System;

namespace MelneLin.Definitions.Types
{
    [Flags]
    public enum RayTimeZoneSettingsStateType
    {
        Default = 1 << 0,
        TimeZonesLoading = 1 << 1,
        TimeZoneUpdating = 1 << 2,
    }
}
