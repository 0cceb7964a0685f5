// Stand-in of Mono.Android's Android.Views (View, ViewGroup, LayoutInflater and their helpers),
// Android.Views.Animations and Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Left = 3, Right = 5, Center = 17 }

    [Flags]
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Mask = 255 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        public float RawX { get; set; }
        public float RawY { get; set; }
    }

    public interface IViewParent { }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnScrollChangedListener { void OnScrollChanged(); }
        internal readonly List<IOnScrollChangedListener> ScrollListeners = new List<IOnScrollChangedListener>();
        public void AddOnScrollChangedListener(IOnScrollChangedListener listener) => ScrollListeners.Add(listener);
    }

    public class View : Java.Lang.Object
    {
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        public View(Context context) { Context = context; }

        internal ViewGroup ParentGroup;
        ViewTreeObserver _observer;

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public int ScrollX { get; protected set; }
        public int ScrollY { get; protected set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent => ParentGroup;
        public View RootView { get { View v = this; while (v.ParentGroup != null) v = v.ParentGroup; return v; } }
        public Android.OS.IBinder WindowToken => null;
        public ViewTreeObserver ViewTreeObserver => _observer ??= RootView == this ? new ViewTreeObserver() : RootView.ViewTreeObserver;
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;
        /// <summary>No renderer measures here: a fixed height, else a line for a leaf view and its children's for a group.</summary>
        public int Height => Visibility == ViewStates.Gone ? 0 : LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : ContentHeight;
        internal virtual int ContentHeight => (int)(48 * Device.Display.Density);
        /// <summary>
        /// Left and Top are always 0 here, while on Android they give the view's position in its
        /// parent after layout.
        /// </summary>
        public int Left => 0;
        public int Top => 0;
        internal int BackgroundResource { get; private set; }

        public event EventHandler Click;
        internal virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public virtual bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.ParentGroup)
                {
                    if (v.Visibility != ViewStates.Visible) return false;
                    if (v.ParentGroup != null && !v.ParentGroup.IsChildShown(v)) return false;
                }
                return true;
            }
        }

        public T FindViewById<T>(int id) where T : View => Find(id) as T;
        internal virtual View Find(int id) => Id == id ? this : null;

        /// <summary>
        /// The listener is dropped, so it never hears a touch, unlike Android, which calls it for
        /// each touch event.
        /// </summary>
        public void SetOnTouchListener(IOnTouchListener listener) { }
        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void StartAnimation(Android.Views.Animations.Animation animation) { }
        public bool RequestFocus() => true;
        internal void NotifyScrollChanged() { foreach (var l in ViewTreeObserver.ScrollListeners.ToList()) l.OnScrollChanged(); }
    }

    public class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            internal const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
            internal GravityFlags LayoutGravity;
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public void SetMargins(int left, int top, int right, int bottom) { }
        }

        public ViewGroup(Context context) : base(context) { }

        internal readonly List<View> Children = new List<View>();

        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public void AddView(View child)
        {
            // Android throws Java.Lang.IllegalStateException here, but this stub throws
            // InvalidOperationException, so a catch must name the stub's type.
            if (child.ParentGroup != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.ParentGroup = this;
            Children.Add(child);
        }

        public void RemoveView(View child)
        {
            if (Children.Remove(child)) child.ParentGroup = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in Children) c.ParentGroup = null;
            Children.Clear();
        }

        internal virtual bool IsChildShown(View child) => true;
        internal override int ContentHeight => this is Android.Widget.LinearLayout { Orientation: Android.Widget.Orientation.Vertical } || this is Android.Support.V7.Widget.RecyclerView
            ? Children.Sum(c => c.Height) : Children.Select(c => c.Height).DefaultIfEmpty(0).Max();
        internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children)
            {
                var found = c.Find(id);
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>Builds views from the app's layout files (embedded by the resource build step).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;
        internal LayoutInflater(Context context) { _context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Inflater.Inflate(_context, resource, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }

    public static class AnimationUtils
    {
        /// <summary>
        /// The id is ignored and any id yields an animation, while Android throws
        /// Resources.NotFoundException for an unknown id.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Search = 3 }

    [Flags]
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
