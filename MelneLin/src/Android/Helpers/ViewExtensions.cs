using System;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using MelneLin.Android.Views.UiControls;
using Google.Android.Material.ProgressIndicator;

namespace MelneLin.Android.Helpers
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Puts a circular loader over the button, in the button's parent, and makes it the
        /// button's Loader; it stays Gone until the button is loading.
        /// </summary>
        public static CircularProgressIndicator AddLoader(this ExtendedButton button)
        {
            var loader = new CircularProgressIndicator(button.Context)
            {
                Indeterminate = true,
            };

            ((ViewGroup)button.Parent).AddView(loader,
                new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
            // Drawn above the button's own elevation.
            loader.Elevation = button.Elevation + 1;
            // Centred on the button once both are laid out.
            button.Post(() =>
            {
                loader.SetX(button.GetX() + (button.Width - loader.Width) / 2f);
                loader.SetY(button.GetY() + (button.Height - loader.Height) / 2f);
            });

            button.Loader = loader;
            return loader;
        }

        /// <summary>
        /// Covers the layout with an animated placeholder view and returns it, so its visibility
        /// can follow a loading state.
        /// </summary>
        public static View AddSkeleton(this ViewGroup layout)
        {
            var skeleton = new View(layout.Context);

            layout.AddView(skeleton,
                new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            skeleton.SetSkeletonDrawable().Start();

            return skeleton;
        }

        /// <summary>
        /// Gives the view its own pulsing placeholder background and returns the animation, not
        /// yet started.
        /// </summary>
        public static AnimationDrawable SetSkeletonDrawable(this View view)
        {
            var animation = (AnimationDrawable)view.Context!.GetDrawable(Resource.Drawable.ic_skeleton_animation)!;
            // 700 ms fades smooth the frame changes.
            animation.SetEnterFadeDuration(700);
            animation.SetExitFadeDuration(700);

            view.Background = animation;
            return animation;
        }

        /// <summary>
        /// Adds an empty view to the layout that calls back on each configuration change the
        /// activity handles itself.
        /// </summary>
        public static ConfigChangedView AddConfigChangedView(this ViewGroup layout, Action<Configuration> onConfigurationChanged)
        {
            var view = new ConfigChangedView(layout.Context, onConfigurationChanged);

            layout.AddView(view, new ViewGroup.LayoutParams(0, 0));

            return view;
        }

        /// <summary>
        /// Height of the view with its top and bottom margins.
        /// </summary>
        public static int FullHeight(this View view)
        {
            var height = view.Height;

            if (view.LayoutParameters is ViewGroup.MarginLayoutParams margins)
            {
                height += margins.TopMargin + margins.BottomMargin;
            }

            return height;
        }
    }
}
