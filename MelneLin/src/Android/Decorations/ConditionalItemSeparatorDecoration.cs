/*
 * Adds spacing before each list item except the first. A caller function sets the amount per item,
 * applied to that item in the MvxRecyclerAdapter's ItemsSource. Spacing goes to the left offset
 * for horizontal lists and to the top offset for vertical ones.
 */
using System;
using System.Linq;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using Microsoft.Extensions.Logging;

namespace MelneLin.Android.Decorations;

public class ConditionalItemSeparatorDecoration<TItem> : RecyclerView.ItemDecoration
{
    private readonly int _orientation;
    private readonly Func<TItem, int> _spacingSelector;
    private readonly ILogger<ConditionalItemSeparatorDecoration<TItem>> _logger;

    public ConditionalItemSeparatorDecoration(
        int orientation,
        Func<TItem, int> spacingSelector,
        ILogger<ConditionalItemSeparatorDecoration<TItem>> logger)
    {
        _orientation = orientation;
        _spacingSelector = spacingSelector;
        _logger = logger;
    }

    public override void GetItemOffsets(
        Rect outRect,
        global::Android.Views.View view,
        RecyclerView parent,
        RecyclerView.State state)
    {
        var position = parent.GetChildAdapterPosition(view);
        int spacing;

        // Position 0 and -1, RecyclerView's no-position value, get no spacing.
        if (position == 0 || position == -1)
        {
            spacing = 0;
        }
        else
        {
            try
            {
                // An adapter that is not an MvxRecyclerAdapter, or a null source, throws here and
                // ends in the catch below; e.g. if the selector returns 16 for item 3 in a
                // vertical list, that item's top offset becomes 16.
                var itemsCollection = (parent.GetAdapter() as MvxRecyclerAdapter)
                    ?.ItemsSource
                    ?.Cast<TItem>() ?? throw new ArgumentNullException();

                spacing = _spacingSelector(itemsCollection.ElementAt(position));
            }
            catch (Exception exception)
            {
                _logger.LogDebug(
                    exception,
                    $"Couldn't cast {nameof(MvxRecyclerAdapter.ItemsSource)}" +
                    $" to collection of {typeof(TItem)}");

                // Returning leaves outRect as RecyclerView passed it, so a failed lookup adds no
                // spacing.
                return;
            }
        }

        if (_orientation == LinearLayoutManager.Horizontal)
        {
            outRect.Left = spacing;
        }
        else if (_orientation == LinearLayoutManager.Vertical)
        {
            outRect.Top = spacing;
        }
    }
}
