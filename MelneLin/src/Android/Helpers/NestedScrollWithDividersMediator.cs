using Android.Views;
using AndroidX.Core.Widget;

namespace MelneLin.Android.Helpers
{
    /// <summary>
    /// Shows a divider beside a scroll view only while its content is taller than the view, that
    /// is while the content can scroll.
    /// </summary>
    public class NestedScrollWithDividersMediator
    {
        private readonly NestedScrollView _scrollingContent;
        private readonly View _divider;

        public NestedScrollWithDividersMediator(NestedScrollView scrollingContent, View divider)
        {
            _scrollingContent = scrollingContent;
            _divider = divider;
        }

        /// <summary>
        /// Measures the current layout, so callers run it after layout passes.
        /// </summary>
        public void ShowDividersIfNeeded()
        {
            var canScroll = _scrollingContent.CanScrollVertically(-1) || _scrollingContent.CanScrollVertically(1);

            _divider.Visibility = canScroll ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
