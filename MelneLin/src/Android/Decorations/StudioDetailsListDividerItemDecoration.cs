/*
 * Draws vertical-list dividers between adjacent children, optionally inset horizontally by a
 * padding, but leaves out any divider touching a cell whose view type is the divider cell layout.
 * OnDraw always uses the vertical routine whatever orientation is passed, and the two-argument
 * constructor uses no padding.
 */
using System;
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Decorations;

public class StudioDetailsListDividerItemDecoration : DividerItemDecoration
{
    private readonly int _horizontalPadding;

    public StudioDetailsListDividerItemDecoration(Context context, int orientation)
        : this(context, 0, orientation) { }

    public StudioDetailsListDividerItemDecoration(Context context, int horizontalPadding, int orientation) :
        base(context, orientation)
    {
        _horizontalPadding = horizontalPadding;
    }

    public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
    {
        if (parent.GetLayoutManager() == null || Drawable == null)
        {
            return;
        }
        DrawVertical(c, parent);
    }

    private void DrawVertical(Canvas canvas, RecyclerView parent)
    {
        canvas.Save();

        var left = 0;
        var right = parent.Width;

        if (parent.ClipToPadding)
        {
            left = parent.PaddingLeft;
            right -= parent.PaddingRight;

            canvas.ClipRect(left, parent.PaddingTop, right, parent.Height - parent.PaddingBottom);
        }

        if (_horizontalPadding != 0)
        {
            left += _horizontalPadding;
            right -= _horizontalPadding;
        }

        var bounds = new Rect();

        // Each pair (i, i + 1) is checked, so the last attached child gets no divider; the
        // comparison below treats view types as layout resource ids.
        for (var i = 0; i < parent.ChildCount - 1; i++)
        {
            var child = parent.GetChildAt(i);
            var childNext = parent.GetChildAt(i + 1);

            var childItemType = parent.GetAdapter().GetItemViewType(parent.GetChildAdapterPosition(child));
            var childNextItemType = parent.GetAdapter().GetItemViewType(parent.GetChildAdapterPosition(childNext));

            if (childItemType == Resource.Layout.divider_cell_layout
                || childNextItemType == Resource.Layout.divider_cell_layout)
            {
                continue;
            }

            parent.GetDecoratedBoundsWithMargins(child, bounds);

            // The divider's bottom is the child's decorated bottom plus its rounded TranslationY,
            // e.g. bottom 300 with translation 4.6 gives 305, and its top lies the drawable's
            // intrinsic height above that.
            var bottom = bounds.Bottom + Math.Round(child.TranslationY);
            var top = bottom - Drawable.IntrinsicHeight;

            Drawable.SetBounds(left, (int)top, right, (int)bottom);

            Drawable.Draw(canvas);
        }

        canvas.Restore();
    }
}
