/*
 * An invisible view that passes each configuration change of its context to a callback given at
 * construction; it never handles touches, so they are left for other views.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace MelneLin.Android.Views.UiControls
{
    public sealed class ConfigChangedView : View
    {
        private readonly Action<Configuration> _onConfigurationChanged;

        public ConfigChangedView(Context context, Action<Configuration> onConfigurationChanged) : base(context)
        {
            _onConfigurationChanged = onConfigurationChanged;
            Alpha = 0;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            _onConfigurationChanged?.Invoke(newConfig);
        }
    }
}
