/*
 * Shows five placeholder time-zone rows whose title bars end at different distances from the row
 * edge, so the skeleton list looks less uniform. The holder gives the title and description views
 * an animated background once, when it is created. OnBindViewHolder then changes only the title's
 * end margin for each position.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Helpers;
using MelneLin.Helpers;
using ViewGroup = Android.Views.ViewGroup;

namespace MelneLin.Android.Adapters
{
    public class RayTimeZoneSkeletonAdapter : SkeletonAdapter
    {
        public RayTimeZoneSkeletonAdapter()
            : base(Resource.Layout.item_ray_time_zone_skeleton)
        {
        }

        /// <summary>
        /// Fixed at five, which replaces the base default of ten; the margin switch below covers
        /// positions 0 to 4.
        /// </summary>
        public override int ItemCount => 5;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // Leaves the row unchanged when the holder is of another type or the title's layout
            // parameters carry no margins, since there is then no end margin to set.
            if (holder is not RayTimeZoneSkeletonViewHolder viewHolder ||
                viewHolder.Title.LayoutParameters is not ViewGroup.MarginLayoutParams titleLayoutParameters)
            {
                return;
            }

            // Position 1 matches no case and keeps this zero, so its title bar has no end inset.
            var margin = 0;
            switch (position)
            {
                case 0:
                    margin = 20;
                    break;
                case 2:
                    margin = 60;
                    break;
                case 3:
                    margin = 70;
                    break;
                case 4:
                    margin = 40;
                    break;
            }

            // Margins are given in dp and converted to pixels for this context. The margin is
            // reassigned on every bind, so a recycled holder takes the margin of its new position
            // instead of keeping the old one.
            titleLayoutParameters.MarginEnd = DimensUtils.DpToPx(holder.ItemView.Context, margin);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new RayTimeZoneSkeletonViewHolder(LayoutInflater.
                FromContext(parent.Context)!.Inflate(LayoutId, parent, false)!);
        }

        public class RayTimeZoneSkeletonViewHolder :
            RecyclerView.ViewHolder
        {
            public RayTimeZoneSkeletonViewHolder(View itemView)
                : base(itemView)
            {
                // Kept as a property so OnBindViewHolder can reach the title's layout parameters.
                Title = itemView.FindViewById(Resource.Id.title_skeleton)!;

                new[]
                {
                    itemView.FindViewById(Resource.Id.description_skeleton)!,
                    Title
                }.ForEach(x =>
                {
                    var animation = (AnimationDrawable)ItemView.Context!.GetDrawable(Resource.Drawable.ic_skeleton_animation)!;
                    animation.SetEnterFadeDuration(700);
                    animation.SetExitFadeDuration(700);

                    x.Background = animation;
                    animation.Start();
                });
            }

            public View Title { get; }
        }
    }
}
