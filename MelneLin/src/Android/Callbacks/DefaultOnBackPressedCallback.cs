/*
 * Runs the given action on back press; the enabled flag passed to the base class decides whether
 * the dispatcher calls it at all.
 */
using System;
using AndroidX.Activity;

namespace MelneLin.Android.Callbacks;

public class DefaultOnBackPressedCallback : OnBackPressedCallback
{
	private readonly Action _onBackPressed;

	public DefaultOnBackPressedCallback(Action onBackPressed, bool enabled = true) : base(enabled) => _onBackPressed = onBackPressed;

	public override void HandleOnBackPressed()
	{
		_onBackPressed.Invoke();
	}
}
