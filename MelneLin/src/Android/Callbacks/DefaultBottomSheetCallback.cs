/*
 * Adapts a bottom sheet's events to delegates: slide offsets go to the first action and new state
 * codes go to the optional second. A null delegate means that event is ignored.
 */
using System;
using Android.Views;
using Google.Android.Material.BottomSheet;

namespace MelneLin.Android.Callbacks;

public class DefaultBottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
{
	private readonly Action<float> _onSlide;
	private readonly Action<int> _onStateChanged;

	public DefaultBottomSheetCallback(Action<float> onSlide, Action<int> onStateChanged = null)
	{
		_onSlide = onSlide;
		_onStateChanged = onStateChanged;
	}

	public override void OnSlide(View bottomSheet, float offset) => _onSlide?.Invoke(offset);

	public override void OnStateChanged(View bottomSheet, int newState) => _onStateChanged?.Invoke(newState);
}
