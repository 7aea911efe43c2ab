/*
 * Base for bottom sheet dialog fragments bound to an MvvmCross view model, with the layout
 * supplied by the subclass. The dialog opens fully expanded, and the layout is inflated through
 * the binding context so its bindings attach to the view model. Subclasses add their subscriptions
 * to a shared disposer, which is disposed when the view is destroyed. The toast helper is created
 * on first use, and any toast it shows is hidden when the sheet is dismissed.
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
using MvvmCross.DroidX.Material;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using IDialogInterface = Android.Content.IDialogInterface;

namespace MelneLin.Android.Fragments
{
    public abstract class BottomSheetFragment<TViewModel> : MvxBottomSheetDialogFragment<TViewModel>
        where TViewModel : MvxViewModel
    {
        private ToastManager _toastManager;

        protected abstract int LayoutResourceId { get; }

        protected CompositeDisposable SubscriptionsDisposer { get; } = new CompositeDisposable();

        public IToastManager ToastManager => _toastManager ??= new ToastManager(this);

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The cast assumes the base class builds a Material BottomSheetDialog; any other
            // dialog type throws InvalidCastException here.
            var dialog = (Google.Android.Material.BottomSheet.BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
            dialog.Behavior.State = Google.Android.Material.BottomSheet.BottomSheetBehavior.StateExpanded;

            return dialog;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetStyle(StyleNormal, Resource.Style.Theme_MvvmCross_BottomSheetDialog);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The base call's return value is discarded, and the bound inflation result becomes
            // the view, attached to nothing since attachToRoot is false.
            return this.BindingInflate(LayoutResourceId, container, false)!;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            SubscriptionsDisposer.Dispose();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Uses the field, not the property, so a dismiss never creates a toast manager just to
            // hide it.
            _toastManager?.Hide();

            base.OnDismiss(dialog);
        }

        /// <summary>
        /// Shows the failed interaction's error message, passing 3 as the display argument.
        /// </summary>
        protected virtual void OnViewInteractionFailure(MvxValueEventArgs<BaseInteractionResult> e) =>
            ToastManager.Show(e.Value.ErrorMessage, 3);
    }
}
