/*
 * Builds a floating dialog that shows one scanner's details: a header with its name and serial
 * number, a vertical list of info rows, and a button that opens its certificate. OnCreateView sets
 * up the list adapter and its divider first. It then declares every binding on one set and applies
 * that set at the end. The OK button's click, visibility and label all come from bindings, and
 * failure interactions raised by the view model are routed to OnViewInteractionFailure.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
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

namespace MelneLin.Android.Fragments.Scanners;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class ScannerInfoTabletFragment : FloatingDialogFragment<ScannerInfoViewModel>, ITabletView
{
	protected override int LayoutResourceId => Resource.Layout.fragment_scanner_info;

	/// <summary>
	/// Passes SoftInput.StateAlwaysHidden to the base dialog; in Android this mode keeps the soft
	/// keyboard hidden when the window gets focus.
	/// </summary>
	public ScannerInfoTabletFragment() : base(SoftInput.StateAlwaysHidden)
	{

	}

	public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		View view = base.OnCreateView(inflater, container, savedInstanceState);

		var recyclerInfoCollection = view.FindViewById<MvxRecyclerView>(Resource.Id.rvInfoCollection);
		var materialButtonOk = view.FindViewById<MaterialButton>(Resource.Id.buttonOk);

		//recyclerview
		var simpleInfoListAdapter = new SimpleInfoListAdapter((IMvxAndroidBindingContext)BindingContext)
		{
			ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.list_item_onval_info)
		};
		// The adapter uses the fragment's binding context, so each row it inflates from
		// list_item_onval_info is bound to its item; rows are stacked vertically with the custom
		// divider drawable between them.
		recyclerInfoCollection.SetAdapter(simpleInfoListAdapter);
		recyclerInfoCollection.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
		recyclerInfoCollection.AddItemDecoration(new ColoredDividerItemDecoration(Activity, DividerItemDecoration.Vertical)
		{
			Drawable = Activity.GetDrawable(Resource.Drawable.divider_color_ui_002) //custom divider
		});

		//binding
		var set = CreateBindingSet();

		set.Bind(view.FindViewById<MaterialButton>(Resource.Id.backButton))
				.For(x => x.BindClick())
				.To(vm => vm.NavigateBackCommand);

		set.Bind(view.FindViewById<TextView>(Resource.Id.headerTitle))
				.For(x => x.Text)
				.To(vm => vm.ScannerName);

		set.Bind(view.FindViewById<TextView>(Resource.Id.headerSubtitle))
				.For(x => x.Text)
				.To(vm => vm.NavigationParameter.ScannerItem.SerialNumber);

		set.Bind(simpleInfoListAdapter)
				.For(x => x.ItemsSource)
				.To(vm => vm.InfoCollection);

		set.Bind(materialButtonOk)
				.For(x => x.BindClick())
				.To(vm => vm.OpenCertificateCommand);
		// This subscribes directly to ViewModel.ViewInteraction, so ViewModel must already be set
		// when OnCreateView runs. Disposing the subscription through SubscriptionsDisposer removes
		// the handler from RequestedFailure again.
		SubscriptionsDisposer.Add(System.Reactive.Linq.Observable.FromEventPattern<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h, h => ViewModel.ViewInteraction.RequestedFailure -= h).Subscribe(e => OnViewInteractionFailure(e.EventArgs)));

		// Shows the OK button only when the scanner has a certificate link: null or "" converts to
		// false and hides it, and any other text converts to true.
		set.Bind(materialButtonOk)
				.For(x => x.BindVisible())
				.To(vm => vm.NavigationParameter.ScannerItem.CertificateLink)
				.WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x), false)); //check for null or empty

		set.Bind(materialButtonOk)
				.For(x => x.Text)
				.ToTranslation("ScannerInfo.CertificateButton");

		// Nothing declared on the set takes effect until Apply, so a binding added after this line
		// would stay inactive.
		set.Apply();

		return view;
	}
}
