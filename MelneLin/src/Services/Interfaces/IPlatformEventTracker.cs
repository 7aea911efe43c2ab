/*
 * Declares sending a tracking event identified by a string event id.
 */
namespace MelneLin.Services.Interfaces
{
    public interface IPlatformEventTracker
    {
        void SendEvent(string eventId);
    }
}
