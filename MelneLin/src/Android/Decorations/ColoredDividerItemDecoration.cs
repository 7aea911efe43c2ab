/*
 * Draws divider drawables between RecyclerView children, and can inset vertical dividers by a
 * fixed padding on each side. OnDraw picks the vertical or horizontal routine from the orientation
 * stored at construction. Both routines clip to the list's padding when ClipToPadding is set, and
 * both skip the last visible child, so no divider follows it.
 */
using System;
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Decorations;

public class ColoredDividerItemDecoration : DividerItemDecoration
{
    private readonly int _orientation;
    private readonly int _horizontalPaddings;

    public ColoredDividerItemDecoration(Context context, int orientation)
        : this(context, orientation, 0) { }

    public ColoredDividerItemDecoration(Context context, int orientation, int horizontalPaddings) :
        base(context, orientation)
    {
        _orientation = orientation;
        _horizontalPaddings = horizontalPaddings;
    }

    public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
    {
        if (parent.GetLayoutManager() == null || Drawable == null)
        {
            return;
        }

        if (_orientation == Vertical)
        {
            DrawVertical(c, parent);
        }
        else
        {
            DrawHorizontal(c, parent);
        }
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

        // The padding applies to vertical dividers only, on both sides; e.g. width 1080, list
        // padding 16 per side and padding 24 give left 40 and right 1040.
        if (_horizontalPaddings != 0)
        {
            left += _horizontalPaddings;
            right -= _horizontalPaddings;
        }

        var bounds = new Rect();

        // The loop stops at ChildCount - 1, so the last attached child gets no divider below it.
        for (var i = 0; i < parent.ChildCount - 1; i++)
        {
            var child = parent.GetChildAt(i);
            parent.GetDecoratedBoundsWithMargins(child, bounds);

            // The divider sits at the bottom edge of the child's decorated bounds, shifted by its
            // rounded TranslationY so it follows item animations, and extends upward by the
            // drawable's intrinsic height.
            var bottom = bounds.Bottom + Math.Round(child.TranslationY);
            var top = bottom - Drawable.IntrinsicHeight;

            Drawable.SetBounds(left, (int)top, right, (int)bottom);

            Drawable.Draw(canvas);
        }

        canvas.Restore();
    }

    private void DrawHorizontal(Canvas canvas, RecyclerView parent)
    {
        canvas.Save();

        var top = 0;
        var bottom = parent.Height;

        if (parent.ClipToPadding)
        {
            top = parent.PaddingTop;
            bottom -= parent.PaddingBottom;

            canvas.ClipRect(parent.PaddingLeft, top, parent.Width - parent.PaddingRight, bottom);
        }

        var bounds = new Rect();

        for (var i = 0; i < parent.ChildCount - 1; i++)
        {
            var child = parent.GetChildAt(i);
            // Bounds come from the layout manager here; the right edge plus the rounded
            // TranslationX gives the divider's right side.
            parent.GetLayoutManager().GetDecoratedBoundsWithMargins(child, bounds);

            var right = bounds.Right + Math.Round(child.TranslationX);
            var left = right - Drawable.IntrinsicWidth;

            Drawable.SetBounds((int)left, top, (int)right, bottom);

            Drawable.Draw(canvas);
        }

        canvas.Restore();
    }
}
