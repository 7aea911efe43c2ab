/*
 * Supplies a fixed number of placeholder rows, ten unless a count is given, each inflated from one
 * layout and animated with a skeleton drawable. When view ids are given, only those child views
 * are animated; otherwise the whole row is. Binding does nothing, so all the setup happens when a
 * row is created.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Helpers;
using MelneLin.Helpers;
using MvvmCross.Exceptions;
using ViewGroup = Android.Views.ViewGroup;

namespace MelneLin.Android.Adapters
{
    public class SkeletonAdapter :
        RecyclerView.Adapter
    {
        public SkeletonAdapter(int layoutId)
        {
            LayoutId = layoutId;
            _itemCount = 10;
        }

        public SkeletonAdapter(int layoutId, int itemCount)
            : this(layoutId)
        {
            // Runs after the chained constructor has set the default of ten, and replaces it.
            _itemCount = itemCount;
        }

        /// <summary>
        /// This overload keeps the default count of ten.
        /// </summary>
        public SkeletonAdapter(int layoutId, IEnumerable<int> skeletonViewsIds)
            : this(layoutId)
        {
            _skeletonViewsIds = skeletonViewsIds;
        }

        private readonly int _itemCount;
        private readonly IEnumerable<int>? _skeletonViewsIds;

        public override int ItemCount => _itemCount;
        protected int LayoutId { get; }

        /// <summary>
        /// Left empty because placeholders show no data; the holder's constructor does all the
        /// work.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new SkeletonViewHolder(LayoutInflater.
                FromContext(parent.Context)!.Inflate(LayoutId, parent, false)!, _skeletonViewsIds);
        }

        private class SkeletonViewHolder :
            RecyclerView.ViewHolder
        {
            public SkeletonViewHolder(View itemView, IEnumerable<int>? skeletonViews)
                : base(itemView)
            {
                // An empty id list is handled like null: the whole item view gets the animation.
                if (skeletonViews is not null && skeletonViews.Any())
                {
                    // Each listed id has to exist in the inflated layout, because the lookup
                    // result is asserted non-null before the drawable is set.
                    skeletonViews.ForEach(viewId => itemView.FindViewById(viewId)!.SetSkeletonDrawable().Start());
                    return;
                }

                itemView.SetSkeletonDrawable().Start();
            }
        }
    }
}
