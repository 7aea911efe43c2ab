 /*
  * Treats the device as a phone when the application context reports a compact smallest width.
  */
 using MelneLin.Android.Helpers;
 using MelneLin.Services.Interfaces;

 namespace MelneLin.Android.Services;

 public class PlatformDeviceInfo : IPlatformDeviceInfo
{
    public bool IsPhone()
    {
        return global::Android.App.Application.Context.IsCompactSmallestWidth();
    }
}
