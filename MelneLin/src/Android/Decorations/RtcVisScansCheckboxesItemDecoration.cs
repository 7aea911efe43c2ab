/*
 * Separates a header at adapter position 0 from the rest of the list. It adds a bottom gap of the
 * margin dimension under the header and draws one divider from the header's bottom edge, inset on
 * both sides by the medium padding dimension. Only the header gets the offset and the divider.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Decorations;

public class RtcVisScansCheckboxesItemDecoration : DividerItemDecoration
{
    private readonly int _bottomHeaderPadding;
    private readonly int _horizontalDividerPadding;

    public RtcVisScansCheckboxesItemDecoration(Context context, int orientation) : base(context, orientation)
    {
        _bottomHeaderPadding = (int)context.Resources.GetDimension(Resource.Dimension.margin);
        _horizontalDividerPadding = (int)context.Resources.GetDimension(Resource.Dimension.padding_medium);
    }

    public override void OnDraw(Canvas canvas, RecyclerView parent, RecyclerView.State state)
    {
        if (parent.GetLayoutManager() == null || Drawable == null)
        {
            return;
        }

        DrawVertical(canvas, parent);
    }

    private void DrawVertical(Canvas canvas, RecyclerView parent)
    {
        var headerView = parent.GetChildAt(0);

        // The divider is drawn only while the first attached child is the header, so it disappears
        // once the header scrolls off.
        if (parent.GetChildAdapterPosition(headerView) != 0)
        {
            return;
        }

        var headerBottomY = headerView.Bottom;
        var dividerBottomY = headerBottomY + Drawable.IntrinsicHeight;

        Drawable.SetBounds(_horizontalDividerPadding, headerBottomY, parent.Width - _horizontalDividerPadding,
            dividerBottomY);

        Drawable.Draw(canvas);
    }

    public override void GetItemOffsets(Rect outRect, global::Android.Views.View view, RecyclerView parent, RecyclerView.State state)
    {
        if (parent.GetChildAdapterPosition(view) != 0)
        {
            return;
        }

        outRect.Bottom = _bottomHeaderPadding;
    }
}
