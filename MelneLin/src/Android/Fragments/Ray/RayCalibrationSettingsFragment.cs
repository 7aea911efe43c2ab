/*
 * Shows a bottom sheet whose single button starts calibration file selection. After the base view
 * is built, it sets the image and localized texts, binds the button's click to the view model's
 * file-selection command and its look to the view model's page state, and forwards view-model
 * failure requests to the inherited failure handler. The failure subscription is kept in the
 * inherited disposer, so the event handler is detached when that disposer is disposed.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Fragments.Common;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Ray;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;
using static Android.Views.ViewGroup;

namespace MelneLin.Android.Fragments.Ray
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class RayCalibrationSettingsFragment : CommonBottomSheetFragment<RayCalibrationSettingsViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            Image.SetImageResource(Resource.Drawable.ray_1);

            Header.Text = ViewModel.TextProvider.GetText("RayCalibrationSettings.Header");
            Message.Text = ViewModel.TextProvider.GetText("RayCalibrationSettings.Message");
            Button.Text = ViewModel.TextProvider.GetText("RaySettingsWithFilePicker.Button");

            Button.AddLoader();

            var set = CreateBindingSet();

            set.Bind(Button)
                .For(x => x.BindClick())
                .To(vm => vm.SelectCalibrationFileCommand);

            // Only Loading maps to the loading look; every other page state shows the default
            // button.
            set.Bind(Button)
                .For(x => x.State)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<PageStateType, ButtonState>(x =>
                    x == PageStateType.Loading ? ButtonState.Loading : ButtonState.Default));

            // Neither binding is active until Apply runs.
            set.Apply();

            // FromEventPattern attaches the handler on Subscribe and detaches it when the
            // subscription is disposed.
            SubscriptionsDisposer.Add(Observable
                .FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
                    h => ViewModel.ViewInteraction.RequestedFailure += h,
                    h => ViewModel.ViewInteraction.RequestedFailure -= h)
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs)));

            return view;
        }
    }
}
