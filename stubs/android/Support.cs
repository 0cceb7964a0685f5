// Stand-in of the Android support libraries the app uses: RecyclerView, CardView (v7),
// ViewPager/PagerAdapter and DrawerLayout (v4).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Support.V7.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        /// <summary>
        /// Has no effect, unlike the support library's CardView, which repaints its background.
        /// </summary>
        public void SetCardBackgroundColor(Android.Graphics.Color color) { }
    }

    /// <summary>Lays out (creates and binds a holder for) every position on the UI looper,
    /// once it has an adapter and a layout manager, and again after each Notify*.</summary>
    public class RecyclerView : ViewGroup
    {
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int Position { get; internal set; } = -1;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Attached = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public void NotifyDataSetChanged() { foreach (var r in Attached.ToList()) r.RequestLayout(); }
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public bool AutoMeasureEnabled { get; set; }
        }

        public RecyclerView(Context context) : base(context) { }

        Adapter _adapter;
        LayoutManager _layoutManager;
        bool _layoutPending;
        readonly List<ViewHolder> _holders = new List<ViewHolder>();

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Attached.Remove(this);
            _adapter = adapter;
            adapter?.Attached.Add(this);
            _holders.Clear();
            RequestLayout();
        }

        public void SetLayoutManager(LayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
            _holders.Clear();
            RequestLayout();
        }

        /// <summary>
        /// The position is ignored and the list always goes back to the top, unlike the support
        /// library, which scrolls to that row.
        /// </summary>
        public void SmoothScrollToPosition(int position) { ScrollY = 0; RequestLayout(); }   // the rows come back into view
        public void SmoothScrollBy(int dx, int dy) => ScrollY += dy;

        internal void RequestLayout()
        {
            if (_layoutPending || _adapter == null || _layoutManager == null) return;
            _layoutPending = true;
            Device.Looper.Enqueue(0, Layout, null);
        }

        void Layout()
        {
            _layoutPending = false;
            if (_adapter == null || _layoutManager == null) return;
            RemoveAllViews();
            var adapter = _adapter;
            for (int position = 0; position < adapter.ItemCount; position++)
            {
                if (position >= _holders.Count) _holders.Add(adapter.OnCreateViewHolder(this, 0));   // else the holder is rebound, as recycled
                var holder = _holders[position];
                holder.Position = position;
                adapter.OnBindViewHolder(holder, position);
                if (adapter != _adapter) return;
                if (holder.ItemView.ParentGroup == null) AddView(holder.ItemView);
            }
            _holders.RemoveRange(adapter.ItemCount, _holders.Count - adapter.ItemCount);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        internal const int Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
        protected virtual bool IsLayoutRTL => false;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : this(context, spanCount, Vertical, false) { }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionNone = -2;
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object obj);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj) { }
        public virtual int GetItemPosition(Java.Lang.Object obj) => 0;
    }

    /// <summary>Instantiates all its pages; the current page is reported through PageScrolled.</summary>
    public class ViewPager : ViewGroup
    {
        public class PageScrolledEventArgs : EventArgs
        {
            /// <summary>
            /// Both offsets are dropped, unlike the support library's args, which expose them.
            /// </summary>
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; }
            public int Position { get; }
        }

        public ViewPager(Context context) : base(context) { }

        PagerAdapter _adapter;
        readonly List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                for (int i = 0; i < _pages.Count; i++) _adapter.DestroyItem(this, i, _pages[i]);
                _pages.Clear();
                _adapter = value;
                CurrentItem = 0;
                if (value == null) return;
                for (int i = 0; i < value.Count; i++) _pages.Add(value.InstantiateItem(this, i));
                Device.Looper.Enqueue(0, () => { if (_adapter == value && value.Count > 0) PageScrolled?.Invoke(this, new PageScrolledEventArgs(CurrentItem, 0, 0)); }, null);
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || item < 0 || item >= _adapter.Count) return;
            CurrentItem = item;
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0, 0));
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>The child with a layout_gravity is the drawer: shown only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        readonly HashSet<Android.Views.View> _open = new HashSet<Android.Views.View>();

        IEnumerable<Android.Views.View> Drawers(int gravity) => Children.Where(c => c.LayoutParameters != null && c.LayoutParameters.LayoutGravity != 0 && (gravity == 0 || ((int)c.LayoutParameters.LayoutGravity & gravity) == gravity));

        public void OpenDrawer(int gravity) { foreach (var d in Drawers(gravity)) _open.Add(d); }
        public void CloseDrawers() => _open.Clear();
        public bool IsDrawerOpen(int gravity) => Drawers(gravity).Any(_open.Contains);
        internal bool IsAnyDrawerOpen => _open.Count > 0;
        internal override bool IsChildShown(Android.Views.View child) => child.LayoutParameters == null || child.LayoutParameters.LayoutGravity == 0 || _open.Contains(child);
    }
}
