// Stand-in for Google Maps (Android.Gms.Maps, .Model, .Utils.Clustering, .Utils.Clustering.View),
// Firebase (messaging, analytics, crashlytics, performance), ExoPlayer (Com.Google.Android.Exoplayer2
// and its UI, Source, Upstream, Util), Square.Picasso and Com.Airbnb.Lottie as the Android head
// calls them. Maps draw nothing: the map keeps its camera and its markers in a list, clusters are
// one per item; players keep their state; Picasso puts the image into the view at once; Lottie
// keeps progress and speed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => FormattableString.Invariant($"({Latitude}, {Longitude})");
    }

    public class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        /// <summary>
        /// Longitudes are averaged plainly, unlike Google Maps, whose center handles bounds that
        /// cross the 180th meridian.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        public class Builder : Java.Lang.Object
        {
            private readonly List<LatLng> _points = new List<LatLng>();
            public Builder Include(LatLng point) { _points.Add(point); return this; }
            public LatLngBounds Build()
            {
                // Google Maps throws IllegalStateException here; the stub throws
                // Java.Lang.Exception.
                if (_points.Count == 0) throw new Java.Lang.Exception("no included points");
                return new LatLngBounds(new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)), new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
            }
        }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string source) { Source = source; }
        public string Source { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor("bitmap " + image?.Width + "x" + image?.Height);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; } = 0.5f;
        public float AnchorV { get; private set; } = 1f;
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
        public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
        /// <summary>
        /// The flag is ignored, so every marker starts visible, unlike Google Maps, which stores it
        /// on the options.
        /// </summary>
        public MarkerOptions Visible(bool visible) => this;
    }

    public class Marker : Java.Lang.Object
    {
        /// <summary>
        /// Anchor values from the options are dropped, and SetAnchor below does nothing, unlike
        /// Google Maps, where they set the icon's anchor point.
        /// </summary>
        internal Marker(MarkerOptions o) { Position = o.Position; Title = o.Title; Snippet = o.Snippet; Icon = o.Icon; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public BitmapDescriptor Icon { get; private set; }
        public bool Visible { get; set; } = true;
        public void SetIcon(BitmapDescriptor icon) => Icon = icon;
        public void SetAnchor(float u, float v) { }
        public void Remove() => Removed?.Invoke(this);
        internal Action<Marker> Removed;
    }

    public class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Tilt and bearing are dropped, unlike Google Maps, which keeps them in the camera
        /// position.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback : Android.Runtime.IJavaObject { void OnMapReady(GoogleMap googleMap); }

    public class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; } = true;
        public bool RotateGesturesEnabled { get; set; } = true;
        public bool ScrollGesturesEnabled { get; set; } = true;
        public void SetAllGesturesEnabled(bool enabled) { RotateGesturesEnabled = ScrollGesturesEnabled = enabled; }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float? zoom, LatLngBounds bounds) { Target = target; Zoom = zoom; Bounds = bounds; }
        internal LatLng Target { get; }
        internal float? Zoom { get; }
        internal LatLngBounds Bounds { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom, null);
        /// <summary>
        /// Padding is ignored and the zoom stays as it was; only the camera target moves to the
        /// center, unlike Google Maps, which zooms to fit the bounds.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(bounds.Center, null, bounds);
    }

    public static class MapsInitializer
    {
        /// <summary>
        /// Nothing is initialized and 0 is always returned.
        /// </summary>
        public static int Initialize(Context context) => 0;
    }

    /// <summary>A map: keeps its camera and markers; camera moves tell the camera-idle listener.</summary>
    public class GoogleMap : Java.Lang.Object
    {
        private readonly List<Marker> _markers = new List<Marker>();
        private IOnMarkerClickListener _markerClick;
        private IOnCameraIdleListener _cameraIdle;
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
        public IReadOnlyList<Marker> Markers => _markers.ToList();

        public Marker AddMarker(MarkerOptions options)
        {
            var m = new Marker(options);
            m.Removed = x => _markers.Remove(x);
            _markers.Add(m);
            return m;
        }

        public void Clear() => _markers.Clear();
        /// <summary>
        /// The idle listener runs at once inside the call, unlike Google Maps, which reports idle
        /// later on the main thread when the camera stops.
        /// </summary>
        public void MoveCamera(CameraUpdate update) { Apply(update); _cameraIdle?.OnCameraIdle(); }
        /// <summary>
        /// The duration is ignored and OnFinish runs synchronously, without any animation.
        /// </summary>
        public void AnimateCamera(CameraUpdate update, ICancelableCallback callback) { MoveCamera(update); callback?.OnFinish(); }
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback) => AnimateCamera(update, callback);
        private void Apply(CameraUpdate u) => CameraPosition = new CameraPosition(u.Target ?? CameraPosition.Target, u.Zoom ?? CameraPosition.Zoom, 0, 0);
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => _markerClick = listener;
        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => _cameraIdle = listener;

        /// <summary>The device taps a marker.</summary>
        public bool PerformMarkerClick(Marker marker) => _markerClick?.OnMarkerClick(marker) == true;

        public interface IOnMarkerClickListener : Android.Runtime.IJavaObject { bool OnMarkerClick(Marker marker); }
        public interface IOnCameraIdleListener : Android.Runtime.IJavaObject { void OnCameraIdle(); }
        public interface ICancelableCallback : Android.Runtime.IJavaObject { void OnFinish(); }
    }

    /// <summary>A map view: GetMapAsync hands over its map when the device drains the queue.</summary>
    public class MapView : FrameLayout
    {
        private readonly GoogleMap _map = new GoogleMap();
        internal MapView(Context context, GoogleMap map) : base(context) { _map = map; }
        public MapView(Context context) : base(context) { }
        public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        public GoogleMap Map => _map;
        public void GetMapAsync(IOnMapReadyCallback callback) => Post(() => callback?.OnMapReady(_map));
        /// <summary>
        /// Empty here; the map works without lifecycle calls, unlike Google Maps, where MapView
        /// needs its lifecycle methods forwarded.
        /// </summary>
        public void OnCreate(Bundle savedInstanceState) { }
    }

    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        private readonly GoogleMap _map = new GoogleMap();
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(inflater.Context, _map);
        /// <summary>
        /// The map is handed over even if no view was ever created for the fragment.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => new Handler().Post(() => callback?.OnMapReady(_map));
    }
}

namespace Android.Gms.Maps.Utils.Clustering
{
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;

    public interface IClusterItem : Android.Runtime.IJavaObject
    {
        LatLng Position { get; }
        string Title { get; }
        string Snippet { get; }
    }

    public interface ICluster : Android.Runtime.IJavaObject
    {
        LatLng Position { get; }
        ICollection<Java.Lang.Object> Items { get; }
        int Size { get; }
    }

    public interface IClusterRenderer : Android.Runtime.IJavaObject
    {
        void OnClustersChanged(ICollection<ICluster> clusters);
        void OnAdd();
        void OnRemove();
    }

    internal sealed class StaticCluster : Java.Lang.Object, ICluster
    {
        public StaticCluster(LatLng position, List<Java.Lang.Object> items) { Position = position; Items = items; }
        public LatLng Position { get; }
        public ICollection<Java.Lang.Object> Items { get; }
        public int Size => Items.Count;
    }

    /// <summary>Keeps the cluster items; Cluster() groups items at the same position and hands them to the renderer.</summary>
    public class ClusterManager : Java.Lang.Object, GoogleMap.IOnCameraIdleListener, GoogleMap.IOnMarkerClickListener
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();
        private IClusterRenderer _renderer;

        public ClusterManager(Context context, GoogleMap map) { Map = map; }
        public GoogleMap Map { get; }
        public IClusterRenderer Renderer { get => _renderer; set { _renderer?.OnRemove(); _renderer = value; _renderer?.OnAdd(); } }
        /// <summary>
        /// Ignored; no animation takes place.
        /// </summary>
        public void SetAnimation(bool animate) { }
        public bool AddItems(Java.Lang.Object[] items) { _items.AddRange(items); return true; }
        public void ClearItems() => _items.Clear();

        public void Cluster()
        {
            // Items are grouped only by position rounded to three decimals, whatever the zoom, and
            // synchronously, unlike the library's default distance-based algorithm, which groups
            // by screen distance at the current zoom in the background. For example, latitudes
            // 48.85661 and 48.8564 both round to 48.857 and fall into one cluster.
            var clusters = _items.OfType<IClusterItem>()
                .GroupBy(i => (Math.Round(i.Position.Latitude, 3), Math.Round(i.Position.Longitude, 3)))
                .Select(g => (ICluster)new StaticCluster(g.First().Position, g.Cast<Java.Lang.Object>().ToList()))
                .ToList();
            _renderer?.OnClustersChanged(clusters);
        }

        /// <summary>
        /// Empty here, unlike the library, which re-clusters when the zoom changes.
        /// </summary>
        public void OnCameraIdle() { }
        public bool OnMarkerClick(Marker marker) => (Renderer as Android.Gms.Maps.Utils.Clustering.View.DefaultClusterRenderer)?.MarkerClicked(marker) == true;

        public interface IOnClusterClickListener : Android.Runtime.IJavaObject { bool OnClusterClick(ICluster cluster); }
        public interface IOnClusterItemClickListener : Android.Runtime.IJavaObject { bool OnClusterItemClick(Java.Lang.Object item); }
    }
}

namespace Android.Gms.Maps.Utils.Clustering.View
{
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;

    /// <summary>Puts one marker per cluster (or per single item) on the map.</summary>
    public class DefaultClusterRenderer : Java.Lang.Object, IClusterRenderer
    {
        private readonly GoogleMap _map;
        private readonly Dictionary<Java.Lang.Object, Marker> _itemMarkers = new Dictionary<Java.Lang.Object, Marker>();
        private readonly Dictionary<Marker, ICluster> _clusterMarkers = new Dictionary<Marker, ICluster>();
        private ClusterManager.IOnClusterClickListener _clusterClick;
        private ClusterManager.IOnClusterItemClickListener _itemClick;

        public DefaultClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager) { _map = map; }
        public int MinClusterSize { get; set; } = 4;

        protected virtual void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions) { }
        protected virtual void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions) { }
        protected virtual void OnClusterItemRendered(Java.Lang.Object clusterItem, Marker marker) { }
        protected virtual void OnClusterRendered(ICluster cluster, Marker marker) { }
        protected virtual bool ShouldRenderAsCluster(ICluster cluster) => cluster.Size >= MinClusterSize;

        public void SetOnClusterClickListener(ClusterManager.IOnClusterClickListener listener) => _clusterClick = listener;
        public void SetOnClusterItemClickListener(ClusterManager.IOnClusterItemClickListener listener) => _itemClick = listener;
        public Marker GetMarker(Java.Lang.Object clusterItem) => clusterItem != null && _itemMarkers.TryGetValue(clusterItem, out var m) ? m : null;
        public void OnAdd() { }
        public void OnRemove() { }

        public void OnClustersChanged(ICollection<ICluster> clusters)
        {
            // Every old marker is removed and new ones are added each time, unlike the library
            // renderer, which reuses markers and animates them.
            foreach (var m in _itemMarkers.Values.Concat(_clusterMarkers.Keys).ToList()) m.Remove();
            _itemMarkers.Clear();
            _clusterMarkers.Clear();
            foreach (var c in clusters)
            {
                if (ShouldRenderAsCluster(c))
                {
                    var o = new MarkerOptions().SetPosition(c.Position);
                    OnBeforeClusterRendered(c, o);
                    var marker = _map.AddMarker(o);
                    _clusterMarkers[marker] = c;
                    OnClusterRendered(c, marker);
                }
                else
                {
                    foreach (var item in c.Items)
                    {
                        var o = new MarkerOptions().SetPosition((item as IClusterItem)?.Position ?? c.Position);
                        OnBeforeClusterItemRendered(item, o);
                        var marker = _map.AddMarker(o);
                        _itemMarkers[item] = marker;
                        OnClusterItemRendered(item, marker);
                    }
                }
            }
        }

        internal bool MarkerClicked(Marker marker)
        {
            if (_clusterMarkers.TryGetValue(marker, out var cluster)) return _clusterClick?.OnClusterClick(cluster) == true;
            var item = _itemMarkers.FirstOrDefault(kv => kv.Value == marker).Key;
            return item != null && _itemClick?.OnClusterItemClick(item) == true;
        }
    }
}

namespace Com.Google.Android.Gms.Maps
{
    /// <summary>The Java package name of Google Maps (the head imports it; its types live in Android.Gms.Maps).</summary>
    public static class MapsPackage { public const string Name = "com.google.android.gms.maps"; }
}

namespace Com.Google.Android.Gms.Maps.Model
{
    public static class MapsModelPackage { public const string Name = "com.google.android.gms.maps.model"; }
}

namespace Com.Google.Maps.Android.Clustering
{
    public static class ClusteringPackage { public const string Name = "com.google.maps.android.clustering"; }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; } = new FirebaseApp();
    }
}

namespace Firebase.Analytics
{
    /// <summary>Logged events are kept in <see cref="Events"/>.</summary>
    public class FirebaseAnalytics : Java.Lang.Object
    {
        public static readonly List<string> Events = new List<string>();
        /// <summary>
        /// Each call returns a new instance, unlike Firebase, which returns a singleton.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();
        /// <summary>
        /// Only the event name is recorded; the parameters are dropped.
        /// </summary>
        public void LogEvent(string name, Bundle parameters) { lock (Events) Events.Add(name); }
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();
    }
}

namespace Firebase.Perf
{
    public class FirebasePerformance : Java.Lang.Object
    {
        public static FirebasePerformance Instance { get; } = new FirebasePerformance();
    }
}

namespace Firebase.Messaging
{
    /// <summary>A push message: its data pairs (the device builds one from its "push" input).</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>()); }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }

    /// <summary>The device's push token (a fixed made-up token; the device may set another).</summary>
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public static string Token { get; set; } = "device-push-token";
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(new Java.Lang.String(Token));
    }
}

namespace Com.Google.Android.Exoplayer2
{
    public interface IPlayer : global::Android.Runtime.IJavaObject
    {
        bool PlayWhenReady { get; set; }
        int RepeatMode { get; set; }
        void Release();
    }

    /// <summary>A player: keeps its media, volume and play state; nothing is played.</summary>
    public class SimpleExoPlayer : Java.Lang.Object, IPlayer
    {
        public bool PlayWhenReady { get; set; }
        public int RepeatMode { get; set; }
        public float Volume { get; set; } = 1f;
        public bool IsReleased { get; private set; }
        public Source.IMediaSource MediaSource { get; private set; }
        /// <summary>
        /// Only the source is stored; nothing is loaded or played.
        /// </summary>
        public void Prepare(Source.IMediaSource mediaSource) => MediaSource = mediaSource;
        public void Stop() => PlayWhenReady = false;
        public void Release() { IsReleased = true; PlayWhenReady = false; }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }
            public SimpleExoPlayer Build() => new SimpleExoPlayer();
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Source
{
    public interface IMediaSource : global::Android.Runtime.IJavaObject { }

    public class ProgressiveMediaSource : Java.Lang.Object, IMediaSource
    {
        internal ProgressiveMediaSource(global::Android.Net.Uri uri) { Uri = uri; }
        public global::Android.Net.Uri Uri { get; }
        public class Factory : Java.Lang.Object
        {
            /// <summary>
            /// The data source factory is ignored.
            /// </summary>
            public Factory(Upstream.IDataSourceFactory dataSourceFactory) { }
            public ProgressiveMediaSource CreateMediaSource(global::Android.Net.Uri uri) => new ProgressiveMediaSource(uri);
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Upstream
{
    public interface IDataSourceFactory : global::Android.Runtime.IJavaObject { }
    public class DefaultDataSourceFactory : Java.Lang.Object, IDataSourceFactory
    {
        public DefaultDataSourceFactory(Context context, string userAgent) { UserAgent = userAgent; }
        public string UserAgent { get; }
    }
}

namespace Com.Google.Android.Exoplayer2.Util
{
    public static class Util
    {
        public static string GetUserAgent(Context context, string applicationName) => applicationName + " (Linux; Android 14) ExoPlayerLib";
    }
}

namespace Com.Google.Android.Exoplayer2.UI
{
    public class PlayerView : FrameLayout
    {
        public PlayerView(Context context) : base(context) { }
        public PlayerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PlayerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public IPlayer Player { get; set; }
        /// <summary>
        /// Both lifecycle calls do nothing here.
        /// </summary>
        public void OnResume() { }
        public void OnPause() { }
    }
}

namespace Square.Picasso
{
    /// <summary>Loads images: Into puts a placeholder of the source into the view at once (nothing is downloaded).</summary>
    public class Picasso : Java.Lang.Object
    {
        private static readonly Picasso _instance = new Picasso();
        public static Picasso Get() => _instance;
        public RequestCreator Load(string path) => new RequestCreator(path == null ? null : Android.Net.Uri.Parse(path), 0, null);
        public RequestCreator Load(Android.Net.Uri uri) => new RequestCreator(uri, 0, null);
        public RequestCreator Load(int resourceId) => new RequestCreator(null, resourceId, null);
        /// <summary>Image bytes (the head's call form): decoded to a bitmap of their size.</summary>
        public RequestCreator Load(Context context, byte[] data) => new RequestCreator(null, 0, data);
    }

    public interface ICallback : Android.Runtime.IJavaObject
    {
        void OnSuccess();
    }

    public class RequestCreator : Java.Lang.Object
    {
        private readonly Android.Net.Uri _uri;
        private readonly int _resourceId;
        private readonly byte[] _data;
        private int _placeholder, _error;
        internal RequestCreator(Android.Net.Uri uri, int resourceId, byte[] data) { _uri = uri; _resourceId = resourceId; _data = data; }
        public RequestCreator NoFade() => this;
        public RequestCreator Placeholder(int resId) { _placeholder = resId; return this; }
        public RequestCreator Error(int resId) { _error = resId; return this; }
        public void Into(ImageView target) => Into(target, null);
        public void Into(ImageView target, ICallback callback)
        {
            // A null target returns quietly, unlike Picasso, which throws
            // IllegalArgumentException.
            if (target == null) return;
            // The placeholder is never shown, and the error image appears only when there is no
            // source at all. The callback's OnSuccess runs even in that case, unlike Picasso,
            // which reports an error.
            if (_resourceId != 0) target.SetImageResource(_resourceId);
            else if (_data != null) target.SetImageBitmap(BitmapFactory.DecodeByteArray(_data, 0, _data.Length) ?? Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888));
            else if (_uri != null) target.SetImageURI(_uri);
            else if (_error != 0) target.SetImageResource(_error);
            callback?.OnSuccess();
        }
    }
}

namespace Com.Airbnb.Lottie
{
    /// <summary>A Lottie animation view: keeps progress, speed and whether it plays.</summary>
    public class LottieAnimationView : ImageView
    {
        public LottieAnimationView(Context context) : base(context) { }
        public LottieAnimationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            IsAnimating = attrs?.GetAttributeValue(null, "lottie_autoPlay") == "true";
        }
        public LottieAnimationView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public float Progress { get; set; }
        public float Speed { get; set; } = 1f;
        public bool IsAnimating { get; private set; }
        /// <summary>
        /// Neither call advances Progress; they only flip IsAnimating.
        /// </summary>
        public void ResumeAnimation() => IsAnimating = true;
        public void CancelAnimation() => IsAnimating = false;
    }
}
