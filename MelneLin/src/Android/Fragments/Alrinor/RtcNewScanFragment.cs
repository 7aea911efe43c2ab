/*
 * Shows a dialog where the user picks scan settings (resolution, image capture, double scanning,
 * visual tracking and a scan name) and then starts or cancels the scan. Labels, the name field,
 * the two buttons and the progress bar are bound through one MvvmCross binding set. Settings sync
 * both ways. A single listener on the four toggle groups writes each checked button into
 * ViewModel.Settings. Subscriptions on those settings re-check the matching button, with the
 * listener briefly detached so the change is not written back. A further subscription on
 * Estimation and State drives the scan button's look. Each piece of listener wiring has a matching
 * disposable handed to SubscriptionsDisposer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using MelneLin.Android.Definitions.Types;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.ViewModels.Alrinor;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using AutoMapper;
using Google.Android.Material.Button;
using Google.Android.Material.ProgressIndicator;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;
using DynamicData.Binding;

namespace MelneLin.Android.Fragments.Alrinor
{
   /// <summary>
   /// MvvmCross presents this view as a dialog fragment that the user can dismiss.
   /// </summary>
   [MvxDialogFragmentPresentationAttribute(Cancelable = true)]
   public class RtcNewScanFragment : FloatingDialogFragment<RtcNewScanViewModel>
   {
      protected override int LayoutResourceId => Resource.Layout.fragment_new_scan_rtc;
      /// <summary>
      /// Used in both directions: button id to resolution when the user checks a button, and
      /// resolution to button id (via First) when the setting changes. Each RtcResolutionType that
      /// Settings can hold needs exactly one entry here.
      /// </summary>
      readonly IReadOnlyDictionary<int, RtcResolutionType> _resolutionButtonsToResolutionTypeMap;

      /// <summary>
      /// SoftInput.StateAlwaysHidden keeps the keyboard closed when the dialog opens, even though
      /// it contains the scan name field.
      /// </summary>
      public RtcNewScanFragment() : base(SoftInput.StateAlwaysHidden)
      {
         _resolutionButtonsToResolutionTypeMap = new Dictionary<int, RtcResolutionType>
         {
            { Resource.Id.lowResolutionButton, RtcResolutionType.Low },
            { Resource.Id.mediumResolutionButton, RtcResolutionType.Medium },
            { Resource.Id.highResolutionButton, RtcResolutionType.High },
         };
      }

      /// <summary>
      /// Groups the views that back each setting, so that wiring and teardown below can loop over
      /// the four toggle groups together.
      /// </summary>
      private class Settings
      {
         public Settings(
            MaterialButtonToggleGroup resolutionGroup,
            MaterialButtonToggleGroup captureImagesGroup,
            MaterialButtonToggleGroup doubleScanningGroup,
            MaterialButtonToggleGroup visualTrackingGroup,
            Google.Android.Material.TextField.TextInputEditText scanName)
         {
            ResolutionGroup = resolutionGroup;
            CaptureImagesGroup = captureImagesGroup;
            DoubleScanningGroup = doubleScanningGroup;
            VisualTrackingGroup = visualTrackingGroup;
            ScanName = scanName;
         }

         public MaterialButtonToggleGroup ResolutionGroup { get; }
         public MaterialButtonToggleGroup CaptureImagesGroup { get; }
         public MaterialButtonToggleGroup DoubleScanningGroup { get; }
         public MaterialButtonToggleGroup VisualTrackingGroup { get; }
         public Google.Android.Material.TextField.TextInputEditText ScanName { get; }
      }

      public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
      {
         // The root view returned by the base class is the one every FindViewById below searches
         // and the one this method returns.
         var v = base.OnCreateView(inflater, container, savedInstanceState);
         var parent = v.FindViewById<ConstraintLayout>(Resource.Id.dialogParent);
         var settings = new Settings(v.FindViewById<MaterialButtonToggleGroup>(Resource.Id.resolutionToggleGroup),
                         v.FindViewById<MaterialButtonToggleGroup>(Resource.Id.captureImagesToggleGroup),
                                       v.FindViewById<MaterialButtonToggleGroup>(Resource.Id.doubleScanningToggleGroup),
                                               v.FindViewById<MaterialButtonToggleGroup>(Resource.Id.visualTrackingToggleGroup),
                                                     v.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.scanNameLayout));
         var scan = v.FindViewById<ExtendedButton>(Resource.Id.scan);
         var scanBusyProgress = v.FindViewById<LinearProgressIndicator>(Resource.Id.scanProgressBar);

         // Defer setting spinner's track thickness, so its size is already calculated on layout.
         scan.Post(() => scanBusyProgress.TrackThickness = scan.Height);

         var scroll = v.FindViewById<NestedScrollView>(Resource.Id.scroll);
         // The mediator looks at the scroll view and the divider view and decides whether the
         // divider should be shown.
         var scrollWithDividerMediator = new NestedScrollWithDividersMediator(scroll, v.FindViewById(Resource.Id.divider));
         // Posting to the parent defers the divider check until after the current layout pass, so
         // it sees final sizes.
         void scrollAction() => parent.Post(() => scrollWithDividerMediator.ShowDividersIfNeeded());
         var scrollGlobalLayoutListener = new DefaultGlobalLayoutListener(scrollAction);

         // Runs the check once right away. The global layout listener only fires later, on layout
         // changes, once it is attached further down.
         scrollAction();

         // Bindings are collected here and only take effect when Apply is called after the last
         // Bind.
         var bindingSet = this.CreateBindingSet();

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.title))
            .For(x => x.Text)
            .ToTranslation("Scanner.NewScan");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.resolutionLabel))
            .For(x => x.Text)
            .ToTranslation("RtcScanSettings.Resolution.Label");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.captureImagesLabel))
           .For(x => x.Text)
           .ToTranslation("RtcScanSettings.CaptureImages.Label");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.doubleScanningLabel))
           .For(x => x.Text)
           .ToTranslation("RtcScanSettings.DoubleScanning.Label");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.doubleScanningDescription))
            .For(x => x.Text)
            .ToTranslation("RtcScanSettings.DoubleScanning.Description");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.visualTrackingLabel))
          .For(x => x.Text)
          .ToTranslation("RtcScanSettings.VisualTracking.Label");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.visualTrackingDescription))
           .For(x => x.Text)
           .ToTranslation("RtcScanSettings.VisualTracking.Description");

         bindingSet.Bind(v.FindViewById<global::Android.Widget.TextView>(Resource.Id.scanNameTitle))
           .For(x => x.Text)
           .ToTranslation("Scanner.ScanName.Title");

         // The hint and the title above the field use the same translation key.
         bindingSet.Bind(settings.ScanName)
            .For(x => x.Hint)
            .ToTranslation("Scanner.ScanName.Title");

         bindingSet.Bind(settings.ScanName)
            .For(x => x.Text)
            .To(vm => vm.Settings.ScanName);

         bindingSet.Bind(scan)
           .For(x => x.BindClick())
           .To(vm => vm.ScanCommand);

         bindingSet.Bind(v.FindViewById<MaterialButton>(Resource.Id.cancel))
           .For(x => x.BindClick())
           .To(vm => vm.NavigateBackCommand);

         // The custom binding name must match a target binding registered for
         // LinearProgressIndicator. The converter turns a 0–1 fraction into a percentage: null
         // becomes 0, and 0.375 becomes 37.5, which the int cast truncates to 37.
         bindingSet.Bind(scanBusyProgress)
            .For("LinearProgressIndicatorProgressBinding")
            .To(vm => vm.ScanProgress)
            .WithConversion(new AnyExpressionConverter<double?, int>(x => (int) (x.GetValueOrDefault() * 100)));

         bindingSet.Apply();

         // One listener serves all four groups and dispatches on group.Id. When a button loses its
         // check it reports isChecked false; those calls are ignored, so only the newly checked
         // button updates Settings.
         var settingsButtonsGroupsCheckedListener = new DefaultButtonCheckedListener((group, buttonId, isChecked) =>
         {
            if (!isChecked)
            {
               return;
            }

            switch (group.Id)
            {
               case Resource.Id.resolutionToggleGroup:
                  // The indexer throws KeyNotFoundException if a button in this group has no entry
                  // in the map.
                  ViewModel.Settings.Resolution = _resolutionButtonsToResolutionTypeMap[buttonId];

                  break;
               case Resource.Id.captureImagesToggleGroup:
                  // Every boolean setting compares against its "on" button id. Any other button in
                  // the group, such as captureImagesDisabled, yields false.
                  ViewModel.Settings.IsCapturingImage = buttonId == Resource.Id.captureImagesEnabled;

                  break;
               case Resource.Id.doubleScanningToggleGroup:
                  ViewModel.Settings.IsDoubleScanning = buttonId == Resource.Id.doubleScanning;

                  break;
               case Resource.Id.visualTrackingToggleGroup:
                  ViewModel.Settings.IsVisualTracking = buttonId == Resource.Id.visualTrackingOn;

                  break;
            }
         });

         foreach (var buttonGroup in new[] { settings.ResolutionGroup,
                                             settings.CaptureImagesGroup,
                                             settings.DoubleScanningGroup,
                                             settings.VisualTrackingGroup })
         {
            // The same listener instance is attached to every group, so it can be detached by
            // reference during teardown.
            buttonGroup.AddOnButtonCheckedListener(settingsButtonsGroupsCheckedListener);
         }

         // Attached only now, after the binding set is applied. The first disposable below removes
         // it again.
         scroll.ViewTreeObserver.AddOnGlobalLayoutListener(scrollGlobalLayoutListener);

         // Each entry undoes or ends one piece of wiring from this method, and all of them are
         // released together by SubscriptionsDisposer.
         SubscriptionsDisposer.AddSubscriptions([
            Disposable.Create(() => scroll.ViewTreeObserver.RemoveOnGlobalLayoutListener(scrollGlobalLayoutListener)),
            ViewModel.Settings.WhenValueChanged(x => x.Resolution, true)
               .Subscribe(x =>
               {
                  // Check would fire the shared listener and write the value straight back into
                  // Settings. All listeners on the group are cleared first, and the shared one is
                  // re-added afterwards. This clears every listener on the group, not only the
                  // shared one.
                  settings.ResolutionGroup.ClearOnButtonCheckedListeners();
                  // First throws InvalidOperationException if the resolution has no entry in the
                  // map.
                  settings.ResolutionGroup.Check(_resolutionButtonsToResolutionTypeMap.First(m => m.Value == x).Key);
                  settings.ResolutionGroup.AddOnButtonCheckedListener(settingsButtonsGroupsCheckedListener);
               }),
            ViewModel.Settings.WhenValueChanged(x => x.IsCapturingImage, true)
               .Subscribe(x =>
               {
                  settings.CaptureImagesGroup.ClearOnButtonCheckedListeners();
                  settings.CaptureImagesGroup.Check(x ? Resource.Id.captureImagesEnabled : Resource.Id.captureImagesDisabled);
                  settings.CaptureImagesGroup.AddOnButtonCheckedListener(settingsButtonsGroupsCheckedListener);
               }),
            ViewModel.Settings.WhenValueChanged(x => x.IsDoubleScanning, true)
               .Subscribe(x =>
               {
                  settings.DoubleScanningGroup.ClearOnButtonCheckedListeners();
                  settings.DoubleScanningGroup.Check(x ? Resource.Id.doubleScanning : Resource.Id.singleScanning);
                  settings.DoubleScanningGroup.AddOnButtonCheckedListener(settingsButtonsGroupsCheckedListener);
               }),
            ViewModel.Settings.WhenValueChanged(x => x.IsVisualTracking, true)
               .Subscribe(x =>
               {
                  settings.VisualTrackingGroup.ClearOnButtonCheckedListeners();
                  settings.VisualTrackingGroup.Check(x ? Resource.Id.visualTrackingOn : Resource.Id.visualTrackingOff);
                  settings.VisualTrackingGroup.AddOnButtonCheckedListener(settingsButtonsGroupsCheckedListener);
               }),
            ViewModel.WhenAnyValue(
                                 vm => vm.Estimation,
                                 vm => vm.State)
               .Subscribe(x =>
               {
                  // State is checked as flags, so several can be set at once. IsScanning is tested
                  // first and wins over the loading flags.
                  if (x.Item2.HasFlag(RtcNewScanViewStateType.IsScanning))
                  {
                     scan.State = ButtonState.Disabled;
                     // While a scan runs, the button is disabled, shows the translated busy text
                     // and has no icon.
                     scan.Text = ViewModel.TextProvider.GetText("ScannerBusyBottomSheet.Button");
                     scan.Icon = null;
                  }
                  else if (x.Item2.HasFlag(RtcNewScanViewStateType.CalculatingEstimate) ||
                           x.Item2.HasFlag(RtcNewScanViewStateType.StartScanning))
                  {
                     // Loading changes only the state, so the text and icon from the previous case
                     // stay in place.
                     scan.State = ButtonState.Loading;
                  }
                  else
                  {
                     scan.State = ButtonState.Default;
                     // Custom format with an escaped colon: minutes unpadded and seconds as two
                     // digits, so 125 seconds shows as "2:05".
                     scan.Text = x.Item1.ToString("m\\:ss");
                     scan.SetIconResource(Resource.Drawable.ic_rtc);
                  }
               }),
            Disposable.Create(() =>
            {
               // Mirrors the registration loop above. It detaches the shared listener from each
               // group, including a listener re-added by the setting subscriptions.
               foreach (var buttonGroup in new[] { settings.ResolutionGroup,
                                                   settings.CaptureImagesGroup,
                                                   settings.DoubleScanningGroup,
                                                   settings.VisualTrackingGroup })
               {
                  buttonGroup.RemoveOnButtonCheckedListener(settingsButtonsGroupsCheckedListener);
               }
            })]);

         return v;
      }
   }
}
