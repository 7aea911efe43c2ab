/*
 * A map cluster item that holds only a position. Snippet and Title have no setter and are never
 * assigned, so they stay null and these markers carry no info-window text.
 */
using System;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Gms.Maps.Utils.Clustering;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using MelneLin.Android.Helpers;

namespace MelneLin.Android.Maps;

public class ClusterMarker : Java.Lang.Object, IClusterItem
{
    #region IClusterItem implementation

    public LatLng Position { get; }
    public string Snippet { get; }
    public string Title { get; }

    #endregion IClusterItem implementation

    public ClusterMarker(LatLng position)
    {
        Position = position;
    }
}
