/*
 * A black overlay that fades in to 40% opacity over 300 ms when an attached bottom sheet is pulled
 * past 0.8 of its slide range. It fades out and becomes Gone when the sheet drops back to 0.8 or
 * below. Taps on the overlay run a supplied action or, if none was given, collapse the sheet.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Helpers;
using Google.Android.Material.BottomSheet;

namespace MelneLin.Android.Views.UiControls
{
    public class BottomSheetDimmedView : View
    {
        private readonly (ObjectAnimator Appear, ObjectAnimator Disappear) _animators;
        private BottomSheetBehavior _behavior;
        private Action _onTouchUp;
        private bool _isAppearing;

        public BottomSheetDimmedView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = false;
            Focusable = false;
            Alpha = 0;
            Visibility = ViewStates.Gone;
            SetBackgroundColor(Color.Black);

            const float alpha = 0.4f;
            const int duration = 300;

            _animators.Appear = ObjectAnimatorsFactory.CreateViewAppearAnimator(this, alpha, duration);
            _animators.Disappear = ObjectAnimatorsFactory.CreateViewDisappearAnimator(this, alpha, v => v.Visibility = ViewStates.Gone, duration);
        }

        public void AttachTo(BottomSheetBehavior behavior, Action onTouchUp = null)
        {
            _behavior = behavior;
            _onTouchUp = onTouchUp;

            // _isAppearing makes each crossing of 0.8 start one animation instead of restarting it
            // on every slide event; the opposite animator is cancelled first so the two never run
            // together.
            _behavior.AddBottomSheetCallback(new DefaultBottomSheetCallback(position =>
            {
                if (position > 0.8 && !_isAppearing)
                {
                    _isAppearing = true;
                    _animators.Disappear.Cancel();
                    _animators.Appear.Start();
                }
                else if (position <= 0.8 && _isAppearing)
                {
                    _isAppearing = false;
                    _animators.Appear.Cancel();
                    _animators.Disappear.Start();
                }
            }, null));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Every touch is consumed, so nothing behind the overlay receives it; before AttachTo
            // has been called, touches are simply swallowed.
            if (_behavior == null || e.Action != MotionEventActions.Up)
            {
                return true;
            }

            if (_onTouchUp != null)
            {
                _onTouchUp();
            }
            else
            {
                _behavior.State = BottomSheetBehavior.StateCollapsed;
            }

            return true;
        }
    }
}
