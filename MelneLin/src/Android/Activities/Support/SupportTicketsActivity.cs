/*
 * Builds the support-tickets screen: it inflates the layout, sets up a recycler list with a ticket
 * adapter, a skeleton adapter, infinite scrolling and separators, then binds the list, the
 * pull-to-refresh control and the new-request button to the view model. Data flows from the view
 * model's ticket collection and page state into the adapters. Taps, refresh pulls, scrolling near
 * the end and the button send commands back. All bindings are declared on one binding set and take
 * effect together when it is applied.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.Snackbar;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Views;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Support;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.Common;
using MelneLin.Android.Views.UiControls;
using V7Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Snackbar = MelneLin.Android.Views.Common.CustomSnackbar;

namespace MelneLin.Android.Activities.Support
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = ConfigChanges.SmallestScreenSize | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ParentActivity = typeof(Home.HomeActivity))]
    public class SupportTicketsActivity : BaseActivity<SupportTicketsViewModel>
    {
        /// <summary>
        /// base.OnCreate runs first so the view model and binding context exist before they are
        /// read. SetContentView must come before every FindViewById, which would otherwise find no
        /// views.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_supportTickets);
            ShouldMonitorNetworkConnection = true;
            Snackbar = FindViewById<Snackbar>(Resource.Id.snackbar);
            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
            Toolbar.Title = ViewModel.TextProvider.GetText("SupportTickets.Title");
            var ticketsList = FindViewById<MvxRecyclerView>(Resource.Id.ticketsList);
            var ticketsListRefresher = FindViewById<MvvmCross.DroidX.MvxSwipeRefreshLayout>(Resource.Id.ticketsListRefresher);
            var newRequestButton = FindViewById<MaterialButton>(Resource.Id.newRequestButton);
            var skeletonAdapter = new SkeletonAdapter(Resource.Layout.cell_supportTicket_skeleton);
            // The ticket adapter shares the activity's binding context so its cells bind through
            // the same context, and each item uses the cell_supportTicket layout.
            var ticketsAdapter = new SupportTicketsAdapter((IMvxAndroidBindingContext)BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.cell_supportTicket)
            };
            var layoutManager = new LinearLayoutManagerWrapper(this);
            ticketsList.SetLayoutManager(layoutManager);
            ticketsList.SetAdapter(ticketsAdapter);
            // The listener reads positions from the same layout manager the list uses and triggers
            // LoadMoreTicketsCommand, so the view model decides when another page is fetched.
            ticketsList.AddOnScrollListener(new InfiniteScrollListener(layoutManager, ViewModel.LoadMoreTicketsCommand));
            ticketsList.AddItemDecoration(new ItemSeparatorDecoration(Resources.GetDimensionPixelSize(Resource.Dimension.one), Resource.Drawable.drawable_cells_separator));
            newRequestButton.Text = ViewModel.TextProvider.GetText("SupportTickets.NewRequest");
            // Posted so the button has been laid out before its height is read. The list's bottom
            // padding becomes the footer padding plus that height, for example 16 px + 56 px = 72
            // px, so the last ticket can scroll clear of the button.
            newRequestButton.Post(() => ticketsList.SetPadding(
                left: ticketsList.PaddingLeft,
                top: ticketsList.PaddingTop,
                right: ticketsList.PaddingRight,
                bottom: Resources.GetDimensionPixelSize(Resource.Dimension.recyclerView_footer_padding) + newRequestButton.FullHeight()));

            var set = CreateBindingSet();

            // The mediator receives both adapters, and its IsSkeleton is true only while State
            // equals PageStateType.Loading; every other state gives false. The null is the
            // converter parameter.
            set.Bind(new SkeletonRecyclerViewMediator(ticketsList, skeletonAdapter, ticketsAdapter))
            .For(x => x.IsSkeleton)
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<PageStateType, bool>(x => x == PageStateType.Loading), null);

            set.Bind(ticketsAdapter)
            .For(x => x.IsPossibleToLoadMore)
            .To(vm => vm.IsPossibleToLoadMore);

            set.Bind(ticketsAdapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.TicketsCollection);

            set.Bind(ticketsAdapter)
            .For(x => x.ItemClick)
            .To(vm => vm.TicketTapCommand);

            set.Bind(newRequestButton)
            .For(x => x.BindClick())
            .To(vm => vm.NewRequestCommand);

            // Refreshing follows IsRefreshing, and a pull on the control runs
            // RefreshTicketsCommand.
            set.Bind(ticketsListRefresher)
            .For(x => x.Refreshing)
            .To(vm => vm.IsRefreshing);

            set.Bind(ticketsListRefresher)
            .For(x => x.RefreshCommand)
            .To(vm => vm.RefreshTicketsCommand);

            // None of the bindings above reach the views until Apply runs, so any new binding must
            // be added before this call.
            set.Apply();
        }
    }
}
