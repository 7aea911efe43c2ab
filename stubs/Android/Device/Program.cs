// Stand-in for the phone the Android head runs on (the device): a console program that starts the
// head as Android does (the [Activity(MainLauncher = true)] activity, in a data folder of its own),
// prints the current screen as text after every input and reads the user's input from stdin, one
// command a line (see Usage).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Firebase.Messaging;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Xamarin.Essentials;
using Environment = System.Environment;
using AView = Android.Views.View;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Device
{
    public static class Program
    {
        private const string Usage =
            "usage: Device [--data DIR] [--tablet] [--server URL] [--log]\n" +
            "commands: tap <id|\"text\"> (a text field's id: its end icon) | type <id> <text> | item <list id> <n> [tap <id>] | back | dialog <button|positive|negative|n>\n" +
            "          pick <path>... | pick cancel | push <json> | notification <n> | open <url> | refresh <id> | scroll <list id> [n] | menu <id> | marker <map id> <n> | wait <seconds> | screen | quit\n" +
            "          wifi on|off | wifi add <ssid> [password] | network on|off | location on|off | permission <name> <granted|denied>";

        /// <summary>Standard output is the screen; what the app writes to the console goes to standard error (its logcat).</summary>
        private static TextWriter Screen;
        private static readonly BlockingCollection<string> Input = new BlockingCollection<string>();
        private static readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();
        private static readonly ConditionalWeakTable<Activity, Menu> OptionsMenus = new ConditionalWeakTable<Activity, Menu>();
        private static volatile bool _changed;
        private static int _messagesShown, _externalShown;
        private static FirebaseMessagingService _messaging;
        private static bool _tablet;
        private static string _startFolder;

        public static int Main(string[] args)
        {
            Screen = Console.Out;
            Console.SetOut(Console.Error);
            string data = null, server = null;
            _startFolder = Directory.GetCurrentDirectory();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--server": server = args[++i]; break;
                    case "--tablet": _tablet = true; break;
                    case "--log": Android.Util.Log.Echo = true; break;
                    default: Screen.WriteLine(Usage); return 2;
                }
            }

            // The app's data folder: LiteDB (the Personal folder), preferences and secure storage.
            data = Path.GetFullPath(data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".melnelin-device"));
            var firstLaunch = !Directory.Exists(data);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("ESSENTIALS_APP_DATA", data);
            // Environment.SpecialFolder.Personal (where the app keeps local.db) is the app's files
            // folder on Android; on this host it is empty or under HOME, so both point at the data folder.
            Environment.SetEnvironmentVariable("HOME", data);
            Directory.SetCurrentDirectory(data);
            DeviceHost.AppDataDirectory = data;
            Application.DataDirectory = data;

            // The head's res folder, assets and manifest, copied beside this program by the build.
            var assets = Path.Combine(AppContext.BaseDirectory, "Assets");
            if (server != null) assets = AssetsFor(server, assets, Path.Combine(data, "assets"));
            Application.RegisterResources(typeof(MelneLin.Android.Resource), Path.Combine(AppContext.BaseDirectory, "Resources"), assets);
            DeviceHost.ManifestPath = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (_tablet)
            {
                DeviceScreen.SetConfiguration(new Configuration
                {
                    ScreenWidthDp = 1280, ScreenHeightDp = 800, SmallestScreenWidthDp = 800, DensityDpi = 240,
                    Orientation = Android.Content.Res.Orientation.Landscape, ScreenLayout = ScreenLayout.SizeXlarge
                });
            }

            // The main thread: continuations of the app's awaits and posted actions run here, from
            // the Looper's queue, between inputs.
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            Looper.UnhandledException += e => Errors.Enqueue(e);
            DeviceHost.Changed += (s, e) => _changed = true;
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Screen.WriteLine("! crash: " + e.ExceptionObject);

            Screen.WriteLine($"device: {(_tablet ? "tablet" : "phone")}, data {data}{(firstLaunch ? " (first launch)" : string.Empty)}");
            Run(() =>
            {
                var launcher = DeviceScreen.MainLauncher ?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] in the head");
                DeviceScreen.Launch(new Intent(Application.Context, launcher) { Action = Intent.ActionMain });
            });
            Settle(20000);
            Print();

            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) Input.Add(line);
                Input.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (true)
            {
                if (!Input.TryTake(out var line, 20))
                {
                    if (Input.IsCompleted) return 0;
                    Looper.RunPending();
                    continue;
                }

                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Screen.WriteLine("> " + line);
                var parts = line.Split(' ', 2);
                var rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
                switch (parts[0])
                {
                    case "quit": return 0;
                    case "screen": break;
                    case "wait":
                        Settle(double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds) ? (int)(seconds * 1000) : 1000, int.MaxValue);
                        break;
                    default: Run(() => Command(parts[0], rest)); Settle(8000); break;
                }
                Print();
            }
        }

        #region commands
        private static void Command(string command, string rest)
        {
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "tap":
                    if (rest == "snackbar") { (DeviceScreen.Messages.LastOrDefault(m => m.Action != null) ?? throw Fail("no snackbar action")).Tap(); break; }
                    var view = Find(rest);
                    if (view is Toolbar toolbar) toolbar.PerformNavigationClick();
                    else if (view is TextInputLayout field0 && field0.PerformEndIconClick()) { }
                    else Touch(view);
                    break;
                case "type":
                    var field = Find(args[0], v => v is EditText || v is TextInputLayout);
                    var edit = field as EditText ?? (field as TextInputLayout)?.EditText ?? throw Fail(args[0] + " is no text field");
                    edit.RequestFocus();
                    edit.Text = rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : string.Empty;
                    break;
                case "item":
                    var list = Find(args[0]) as RecyclerView ?? throw Fail(args[0] + " is no list");
                    var holders = list.Holders.Count > 0 ? list.Holders : list.LayoutItems();
                    var n = int.Parse(args[1]);
                    var holder = holders.FirstOrDefault(h => h.AdapterPosition == n) ?? throw Fail($"{args[0]} has no item {n}");
                    if (args.Length > 3 && args[2] == "tap") Touch(FindIn(holder.ItemView, args[3]));
                    else holder.ItemView.PerformClick();
                    break;
                case "back":
                    // A window that takes no focus (the head's toasts) gets no key: Back goes past it.
                    var dialog = DeviceScreen.Dialogs.LastOrDefault(d => !d.Window.Attributes.Flags.HasFlag(WindowManagerFlags.NotFocusable));
                    if (dialog != null) dialog.OnBackPressed();
                    else DeviceScreen.Current?.HostBackPressed();
                    break;
                case "dialog":
                    if (!DeviceScreen.AnswerDialog(rest)) throw Fail("no dialog answers " + rest);
                    break;
                case "pick":
                    if (!(rest == "cancel" ? DeviceHost.AnswerPick() : DeviceHost.AnswerPick(args.Select(x => Path.GetFullPath(x, _startFolder)).ToArray()))) throw Fail("no pick is waiting");
                    break;
                case "push": Push(rest); break;
                case "notification":
                    if (!DeviceScreen.TapNotification(int.Parse(rest))) throw Fail("no notification " + rest);
                    break;
                case "open": Open(rest); break;
                case "refresh":
                    (Find(rest) as SwipeRefreshLayout ?? throw Fail(rest + " is no pull-to-refresh")).PerformRefresh();
                    break;
                case "scroll":
                    // To the end (load-more listeners hear it), or to rest on item n.
                    var scrolled = Find(args[0]) as RecyclerView ?? throw Fail(args[0] + " is no list");
                    if (args.Length > 1) scrolled.ScrollToPosition(int.Parse(args[1]));
                    else scrolled.ScrollToEnd();
                    break;
                case "menu": TapMenu(rest); break;
                case "marker":
                    var map = (Walk(Find(args[0])).OfType<Android.Gms.Maps.MapView>().FirstOrDefault() ?? throw Fail(args[0] + " holds no map")).Map;
                    var marker = map.Markers.ElementAtOrDefault(int.Parse(args[1])) ?? throw Fail($"{args[0]} has no marker {args[1]}");
                    map.PerformMarkerClick(marker);
                    break;
                case "wifi":
                    if (args.Length > 1 && args[0] == "add") { lock (Android.Net.Wifi.WifiEnvironment.Networks) Android.Net.Wifi.WifiEnvironment.Networks.Add((args[1], args.Length > 2 ? args[2] : null)); }
                    else Android.Net.Wifi.WifiEnvironment.Enabled = rest == "on";
                    break;
                case "network": DeviceHost.NetworkAccess = rest == "on" ? NetworkAccess.Internet : NetworkAccess.None; break;
                case "location": Android.Locations.LocationEnvironment.Enabled = rest == "on"; break;
                case "permission": DeviceHost.SetPermission(args[0], Enum.Parse<PermissionStatus>(args[1], true)); break;
                default: throw Fail("unknown command; " + Usage);
            }
        }

        /// <summary>A Firebase message with this data dictionary, delivered to the head's messaging service.</summary>
        private static void Push(string json)
        {
            var data = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json)
                .ToDictionary(x => x.Key, x => x.Value.ValueKind == JsonValueKind.String ? x.Value.GetString() : x.Value.GetRawText());
            if (_messaging == null)
            {
                var type = typeof(MelneLin.Android.Resource).Assembly.GetTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract)
                           ?? throw Fail("the head has no messaging service");
                _messaging = (FirebaseMessagingService)Activator.CreateInstance(type);
                _messaging.OnCreate();
            }
            // Firebase delivers messages on a worker thread.
            var message = new RemoteMessage(data);
            Task.Run(() => _messaging.OnMessageReceived(message)).ContinueWith(t => Errors.Enqueue(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>An app link: ACTION_VIEW to the activity whose intent filter takes the URL; also the web sign-in's callback (or its page).</summary>
        private static void Open(string url)
        {
            // The waiting sign-in page itself: the browser loads it and follows its redirect.
            if (DeviceHost.PendingAuthenticationUrl is { } page && page.ToString() == url)
            {
                using var browser = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false });
                // As a browser does, the redirect's scheme is read in lower case.
                url = browser.GetAsync(page).GetAwaiter().GetResult().Headers.Location?.ToString() ?? throw Fail("the sign-in page sent no redirect");
            }
            // Only an activity whose intent filter takes the URL receives it, the sign-in's callback too.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            if (DeviceScreen.ResolveActivity(intent) == null) throw Fail("no activity takes " + url);
            DeviceScreen.Launch(intent);
        }

        /// <summary>Taps a menu item: of a shown toolbar, else of the activity's options menu.</summary>
        private static void TapMenu(string name)
        {
            var id = ResourceTable.IdOf("id", name) ?? throw Fail("no id " + name);
            var toolbar = Windows().SelectMany(w => Walk(w.root)).OfType<Toolbar>().FirstOrDefault(t => t.Menu.FindItem(id) != null);
            if (toolbar != null) { toolbar.PerformMenuItemClick(id); return; }
            var menu = OptionsMenu(DeviceScreen.Current);
            if (menu?.FindItem(id) == null || !menu.PerformIdentifierAction(id, MenuPerformFlags.None)) throw Fail("no menu item " + name);
        }

        private static Menu OptionsMenu(Activity activity)
        {
            if (activity == null) return null;
            if (!OptionsMenus.TryGetValue(activity, out var menu))
            {
                menu = new Menu { ItemClicked = item => activity.HostOptionsItemSelected(item) };
                if (!activity.OnCreateOptionsMenu(menu)) menu.Clear();
                OptionsMenus.Add(activity, menu);
            }
            // Unlike Android, which calls OnPrepareOptionsMenu when the menu is about to be shown
            // or after it is invalidated, this calls it on every lookup, so after every input
            // through Print as well as on each menu tap.
            activity.OnPrepareOptionsMenu(menu);
            return menu;
        }
        #endregion

        #region finding views
        /// <summary>The shown windows, top first: dialogs, then the current activity.</summary>
        private static IEnumerable<(string title, AView root)> Windows()
        {
            foreach (var d in DeviceScreen.Dialogs.Reverse().Where(d => !d.Window.Attributes.Flags.HasFlag(WindowManagerFlags.NotTouchable)))
                yield return (d.GetType().Name, d.Window.DecorView);
            if (DeviceScreen.Current is { } a) yield return (a.GetType().Name, a.Window.DecorView);
        }

        private static IEnumerable<AView> Walk(AView view)
        {
            if (!Shown(view)) yield break;
            yield return view;
            if (view is ViewGroup g)
                foreach (var c in Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt).ToList())
                    foreach (var v in Walk(c)) yield return v;
        }

        /// <summary>Visible, and not slid down out of its place by its whole height (a window hidden by translation).</summary>
        private static bool Shown(AView view) => view != null && view.Visibility == ViewStates.Visible && !(view.Height > 0 && view.TranslationY >= view.Height);

        /// <summary>The first shown view with this id (that fits, when an id names views of more than one kind).</summary>
        private static AView Find(string name, Func<AView, bool> fits = null)
        {
            // A view without an id name is found by its quoted text (the topmost one).
            if (name.Length > 1 && name[0] == '"')
                return Windows().SelectMany(w => Walk(w.root)).LastOrDefault(v => v is TextView t && t.Text == name.Trim('"')) ?? throw Fail(name + " is not shown");
            var id = ResourceTable.IdOf("id", name) ?? throw Fail("no id " + name);
            var views = Windows().SelectMany(w => Walk(w.root)).Where(v => v.Id == id).ToList();
            return views.FirstOrDefault(v => fits?.Invoke(v) ?? true) ?? views.FirstOrDefault() ?? throw Fail(name + " is not shown");
        }

        private static AView FindIn(AView root, string name)
        {
            var id = ResourceTable.IdOf("id", name) ?? throw Fail("no id " + name);
            return Walk(root).FirstOrDefault(v => v.Id == id) ?? throw Fail(name + " is not shown in the item");
        }

        /// <summary>A touch: a view that takes no touch passes it to its parent, and a disabled one takes it without a click, as on a phone.</summary>
        private static void Touch(AView view)
        {
            // A touch here is a lone Up event at (0, 0) with no Down before it, unlike a phone,
            // where a tap is a Down followed by an Up.
            var up = Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Up, 0, 0, 0);
            for (var v = view; v != null && !v.DispatchTouchEvent(up); v = v.Parent as AView) { }
        }

        private static Exception Fail(string message) => new InvalidOperationException(message);
        #endregion

        #region running and printing
        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Errors.Enqueue(e); }
        }

        /// <summary>Runs the main thread's queue until nothing happened for a while (or the time is up).</summary>
        private static void Settle(int maxMs, int quietMs = 700)
        {
            var start = DateTime.UtcNow;
            var last = start;
            while (true)
            {
                var now = DateTime.UtcNow;
                if (Looper.RunPending() > 0 || _changed || ThreadPool.PendingWorkItemCount > 0) { last = now; _changed = false; }
                if ((now - last).TotalMilliseconds >= quietMs || (now - start).TotalMilliseconds >= maxMs) return;
                Thread.Sleep(10);
            }
        }

        private static void Print()
        {
            var o = new StringBuilder();
            var stack = DeviceScreen.Activities;
            var current = DeviceScreen.Current;
            o.AppendLine($"=== {(current == null ? "no activity" : current.GetType().Name + " (" + current.LifecycleState + ")")}" +
                         (stack.Count > 1 ? "  stack: " + string.Join(" > ", stack.Select(a => a.GetType().Name)) : string.Empty));
            if (current is FragmentActivity fa && Fragments(fa.SupportFragmentManager).ToList() is { Count: > 0 } fragments)
                o.AppendLine("fragments: " + string.Join(", ", fragments));
            if (current != null)
            {
                if (!string.IsNullOrEmpty(current.Title)) o.AppendLine("title: " + current.Title);
                var menu = OptionsMenu(current);
                if (menu?.HasVisibleItems == true) o.AppendLine("options menu: " + MenuText(menu));
                PrintView(o, current.Window.DecorView, 1);
            }
            foreach (var d in DeviceScreen.Dialogs)
            {
                var body = new StringBuilder();
                PrintView(body, d.Window.DecorView, 1);
                if (body.Length == 0 && !(d is AlertDialog)) continue; // nothing of it is shown
                o.Append("dialog: " + (d.OwnerFragment?.GetType().Name ?? d.GetType().Name));
                if (!string.IsNullOrEmpty(d.Title)) o.Append($" \"{d.Title}\"");
                if (d is AlertDialog ad)
                {
                    if (!string.IsNullOrEmpty(ad.Message)) o.Append($" message \"{ad.Message}\"");
                    foreach (var (which, label) in new[] { (DialogInterface.ButtonPositive, "positive"), (DialogInterface.ButtonNegative, "negative"), (DialogInterface.ButtonNeutral, "neutral") })
                        if (ad.GetButton(which) is { } b) o.Append($" [{label} \"{b.Text}\"]");
                    if (ad.Items != null) o.Append(" items " + string.Join(", ", ad.Items.Select((x, i) => $"{i} \"{x}\"")));
                }
                o.AppendLine().Append(body);
            }
            var messages = DeviceScreen.Messages;
            for (; _messagesShown < messages.Count; _messagesShown++) o.AppendLine(messages[_messagesShown].ToString());
            var notifications = DeviceScreen.Notifications;
            for (var i = 0; i < notifications.Count; i++) o.AppendLine($"notification {i}: {notifications[i].notification}");
            var external = DeviceScreen.ExternalIntents;
            for (; _externalShown < external.Count; _externalShown++) o.AppendLine($"intent to another app: {external[_externalShown].Action} {external[_externalShown].Data}");
            while (DeviceHost.OpenedUrls.TryDequeue(out var url)) o.AppendLine("opened url: " + url);
            while (DeviceHost.ComposedEmails.TryDequeue(out var mail)) o.AppendLine($"e-mail to {string.Join(", ", mail.To ?? new List<string>())}: \"{mail.Subject}\"");
            while (DeviceHost.DialedNumbers.TryDequeue(out var number)) o.AppendLine("dialed: " + number);
            if (DeviceHost.PendingAuthenticationUrl != null) o.AppendLine("sign-in page waiting: " + DeviceHost.PendingAuthenticationUrl);
            if (DeviceHost.PendingPick != null) o.AppendLine("pick waiting: " + DeviceHost.PendingPick);
            if (DeviceHost.ClipboardText != null) o.AppendLine($"clipboard: \"{DeviceHost.ClipboardText}\"");
            lock (Android.Util.Log.Lines)
            {
                // Errors the main loop caught are printed below; other error lines by their first line.
                foreach (var l in Android.Util.Log.Lines.Where(l => l.StartsWith("E/") && !l.StartsWith("E/Looper"))) o.AppendLine("! log " + l.Split('\n')[0]);
                Android.Util.Log.Lines.Clear();
            }
            while (Errors.TryDequeue(out var e))
            {
                var inner = e.GetBaseException();
                o.AppendLine($"! error: {inner.GetType().Name}: {inner.Message} {inner.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
                Console.Error.WriteLine(e);
            }
            Screen.Write(o.ToString());
            Screen.Flush();
        }

        private static IEnumerable<string> Fragments(FragmentManager manager)
        {
            foreach (var f in manager.Fragments.Where(f => f.IsAdded && !f.IsHidden))
            {
                yield return f.GetType().Name;
                foreach (var c in Fragments(f.ChildFragmentManager)) yield return f.GetType().Name + "/" + c;
            }
        }

        private static string MenuText(IMenu menu)
            => string.Join(", ", Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible)
                .Select(i => $"#{ResourceTable.NameOf(i.ItemId)} \"{i.TitleFormatted}\"" + (i.IsEnabled ? string.Empty : " disabled")));

        /// <summary>Each shown view with an id or text, by its id name, with its text, hint and state; list items under their list.</summary>
        private static void PrintView(StringBuilder o, AView view, int depth)
        {
            if (!Shown(view)) return;
            var line = Describe(view);
            if (line != null)
            {
                o.Append(' ', depth * 2).AppendLine(line);
                depth++;
            }
            if (view is RecyclerView list)
            {
                foreach (var h in list.Holders.OrderBy(h => h.AdapterPosition))
                {
                    o.Append(' ', depth * 2).AppendLine($"[{h.AdapterPosition}]");
                    PrintView(o, h.ItemView, depth + 1);
                }
                return;
            }
            if (view is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++) PrintView(o, g.GetChildAt(i), depth);
        }

        private static string Describe(AView view)
        {
            var name = view.Id > 0 ? ResourceTable.NameOf(view.Id) : null;
            if (name?.StartsWith("android:") == true) name = null;
            var parts = new List<string>();
            switch (view)
            {
                case Toolbar t:
                    if (!string.IsNullOrEmpty(t.Title)) parts.Add($"\"{t.Title}\"");
                    if (!string.IsNullOrEmpty(t.Subtitle)) parts.Add($"\"{t.Subtitle}\"");
                    if (t.Menu.HasVisibleItems) parts.Add("menu[" + MenuText(t.Menu) + "]");
                    break;
                case TextInputLayout l:
                    if (!string.IsNullOrEmpty(l.Hint)) parts.Add($"hint \"{l.Hint}\"");
                    if (!string.IsNullOrEmpty(l.Error)) parts.Add($"error \"{l.Error}\"");
                    break;
                case TextView tv:
                    if (!string.IsNullOrEmpty(tv.Text) || tv is EditText) parts.Add(Quote(tv.Text));
                    if (!string.IsNullOrEmpty(tv.Hint)) parts.Add("hint " + Quote(tv.Hint));
                    break;
                case SwipeRefreshLayout s when s.Refreshing:
                    parts.Add("refreshing");
                    break;
                case RecyclerView r:
                    parts.Add(r.Holders.Count + " items");
                    break;
                case Android.Gms.Maps.MapView m:
                    parts.Add(m.Map.Markers.Count + " markers" + string.Concat(m.Map.Markers.Select((x, i) => $" [{i}] {x.Title} ({x.Position.Latitude:0.####}, {x.Position.Longitude:0.####})")));
                    break;
            }
            if (view is ICheckable c && (view is CompoundButton || view is MaterialButton { Checkable: true })) parts.Add(c.Checked ? "checked" : "unchecked");
            if (!view.Enabled) parts.Add("disabled");
            if (name == null && parts.Count == 0) return null;
            return (name != null ? "#" + name + " " : string.Empty) + view.GetType().Name + (parts.Count > 0 ? " " + string.Join(" ", parts) : string.Empty);
        }
        /// <summary>A text on one line, long ones cut.</summary>
        private static string Quote(string text)
        {
            text = text.Replace("\r", string.Empty).Replace("\n", "\\n");
            return "\"" + (text.Length > 120 ? text.Substring(0, 120) + "\"... (" + text.Length + " chars)" : text + "\"");
        }
        #endregion

        /// <summary>A copy of the shipped assets whose settings point at another server base URL (for tests).</summary>
        private static string AssetsFor(string server, string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            var settings = Path.Combine(to, "appSettings.json");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("http://127.0.0.1:5080/", server.TrimEnd('/') + "/"));
            return to;
        }

        /// <summary>Posts continuations to the main thread's queue, as Android's main looper does.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private static readonly Handler Main = new Handler();
            public override void Post(SendOrPostCallback d, object state) => Main.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
