using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using MelneLin.Definitions.Interactions;
using MvvmCross.Base;

namespace MelneLin.Android.Helpers
{
    public static class ActivityExtensions
    {
        /// <summary>
        /// Hides the soft keyboard shown for the view, or for the focused view when none is given.
        /// </summary>
        public static void HideKeyboard(this Activity activity, View view = null)
        {
            var target = view ?? activity.CurrentFocus ?? activity.Window?.DecorView;

            if (target is null)
            {
                return;
            }

            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager?.HideSoftInputFromWindow(target.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Focuses the view and shows the soft keyboard for it; nothing shows if focus is refused.
        /// </summary>
        public static void ShowKeyboard(this Activity activity, View view)
        {
            if (view is null || !view.RequestFocus())
            {
                return;
            }

            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager?.ShowSoftInput(view, ShowFlags.Implicit);
        }

        /// <summary>
        /// Stores a new interaction in the field, moving the handlers from the previous one to it.
        /// Any handler may be null.
        /// </summary>
        public static void SetInteraction<TResult>(
            this Activity activity,
            ref IExtendedInteraction<TResult> field,
            IExtendedInteraction<TResult> value,
            EventHandler<MvxValueEventArgs<TResult>> onRequested,
            EventHandler<MvxValueEventArgs<TResult>> onFailure = null,
            EventHandler<MvxValueEventArgs<TResult>> onSuccess = null)
            where TResult : BaseInteractionResult
        {
            if (field != null)
            {
                field.Requested -= onRequested;
                field.RequestedFailure -= onFailure;
                field.RequestedSuccess -= onSuccess;
            }

            field = value;

            if (field != null)
            {
                field.Requested += onRequested;
                field.RequestedFailure += onFailure;
                field.RequestedSuccess += onSuccess;
            }
        }
    }
}
