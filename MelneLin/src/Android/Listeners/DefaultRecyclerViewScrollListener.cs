/*
 * Forwards every RecyclerView scroll event, with horizontal and vertical pixel deltas, to a
 * delegate after the base listener's own handling.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Listeners;

public class DefaultRecyclerViewScrollListener : RecyclerView.OnScrollListener
{
    private readonly Action<RecyclerView, int, int> _onScrolled;

    public DefaultRecyclerViewScrollListener(Action<RecyclerView, int, int> onScrolled)
    {
        _onScrolled = onScrolled;
    }

    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
    {
        base.OnScrolled(recyclerView, dx, dy);

        _onScrolled(recyclerView, dx, dy);
    }
}
