/*
 * Wraps a view as a RecyclerView holder with no extra state or binding of its own.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Views.Common;

public class LoadMoreViewHolder : RecyclerView.ViewHolder
{
    public LoadMoreViewHolder(View itemView) : base(itemView)
    {
    }
}
