using Android.App;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Card;

namespace MelneLin.Android.Views
{
    /// <summary>
    /// Explains a tapped certification: a card holding the certification's badge and its
    /// description. It shows on ShowIfNeeded and hides after a few seconds.
    /// </summary>
    public class ResellerCertificationInfoToast
    {
        /// <summary>
        /// How long the toast stays before it hides by itself.
        /// </summary>
        private const int SHOW_DURATION_MS = 3000;

        private readonly MaterialCardView _toast;
        /// <summary>
        /// Counts the shows, so a pending hide of an earlier show does nothing.
        /// </summary>
        private int _showCount;

        public ResellerCertificationInfoToast(Activity activity, MaterialCardView toast)
        {
            _toast = toast;

            ToastCertCardView = toast.FindViewById<MaterialCardView>(Resource.Id.toastCertCardView);
            ToastCertCardViewText = toast.FindViewById<TextView>(Resource.Id.toastCertCardViewText);
            ToastDescription = toast.FindViewById<TextView>(Resource.Id.toastDescription);

            _toast.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Card showing the certification like in the reseller's list.
        /// </summary>
        public MaterialCardView ToastCertCardView { get; }

        public TextView ToastCertCardViewText { get; }

        public TextView ToastDescription { get; }

        public void ShowIfNeeded()
        {
            var showNumber = ++_showCount;
            _toast.Visibility = ViewStates.Visible;

            _toast.PostDelayed(() =>
            {
                if (showNumber == _showCount)
                {
                    _toast.Visibility = ViewStates.Gone;
                }
            }, SHOW_DURATION_MS);
        }
    }
}
