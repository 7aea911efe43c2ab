/*
 * Shows placeholder rows for ray preview results while the real data loads. The base adapter
 * supplies the row count of ten and an empty bind, and this class only swaps in its own holder,
 * which gives three child views (image, title and detail) each a pulsing animated background.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Helpers;
using MelneLin.Helpers;

namespace MelneLin.Android.Adapters
{
    public class RayPreviewResultsSkeletonAdapter : SkeletonAdapter
    {
        public RayPreviewResultsSkeletonAdapter()
            : base(Resource.Layout.item_ray_results_skeleton)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new RayPreviewResultsSkeletonViewHolder(LayoutInflater
                .FromContext(parent.Context)!.Inflate(LayoutId, parent, false)!);
        }

        private class RayPreviewResultsSkeletonViewHolder :
            RecyclerView.ViewHolder
        {
            public RayPreviewResultsSkeletonViewHolder(View itemView)
                : base(itemView)
            {
                new[]
                {
                    itemView.FindViewById(Resource.Id.preview_result_image_skeleton)!,
                    itemView.FindViewById(Resource.Id.preview_result_title_skeleton)!,
                    itemView.FindViewById(Resource.Id.preview_result_detail_skeleton)!,
                }.ForEach(x =>
                {
                    // The drawable is fetched inside the loop, so each of the three views gets and
                    // starts its own drawable rather than all sharing one.
                    var animation = (AnimationDrawable)itemView.Context!.GetDrawable(Resource.Drawable.ic_skeleton_animation)!;
                    // Frames cross-fade over 700 ms in both directions, which softens the pulse.
                    animation.SetEnterFadeDuration(700);
                    animation.SetExitFadeDuration(700);

                    x.Background = animation;
                    // Started at creation, because the base OnBindViewHolder is empty and no later
                    // call would start it.
                    animation.Start();
                });
            }
        }
    }
}
