// Stand-in of Mono.Android's Android.Content (Context, Intent, shared preferences), .PM and .Res.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIn;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000 }

    public class ContentResolver : Java.Lang.Object { }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class DialogClickEventArgs : EventArgs
    {
        /// <summary>
        /// The which argument is dropped in this stub, while Xamarin's DialogClickEventArgs exposes
        /// it as Which.
        /// </summary>
        public DialogClickEventArgs(int which) { }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";

        public virtual Context ApplicationContext => Device.AppContext;
        public virtual string PackageName => Device.Manifest.Package;
        public virtual PM.PackageManager PackageManager => new PM.PackageManager();
        public virtual ContentResolver ContentResolver => new ContentResolver();
        public virtual Res.Resources Resources => new Res.Resources();

        /// <summary>
        /// The mode is ignored and each call builds a new object from the file, while Android hands
        /// back one shared instance per name. A commit through one object does not update values
        /// that another object has already read.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Android.Net.ConnectivityManager(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => Device.StartActivity(null, intent, -1);
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// The base context is ignored and AttachBaseContext below does nothing, while Android's
        /// ContextWrapper passes its calls on to that base.
        /// </summary>
        public ContextWrapper(Context baseContext) { }
        protected virtual void AttachBaseContext(Context newBase) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        internal Type Component { get; set; }
        internal ActivityFlags Flags { get; private set; }
        public string Type { get; private set; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, long value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { Extras[name] = value; return this; }
        internal Intent PutStringArrayListExtra(string name, IList<string> value) { Extras[name] = value; return this; }

        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Extras.TryGetValue(name, out var v) && v is long l ? l : defaultValue;
        public IList<string> GetStringArrayListExtra(string name) => Extras.TryGetValue(name, out var v) ? v as IList<string> : null;
        internal object GetExtra(string name) => Extras.TryGetValue(name, out var v) ? v : null;
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    /// <summary>Preferences kept as one JSON file a name in the device's data folder.</summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string _file;
        readonly Dictionary<string, object> _values;
        readonly Dictionary<string, object> _pending = new Dictionary<string, object>();
        static readonly object Removed = new object();

        SharedPreferences(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
        }

        internal static SharedPreferences Open(string name) => new SharedPreferences(Path.Combine(Device.DataDir, "shared_prefs", name + ".json"));

        /// <summary>
        /// A stored value that is not a string gives null in this stub; Android throws
        /// ClassCastException.
        /// </summary>
        public string GetString(string key, string defValue) => _values.TryGetValue(key, out var v) ? v as string : defValue;
        public int GetInt(string key, int defValue) => _values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defValue;
        public bool GetBoolean(string key, bool defValue) => _values.TryGetValue(key, out var v) ? Convert.ToBoolean(v) : defValue;
        /// <summary>
        /// Edit returns the preferences object itself, so all editors share one set of pending
        /// changes, while Android gives a fresh editor for each call.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutString(string key, string value) { _pending[key] = value; return this; }
        public ISharedPreferencesEditor PutInt(string key, int value) { _pending[key] = value; return this; }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) { _pending[key] = value; return this; }
        public ISharedPreferencesEditor Remove(string key) { _pending[key] = Removed; return this; }

        public bool Commit()
        {
            var stored = File.Exists(_file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_file)) : new Dictionary<string, object>();
            foreach (var p in _pending)
            {
                if (p.Value == Removed) { stored.Remove(p.Key); _values.Remove(p.Key); }
                else { stored[p.Key] = p.Value; _values[p.Key] = p.Value; }
            }
            _pending.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, JsonConvert.SerializeObject(stored, Formatting.Indented));
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var m = Device.Manifest;
            // Only the app's own package is known in this stub; any other name throws
            // NameNotFoundException, even where Android would find that app installed.
            if (packageName != m.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = m.Package, VersionCode = m.VersionCode, VersionName = m.VersionName };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics => Device.Display;
    }
}
