/*
 * Declares toast display as a timed message, an untimed message, and hiding.
 */
namespace MelneLin.Android.Services.Interfaces
{
    public interface IToastManager
    {
        /// <summary>
        /// durationInSeconds defaults to 3 when omitted, and as a double it accepts fractions such
        /// as 1.5.
        /// </summary>
        void Show(string message, double durationInSeconds = 3d);
        void ShowEndless(string message);
        void Hide();
    }
}
