// Stand-in of Mono.Android's Android.App (activities, fragments, dialogs) and of
// Android.Support.V4.App and V7.App; the device behaviour behind them is in Device.cs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataPaths { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class UsesSdkAttribute : Attribute
    {
        public BuildVersionCodes MinSdkVersion { get; set; }
        public BuildVersionCodes TargetSdkVersion { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public Activity() : base(null) { }

        internal View ContentView;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal bool IsFinishing;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();

        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public FragmentManager FragmentManager => new FragmentManager(this);
        /// <summary>
        /// CurrentFocus is always null in this stub, unlike Android, which returns the view holding
        /// focus in the window.
        /// </summary>
        public View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// OnCreate always gets a null bundle in this stub, while Android passes the saved state
        /// when it recreates an activity.
        /// </summary>
        internal void PerformCreate(Context baseContext) { AttachBaseContext(baseContext); OnCreate(null); }
        internal void PerformResume() => OnResume();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);
        public void SetResult(Result resultCode) => ResultCode = resultCode;
        public void Finish() => Device.Finish(this);
        /// <summary>
        /// Does nothing in this stub; on Android it sets the animations of the next activity
        /// transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity _activity;
        internal FragmentManager(Activity activity) { _activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(_activity);
    }

    /// <summary>Committed transactions run on the UI looper, as on a phone.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly List<(int container, Fragment fragment)> _replaces = new List<(int, Fragment)>();
        internal FragmentTransaction(Activity activity) { _activity = activity; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { _replaces.Add((containerViewId, fragment)); return this; }

        public int Commit()
        {
            Device.Looper.Enqueue(0, () =>
            {
                foreach (var (containerId, fragment) in _replaces)
                {
                    var container = _activity.FindViewById<ViewGroup>(containerId) ?? throw new InvalidOperationException("No view found for id " + Device.IdName(containerId) + " for fragment " + fragment.GetType().Name);
                    fragment.Activity = _activity;
                    fragment.OnCreate(null);
                    var view = fragment.OnCreateView(_activity.LayoutInflater, container, null);
                    container.RemoveAllViews();
                    if (view != null) container.AddView(view);
                    // This stub calls OnViewCreated even when OnCreateView returned null; Android
                    // calls it only when the fragment has a view.
                    fragment.OnViewCreated(view, null);
                }
            }, null);
            // Always returns 0 in this stub, whereas Android returns a negative number for a
            // transaction not added to the back stack.
            return 0;
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Context Owner;
        internal string TitleText, MessageText;
        internal bool Cancelable = true;
        internal View ContentView;
        internal Dialog(Context context) { Owner = context; }

        internal bool IsShowing { get; private set; }

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Device.ShowDialog(this);
        }
        internal void Dismiss() { IsShowing = false; Device.DismissDialog(this); }
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        internal readonly Dictionary<string, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new Dictionary<string, (string, EventHandler<DialogClickEventArgs>)>();
        internal AlertDialog(Context context) : base(context) { }

        internal void Press(string which)
        {
            if (!Buttons.TryGetValue(which, out var b)) throw new InvalidOperationException("The dialog has no " + which + " button");
            Dismiss();
            b.handler?.Invoke(this, new DialogClickEventArgs(which == "positive" ? -1 : which == "negative" ? -2 : -3));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) { _dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
            public Builder SetMessage(string message) { _dialog.MessageText = message; return this; }
            public Builder SetView(View view) { _dialog.ContentView = view; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons["positive"] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons["negative"] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons["neutral"] = (text, handler); return this; }
            public AlertDialog Create() => _dialog;
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog(context) { TitleText = title, MessageText = message };
            dialog.Show();
            return dialog;
        }
    }
}

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity { }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity { }

    public class AlertDialog : Android.App.AlertDialog
    {
        AlertDialog(Context context) : base(context) { }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
        }
    }
}
