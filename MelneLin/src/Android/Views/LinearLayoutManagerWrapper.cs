/*
 * A linear layout manager for RecyclerView, vertical by default, that works like the stock one but
 * turns off predictive item animations.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Views
{
    public class LinearLayoutManagerWrapper : LinearLayoutManager
    {
        public LinearLayoutManagerWrapper(Context context, int orientation = Vertical, bool reverseLayout = false) : base(context, orientation, reverseLayout)
        {
        }

        public override bool SupportsPredictiveItemAnimations() => false;
    }
}
