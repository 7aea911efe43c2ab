/*
 * Declares one platform query reporting whether the app is in the foreground.
 */
using System;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformAppLifecycleService
    {
        Boolean IsForeground();
    }
}
