using Android.App;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Card;

namespace MelneLin.Android.Views
{
    /// <summary>
    /// Explains a tapped certification: a card holding the certification's badge and its
    /// description. It fades in on ShowIfNeeded and out after a few seconds or on a tap.
    /// </summary>
    public class ResellerCertificationInfoToast
    {
        /// <summary>
        /// How long the toast stays before it hides by itself.
        /// </summary>
        private const int SHOW_DURATION_MS = 3000;

        private readonly MaterialCardView _toast;
        private readonly int _animationDuration;
        /// <summary>
        /// Counts the shows, so a pending hide of an earlier show does nothing.
        /// </summary>
        private int _showCount;

        public ResellerCertificationInfoToast(Activity activity, MaterialCardView toast)
        {
            _toast = toast;
            _animationDuration = activity.Resources!.GetInteger(Resource.Integer.duration_medium);

            ToastCertCardView = toast.FindViewById<MaterialCardView>(Resource.Id.toastCertCardView);
            ToastCertCardViewText = toast.FindViewById<TextView>(Resource.Id.toastCertCardViewText);
            ToastDescription = toast.FindViewById<TextView>(Resource.Id.toastDescription);

            _toast.Visibility = ViewStates.Gone;
            _toast.Click += (_, _) => Hide();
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

            if (_toast.Visibility != ViewStates.Visible)
            {
                _toast.Alpha = 0;
                _toast.Visibility = ViewStates.Visible;
                _toast.Animate().Alpha(1).SetDuration(_animationDuration).Start();
            }

            _toast.PostDelayed(() =>
            {
                if (showNumber == _showCount)
                {
                    Hide();
                }
            }, SHOW_DURATION_MS);
        }

        private void Hide()
        {
            if (_toast.Visibility != ViewStates.Visible)
            {
                return;
            }

            _toast.Animate().Alpha(0).SetDuration(_animationDuration)
                .WithEndAction(new Java.Lang.Runnable(() => _toast.Visibility = ViewStates.Gone)).Start();
        }
    }
}
