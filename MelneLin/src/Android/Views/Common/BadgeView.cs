/*
 * Shows an integer count as text and hides itself until the count is set above zero. Zero or
 * negative counts are still stored and written to Text, but they collapse the view instead of
 * showing it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MelneLin.Android.Views.Common
{
    public class BadgeView:TextView
    {
        private int _count;

        public BadgeView(Context context) : base(context) => Init();

        public BadgeView(Context context, IAttributeSet attrs) : base(context, attrs) => Init();

        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                Text = value.ToString();

                Visibility = value > 0 ? global::Android.Views.ViewStates.Visible:global::Android.Views.ViewStates.Gone;
            }
        }

        void Init()
        {
            Visibility = global::Android.Views.ViewStates.Gone;
        }
    }
}
