// Stand-in of Mono.Android's Android.Graphics, Android.Net, Android.Animation, Android.Speech and
// Android.Resource, and of Calligraphy (which passes the context through), Plugin.GoogleAnalytics
// and Firebase (which only record what they are sent, for the screen print).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using StandIn;

namespace Android
{
    public partial class Resource
    {
        public partial class Animation
        {
            public const int FadeIn = 0x010a0000;
            public const int FadeOut = 0x010a0001;
        }
    }
}

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags { StrikeThruText = 16 }

    public struct Color
    {
        public byte A, R, G, B;
        public static Color Argb(int a, int r, int g, int b) => new Color { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
        public static Color Rgb(int r, int g, int b) => Argb(255, r, g, b);
        /// <summary>
        /// Unlike Android, color names such as "red" are not accepted here; Convert.ToUInt32 throws
        /// FormatException for them.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            uint v = Convert.ToUInt32(colorString.TrimStart('#'), 16);
            if (colorString.Length <= 7) v |= 0xff000000;
            return Argb((int)(v >> 24), (int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255);
        }
        public static Color Black => Rgb(0, 0, 0);
        public static Color Transparent => Argb(0, 0, 0, 0);
        public static Color Gray => Rgb(0x88, 0x88, 0x88);
        public static Color Blue => Rgb(0, 0, 255);
        public static Color Red => Rgb(255, 0, 0);
        public static Color AliceBlue => Rgb(0xf0, 0xf8, 0xff);
        public override string ToString() => $"#{A:x2}{R:x2}{G:x2}{B:x2}";
    }

    public class Canvas : Java.Lang.Object { }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    /// <summary>Decodes the size of PNG, GIF and JPEG data; anything else is no image (null).</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var d = data.Skip(offset).Take(length).ToArray();
            int w, h;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            { w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19]; h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23]; }
            else if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            { w = d[6] | (d[7] << 8); h = d[8] | (d[9] << 8); }
            else if (d.Length >= 4 && d[0] == 0xff && d[1] == 0xd8)
            { w = h = 0; for (int i = 2; i + 8 < d.Length; i++) if (d[i] == 0xff && (d[i + 1] == 0xc0 || d[i + 1] == 0xc2)) { h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8]; break; } }
            else return null;
            // Any sample size divides the size here, while Android rounds it down to a power of
            // two, so 3 acts as 2 there.
            int sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; if (opts.InJustDecodeBounds) return null; }
            return new Bitmap(w / sample, h / sample);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _uri;
        Uri(string uri) { _uri = uri; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        internal string Scheme => _uri.Contains(':') ? _uri.Substring(0, _uri.IndexOf(':')) : null;
        /// <summary>
        /// Android gives null for an opaque URI such as mailto:a@b, and decodes escapes. This
        /// returns the raw text after the scheme.
        /// </summary>
        public string Path
        {
            get
            {
                var rest = _uri.Substring(_uri.IndexOf(':') + 1).Split('?', '#')[0];
                if (rest.StartsWith("//")) { int slash = rest.IndexOf('/', 2); return slash < 0 ? "" : rest.Substring(slash); }
                return rest;
            }
        }
        public string GetQueryParameter(string key)
        {
            int q = _uri.IndexOf('?');
            if (q < 0) return null;
            foreach (var pair in _uri.Substring(q + 1).Split('#')[0].Split('&'))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                if (System.Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return null;
        }
        public override string ToString() => _uri;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => Device.Online;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Device.Online ? new NetworkInfo() : null;
    }
}

namespace Android.Animation
{
    /// <summary>Reports its start value at once and its end value after its duration, on the UI looper.</summary>
    public class ValueAnimator : Java.Lang.Object
    {
        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }

        readonly int[] _values;
        long _duration = 300;
        ValueAnimator(int[] values) { _values = values; }

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator(values);
        public Java.Lang.Object AnimatedValue { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public event EventHandler AnimationEnd;

        public ValueAnimator SetDuration(long duration) { _duration = duration; return this; }

        public void Start()
        {
            Step(_values[0]);
            Device.Looper.Enqueue(_duration, () => { Step(_values[_values.Length - 1]); AnimationEnd?.Invoke(this, EventArgs.Empty); }, this);
        }

        void Step(int value)
        {
            AnimatedValue = value;
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraSpeechInputCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputPossiblyCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputMinimumLengthMillis = "android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS";
        public const string ExtraMaxResults = "android.speech.extra.MAX_RESULTS";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string ExtraResults = "android.speech.extra.RESULTS";
    }
}

namespace Calligraphy
{
    public static class CalligraphyContextWrapper
    {
        public static ContextWrapper Wrap(Context baseContext) => new ContextWrapper(baseContext);
    }
}

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public class Configuration
        {
            public string TrackingId { get; set; }
            public string AppId { get; set; }
            public string AppName { get; set; }
            public string AppVersion { get; set; }
        }

        public class AnalyticsTracker
        {
            public void SendView(string screenName) => Device.Record("analytics", "view " + screenName);
            public void SendEvent(string category, string action) => Device.Record("analytics", "event " + category + ": " + action);
            public void SendException(Exception exception, bool isFatal) => Device.Record("analytics", "exception " + exception.Message);
        }

        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();
        public Configuration Config { get; } = new Configuration();
        public AnalyticsTracker Tracker { get; private set; }
        public void InitTracker() => Tracker ??= new AnalyticsTracker();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public void SubscribeToTopic(string topic) => Device.Record("firebase", "topic " + topic);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token => "token-" + Device.AndroidId;
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();
        public void LogEvent(string name, Android.OS.Bundle parameters) =>
            Device.Record("firebase", "event " + name + (parameters == null ? "" : " " + string.Join(", ", parameters.Values.Where(p => p.Value as string != "").Select(p => p.Key + "=" + p.Value))));
    }
}
