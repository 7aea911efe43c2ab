/*
 * Shows scan point clouds in a 3D render view beside a list of scans whose selection toggles each
 * cloud's visibility. On a compact smallest width the list sits in a bottom sheet that the layers
 * button expands; otherwise it sits in a floating window that the layers button shows and a close
 * button hides. Reactive subscriptions redraw the scene when the scans collection is replaced or
 * when an item's selection changes. A binding set feeds the error texts, the progress indicator,
 * item taps and the adapter's items. The layers button and the error panel are shown or hidden
 * from the error title and page state.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Models;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views;
using MelneLin.Android.Views.Rtc;
using MelneLin.Android.Views.UiControls;
using MelneLin.ViewModels.Alrinor;
using MelneLin.ViewModels.Alrinor.Items;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using ReactiveUI;
using Color = Android.Graphics.Color;
using Drawable = Android.Graphics.Drawables.Drawable;
using MvvmCross.IoC;
using Object = Java.Lang.Object;
using Object1 = Java.Lang.Object;
using View = Android.Views.View;
using MelneLin.Helpers;
using Google.Android.Material.ProgressIndicator;
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;



namespace MelneLin.Android.Activities.Alrinor
{

	/// <summary>
	/// Listing these configuration changes keeps Android from recreating the activity on rotation,
	/// keyboard or screen-size changes, so the scene and subscriptions survive them.
	/// </summary>
	[MvxActivityPresentation]
	[Activity(ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
	public class RtcVisScansActivity : BaseActivity<RtcVisScansViewModel>
	{

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// The layout has to be set before any FindViewById call below, or those lookups find
			// nothing.
			SetContentView(Resource.Layout.activity_rtc_visscans);

			Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
			Toolbar.Title = ViewModel.NavigationParameter.ProjectItem.Name;
			Toolbar.Background = null;

			RtcRenderView scene = FindViewById<RtcRenderView>(Resource.Id.scene);
			CircularProgressIndicator progressIndicator = FindViewById<CircularProgressIndicator>(Resource.Id.progressIndicator);
			View errorPanel = FindViewById<View>(Resource.Id.errorText);
			View mainPanel = FindViewById<View>(Resource.Id.mainPanel);
			MaterialButton layersButton = FindViewById<MaterialButton>(Resource.Id.sceneModeButton);
			MvxRecyclerView scansRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.scansRecyclerView);
			// Assigned in exactly one branch below, then attached to the layers button at the end
			// of both.
			DefaultClickListener onClickListener;

			if (IsCompactSmallestWidth)
			{
				ConstraintLayout bottomSheet = FindViewById<ConstraintLayout>(Resource.Id.scansBottomSheet);
				BottomSheetBehavior bottomSheetBehavior = BottomSheetBehavior.From(bottomSheet);
				bottomSheetBehavior.FitToContents = true;
				bottomSheetBehavior.SkipCollapsed = true;
				bottomSheetBehavior.Hideable = true;
				// Hideable must be true for StateHidden to be accepted; with SkipCollapsed,
				// dismissing the expanded sheet goes straight back to hidden.
				bottomSheetBehavior.State = BottomSheetBehavior.StateHidden;

				// The clicked view is ignored because only the layers button uses this listener in
				// the compact layout.
				onClickListener = new DefaultClickListener((_) =>
				{
					bottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
				});

				Subscriptions.Add(ViewModel
					.WhenValueChanged(x => x.ScansCollection)
					.Subscribe(collection =>
					{
						// Clouds drawn here get no IsVisible value; per-item visibility is applied
						// only by the throttled selection handler further down.
						scene.DrawPointClouds(collection.Select(x => new RtcRenderPointCloud(x.PointCloud)));

						using DisplayMetrics displayMetrics = Resources.DisplayMetrics;

						// The sheet is capped at half the screen height by shrinking only the
						// list, not the sheet's other content.
						int maximumWindowHeight = displayMetrics.HeightPixels / 2;

						if (bottomSheet.Height <= maximumWindowHeight)
							return;

						var layoutParams = scansRecyclerView.LayoutParameters;

						// The non-list part of the sheet is kept and the list gets the rest:
						// screen 2000 px gives a cap of 1000; a 1200 px sheet with a 1000 px list
						// has 200 px of other content, so the list becomes 800 px and the sheet
						// 1000 px.
						layoutParams.Height = maximumWindowHeight - (bottomSheet.Height - scansRecyclerView.Height);
						scansRecyclerView.LayoutParameters = layoutParams;
					}));
			}
			else
			{
				FloatingWindowLayout scansWindow = FindViewById<FloatingWindowLayout>(Resource.Id.scansFloatingWindow);
				MaterialButton windowCloseButton = FindViewById<MaterialButton>(Resource.Id.windowCloseButton);
				global::Android.Widget.TextView headerTitle = FindViewById<global::Android.Widget.TextView>(Resource.Id.headerTitle);

				onClickListener = new DefaultClickListener((v) =>
				{
					// One listener serves both the layers button and the window's close button, so
					// the view id picks the action.
					switch (v.Id)
					{
						case Resource.Id.sceneModeButton:
							scansWindow.Show();
							break;

						case Resource.Id.windowCloseButton:
							scansWindow.Hide(true);
							break;
					}
				});

				headerTitle.Text = ViewModel.TextProvider.GetText("RtcVisScans.ScansCollection.Title");
				windowCloseButton.SetOnClickListener(onClickListener);
				// The window stays hidden until the layers button calls Show.
				scansWindow.IsHiddenInitially = true;

				// Post queues the scroll on the view's message queue, so it runs after OnCreate
				// returns rather than during setup.
				mainPanel.Post(() =>
				{
					scansRecyclerView.ScrollToPosition(0);
				});

				Subscriptions.Add(ViewModel
					.WhenValueChanged(x => x.ScansCollection)
					.Subscribe(collection =>
					{
						scene.DrawPointClouds(collection.Select(x => new RtcRenderPointCloud(x.PointCloud)));
					}));
			}

			layersButton.SetOnClickListener(onClickListener);

			// The adapter gets this activity's binding context so that each row's bindings resolve
			// against its scan item.
			RtcVisScansAdapter rtcVisScansAdapter = new RtcVisScansAdapter((IMvxAndroidBindingContext)BindingContext, ViewModel)
			{
				ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.list_item_scan_rtc)
			};

			scansRecyclerView.SetLayoutManager(new LinearLayoutManagerWrapper(this, LinearLayoutManager.Vertical, false));
			scansRecyclerView.SetAdapter(rtcVisScansAdapter);
			scansRecyclerView
				.AddItemDecoration(new RtcVisScansCheckboxesItemDecoration(this, 1)
				{
					Drawable = GetDrawable(Resource.Drawable.thin_divider)
				});

			// None of these bindings take effect until Apply is called.
			MvxFluentBindingDescriptionSet<IMvxAndroidView<RtcVisScansViewModel>, RtcVisScansViewModel> set = this.CreateBindingSet<IMvxAndroidView<RtcVisScansViewModel>, RtcVisScansViewModel>();
			set.Bind(FindViewById<global::Android.Widget.TextView>(Resource.Id.errorTitle))
				.For(x => x.Text)
				.To(vm => vm.ErrorTitle);
			set.Bind(FindViewById<global::Android.Widget.TextView>(Resource.Id.errorSubTitle))
				.For(x => x.Text)
				.To(vm => vm.ErrorSubtitle);
			// The progress indicator is visible only while the page state is Loading.
			set.Bind(progressIndicator)
				.For(x => x.BindVisible())
				.To(vm => vm.State)
				.WithConversion(new AnyExpressionConverter<PageStateType, bool>(v => v == PageStateType.Loading, false));
			set.Bind(scansRecyclerView)
				.For(x => x.ItemClick)
				.To(vm => vm.ScanTapCommand);
			// The list and the scene both read ScansCollection, so a rebinding here and the
			// WhenValueChanged subscriptions above react to the same replacement.
			set.Bind(rtcVisScansAdapter)
				.For(x => x.ItemsSource)
				.To(vm => vm.ScansCollection);
			set.Apply();

			Subscriptions.AddRange(new[] {

				Observable
					.FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
						h => ViewModel.ViewInteraction.RequestedFailure += h,
						h => ViewModel.ViewInteraction.RequestedFailure -= h)
					.Subscribe(e => OnViewInteractionFailure(e.EventArgs)),

				ViewModel.ScansCollection
					.ToObservableChangeSet()
					.WhenPropertyChanged(x => x.IsSelected)
					.Throttle(TimeSpan.FromMilliseconds(500))
					.ObserveOn(RxApp.MainThreadScheduler)
					.Subscribe((_) =>
					{

						// Throttle waits until 500 ms pass with no further IsSelected change, so
						// toggling several checkboxes quickly yields one redraw; ObserveOn brings
						// that redraw back to the UI thread, where the render view must be
						// touched.
						scene.DrawPointClouds(ViewModel.ScansCollection.Select(x => new RtcRenderPointCloud(x.PointCloud)
						{
							IsVisible = x.IsSelected
						}));

					}),

				ViewModel.WhenAnyValue(
						vm => vm.ErrorTitle,
						vm => vm.State,
						(ErrorTitle, State) => (ErrorTitle, State))
					.Subscribe(x =>
					{
						// Only a non-empty error title counts as an error; the page state does not
						// affect the error panel.
						bool isError = !string.IsNullOrEmpty(x.ErrorTitle);

						errorPanel.Visibility = isError ? ViewStates.Visible : ViewStates.Gone;
						// The layers button shows only once the page has its content and no error
						// title is set, so the scan list can't be opened while loading or failing.
						layersButton.Visibility = isError || x.State != PageStateType.Content ? ViewStates.Gone : ViewStates.Visible;
					}),

			});
		}
	}
}
