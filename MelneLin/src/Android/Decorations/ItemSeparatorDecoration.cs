/*
 * Puts a fixed pixel gap before every list item except the first: on the left for horizontal
 * lists, and on the top for vertical ones, which are the default.
 */
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Decorations;

public class ItemSeparatorDecoration : RecyclerView.ItemDecoration
{
	public const int Horizontal = LinearLayoutManager.Horizontal;
	public const int Vertical = LinearLayoutManager.Vertical;

	private readonly int _distanceBetweenItemsInPx;
	private readonly int _orientation;

	public ItemSeparatorDecoration(int distanceBetweenItemsInPx, int orientation = Vertical)
	{
		_distanceBetweenItemsInPx = distanceBetweenItemsInPx;
		_orientation = orientation;
	}

	public override void GetItemOffsets(
		Rect outRect,
		global::Android.Views.View view,
		RecyclerView parent,
		RecyclerView.State state)
	{
		var position = parent.GetChildAdapterPosition(view);
		// Adapter position 0 and -1, RecyclerView's no-position value, get no gap, so no space
		// appears above the first item.
		var offset = position == 0 || position == -1 ? 0 : _distanceBetweenItemsInPx;

		if (_orientation == LinearLayoutManager.Horizontal)
		{
			outRect.Left = offset;
		}
		else if (_orientation == LinearLayoutManager.Vertical)
		{
			outRect.Top = offset;
		}
	}
}
