using System;
using Android.Animation;
using Android.Views;

namespace MelneLin.Android.Helpers
{
    /// <summary>
    /// Fade animators for views: appear goes from transparent to the given alpha and makes the view
    /// visible as it starts; disappear goes from the given alpha to transparent.
    /// </summary>
    public static class ObjectAnimatorsFactory
    {
        private const long DEFAULT_DURATION = 300;

        public static ObjectAnimator CreateViewAppearAnimator(this View view, long duration = DEFAULT_DURATION) =>
            CreateViewAppearAnimator(view, 1f, duration);

        public static ObjectAnimator CreateViewAppearAnimator(this View view, float alpha, long duration)
        {
            var animator = ObjectAnimator.OfFloat(view, "Alpha", 0f, alpha);
            animator.SetDuration(duration);
            animator.AnimationStart += (_, _) => view.Visibility = ViewStates.Visible;

            return animator;
        }

        public static ObjectAnimator CreateViewDisappearAnimator(this View view, long duration = DEFAULT_DURATION) =>
            CreateViewDisappearAnimator(view, 1f, null, duration);

        /// <summary>
        /// The end action, if any, runs when the fade ends.
        /// </summary>
        public static ObjectAnimator CreateViewDisappearAnimator(this View view, float alpha, Action<View> onEnd, long duration)
        {
            var animator = ObjectAnimator.OfFloat(view, "Alpha", alpha, 0f);
            animator.SetDuration(duration);

            if (onEnd != null)
            {
                animator.AnimationEnd += (_, _) => onEnd(view);
            }

            return animator;
        }
    }
}
