/*
 * A Material toolbar whose navigation icon runs a bound command: setting a command makes the
 * toolbar its own click listener, and setting null removes the listener.
 */
using Android.Content;
using Android.Util;
using Google.Android.Material.AppBar;
using MvvmCross.Commands;
using Android.Views;

namespace MelneLin.Android.Views.UiControls
{
    public class ExtendedToolbar : MaterialToolbar, View.IOnClickListener
    {
        private IMvxCommand _navigationIconClickCommand;

        public ExtendedToolbar(Context context) : base(context)
        {
        }

        public ExtendedToolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IMvxCommand NavigationIconClickCommand
        {
            get => _navigationIconClickCommand;
            set
            {
                _navigationIconClickCommand = value;
                SetNavigationOnClickListener(value != null ? this : null);
            }
        }

        public void OnClick(View v)
        {
            // Reached through the navigation listener, which is set only while a command is
            // present.
            _navigationIconClickCommand.Execute();
        }
    }
}
