/*
 * Shows the about text in a floating dialog on tablets, reusing the phone layout. A divider
 * mediator over the scroll view decides whether the divider is shown. Its check is posted to the
 * view and runs after configuration changes and each time new about text arrives. The header and
 * close button go through MvvmCross bindings. The about text comes from a ReactiveUI subscription
 * that is disposed with the fragment's other subscriptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using Google.Android.Material.Button;
using ReactiveUI;
using Xamarin.Essentials;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Helpers;
using MelneLin.ViewModels.About;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.About
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class AboutTabletFragment : FloatingDialogFragment<AboutViewModel>,
        ITabletView
    {
        /// <summary>
        /// Passes the large tablet width dimension to the base dialog, along with a soft-input mode
        /// that keeps the keyboard hidden.
        /// </summary>
        public AboutTabletFragment()
            : base(Resource.Dimension.Dialog_TabletLargeWidth, SoftInput.StateAlwaysHidden)
        {
        }

        protected override int LayoutResourceId => Resource.Layout.fragment_about_phone;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            ConstraintLayout root = view.FindViewById<ConstraintLayout>(Resource.Id.about_root);
            TextView headerTextView = view.FindViewById<TextView>(Resource.Id.about_header);
            TextView aboutTextView = view.FindViewById<TextView>(Resource.Id.about_text);
            NestedScrollView aboutScrollView = view.FindViewById<NestedScrollView>(Resource.Id.about_scroll_view);
            MaterialButton closeButton = view.FindViewById<MaterialButton>(Resource.Id.about_close_button);

            NestedScrollWithDividersMediator scrollWithDividerMediator = new NestedScrollWithDividersMediator(aboutScrollView,
                view.FindViewById(Resource.Id.about_divider));

            // Posting queues the check behind the current UI work, so the mediator measures the
            // layout after the text or configuration change, not before it.
            Action runShowDividersIfNeeded = () =>
                view.Post(() =>
                    scrollWithDividerMediator.ShowDividersIfNeeded());

            // The callback's argument is ignored; the callback only reruns the divider check.
            root.AddConfigChangedView(_ =>
                runShowDividersIfNeeded());

            MvxFluentBindingDescriptionSet<IMvxFragmentView<AboutViewModel>, AboutViewModel> bindingSet = CreateBindingSet();
            bindingSet.Bind(headerTextView)
                .For(x => x.Text)
                .ToTranslation("About.Header");

            bindingSet.Bind(closeButton)
                .For(x => x.BindClick())
                .To(vm => vm.NavigateBackCommand);

            bindingSet.Apply();

            // Null values are dropped, so a null AboutAppText leaves the current text in place.
            // Each other value gets the app name, a space and the version in front of it.
            ViewModel.WhenAnyValue(vm => vm.AboutAppText)
                .WhereNotNull()
                .Select(aboutText =>
                    new StringBuilder(AppInfo.Name + " " + AppInfo.VersionString)
                        .AppendLine(aboutText).ToString())
                .Subscribe(aboutText =>
                {
                    aboutTextView.Text = aboutText;
                    // The check runs after the text is set, because new text can change whether
                    // the scroll view overflows.
                    runShowDividersIfNeeded();
                })
                .DisposeWith(SubscriptionsDisposer);

            return view;
        }
    }
}
