/*
 * Shows a single placeholder row built from the comment skeleton layout. Its comment and
 * attachment views each get a started animated background.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Helpers;

namespace MelneLin.Android.Adapters
{
    public class TicketCommentsSkeletonAdapter : SkeletonAdapter
    {
        public TicketCommentsSkeletonAdapter() : base(Resource.Layout.item_ticket_comment_skeleton)
        {
        }
        
        /// <summary>
        /// Fixed at one row, whatever data exists.
        /// </summary>
        public override int ItemCount => 1;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater
                .FromContext(parent.Context)
                .Inflate(LayoutId, parent, false);
            
            return new TicketCommentsSkeletonViewHolder(view);
        }

        private class TicketCommentsSkeletonViewHolder : RecyclerView.ViewHolder
        {
            public TicketCommentsSkeletonViewHolder(View itemView) : base(itemView)
            {
                new[]
                {
                    ItemView.FindViewById(Resource.Id.comment),
                    ItemView.FindViewById(Resource.Id.attachmentIcon),
                    ItemView.FindViewById(Resource.Id.attachmentName),
                    ItemView.FindViewById(Resource.Id.attachmentSize),
                    ItemView.FindViewById(Resource.Id.attachmentStatus)
                }.ForEach(x =>
                {
                    // The cast needs the drawable resource to be an animation list. Each view
                    // fetches its own drawable, sets a 700 ms fade between frames and starts it,
                    // since an AnimationDrawable does not run by itself.
                    var anim = (AnimationDrawable)ItemView.Context.GetDrawable(Resource.Drawable.skeleton_unactive);
                    anim.SetEnterFadeDuration(700);
                    anim.SetExitFadeDuration(700);
                    x.Background = anim;
                    anim.Start();
                });
            }
        }
    }
}
