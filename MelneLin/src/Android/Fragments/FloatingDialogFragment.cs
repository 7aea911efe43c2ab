/*
 * Base for floating dialog fragments bound to an MvvmCross view model. The constructor converts a
 * width dimension resource to pixels once and stores it with the soft keyboard mode.
 * OnCreateDialog applies the keyboard mode to the window, and each OnStart applies the popup
 * background and sizes the window to the stored width with content height. Subclasses supply the
 * layout, which is inflated through the binding context, and add subscriptions to a disposer that
 * is disposed when the view is destroyed. A toast helper is created lazily and hidden on dismiss.
 */
using System.Reactive.Disposables;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MelneLin.Android.Services;
using MelneLin.Android.Services.Interfaces;
using MelneLin.Definitions.Interactions;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace MelneLin.Android.Fragments
{
    public abstract class FloatingDialogFragment<TViewModel> : MvxDialogFragment<TViewModel>
        where TViewModel : MvxViewModel
    {
        private readonly int _windowWidth;
        private readonly SoftInput _softInputMode;

        private IToastManager _toastManager;

        protected abstract int LayoutResourceId { get; }

        /// <summary>
        /// Uses popup_default_width as the window width; by default the soft keyboard stays hidden.
        /// </summary>
        protected FloatingDialogFragment(SoftInput softInputMode = SoftInput.StateAlwaysHidden)
            : this(Resource.Dimension.popup_default_width, softInputMode)
        {
        }

        protected CompositeDisposable SubscriptionsDisposer { get; } = new CompositeDisposable();

        protected FloatingDialogFragment(int windowWidthResId, SoftInput softInputMode = SoftInput.StateAlwaysHidden)
        {
            // Resolved through the application context at construction, so the width is fixed in
            // pixels for the fragment's lifetime.
            _windowWidth = Application.Context.Resources.GetDimensionPixelSize(windowWidthResId);
            _softInputMode = softInputMode;
        }

        public IToastManager ToastManager => _toastManager ??= new ToastManager(this);

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Set before the dialog is shown so the keyboard behavior holds from the first
            // display.
            dialog.Window.SetSoftInputMode(_softInputMode);

            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(LayoutResourceId, container, false)!;
        }

        /// <summary>
        /// The window exists only after base.OnStart, and these settings are reapplied on every
        /// start.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.popup_background);
            // Width is the fixed pixel value; height follows the inflated content.
            Dialog.Window.SetLayout(_windowWidth, ViewGroup.LayoutParams.WrapContent);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            SubscriptionsDisposer.Dispose();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Reads the field so no toast manager is created only to hide it.
            _toastManager?.Hide();

            base.OnDismiss(dialog);
        }

        protected virtual void OnViewInteractionFailure(MvxValueEventArgs<BaseInteractionResult> e) =>
            ToastManager.Show(e.Value.ErrorMessage, 3);
    }
}
