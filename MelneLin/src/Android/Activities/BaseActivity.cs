/*
 * Base for the app's MvvmCross page activities, adding behaviour shared by every screen on top of
 * the view model lifecycle. OnCreate locks compact screens to portrait, and OnPostCreate tells the
 * view model the view has appeared. OnPostCreate can also subscribe to the view model's network
 * observer to show or hide a no-internet snackbar. Subclasses opt in through the protected flags
 * and the Snackbar property, which must be set before OnPostCreate runs. Permission and activity
 * results are passed on to Xamarin.Essentials and AndroidResultReceiver, and subscriptions are
 * disposed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using MelneLin.Android.Helpers;
using MelneLin.Android.Services;
using MelneLin.Android.Services.Interfaces;
using MelneLin.Android.Views.Common;
using MelneLin.Android.Views.UiControls;
using MelneLin.Definitions.Interactions;
using MelneLin.Helpers;
using MelneLin.ViewModels;
using DynamicData.Binding;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using Xamarin.Essentials;

namespace MelneLin.Android.Activities
{
    public abstract class BaseActivity<TViewModel> : MvxActivity<TViewModel>
        where TViewModel : PageViewModel
    {
        /// <summary>
        /// Created lazily on first access to ToastManager, bound to this activity.
        /// </summary>
        private IToastManager _toastManager;
        /// <summary>
        /// Non-null once OnPostCreate has subscribed, which blocks a second subscription; disposed
        /// in OnDestroy.
        /// </summary>
        private IDisposable _networkObserver;
        private ExtendedToolbar _toolbar;
        
        protected BaseActivity()
        {
            Subscriptions = new List<IDisposable>();   
        }

        public IToastManager ToastManager => _toastManager ?? (_toastManager = new ToastManager(this));
        protected bool ShouldMonitorNetworkConnection { get; set; }
        protected bool ShouldDispatchTouchEvents { get; set; }
        protected CustomSnackbar Snackbar { get; set; }

        /// <summary>
        /// Assigning a non-null toolbar binds its navigation icon click to the view model's
        /// NavigateBackCommand; assigning null only clears the field.
        /// </summary>
        protected ExtendedToolbar Toolbar
        {
            get => _toolbar;
            set
            {
                _toolbar = value;
                
                if (value is null)
                {
                    return;
                }
                
                var set = CreateBindingSet();
                    
                set.Bind(value)
                    .For(x => x.NavigationIconClickCommand)
                    .To(vm => vm.NavigateBackCommand);

                set.Apply();
            }
        }

        /// <summary>
        /// Subclasses add their own subscriptions here so OnDestroy disposes them; null entries are
        /// skipped there.
        /// </summary>
        protected IList<IDisposable> Subscriptions { get; private set; }
        protected bool IsCompactSmallestWidth { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The assignment stores the screen-size check and tests it in one step, so the
            // property is set whether or not portrait is forced.
            if (IsCompactSmallestWidth = ((global::Android.App.Activity)this).IsCompactSmallestWidth())
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            ViewModel.ViewAppearedFirstTime();

            // Monitoring needs both the flag and a Snackbar, so a subclass must set them in
            // OnCreate, which runs before this method.
            if (!ShouldMonitorNetworkConnection || Snackbar is null || _networkObserver != null)
            {
                return;
            }

            // DynamicData's WhenValueChanged emits the current HasInternet value on subscribe by
            // default, so the snackbar matches the state at startup as well as later changes.
            _networkObserver = ViewModel.NetworkObserver
                .WhenValueChanged(x => x.HasInternet)
                .Subscribe(hasInternet =>
                {
                    if (hasInternet)
                    {
                        Snackbar.HideIfNeeded();
                        return;
                    }
                    
                    Snackbar
                        .ShowIfNeeded(ViewModel.TextProvider.GetText("Snackbar.State.NoInternet"));
                });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _networkObserver?.Dispose();
            // Each stored subscription is disposed after the network one, skipping null entries.
            Subscriptions?.ForEach(x => x?.Dispose());
        }
        
        /// <summary>
        /// When enabled, a finger-down outside the focused EditText hides the keyboard. The event
        /// is still passed to the base method in every case, so the touch reaches its target as
        /// usual.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (!ShouldDispatchTouchEvents || 
                ev.Action != MotionEventActions.Down ||
                CurrentFocus is not EditText focusedView)
            {
                return base.DispatchTouchEvent(ev);
            }

            var rect = new Rect();
            focusedView.GetGlobalVisibleRect(rect);

            // Raw coordinates are compared with the field's global visible rectangle; e.g. with
            // the field at (0,100)-(1080,250), a touch at (500,400) falls outside and hides the
            // keyboard.
            if (!rect.Contains((int)ev.RawX, (int)ev.RawY))
            {
                this.HideKeyboard();
            }
            
            return base.DispatchTouchEvent(ev);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Xamarin.Essentials needs permission results forwarded here so that its own
            // permission requests can complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Activities started for a result (such as the location settings dialog) report back
            // here; the receiver passes the result on to whoever waits for it.
            AndroidResultReceiver.Instance.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Virtual so subclasses can replace the default toast that shows the failed interaction's
        /// error message.
        /// </summary>
        protected virtual void OnViewInteractionFailure(MvxValueEventArgs<BaseInteractionResult> e)
        {
            ToastManager.Show(e.Value.ErrorMessage, 3);
        }
    }
}
