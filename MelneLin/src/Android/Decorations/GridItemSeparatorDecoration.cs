using System;
using System.Collections.Generic;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Decorations;

/// <summary>
/// Spaces grid cells so that rows are separated by _rowSpacing and columns share _columnSpacing
/// between their edges.
/// </summary>
public class GridItemSeparatorDecoration : RecyclerView.ItemDecoration
{
	private const int MINIMUM_EDGES_COUNT = 2;

	private readonly int _rowSpacing;
	private readonly int _columnSpacing;
	private readonly GridLayoutManager _gridLayoutManager;

	private readonly IDictionary<int, (int left, int right)> _columnInsetsDictionary =
		new Dictionary<int, (int left, int right)>();

	public GridItemSeparatorDecoration(int rowSpacing, int columnSpacing, GridLayoutManager gridLayoutManager)
	{
		_rowSpacing = rowSpacing;
		_columnSpacing = columnSpacing;
		_gridLayoutManager = gridLayoutManager;
	}

	public override void GetItemOffsets(
		Rect outRect,
		global::Android.Views.View view,
		RecyclerView parent,
		RecyclerView.State state)
	{
		var itemPosition = parent.GetChildAdapterPosition(view);
		if (itemPosition == -1)
		{
			return;
		}

		var spanCount = _gridLayoutManager.SpanCount;

		// Only items from the second row onward get a top gap, e.g. with 3 spans position 3 is the
		// first spaced item.
		outRect.Top = itemPosition >= spanCount ? _rowSpacing : 0;

		// A single-column grid needs no horizontal insets.
		if (spanCount < MINIMUM_EDGES_COUNT)
		{
			return;
		}

		var (newLeft, newRight) = GetColumnInsets(spanCount);

		// Column placement assumes every item spans one cell; wider spans would shift these
		// checks.
		var isInTheFirstColumn = itemPosition % spanCount == 0;
		var isInTheLastColumn = (itemPosition + 1) % spanCount == 0;

		outRect.Left = isInTheFirstColumn ? 0 : isInTheLastColumn ? newLeft : newRight;
		outRect.Right = isInTheFirstColumn ? newLeft : isInTheLastColumn ? 0 : (itemPosition + 2) % spanCount == 0 ? newRight : newLeft;
	}

	/// <summary>
	/// There are 3 cases:
	/// 1) if column count <= 1 we don't need to set any insets
	/// 2) if column count == 2 we always get left half of _columnSpacing and right 0
	/// 3) if column count > 2 we get divide the _columSpacing to count -1 part.
	/// one of them gets set to the left insets and the other one to the right insets,
	/// then depending if currently drawn cell is located in the edge position we set
	/// left to the newLeft or to the newRight.
	/// </summary>
	/// <param name="spanCount">Columns count per row</param>
	/// <returns>A value tuple of left and right insets</returns>
	private (int left, int right) GetColumnInsets(int spanCount)
	{
		// Insets are cached per span count, so a later span change computes and stores a new pair.
		if (_columnInsetsDictionary.TryGetValue(spanCount, out var existingInsets))
		{
			return existingInsets;
		}

		switch (spanCount)
		{
			case <= 1:
				_columnInsetsDictionary[spanCount] = default;
				return default;

			case 2:
				// For two columns, spacing 16 gives left 8 and right 0.
				var leftInset = (int)Math.Floor((double)_columnSpacing / spanCount);
				return _columnInsetsDictionary[spanCount] = (leftInset, 0);

			default:
				// For three columns and spacing 16, left is floor(32 / 3) = 10 and right is 6.
				var newLeft = (int)Math.Floor((double)(_columnSpacing * (spanCount - 1)) / spanCount);
				var newRight = _columnSpacing - newLeft;
				return _columnInsetsDictionary[spanCount] = (newLeft, newRight);
		}
	}
}
