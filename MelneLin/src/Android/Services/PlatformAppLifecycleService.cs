/*
 * Decides whether the app is in the foreground by reading the importance of the current process; a
 * process that is visible but not focused also counts as foreground.
 */
using Android.App;
using MelneLin.Services.Interfaces;

namespace MelneLin.Android.Services;

public class PlatformAppLifecycleService : IPlatformAppLifecycleService
{
    public bool IsForeground()
    {
        ActivityManager.RunningAppProcessInfo myProcess = new ActivityManager.RunningAppProcessInfo();

        ActivityManager.GetMyMemoryState(myProcess);

        return myProcess.Importance == Importance.Foreground ||
            myProcess.Importance == Importance.Visible;
    }
}
