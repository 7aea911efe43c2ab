/*
 * Returns the view model of the activity currently on top, or null when that activity is not an
 * MvvmCross MvxActivity.
 */
using MelneLin.Services.Interfaces;
using MvvmCross.Platforms.Android;

namespace MelneLin.Android.Services
{
    public class NavigationServiceHelper : INavigationServiceHelper
    {
        private readonly IMvxAndroidCurrentTopActivity _androidCurrentTopActivity;

        public NavigationServiceHelper(IMvxAndroidCurrentTopActivity androidCurrentTopActivity)
        {
            _androidCurrentTopActivity = androidCurrentTopActivity;
        }

        public MvvmCross.ViewModels.IMvxViewModel GetTopViewModel()
        {
            // The type pattern is false for a null Activity, so having no top activity also yields
            // null.
            return _androidCurrentTopActivity.Activity is MvvmCross.Platforms.Android.Views.MvxActivity activity
                ? activity.ViewModel
                : null;
        }
    }
}
