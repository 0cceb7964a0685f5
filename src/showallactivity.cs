/*
 * Shows one of four lists in a single RecyclerView: shop offers, item properties, outside news, or
 * comments. Each list arrives as a JSON intent extra, and the extra that is present picks the
 * mode. In comment mode, more pages are fetched from the server when the adapter reports it is
 * near the end, and a signed-in user can post a comment, which reloads the list from the first
 * page. In shop mode, sort tabs reorder the shared product list and hand the new list to the
 * adapter. The same source also holds the header toolbar fragment and several adapters and view
 * holders that other screens use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace brasaren
{
    /// <summary>
    /// Portrait-only screen. The extras it reads are "shopproductitems", "itemperopeties",
    /// "itemoutnews" and "itemcomments", plus "maintitle" and "itemid".
    /// </summary>
    [Activity(Label = "showall", Theme = "@style/MyTheme",ScreenOrientation =ScreenOrientation.Portrait)]
    public class showallactivity : Activity
    {
        /// <summary>
        /// Header title, cut by Globalfunction.Summary to the 30-character form passed to it. The
        /// toolbar fragment receives this value when it is built.
        /// </summary>
        string _maintitle;
        /// <summary>
        /// Current shop order. Each sort click replaces this with a newly sorted list, and the
        /// adapter's list is then pointed at it.
        /// </summary>
        List<tblshopproduct> _lsttblshopproduct;
        List<tblitemproperties> _lsttblitemproperties;
        /// <summary>
        /// Only one of these mode flags is set per launch, matching the first intent extra found in
        /// OnCreate.
        /// </summary>
        bool _isshopproduct;
        bool _isproperties;

        RecyclerView _rclist;
        shopproductadapterRC _productShopAdaptorRC;

        bool _isoutnews;
        List<tbloutnews> _lsttbloutnews;

        List<tblcomment> _lstcomments;
        bool _iscomment;
        itemcommentadaptorRC _itemcommentadaptor;
        /// <summary>
        /// Last comment page that was asked for. updatecomment raises it before each fetch and
        /// lowers it again when the fetch returns nothing.
        /// </summary>
        int _commentpnum = 0;

        /// <summary>
        /// Item the comments or shop offers belong to. It defaults to 0 when the "itemid" extra is
        /// missing.
        /// </summary>
        long _currentitemid;
        /// <summary>
        /// Text box of the comment dialog currently open. It is stored so submitcomment can read it
        /// after the dialog's confirm button runs.
        /// </summary>
        EditText _EditTextcomment;

        protected override void AttachBaseContext(Context newBase)
        {
            // Wraps the base context with Calligraphy so its font handling applies to every view
            // this activity inflates.
            base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
        }

        protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.pshowallactivity);
            DownloadData.submitgoogleanalythicview("showall", this);

            _rclist = FindViewById<RecyclerView>(Resource.Id.rclist);

            // The extras are checked in a fixed order, so if several are present, shop products
            // win, then properties, then news, then comments.
            if (Intent.HasExtra("shopproductitems"))
			{
                _isshopproduct = true;

                _maintitle = Globalfunction.Summary(Intent.GetStringExtra("maintitle"), 30, true);

                string shopjson = Intent.GetStringExtra("shopproductitems");
                _lsttblshopproduct = JsonConvert.DeserializeObject<List<tblshopproduct>>(shopjson);

                // Shop mode needs the item id as well, because the product adapter is built with
                // it.
                _currentitemid = Intent.GetLongExtra("itemid", 0);
                showallshop();

                DownloadData.submitgoogleanalythicevent("showall", "show all shop", this);

            }
            else if (Intent.HasExtra("itemperopeties"))
            {
                _isproperties = true;

                _maintitle = Globalfunction.Summary(Intent.GetStringExtra("maintitle"), 30, true);

                string properjson = Intent.GetStringExtra("itemperopeties");
                _lsttblitemproperties = JsonConvert.DeserializeObject<List<tblitemproperties>>(properjson);
                showallproperties();

                DownloadData.submitgoogleanalythicevent("showall", "show all properties", this);

            }
            else if (Intent.HasExtra("itemoutnews"))
            {
                _isoutnews = true;

                _maintitle = Globalfunction.Summary(Intent.GetStringExtra("maintitle"), 30, true);

                string outjson = Intent.GetStringExtra("itemoutnews");
                _lsttbloutnews = JsonConvert.DeserializeObject<List<tbloutnews>>(outjson);
                showalloutnews();

                DownloadData.submitgoogleanalythicevent("showall", "show all news", this);
            }
            else if (Intent.HasExtra("itemcomments"))
            {
                _iscomment = true;

                _maintitle = Globalfunction.Summary(Intent.GetStringExtra("maintitle"), 30, true);

                _currentitemid = Intent.GetLongExtra("itemid", 0);


                string commentjson = Intent.GetStringExtra("itemcomments");
                _lstcomments = JsonConvert.DeserializeObject<List<tblcomment>>(commentjson);
                showallcomment();

                DownloadData.submitgoogleanalythicevent("showall", "show all comments", this);
            }
            else
            {
                // No known extra was found, so the method returns before the header fragment is
                // posted and the screen shows no toolbar.
                return;
            }


            

            // Posting to a new Handler defers the fragment transaction until OnCreate has returned
            // and the layout is in place.
            new Handler().Post(foothertoolbar);
        }

        /// <summary>
        /// With no comments or an empty list, nothing is bound and the "new comment" card stays
        /// hidden, so a user cannot post from this screen.
        /// </summary>
        private void showallcomment()
        {
            if (_lstcomments != null && _lstcomments.Count > 0)
            {
                _itemcommentadaptor = new itemcommentadaptorRC(this, _lstcomments);
                // The adapter raises endoflist while binding the last two rows, and this drives
                // the paging in updatecomment.
                _itemcommentadaptor.endoflist +=_itemcommentadaptor_endoflist;

                _rclist.SetLayoutManager(new LinearLayoutManager(this));
                _rclist.SetAdapter(_itemcommentadaptor);

                CardView cvnewcomment = FindViewById<CardView>(Resource.Id.cvnewcomment);
                cvnewcomment.Visibility = ViewStates.Visible;
                cvnewcomment.Click += Cvnewcomment_Click;
            }

            
        }

        /// <summary>
        /// Posting needs a signed-in user. Without one, or when the stored user id is 0 or below,
        /// the login screen opens with request code 20 and no dialog is shown.
        /// </summary>
        private void Cvnewcomment_Click(object sender, EventArgs e)
        {
            tbluser user = globalvar.currentuser(this);
            if (user == null || user.id <= 0)
            {
                Intent LoginIntent = new Intent(this,typeof(login));
                StartActivityForResult(LoginIntent,20);
                return;
            }

            // The dialog body is inflated with no parent because AlertDialog places it itself.
            View view = LayoutInflater.Inflate(Resource.Layout.pnewcomment, null);

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle("ثبت نظر");
            alert.SetView(view);

            alert.SetPositiveButton("تایید", (c, ev) =>
            {
                submitcomment();
            });
            alert.SetNegativeButton("انصراف", (c, ev) =>
            {
                return;
            });
            // The field is assigned before Show, so it points at this dialog's text box by the
            // time the confirm button runs.
            _EditTextcomment = view.FindViewById<EditText>(Resource.Id.edtnewcomment);
            alert.Show();
        }

        /// <summary>
        /// async void, so any error must be handled here. A reply other than "ok", or any exception
        /// from the call, only shows an error toast and leaves the list unchanged.
        /// </summary>
        private async void submitcomment()
        {
            try
            {
                tbluser user = globalvar.currentuser(this);
                string res = await DownloadData.Newcomment(_currentitemid, user.id, user.pass, _EditTextcomment.Text);

                switch (res)
                {
                    case "ok":
                        {
                            // After a successful post, the list is emptied and the page counter is
                            // set to -1. updatecomment then raises the counter to 0 and fetches
                            // the first page again, so the new comment can appear in a fresh list.
                            _lstcomments = new List<tblcomment>();
                            _commentpnum = -1;
                            updatecomment(true);

                            // Result.Ok tells the activity that started this screen that a comment
                            // was added.
                            SetResult(Result.Ok);
                            break;
                        }
                    default:
                        {
                            Toast.MakeText(this, "خطا در ثبت اطلاعات", ToastLength.Short).Show();
                            break;
                        }
                }
            }
            catch (Exception)
            {
                Toast.MakeText(this, "خطا در ثبت اطلاعات", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Each bind of the last two rows raises this, so scrolling through them can start more
        /// than one page request.
        /// </summary>
        private void _itemcommentadaptor_endoflist(object sender, int e)
        {
            updatecomment();
        }

        /// <summary>
        /// Fetches page _commentpnum+1 of 10 comments for the current item and merges it into the
        /// list. The first load-more after opening asks for page 1. A failed or empty fetch lowers
        /// the counter back, so the next end-of-list event asks for the same page again. The
        /// isupdate flag does not change the outcome, because both branches refresh the whole
        /// adapter.
        /// </summary>
        private async void updatecomment(bool isupdate = false)
        {
            _commentpnum++;

            List<tblcomment> newcomments = new List<tblcomment>();
            try
            {
                // An exception here is swallowed, and newcomments stays the empty list created
                // above, which leads to the page rollback below.
                newcomments = await DownloadData.SelectAllItemComment(_currentitemid, 10, _commentpnum);
            }
            catch
            {
                
            }
            if (newcomments != null && newcomments.Count > 0)
            {
                _lstcomments.AddRange(newcomments);

                // Comments are kept newest first by intime. OrderByDescending builds a new list,
                // so the adapter's reference has to be replaced on the next line or it would keep
                // showing the old list.
                _lstcomments = _lstcomments.OrderByDescending(f => f.intime).ToList();

                _itemcommentadaptor._lsTblcomments = _lstcomments;

                if (isupdate)
                {
                    _itemcommentadaptor.NotifyDataSetChanged();
                }
                else
                {
                    _itemcommentadaptor.NotifyDataSetChanged();
                }
            }
            else
            {
                _commentpnum--;
            }
            
        }

        /// <summary>
        /// News and properties are shown as given, with no paging, sorting or header controls.
        /// </summary>
        private void showalloutnews()
        {
            if (_lsttbloutnews != null && _lsttbloutnews.Count>0)
            {
                outnewsadapterRC _outnewsAdaptor = new outnewsadapterRC(this, _lsttbloutnews);

                _rclist.SetLayoutManager(new LinearLayoutManager(this));
                _rclist.SetAdapter(_outnewsAdaptor);
            }
        }

        private void showallproperties()
        {
            if (_lsttblitemproperties != null && _lsttblitemproperties.Count>0)
            {
               itempropertiesadapterRC _itempropertiesadaptor = new itempropertiesadapterRC(this, _lsttblitemproperties);

                _rclist.SetLayoutManager(new LinearLayoutManager(this));
                _rclist.SetAdapter(_itempropertiesadaptor);
            }
        }

        void showallshop()
        {
            // The sort card is only set up when there is at least one product to show.
            if (_lsttblshopproduct != null && _lsttblshopproduct.Count > 0)
            {
                _productShopAdaptorRC = new shopproductadapterRC(this._lsttblshopproduct, _currentitemid, this);

                _rclist.SetLayoutManager(new LinearLayoutManager(this));
                _rclist.SetAdapter(_productShopAdaptorRC);

                bool showspeciall = false;
                // The special-offer tab is offered only if some product is marked special and has
                // a price above 0.
                if (_lsttblshopproduct.Any(f => f.isspecial &&f.price>0))
                {
                    showspeciall = true;
                }
                bool showgaranty = false;
                // The guarantee tab is offered only if some priced product has a guarantee text
                // longer than two characters.
                if (_lsttblshopproduct.Any(f => f.garanty != null && f.garanty.Length > 2 && f.price > 0))
                {
                    showgaranty = true;
                }

                showsortshop(showspeciall, showgaranty);
            }
        }

        /// <summary>
        /// Makes the sort card visible and then hides it again when neither the special tab nor the
        /// guarantee tab applies, so price sorting alone never shows the card. The price tab is
        /// always wired. Handlers are added with +=, so this runs once per OnCreate.
        /// </summary>
        private void showsortshop(bool showspeciall, bool showgaranty)
        {
            CardView cardView = FindViewById<CardView>(Resource.Id.cvsort);
            cardView.Visibility = ViewStates.Visible;


            LinearLayout llspeciall = FindViewById<LinearLayout>(Resource.Id.llspeciall);
            LinearLayout llprice = FindViewById<LinearLayout>(Resource.Id.llprice);
            LinearLayout llgaranty = FindViewById<LinearLayout>(Resource.Id.llgaranty);

            if (!showspeciall && !showgaranty)
            {
                cardView.Visibility = ViewStates.Gone;
            }

            llprice.Click += Llprice_Click;

            if (!showspeciall)
            {
                llspeciall.Visibility = ViewStates.Gone;
                // When there is no special tab, the price tab is highlighted from the start. The
                // list itself is not re-sorted until a tab is clicked.
                setsorttabvisible(llprice);
            }
            else
            {
                llspeciall.Visibility = ViewStates.Visible;
                llspeciall.Click += Llspecial_Click;
            }


            if (!showgaranty)
            {
                llgaranty.Visibility = ViewStates.Gone;
            }
            else
            {
                llgaranty.Visibility = ViewStates.Visible;
                llgaranty.Click += Llgaranty_Click;
            }
            
        }

        private void Llgaranty_Click(object sender, EventArgs e)
        {
            setsorttabvisible((LinearLayout)sender);

            // Unlocked products come first, because false sorts before true. Products with any
            // guarantee text come next. Guid.NewGuid gives a random order among ties, so equal
            // entries are shuffled on every click.
            _lsttblshopproduct = _lsttblshopproduct.OrderBy(t => t.islock).ThenByDescending(t => t.garanty != null).ThenBy(x => Guid.NewGuid()).ToList();

            _productShopAdaptorRC._lsTblshopproducts = _lsttblshopproduct;
            _productShopAdaptorRC.NotifyDataSetChanged();
        }

        private void Llprice_Click(object sender, EventArgs e)
        {
            setsorttabvisible((LinearLayout)sender);


            // Unlocked first, then cheapest first. For example, unlocked items priced 300 and 100
            // come out as 100, 300, followed by any locked items. Items with equal prices come out
            // in random order.
            _lsttblshopproduct = _lsttblshopproduct.OrderBy(t => t.islock).ThenBy(t => t.price).ThenBy(x => Guid.NewGuid()).ToList();

            _productShopAdaptorRC._lsTblshopproducts = _lsttblshopproduct;
            _productShopAdaptorRC.NotifyDataSetChanged();
        }

        private void Llspecial_Click(object sender, EventArgs e)
        {
            setsorttabvisible((LinearLayout)sender);

            // Unlocked first, then highest special price, then lowest normal price, with random
            // order for any remaining ties.
            _lsttblshopproduct = _lsttblshopproduct.OrderBy(t => t.islock).ThenByDescending(t => t.specialprice).ThenBy(t => t.price).ThenBy(x => Guid.NewGuid()).ToList();

            _productShopAdaptorRC._lsTblshopproducts = _lsttblshopproduct;
            _productShopAdaptorRC.NotifyDataSetChanged();
        }

        /// <summary>
        /// Resets all three tabs to black text, a clear background and a hidden underline, then
        /// highlights the selected one in blue with a light grey background and its underline
        /// shown. Each tab holds its own txttitle and vwline children, which is why they are looked
        /// up inside the tab and not on the activity.
        /// </summary>
        private void setsorttabvisible(LinearLayout selectedtab)
        {
            LinearLayout llspeciall = FindViewById<LinearLayout>(Resource.Id.llspeciall);

            TextView txttitlespeciall = llspeciall.FindViewById<TextView>(Resource.Id.txttitle);
            View vblinespeciall = llspeciall.FindViewById<View>(Resource.Id.vwline);

            txttitlespeciall.SetTextColor(Android.Graphics.Color.Black);
            llspeciall.SetBackgroundColor(Android.Graphics.Color.Transparent);
            vblinespeciall.Visibility = ViewStates.Gone;

            LinearLayout llprice = FindViewById<LinearLayout>(Resource.Id.llprice);

            TextView txttitleprice = llprice.FindViewById<TextView>(Resource.Id.txttitle);
            View vblineprice = llprice.FindViewById<View>(Resource.Id.vwline);

            txttitleprice.SetTextColor(Android.Graphics.Color.Black);
            llprice.SetBackgroundColor(Android.Graphics.Color.Transparent);
            vblineprice.Visibility = ViewStates.Gone;

            LinearLayout llgaranty = FindViewById<LinearLayout>(Resource.Id.llgaranty);

            TextView txttitlegaranty = llgaranty.FindViewById<TextView>(Resource.Id.txttitle);
            View vblinegaranty = llgaranty.FindViewById<View>(Resource.Id.vwline);

            txttitlegaranty.SetTextColor(Android.Graphics.Color.Black);
            llgaranty.SetBackgroundColor(Android.Graphics.Color.Transparent);
            vblinegaranty.Visibility = ViewStates.Gone;



            LinearLayout llselected = selectedtab;

            TextView txttitleselected = llselected.FindViewById<TextView>(Resource.Id.txttitle);
            View vblineselected = llselected.FindViewById<View>(Resource.Id.vwline);

            txttitleselected.SetTextColor(Android.Graphics.Color.Blue);
            llselected.SetBackgroundColor(Android.Graphics.Color.Rgb(234,234,234));
            vblineselected.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Builds the header with no logo, no action icon, a back button and the page title, then
        /// puts it in framehedder. Any exception from the transaction is swallowed, which leaves
        /// the screen without a header.
        /// </summary>
        private void foothertoolbar()
        {
            try
            {
                FragmentTransaction fragmentTx = this.FragmentManager.BeginTransaction();
                toolbarfragment myFragment = new toolbarfragment(this, 0, 0,true,_maintitle);
                fragmentTx.Replace(Resource.Id.framehedder, myFragment);
                fragmentTx.Commit();
            }
            catch (Exception)
            {

            }
            
        }
    }

        

    /// <summary>
    /// Header bar. The constructor arguments decide which of the logo, action icon, back button and
    /// title are visible. The action button is reported through actionclicked with the value 1.
    /// </summary>
    public class toolbarfragment : Fragment
    {
        Activity _activity;
        LinearLayout _llclose;
        LinearLayout _llaction;
        LinearLayout _llsearch;
        ImageView _imgicon;
        ImageView _imglogo;
        TextView _txtheadtitle;

        /// <summary>
        /// Drawable resource ids. A value of 0 or below means the logo or the action button is
        /// hidden.
        /// </summary>
        int _logorid;
        int _actionrid;
        bool _showback;
        string _maintitle;
        public event EventHandler<int> actionclicked;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public toolbarfragment(Activity activity,int logorid,int actionrid,bool showback,string maintitle)
        {
            _activity = activity;

            _logorid = logorid;
            _actionrid = actionrid;
            _showback = showback;

            _maintitle = maintitle;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.footer_toolbar, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);


            // The views are looked up through the host activity and not through this fragment's
            // view. This works only once the fragment's layout has been attached to the activity,
            // which is the case by OnViewCreated.
            _llclose = _activity.FindViewById<LinearLayout>(Resource.Id.llback);
            _llaction = _activity.FindViewById<LinearLayout>(Resource.Id.llaction);
            _llsearch = _activity.FindViewById<LinearLayout>(Resource.Id.llsearch);

            _imgicon = _activity.FindViewById<ImageView>(Resource.Id.imgicon);

            _imglogo = _activity.FindViewById<ImageView>(Resource.Id.imglogo);

            _txtheadtitle = _activity.FindViewById<TextView>(Resource.Id.txtheadtitle);

            _llclose.Click += _llclose_Click;
            _llaction.Click += _llaction_Click;
            _llsearch.Click += _llsearch_Click;

            if (_logorid > 0)
            {
                _imglogo.Visibility = ViewStates.Visible;
                _imglogo.SetImageResource(_logorid);
            }
            else
            {
                _imglogo.Visibility = ViewStates.Gone;
            }



            if (_actionrid>0)
            {
                _imgicon.SetImageResource(_actionrid);
                _llaction.Visibility = ViewStates.Visible;
            }
            else
            {
                _llaction.Visibility = ViewStates.Gone;
            }

            if (_showback)
            {
                _llclose.Visibility = ViewStates.Visible;
            }
            else
            {
                _llclose.Visibility = ViewStates.Gone;
            }

            // A non-empty title replaces the logo, even when a logo id was given.
            if (_maintitle.Length>0)
            {
                _imglogo.Visibility = ViewStates.Gone;
                _txtheadtitle.Visibility = ViewStates.Visible;
                _txtheadtitle.Text = _maintitle;
            }
        }

        /// <summary>
        /// Search opens ListActivity in search mode.
        /// </summary>
        private void _llsearch_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(_activity, typeof(ListActivity));
            intent.PutExtra("searchmod", true);
            StartActivity(intent);
        }

        /// <summary>
        /// Changes the action icon after creation. It relies on OnViewCreated having already set
        /// _imgicon.
        /// </summary>
        public void changeicon(int resid)
        {
            _imgicon.SetImageResource(resid);
        }

        private void _llaction_Click(object sender, EventArgs e)
        {
            actionclicked(this, 1);
        }

        private void _llclose_Click(object sender, EventArgs e)
        {
            _activity.Finish();
        }
    }



    /// <summary>
    /// ListView adapter for items that have a title, a minimum price and a thumbnail. GetItem
    /// returns null and item ids are simply the row positions.
    /// </summary>
    public class topitemdetailadaptor : BaseAdapter
    {
        Activity _context;
        List<tblItem> _lstItems;
        ImageView img;
        public topitemdetailadaptor(Activity c, List<tblItem> lstItems)
        {
            _context = c;
            this._lstItems = lstItems;
        }
        public override int Count
        {
            get
            {
                return _lstItems.Count;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }



        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is, and all three fields are reset below, so no value
            // from an earlier item stays visible.
            View row = convertView; // re-use an existing view, if one is available
            tblItem subItem = _lstItems[position];

            if (row == null)
            {
                row = _context.LayoutInflater.Inflate(Resource.Layout.children_list, null);
            }

            TextView txtname = row.FindViewById<TextView>(Resource.Id.txtName);
            txtname.Text = subItem.Title;

            TextView txtdisc = row.FindViewById<TextView>(Resource.Id.txtdisc);
            // The stored price is divided by 10 before display. For example, 125000 becomes 12500,
            // is formatted as "12,500", and then has its digits converted by PersianDigit before
            // the unit is added.
            txtdisc.Text = string.Format("{0} تومان", Globalfunction.PersianDigit((subItem.minprice / 10).ToString("#,##0")));

            ImageView img = row.FindViewById<ImageView>(Resource.Id.imgview);

            Globalfunction.loadlistimage(img, subItem.imgurl, _context, Resource.Drawable.emptysmall, Resource.Drawable.emptysmall);

            return row;
        }
    }

    /// <summary>
    /// Holds the title, the "show all" link and the nested horizontal list for one section. The
    /// listener argument is accepted but not used.
    /// </summary>
    public class topitemviewholder : RecyclerView.ViewHolder
    {
        public TextView txttoptitle { get; private set; }
        public TextView txtshowall { get; private set; }
        public RecyclerView rctopitemdetail { get; private set; }

        public topitemviewholder(View itemView, Action<int> listener) : base(itemView)
        {
            txttoptitle = itemView.FindViewById<TextView>(Resource.Id.txttoptitle);
            txtshowall = itemView.FindViewById<TextView>(Resource.Id.txtshowall);
            rctopitemdetail = itemView.FindViewById<RecyclerView>(Resource.Id.rctoitemdetail);
        }
    }

    /// <summary>
    /// Outer list of sections. Each row shows a section title and its own horizontal list of items,
    /// and tapping the title or "show all" opens ListActivity for that section.
    /// </summary>
    public class topitemAdapterRC : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        List<tbltopitems> _lsttpitem;
        Activity _context;

        public topitemAdapterRC(Activity context,List<tbltopitems> lsttpitem)
        {
            _lsttpitem = lsttpitem;
            _context = context;
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            topitemviewholder vh = holder as topitemviewholder;

            vh.txttoptitle.Text = _lsttpitem[position].maintitle;
            // The row position is stored in each tag, so the one click handler wired in
            // OnCreateViewHolder can find the section after the holder has been recycled.
            vh.txttoptitle.Tag = position;
            vh.txtshowall.Tag = position;

            // A new reversed horizontal layout manager and a new ListAdapterRC are created on
            // every bind, so each section always shows its own items.
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, true);

            ListAdapterRC _listAdaptor = new ListAdapterRC(_context, _lsttpitem[position].itemlist, 2, 2.2);

            vh.rctopitemdetail.SetAdapter(_listAdaptor);
            vh.rctopitemdetail.SetLayoutManager(layoutManager);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.topitem, parent,false);

            topitemviewholder vh = new topitemviewholder(itemview, OnClick);

            // Handlers are attached once per holder and not per bind, so recycling does not stack
            // up duplicate handlers.
            vh.txttoptitle.Click += Txttoptitle_Click;
            vh.txtshowall.Click += Txttoptitle_Click;

            return vh;
        }

        private void Txttoptitle_Click(object sender, EventArgs e)
        {
            tbltopitems item = _lsttpitem[(int)((TextView)sender).Tag];

            Intent intent = new Intent(_context, typeof(ListActivity));
            // The whole section is passed to ListActivity as JSON under "topitem".
            intent.PutExtra("topitem", JsonConvert.SerializeObject(item));
            _context.StartActivity(intent);
        }

        public override int ItemCount
        {
            get
            {
                return _lsttpitem.Count;
            }
        }
    }

    /// <summary>
    /// Gallery adapter. Each entry is either a number, used as a drawable resource id, or a path
    /// that is appended to globalvar.mainsiteaddress and loaded as an image.
    /// </summary>
    public class galaryadaptor : BaseAdapter
    {
        Activity _context;
        List<string> _imglist;
        ImageView img;
        public galaryadaptor(Activity c,List<string> imglist)
        {
            _context = c;
            this._imglist = imglist;
        }
        public override int Count
        {
            get
            {
                return _imglist.Count;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView; // re-use an existing view, if one is available
            if (row == null)
            {
                row = _context.LayoutInflater.Inflate(Resource.Layout.galaryitem, null);
            }

            ImageView imggallery = row.FindViewById<ImageView>(Resource.Id.imgview);

            int resid;
            // An entry that parses as an int is applied as the background resource. An entry such
            // as "1234" is therefore treated as a resource id, never as a path.
            if (Int32.TryParse(_imglist[position],out resid))
            {
                imggallery.SetBackgroundResource(Convert.ToInt32(_imglist[position]));
            }
            else
            {
                string url = globalvar.mainsiteaddress + _imglist[position];


                // Only remote images are stretched with FitXy. Resource images are set as the
                // background and not as the image content.
                imggallery.SetScaleType(ImageView.ScaleType.FitXy);
                Globalfunction.loadlistimage(imggallery, url, _context, Resource.Drawable.emptysmall, Resource.Drawable.emptysmall);
            }
            

            return row;
        }
    }

    public class itemcommentadaptorvh : RecyclerView.ViewHolder
    {
        public TextView txtuname { get; private set; }

        public TextView txttime { get; private set; }

        public TextView txtmaincomment { get; private set; }

        public TextView txtuicon { get; private set; }

        /// <summary>
        /// Row views for one comment: user name, time, text and an initial. Tapping the row passes
        /// its position to the listener.
        /// </summary>
        public itemcommentadaptorvh(View itemView, Action<int> listener) : base(itemView)
        {
            txtuname = itemView.FindViewById<TextView>(Resource.Id.txtuname);
            txttime = itemView.FindViewById<TextView>(Resource.Id.txtmaincomment);
            txtmaincomment = itemView.FindViewById<TextView>(Resource.Id.txtoldadd);

            txtuicon = itemView.FindViewById<TextView>(Resource.Id.txtuicon);

            itemView.Click += (sender, e) => listener(base.Position);
        }
    }

    /// <summary>
    /// Comment list adapter. Its list is public so the activity can swap in a re-sorted list. It
    /// raises endoflist near the bottom and uplimitevents inside an optional window of rows.
    /// </summary>
    public class itemcommentadaptorRC : RecyclerView.Adapter
    {
        public List<tblcomment> _lsTblcomments;

        public event EventHandler<int> endoflist;
        public event EventHandler<int> uplimitevents;


        public event EventHandler<int> ItemClick;

        Activity _context;

        /// <summary>
        /// uplimitevents is raised only while uplimit is above 0, for the four positions from
        /// uplimit up. For example, an uplimit of 20 covers positions 20 to 23.
        /// </summary>
        public int uplimit=0;
        public int downlimit = 0;

        public itemcommentadaptorRC(Activity context,List<tblcomment> lsTblcomments)
        {
            _context = context;
            _lsTblcomments = lsTblcomments;

            
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            itemcommentadaptorvh vh = holder as itemcommentadaptorvh;

            if (uplimit>0 && position >=uplimit && position<uplimit+4)
            {
                if (uplimitevents!=null)
                {
                    uplimitevents(this, position);
                }
            }

            // Binding either of the last two positions raises endoflist. With 10 comments,
            // positions 8 and 9 each raise it.
            if (position >= _lsTblcomments.Count - 2)
            {
                if (endoflist != null)
                {
                    endoflist(this, position);
                }
            }

            // "<br />" is first turned into "<br/>", and then every "<br/>" becomes a newline, so
            // both spellings end up as line breaks.
            string commentstr = _lsTblcomments[position].commenttext.Replace("<br />", "<br/>").Replace("<br/>", "\n");

            vh.txtmaincomment.Text = commentstr;
            // The time label shows TimeDiff of the comment's intime, not the raw timestamp.
            vh.txttime.Text = Globalfunction.TimeDiff(_lsTblcomments[position].intime);

            vh.txtuname.Text = _lsTblcomments[position].comentusername;
            // The avatar letter is the first character of the user name in upper case. A null,
            // empty or whitespace-only name shows "E".
            if (_lsTblcomments[position].comentusername !=null && _lsTblcomments[position].comentusername.Trim().Length>=1)
            {
                vh.txtuicon.Text = _lsTblcomments[position].comentusername.Substring(0,1).ToUpper();
            }
            else
            {
                vh.txtuicon.Text = "E";
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemcomments_list, parent, false);

            itemcommentadaptorvh vh = new itemcommentadaptorvh(itemview, OnClick);

            return vh;
        }

        

        public override int ItemCount
        {
            get
            {
                return _lsTblcomments.Count;
            }
        }
    }

    /// <summary>
    /// Row views for a properties list. It holds a header layout and an attribute/value layout in
    /// the same row, and a row click passes its position to the listener.
    /// </summary>
    public class itempropertiesvholder : RecyclerView.ViewHolder
    {
        public TextView txthead { get; private set; }

        public TextView txtatt { get; private set; }

        public TextView txtattval { get; private set; }

        public LinearLayout llhead { get; private set; }

        public LinearLayout llattval { get; private set; }
        

        public itempropertiesvholder(View itemView, Action<int> listener) : base(itemView)
        {
            txthead = itemView.FindViewById<TextView>(Resource.Id.txthead);
            txtatt = itemView.FindViewById<TextView>(Resource.Id.txtatt);
            txtattval = itemView.FindViewById<TextView>(Resource.Id.txtattval);

            llattval = itemView.FindViewById<LinearLayout>(Resource.Id.llattval);
            llhead = itemView.FindViewById<LinearLayout>(Resource.Id.llhead);

            itemView.Click += (sender, e) => listener(base.Position);
        }
    }


}
