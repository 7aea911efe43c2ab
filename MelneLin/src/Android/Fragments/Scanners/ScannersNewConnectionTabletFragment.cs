/*
 * Builds the tablet dialog version of the new-connection screen from the same layout as the phone
 * bottom sheet, adding a dialog width and a back button. It sets up the horizontal new-scanner
 * list and the vertical recent list. A NestedScrollWithDividersMediator decides whether the scroll
 * area's dividers are shown, rechecking after creation and on each configuration change reported
 * through the constraint layout. Unlike the phone version, the recent-section separator's
 * visibility is bound to the recent collection rather than set once.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Converters;
using MelneLin.Helpers;
using MelneLin.ViewModels.Scanners;
using Google.Android.Material.Button;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace MelneLin.Android.Fragments.Scanners;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class ScannersNewConnectionTabletFragment : FloatingDialogFragment<ScannersNewConnectionViewModel>, ITabletView
{
	protected override int LayoutResourceId
		=> Resource.Layout.fragment_new_connection;

	/// <summary>
	/// Passes the dialog_tablet_new_connection_width dimension resource and
	/// SoftInput.StateAlwaysHidden to the base dialog; the soft input mode keeps the keyboard
	/// hidden when the window gets focus.
	/// </summary>
	public ScannersNewConnectionTabletFragment() : base(Resource.Dimension.dialog_tablet_new_connection_width, SoftInput.StateAlwaysHidden)
	{

	}

	public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		View view = base.OnCreateView(inflater, container, savedInstanceState);

		ConstraintLayout constraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.frame_layout);

		//new devices
		var recyclerNewConnection = view.FindViewById<MvxRecyclerView>(Resource.Id.rv_new_connection);
		var newConnectionAdapter = new ScannersNewConnectionAdapter((IMvxAndroidBindingContext)BindingContext)
		{
			ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_scanner_new_connection)
		};
		recyclerNewConnection.SetAdapter(newConnectionAdapter);
		recyclerNewConnection.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));
		recyclerNewConnection.AddItemDecoration(new ItemSeparatorDecoration(
				Resources.GetDimensionPixelSize(Resource.Dimension.separator_height), ItemSeparatorDecoration.Horizontal));

		//recently connected
		var recyclerRecentlyConnected = view.FindViewById<MvxRecyclerView>(Resource.Id.rvRecentlyConnected);
		var recentConnectionsAdapter = new RecentConnectionsAdapter((IMvxAndroidBindingContext)BindingContext)
		{
			ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_scanner_recently_connected)
		};
		recyclerRecentlyConnected.SetAdapter(recentConnectionsAdapter);
		recyclerRecentlyConnected.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
		recyclerRecentlyConnected.AddItemDecoration(new ItemSeparatorDecoration(
				Resources.GetDimensionPixelSize(Resource.Dimension.item_offset), ItemSeparatorDecoration.Vertical));

		// The mediator is given the nested scroll view and the new-scanner separator. It must
		// exist before changeElements first runs, since the local function captures it.
		var scrollWithDividerMediator = new NestedScrollWithDividersMediator(
				view.FindViewById<NestedScrollView>(Resource.Id.nested_scroll), view.FindViewById(Resource.Id.new_scanner_separator));
		// The first divider check happens here. The callback registered just after repeats it
		// whenever the constraint layout reports a configuration change, such as switching between
		// portrait and landscape.
		changeElements();

		//setup dividers for for portrait and landscape modes
		constraintLayout.AddConfigChangedView(c => changeElements());

		//binding
		var set = CreateBindingSet();

		set.Bind(view.FindViewById<TextView>(Resource.Id.connectExistingScannerTitle))
				.For(x => x.Text)
				.ToTranslation("NewConnection.Header");

		set.Bind(view.FindViewById<MaterialButton>(Resource.Id.backButton))
				.For(x => x.BindClick())
				.To(vm => vm.NavigateBackCommand);

		set.Bind(newConnectionAdapter)
				.For(x => x.ItemsSource)
				.To(vm => vm.NewConnectionsCollection);

		set.Bind(newConnectionAdapter)
				.For(x => x.ItemClick)
				.To(vm => vm.NewConnectionTapCommand);

		set.Bind(view.FindViewById<TextView>(Resource.Id.tvRecentlyConnectedLabel))
				.For(x => x.Text)
				.ToTranslation("NewConnection.LastConnections.Header");

		set.Bind(recentConnectionsAdapter)
				.For(x => x.ItemsSource)
				.To(vm => vm.RecentConnectionsCollection);

		set.Bind(recentConnectionsAdapter)
				.For(x => x.ItemClick)
				.To(vm => vm.RecentConnectionTapCommand);

		//hide separator when there are no recently connected devices
		set.Bind(view.FindViewById(Resource.Id.recent_scanner_separator))
				.For(x => x.BindVisible())
				.To(vm => vm.RecentConnectionsCollection)
				.WithConversion(new AnyExpressionConverter<MvxObservableCollection<RecentConnectionItem>, bool>(collection => collection.Count > 0, false));

		// Applies all bindings, including the separator's, which maps the recent collection to
		// visibility with Count > 0: 0 items hide the separator and 1 or more show it.
		set.Apply();

		// This local function is declared after its first use, which C# allows. It posts
		// ShowDividersIfNeeded to the view's message queue instead of calling it at once, because
		// during OnCreateView the views are not yet measured, so the scroll view's size is not
		// known yet.
		void changeElements()
		{
			view.Post(() =>
			{
				scrollWithDividerMediator.ShowDividersIfNeeded();
			});
		}

		return view;
	}
}
