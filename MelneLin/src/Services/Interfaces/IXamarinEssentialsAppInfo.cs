/*
 * Declares reading the app version as a string and the app name.
 */
namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsAppInfo
    {
        string GetAppVersionString();
        string GetAppName();
    }
}
