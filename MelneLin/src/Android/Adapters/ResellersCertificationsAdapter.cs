/*
 * Lists a reseller's certifications as cards whose text and colors are set by hand in
 * OnBindViewHolder; the holder has no MvvmCross bindings. Each item supplies a background and text
 * color resource pair through GetCardCustomisation.
 */
using System;

using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using MelneLin.Android.Helpers;
using MelneLin.ViewModels.Resellers;

using Google.Android.Material.Card;

using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class ResellersCertificationsAdapter : BaseRecyclerViewAdapter<CertificationItem, ResellersCertificationsAdapter.CertificationViewHolder>
    {
        public ResellersCertificationsAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, CertificationViewHolder> BindableViewHolderCreator
        {
            get { return (view, context) => new CertificationViewHolder(view, context); }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            var vh = (CertificationViewHolder)holder;
            var vm = (CertificationItem)vh.DataContext;
            // A background id of -1 returns before anything is written, so for such items this
            // method changes neither the text nor the colors.
            var (backgroundColorResourceId, textColorResourceId) = vm.GetCardCustomisation();
            if (backgroundColorResourceId == -1)
            {
                return;
            }

            vh.Text.Text = vm.Text;
            // Colors are resolved through the application context with a null theme. The
            // background is applied to the card as a color state list, and the text color as a
            // single color.
            vh.Parent.CardBackgroundColor = Application.Context.Resources.GetColorStateList(backgroundColorResourceId, null);
            vh.Text.SetTextColor(Application.Context.Resources.GetColor(textColorResourceId, null));
        }

        public class CertificationViewHolder : BaseViewHolder
        {
            public MaterialCardView Parent { get; }

            public TextView Text { get; }

            public CertificationViewHolder(
                View itemView,
                IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                // Both views are found once and exposed so the adapter can set them on every bind.
                Parent = itemView.FindViewById<MaterialCardView>(Resource.Id.resellers_detail_certifications_item_card);
                Text = itemView.FindViewById<TextView>(Resource.Id.resellers_detail_certifications_item_text);
            }
        }
    }
}
