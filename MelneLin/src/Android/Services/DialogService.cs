using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MelneLin.Definitions.Models;
using MelneLin.Services.Interfaces;
using MvvmCross.Platforms.Android;

namespace MelneLin.Android.Services
{
    /// <summary>
    /// Shows dialogs and action sheets as alert dialogs over the current top activity. A dialog
    /// reports whether its positive button was tapped; a sheet reports the index of the tapped
    /// action, or -1 when it was cancelled.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Result of a sheet closed without choosing an action; it matches no button index.
        /// </summary>
        private const int CANCELLED_SHEET_INDEX = -1;

        private readonly IMvxAndroidCurrentTopActivity _topActivity;
        private AlertDialog _currentSheet;

        public DialogService(IMvxAndroidCurrentTopActivity topActivity)
        {
            _topActivity = topActivity;
        }

        public Task<bool> ShowDialogAsync(DialogConfig config)
        {
            var tcs = new TaskCompletionSource<bool>();
            var activity = _topActivity.Activity;

            activity.RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(activity)
                    .SetTitle(config.Title)
                    .SetMessage(config.Message)
                    .SetPositiveButton(config.PositiveButton, (_, _) => tcs.TrySetResult(true))
                    // Closing the dialog any other way (back, outside tap) counts as a refusal.
                    .SetOnDismissListener(new DismissListener(() => tcs.TrySetResult(false)));

                if (config.NegativeButton != null)
                {
                    builder.SetNegativeButton(config.NegativeButton, (_, _) => tcs.TrySetResult(false));
                }

                builder.Show();
            });

            return tcs.Task;
        }

        public Task<int> ShowSheetAsync(SheetConfig config)
        {
            var tcs = new TaskCompletionSource<int>();
            var activity = _topActivity.Activity;

            activity.RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(activity)
                    .SetItems(config.Buttons.Select(x => x.Title).ToArray(), (_, e) => tcs.TrySetResult(e.Which))
                    .SetNegativeButton(config.CancelButton, (_, _) => tcs.TrySetResult(CANCELLED_SHEET_INDEX))
                    .SetOnDismissListener(new DismissListener(() =>
                    {
                        _currentSheet = null;
                        tcs.TrySetResult(CANCELLED_SHEET_INDEX);
                    }));

                if (config.Title != null)
                {
                    builder.SetTitle(config.Title);
                }

                _currentSheet = builder.Show();
            });

            return tcs.Task;
        }

        /// <summary>
        /// Dismisses the open sheet, if any; its caller gets the cancelled result.
        /// </summary>
        public Task CloseCurrentSheetAsync()
        {
            var sheet = _currentSheet;

            if (sheet != null)
            {
                _topActivity.Activity?.RunOnUiThread(sheet.Dismiss);
            }

            return Task.CompletedTask;
        }

        private class DismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly System.Action _onDismiss;

            public DismissListener(System.Action onDismiss)
            {
                _onDismiss = onDismiss;
            }

            public void OnDismiss(IDialogInterface dialog) => _onDismiss();
        }
    }
}
