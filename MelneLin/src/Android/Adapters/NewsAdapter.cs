/*
 * Lists news items, each with a title, a details text and a remove button. The title and details
 * come from MvvmCross bindings. The button is wired by hand through the holder's own click
 * listener, which runs the item's remove command.
 */
using MelneLin.ViewModels.Home;

using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class NewsAdapter : BaseRecyclerViewAdapter<NewsItemViewModel, NewsAdapter.NewsViewHolder>
    {
        public NewsAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected override System.Func<View, IMvxAndroidBindingContext, NewsViewHolder> BindableViewHolderCreator
        {
            get { return (view, context) => new NewsViewHolder(view, context); }
        }

        public class NewsViewHolder : BaseViewHolder, View.IOnClickListener
        {
            private readonly ImageButton _removeButton;

            public NewsViewHolder(
                View itemView,
                IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.news_item_title);
                var details = itemView.FindViewById<TextView>(Resource.Id.news_item_details);
                _removeButton = itemView.FindViewById<ImageButton>(Resource.Id.news_item_remove);
                this.DelayBind(() =>
                {
                    var bindingSet = CreateBindingSet();
                    bindingSet.Bind(title).For(x => x.Text).To(vm => vm.Title);
                    bindingSet.Bind(details).For(x => x.Text).To(vm => vm.Details);
                    // The holder itself is the listener, and it is registered in the same delayed
                    // step as the bindings.
                    _removeButton.SetOnClickListener(this);
                    bindingSet.Apply();
                });
            }

            public void OnClick(View v)
            {
                // Only the remove button is handled. The item's own view model is passed as the
                // command parameter, so the command receives the item to remove.
                if (v == _removeButton)
                {
                    ViewModel.RemoveCommand.Execute(ViewModel);
                }
            }
        }
    }
}
