using System;
using Android.Animation;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Interpolator.View.Animation;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Callbacks;

/// <summary>
/// Swipe handler that slides a row's content aside to reveal a menu behind it, without ever
/// completing a swipe.
/// </summary>
public class RecyclerViewSwipeMenuCallback : ItemTouchHelper.SimpleCallback
{
	private readonly int _viewHolderContentId;
	private readonly int _viewHolderMenuId;

	/// <summary>
	/// Starting content offset for the current gesture, shared by all rows.
	/// </summary>
	private float _currentTranslationX;

	// Disable every drag direction, because we don't need it here.
	public RecyclerViewSwipeMenuCallback(int viewHolderContentId, int viewHolderMenuId) : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
	{
		_viewHolderContentId = viewHolderContentId;
		_viewHolderMenuId = viewHolderMenuId;
	}

	/// <summary>
	/// Dragging is turned off, so moves are never accepted.
	/// </summary>
	public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder1, RecyclerView.ViewHolder viewHolder2) => false;

	public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
	{
	}

	// Making swipe distance of RecyclerView item equals to Int.MaxValue.
	// It means we need to scroll the RecyclerView item at infinity, and infinity will always be ended at the menu view width.
	// This way, RecyclerView item content will never stop scrolling and return back to its content coordinates.
	public override float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => int.MaxValue;

	// The same reason as in the method above: we overriding swipe escape velocity to a huge value to prevent further scrolling.
	public override float GetSwipeEscapeVelocity(float defaultValue) => int.MaxValue;

	public override void OnChildDraw(
		Canvas c,
		RecyclerView recyclerView,
		RecyclerView.ViewHolder viewHolder,
		float dX,
		float dY,
		int actionState,
		bool isCurrentlyActive)
	{
		if (actionState != ItemTouchHelper.ActionStateSwipe)
		{
			return;
		}

		var contentView = viewHolder.ItemView.FindViewById(_viewHolderContentId);
		View menuView;
		
		if (contentView == null ||
			(menuView = viewHolder.ItemView.FindViewById(_viewHolderMenuId)) == null) return;

		// A zero dX while active marks the start of a gesture, so other open rows are closed and
		// the start offset is captured.
		if (isCurrentlyActive && dX == 0)
		{
			RecoverSwipedItem(recyclerView, viewHolder);

			_currentTranslationX = contentView.TranslationX;
		}

		if (isCurrentlyActive)
		{
			// Clamps content between closed (0) and fully open (minus the menu width), e.g. a 120
			// px menu allows -120 to 0.
			contentView.TranslationX = Math.Min(0, Math.Max(_currentTranslationX + dX, -menuView.MeasuredWidth));
		}
	}

	public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
	{
		var contentView = viewHolder.ItemView.FindViewById(_viewHolderContentId);
		View menuView;

		if (contentView == null ||
			(menuView = viewHolder.ItemView.FindViewById(_viewHolderMenuId)) == null) return;

		// On release the row snaps open once dragged past a third of the menu width, otherwise it
		// closes; for a 120 px menu the threshold is -40.
		contentView
			.Animate()
			.TranslationX(contentView.TranslationX > -menuView.MeasuredWidth / 3
				? 0
				: -menuView.MeasuredWidth)
			.SetInterpolator(new FastOutLinearInInterpolator())
			.SetDuration(100)
			.Start();
	}

	// Bring the swiped RecyclerView item content to default coords.
	// This method should be calling every time we had swapped a RecyclerView item.
	private void RecoverSwipedItem(RecyclerView recyclerView, RecyclerView.ViewHolder currentViewHolder)
	{
		// Only rows currently bound to view holders can be reset.
		for (var i = 0; i < recyclerView.GetAdapter().ItemCount; i++)
		{
			if (i == currentViewHolder.AbsoluteAdapterPosition)
			{
				continue;
			}

			var viewHolder = recyclerView.FindViewHolderForAdapterPosition(i);
			
			if (viewHolder == null) continue;
			
			var contentView = viewHolder.ItemView.FindViewById(_viewHolderContentId);
			
			if (contentView == null || contentView.TranslationX == 0) continue;
				
			contentView
				.Animate()
				.TranslationX(0)
				.SetInterpolator(new LinearInterpolator())
				.SetDuration(100)
				.Start();
			
			// Stops after the first open row, assuming only one is open at a time.
			break;
		}
	}
}
