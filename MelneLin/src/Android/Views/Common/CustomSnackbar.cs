/*
 * A constraint layout that inflates its own icon-and-label content and animates into or out of
 * view inside its parent with a ChangeBounds transition. ShowIfNeeded and HideIfNeeded both need
 * the view to already sit in a ViewGroup. When AnimateTargets holds views, the transition is
 * limited to them, so callers fill that list before the first show. Showing also tints the hosting
 * activity's status bar; hiding makes it transparent with light status-bar icons.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Transitions;
using MelneLin.Helpers;
using Com.Airbnb.Lottie;
using System.Collections.Generic;

namespace MelneLin.Android.Views.Common
{
    public class CustomSnackbar : ConstraintLayout
    {
        public CustomSnackbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater.From(context)?.Inflate(Resource.Layout.custom_snackbar_layout, this);
            Image = FindViewById<ImageView>(Resource.Id.imageView);
            Label = FindViewById<TextView>(Resource.Id.label);
            AnimateTargets = new List<View>();
        }

        public ImageView Image { get; }
        public TextView Label { get; }
        public IList<View> AnimateTargets { get; }

        public void ShowIfNeeded(string message, int? icon = null)
        {
            // Without a ViewGroup parent there is no scene root to run the transition in, so the
            // call does nothing.
            if (!(Parent is ViewGroup parent))
                return;

            // Already showing: only the text and icon are swapped, with no transition and no
            // status-bar change.
            if(Visibility == ViewStates.Visible)
            {
                Label.Text = message;
                SetIconResource(icon);
                return;
            }

            Label.Text = message;
            SetIconResource(icon);

            var transition = new ChangeBounds();
            AnimateTargets.ForEach(x => transition.AddTarget(x));
            // The delayed transition must start before the visibility change so that the resulting
            // layout shift is animated.
            TransitionManager.BeginDelayedTransition(parent, transition);
            Visibility = ViewStates.Visible;

            if (!(Context is global::Android.App.Activity a)) 
                return;

            a.Window?.SetStatusBarColor(a.Resources.GetColor(Resource.Color.colorPrimary5, null));

            var view = a.Window?.DecorView;
            if(view != null)
                view.SystemUiVisibility = StatusBarVisibility.Visible;
        }

        public void HideIfNeeded()
        {
            // Skipped when detached or already gone, so repeated hides run no extra transition.
            if (!(Parent is ViewGroup parent) || Visibility == ViewStates.Gone)
                return;

            var transition = new ChangeBounds();
            AnimateTargets.ForEach(x => transition.AddTarget(x));
            TransitionManager.BeginDelayedTransition(parent, transition);
            Visibility = ViewStates.Gone;

            if (!(Context is global::Android.App.Activity a))
                return;

            a.Window?.SetStatusBarColor(Color.Transparent);

            var view = a.Window?.DecorView;
            if (view != null)
                view.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
        }

        void SetIconResource(int? resource)
        {
            // A null icon collapses the image instead of leaving the previous icon visible.
            Image.Visibility = resource.HasValue ? ViewStates.Visible : ViewStates.Gone;
            if(resource.HasValue)
                Image.SetImageResource(resource.Value);
        }
    }
}
