/*
 * Declares one platform query reporting whether the device is a phone.
 */
using System;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformDeviceInfo
    {
        Boolean IsPhone();
    }
}
