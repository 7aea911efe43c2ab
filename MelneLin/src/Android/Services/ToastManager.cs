/*
 * Shows a message as a toast inside a dialog at the top of an activity, or of a dialog fragment's
 * activity, that neither takes focus nor receives touches. One completion source tracks the
 * current toast: every show completes the previous source, which hides that toast, and then
 * creates a new one. Show hides its toast after a timeout; ShowEndless hides only on Hide or on
 * the next show.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using MelneLin.Android.Definitions.Types;
using MelneLin.Android.Helpers;
using MelneLin.Android.Services.Interfaces;
using MelneLin.Android.Views.Common;
using MelneLin.Helpers;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace MelneLin.Android.Services
{
    public class ToastManager : IToastManager
    {
        private readonly Activity _activity;
        private readonly DialogFragment _dialogFragment;
        /// <summary>
        /// Completion source of the toast currently shown; completing it is what triggers that
        /// toast's hide continuation.
        /// </summary>
        private TaskCompletionSource<bool> _syncTcs;

        public ToastManager(Activity activity)
        {
            _activity = activity;
        }

        public ToastManager(DialogFragment dialogFragment) 
            : this(dialogFragment.Activity)
        {
            // Here _activity is the fragment's activity at construction and may be null, in which
            // case GetActivity falls back to the fragment's current activity.
            _dialogFragment = dialogFragment;
        }

        public void Show(string message, double durationInSeconds = 3)
        {
            _syncTcs?.TrySetResult(true);
            _syncTcs = new TaskCompletionSource<bool>();

            (CustomToast toast, Dialog dialog) = ShowInternal(message);

            // The continuation runs whether the duration elapses or the source is completed early,
            // and it hides only the toast and dialog it captured, leaving newer toasts untouched.
            _syncTcs.Task
                .TimeoutAfter(TimeSpan.FromSeconds(durationInSeconds))
                .ContinueWith(_ => HideInternal(toast, dialog));
        }

        public void ShowEndless(string message)
        {
            _syncTcs?.TrySetResult(true);
            _syncTcs = new TaskCompletionSource<bool>();

            (CustomToast toast, Dialog dialog) = ShowInternal(message);

            _syncTcs.Task
                .ContinueWith(_ => HideInternal(toast, dialog));
        }

        public void Hide()
        {
            _syncTcs?.TrySetResult(true);
        }

        private (CustomToast, Dialog) ShowInternal(string message)
        {
            (CustomToast, Dialog) result = (null, null);
            Activity activity = GetActivity();

            //It is necessary, because dialog and toasts should be created on ui thread
            TaskCompletionSource<(CustomToast, Dialog)> uiThreadTcs = new();

            activity.RunOnUiThread(() =>
            {
                CustomToast toast = CreateToast(activity, message);
                Dialog dialog = CreateDialog(activity, toast);
                result = (toast, dialog);

                toast.HideIfNeeded(false);
                dialog.Show();
                toast.ShowIfNeeded(true);
                uiThreadTcs.TrySetResult(result);
            });

            // Blocks until the UI-thread action has shown the dialog; when called on the UI
            // thread, RunOnUiThread runs the action immediately, so the result is already set.
            return uiThreadTcs.Task.Result;
        }

        private void HideInternal(CustomToast toast, Dialog dialog)
        {
            Activity activity = GetActivity();

            if (activity.IsFinishing || activity.IsDestroyed)
            {
                return;
            }

            activity.RunOnUiThread(() =>
            {
                // The dialog is dismissed only after the toast's hide step, which receives Dismiss
                // as its completion action.
                toast.HideIfNeeded(false, dialog.Dismiss);
            });
        }

        private CustomToast CreateToast(Activity activity, string message)
        {
            return new CustomToast(activity)
            {
                TranslationSide = ToastTranslationSide.Top,
                Label =
                {
                    Text = message
                }
            };
        }

        private Dialog CreateDialog(Activity activity, CustomToast toast)
        {
            Dialog dialog = new(activity, Resource.Style.ToastDialogTheme)
            {
                OwnerActivity = activity
            };

            dialog.SetContentView(toast);
            // On compact-width screens the dialog spans the full width; on wider screens it wraps
            // its content.
            dialog.Window.SetLayout(activity.IsCompactSmallestWidth() ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            WindowManagerLayoutParams layoutParams = dialog.Window.Attributes;
            layoutParams.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
            // These flags let touches and key input pass to the activity beneath the toast.
            layoutParams.Flags |= WindowManagerFlags.NotFocusable | WindowManagerFlags.NotTouchable;
            
            return dialog;
        }

        private Activity GetActivity()
        {
            return _activity ?? _dialogFragment.Activity;
        }
    }
}
