// Stand-in for Mono.Android's Android.Content.Res namespace and Android.Resource (the framework's
// resource ids): Resources reads the head's res folder (values*/ files, color/ selectors, layouts,
// menus) through ResourceTable, which the device fills once with
// Android.App.Application.RegisterResources(typeof(Resource), resFolder, assetsFolder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android
{
    /// <summary>The framework's own resource ids (android.R) the head names.</summary>
    public static class Resource
    {
        public static class Color
        {
            /// <summary>
            /// A new Configuration starts with fixed phone-sized values in this stub (411 by 843
            /// dp, 420 dpi, portrait), unlike Android, where the default constructor leaves screen
            /// sizes and density undefined (zero).
            /// </summary>
            public const int Transparent = 0x0106000d;
            public const int White = 0x01060000;
            public const int Black = 0x0106000c;
        }
        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
            public const int Message = 0x0102000b;
        }
        public static class Attribute
        {
            public const int StateChecked = 0x010100a0;
            public const int StateEnabled = 0x0101009e;
            public const int StatePressed = 0x010100a7;
            public const int StateSelected = 0x010100a1;
            public const int StateFocused = 0x0101009c;
        }
        public static class Layout
        {
        }
        public static class Style
        {
        }
        public static class Drawable
        {
        }
        public static class Animation
        {
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Portrait = 1, Landscape = 2 }

    [Flags]
    public enum ScreenLayout { SizeNormal = 2, SizeXlarge = 4 }

    [Flags]
    public enum UiMode { NightNo = 16 }

    /// <summary>The screen the device shows: sizes in dp, orientation, density.</summary>
    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o)
        {
            // A null source leaves the fixed defaults in place in this stub, unlike Android, whose
            // copy constructor throws a NullPointerException on null.
            if (o == null) return;
            ScreenWidthDp = o.ScreenWidthDp; ScreenHeightDp = o.ScreenHeightDp; SmallestScreenWidthDp = o.SmallestScreenWidthDp;
            Orientation = o.Orientation; DensityDpi = o.DensityDpi; FontScale = o.FontScale; ScreenLayout = o.ScreenLayout; UiMode = o.UiMode; Locale = o.Locale;
        }
        public int ScreenWidthDp { get; set; } = 411;
        public int ScreenHeightDp { get; set; } = 843;
        public int SmallestScreenWidthDp { get; set; } = 411;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public int DensityDpi { get; set; } = 420;
        public float FontScale { get; set; } = 1f;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        internal string Key => ScreenWidthDp + "x" + ScreenHeightDp + "/" + SmallestScreenWidthDp + "/" + Orientation;
    }

    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] _states;
        private readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors) { _states = states ?? new int[0][]; _colors = colors ?? new int[0]; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
        public static ColorStateList ValueOf(int color) => new ColorStateList(new[] { new int[0] }, new[] { color });

        public int DefaultColor => _colors.Length == 0 ? 0 : _colors[Array.FindIndex(_states, s => s.Length == 0) is var i && i >= 0 ? i : 0];

        /// <summary>
        /// This stub prints only the default colour as "#AARRGGBB", unlike Android, whose
        /// ColorStateList.toString lists its state specs, colours and default colour.
        /// </summary>
        public override string ToString() => "#" + ((uint)DefaultColor).ToString("X8");
    }

    /// <summary>Styled attribute values of one element, read through a styleable array.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly IAttributeSet _set;
        private readonly string[] _names;

        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            _resources = resources;
            _set = set;
            _names = ResourceTable.StyleableAttributeNames(attrs);
        }

        private string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _names.Length || _names[index] == null) return null;
            return _set.GetAttributeValue(null, _names[index]);
        }
        public string GetString(int index) => Raw(index) is string r ? ResourceTable.ResolveString(r) : null;
        public int GetInt(int index, int defValue) => Raw(index) is string r ? ResourceTable.ParseIntOrEnum(ResourceTable.ResolveString(r), _names[index], defValue) : defValue;
        public int GetResourceId(int index, int defValue) => Raw(index) is string r && ResourceTable.ParseReference(r) is int id ? id : defValue;
        public float GetDimension(int index, float defValue) => Raw(index) is string r ? ResourceTable.ParseDimension(ResourceTable.ResolveString(r)) ?? defValue : defValue;
        public ColorStateList GetColorStateList(int index) => Raw(index) is string r
            ? (ResourceTable.ParseReference(r) is int id && ResourceTable.TypeOf(id) == "color" ? _resources.GetColorStateList(id, null)
                : ResourceTable.ParseColor(r) is int c ? ColorStateList.ValueOf(c) : null)
            : null;
        /// <summary>
        /// Recycle does nothing in this stub, so the array stays usable afterwards, unlike Android,
        /// which returns it to a pool and throws when a recycled TypedArray is read again.
        /// </summary>
        public void Recycle() { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        private static string Folder => ResourceTable.AssetsFolder ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");
        /// <summary>
        /// A missing asset throws System.IO.FileNotFoundException from File.OpenRead in this stub,
        /// unlike Mono.Android, which raises a Java.IO IOException.
        /// </summary>
        public System.IO.Stream Open(string fileName) => System.IO.File.OpenRead(System.IO.Path.Combine(Folder, fileName));
        public string[] List(string path)
        {
            var dir = System.IO.Path.Combine(Folder, path ?? string.Empty);
            if (!System.IO.Directory.Exists(dir)) return new string[0];
            return System.IO.Directory.GetFileSystemEntries(dir).Select(System.IO.Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).ToArray();
        }
    }

    /// <summary>Values of the head's resources for the device's current configuration.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        private readonly DisplayMetrics _metrics = new DisplayMetrics();

        /// <summary>The device's current configuration (set with <see cref="SetDeviceConfiguration"/>).</summary>
        public Configuration Configuration => ResourceTable.Config;

        public DisplayMetrics DisplayMetrics
        {
            get
            {
                var c = ResourceTable.Config;
                _metrics.Density = c.DensityDpi / 160f;
                _metrics.ScaledDensity = _metrics.Density * c.FontScale;
                _metrics.DensityDpi = c.DensityDpi;
                _metrics.Xdpi = _metrics.Ydpi = c.DensityDpi;
                _metrics.WidthPixels = (int)Math.Round(c.ScreenWidthDp * _metrics.Density);
                _metrics.HeightPixels = (int)Math.Round(c.ScreenHeightDp * _metrics.Density);
                return _metrics;
            }
        }

        /// <summary>Switches the screen (size, orientation); the device calls this for tablet mode or rotation.</summary>
        public static void SetDeviceConfiguration(Configuration configuration) => ResourceTable.SetConfig(configuration);

        /// <summary>
        /// An unknown id gives an empty string in this stub, unlike Android, which throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int id) => ResourceTable.ResolveString(ResourceTable.ValueOf(id, "string") ?? string.Empty);
        /// <summary>
        /// defPackage is ignored in this stub, and a "package:type/name" form in name is not split
        /// as Android does; a name with no match gives 0, as in Android.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.IdOf(defType, name) ?? 0;

        /// <summary>
        /// An unknown id gives 0 in this stub, unlike Android, which throws
        /// Resources.NotFoundException.
        /// </summary>
        public float GetDimension(int id) => ResourceTable.ParseDimension(ResourceTable.ResolveString(ResourceTable.ValueOf(id, "dimen") ?? "0")) ?? 0f;
        /// <summary>
        /// Math.Round rounds halves to even in this stub (2.5 gives 2), while Android rounds halves
        /// away from zero (2.5 gives 3); a negative value between -1 and 0 gives 0 here, where
        /// Android gives -1.
        /// </summary>
        public int GetDimensionPixelSize(int id) { var f = GetDimension(id); return f > 0 && f < 1 ? 1 : (int)Math.Round(f); }
        /// <summary>
        /// An unknown id gives 0 in this stub, unlike Android, which throws
        /// Resources.NotFoundException.
        /// </summary>
        public int GetInteger(int id) => ResourceTable.ParseIntOrEnum(ResourceTable.ResolveString(ResourceTable.ValueOf(id, "integer") ?? "0"), null, 0);

        internal int GetColorInt(int id) => GetColorStateList(id, null)?.DefaultColor ?? 0;
        /// <summary>
        /// theme is ignored in this stub, and an unknown id gives colour 0 instead of Android's
        /// Resources.NotFoundException.
        /// </summary>
        public Color GetColor(int id, Theme theme) => new Color(GetColorInt(id));
        /// <summary>
        /// theme is ignored in this stub, and an unknown id gives a list whose only colour is 0,
        /// unlike Android, which throws Resources.NotFoundException.
        /// </summary>
        public ColorStateList GetColorStateList(int id, Theme theme) => ResourceTable.ColorStateListOf(id);
        /// <summary>
        /// theme is ignored in this stub, and the result is a placeholder that draws nothing, even
        /// for an unknown id, where Android throws Resources.NotFoundException.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme) => ResourceTable.DrawableOf(id);

        /// <summary>
        /// Theme has no members in this stub, so it offers none of Android's style lookups, and
        /// every method here that takes a Theme ignores it.
        /// </summary>
        public class Theme : Java.Lang.Object
        {
        }
    }

    /// <summary>
    /// The head's resources: ids from its generated Resource class (nested classes Id, Layout,
    /// String, Dimension, Color, Integer, Drawable, Menu, Style, Styleable, Attribute, Font, ...)
    /// and values from its res folder, picked for the current configuration (qualifiers
    /// swNNNdp, wNNNdp, hNNNdp, land/port, vNN; density and unknown locale folders are skipped).
    /// Ids of "@+id/name" names the class lacks are made up on first use.
    /// </summary>
    public static class ResourceTable
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<int, (string type, string name)> ById = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<(string type, string name), int> ByName = new Dictionary<(string, string), int>();
        private static readonly List<(int[] array, string name)> Styleables = new List<(int[], string)>();
        private static readonly Dictionary<string, Dictionary<int, string>> StyleableIndexes = new Dictionary<string, Dictionary<int, string>>();
        private static readonly Dictionary<string, Dictionary<(string type, string name), object>> ValuesCache = new Dictionary<string, Dictionary<(string, string), object>>();
        private static int _nextDynamicId = 0x7f300000;
        private static Configuration _config = new Configuration();

        public static string Folder { get; private set; }
        public static string AssetsFolder { get; private set; }
        public static Configuration Config => _config;

        /// <summary>Raised after the configuration changed (the device then tells the activities).</summary>
        public static event Action<Configuration> ConfigurationChanged;

        private static readonly Dictionary<string, string> ClassToType = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["Id"] = "id", ["Layout"] = "layout", ["String"] = "string", ["Dimension"] = "dimen", ["Color"] = "color", ["Integer"] = "integer",
            ["Drawable"] = "drawable", ["Menu"] = "menu", ["Style"] = "style", ["Styleable"] = "styleable", ["Attribute"] = "attr", ["Font"] = "font",
            ["Boolean"] = "bool", ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Mipmap"] = "mipmap", ["Raw"] = "raw",
            ["Xml"] = "xml", ["Plurals"] = "plurals", ["Transition"] = "transition", ["Interpolator"] = "interpolator", ["Navigation"] = "navigation",
        };

        static ResourceTable()
        {
            AddClass(typeof(Android.Resource), framework: true);
            ById[Android.Resource.Color.Transparent] = ("color", "android:transparent");
            ById[Android.Resource.Color.White] = ("color", "android:white");
            ById[Android.Resource.Color.Black] = ("color", "android:black");
        }

        /// <summary>Registers a generated Resource class and the res folder (and assets folder) it stands for.</summary>
        public static void Register(Type resourceClass, string resourcesFolder, string assetsFolder = null)
        {
            lock (Gate)
            {
                if (resourceClass != null) AddClass(resourceClass, framework: false);
                if (resourcesFolder != null) Folder = resourcesFolder;
                if (assetsFolder != null) AssetsFolder = assetsFolder;
                ValuesCache.Clear();
            }
        }

        private static void AddClass(Type resourceClass, bool framework)
        {
            foreach (var nested in resourceClass.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!ClassToType.TryGetValue(nested.Name, out var type)) continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var name = framework ? "android:" + ToResourceName(f.Name) : f.Name;
                    if (f.FieldType == typeof(int))
                    {
                        var value = (int)f.GetValue(null);
                        if (type == "styleable")
                        {
                            AddStyleableIndex(nested, f.Name, value);
                            continue;
                        }
                        if (!ById.ContainsKey(value)) ById[value] = (type, name);
                        ByName[(type, name)] = value;
                        if (framework) ByName[(type, f.Name)] = value;
                    }
                    else if (f.FieldType == typeof(int[]) && type == "styleable")
                    {
                        Styleables.Add(((int[])f.GetValue(null), f.Name));
                    }
                }
            }
        }

        private static void AddStyleableIndex(Type styleableClass, string fieldName, int index)
        {
            var arrays = styleableClass.GetFields(BindingFlags.Public | BindingFlags.Static).Where(x => x.FieldType == typeof(int[])).Select(x => x.Name)
                .Where(n => fieldName.StartsWith(n + "_", StringComparison.Ordinal)).OrderByDescending(n => n.Length).ToList();
            if (arrays.Count == 0) return;
            var styleable = arrays[0];
            var attr = fieldName.Substring(styleable.Length + 1);
            if (attr.StartsWith("android_", StringComparison.Ordinal)) attr = attr.Substring("android_".Length);
            if (!StyleableIndexes.TryGetValue(styleable, out var map)) StyleableIndexes[styleable] = map = new Dictionary<int, string>();
            map[index] = attr;
        }

        private static string ToResourceName(string clrName) => Regex.Replace(clrName, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();

        internal static string[] StyleableAttributeNames(int[] attrs)
        {
            lock (Gate)
            {
                if (attrs == null) return new string[0];
                var names = new string[attrs.Length];
                var styleable = Styleables.FirstOrDefault(x => ReferenceEquals(x.array, attrs)).name;
                if (styleable != null && StyleableIndexes.TryGetValue(styleable, out var map))
                    foreach (var kv in map) if (kv.Key >= 0 && kv.Key < names.Length) names[kv.Key] = kv.Value;
                for (var i = 0; i < attrs.Length; i++)
                    if (names[i] == null && ById.TryGetValue(attrs[i], out var e) && e.type == "attr") names[i] = e.name.StartsWith("android:") ? e.name.Substring(8) : e.name;
                return names;
            }
        }

        public static string NameOf(int id) { lock (Gate) return ById.TryGetValue(id, out var e) ? e.name : null; }
        public static string TypeOf(int id) { lock (Gate) return ById.TryGetValue(id, out var e) ? e.type : null; }
        public static int? IdOf(string type, string name) { lock (Gate) return ByName.TryGetValue((type, name), out var id) ? id : (int?)null; }

        /// <summary>The id of "@+id/name": from the Resource class, else a new one kept for that name.</summary>
        public static int IdFor(string type, string name)
        {
            lock (Gate)
            {
                if (ByName.TryGetValue((type, name), out var id)) return id;
                id = _nextDynamicId++;
                ByName[(type, name)] = id;
                ById[id] = (type, name);
                return id;
            }
        }

        internal static void SetConfig(Configuration configuration)
        {
            lock (Gate) _config = new Configuration(configuration);
            ConfigurationChanged?.Invoke(_config);
        }

        /// <summary>"@type/name", "@+id/name", "@android:type/name", "?attr/name" to an id (null if none).</summary>
        public static int? ParseReference(string raw)
        {
            if (string.IsNullOrEmpty(raw) || (raw[0] != '@' && raw[0] != '?')) return null;
            var s = raw.Substring(1).TrimStart('+');
            var framework = false;
            if (s.StartsWith("android:", StringComparison.Ordinal)) { s = s.Substring(8); framework = true; }
            var slash = s.IndexOf('/');
            if (slash < 0) return null;
            var type = s.Substring(0, slash);
            var name = s.Substring(slash + 1);
            if (framework) name = "android:" + name;
            if (type == "id" && raw.StartsWith("@+", StringComparison.Ordinal)) return IdFor("id", name);
            var id = IdOf(type, name);
            if (id == null && type == "id") return IdFor("id", name);
            return id;
        }

        // ---- folders and qualifiers ----

        private static int[] Score(string folder, string kind, out bool ok)
        {
            ok = true;
            var parts = folder.Split('-');
            if (parts[0] != kind) { ok = false; return null; }
            int sw = 0, w = 0, h = 0, orient = 0, v = 0;
            var c = _config;
            foreach (var q in parts.Skip(1))
            {
                Match m;
                if ((m = Regex.Match(q, @"^sw(\d+)dp$")).Success) { sw = int.Parse(m.Groups[1].Value); if (c.SmallestScreenWidthDp < sw) ok = false; }
                else if ((m = Regex.Match(q, @"^w(\d+)dp$")).Success) { w = int.Parse(m.Groups[1].Value); if (c.ScreenWidthDp < w) ok = false; }
                else if ((m = Regex.Match(q, @"^h(\d+)dp$")).Success) { h = int.Parse(m.Groups[1].Value); if (c.ScreenHeightDp < h) ok = false; }
                else if (q == "land") { orient = 1; if (c.Orientation != Orientation.Landscape) ok = false; }
                else if (q == "port") { orient = 1; if (c.Orientation != Orientation.Portrait) ok = false; }
                else if ((m = Regex.Match(q, @"^v(\d+)$")).Success) { v = int.Parse(m.Groups[1].Value); if (v > 34) ok = false; }
                else if (Regex.IsMatch(q, @"^(l|m|h|xh|xxh|xxxh|no|any|tv)dpi$")) { }
                else if (q == "notnight" || q == "normal" || q == "long" || q == "notlong" || q == "en") { }
                else if (q == "large") { if (c.SmallestScreenWidthDp < 480) ok = false; }
                else if (q == "xlarge") { if (c.SmallestScreenWidthDp < 720) ok = false; }
                else ok = false;
            }
            return new[] { sw, w, h, orient, v };
        }

        private static int CompareScores(int[] a, int[] b)
        {
            for (var i = 0; i < a.Length; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return 0;
        }

        /// <summary>Matching folders of one kind (values, layout, menu, color, ...), best last.</summary>
        private static List<string> Folders(string kind)
        {
            if (Folder == null || !System.IO.Directory.Exists(Folder)) return new List<string>();
            var found = new List<(string path, int[] score)>();
            foreach (var dir in System.IO.Directory.GetDirectories(Folder))
            {
                var score = Score(System.IO.Path.GetFileName(dir), kind, out var ok);
                if (ok) found.Add((dir, score));
            }
            found.Sort((a, b) => CompareScores(a.score, b.score));
            return found.Select(x => x.path).ToList();
        }

        /// <summary>The file res/{kind}*/{name}.xml that fits the configuration best, or null.</summary>
        public static string FindFile(string kind, string name)
        {
            lock (Gate)
            {
                foreach (var dir in Enumerable.Reverse(Folders(kind)))
                {
                    var files = System.IO.Directory.GetFiles(dir, name + ".*");
                    if (files.Length > 0) return files.OrderBy(f => f.EndsWith(".xml") ? 0 : 1).First();
                }
                return null;
            }
        }

        public static XDocument LoadXml(string kind, int id)
        {
            var name = NameOf(id);
            if (name == null) return null;
            var path = FindFile(kind, name);
            return path == null || !path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? null : XDocument.Load(path);
        }

        private static Dictionary<(string type, string name), object> Values()
        {
            lock (Gate)
            {
                var key = _config.Key + "|" + Folder;
                if (ValuesCache.TryGetValue(key, out var values)) return values;
                values = new Dictionary<(string, string), object>();
                foreach (var dir in Folders("values"))
                    foreach (var file in System.IO.Directory.GetFiles(dir, "*.xml").OrderBy(x => x, StringComparer.Ordinal))
                    {
                        XDocument doc;
                        try { doc = XDocument.Load(file); } catch (Exception e) { Log.Error("Resources", file + ": " + e.Message); continue; }
                        foreach (var el in doc.Root?.Elements() ?? Enumerable.Empty<XElement>())
                        {
                            var name = (string)el.Attribute("name");
                            if (name == null) continue;
                            var tag = el.Name.LocalName;
                            var type = tag == "item" ? (string)el.Attribute("type") ?? "item" : tag;
                            switch (type)
                            {
                                case "string-array": case "integer-array": case "array":
                                    values[("array", name)] = el.Elements("item").Select(x => x.Value.Trim()).ToArray(); break;
                                case "style": case "declare-styleable": case "attr": case "public": case "eat-comment": case "plurals": break;
                                case "string": values[("string", name)] = Unescape(InnerText(el)); break;
                                default: values[(type, name)] = el.Value.Trim(); break;
                            }
                        }
                    }
                ValuesCache[key] = values;
                return values;
            }
        }

        private static string InnerText(XElement el) => string.Concat(el.Nodes().Select(n => n is XText t ? t.Value : n is XElement e ? InnerText(e) : string.Empty));

        private static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>The raw value of a resource in values*/ (null when none).</summary>
        public static string ValueOf(int id, string expectedType)
        {
            string type, name;
            lock (Gate) { if (!ById.TryGetValue(id, out var e)) return null; type = e.type; name = e.name; }
            return ValueOf(type, name);
        }

        private static string ValueOf(string type, string name)
        {
            if (name.StartsWith("android:", StringComparison.Ordinal)) return FrameworkValue(type, name.Substring(8));
            var values = Values();
            return values.TryGetValue((type, name), out var v) ? v as string : null;
        }

        private static string FrameworkValue(string type, string name) => (type, name) switch
        {
            ("color", "transparent") => "#00000000",
            ("color", "white") => "#FFFFFFFF",
            ("color", "black") => "#FF000000",
            ("color", "darker_gray") => "#FFAAAAAA",
            ("string", "ok") => "OK",
            ("string", "cancel") => "Cancel",
            _ => null,
        };

        /// <summary>Follows "@type/name" references to the final text (up to a few levels).</summary>
        public static string ResolveString(string raw)
        {
            for (var depth = 0; raw != null && depth < 8 && raw.StartsWith("@", StringComparison.Ordinal) && !raw.StartsWith("@+", StringComparison.Ordinal); depth++)
            {
                var s = raw.Substring(1);
                var fw = s.StartsWith("android:", StringComparison.Ordinal);
                if (fw) s = s.Substring(8);
                var slash = s.IndexOf('/');
                if (slash < 0) break;
                var type = s.Substring(0, slash);
                var name = (fw ? "android:" : string.Empty) + s.Substring(slash + 1);
                var next = ValueOf(type, name);
                if (next == null) return type == "string" ? s.Substring(slash + 1) : raw;
                raw = next;
            }
            return raw;
        }

        /// <summary>Numbers, hex numbers, and enum/flag names declared in values' &lt;attr&gt; (or the index-less default).</summary>
        public static int ParseIntOrEnum(string s, string attrName, int defValue)
        {
            if (s == null) return defValue;
            s = s.Trim();
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out i)) return i;
            if (attrName != null && AttrEnum(attrName, s) is int e) return e;
            return defValue;
        }

        private static int? AttrEnum(string attrName, string value)
        {
            if (Folder == null) return null;
            var total = 0;
            var any = false;
            foreach (var part in value.Split('|'))
            {
                int? found = null;
                foreach (var dir in Folders("values"))
                    foreach (var file in System.IO.Directory.GetFiles(dir, "*.xml"))
                    {
                        try
                        {
                            foreach (var attr in XDocument.Load(file).Descendants("attr").Where(a => (string)a.Attribute("name") == attrName))
                                foreach (var en in attr.Elements().Where(x => (string)x.Attribute("name") == part.Trim()))
                                    found = ParseIntOrEnum((string)en.Attribute("value"), null, 0);
                        }
                        catch (Exception) { }
                    }
                if (found == null) return null;
                total |= found.Value;
                any = true;
            }
            return any ? total : (int?)null;
        }

        /// <summary>"16dp", "14sp", "2px", "1in", "1mm", "1pt" to pixels; a reference is followed.</summary>
        public static float? ParseDimension(string s)
        {
            s = ResolveString(s)?.Trim();
            if (string.IsNullOrEmpty(s)) return null;
            var m = Regex.Match(s, @"^(-?[0-9]*\.?[0-9]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!m.Success) return null;
            var value = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            var metrics = Resources.Instance.DisplayMetrics;
            switch (m.Groups[2].Value)
            {
                case "dp": case "dip": return TypedValue.ApplyDimension(ComplexUnitType.Dip, value, metrics);
                case "sp": return TypedValue.ApplyDimension(ComplexUnitType.Sp, value, metrics);
                case "pt": return TypedValue.ApplyDimension(ComplexUnitType.Pt, value, metrics);
                case "in": return TypedValue.ApplyDimension(ComplexUnitType.In, value, metrics);
                case "mm": return TypedValue.ApplyDimension(ComplexUnitType.Mm, value, metrics);
                default: return value;
            }
        }

        /// <summary>"#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB" or a colour reference to ARGB.</summary>
        public static int? ParseColor(string s)
        {
            if (s == null) return null;
            s = s.Trim();
            if (s.StartsWith("@", StringComparison.Ordinal))
            {
                var id = ParseReference(s);
                return id == null ? (int?)null : ColorStateListOf(id.Value)?.DefaultColor;
            }
            if (!s.StartsWith("#", StringComparison.Ordinal)) return null;
            var hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            return hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var u) ? unchecked((int)u) : (int?)null;
        }

        /// <summary>A colour from values*/ or a color/ selector file; null when the head has none.</summary>
        public static ColorStateList ColorStateListOf(int id)
        {
            var raw = ValueOf(id, "color");
            if (raw != null) return ParseColor(raw) is int c ? ColorStateList.ValueOf(c) : ColorStateList.ValueOf(0);
            var name = NameOf(id);
            if (name == null) return ColorStateList.ValueOf(0);
            var path = FindFile("color", name);
            if (path == null) return ColorStateList.ValueOf(0);
            try
            {
                var states = new List<int[]>();
                var colors = new List<int>();
                foreach (var item in XDocument.Load(path).Root.Elements())
                {
                    var color = item.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")?.Value;
                    var alpha = item.Attributes().FirstOrDefault(a => a.Name.LocalName == "alpha")?.Value;
                    var argb = ParseColor(color) ?? 0;
                    if (alpha != null && float.TryParse(ResolveString(alpha), NumberStyles.Float, CultureInfo.InvariantCulture, out var af))
                        argb = (argb & 0x00FFFFFF) | ((int)Math.Round(((uint)argb >> 24) * af) << 24);
                    var st = item.Attributes().Where(a => a.Name.LocalName.StartsWith("state_", StringComparison.Ordinal))
                        .Select(a => (StateId(a.Name.LocalName) ?? 0) * (a.Value == "false" ? -1 : 1)).Where(x => x != 0).ToArray();
                    states.Add(st);
                    colors.Add(argb);
                }
                return new ColorStateList(states.ToArray(), colors.ToArray());
            }
            catch (Exception e) { Log.Error("Resources", path + ": " + e.Message); return ColorStateList.ValueOf(0); }
        }

        private static int? StateId(string stateName) => stateName switch
        {
            "state_checked" => Android.Resource.Attribute.StateChecked,
            "state_enabled" => Android.Resource.Attribute.StateEnabled,
            "state_pressed" => Android.Resource.Attribute.StatePressed,
            "state_selected" => Android.Resource.Attribute.StateSelected,
            "state_focused" => Android.Resource.Attribute.StateFocused,
            _ => null,
        };

        /// <summary>A drawable placeholder that remembers its resource (nothing is drawn).</summary>
        public static Drawable DrawableOf(int id)
        {
            var type = TypeOf(id);
            if (type == "color") return new ColorDrawable(new Color(ColorStateListOf(id)?.DefaultColor ?? 0)) { ResourceId = id };
            var path = NameOf(id) is string n ? FindFile(type ?? "drawable", n) : null;
            string root = null;
            if (path != null && path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                try { root = XDocument.Load(path).Root?.Name.LocalName; } catch (Exception) { }
            }
            Drawable d = root switch
            {
                "animation-list" => new AnimationDrawable(),
                "shape" => new GradientDrawable(),
                "layer-list" => new LayerDrawable(new Drawable[0]),
                "selector" => new StateListDrawable(),
                "vector" => new VectorDrawable(),
                "ripple" => new RippleDrawable(),
                _ => new ResourceDrawable(id),
            };
            d.ResourceId = id;
            return d;
        }

        internal static Drawable DrawableFrom(string raw)
        {
            if (ParseReference(raw) is int id) return DrawableOf(id);
            return ParseColor(raw) is int c ? new ColorDrawable(new Color(c)) : null;
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        /// <summary>
        /// The language is kept exactly as given in this stub, unlike Java, whose Locale
        /// constructor converts it to lower case.
        /// </summary>
        public Locale(string language) { Language = language; }
        public string Language { get; }
        /// <summary>
        /// Country is always empty in this stub, so ToString never adds "_COUNTRY", unlike Java,
        /// where a locale can carry a country.
        /// </summary>
        public string Country { get; } = string.Empty;
        /// <summary>
        /// This stub builds the default from the two-letter language of the .NET current culture
        /// alone and drops its region, unlike Java, whose default locale usually carries a country
        /// as well.
        /// </summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }
}
