using System;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Callbacks;

/// <summary>
/// Grid span lookup that asks a delegate how many columns the item at a position takes.
/// </summary>
public class DefaultSpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    private readonly Func<int, int> _getSpanSize;

    public DefaultSpanSizeLookup(Func<int, int> getSpanSize)
    {
        _getSpanSize = getSpanSize;
    }

    public override int GetSpanSize(int position) => _getSpanSize(position);
}
