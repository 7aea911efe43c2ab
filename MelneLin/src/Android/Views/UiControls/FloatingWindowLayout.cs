/*
 * A constraint layout that hides by moving down by its full height and slides back to its normal
 * position on Show. Show and Hide do nothing when the layout is already in the requested state.
 */
using Android.Content;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using MelneLin.Android.Helpers;

namespace MelneLin.Android.Views.UiControls
{
    public class FloatingWindowLayout : ConstraintLayout
    {
        private readonly int _animationDuration;
        private bool _isHidden;
        private bool _isHiddenInitially;

        public FloatingWindowLayout(Context context, IAttributeSet attrs) : base(context, attrs, 0, Resource.Style.FloatingWindowLayoutDefaultStyle)
        {
            _animationDuration = Resources.GetInteger(Resource.Integer.duration_medium);

            // The initial hide is posted, so it runs after construction and honors an
            // IsHiddenInitially value set in the meantime; it jumps into place without animation.
            Post(() =>
            {
                if (_isHiddenInitially)
                {
                    Hide(false);
                }
            });
        }

        public bool IsHiddenInitially
        {
            get => _isHiddenInitially;
            set => _isHiddenInitially = value;
        }

        public void Show()
        {
            if (!_isHidden)
            {
                return;
            }

            _isHidden = false;
            Animate()
                .TranslationY(0)
                .SetDuration(_animationDuration)
                .Start();
        }

        public void Hide(bool animated)
        {
            if (_isHidden)
            {
                return;
            }

            _isHidden = true;
            if (animated)
            {
                Animate()
                    .TranslationY(this.FullHeight())
                    .SetDuration(_animationDuration)
                    .Start();
            }
            else
            {
                TranslationY = this.FullHeight();
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // When the layout is hidden and its height changes, the offset is reset so it stays
            // fully below its normal position at the new height.
            if (!_isHidden || oldh == h)
            {
                return;
            }

            TranslationY = this.FullHeight();
        }
    }
}
