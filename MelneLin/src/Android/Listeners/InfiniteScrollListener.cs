/*
 * Starts a load-more command when a list laid out by a linear layout manager shows its last item
 * during a downward scroll.
 */
using AndroidX.RecyclerView.Widget;
using MvvmCross.Commands;

namespace MelneLin.Android.Listeners;

public class InfiniteScrollListener : RecyclerView.OnScrollListener
{
    private readonly LinearLayoutManager _layoutManager;
    private readonly IMvxAsyncCommand _loadMoreCommand;

    public InfiniteScrollListener(LinearLayoutManager layoutManager, IMvxAsyncCommand loadMoreCommand)
    {
        _layoutManager = layoutManager;
        _loadMoreCommand = loadMoreCommand;
    }

    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
    {
        base.OnScrolled(recyclerView, dx, dy);

        // The check dy > 0 ignores upward scrolls. With 20 items, the command fires once position
        // 19 is visible, and again on each further downward scroll event while it stays visible.
        if (dy > 0 && _layoutManager.FindLastVisibleItemPosition() == _layoutManager.ItemCount - 1)
        {
            _loadMoreCommand.ExecuteAsync();
        }
    }
}
