// Stand-in for Mono.Android's Android.Net (+ .Wifi), Android.Locations, Android.Webkit,
// Android.Provider and Android.Opengl namespaces, and Google Play services' Android.Gms.Location,
// Android.Gms.Tasks and Android.Gms.Common.Apis, as the Android head calls them. Wi-Fi and
// location come from a small simulated environment the device sets (WifiEnvironment,
// LocationEnvironment); callbacks arrive on a background thread as Android's do. GL draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Net
{
    /// <summary>A parsed uri (file paths and content uris included).</summary>
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;
        private readonly System.Uri _uri;
        /// <summary>
        /// Unlike Android, where parsing a null string throws, a null here becomes an empty uri.
        /// </summary>
        private Uri(string text) { _text = text ?? string.Empty; System.Uri.TryCreate(_text, UriKind.Absolute, out _uri); }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => _uri?.Scheme ?? (_text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null);
        public string Host => _uri?.Host;
        public string Path => _uri == null ? _text : System.Uri.UnescapeDataString(_uri.AbsolutePath);
        public string Query => _uri == null || _uri.Query.Length == 0 ? null : System.Uri.UnescapeDataString(_uri.Query.TrimStart('?'));
        public string Fragment => _uri == null || _uri.Fragment.Length == 0 ? null : _uri.Fragment.TrimStart('#');
        public override string ToString() => _text;
        public override bool Equals(object obj) => obj is Uri u && u._text == _text;
        public override int GetHashCode() => _text.GetHashCode();
    }

    public enum TransportType { Wifi = 1 }
    public enum NetCapability { Internet = 12 }

    public class Network : Java.Lang.Object
    {
        internal Network(string ssid) { Ssid = ssid; }
        internal string Ssid { get; }
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        internal NetworkCapabilities(Java.Lang.Object transportInfo) { TransportInfo = transportInfo; }
        public Java.Lang.Object TransportInfo { get; }
    }

    public interface INetworkSpecifier : Android.Runtime.IJavaObject { }

    public class NetworkRequest : Java.Lang.Object
    {
        internal readonly List<TransportType> Transports = new List<TransportType>();
        internal INetworkSpecifier Specifier;

        public class Builder : Java.Lang.Object
        {
            private readonly NetworkRequest _r = new NetworkRequest();
            public Builder AddTransportType(TransportType type) { _r.Transports.Add(type); return this; }
            /// <summary>
            /// The capability is ignored and stays in the request, unlike Android, which removes
            /// it.
            /// </summary>
            public Builder RemoveCapability(NetCapability c) => this;
            public Builder SetNetworkSpecifier(INetworkSpecifier specifier) { _r.Specifier = specifier; return this; }
            public NetworkRequest Build() => _r;
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected) { IsConnected = connected; }
        public bool IsConnected { get; }
        public DetailedState GetDetailedState() => IsConnected ? DetailedState.Connected : DetailedState.Disconnected;

        public sealed class DetailedState : Java.Lang.Object
        {
            private readonly string _n; private DetailedState(string n) { _n = n; }
            public static readonly DetailedState Connected = new DetailedState("CONNECTED"), Disconnected = new DetailedState("DISCONNECTED");
            public override string ToString() => _n;
        }
    }

    /// <summary>Network requests answered from <see cref="Wifi.WifiEnvironment"/>.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        private readonly List<NetworkCallback> _callbacks = new List<NetworkCallback>();

        public NetworkInfo ActiveNetworkInfo => new NetworkInfo(Wifi.WifiEnvironment.ConnectedSsid != null || Wifi.WifiEnvironment.HasInternet);
        public Network BoundNetwork { get; private set; }
        public bool BindProcessToNetwork(Network network) { BoundNetwork = network; return true; }

        public void RequestNetwork(NetworkRequest request, NetworkCallback callback, int timeoutMs)
        {
            lock (_callbacks) _callbacks.Add(callback);
            var ssid = (request.Specifier as Wifi.WifiNetworkSpecifier)?.Ssid;
            var passphrase = (request.Specifier as Wifi.WifiNetworkSpecifier)?.Passphrase;
            Task.Run(async () =>
            {
                await Task.Delay(50);
                var target = ssid != null ? (Wifi.WifiEnvironment.Accepts(ssid, passphrase) ? ssid : null) : Wifi.WifiEnvironment.ConnectedSsid;
                if (target == null || !Wifi.WifiEnvironment.Enabled)
                {
                    await Task.Delay(Math.Max(0, timeoutMs - 50));
                    if (Registered(callback)) callback.OnUnavailable();
                    return;
                }
                Wifi.WifiEnvironment.ConnectedSsid = target;
                var network = new Network(target);
                if (Registered(callback)) callback.OnAvailable(network);
                if (Registered(callback)) callback.OnCapabilitiesChanged(network, new NetworkCapabilities(new Wifi.WifiInfo(target)));
            });
        }
        public void UnregisterNetworkCallback(NetworkCallback callback) { lock (_callbacks) _callbacks.Remove(callback); }
        private bool Registered(NetworkCallback c) { lock (_callbacks) return _callbacks.Contains(c); }

        public class NetworkCallback : Java.Lang.Object
        {
            public NetworkCallback() { }
            public NetworkCallback(int flags) { }
            public virtual void OnAvailable(Network network) { }
            public virtual void OnLost(Network network) { }
            public virtual void OnUnavailable() { }
            public virtual void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities) { }
        }
    }
}

namespace Android.Net.Wifi
{
    /// <summary>The Wi-Fi around the device: on/off, the networks in reach (SSID and password; a null password accepts any), the one joined.</summary>
    public static class WifiEnvironment
    {
        public static bool Enabled { get; set; } = true;
        public static bool HasInternet { get; set; } = true;
        public static string ConnectedSsid { get; set; }
        public static readonly List<(string ssid, string password)> Networks = new List<(string, string)>();
        /// <summary>Only a network in reach joins, with its password.</summary>
        internal static bool Accepts(string ssid, string password)
        {
            if (!Enabled) return false;
            lock (Networks) return Networks.Any(n => n.ssid == ssid && (n.password == null || n.password == password));
        }
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(string ssid) { SSID = ssid == null ? "<unknown ssid>" : "\"" + ssid + "\""; }
        public string SSID { get; }
    }

    public class ScanResult : Java.Lang.Object
    {
        internal ScanResult(string ssid) { Ssid = ssid; }
        public string Ssid { get; }
        /// <summary>
        /// Every result reports the same signal strength, unlike Android, where the level depends
        /// on the real signal.
        /// </summary>
        public int Level => -50;
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string PreSharedKey { get; set; }
        public int NetworkId { get; set; } = -1;
    }

    public class WifiNetworkSpecifier : Java.Lang.Object, INetworkSpecifier
    {
        internal string Ssid, Passphrase;
        public class Builder : Java.Lang.Object
        {
            private readonly WifiNetworkSpecifier _s = new WifiNetworkSpecifier();
            public Builder SetSsid(string ssid) { _s.Ssid = ssid; return this; }
            public Builder SetWpa2Passphrase(string passphrase) { _s.Passphrase = passphrase; return this; }
            public WifiNetworkSpecifier Build() => _s;
        }
    }

    /// <summary>Wi-Fi of the simulated environment; scans and joins report through broadcasts.</summary>
    public class WifiManager : Java.Lang.Object
    {
        public const string NetworkStateChangedAction = "android.net.wifi.STATE_CHANGE";
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";
        public const string ExtraNetworkInfo = "networkInfo";
        public const string ExtraWifiInfo = "wifiInfo";
        private readonly List<WifiConfiguration> _configured = new List<WifiConfiguration>();

        public bool IsWifiEnabled => WifiEnvironment.Enabled;
        public WifiInfo ConnectionInfo => new WifiInfo(WifiEnvironment.ConnectedSsid);
        public IList<WifiConfiguration> ConfiguredNetworks => _configured;
        public IList<ScanResult> ScanResults { get { lock (WifiEnvironment.Networks) return WifiEnvironment.Networks.Select(n => new ScanResult(n.ssid)).ToList(); } }

        public int AddNetwork(WifiConfiguration config) { config.NetworkId = _configured.Count + 1; _configured.Add(config); return config.NetworkId; }
        public bool Disconnect() { WifiEnvironment.ConnectedSsid = null; return true; }

        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            var config = _configured.FirstOrDefault(c => c.NetworkId == netId);
            if (config == null) return false;
            var ssid = config.Ssid?.Trim('"');
            var key = config.PreSharedKey?.Trim('"');
            Task.Run(async () =>
            {
                await Task.Delay(50);
                if (!WifiEnvironment.Accepts(ssid, key)) return;
                WifiEnvironment.ConnectedSsid = ssid;
                var intent = new Intent(NetworkStateChangedAction);
                intent.PutExtra(ExtraNetworkInfo, new NetworkInfoParcel(new NetworkInfo(true)));
                intent.PutExtra(ExtraWifiInfo, new WifiInfoParcel(new WifiInfo(ssid)));
                BroadcastRegistry.Send(Android.App.Application.Context, intent);
            });
            return true;
        }

        public bool StartScan()
        {
            if (!WifiEnvironment.Enabled) return false;
            Task.Run(async () => { await Task.Delay(50); BroadcastRegistry.Send(Android.App.Application.Context, new Intent(ScanResultsAvailableAction)); });
            return true;
        }

        private sealed class NetworkInfoParcel : Java.Lang.Object, IParcelable { public NetworkInfoParcel(NetworkInfo i) { Info = i; } public NetworkInfo Info { get; } }
        private sealed class WifiInfoParcel : Java.Lang.Object, IParcelable { public WifiInfoParcel(WifiInfo i) { Info = i; } public WifiInfo Info { get; } }
    }
}

namespace Android.Locations
{
    public enum Availability { }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Android starts a new location at time 0; this one starts at the moment it is made.
        /// </summary>
        public long Time { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>Where the device is and whether location is on (the device sets these).</summary>
    public static class LocationEnvironment
    {
        public static bool Enabled { get; set; } = true;
        public static double Latitude { get; set; } = 50.0755;
        public static double Longitude { get; set; } = 14.4378;
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();

        public static LocationManager FromContext(Context context) => (LocationManager)context.GetSystemService(Context.LocationService);
        /// <summary>
        /// The provider name is ignored, so any name, even an unknown one, reports whether location
        /// is on.
        /// </summary>
        public bool IsProviderEnabled(string provider) => LocationEnvironment.Enabled;
        public IList<string> GetProviders(bool enabledOnly) => !enabledOnly || LocationEnvironment.Enabled ? new List<string> { GpsProvider, NetworkProvider } : new List<string>();
        private static Location Current(string provider) => new Location(provider) { Latitude = LocationEnvironment.Latitude, Longitude = LocationEnvironment.Longitude };

        /// <summary>
        /// Unlike Android, which keeps sending updates until they are removed, the listener gets at
        /// most one fix, and the minimum time and distance are ignored.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (_listeners) _listeners.Add(listener);
            Task.Run(async () =>
            {
                await Task.Delay(50);
                bool registered; lock (_listeners) registered = _listeners.Contains(listener);
                if (registered && LocationEnvironment.Enabled) listener.OnLocationChanged(Current(provider));
            });
        }
        public void RemoveUpdates(ILocationListener listener) { lock (_listeners) _listeners.Remove(listener); }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public interface IWebResourceRequest : Android.Runtime.IJavaObject
    {
    }

    public class WebResourceError : Java.Lang.Object
    {
        public ClientError ErrorCode { get; }
        public string Description { get; }
    }

    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8 }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    /// <summary>A web view keeps the url it was asked to load and tells its client the page started and finished.</summary>
    public class WebView : Android.Widget.FrameLayout
    {
        private WebViewClient _client = new WebViewClient();
        private WebChromeClient _chrome;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient client) => _chrome = client;
        /// <summary>
        /// Nothing is fetched, so no error is ever reported and JavaScriptEnabled has no effect.
        /// </summary>
        public void LoadUrl(string url)
        {
            Url = url;
            Post(() =>
            {
                _client.OnPageStarted(this, url, null);
                _chrome?.OnProgressChanged(this, 100);
                _client.OnPageFinished(this, url);
            });
        }
    }
}

namespace Android.Opengl
{
    /// <summary>GL calls: ids are handed out, nothing is drawn.</summary>
    public static class GLES20
    {
        public const int GlArrayBuffer = 34962, GlStaticDraw = 35044, GlFloat = 5126, GlColorBufferBit = 16384, GlPoints = 0, GlVertexShader = 35633, GlFragmentShader = 35632;
        private static int _next = 1;
        private static int Next() => System.Threading.Interlocked.Increment(ref _next);
        public static int GlCreateShader(int type) => Next();
        public static void GlShaderSource(int shader, string source) { }
        public static void GlCompileShader(int shader) { }
        public static int GlCreateProgram() => Next();
        public static void GlAttachShader(int program, int shader) { }
        public static void GlLinkProgram(int program) { }
        public static void GlUseProgram(int program) { }
        /// <summary>
        /// Android returns -1 for a name that is not an active attribute; this stub always returns
        /// 0.
        /// </summary>
        public static int GlGetAttribLocation(int program, string name) => 0;
        /// <summary>
        /// Android returns -1 for a name that is not an active uniform; this stub always returns 0.
        /// </summary>
        public static int GlGetUniformLocation(int program, string name) => 0;
        public static void GlGenBuffers(int n, int[] buffers, int offset) { for (var i = 0; i < n; i++) buffers[offset + i] = Next(); }
        public static void GlDeleteBuffers(int n, int[] buffers, int offset) { }
        public static void GlBindBuffer(int target, int buffer) { }
        public static void GlBufferData(int target, int size, Java.Nio.Buffer data, int usage) { }
        public static void GlEnableVertexAttribArray(int index) { }
        public static void GlVertexAttribPointer(int index, int size, int type, bool normalized, int stride, int offset) { }
        public static void GlUniform1f(int location, float x) { }
        public static void GlUniformMatrix4fv(int location, int count, bool transpose, float[] value, int offset) { }
        public static void GlClear(int mask) { }
        public static void GlClearColor(float r, float g, float b, float a) { }
        public static void GlViewport(int x, int y, int width, int height) { }
        public static void GlDrawArrays(int mode, int first, int count) { }
    }

    /// <summary>4×4 column-major matrix maths of android.opengl.Matrix.</summary>
    public static class Matrix
    {
        public static void SetIdentityM(float[] m, int offset) { for (var i = 0; i < 16; i++) m[offset + i] = i % 5 == 0 ? 1 : 0; }

        public static void MultiplyMM(float[] result, int resultOffset, float[] lhs, int lhsOffset, float[] rhs, int rhsOffset)
        {
            var r = new float[16];
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                {
                    float s = 0;
                    for (var k = 0; k < 4; k++) s += lhs[lhsOffset + k * 4 + i] * rhs[rhsOffset + j * 4 + k];
                    r[j * 4 + i] = s;
                }
            Array.Copy(r, 0, result, resultOffset, 16);
        }

        public static void FrustumM(float[] m, int offset, float left, float right, float bottom, float top, float near, float far)
        {
            var rw = 1f / (right - left); var rh = 1f / (top - bottom); var rd = 1f / (near - far);
            for (var i = 0; i < 16; i++) m[offset + i] = 0;
            m[offset + 0] = 2f * near * rw; m[offset + 5] = 2f * near * rh;
            m[offset + 8] = (right + left) * rw; m[offset + 9] = (top + bottom) * rh;
            m[offset + 10] = (far + near) * rd; m[offset + 11] = -1f; m[offset + 14] = 2f * far * near * rd;
        }

        public static void SetLookAtM(float[] rm, int rmOffset, float eyeX, float eyeY, float eyeZ, float centerX, float centerY, float centerZ, float upX, float upY, float upZ)
        {
            float fx = centerX - eyeX, fy = centerY - eyeY, fz = centerZ - eyeZ;
            var rlf = 1f / (float)Math.Sqrt(fx * fx + fy * fy + fz * fz); fx *= rlf; fy *= rlf; fz *= rlf;
            float sx = fy * upZ - fz * upY, sy = fz * upX - fx * upZ, sz = fx * upY - fy * upX;
            var rls = 1f / (float)Math.Sqrt(sx * sx + sy * sy + sz * sz); sx *= rls; sy *= rls; sz *= rls;
            float ux = sy * fz - sz * fy, uy = sz * fx - sx * fz, uz = sx * fy - sy * fx;
            var m = new float[] { sx, ux, -fx, 0, sy, uy, -fy, 0, sz, uz, -fz, 0, 0, 0, 0, 1 };
            Array.Copy(m, 0, rm, rmOffset, 16);
            TranslateM(rm, rmOffset, -eyeX, -eyeY, -eyeZ);
        }

        public static void TranslateM(float[] m, int mOffset, float x, float y, float z)
        {
            for (var i = 0; i < 4; i++) m[mOffset + 12 + i] += m[mOffset + i] * x + m[mOffset + 4 + i] * y + m[mOffset + 8 + i] * z;
        }

        public static void SetRotateM(float[] rm, int rmOffset, float a, float x, float y, float z)
        {
            var r = a * Math.PI / 180; var s = (float)Math.Sin(r); var c = (float)Math.Cos(r);
            var len = (float)Math.Sqrt(x * x + y * y + z * z);
            if (len == 0) { SetIdentityM(rm, rmOffset); return; }
            x /= len; y /= len; z /= len;
            var nc = 1f - c;
            var m = new float[]
            {
                x * x * nc + c, y * x * nc + z * s, x * z * nc - y * s, 0,
                x * y * nc - z * s, y * y * nc + c, y * z * nc + x * s, 0,
                x * z * nc + y * s, y * z * nc - x * s, z * z * nc + c, 0,
                0, 0, 0, 1,
            };
            Array.Copy(m, 0, rm, rmOffset, 16);
        }

        public static void RotateM(float[] m, int mOffset, float a, float x, float y, float z)
        {
            var rot = new float[16];
            SetRotateM(rot, 0, a, x, y, z);
            var tmp = new float[16];
            MultiplyMM(tmp, 0, m, mOffset, rot, 0);
            Array.Copy(tmp, 0, m, mOffset, 16);
        }
    }

    public enum Rendermode { WhenDirty = 0, Continuously = 1 }

    /// <summary>A GL surface: its renderer is told the surface exists and its size, and draws once per RequestRender.</summary>
    public class GLSurfaceView : Android.Views.View
    {
        private IRenderer _renderer;
        private bool _surfaceCreated;
        public GLSurfaceView(Context context) : base(context) { }
        public GLSurfaceView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Continuous mode is not honoured; a frame is drawn only once per RequestRender, unlike
        /// Android, which redraws without being asked.
        /// </summary>
        public Rendermode RenderMode { get; set; } = Rendermode.Continuously;
        public void SetEGLContextClientVersion(int version) { }
        /// <summary>
        /// Android throws if a renderer is set a second time; here it is replaced.
        /// </summary>
        public void SetRenderer(IRenderer renderer) { _renderer = renderer; RequestRender(); }
        /// <summary>
        /// Drawing runs on the view's UI thread through Post, not on a separate GL thread as on
        /// Android.
        /// </summary>
        public void RequestRender() => Post(DrawOnce);

        private void DrawOnce()
        {
            if (_renderer == null) return;
            var gl = new Javax.Microedition.Khronos.Opengles.GL10();
            if (!_surfaceCreated)
            {
                _surfaceCreated = true;
                _renderer.OnSurfaceCreated(gl, new Javax.Microedition.Khronos.Egl.EglConfigImpl());
                _renderer.OnSurfaceChanged(gl, Width, Height);
            }
            _renderer.OnDrawFrame(gl);
        }

        public interface IRenderer : Android.Runtime.IJavaObject
        {
            void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl);
            void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height);
            void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config);
        }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : Android.Runtime.IJavaObject { void OnComplete(Task task); }

    /// <summary>A finished Play-services task: its listeners run as soon as they are added.</summary>
    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result, Java.Lang.Exception exception = null) { Result = result; Exception = exception; }
        public Java.Lang.Object Result { get; }
        public Java.Lang.Exception Exception { get; }
        public bool IsSuccessful => Exception == null;
        /// <summary>
        /// The listener runs at once on the caller's thread; Play services hands it to the main
        /// thread instead.
        /// </summary>
        public Task AddOnCompleteListener(IOnCompleteListener listener) { listener?.OnComplete(this); return this; }
    }
}

namespace Android.Gms.Common.Apis
{
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(int statusCode) : base("API error " + statusCode) { StatusCode = statusCode; }
        public int StatusCode { get; }
    }

    /// <summary>Location is off: the resolution turns it on (the device's answer) and reports to the activity.</summary>
    public class ResolvableApiException : ApiException
    {
        public ResolvableApiException() : base(6) { }
        public void StartResolutionForResult(Android.App.Activity activity, int requestCode)
        {
            var accepted = Android.App.DeviceScreen.PermissionAnswer?.Invoke(new[] { "location-settings" })?.FirstOrDefault() != Android.Content.PM.Permission.Denied;
            if (accepted) Android.Locations.LocationEnvironment.Enabled = true;
            new Handler().Post(() => activity.HostActivityResult(requestCode, accepted ? Android.App.Result.Ok : Android.App.Result.Canceled, null));
        }
    }
}

namespace Android.Gms.Location
{
    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100, PriorityBalancedPowerAccuracy = 102;
        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long Interval { get; private set; }
        public long FastestInterval { get; private set; }
        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The request is dropped, so the settings check sees only whether location is on.
            /// </summary>
            public Builder AddLocationRequest(LocationRequest request) => this;
            public Builder SetAlwaysShow(bool show) => this;
            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationSettingsResponse : Java.Lang.Object { }

    public class SettingsClient : Java.Lang.Object
    {
        /// <summary>Succeeds when location is on; otherwise fails with a ResolvableApiException.</summary>
        public System.Threading.Tasks.Task<LocationSettingsResponse> CheckLocationSettingsAsync(LocationSettingsRequest request)
            => Android.Locations.LocationEnvironment.Enabled
                ? System.Threading.Tasks.Task.FromResult(new LocationSettingsResponse())
                : System.Threading.Tasks.Task.FromException<LocationSettingsResponse>(new Android.Gms.Common.Apis.ResolvableApiException());
    }

    public static class LocationServices
    {
        public static SettingsClient GetSettingsClient(Android.App.Activity activity) => new SettingsClient();
    }
}
