// Stand-in of the Android device: the UI looper, the layout inflater, the activity stack, the
// outside apps (browser, store, share sheet, speech recognizer), device facts, and the screen
// print and input that a person (the launcher) or a test uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

namespace StandIn
{
    /// <summary>The UI thread's looper: runs posted work in order of its (virtual) due time, and is the
    /// SynchronizationContext, so each await of the app comes back to it.</summary>
    internal sealed class Looper : SynchronizationContext
    {
        class Message { public long Due, Seq; public Action Run; public object Token; }
        readonly object _gate = new object();
        readonly List<Message> _queue = new List<Message>();
        long _seq;
        int _operations;

        public long Now { get; private set; }

        public void Enqueue(long delayMillis, Action action, object token)
        {
            lock (_gate)
            {
                _queue.Add(new Message { Due = Now + Math.Max(0, delayMillis), Seq = _seq++, Run = action, Token = token });
                Monitor.PulseAll(_gate);
            }
        }

        public void Remove(object token) { lock (_gate) _queue.RemoveAll(m => m.Token == token); }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(0, () => d(state), null);
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            lock (_gate) Monitor.PulseAll(_gate);
        }

        /// <summary>Runs until no message is due and no async operation is still running.</summary>
        public void RunUntilIdle(int timeoutMillis = 30000)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
                while (true)
                {
                    Message next;
                    lock (_gate)
                    {
                        next = _queue.Where(m => m.Due <= Now).OrderBy(m => m.Due).ThenBy(m => m.Seq).FirstOrDefault();
                        if (next == null)
                        {
                            if (Volatile.Read(ref _operations) <= 0) return;
                            if (DateTime.UtcNow > deadline) throw new TimeoutException("The app is still waiting for an answer after " + timeoutMillis + " ms.");
                            Monitor.Wait(_gate, 50);
                            continue;
                        }
                        _queue.Remove(next);
                    }
                    next.Run();
                }
            }
            finally { SetSynchronizationContext(previous); }
        }

        /// <summary>Lets virtual time pass, running what comes due on the way.</summary>
        public void Advance(long millis)
        {
            // Delays count from the virtual Now, which moves only here, through Device.Wait.
            // Delayed work therefore never runs under Run alone, unlike a device, whose clock
            // keeps moving by itself.
            long target = Now + millis;
            RunUntilIdle();
            while (true)
            {
                long? due;
                lock (_gate) due = _queue.Where(m => m.Due <= target).Select(m => (long?)m.Due).Min();
                if (due == null) break;
                Now = Math.Max(Now, due.Value);
                RunUntilIdle();
            }
            Now = target;
            RunUntilIdle();
        }
    }

    public class AppManifest
    {
        public string Package;
        public int VersionCode;
        public string VersionName;
    }

    class ApplicationContext : Context { }

    /// <summary>Builds views from the layout files embedded in the app's assembly.</summary>
    static class Inflater
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        /// <summary>
        /// The root here only supplies layout parameters. The built view is not added to it, and
        /// the view itself is returned. Android's inflate behaves this way only when attachToRoot
        /// is false; with a root and no such flag, it attaches the view and returns the root.
        /// </summary>
        internal static View Inflate(Context context, int resource, ViewGroup root)
        {
            string name = Device.ResourceName("Layout", resource);
            using var stream = Device.App.GetManifestResourceStream("layout/" + name + ".xml") ?? throw new InvalidOperationException("No layout file for " + name);
            return Build(XDocument.Load(stream).Root, context, root);
        }

        static View Build(XElement e, Context context, ViewGroup parent)
        {
            var view = (View)Activator.CreateInstance(ViewType(e.Name.LocalName), context);
            string Attr(string n) => (string)e.Attribute(A + n);
            if (Attr("id") is string id) view.Id = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            if (parent != null)
            {
                view.LayoutParameters = parent.GenerateLayoutParams(Dimension(Attr("layout_width")), Dimension(Attr("layout_height")));
                // Only right/end and left/start are read, and start and end always become left and
                // right whatever the layout direction. Any other gravity, such as center, gives 0,
                // where Android would apply it.
                view.LayoutParameters.LayoutGravity = Attr("layout_gravity") switch
                {
                    "right" or "end" => GravityFlags.Right,
                    "left" or "start" => GravityFlags.Left,
                    _ => 0
                };
            }
            view.Visibility = Attr("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (view is TextView text)
            {
                // The text and hint are set exactly as written, so a "@string/" reference shows up
                // as that literal text instead of being resolved as on Android.
                text.Text = Attr("text");
                text.Hint = Attr("hint");
            }
            if (view is CompoundButton compound && Attr("checked") == "true") compound.Checked = true;
            if (view is LinearLayout linear) linear.Orientation = Attr("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            if (view is ImageView image && Attr("src") is string src) image.SetImageResource(Device.ResourceId("Drawable", src.Substring(src.IndexOf('/') + 1)));
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child, context, group));
            return view;
        }

        static int Dimension(string value)
        {
            if (value == null || value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            float n = float.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            // An sp size is scaled by Density just like dp, leaving out the font scale that
            // Android applies through ScaledDensity. Any other unit, such as pt or mm, is taken as
            // plain pixels.
            return (int)(value.EndsWith("dp") || value.EndsWith("sp") ? n * Device.Display.Density : n);
        }

        static Type ViewType(string element)
        {
            if (Types.TryGetValue(element, out var known)) return known;
            var names = element.Contains('.')
                ? new[] { element, string.Join(".", element.Split('.').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1))) }
                : new[] { "Android.Widget." + element, "Android.Views." + element, "Android.Webkit." + element };
            var type = names.SelectMany(n => new[] { typeof(View).Assembly.GetType(n), Device.App.GetType(n) }).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("No view class for <" + element + ">");
            return Types[element] = type;
        }
    }

    /// <summary>The device: one app, its activity stack, the outside apps and the screen.</summary>
    public static class Device
    {
        internal const string CustomTabsSession = "android.support.customtabs.extra.SESSION";

        static Dictionary<string, Dictionary<string, int>> _ids;
        static readonly List<Activity> Stack = new List<Activity>();
        static Activity _speechCaller;
        static int _speechRequest;
        static int _printedToasts, _printedOutside, _printedRecords;

        internal static Looper Looper { get; private set; } = new Looper();
        internal static Assembly App { get; private set; }
        public static AppManifest Manifest { get; private set; }
        public static Context AppContext { get; } = new ApplicationContext();
        internal static string DataDir { get; private set; }
        public static string AndroidId { get; private set; }
        /// <summary>
        /// These are fixed values, the same on every boot, where Build on a device reports that
        /// device's real maker and model.
        /// </summary>
        internal static string Manufacturer => "Samsung";
        internal static string Model => "Galaxy A50";
        public static Android.Util.DisplayMetrics Display { get; } = new Android.Util.DisplayMetrics();
        static bool _online = true;
        static readonly System.Net.IWebProxy SystemProxy = System.Net.WebRequest.DefaultWebProxy;
        sealed class NoNetwork : System.Net.IWebProxy   // offline: the app's requests find no way out
        {
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => new Uri("http://127.0.0.1:9/");
            public bool IsBypassed(Uri host) => false;
        }

        /// <summary>Airplane mode: kept in the data folder, as the device keeps it between app starts.</summary>
        public static bool Online
        {
            get => _online;
            set
            {
                _online = value;
                var flag = Path.Combine(DataDir, "offline");
                if (value) File.Delete(flag); else File.WriteAllText(flag, "");
                // Going offline only swaps WebRequest.DefaultWebProxy, whereas airplane mode on a
                // device cuts every connection.
                System.Net.WebRequest.DefaultWebProxy = value ? SystemProxy : new NoNetwork();
            }
        }
        public static bool SpeechRecognizerInstalled { get; set; } = true;

        /// <summary>What the device has shown or been sent: toasts, outside intents, analytics.</summary>
        public static List<string> Toasts { get; } = new List<string>();
        public static List<string> Outside { get; } = new List<string>();
        public static List<string> Records { get; } = new List<string>();

        public static Activity Top => Stack.LastOrDefault(a => !a.IsFinishing);
        public static IReadOnlyList<Activity> Activities => Stack.Where(a => !a.IsFinishing).ToList();

        /// <summary>Turns the device on with the app installed and its data folder (kept between boots).</summary>
        public static void Boot(Assembly app, string dataDir)
        {
            App = app;
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            Looper = new Looper();
            Stack.Clear();
            Toasts.Clear(); Outside.Clear(); Records.Clear();
            _printedToasts = _printedOutside = _printedRecords = 0;
            _speechCaller = null;
            Online = !File.Exists(Path.Combine(dataDir, "offline"));
            SpeechRecognizerInstalled = true;
            var idFile = Path.Combine(dataDir, "android_id");
            if (!File.Exists(idFile)) File.WriteAllText(idFile, Guid.NewGuid().ToString("N").Substring(0, 16));
            AndroidId = File.ReadAllText(idFile).Trim();
            using (var stream = app.GetManifestResourceStream("AndroidManifest.xml"))
            {
                var root = XDocument.Load(stream).Root;
                XNamespace a = "http://schemas.android.com/apk/res/android";
                Manifest = new AppManifest { Package = (string)root.Attribute("package"), VersionCode = (int)root.Attribute(a + "versionCode"), VersionName = (string)root.Attribute(a + "versionName") };
            }
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            _ids = resource.GetNestedTypes().ToDictionary(t => t.Name, t => t.GetFields().ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue()));
        }

        internal static string ResourceName(string kind, int id) => _ids[kind].FirstOrDefault(p => p.Value == id).Key ?? throw new InvalidOperationException("No " + kind + " resource " + id);
        internal static int ResourceId(string kind, string name) => _ids[kind].TryGetValue(name, out var id) ? id : throw new InvalidOperationException("No " + kind + " resource " + name);
        public static string IdName(int id) => _ids["Id"].FirstOrDefault(p => p.Value == id).Key;

        /// <summary>Starts the MainLauncher activity, as the home screen does.</summary>
        public static void Launch()
        {
            var main = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Looper.Enqueue(0, () => StartActivity(null, new Intent(AppContext, main), -1), null);
            Run();
        }

        /// <summary>Opens a deep link, as a link clicked in another app does.</summary>
        public static void Open(string uri)
        {
            Looper.Enqueue(0, () => StartActivity(null, new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)), -1), null);
            Run();
        }

        public static void Run() => Looper.RunUntilIdle();
        public static void Wait(long millis) => Looper.Advance(millis);

        internal static void StartActivity(Activity from, Intent intent, int requestCode)
        {
            var type = intent.Component ?? Resolve(intent);
            if (type == null)
            {
                StartOutside(from, intent, requestCode);
                return;
            }
            Looper.Enqueue(0, () =>
            {
                if ((intent.Flags & ActivityFlags.ClearTop) != 0)
                {
                    int i = Stack.FindIndex(a => a.GetType() == type && !a.IsFinishing);
                    if (i >= 0)
                    {
                        foreach (var a in Stack.Skip(i)) { a.IsFinishing = true; a.Dialogs.Clear(); }
                        Stack.RemoveRange(i, Stack.Count - i);
                    }
                }
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                activity.Caller = from;
                activity.RequestCode = requestCode;
                Stack.Add(activity);
                activity.PerformCreate(AppContext);
                if (!activity.IsFinishing) activity.PerformResume();
            }, null);
        }

        static Type Resolve(Intent intent)
        {
            if (intent.Action != Intent.ActionView || intent.Data == null) return null;
            // Only ACTION_VIEW intents that carry data are matched, and only by scheme and exact
            // path. Hosts, categories, path prefixes and path patterns are not checked, unlike
            // Android's intent filter matching.
            return App.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                f.DataSchemes != null && f.DataSchemes.Contains(intent.Data.Scheme) &&
                (f.DataPaths == null || f.DataPaths.Contains(intent.Data.Path))));
        }

        static void StartOutside(Activity from, Intent intent, int requestCode)
        {
            string url = intent.Data?.ToString();
            string scheme = intent.Data?.Scheme;
            if (intent.Action == Intent.ActionView && (scheme == "market" || (url ?? "").Contains("play.google.com/store")))
                Outside.Add("store: " + url);
            else if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
                Outside.Add((intent.HasExtra(CustomTabsSession) ? "in-app browser: " : "browser: ") + url);
            else if (intent.Action == Intent.ActionChooser && intent.GetExtra(Intent.ExtraIntent) is Intent send)
                Outside.Add("share sheet: " + send.GetStringExtra(Intent.ExtraText) + " | " + send.GetStringExtra(Intent.ExtraSubject));
            else if (intent.Action == Android.Speech.RecognizerIntent.ActionRecognizeSpeech && SpeechRecognizerInstalled)
            {
                _speechCaller = from;
                _speechRequest = requestCode;
                Outside.Add("speech recognizer: " + intent.GetStringExtra(Android.Speech.RecognizerIntent.ExtraPrompt));
            }
            else throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " dat=" + url + " }");
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            Looper.Enqueue(0, () =>
            {
                bool wasTop = Stack.LastOrDefault() == activity || Stack.SkipWhile(a => a != activity).Skip(1).All(a => a.IsFinishing);
                Stack.Remove(activity);
                activity.Dialogs.Clear();
                // The result always reaches the caller with null data, so a data intent an
                // activity sets with its result never arrives here, unlike Android. No result is
                // delivered at all when the caller is no longer on the stack.
                if (activity.Caller != null && activity.RequestCode >= 0 && Stack.Contains(activity.Caller))
                    activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, null);
                if (wasTop && Top != null && Top == Stack.Last()) Top.PerformResume();
            }, null);
        }

        internal static void ShowDialog(Dialog dialog) => ((dialog.Owner as Activity) ?? Top)?.Dialogs.Add(dialog);
        internal static void DismissDialog(Dialog dialog) { foreach (var a in Stack) a.Dialogs.Remove(dialog); }
        internal static void ShowToast(string text) => Toasts.Add(text);
        internal static void Record(string who, string what) => Records.Add(who + ": " + what);

        static Dialog TopDialog => Top?.Dialogs.LastOrDefault(d => d.IsShowing);

        // ---- input, as a person gives it ----

        static void Do(Action action)
        {
            Looper.Enqueue(0, action, null);
            Run();
        }

        /// <summary>A view on the screen by id name, number or text, with "#n" for the n-th of several;
        /// the open dialog is searched first.</summary>
        public static View Find(string spec)
        {
            int nth = 1;
            int hash = spec.LastIndexOf('#');
            if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out var n)) { nth = n; spec = spec.Substring(0, hash); }
            foreach (var root in new[] { TopDialog?.ContentView, Top?.ContentView }.Where(r => r != null))
            {
                var shown = Walk(root).Where(v => v.IsShown).ToList();
                foreach (Func<View, bool> match in new Func<View, bool>[]
                {
                    v => IdName(v.Id) == spec || (v.Id >= 0 && v.Id.ToString() == spec),
                    v => v is TextView t && t.Text == spec,
                    v => v is TextView t && t.Text.Contains(spec)
                })
                {
                    var found = shown.Where(match).ToList();
                    if (found.Count >= nth) return found[nth - 1];
                }
            }
            throw new InvalidOperationException("No view \"" + spec + "\" on the screen");
        }

        static IEnumerable<View> Walk(View v)
        {
            yield return v;
            if (v is ViewGroup g) foreach (var c in g.Children.ToList()) foreach (var d in Walk(c)) yield return d;
        }

        /// <summary>A touch: goes to the view, or to its nearest ancestor that listens to clicks.</summary>
        public static void Click(string spec) => Click(Find(spec));
        public static void Click(View view) => Do(() =>
        {
            for (var v = view; v != null; v = v.ParentGroup) if (v.PerformClick()) return;
            throw new InvalidOperationException("Nothing listens to a click on " + Describe(view));
        });

        public static void Type(string spec, string text)
        {
            var view = Find(spec);
            Do(() =>
            {
                if (view is SearchView search) search.SetQuery(text, false);
                else if (view is TextView t) { t.Error = null; t.Text = text; }   // typing clears a shown error, as Android's TextView does
                else throw new InvalidOperationException(Describe(view) + " takes no text");
            });
        }

        public static void Check(string spec)
        {
            var view = Find(spec) as CompoundButton ?? throw new InvalidOperationException(spec + " is not a check box, switch or radio button");
            Do(() => view.PerformClick());
        }

        public static void PressDialog(string which)
        {
            var dialog = TopDialog as AlertDialog ?? throw new InvalidOperationException("No dialog is open");
            Do(() => dialog.Press(which));
        }

        public static void Back() => Do(() =>
        {
            if (TopDialog is Dialog d) { if (d.Cancelable) d.Cancel(); }
            else Top?.OnBackPressed();
        });

        /// <summary>The speech recognizer's answer, given by the person.</summary>
        public static void Say(string text)
        {
            var caller = _speechCaller ?? throw new InvalidOperationException("The speech recognizer is not listening");
            _speechCaller = null;
            var data = new Intent().PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new List<string> { text });
            Do(() => caller.PerformActivityResult(_speechRequest, Result.Ok, data));
        }

        // ---- the screen print ----

        public static string Screen()
        {
            var sb = new StringBuilder();
            var top = Top;
            if (top == null) sb.AppendLine("(no activity: the app is closed)");
            else
            {
                var drawer = top.ContentView == null ? null : Walk(top.ContentView).OfType<Android.Support.V4.Widget.DrawerLayout>().FirstOrDefault();
                sb.AppendLine("== " + top.GetType().Name + (drawer == null ? "" : "   (drawer " + (drawer.IsAnyDrawerOpen ? "open" : "closed") + ")"));
                if (top.ContentView != null) Print(sb, top.ContentView, 1);
                foreach (var dialog in top.Dialogs.Where(d => d.IsShowing))
                {
                    sb.AppendLine("== dialog" + (string.IsNullOrEmpty(dialog.TitleText) ? "" : ": " + dialog.TitleText) + (dialog is ProgressDialog ? " (progress)" : ""));
                    if (!string.IsNullOrEmpty(dialog.MessageText)) sb.AppendLine("  " + dialog.MessageText);
                    if (dialog.ContentView != null) Print(sb, dialog.ContentView, 1);
                    if (dialog is AlertDialog alert && alert.Buttons.Count > 0)
                        sb.AppendLine("  buttons: " + string.Join("   ", alert.Buttons.Select(b => b.Key + " [" + b.Value.text + "]")));
                }
            }
            foreach (var t in Toasts.Skip(_printedToasts)) sb.AppendLine("toast: " + t);
            foreach (var o in Outside.Skip(_printedOutside)) sb.AppendLine("outside: " + o);
            foreach (var r in Records.Skip(_printedRecords)) sb.AppendLine(r);
            _printedToasts = Toasts.Count; _printedOutside = Outside.Count; _printedRecords = Records.Count;
            return sb.ToString();
        }

        static void Print(StringBuilder sb, View view, int depth)
        {
            if (!view.IsShown) return;
            string line = Describe(view);
            bool worth = view.Id >= 0 || line.Contains('"') || line.Contains('[') || view is RecyclerView;
            if (worth) sb.Append(new string(' ', depth * 2)).AppendLine(line);
            if (view is ViewGroup g)
            {
                int row = 0;
                foreach (var c in g.Children.ToList())
                {
                    if (view is RecyclerView) sb.Append(new string(' ', (depth + 1) * 2)).AppendLine("row " + ++row + ":");
                    Print(sb, c, depth + (worth ? 1 : 0) + (view is RecyclerView ? 1 : 0));
                }
            }
        }

        static string Describe(View v)
        {
            var sb = new StringBuilder(v.GetType().Name);
            if (v.Id >= 0) sb.Append(" #").Append(IdName(v.Id) ?? v.Id.ToString());
            if (v is CompoundButton c) sb.Append(c.Checked ? " [x]" : " [ ]");
            if (v is TextView t)
            {
                if (t.Text != "") sb.Append(" \"").Append(t.Text).Append('"');
                else if (!string.IsNullOrEmpty(t.Hint)) sb.Append(" (hint \"").Append(t.Hint).Append("\")");
                if (!string.IsNullOrEmpty(t.Error)) sb.Append(" [error: ").Append(t.Error).Append(']');
                if ((t.PaintFlags & Android.Graphics.PaintFlags.StrikeThruText) != 0) sb.Append(" [struck]");
            }
            if (v is ImageView i)
            {
                if (i.ImageBitmap != null) sb.Append(" [bitmap ").Append(i.ImageBitmap.Width).Append('x').Append(i.ImageBitmap.Height).Append(']');
                else if (i.ImageResource != 0) sb.Append(" [drawable ").Append(ResourceName("Drawable", i.ImageResource)).Append(']');
            }
            if (v.BackgroundResource != 0)
                sb.Append(" [background ").Append(_ids["Drawable"].Concat(_ids["Color"]).FirstOrDefault(p => p.Value == v.BackgroundResource).Key).Append(']');
            if (v is Android.Webkit.WebView w && w.Url != null) sb.Append(" [page ").Append(w.Url).Append(": ").Append(w.PageState).Append(']');
            if (v is Android.Support.V4.View.ViewPager p && p.Adapter != null) sb.Append(" (page ").Append(p.CurrentItem + 1).Append(" of ").Append(p.Adapter.Count).Append(')');
            if (v is Android.Support.V7.Widget.RecyclerView r) sb.Append(" (").Append(r.ChildCount).Append(" rows)");
            return sb.ToString();
        }
    }
}
