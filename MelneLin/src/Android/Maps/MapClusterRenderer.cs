/*
 * Draws map clusters with custom icons. Single items get a bitmap made from a vector drawable,
 * centred on their position. Clusters get an inflated layout showing the item count, drawn off
 * screen into a bitmap. The layout and its count view are inflated once in the constructor and
 * reused for every cluster, so each render overwrites the previous count before drawing.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Maps.Utils.Clustering;
using Android.Gms.Maps.Utils.Clustering.View;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using MelneLin.Android.Helpers;

namespace MelneLin.Android.Maps;

public class MapClusterRenderer : DefaultClusterRenderer
{
    private readonly Context _context;
    private readonly View _clusterContainer;
    private readonly TextView _clusterText;

    public MapClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager) : base(context, map, clusterManager)
    {
        _context = context;

        _clusterContainer = LayoutInflater.FromContext(_context).Inflate(Resource.Layout.map_cluster, null, false);
        _clusterText = _clusterContainer.FindViewById<TextView>(Resource.Id.cluster_count);
    }

    protected override void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions)
    {
        base.OnBeforeClusterItemRendered(item, markerOptions);

        // The anchor (0.5, 0.5) centres the icon on the coordinate instead of using the default
        // bottom-centre point.
        markerOptions.SetIcon(BitmapExtensions.VectorToBitmap(_context, Resource.Drawable.map_cluster_item_bg)).Anchor(0.5f, 0.5f);
    }

    protected override void OnClusterRendered(ICluster cluster, Marker marker)
    {
        base.OnClusterRendered(cluster, marker);

        _clusterText.Text = cluster.Size.ToString();

        var measureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

        _clusterContainer.Measure(measureSpec, measureSpec);

        // The view is measured with unspecified size. Its layout bounds and the bitmap are a fixed
        // 56 dp square, converted to pixels for this device.
        var measuredWidth = DimensUtils.DpToPx(_context, 56);
        var measuredHeight = DimensUtils.DpToPx(_context, 56);

        _clusterContainer.Layout(0, 0, measuredWidth, measuredHeight);

        var bitmap = Bitmap.CreateBitmap(measuredWidth, measuredHeight, Bitmap.Config.Argb8888);

        // Clearing to transparent keeps any pixels the layout does not paint see-through on the
        // map.
        bitmap.EraseColor(global::Android.Graphics.Color.Transparent);

        var canvas = new Canvas(bitmap);
        _clusterContainer.Draw(canvas);

        marker.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));
        marker.SetAnchor(0.5f, 0.5f);
    }
}
