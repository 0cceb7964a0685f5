/*
 * Shows the detail screen for one catalogue item. It resolves the item ID from a deep link or
 * intent extras and checks connectivity. It then fills the header, price block and image slider
 * from the item it was given, and afterwards from a full copy fetched through DownloadData. Three
 * tabs (dashboard, properties, comments) are inflated lazily into one content frame, and the first
 * display of each starts async loaders for that tab's data. Two copies of the tab strip exist, one
 * scrolling with the page and one pinned, and OnScrollChanged swaps them and fades the toolbar in
 * as the ScrollView moves.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using Newtonsoft.Json;
using brasaren;
using System.Linq;
using Android.Support.V4.View;
using Android.Graphics;
using System;
using Android.Views;
using Android.Provider;
using Android.Net;
using Android.Text;
using Android.Support.V7.App;
using Android.Webkit;
using Android.Animation;
using Calligraphy;
using static Android.Views.ViewTreeObserver;
using AlertDialog = Android.App.AlertDialog;

namespace brasaren
{
    /// <summary>
    /// Lets links with the emallsappitem scheme open this screen from browsers or other apps;
    /// loadactivity reads the item ID from the link's id query parameter.
    /// </summary>
    [Android.App.IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataSchemes = new[] { "emallsappitem" }
       )]
    [Activity(Label = "detail", Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class detailactivity : AppCompatActivity, IOnScrollChangedListener
    {
        // Wraps the base context with Calligraphy so that views inflated by this activity get the
        // library's font handling.
        protected override void AttachBaseContext(Context newBase)
        {
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(newBase));
        }
        // Full height of the collapsible header, taken from Globalfunction.getdpval(250) in
        // loadactivity before any scroll event can arrive.
        int HeaderHeight
        {
            get;
            set;
        }

        // Negative travel limit of the header: -HeaderHeight plus getdpval(50). Its negation is
        // the scroll distance over which the toolbar fades in. Added to the title card height, it
        // is the scroll point where the pinned tabs take over.
        int MinHeaderTranslation
        {
            get;
            set;
        }
        // The page ScrollView whose scroll events drive both UpdateTabHead and UpdateItemsAlpha.
        private ScrollView MainScrollview
        {
            get;
            set;
        }
        // Holds one dot button per slider page, in page order, so _vpmainslider_PageScrolled can
        // index it by page position. It stays empty when the slider has one page or none.
        private List<ImageButton> _lstimgdots = new List<ImageButton>();
        private LinearLayout _lldots;
        private ViewPager _vpmainslider;
        private TextView _txttitle;
        private TextView _txttitle2;
        private TextView _txtpricefrom;
        private TextView _txtpriceto;
        private TextView _txtpricestopto;
        private LinearLayout _llprice;
        private TextView _txtgheymattitle;
        private CardView _cvtitle;
        private LinearLayout _llheadback;
        private ImageView _imgtoolbarright;
        private ImageView _imgtoolbarright_mask;
        private RelativeLayout _rlright;
        private ImageView _imgtoolbarleft;
        private ImageView _imgtoolbarleft_mask;
        private ImageView _imgtoolbarleft2;
        private ImageView _imgtoolbarleft_mask2;
        private RelativeLayout _rlleft;
        private RelativeLayout _rlleft2;
        private TextView _txttoolbarheadtitle;
        private tblItem _currentitem;
        private RecyclerView _rcshops;
        private RecyclerView _rcproperties;
        private RecyclerView _rcpoutnews;
        private TextView _txtnoitempropertis;
        private CardView _cvpropertis;
        private CardView _cvnews;
        private CardView _cvslider;
        private viewpageradaptorsimple _viewpageradaptor;
        // Last page position reported by the slider's scroll events.
        private int _selectedimg;
        private List<tblshopproduct> _lsttblshopproduct;
        private View _frame_head;
        private TextView _txtshopstitle;
        private CardView _cvshops;
        private LinearLayout _llshowallshop;
        private TextView _txtniaztitle;
        private LinearLayout _llniaz;
        private RecyclerView _rcniaz;
        private TextView _txtniaztitle2;
        private LinearLayout _llniaz2;
        private RecyclerView _rcniaz2;
        private RecyclerView _rcsimilar;
        private LinearLayout _llsimilar;
        private FrameLayout _frtabs;
        private FrameLayout _frtabs_fix;
        // Height of the title card, read lazily in UpdateTabHead because it is 0 until layout has
        // run. While the card is unmeasured it stays 0 and is read again on the next scroll.
        private int cvtitleheight;
        private FrameLayout _fpagecontent;
        private View viewdashboard;
        private View viewpropertis;
        private View viewcomments;
        private View _vselectoint;
        private View _vselectoint_fix;
        private ProgressBar _loadingpb;
        private List<tblitemproperties> _lsTblitempropertiesMain;
        private List<tbloutnews> _lstbloutnews;
        private LinearLayout _llshowallnews;
        private LinearLayout _llshowallpropertis;
        private RecyclerView _rcpcomment;
        private TextView _txtnoitemcomments;
        private CardView _cvshowallcomment;
        private CardView _cvnewcomment;
        private List<tblcomment> _lsttblcomment;
        private LinearLayout _llshowallcomment;
        private itemcommentadaptorRC _itemcommentsadaptor;
        private EditText _EditTextcomment;
        // Whether the signed-in user has a price alert on this item. It selects the left toolbar
        // icon and is flipped optimistically by change_price_notification_status.
        private bool _pricenotificationstatus;
        private LinearLayout _llBreadCrumb;
        private RecyclerView _rcBreadCrumb;
        private LinearLayout _llchartshow;
        // Static so that the nested MyWebViewClient, which holds no reference to the activity, can
        // show and hide the chart dialog's spinner. It is reassigned each time the chart dialog
        // opens.
        public static ProgressBar _loadingpbchart;
        // Layout setup is handed to internetchek so that the no-connection screen can be shown
        // instead of the detail layout.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            internetchek();

         
        }
        // When globalvar.startfrommain is false, back does not just close this screen. It starts
        // mainactivity with ClearTop and NewTask and then finishes. Otherwise the default back
        // behaviour applies.
        public override void OnBackPressed()
        {
            if (!globalvar.startfrommain)
            {
                Intent intent = new Intent(this, typeof(mainactivity));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(intent);
                Finish();
            }
            else
            {                
                base.OnBackPressed();
            }
        }

        // Chooses, based on Globalfunction.isonline, between the no-internet layout with a retry
        // button and the full detail layout.
        private void internetchek()
        {
            if (!Globalfunction.isonline(this))
            {
                SetContentView(Resource.Layout.pgnointernet);                
                Button butretry = FindViewById<Button>(Resource.Id.butretry);
                butretry.Click += Butretry_Click;
            }
            else
            {
                loadactivity();
            }
        }

        // Retry checks connectivity again. While the device is still offline it only shows a short
        // toast and leaves the retry screen in place.
        private void Butretry_Click(object sender, EventArgs e)
        {
            if (!Globalfunction.isonline(this))
            {
                Toast.MakeText(this, "هنوز اتصال برقرار نیست !!", ToastLength.Short).Show();
            }
            else
            {
                loadactivity();
            }
        }

        // Builds the detail screen in a fixed order. Views are bound first, then the item is
        // resolved from the intent, then the price-alert check and main data load start. Only
        // after that are the tabs inflated, because the loaders started by tabactive read
        // _currentitem.ID.
        private void loadactivity()
        {
            SetContentView(Resource.Layout.pgproductdetail);
            _llchartshow = FindViewById<LinearLayout>(Resource.Id.llchartshow);
            _lldots = FindViewById<LinearLayout>(Resource.Id.lldots);
            _vpmainslider = FindViewById<ViewPager>(Resource.Id.vpmainslider);
            _txttitle = FindViewById<TextView>(Resource.Id.txttitle);
            _txttitle2 = FindViewById<TextView>(Resource.Id.txttitle2);
            _txtpricefrom = FindViewById<TextView>(Resource.Id.txtpricefrom);
            _txtpriceto = FindViewById<TextView>(Resource.Id.txtpriceto);
            _txtpricestopto = FindViewById<TextView>(Resource.Id.txtpricestopto);
            _llprice = FindViewById<LinearLayout>(Resource.Id.llprice);
            _cvslider = FindViewById<CardView>(Resource.Id.cvslider);
            _txtgheymattitle = FindViewById<TextView>(Resource.Id.txtgheymattitle);
            _cvtitle = FindViewById<CardView>(Resource.Id.cvtitle);
            _loadingpb = FindViewById<ProgressBar>(Resource.Id.loadingpb);
            _fpagecontent = FindViewById<FrameLayout>(Resource.Id.fpagecontent);
            _llheadback = FindViewById<LinearLayout>(Resource.Id.llheadback);
            _imgtoolbarright = FindViewById<ImageView>(Resource.Id.imgtoolbarright);
            _imgtoolbarright_mask = FindViewById<ImageView>(Resource.Id.imgtoolbarright_mask);
            _rlright = FindViewById<RelativeLayout>(Resource.Id.rlright);
            _imgtoolbarleft = FindViewById<ImageView>(Resource.Id.imgtoolbarleft);
            _imgtoolbarleft_mask = FindViewById<ImageView>(Resource.Id.imgtoolbarleft_mask);
            _imgtoolbarleft2= FindViewById<ImageView>(Resource.Id.imgtoolbarleft2);
            _imgtoolbarleft_mask2 = FindViewById<ImageView>(Resource.Id.imgtoolbarleft_mask2);
            _rlleft = FindViewById<RelativeLayout>(Resource.Id.rlleft);
            _rlleft2 = FindViewById<RelativeLayout>(Resource.Id.rlleft2);
            _txttoolbarheadtitle = FindViewById<TextView>(Resource.Id.txttoolbarheadtitle);
            _rlleft.Click += _imgtoolbarleft_Click;
            _rlleft2.Click += _imgtoolbarleft2_Click;
             
            _rlright.Click += _rlright_Click;

            // Example: if getdpval returns 500 for 250 and 100 for 50, HeaderHeight is 500 and
            // MinHeaderTranslation is -400. The toolbar then fades in over the first 400 pixels of
            // scroll.
            HeaderHeight= Globalfunction.getdpval(250,this);
            MinHeaderTranslation = -HeaderHeight + Globalfunction.getdpval(50,this);
            MainScrollview = FindViewById<ScrollView>(Resource.Id.MainScrollview);
            
            
            _llchartshow.Click += _imgchartshow_Click;

            // The activity itself implements IOnScrollChangedListener, so OnScrollChanged runs on
            // every scroll of the main ScrollView.
            MainScrollview.ViewTreeObserver.AddOnScrollChangedListener(this);

            // Item ID sources are applied in order: the deep link id, then the itemid extra, then
            // a serialized item in seleteditem, which replaces the object entirely.
            // Convert.ToInt64 gives 0 for a null string and throws on non-numeric text.
            var uri = Intent.Data;
            if (uri != null)
            {
                var id = uri.GetQueryParameter("id");
                if (_currentitem == null)
                {
                    _currentitem = new tblItem();
                }
                _currentitem.ID = Convert.ToInt64(id);
            }
            if (Intent.HasExtra("itemid"))
            {
                var itemid = Intent.GetStringExtra("itemid");
                if (_currentitem == null)
                {
                    _currentitem = new tblItem();
                }
                _currentitem.ID = Convert.ToInt64(itemid);
            }
            if (Intent.HasExtra("seleteditem"))
            {
                var itemdata = Intent.GetStringExtra("seleteditem");
                _currentitem = JsonConvert.DeserializeObject<tblItem>(itemdata);              
            }
            // Both calls are async void and return at their first await, so the rest of this
            // method runs before the item and the alert state arrive.
            update_price_notification_status();
            loadmaindata();
            // Starts with a transparent toolbar and fully opaque icon masks, which matches scroll
            // position 0.
            UpdateItemsAlpha(0);
            _frtabs = FindViewById<FrameLayout>(Resource.Id.frtabs);
            // The tab strip layout is inflated twice. This copy scrolls with the content, and the
            // copy in frtabs_fix is the pinned one. Both copies share the same child IDs, which
            // settabvisible relies on.
            var view2 = this.LayoutInflater.Inflate(Resource.Layout.partitabs, _frtabs, true);

            var llpropertis = view2.FindViewById<LinearLayout>(Resource.Id.llpropertis);
            var lldashboard = view2.FindViewById<LinearLayout>(Resource.Id.lldashboard);
            var llcomment = view2.FindViewById<LinearLayout>(Resource.Id.llcomment);


            _frtabs_fix = FindViewById<FrameLayout>(Resource.Id.frtabs_fix);
            var view = this.LayoutInflater.Inflate(Resource.Layout.partitabs, _frtabs_fix, true);

            var llpropertis_fix = view.FindViewById<LinearLayout>(Resource.Id.llpropertis);
            var lldashboard_fix = view.FindViewById<LinearLayout>(Resource.Id.lldashboard);
            var llcomment_fix = view.FindViewById<LinearLayout>(Resource.Id.llcomment);

            // Each strip has its own underline indicator, and settabvisible moves both of them
            // together.
            _vselectoint = view2.FindViewById<View>(Resource.Id.vselectoint);
            _vselectoint_fix = view.FindViewById<View>(Resource.Id.vselectoint);
            llpropertis.Click += _llpropertis_Click;
            lldashboard.Click += _lldashboard_Click;
            llcomment.Click += _llcomment_Click;

            llpropertis_fix.Click += Llpropertis_fix_Click;
            lldashboard_fix.Click += Lldashboard_fix_Click;
            llcomment_fix.Click += Llcomment_fix_Click;

            // Shows the dashboard tab. The second call inflates and loads the properties tab
            // without attaching it, so its data is ready before it is first opened.
            tabactive("dashboard");
            tabactive("propertis", false);


            // The tutorial hint appears two seconds after the layout is built.
            new Handler().PostDelayed(showtutorial, 2000);
        }

        // Opens a dialog with a WebView that loads the main site's chart page, passing the item ID
        // as the id query parameter. JavaScript and DOM storage are enabled for that page. The
        // dialog's spinner is stored in the static field the web client uses.
        private void _imgchartshow_Click(object sender, EventArgs e)
        {
            var view = this.LayoutInflater.Inflate(Resource.Layout.partialdialogshowchart, null);
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetView(view);

            WebView webView1 = view.FindViewById<WebView>(Resource.Id.webView1);
            webView1.Settings.JavaScriptEnabled = true;
            webView1.Settings.DomStorageEnabled = true;
            webView1.LoadUrl(globalvar.mainsiteaddress + "chartshow.aspx?id="+_currentitem.ID.ToString());
            _loadingpbchart = view.FindViewById<ProgressBar>(Resource.Id.loadingpb);


            webView1.SetWebViewClient(new MyWebViewClient());
            builder.Show();
        }
        // Keeps all navigation inside the chart WebView and toggles the static _loadingpbchart
        // spinner around each page load.
        public class MyWebViewClient : WebViewClient
        {
            /// <summary>
            /// Loads every link in the same WebView; returning true tells the WebView the URL was
            /// handled here.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                view.LoadUrl(url);
                return true;
            }
            /// <summary>
            /// Shows the spinner whenever a page begins loading, including pages reached through
            /// links.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                _loadingpbchart.Visibility = ViewStates.Visible;
            }
            /// <summary>
            /// Hides the spinner when a page finishes loading.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                _loadingpbchart.Visibility = ViewStates.Gone;
            }
            /// <summary>
            /// Errors are only passed to the base handler; nothing is shown to the user here.
            /// </summary>
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);

            }

        }
        // Shows one hint per visit to this screen, driven by a counter in the Norrario
        // preferences. The first visit points at the share button, the second at the price alert
        // button, and later visits show nothing. The counter is committed before the hint is
        // shown. Any exception is swallowed, so a failed hint does not affect the screen.
        public void showtutorial()
        {
            try
            {
                ISharedPreferences mPrefs = GetSharedPreferences("Norrario", FileCreationMode.Private);
                var tutorialshowdetail = mPrefs.GetInt("tutorialshowdetail", 0);
                tutorialshowdetail = tutorialshowdetail + 1;
                mPrefs.Edit().PutInt("tutorialshowdetail", tutorialshowdetail).Commit();
                switch (tutorialshowdetail)
                {
                    case 1:
                        var _imgtoolbarleft2 = FindViewById<ImageView>(Resource.Id.imgtoolbarleft2);
                        Globalfunction.showtutorial(this, _imgtoolbarleft2, "اگه بخواین یه کالا رو به دوستاتون معرفی کنید از طریق تلگرام یا سایر پیامرسانها از این قسمت استفاده کنید",false);
                        break;
                    case 2:
                        var _imgtoolbarleft = FindViewById<ImageView>(Resource.Id.imgtoolbarleft);
                        Globalfunction.showtutorial(this, _imgtoolbarleft, "اگه دوست داشته باشین قیمت کالایی رو پیگیری کنین از این قسمت استفاده کنین",false);
                        break;
                }
                
            }
            catch { }
        }

        // Fetches the item's categories and shows them as a horizontal breadcrumb. When the screen
        // was not started from main, a root entry with ID 0 and fatherid 0 is appended. The layout
        // manager uses reverseLayout true, so the list runs from the end edge. A failed request
        // leaves the breadcrumb empty.
        private async void loadbreadcrump()
        {
            try
            {
                var lstcategory = await DownloadData.selectallitemcat(_currentitem.ID);
                if (!globalvar.startfrommain)
                {
                    var maincategory = new tblCategory();
                    maincategory.fatherid = 0;
                    maincategory.findstr = "";
                    maincategory.ID = 0;
                    maincategory.islast = false;
                    maincategory.title = "صفحه اصلی";
                    lstcategory.Add(maincategory);
                }
                var catadaptor = new catadaptorrc(this, lstcategory, 3, "");
                _rcBreadCrumb.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, true));
                _rcBreadCrumb.SetAdapter(catadaptor);
            }
            catch { }
        }

        // The right toolbar button closes this screen directly, skipping the redirect to
        // mainactivity in OnBackPressed.
        private void _rlright_Click(object sender, EventArgs e)
        {
            this.Finish();
        }

        // The left toolbar button toggles the price alert for this item, which may send guests to
        // login first.
        private void _imgtoolbarleft_Click(object sender, EventArgs e)
        {
            change_price_notification_status();
        }
        // Shares a site link whose path embeds the item ID through Globalfunction.Base64EncodeURL,
        // with the item title in the message. It then records a share event in Firebase analytics.
        private void _imgtoolbarleft2_Click(object sender, EventArgs e)
        {
            Globalfunction.share(globalvar.mainsiteaddress + "erd/e." + Globalfunction.Base64EncodeURL(_currentitem.ID.ToString()) + "/", "فروشندگان و قیمت " + _currentitem.Title, this);

            firebaseanalythiccls.uploadanalythicdata(this, _currentitem.ID.ToString(), _currentitem.Title,
                "", "", "share");
        }

        // Highlights the chosen tab in both strips. Each underline is resized to the tab's width
        // and a getdpval(3) height, then slid from its current X to the tab's Left over 200 ms.
        // All tab titles are reset to black before the selected one turns blue. The same ID is
        // looked up in both strips, so this works whichever strip raised the click.
        private void settabvisible(LinearLayout selectedll)
        {

            // A single LayoutParams instance is given to both indicators, so the two always have
            // the same size.
            FrameLayout.LayoutParams imgParams = new FrameLayout.LayoutParams(selectedll.Width,
                Globalfunction.getdpval(3, this)
                );
            _vselectoint.LayoutParameters = imgParams;
            _vselectoint_fix.LayoutParameters = imgParams;

            var ani = ValueAnimator.OfInt((int)_vselectoint.TranslationX, selectedll.Left);
            ani.SetDuration(200);
            ani.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                _vselectoint.TranslationX = (int)e.Animation.AnimatedValue;
                _vselectoint_fix.TranslationX = (int)e.Animation.AnimatedValue;
            };
            ani.Start();


            var llnotfix = _frtabs_fix.FindViewById<LinearLayout>(selectedll.Id);
            var llfix = _frtabs.FindViewById<LinearLayout>(selectedll.Id);
            var parentnotfix = (LinearLayout)llnotfix.Parent;
            var parentfix = (LinearLayout)llfix.Parent;

            // Assumes both strips have the same children in the same order, each with a txttitle.
            // That holds because both come from the partitabs layout.
            for (int i = 0; i < parentfix.ChildCount; i++)
            {
                var txt = parentfix.GetChildAt(i).FindViewById<TextView>(Resource.Id.txttitle);
                txt.SetTextColor(Color.Black);
                var txt2 = parentnotfix.GetChildAt(i).FindViewById<TextView>(Resource.Id.txttitle);
                txt2.SetTextColor(Color.Black);

            }
            var selectedtext = llfix.FindViewById<TextView>(Resource.Id.txttitle);

            selectedtext.SetTextColor(Color.Blue);

            var selectedtext2 = llnotfix.FindViewById<TextView>(Resource.Id.txttitle);

            selectedtext2.SetTextColor(Color.Blue);
        }
        // Tabs in the pinned strip also scroll the page to the threshold where the pinned strip
        // takes over. The new tab's content therefore starts just under the strip rather than at
        // the old scroll depth.
        private void Llcomment_fix_Click(object sender, EventArgs e)
        {

            tabactive("comment");
            settabvisible((LinearLayout)sender);
            MainScrollview.ScrollTo(0, -MinHeaderTranslation + cvtitleheight);
        }

        // Same as the pinned comment tab, but for the dashboard: switch, highlight, then scroll to
        // the pinned-strip threshold.
        private void Lldashboard_fix_Click(object sender, EventArgs e)
        {

            tabactive("dashboard");
            settabvisible((LinearLayout)sender);
            MainScrollview.ScrollTo(0, -MinHeaderTranslation + cvtitleheight);

        }

        // Same as the other pinned tabs, for the properties tab.
        private void Llpropertis_fix_Click(object sender, EventArgs e)
        {


            tabactive("propertis");
            settabvisible((LinearLayout)sender);
            MainScrollview.ScrollTo(0, -MinHeaderTranslation + cvtitleheight);

        }

        // Tabs in the scrolling strip switch content without changing the scroll position.
        private void _llcomment_Click(object sender, EventArgs e)
        {
            tabactive("comment");
            settabvisible((LinearLayout)sender);
        }

        private void _lldashboard_Click(object sender, EventArgs e)
        {


            tabactive("dashboard");
            settabvisible((LinearLayout)sender);
        }

        private void _llpropertis_Click(object sender, EventArgs e)
        {





            tabactive("propertis");
            settabvisible((LinearLayout)sender);
        }
        // Swaps the content frame to the named tab. Each tab view is inflated once and cached in
        // its field. On that first inflation, binddynamicviewtoobjects rebinds views, the tab's
        // loaders start, and its click handlers are attached, so handlers are never added twice.
        // With showtab false the frame is left untouched and the tab is only prepared. Unknown
        // names do nothing.
        private void tabactive(string tabname, bool showtab = true)
        {
            if (tabname == "dashboard")
            {
                if (showtab)
                {
                    // Removing all views first keeps exactly one tab view in the frame. Adding a
                    // cached view that still had a parent would throw.
                    _fpagecontent.RemoveAllViews();
                }
                if (viewdashboard == null)
                {
                    viewdashboard = this.LayoutInflater.Inflate(Resource.Layout.partitabdashboard, null);
                    // Binding must come before the loaders, because they write into the fields it
                    // sets.
                    binddynamicviewtoobjects();
                    loadshop();
                    loadniaz();
                    loadsimilar();
                    loadbreadcrump();
                    _llshowallshop.Click += _llshowallshop_Click;
                }
                if (showtab)
                {
                    _fpagecontent.AddView(viewdashboard);
                }
                return;
            }
            if (tabname == "propertis")
            {
                if (showtab)
                {
                    _fpagecontent.RemoveAllViews();
                }
                if (viewpropertis == null)
                {
                    viewpropertis = this.LayoutInflater.Inflate(Resource.Layout.partitabpropertis, null);
                    binddynamicviewtoobjects();
                    loadproperties();
                    _llshowallpropertis.Click += _llshowallpropertis_Click;
                    _llshowallnews.Click += _llshowallnews_Click;
                }
                if (showtab)
                {
                    _fpagecontent.AddView(viewpropertis);
                }
                return;
            }
            if (tabname == "comment")
            {
                if (showtab)
                {
                    _fpagecontent.RemoveAllViews();
                }
                if (viewcomments == null)
                {
                    viewcomments = this.LayoutInflater.Inflate(Resource.Layout.partitabcomment, null);
                    binddynamicviewtoobjects();
                    loadcomment();
                    _llshowallcomment.Click += _llshowallcomment_Click;
                    _cvnewcomment.Click += Cvnewcomment_Click;
                }
                if (showtab)
                {
                    _fpagecontent.AddView(viewcomments);
                }
                return;
            }

        }

        // Opens the list screen with the current comments as JSON, the item title and the item ID.
        // Request code 10 makes OnActivityResult reload the comments when that screen returns Ok.
        private void _llshowallcomment_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(showallactivity));

            var data = JsonConvert.SerializeObject(_lsttblcomment);
            intent.PutExtra("itemcomments", data);
            intent.PutExtra("maintitle", "نظرات " + _currentitem.Title);
            intent.PutExtra("itemid", _currentitem.ID);
            StartActivityForResult(intent, 10);
        }

        // Only request code 10 is handled. After a successful return from the comments list,
        // comments are fetched again with the same arguments loadcomment uses and pushed into the
        // existing adapter, and the page scrolls to the top. Errors are swallowed, so the old list
        // stays.
        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == 10)
            {
                if (resultCode == Result.Ok)
                {
                    try
                    {
                        _lsttblcomment = await DownloadData.SelectAllItemComment(_currentitem.ID, 10, 0);
                        _itemcommentsadaptor._lsTblcomments = _lsttblcomment;
                        _itemcommentsadaptor.NotifyDataSetChanged();
                        MainScrollview.ScrollTo(0, 0);

                    }
                    catch { }
                }
            }
        }

        // Posting needs a signed-in user; a missing user or a non-positive id goes to login with
        // request code 20. Otherwise a dialog collects the text. _EditTextcomment is bound before
        // the dialog is shown so that submitcomment can read it when the confirm button is
        // pressed. Cancel does nothing.
        private void Cvnewcomment_Click(object sender, EventArgs e)
        {
            var _cuser = globalvar.currentuser(this);
            if (_cuser == null || _cuser.id <= 0)
            {
                Intent intent = new Intent(this, typeof(login));
                StartActivityForResult(intent, 20);
            }
            else
            {
                var view = this.LayoutInflater.Inflate(Resource.Layout.partialdilogsubmitcomment, null);
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("ثبت نظر");
                builder.SetView(view);
                builder.SetPositiveButton("تایید", (c, ev) =>
                {
                    submitcomment();
                });
                builder.SetNegativeButton("انصراف", (c, ev) =>
                {
                });

                _EditTextcomment = view.FindViewById<EditText>(Resource.Id.EditTextcomment);

                builder.Show();
            }

        }

        // Sends the comment with the user's id and pass. Only the exact reply ok counts as success
        // and reloads the comments. Any other reply, or an exception, shows the same error toast.
        private async void submitcomment()
        {
            try
            {
                var _cuser = globalvar.currentuser(this);
                var s = await DownloadData.Newcomment(_currentitem.ID, _cuser.id, _cuser.pass, _EditTextcomment.Text);
                if (s != "ok")
                {
                    Toast.MakeText(this, "خطا در ثبت اطلاعات", ToastLength.Short).Show();
                }
                else if (s == "ok")
                {
                    loadcomment();
                }
            }
            catch (Exception)
            {
                Toast.MakeText(this, "خطا در ثبت اطلاعات", ToastLength.Short).Show();
            }
        }
        // Opens the list screen with every fetched news item as JSON and a title built from the
        // item title.
        private void _llshowallnews_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(showallactivity));

            var data = JsonConvert.SerializeObject(_lstbloutnews);
            intent.PutExtra("itemoutnews", data);
            intent.PutExtra("maintitle", "اخبار " + _currentitem.Title);
            StartActivity(intent);

        }

        // Opens the list screen with the full property list, not only the ungrouped ones shown in
        // the tab.
        private void _llshowallpropertis_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(showallactivity));

            var data = JsonConvert.SerializeObject(_lsTblitempropertiesMain);
            intent.PutExtra("itemperopeties", data);
            intent.PutExtra("maintitle", "مشخصات " + _currentitem.Title);
            StartActivity(intent);

        }

        // Refreshes the fields for every tab view inflated so far, each from its own view, so
        // fields of tabs created earlier are found again each time. The breadcrumb views are
        // looked up in the activity layout rather than in the dashboard view, but only once the
        // dashboard exists.
        private void binddynamicviewtoobjects()
        {
            if (viewdashboard != null)
            {
                _txtshopstitle = viewdashboard.FindViewById<TextView>(Resource.Id.txtshopstitle);
                _cvshops = viewdashboard.FindViewById<CardView>(Resource.Id.cvshops);
                _rcshops = viewdashboard.FindViewById<RecyclerView>(Resource.Id.rcshops);
                _txtniaztitle = viewdashboard.FindViewById<TextView>(Resource.Id.txtniaztitle);
                _llniaz = viewdashboard.FindViewById<LinearLayout>(Resource.Id.llniaz);
                _rcniaz = viewdashboard.FindViewById<RecyclerView>(Resource.Id.rcniaz);
                _txtniaztitle2 = viewdashboard.FindViewById<TextView>(Resource.Id.txtniaztitle2);
                _llniaz2 = viewdashboard.FindViewById<LinearLayout>(Resource.Id.llniaz2);
                _rcniaz2 = viewdashboard.FindViewById<RecyclerView>(Resource.Id.rcniaz2);
                _rcsimilar = viewdashboard.FindViewById<RecyclerView>(Resource.Id.rcsimilar);
                _llsimilar = viewdashboard.FindViewById<LinearLayout>(Resource.Id.llsimilar);
                _llshowallshop = viewdashboard.FindViewById<LinearLayout>(Resource.Id.llshowallshop);

                _llBreadCrumb = FindViewById<LinearLayout>(Resource.Id.llBreadCrumb);
                _rcBreadCrumb = FindViewById<RecyclerView>(Resource.Id.rcBreadCrumb);
            }
            if (viewpropertis != null)
            {
                _rcproperties = viewpropertis.FindViewById<RecyclerView>(Resource.Id.rcproperties);
                _rcpoutnews = viewpropertis.FindViewById<RecyclerView>(Resource.Id.rcpoutnews);
                _cvpropertis = viewpropertis.FindViewById<CardView>(Resource.Id.cvpropertis);
                _cvnews = viewpropertis.FindViewById<CardView>(Resource.Id.cvnews);
                _txtnoitempropertis = viewpropertis.FindViewById<TextView>(Resource.Id.txtnoitempropertis);
                _llshowallnews = viewpropertis.FindViewById<LinearLayout>(Resource.Id.llshowallnews);
                _llshowallpropertis = viewpropertis.FindViewById<LinearLayout>(Resource.Id.llshowallpropertis);
            }
            if (viewcomments != null)
            {
                _rcpcomment = viewcomments.FindViewById<RecyclerView>(Resource.Id.rcpcomment);
                _txtnoitemcomments = viewcomments.FindViewById<TextView>(Resource.Id.txtnoitemcomments);
                _cvshowallcomment = viewcomments.FindViewById<CardView>(Resource.Id.cvshowallcomment);
                _cvnewcomment = viewcomments.FindViewById<CardView>(Resource.Id.cvnewcomment);
                _llshowallcomment = viewcomments.FindViewById<LinearLayout>(Resource.Id.llshowallcomment);
            }
        }

        // Opens the list screen with every fetched shop offer, while the dashboard itself shows at
        // most three.
        private void _llshowallshop_Click(object sender, EventArgs e)
        {

            Intent intent = new Intent(this, typeof(showallactivity));

            var data = JsonConvert.SerializeObject(_lsttblshopproduct);
            intent.PutExtra("shopproductitems", data);
            intent.PutExtra("itemid", _currentitem.ID);
            intent.PutExtra("maintitle", "فروشندگان " + _currentitem.Title);

            StartActivity(intent);
        }


        // Loads the comments tab by requesting comments with the arguments 10 and 0. If the
        // request throws, the field keeps whatever list it held before. The shared spinner is
        // hidden afterwards, and the empty label is shown only when no comments are available.
        private async void loadcomment()
        {
            _loadingpb.Visibility = ViewStates.Visible;
            bool hascontent = false;
            try
            {
                _lsttblcomment = await DownloadData.SelectAllItemComment(_currentitem.ID, 10, 0);
            }
            catch
            {

            }
            if (_lsttblcomment != null && _lsttblcomment.Count > 0)
            {
                hascontent = true;
                // Show-all is only ever made visible here; with 5 or fewer comments it keeps its
                // layout visibility. Example: 8 comments show all 8 rows plus show-all.
                if (_lsttblcomment.Count > 5)
                {
                    _llshowallcomment.Visibility = ViewStates.Visible;
                }
                _itemcommentsadaptor = new itemcommentadaptorRC(this, _lsttblcomment.Take(10).ToList());
                _rcpcomment.SetLayoutManager(new LinearLayoutManager(this));
                _rcpcomment.SetAdapter(_itemcommentsadaptor);
                _rcpcomment.Visibility = ViewStates.Visible;
            }
            else
            {
                _rcpcomment.Visibility = ViewStates.Gone;
            }
            _loadingpb.Visibility = ViewStates.Gone;

            if (!hascontent)
            {
                _txtnoitemcomments.Visibility = ViewStates.Visible;
            }
            else
            {
                _txtnoitemcomments.Visibility = ViewStates.Gone;
            }
        }

        // Fills the properties tab from two sequential requests: item properties, then outside
        // news. Each card is shown only when its list is non-empty. The no-content label appears
        // only when both lists are empty.
        private async void loadproperties()
        {
            _loadingpb.Visibility = ViewStates.Visible;
            bool hascontent = false;
            try
            {
                _lsTblitempropertiesMain = await DownloadData.SelectAllItemProperties(_currentitem.ID);
            }
            catch
            {

            }
            if (_lsTblitempropertiesMain != null && _lsTblitempropertiesMain.Count > 0)
            {
                hascontent = true;
                // Only properties whose grouptitle is an empty string are shown, at most 10, but
                // show-all is hidden based on the total count. Example: 25 properties with 4
                // ungrouped show 4 rows and keep show-all; 8 properties in total hide it.
                var shortpropertishow = _lsTblitempropertiesMain.Where(f => f.grouptitle == "").Take(10)
                    .ToList();
                if (_lsTblitempropertiesMain.Count <= 10)
                {
                    _llshowallpropertis.Visibility = ViewStates.Gone;
                }

                var itempropertiesadaptor = new itempropertiesadapterRC(this, shortpropertishow);
                _rcproperties.SetLayoutManager(new LinearLayoutManager(this));
                _rcproperties.SetAdapter(itempropertiesadaptor);

                _cvpropertis.Visibility = ViewStates.Visible;
            }
            else
            {
                _cvpropertis.Visibility = ViewStates.Gone;
            }

            try
            {
                _lstbloutnews = await DownloadData.selectallitemoutnews(_currentitem.ID);
            }
            catch
            {

            }
            if (_lstbloutnews != null && _lstbloutnews.Count > 0)
            {
                hascontent = true;
                if (_lstbloutnews.Count <= 3)
                {
                    _llshowallnews.Visibility = ViewStates.Gone;
                }
                // At most 3 news items are shown, and show-all is hidden when there are 3 or
                // fewer. Example: 5 items show the first 3 plus show-all.
                var outnewsadaptor = new outnewsadapterRC(this, _lstbloutnews.Take(3).ToList());
                _rcpoutnews.SetLayoutManager(new LinearLayoutManager(this));
                _rcpoutnews.SetAdapter(outnewsadaptor);
                _cvnews.Visibility = ViewStates.Visible;
            }
            else
            {
                _cvnews.Visibility = ViewStates.Gone;
            }
            _loadingpb.Visibility = ViewStates.Gone;
            if (!hascontent)
            {
                _txtnoitempropertis.Visibility = ViewStates.Visible;
            }
        }



        // Loads shop offers for the dashboard. The title shows the total count in Persian digits,
        // and the list shows the first 3. Show-all appears only when more than 3 exist: 7 offers
        // show count 7, three rows and show-all. An empty result, or no list at all, hides the
        // shops card.
        private async void loadshop()
        {
            try
            {
                _loadingpb.Visibility = ViewStates.Visible;
                _lsttblshopproduct = await DownloadData.SelectAllItemShop(_currentitem.ID);
                _loadingpb.Visibility = ViewStates.Gone;
            }
            catch
            {
                _loadingpb.Visibility = ViewStates.Gone;
            }

            if (_lsttblshopproduct != null && _lsttblshopproduct.Count > 0)
            {
                _txtshopstitle.Text = string.Format("فروشندگان ({0})", Globalfunction.PersianDigit(_lsttblshopproduct.Count.ToString()));

                var adaptor = new shopproductadapterRC(_lsttblshopproduct.Take(3).ToList(), _currentitem.ID, this);

                _rcshops.SetLayoutManager(new LinearLayoutManager(this));
                _rcshops.SetAdapter(adaptor);
                if (_lsttblshopproduct.Count <= 3)
                {
                    _llshowallshop.Visibility = ViewStates.Gone;
                }
                else
                {
                    _llshowallshop.Visibility = ViewStates.Visible;
                }
                _cvshops.Visibility = ViewStates.Visible;

            }
            else
            {
                _cvshops.Visibility = ViewStates.Gone;
            }
        }
        // Shows up to two ad groups from the result. Each group puts its niazsite in the title and
        // its niazlist in a reversed horizontal list, and any further groups are ignored. An empty
        // or failed result hides both sections. With a single group, the second section keeps the
        // visibility set by the layout.
        private async void loadniaz()
        {
            List<tblniazimportant> lsttblniazimportant = null;
            try
            {
                lsttblniazimportant = await DownloadData.SelectAllniazitem(_currentitem.ID);

            }
            catch
            {

            }

            if (lsttblniazimportant == null || lsttblniazimportant.Count == 0)
            {
                _llniaz.Visibility = ViewStates.Gone;
                _llniaz2.Visibility = ViewStates.Gone;
                return;
            }
            _txtniaztitle.Text = "آگهی های " + lsttblniazimportant[0].niazsite;
            var niazadaptor = new niazadaptorrc(this, lsttblniazimportant[0].niazlist);
            _rcniaz.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, true));

            _rcniaz.SetAdapter(niazadaptor);
            _llniaz.Visibility = ViewStates.Visible;

            if (lsttblniazimportant.Count > 1)
            {

                _txtniaztitle2.Text = "آگهی های " + lsttblniazimportant[1].niazsite;
                var niazadaptor2 = new niazadaptorrc(this, lsttblniazimportant[1].niazlist);
                _rcniaz2.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, true));

                _rcniaz2.SetAdapter(niazadaptor2);
                _llniaz2.Visibility = ViewStates.Visible;
            }

        }
        
        // Shows similar items in a reversed horizontal list, or hides the section when none come
        // back or the request fails.
        private async void loadsimilar()
        {
            List<tblItem> lstsimilaritem = null;
            try
            {
                lstsimilaritem = await DownloadData.SelectAllsimilaritem(_currentitem.ID);
            }
            catch { }

            if (lstsimilaritem == null || lstsimilaritem.Count == 0)
            {
                _llsimilar.Visibility = ViewStates.Gone;
                return;
            }
            var similarpadaptor = new ListAdapterRC(this, lstsimilaritem, 2, 2.2);
            _rcsimilar.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, true));
            _rcsimilar.SetAdapter(similarpadaptor);
            _llsimilar.Visibility = ViewStates.Visible;

        }
        // Renders the header in two passes. It first shows whatever title data came with the
        // intent. It then replaces _currentitem with the record from DownloadData.SelectItem and
        // logs the view to Google Analytics and Firebase. If that fetch fails, the error is logged
        // and the item from the intent is used from then on.
        private async void loadmaindata()
        {

            if (_currentitem.Title != null)
            {
                _txttitle.Text = _currentitem.Title;
            }
            else
            {
                _txttitle.Text = "";
            }

            if (_currentitem.Title2 != null)
            {
                _txttitle2.Text = _currentitem.Title2;
            }
            else
            {
                _txttitle2.Visibility = ViewStates.Gone;
            }
            // The toolbar title is a shortened form of the item title, with 35 passed as the limit
            // argument.
            _txttoolbarheadtitle.Text =Globalfunction.Summary(_currentitem.Title,35,true);

            
            try
            {
                // From this point _currentitem is the fetched object, which later handlers such as
                // sharing and the gallery read.
                _currentitem = await DownloadData.SelectItem(_currentitem.ID, this);
                DownloadData.submitgoogleanalythicview("detailpage id:" + _currentitem.ID.ToString() + ",title: " + _currentitem.Title, this);
                firebaseanalythiccls.uploadanalythicdata(this, _currentitem.ID.ToString(), _currentitem.Title,"", "", "viewitem");

            }
            catch (System.Exception se)
            {
                DownloadData.submitgoogleanalythicerror("error in load item detail itemid=" + _currentitem.ID.ToString() + " erro:" + se.Message, true, this);
            }
            // Title2 is shown again if the fetched item has one, undoing the hide from the first
            // pass.
            if (_currentitem.Title2 != null)
            {
                _txttitle2.Text = _currentitem.Title2;
                _txttitle2.Visibility = ViewStates.Visible;
            }
            // The title is filled from the fetched item only when the intent provided none, so a
            // title passed in is kept.
            if (_txttitle.Text == "")
            {
                _txttitle.Text = _currentitem.Title;
            }
            // An item without thumbnails falls back to its imgurl, or to a fixed placeholder
            // string when imgurl is null, so the slider normally has one page.
            if (_currentitem.Thumblist == null)
            {
                _currentitem.Thumblist = new List<string>();
            }
            if (_currentitem.Thumblist.Count == 0)
            {
                if (_currentitem.imgurl != null)
                {
                    _currentitem.Thumblist.Insert(0, _currentitem.imgurl);
                }
                else
                {
                    _currentitem.Thumblist.Insert(0, "nipic");
                }
            }
            // Blank and whitespace-only entries are dropped after the fallback. A blank imgurl
            // therefore still leaves an empty list, and the slider card is hidden below.
            _currentitem.Thumblist = _currentitem.Thumblist.Where(s => s.Trim() != "").ToList();

            // Prices are divided by 10, formatted with thousands separators and converted to
            // Persian digits before the unit text is appended. Example: minprice 1,250,000 becomes
            // 125,000.
            var min = string.Format( "{0} تومان" , Globalfunction.PersianDigit((_currentitem.minprice / 10).ToString("#,##0")));
            var max = string.Format("{0} تومان", Globalfunction.PersianDigit((_currentitem.maxprice / 10).ToString("#,##0")));
            // Three cases follow. With offers, a min different from max shows a range, and equal
            // values show a single price. Otherwise the item is marked unavailable, and a positive
            // max price is shown in gray as the last price. Example: min 500,000 and max 800,000
            // with 2 offers show both formatted values with the separator.
            if (_currentitem.minprice > 0 && _currentitem.minprice != _currentitem.maxprice && _currentitem.offercount > 0)
            {
                _txtpricefrom.Text = min;
                _txtpriceto.Text = max;
                _txtpricestopto.Visibility = ViewStates.Visible;
            }
            else if (_currentitem.minprice > 0 && _currentitem.minprice == _currentitem.maxprice && _currentitem.offercount > 0)
            {
                _txtpricefrom.Text = min;
                _txtpricestopto.Visibility = ViewStates.Gone;
            }
            else
            {
                _txtpricefrom.Visibility = ViewStates.Gone;
                _txtgheymattitle.Text = "موجود نمی باشد";
                _txtgheymattitle.Visibility = ViewStates.Visible;
                if (_currentitem.maxprice > 0)
                {
                    _txtpricefrom.Text = " آخرین قیمت:";
                    _txtpriceto.Text = max;
                    _txtpriceto.SetTextColor(Color.Gray);
                    _txtpriceto.Visibility = ViewStates.Visible;
                }
                else
                {
                    _txtpriceto.Visibility = ViewStates.Gone;
                }
            }
            _llprice.Visibility = ViewStates.Visible;

            if (_currentitem.Thumblist.Count > 0)
            {
                // The slider gets at most the first 10 images, while the gallery opened on click
                // receives the full list.
                _viewpageradaptor = new viewpageradaptorsimple(
                 this, _currentitem.Thumblist.Take(10).ToList(), false);
                _viewpageradaptor.isclick += _viewpageradaptor_isclick;
                _vpmainslider.Adapter = _viewpageradaptor;
                _vpmainslider.PageScrolled += _vpmainslider_PageScrolled;

                LinearLayout.LayoutParams dotsize = new LinearLayout.LayoutParams(
                    Globalfunction.getdpval(6,this),
                    Globalfunction.getdpval(6, this)
                    );
                dotsize.SetMargins(Globalfunction.getdpval(4,this), 0, Globalfunction.getdpval(4, this), 0);

                // Dots are created only when there is more than one page, one per page, all
                // starting in the disabled colour. A single image hides the dot row.
                if (_viewpageradaptor.Count > 1)
                {
                    for (int i = 0; i < _viewpageradaptor.Count; i++)
                    {
                        var ib = new ImageButton(this);
                        ib.SetBackgroundResource(Resource.Color.itemdotdisable);
                        ib.LayoutParameters = dotsize;
                        _lldots.AddView(ib);
                        _lstimgdots.Add(ib);
                    }
                }
                else
                {
                    _lldots.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _cvslider.Visibility = ViewStates.Gone;
            }

        }

        // Stores the page reported by the scroll event and repaints the dots so that only the dot
        // at that position uses the enabled colour. The count check skips single-image items,
        // which have no dots.
        private void _vpmainslider_PageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
        {
            _selectedimg = e.Position;
            if (_lstimgdots.Count > 0)
            {
                foreach (var item in _lstimgdots)
                {

                    item.SetBackgroundResource(Resource.Color.itemdotdisable);
                }
                _lstimgdots[e.Position].SetBackgroundResource(Resource.Color.itemdotenable);
            }
        }

        // Opens the gallery with every thumbnail URL as JSON and the index from the adapter's
        // click event, using a fade transition.
        private void _viewpageradaptor_isclick(object sender, int e)
        {
            var data = JsonConvert.SerializeObject(_currentitem.Thumblist);

            Intent intent = new Intent(this, typeof(galaryactivityv));
            intent.PutExtra("itemgalary", data);
            intent.PutExtra("selected", e);
            StartActivity(intent);
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }

        // Puts a footerfrahment built with the argument 2 into the footerholder container; any
        // failure is swallowed.
        private void foothertoolbar()
        {

            try
            {
                var fragmentTransaction = FragmentManager.BeginTransaction();
                var firstFragment = new footerfrahment(this, 2);
                fragmentTransaction.Replace(Resource.Id.footerholder, firstFragment);
                fragmentTransaction.Commit();
            }
            catch (Exception)
            {

            }
        }


        // Toggles the price alert, sending guests to login with request code 20. For signed-in
        // users the flag and icon flip at once, before the server call. If the call throws, both
        // are flipped back, so a failed request leaves the icon as it was.
        private async void change_price_notification_status()
        {
            var _cuser = globalvar.currentuser(this);
            if (_cuser == null || _cuser.id <= 0)
            {

                Intent intent = new Intent(this, typeof(login));
                StartActivityForResult(intent, 20);
            }
            else
            {
                _pricenotificationstatus = !_pricenotificationstatus;
                update_reminder_icon();
                try
                {
                    await DownloadData.changepricenotification(_cuser.email, _cuser.id, _cuser.pass, _currentitem.ID);
                }
                catch
                {
                    _pricenotificationstatus = !_pricenotificationstatus;
                    update_reminder_icon();
                }



            }
        }
        // Reads from the server whether the signed-in user has an alert on this item and refreshes
        // the icon. Guests return early without touching the icon. A failed request keeps the
        // current flag but still refreshes the icon.
        private async void update_price_notification_status()
        {
            var _cuser = globalvar.currentuser(this);
            if (_cuser == null || _cuser.id <= 0)
            {
                return;
            }
            else
            {
                try
                {
                    _pricenotificationstatus = await DownloadData.checkitemuser(_cuser.email, _cuser.id, _cuser.pass, _currentitem.ID);
                }
                catch { }
                update_reminder_icon();

            }
        }
        // Picks the enabled or disabled alert drawable for both the icon and its mask, so the pair
        // stays matched for the cross-fade in UpdateItemsAlpha.
        private void update_reminder_icon()
        {
            try
            {
                if (_pricenotificationstatus)
                {
                    _imgtoolbarleft.SetImageResource(Resource.Drawable.alerticon_enable);
                    _imgtoolbarleft_mask.SetImageResource(Resource.Drawable.alerticon_enable_mask);
                }
                else
                {
                    _imgtoolbarleft.SetImageResource(Resource.Drawable.alertioconcisable);
                    _imgtoolbarleft_mask.SetImageResource(Resource.Drawable.alertioconcisable_mask);
                }
            }
            catch { }
        }

        // Fades the toolbar in with the scroll offset. At 0 the header background, title and icons
        // are invisible and the masks are fully opaque; at 1 the reverse holds. Each icon and its
        // mask always add up to alpha 1: 0.25 gives icons 0.25 and masks 0.75.
        private void UpdateItemsAlpha(float offset)
        {
            _llheadback.Alpha = offset;
            _txttoolbarheadtitle.Alpha = offset;
            
            _imgtoolbarright.Alpha = offset;
            _imgtoolbarright_mask.Alpha = (1 - offset);

            _imgtoolbarleft.Alpha = offset;
            _imgtoolbarleft_mask.Alpha = (1 - offset);

            _imgtoolbarleft2.Alpha= offset;
            _imgtoolbarleft_mask2.Alpha = (1 - offset);

        }
        // Swaps the scrolling tab strip for the pinned one once scrollY passes
        // -MinHeaderTranslation plus the title card height, and swaps back below it. Example:
        // MinHeaderTranslation -400 and a 120 card give a threshold of 520. At exactly 520 neither
        // branch runs, so the current strip stays. The visibility checks skip redundant changes on
        // each scroll event.
        private void UpdateTabHead(int scrollY)
        {
            if (cvtitleheight == 0)
            {
                cvtitleheight = _cvtitle.Height;
            }
            if (scrollY > -MinHeaderTranslation + cvtitleheight)
            {
                if (_frtabs_fix.Visibility == ViewStates.Gone)
                {
                    _frtabs_fix.Visibility = ViewStates.Visible;
                    _frtabs.Visibility = ViewStates.Gone;
                }
            }
            else if (scrollY < -MinHeaderTranslation + cvtitleheight)
            {
                if (_frtabs_fix.Visibility == ViewStates.Visible)
                {
                    _frtabs_fix.Visibility = ViewStates.Gone;
                    _frtabs.Visibility = ViewStates.Visible;
                }
            }
        }

        // Runs on every scroll of the main ScrollView. Negative scroll values are clamped to 0
        // before the tab swap and the toolbar fade are updated.
        public void OnScrollChanged()
        {
            int scrollX = MainScrollview.ScrollX;
            int scrollY = MainScrollview.ScrollY;
            if (scrollY < 0)
            {
                scrollY = 0;
            }

            // Calculate our offset from the original position
            var offset = 1f - Java.Lang.Math.Max(((float)(-MinHeaderTranslation - scrollY) / -MinHeaderTranslation), 0f);

            // The offset grows linearly from 0 at scrollY 0 to 1 once scrollY reaches
            // -MinHeaderTranslation. With -400, scrollY 100 gives 1 - 300/400 = 0.25. At scrollY
            // 500 the ratio turns negative, Max clamps it to 0, and the offset is 1.
            UpdateTabHead(scrollY);
            UpdateItemsAlpha(offset);

        }
    }
}
