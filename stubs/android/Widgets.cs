// Stand-in of Mono.Android's Android.Widget, Android.Text and Android.Webkit types that the app uses.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using StandIn;

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144 }

    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The arguments are dropped, unlike Mono.Android, whose args expose the text, the start
        /// and the counts.
        /// </summary>
        public TextChangedEventArgs(string text, int start, int before, int after) { }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(string editable) { }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(Android.Views.InputMethods.ImeAction actionId) { ActionId = actionId; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
        }

        public TextView(Context context) : base(context) { }

        string _text = "";
        public string Text
        {
            get => _text;
            set
            {
                var before = _text;
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, before.Length, _text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(_text));
            }
        }
        public string Hint { get; set; }
        public string Error { get; set; }
        public InputTypes InputType { get; set; }
        public float TextSize { get; set; }
        public GravityFlags Gravity { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public void SetTextColor(Color color) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public abstract class CompoundButton : Button
    {
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        protected CompoundButton(Context context) : base(context) { }

        bool _checked;
        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal virtual void Toggle() => Checked = !Checked;
        /// <summary>
        /// This always returns true, while Android returns true only when a click listener handled
        /// the click.
        /// </summary>
        internal override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        public override bool Checked
        {
            get => base.Checked;
            set
            {
                if (value && ParentGroup is RadioGroup group)
                    foreach (var other in group.Children.OfType<RadioButton>().Where(r => r != this)) other.Checked = false;
                base.Checked = value;
            }
        }
        internal override void Toggle() => Checked = true;
    }

    public class ImageView : View
    {
        public class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType CenterCrop = new ScaleType();
            public static readonly ScaleType FitXy = new ScaleType();
        }

        public ImageView(Context context) : base(context) { }
        internal int ImageResource { get; private set; }
        internal Bitmap ImageBitmap { get; private set; }
        public void SetImageResource(int resId) { ImageResource = resId; ImageBitmap = null; }
        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageResource = 0; }
        public void SetScaleType(ScaleType scaleType) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        public FrameLayout(Context context) : base(context) { }
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public int CheckedRadioButtonId => Children.OfType<RadioButton>().FirstOrDefault(r => r.Checked)?.Id ?? -1;
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        public ScrollView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context) { }

        public void ScrollTo(int x, int y)
        {
            int oldx = ScrollX, oldy = ScrollY;
            ScrollX = x;
            ScrollY = y;
            // The move is neither clamped to the content nor skipped when unchanged, while
            // Android's ScrollView clamps x and y and calls OnScrollChanged only on a real move.
            OnScrollChanged(x, y, oldx, oldy);
            NotifyScrollChanged();
        }
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        protected virtual void OnDraw(Canvas canvas) { }
    }

    public class SearchView : LinearLayout
    {
        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText) { NewText = newText; }
            public string NewText { get; }
        }

        public SearchView(Context context) : base(context) { }
        public string Query { get; private set; } = "";
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        /// <summary>
        /// submit is ignored here, while Android also submits the query when it is true.
        /// </summary>
        internal void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(Query));
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public class Toast : Java.Lang.Object
    {
        class ToastView : TextView
        {
            internal long ShownUntil = -1;
            public ToastView(Context context) : base(context) { }
            public override bool IsShown => Device.Looper.Now < ShownUntil;
        }

        readonly ToastView _view;
        readonly ToastLength _duration;
        Toast(Context context, string text, ToastLength duration) { _view = new ToastView(context) { Text = text }; _duration = duration; }

        public View View => _view;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public void Show()
        {
            _view.ShownUntil = Device.Looper.Now + (_duration == ToastLength.Long ? 3500 : 2000);
            Device.ShowToast(_view.Text);
        }
    }
}

namespace Android.Webkit
{
    public enum ClientError { Connect = -6 }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    /// <summary>Loads its page over HTTP; the client hears the start and the end on the UI looper.</summary>
    public class WebView : ViewGroup
    {
        WebViewClient _client;
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        internal string PageState { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public async void LoadUrl(string url)
        {
            Url = url;
            PageState = "loading";
            await System.Threading.Tasks.Task.Yield();
            _client?.OnPageStarted(this, url, null);
            try
            {
                if (!Device.Online) throw new System.Net.Http.HttpRequestException("offline");
                using var http = new System.Net.Http.HttpClient();
                var page = await http.GetStringAsync(url);
                if (Url != url) return;
                PageState = "loaded, " + page.Length + " chars";
                _client?.OnPageFinished(this, url);
            }
            catch (Exception e) when (e is System.Net.Http.HttpRequestException || e is UriFormatException || e is InvalidOperationException)
            {
                PageState = "error: " + e.Message;
                // Every failure reports Connect here, while Android gives a code for each cause,
                // such as a failed host lookup or a timeout.
                _client?.OnReceivedError(this, ClientError.Connect, e.Message, url);
                _client?.OnPageFinished(this, url);
            }
        }
    }
}
