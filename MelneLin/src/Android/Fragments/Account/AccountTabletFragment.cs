/*
 * Shows account details as a vertical list with a logout button, inside a floating tablet dialog.
 * The list adapter picks one of three item layouts from each item's type. A divider mediator
 * toggles an upper and a lower divider around the list and is rechecked after layout, both on
 * creation and on configuration changes. The title, back button, logout button and item taps are
 * wired through MvvmCross bindings. Failures the view model raises through its view interaction go
 * to the base class's failure handler for as long as the fragment's subscriptions live.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using ReactiveUI;
using Google.Android.Material.Button;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Helpers;
using MelneLin.ViewModels.Account;
using MvvmCross.Binding.BindingContext;
using MelneLin.Android.Helpers;
using MvvmCross.Platforms.Android.Binding;
using MelneLin.Android.Views.UiControls;
using MelneLin.Android.TemplateSelectors;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Account
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class AccountTabletFragment : FloatingDialogFragment<AccountTabletViewModel>,
        ITabletView
    {
        /// <summary>
        /// Only a soft-input mode is passed, keeping the keyboard hidden; no width dimension is
        /// given here, unlike the about dialog.
        /// </summary>
        public AccountTabletFragment()
            : base(SoftInput.StateAlwaysHidden)
        {
        }

        protected override int LayoutResourceId => Resource.Layout.fragment_account_tablet;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            ConstraintLayout root = view.FindViewById<ConstraintLayout>(Resource.Id.fragment_account_root);
            TextView toolbarTitle = view.FindViewById<TextView>(Resource.Id.fragment_toolbar_title);
            MaterialButton toolbarBackButton = view.FindViewById<MaterialButton>(Resource.Id.fragment_toolbar_back_button);
            MvxRecyclerView infoRecyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.fragment_account_recycler_view);
            ExtendedButton logoutButton = view.FindViewById<ExtendedButton>(Resource.Id.fragment_account_logout_button);
            // The selector first maps an item to a view type, then the view type to a layout.
            // Reseller and about items give 1 and use the consumer layout. Loadable items give 2
            // and use the loadable layout. Every other item gives 0 and uses the common layout.
            // For example, an AccountInfoLoadableItem gives 2 and so uses
            // item_account_loadable_info. Switch arms are tried in order, so an item matching
            // several patterns takes the first match.
            AccountInfoAdapter infoAdapter = new AccountInfoAdapter(BindingContext as IMvxAndroidBindingContext)
            {
                ItemTemplateSelector = new MultipleTemplateSelector<AccountInfoItem>(
                    item => item switch
                    {
                        AccountInfoResellerItem or AccountInfoAboutItem => 1,
                        AccountInfoLoadableItem => 2,
                        _ => 0
                    },
                    type => type switch
                    {
                        1 => Resource.Layout.item_account_consumer_info,
                        2 => Resource.Layout.item_account_loadable_info,
                        _ => Resource.Layout.item_account_common_info
                    })
            };

            infoRecyclerView.SetAdapter(infoAdapter);
            infoRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
            // Divider thickness is the divider_height dimension in pixels, drawn with the account
            // divider drawable.
            infoRecyclerView.AddItemDecoration(new ColoredDividerItemDecoration(Activity, LinearLayoutManager.Vertical,
                Resources.GetDimensionPixelSize(Resource.Dimension.divider_height))
            {
                Drawable = Activity.GetDrawable(Resource.Drawable.divider_account)
            });

            // Two divider views are handed over, one above the list and one below it, so the
            // mediator can toggle each one separately.
            RecyclerViewWithDividersMediator recyclerViewWithDividersMediator =
                new RecyclerViewWithDividersMediator(infoRecyclerView,
                    view.FindViewById(Resource.Id.fragment_account_upper_divider),
                    view.FindViewById(Resource.Id.fragment_account_lower_divider));

            Action runShowDividersIfNeeded = () =>
                view.Post(() =>
                    recyclerViewWithDividersMediator.ShowDividersIfNeeded());

            // Run once right away so the dividers match the first layout, without waiting for a
            // configuration change.
            runShowDividersIfNeeded();

            root.AddConfigChangedView(_ =>
                runShowDividersIfNeeded());

            MvxFluentBindingDescriptionSet<IMvxFragmentView<AccountTabletViewModel>, AccountTabletViewModel> bindingSet = CreateBindingSet();
            bindingSet.Bind(toolbarTitle)
                .For(x => x.Text)
                .ToTranslation("Account.Title");

            bindingSet.Bind(toolbarBackButton)
                .For(x => x.BindClick())
                .To(vm => vm.NavigateBackCommand);

            // Tapping a row runs the view model command with the tapped item.
            bindingSet.Bind(infoRecyclerView)
                .For(x => x.ItemClick)
                .To(vm => vm.InfoItemTapCommand);

            // Binding ItemsSource keeps the rows in step with InfoItems, and the selector above
            // runs for each row as it is bound.
            bindingSet.Bind(infoAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.InfoItems);

            bindingSet.Bind(logoutButton)
                .For(x => x.Text)
                .ToTranslation("Account.LogoutButton.Title");

            bindingSet.Bind(logoutButton)
                .For(x => x.BindClick())
                .To(vm => vm.LogoutCommand);

            bindingSet.Apply();

            // RequestedFailure is a plain event. FromEventPattern attaches the handler when
            // subscribed, and disposing the subscription through SubscriptionsDisposer detaches it
            // again.
            Observable.FromEventPattern<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(
                handler => ViewModel.ViewInteraction.RequestedFailure += handler,
                handler => ViewModel.ViewInteraction.RequestedFailure -= handler)
                .Subscribe(e =>
                    OnViewInteractionFailure(e.EventArgs))
                .DisposeWith(SubscriptionsDisposer);

            return view;
        }
    }
}
