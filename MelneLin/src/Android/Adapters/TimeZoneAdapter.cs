/*
 * Lists time zone items through the shared recycler adapter base, which creates holders with the
 * creator supplied here. Each holder binds its offset and title text views to the item's OffsetStr
 * and Description.
 */
using System;
using Android.Views;
using Android.Widget;
using MelneLin.ViewModels.Ray;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class TimeZoneAdapter : BaseRecyclerViewAdapter<TimeZoneItem, TimeZoneAdapter.TimeZoneViewHolder>
    {
        public TimeZoneAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, TimeZoneViewHolder> BindableViewHolderCreator => 
            (view, context) => new TimeZoneViewHolder(view, context);

        public class TimeZoneViewHolder : BaseViewHolder
        {
            public TimeZoneViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                var offset = itemView.FindViewById<TextView>(Resource.Id.tz_offset);
                var title = itemView.FindViewById<TextView>(Resource.Id.tz_title);

                // DelayBind runs the bindings once the holder's binding context receives its data
                // context. The views are looked up once in the constructor and reused for every
                // item bound to this holder.
                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    set.Bind(offset).For(x => x.Text).To(vm => vm.OffsetStr);
                    set.Bind(title).For(x => x.Text).To(vm => vm.Description);
                    
                    set.Apply();
                });
            }
        }
    }
}
