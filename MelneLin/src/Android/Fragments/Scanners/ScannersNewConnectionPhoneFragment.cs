/*
 * Builds the phone bottom sheet for choosing a scanner to connect to: a horizontal list of newly
 * found scanners and a vertical list of recently connected ones, with each tap forwarded to its
 * own view model command. Both adapters share the fragment's binding context and get their items
 * and clicks through bindings. The recent section's label, list and separator are shown or hidden
 * once, based on whether the recent collection has items when the view is created.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Helpers;
using MelneLin.ViewModels.Scanners;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Scanners;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class ScannersNewConnectionPhoneFragment : BottomSheetFragment<ScannersNewConnectionViewModel>, IPhoneView
{
	protected override int LayoutResourceId
		=> Resource.Layout.fragment_new_connection;

	public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		View view = base.OnCreateView(inflater, container, savedInstanceState);

		var textViewHeader = view.FindViewById<TextView>(Resource.Id.connectExistingScannerTitle);

		//new devices
		var recyclerNewConnection = view.FindViewById<MvxRecyclerView>(Resource.Id.rv_new_connection);
		// Each adapter inflates its rows from the given template and binds them through the
		// fragment's binding context, cast to its Android form.
		var newConnectionAdapter = new ScannersNewConnectionAdapter((IMvxAndroidBindingContext)BindingContext)
		{
			ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_scanner_new_connection)
		};
		recyclerNewConnection.SetAdapter(newConnectionAdapter);
		recyclerNewConnection.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));
		// GetDimension returns a float and the cast truncates it, so 2.75 px becomes a 2 px gap;
		// the vertical list below uses GetDimensionPixelSize, which rounds instead.
		recyclerNewConnection.AddItemDecoration(new ItemSeparatorDecoration(
				(int)Resources.GetDimension(Resource.Dimension.separator_height), ItemSeparatorDecoration.Horizontal));

		//recently connected
		var textViewRecentlyConnectedLabel = view.FindViewById<TextView>(Resource.Id.tvRecentlyConnectedLabel);
		var recyclerRecentlyConnected = view.FindViewById<MvxRecyclerView>(Resource.Id.rvRecentlyConnected);

		var recentConnectionsAdapter = new RecentConnectionsAdapter((IMvxAndroidBindingContext)BindingContext)
		{
			ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_scanner_recently_connected)
		};
		recyclerRecentlyConnected.SetAdapter(recentConnectionsAdapter);
		recyclerRecentlyConnected.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
		recyclerRecentlyConnected.AddItemDecoration(new ItemSeparatorDecoration(
				Resources.GetDimensionPixelSize(Resource.Dimension.item_offset), ItemSeparatorDecoration.Vertical));

		//hide label and list of recently connected devices
		var separator = view.FindViewById(Resource.Id.recent_scanner_separator);
		// Visibility is read from RecentConnectionsCollection only here and is not bound, so items
		// added later do not reveal a hidden section. With an empty collection the label and list
		// become Gone and take no space.
		textViewRecentlyConnectedLabel.Visibility = recyclerRecentlyConnected.Visibility =
			ViewModel.RecentConnectionsCollection.Any() ? ViewStates.Visible : ViewStates.Gone;
		// The separator copies the list's resulting visibility, so all three recent-section views
		// appear or vanish together.
		separator.Visibility = recyclerRecentlyConnected.Visibility;

		//binding
		var set = CreateBindingSet();

		set.Bind(textViewHeader)
				.For(x => x.Text)
				.ToTranslation("NewConnection.Header");

		set.Bind(newConnectionAdapter)
				.For(x => x.ItemsSource)
				.To(vm => vm.NewConnectionsCollection);

		set.Bind(newConnectionAdapter)
				.For(x => x.ItemClick)
				.To(vm => vm.NewConnectionTapCommand);

		set.Bind(textViewRecentlyConnectedLabel)
				.For(x => x.Text)
				.ToTranslation("NewConnection.LastConnections.Header");

		set.Bind(recentConnectionsAdapter)
				.For(x => x.ItemsSource)
				.To(vm => vm.RecentConnectionsCollection);

		set.Bind(recentConnectionsAdapter)
				.For(x => x.ItemClick)
				.To(vm => vm.RecentConnectionTapCommand);

		set.Apply();

		return view;
	}
}
