// Stand-in of Mono.Android's Android.OS, Android.Runtime, Android.Util and Android.Provider types.
using System;
using System.Collections.Generic;
using StandIn;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void PutString(string key, string value) => Values[key] = value;
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
    }

    public interface IBinder { }

    /// <summary>Posts to the device's UI looper.</summary>
    public class Handler : Java.Lang.Object
    {
        public bool Post(Action action) { Device.Looper.Enqueue(0, action, this); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.Looper.Enqueue(delayMillis, action, this); return true; }
        /// <summary>
        /// Unlike Android, the token is ignored: everything this handler posted is removed.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Device.Looper.Remove(this);
    }

    public static class Build
    {
        public static string Manufacturer => Device.Manufacturer;
        public static string Model => Device.Model;
    }

    public enum BuildVersionCodes { Gingerbread = 9, P = 28 }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(Device.DataDir, "sdcard"));
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? Device.AndroidId : null;
        }
    }
}
