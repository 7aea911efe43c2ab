using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Listeners;

namespace MelneLin.Android.Helpers
{
    /// <summary>
    /// Shows the divider above a list while rows are scrolled out above it, and the divider below
    /// while rows remain below; both follow every scroll of the list.
    /// </summary>
    public class RecyclerViewWithDividersMediator
    {
        private readonly RecyclerView _recyclerView;
        private readonly View _topDivider;
        private readonly View _bottomDivider;

        public RecyclerViewWithDividersMediator(RecyclerView recyclerView, View topDivider, View bottomDivider = null)
        {
            _recyclerView = recyclerView;
            _topDivider = topDivider;
            _bottomDivider = bottomDivider;

            _recyclerView.AddOnScrollListener(new DefaultRecyclerViewScrollListener((_, _, _) => ShowDividersIfNeeded()));
        }

        /// <summary>
        /// Measures the current layout, so callers run it after layout passes.
        /// </summary>
        public void ShowDividersIfNeeded()
        {
            _topDivider.Visibility = _recyclerView.CanScrollVertically(-1) ? ViewStates.Visible : ViewStates.Invisible;

            if (_bottomDivider != null)
            {
                _bottomDivider.Visibility = _recyclerView.CanScrollVertically(1) ? ViewStates.Visible : ViewStates.Invisible;
            }
        }
    }
}
