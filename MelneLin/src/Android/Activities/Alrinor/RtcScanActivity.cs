/*
 * Drives a scanning screen whose views follow the view model's state flags. OnCreate inflates the
 * layout, wires the toolbar menu and back handling, and binds each view to State, ScanName,
 * CurrentEstimation or commands, then subscribes to State and PointCloudsCollection for the
 * effects that bindings cannot express. These include the header blink, the animation timing and
 * the point cloud redraws. The progress area is a bottom sheet on compact smallest widths and a
 * floating window otherwise, and the two paths configure different views. OnDestroy removes the
 * back-press callback that OnCreate registered.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content.Res;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.Rtc;
using MelneLin.Android.Views.UiControls;
using MelneLin.ViewModels.Alrinor;
using Com.Airbnb.Lottie;
using DynamicData;
using DynamicData.Binding;
using Google.Android.Material.ProgressIndicator;
using SolbeRio.Definitions.Graphics;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneLin.Android.Definitions.Models;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneLin.Android.Activities.Alrinor
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class RtcScanActivity : BaseActivity<RtcScanViewModel>
    {
        /// <summary>
        /// Kept in a field only so that OnDestroy can remove the callback registered in OnCreate.
        /// </summary>
        private DefaultOnBackPressedCallback? _onBackPressedCallback = null;

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_rtc_scan);

            // Assigns the Toolbar property inherited from the base activity, so the later bindings
            // and the landscape constraints can refer to it.
            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar)!;
            Toolbar.Background = null;
            Toolbar.InflateMenu(Resource.Menu.menu_rtc_scan_scan_settings);
            // The listener ignores which item was clicked, so every menu item runs the scan
            // settings command.
            Toolbar.SetOnMenuItemClickListener
            (
                new DefaultToolbarMenuClickListener((IMenuItem c) =>
                {
                    ViewModel.ScanSettingsCommand.ExecuteAsync();

                    // Returning true tells the toolbar that the click was handled.
                    return true;
                })
            );

            var menuButton = Toolbar.Menu.FindItem(Resource.Id.menu_scan_settings);
            var lottie = FindViewById<LottieAnimationView>(Resource.Id.lottie_scanning)!;
            var scanHeader = FindViewById<TextView>(Resource.Id.text_view_scan_header)!;
            var renderScene = FindViewById<RtcRenderView>(Resource.Id.render_scene)!;
            var estimation = FindViewById<TextView>(Resource.Id.text_view_estimation)!;
            var stopScanButton = FindViewById<ExtendedButton>(Resource.Id.button_stop_scanning)!;
            var progressBar = FindViewById<CircularProgressIndicator>(Resource.Id.progress_bar_preparing)!;

            Google.Android.Material.BottomSheet.BottomSheetBehavior? progressBottomSheetBehavior = null;
            // Compact smallest-width layouts use a non-draggable, hideable bottom sheet for
            // progress. Other layouts use a floating window and a button_new_scan view that only
            // they look up.
            if (IsCompactSmallestWidth)
            {
                var progressBottomSheet = FindViewById(Resource.Id.progress_bottom_sheet);

                progressBottomSheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior.From(progressBottomSheet!);
                progressBottomSheetBehavior.Draggable = false;
                progressBottomSheetBehavior.Hideable = true;
            }
            else
            {
                var progressWindow = FindViewById<FloatingWindowLayout>(Resource.Id.floating_window_progress)!;
                // Matches the window's first visibility to the current state, so it does not flash
                // in or out before the State subscription runs.
                progressWindow.IsHiddenInitially = !ViewModel.State.IsInScanProcess();

                var parent = FindViewById<ConstraintLayout>(Resource.Id.parent)!;
                parent.AddConfigChangedView((_) => SetLayoutPositions());

                // Posting defers the layout work until the window is attached. The State
                // subscription is added inside this action, so Show and Hide are only called after
                // the first positioning.
                progressWindow.Post(() =>
                {
                    SetLayoutPositions();

                    Subscriptions.Add
                    (
                        ViewModel.WhenValueChanged(x => x.State).Subscribe
                        (
                            (x) =>
                            {
                                if (x.IsInScanProcess())
                                {
                                    progressWindow.Show();
                                }
                                else
                                {
                                    progressWindow.Hide(true);
                                }
                            }
                        )
                    );
                });

                // Re-run on each configuration change. In portrait, the animation is centred
                // vertically in the parent. In landscape, it sits between the toolbar's bottom and
                // the progress window's top, so the window does not cover it.
                void SetLayoutPositions()
                {
                    var set = new ConstraintSet();
                    set.Clone(parent);

                    if (this.IsPortrait())
                    {
                        set.Connect(lottie.Id, (int)ConstraintType.Top, parent.Id, (int)ConstraintType.Top);
                        set.Connect(lottie.Id, (int)ConstraintType.Bottom, parent.Id, (int)ConstraintType.Bottom);
                    }
                    else
                    {
                        set.Connect(lottie.Id, (int)ConstraintType.Top, Toolbar.Id, (int)ConstraintType.Bottom);
                        set.Connect(lottie.Id, (int)ConstraintType.Bottom, progressWindow.Id, (int)ConstraintType.Top);
                    }

                    set.ApplyTo(parent);
                }
            }

            // Enabled from the start. While the state is in a scan process, a back press is
            // swallowed, so the user cannot leave mid-scan.
            OnBackPressedDispatcher.AddCallback(_onBackPressedCallback = new DefaultOnBackPressedCallback(() =>
            {
                if (ViewModel?.State.IsInScanProcess() == true)
                {
                    return;
                }

                ViewModel?.NavigateBackCommand.Execute();
            }, true));

            // Fades the header between full and 20% opacity, one second per direction, reversing
            // forever. The State subscription below starts and cancels it.
            var scanHeaderBlinkAnimation = ObjectAnimator.OfFloat(scanHeader, "Alpha", 1f, .2f)!;
            scanHeaderBlinkAnimation.SetDuration(1000);
            scanHeaderBlinkAnimation.RepeatMode = ValueAnimatorRepeatMode.Reverse;
            scanHeaderBlinkAnimation.RepeatCount = ValueAnimator.Infinite;

            // The using statement disposes the binding set when OnCreate returns, after Apply has
            // been called.
            using var bindingSet = CreateBindingSet();
            // A null icon removes the back arrow while scanning, in line with the blocked back
            // press.
            bindingSet.Bind(Toolbar).For(x => x.NavigationIcon).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, Drawable>
            (
                (x) =>
                {
                    if (x.IsInScanProcess() == false)
                    {
                        return Resources.GetDrawable(Resource.Drawable.ic_arrow_back_white, null) as Drawable;
                    }

                    return null;
                }
            ));
            bindingSet.Bind(Toolbar).For(x => x.Title).To(vm => vm.ScanName);
            bindingSet.Bind(lottie).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, bool>(x => x.IsInScanProcess()));
            bindingSet.Bind(renderScene).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, bool>(x => !x.IsInScanProcess()));
            bindingSet.Bind(scanHeader).For(x => x.Text).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, string>
            (
                x =>
                {
                    // PreparingToScan is tested first, so if both flags are set the preparing text
                    // wins. Any state with neither flag shows the applying text.
                    return x switch
                    {
                        _ when x.HasFlag(RtcScanViewStateType.PreparingToScan) => ViewModel.TextProvider.GetText("RtcScan.State.Preparing"),
                        _ when x.HasFlag(RtcScanViewStateType.Scanning) => ViewModel.TextProvider.GetText("RtcScan.State.Scanning"),
                        _ => ViewModel.TextProvider.GetText("RtcScan.State.Applying")
                    };
                }
            ));
            bindingSet.Bind(estimation).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, bool>(x => x.HasFlag(RtcScanViewStateType.Scanning)));
            // The custom format shows minutes and zero-padded seconds, so 95 seconds gives "1:35".
            // Whole hours are not shown.
            bindingSet.Bind(estimation).For(x => x.Text).To(vm => vm.CurrentEstimation).WithConversion(new AnyExpressionConverter<TimeSpan, string>(x => x.ToString("m\\:ss")));
            bindingSet.Bind(stopScanButton).For(x => x.BindClick()).To(vm => vm.StopScanCommand);
            bindingSet.Bind(stopScanButton).For(x => x.TextSource).ToTranslation("Scanner.Scanning.Stop");
            bindingSet.Bind(stopScanButton).For(x => x.State).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, ButtonState>
            (
                x =>
                {
                    // The stop button shows its loading look only while preparing; every other
                    // state uses the default look.
                    if (x.HasFlag(RtcScanViewStateType.PreparingToScan))
                    {
                        return ButtonState.Loading;
                    }
                    
                    return ButtonState.Default;
                }
            ));
            bindingSet.Bind(progressBar).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, bool>
            (
                x =>
                {
                    // The spinner covers two distinct waits: loading point clouds and
                    // reconnecting.
                    return x.HasFlag(RtcScanViewStateType.LoadingCloudPoints) || x.HasFlag(RtcScanViewStateType.Reconnecting);
                }
            ));

            if (!IsCompactSmallestWidth)
            {
                var newScanButton = FindViewById<ExtendedButton>(Resource.Id.button_new_scan)!;

                bindingSet.Bind(newScanButton).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<RtcScanViewStateType, bool>(x => !x.IsInScanProcess()));
                bindingSet.Bind(newScanButton).For(x => x.BindClick()).To(vm => vm.NewScanCommand);
                bindingSet.Bind(newScanButton).For(x => x.TextSource).ToTranslation("Scanner.NewScan");
            }

            bindingSet.Apply();

            Subscriptions.AddRange
            ([
                ViewModel.WhenValueChanged(x => x.State).Subscribe
                (
                    (x) =>
                    {
                        // Scan settings are hidden for as long as a scan process runs.
                        // progressBottomSheetBehavior is only non-null on the compact path, which
                        // is the same condition checked here.
                        menuButton!.SetVisible(x.IsInScanProcess() == false);

                        if (IsCompactSmallestWidth == true)
                        {
                            progressBottomSheetBehavior!.State = x.IsInScanProcess() ? Google.Android.Material.BottomSheet.BottomSheetBehavior.StateExpanded : Google.Android.Material.BottomSheet.BottomSheetBehavior.StateHidden;
                        }

                        if (x.HasFlag(RtcScanViewStateType.PreparingToScan))
                        {
                            // Rewinds the animation so that each new scan starts from the
                            // beginning.
                            lottie.Progress = 0f;
                        }

                        if (x.HasFlag(RtcScanViewStateType.PreparingToScan) || x.HasFlag(RtcScanViewStateType.FinishingScanning))
                        {
                            // Without this check, every State change during preparing or finishing
                            // would restart the blink from full opacity.
                            if (scanHeaderBlinkAnimation.IsRunning == false)
                            {
                                scanHeaderBlinkAnimation.Start();
                            }
                        }
                        else if (x.HasFlag(RtcScanViewStateType.PreparingToScan) == false && x.HasFlag(RtcScanViewStateType.FinishingScanning) == false)
                        {
                            // Cancel stops the blink wherever the alpha happens to be, so the
                            // alpha is reset to fully opaque.
                            scanHeaderBlinkAnimation.Cancel();
                            scanHeader.Alpha = 1f;
                        }

                        // Branch order matters: reconnecting freezes the animation even if the
                        // other flags are set, and finishing jumps it to the end.
                        if (x.HasFlag(RtcScanViewStateType.Reconnecting))
                        {
                            lottie.CancelAnimation();
                        }
                        else if (x.HasFlag(RtcScanViewStateType.FinishingScanning))
                        {
                            lottie.Progress = 1f;
                        }
                        else if (x.HasFlag(RtcScanViewStateType.Scanning) && lottie.IsAnimating == false)
                        {
                            // Speed scales inversely with the total estimate, so a 120-second scan
                            // gives 0.5. Progress treats CurrentEstimation as time remaining, so
                            // 30 seconds left of 120 gives 1 − 0.25 = 0.75. A zero total jumps
                            // straight to the end.
                            lottie.Speed = (float)(60d / ViewModel.TotalEstimation.TotalSeconds);
                            lottie.Progress = (float)((ViewModel.TotalEstimation.TotalSeconds == 0 ? 1d : 1d - ViewModel.CurrentEstimation.TotalSeconds / ViewModel.TotalEstimation.TotalSeconds));
                            // Only runs when the animation is not already playing, so repeated
                            // Scanning updates do not reset its position.
                            lottie.ResumeAnimation();
                        }
                    }
                ),
                ViewModel.WhenValueChanged(x => x.PointCloudsCollection, false).Subscribe
                (
                    (collection) =>
                    {
                        // Passing false skips the initial value, so only later changes trigger a
                        // draw. Each change redraws the whole collection, wrapping every item in
                        // an RtcRenderPointCloud.
                        renderScene.DrawPointClouds(collection.Select(x => new RtcRenderPointCloud(x)));
                    }
                )
            ]);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The null-forgiving operator relies on OnCreate having registered the callback before
            // the activity is destroyed.
            _onBackPressedCallback!.Remove();
        }
    }
}
