/*
 * Shows a bottom-sheet dialog for a Ray software update, and drives all of it from one view-model
 * value, State. OnCreateView gets the inflated layout from the base class and binds each widget's
 * visibility, text, icon, progress and enabled flag to State through inline converters. It then
 * applies the bindings in one step. A separate subscription starts or stops a spinning refresh
 * icon as State changes, and OnDestroyView disposes that subscription. In Initial the sheet shows
 * the intro panel and update button; in any other state it shows the progress bar, refresh icon
 * and cancel button.
 */
using System;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Ray;
using DynamicData.Binding;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Google.Android.Material.ProgressIndicator;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneLin.Helpers;
using AndroidAnimation = Android.Views.Animations;

namespace MelneLin.Android.Fragments.Ray
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class RaySoftwareSettingsFragment : BottomSheetFragment<RaySoftwareSettingsViewModel>
    {
        /// <summary>
        /// Keeps the State subscription made in OnCreateView so that OnDestroyView can dispose it;
        /// each new view overwrites it.
        /// </summary>
        private IDisposable _stateSubscription;

        protected override int LayoutResourceId => Resource.Layout.fragment_ray_software_settings;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // The cast requires the dialog to be a BottomSheetDialog, because its Behavior is
            // bound below.
            var bottomSheetDialog = (BottomSheetDialog) Dialog;
            var initialState = view.FindViewById<View>(Resource.Id.lay_initial_state);
            var stateIcon = view.FindViewById<ImageView>(Resource.Id.img_state_icon);
            var refreshIcon = view.FindViewById<ImageView>(Resource.Id.img_refresh_icon);
            var stateHeader = view.FindViewById<TextView>(Resource.Id.tv_state_header);
            var stateMessage = view.FindViewById<TextView>(Resource.Id.tv_state_message);
            var progressIndicator = view.FindViewById<LinearProgressIndicator>(Resource.Id.progind_state);
            var updateSoftwareButton = view.FindViewById<MaterialButton>(Resource.Id.btn_update);
            var cancelButton = view.FindViewById<MaterialButton>(Resource.Id.btn_cancel);

            // Turns the icon one full circle about its own centre (0.5f, 0.5f relative to itself)
            // every 1500 ms. The linear interpolator keeps the speed even, and it repeats until
            // cleared.
            var refreshIconAnimation = new AndroidAnimation.RotateAnimation(0, 360, AndroidAnimation.Dimension.RelativeToSelf, 0.5f, AndroidAnimation.Dimension.RelativeToSelf, 0.5f)
            {
                Duration = 1500,
                Interpolator = new AndroidAnimation.LinearInterpolator(),
                RepeatCount = AndroidAnimation.Animation.Infinite
            };

            var bindingSet = CreateBindingSet();

            // The sheet can be swiped away only in Initial, so no update stage can be dismissed by
            // dragging.
            bindingSet.Bind(bottomSheetDialog.Behavior)
                .For(x => x.Hideable)
                .To(vm => vm.State)
                .WithConversion(new
                AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x == RaySoftwareSettingsStateType.Initial, false), null);

            // Invisible rather than Gone, so the panel keeps its space in the layout while hidden.
            bindingSet.Bind(initialState)
                .For(x => x.Visibility)
                .To(vm => vm.State)
                .WithConversion(new
                AnyExpressionConverter<RaySoftwareSettingsStateType, ViewStates>(x => x is RaySoftwareSettingsStateType.Initial ? ViewStates.Visible : ViewStates.Invisible, false), null);

            // The target binding is named by string; the converter returns a drawable resource id,
            // not a name.
            bindingSet.Bind(stateIcon)
                .For("MvxImageViewResourceNameTargetBinding")
                .To(vm => vm.State)
                .WithConversion(new
                AnyExpressionConverter<RaySoftwareSettingsStateType, int>(x => x is RaySoftwareSettingsStateType.Initial ? Resource.Drawable.ray_softsettings_initial : Resource.Drawable.ray_options, false), null);

            // Uses the same not-Initial test as the progress bar and cancel button, so all three
            // appear together.
            bindingSet.Bind(refreshIcon)
                .For(x => x.BindVisible())
                .To(vm => vm.State)
                .WithConversion(new
                AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x is not RaySoftwareSettingsStateType.Initial, false), null);

            bindingSet.Bind(stateHeader)
                .For(x => x.BindText())
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RaySoftwareSettingsStateType, string>(x => x is RaySoftwareSettingsStateType.Initial ? ViewModel.TextProvider.GetText("RaySoftwareSettings.InitialState.Header") : ViewModel.TextProvider.GetText("RaySoftwareSettings.ProcessState.Header"), false), null);

            // Each of the five states has its own text key; any other State value makes the
            // converter throw SwitchExpressionException.
            bindingSet.Bind(stateMessage)
                .For(x => x.BindText())
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RaySoftwareSettingsStateType, string>(x => x switch
                {
                    RaySoftwareSettingsStateType.Initial => ViewModel.TextProvider.GetText("RaySoftwareSettings.Initial.Message"),
                    RaySoftwareSettingsStateType.UploadingFile => ViewModel.TextProvider.GetText("RaySoftwareSettings.UploadingFile.Message"),
                    RaySoftwareSettingsStateType.InstallingSoftware => ViewModel.TextProvider.GetText("RaySoftwareSettings.InstallingSoftware.Message"),
                    RaySoftwareSettingsStateType.RestartingScanner => ViewModel.TextProvider.GetText("RaySoftwareSettings.RestartingScanner.Message"),
                    RaySoftwareSettingsStateType.ConnectingToScanner => ViewModel.TextProvider.GetText("RaySoftwareSettings.ConnectingToScanner.Message"),
                    _ => throw new SwitchExpressionException(x)
                }, false), null);

            bindingSet.Bind(progressIndicator)
                .For(x => x.BindVisible())
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x is not RaySoftwareSettingsStateType.Initial, false), null);

            // Progress is a fixed step per stage, not a measured amount. For example,
            // InstallingSoftware shows 35 and RestartingScanner 60, and no state sets 100. Initial
            // maps to 0 while the bar is hidden.
            bindingSet.Bind(progressIndicator)
                .For("LinearProgressIndicatorProgressBinding")
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RaySoftwareSettingsStateType, int>(x => x switch
                {
                    RaySoftwareSettingsStateType.Initial => 0,
                    RaySoftwareSettingsStateType.UploadingFile => 15,
                    RaySoftwareSettingsStateType.InstallingSoftware => 35,
                    RaySoftwareSettingsStateType.RestartingScanner => 60,
                    RaySoftwareSettingsStateType.ConnectingToScanner => 85,
                    _ => throw new SwitchExpressionException(x)
                }, false), null);

            // The update button takes its label from a translation key, runs UpdateSoftwareCommand
            // on click, and is visible only in Initial.
            bindingSet.Bind(updateSoftwareButton)
                .For(x => x.Text)
                .ToTranslation("RaySettingsWithFilePicker.Button");

            bindingSet.Bind(updateSoftwareButton)
                .For(x => x.BindClick())
                .To(vm => vm.UpdateSoftwareCommand);

            bindingSet.Bind(updateSoftwareButton)
                .For(x => x.BindVisible())
                .To(vm => vm.State)
                .WithConversion(new
                AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x is RaySoftwareSettingsStateType.Initial, false), null);

            // Cancel stays enabled through upload, install and restart, and is disabled only in
            // ConnectingToScanner.
            bindingSet.Bind(cancelButton)
                .For(x => x.Enabled)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x is not RaySoftwareSettingsStateType.ConnectingToScanner, false), null);

            bindingSet.Bind(cancelButton)
                .For(x => x.BindClick())
                .To(vm => vm.NavigateBackCommand);

            bindingSet.Bind(cancelButton)
                .For(x => x.BindVisible())
                .To(vm => vm.State)
                .WithConversion(new
                AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x is not RaySoftwareSettingsStateType.Initial, false), null);

            bindingSet.Bind(cancelButton)
                .For(x => x.BindText())
                .ToTranslation("Common.Cancel");

            // Uses the same rule as the cancel button's Enabled binding, so the dialog cannot be
            // cancelled while in ConnectingToScanner.
            bindingSet.Bind(this)
                .For(x => x.Cancelable)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RaySoftwareSettingsStateType, bool>(x => x is not RaySoftwareSettingsStateType.ConnectingToScanner, false), null);

            // The bindings declared above are created here, once the layout and all Bind calls are
            // in place.
            bindingSet.Apply();

            // Passing true emits the current State at once, so the icon is right on first display.
            // The null check keeps one rotation running across stage changes instead of restarting
            // it at each one. ClearAnimation on Initial lets the next stage start it again.
            _stateSubscription = ViewModel.WhenValueChanged(x => x.State, true)
                .Subscribe(state =>
                {
                    if (state is RaySoftwareSettingsStateType.Initial) refreshIcon.ClearAnimation();
                    else if (refreshIcon.Animation is null) refreshIcon.StartAnimation(refreshIconAnimation);
                });

            return view;
        }

        public override void OnDestroyView()
        {
            // The base teardown runs first, then the subscription is released.
            base.OnDestroyView();

            // Without disposing it, the handler would keep the old refreshIcon and fire on a
            // destroyed view. The null-conditional covers a view that was never created.
            _stateSubscription?.Dispose();
        }
    }
}
