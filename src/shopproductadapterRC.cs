/*
 * Turns a list of shop offers into RecyclerView rows and handles the row's buy tap and report
 * link. OnCreateViewHolder inflates a row and builds a shopproductholder that calls OnClick on a
 * tap. It also attaches Llgozaresh_Click to the report link once. OnBindViewHolder fills and
 * styles the row from the list, and raises the paging events endoflist and uplimitevents when
 * certain positions are bound. The report dialog keeps its text box in a field, which submitreport
 * reads after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

using Android.Support.V4.App;
using Android.Webkit;

namespace brasaren
{
    public class shopproductadapterRC : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// The adapter reads this list directly on every bind and in ItemCount, so a caller that
        /// appends or removes items must also notify the adapter.
        /// </summary>
        public List<tblshopproduct> _lsTblshopproducts;
        Activity _context;
        public event EventHandler<int> endoflist;
        public event EventHandler<int> uplimitevents;
        /// <summary>
        /// When uplimit is above zero, binding any of the four positions starting at uplimit raises
        /// uplimitevents.
        /// </summary>
        public int uplimit;
        public int downlimit;
        long _itemid;
        public shopproductadapterRC(List<tblshopproduct> lsTblshopproducts, long itemid, Activity context)
        {
            _lsTblshopproducts = lsTblshopproducts;
            _context = context;
            _itemid = itemid;
        }

        /// <summary>
        /// Builds the buy link by dropping the last character of mainsiteaddress and appending the
        /// offer's buyurl. It logs the analytics events before handing the link and the shop's
        /// phone number to openlinlk.
        /// </summary>
        void OnClick(int position)
        {
            var linki = globalvar.mainsiteaddress.Substring(0, globalvar.mainsiteaddress.Length - 1) + _lsTblshopproducts[position].buyurl;
            DownloadData.submitgoogleanalythicevent("buy", linki, _context);
            DownloadData.submitgoogleanalythicview("buyfromsite", _context);
            firebaseanalythiccls.uploadanalythicdata(_context, _lsTblshopproducts[position].shopid.ToString(), _lsTblshopproducts[position].shoptitle,
              "", "", "begincheckout");
            Globalfunction.openlinlk(linki, _lsTblshopproducts[position].tell, _context);
        }
        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var view = holder as shopproductholder;
            // This fires for the last two positions. For example, with Count 20 it fires for
            // positions 18 and 19. It fires again each time such a row is rebound, so a listener
            // may be called more than once for the same end.
            if (_lsTblshopproducts.Count <= position + 2)
            {
                if (endoflist != null)
                    endoflist(this, position);
            }
            // Example: uplimit 40 raises the event for positions 40 through 43.
            if (uplimit > 0 && position >= uplimit && position < uplimit + 4)
            {
                if (uplimitevents != null)
                    uplimitevents(this, position);
            }
            // Holders are recycled, so the alpha is reset here before a locked or invalid-price
            // row lowers it again.
            view.llmain.Alpha = 1;
            view.txtshoptitle.Text = _lsTblshopproducts[position].shoptitle;
            view.txtlocation.Text = _lsTblshopproducts[position].shoplocation;
            // A price of zero or less shows empty text. Otherwise the value is divided by 10,
            // grouped with separators and converted with PersianDigit.
            view.txtprice.Text = _lsTblshopproducts[position].price <= 0 ? "" : string.Format("{0} تومان", Globalfunction.PersianDigit((_lsTblshopproducts[position].price / 10).ToString("#,##0")));
            if (_lsTblshopproducts[position].itemtitle != null)
                view.txtitemtitle.Text = Globalfunction.Summary(_lsTblshopproducts[position].itemtitle, 45, true) ;
            else
                view.txtitemtitle.Text = "";
            view.txtgaranty.Text =  Globalfunction.Summary(_lsTblshopproducts[position].garanty, 100, true);

            if (_lsTblshopproducts[position].notshopsite)
            {
                view.txtgotoshop.Text = "مشاهده جزئیات";
                view.cvgotoshop.SetCardBackgroundColor(Android.Graphics.Color.ParseColor("#efa741"));
            }
            else
            {
                view.txtgotoshop.Text = "خرید اینترنتی";
                view.cvgotoshop.SetCardBackgroundColor(Android.Graphics.Color.ParseColor("#48b7d9"));
            }


            // The old image is cleared first so a recycled row never keeps the previous shop's
            // logo. A new logo is loaded only when the value contains a dot.
            view.imgshoplogo.SetImageBitmap(null);
            if (_lsTblshopproducts[position].shoplogo != null)
                if (_lsTblshopproducts[position].shoplogo.Contains("."))
                    Globalfunction.loadlistimage(view.imgshoplogo, _lsTblshopproducts[position].shoplogo, _context, Resource.Drawable.nopic, Resource.Drawable.nopic);



            // The shared report handler reads this Tag to find which row's link was tapped.
            view.llgozaresh.Tag = position;


            // Special colours apply only to offers that are not locked. Every other case resets
            // both colours, because the row may be recycled.
            if (_lsTblshopproducts[position].isspecial && !_lsTblshopproducts[position].islock)
            {
                view.txtprice.SetTextColor(Android.Graphics.Color.ParseColor("#c53430"));
                view.cvmain.SetCardBackgroundColor(Android.Graphics.Color.ParseColor("#cefba1"));
            }
            else
            {
                view.txtprice.SetTextColor(Android.Graphics.Color.ParseColor("#86c341"));
                view.cvmain.SetCardBackgroundColor(Android.Graphics.Color.ParseColor("#f5f6f8"));
            }
            // The discount shows only when pprice > price > 0. Example: pprice 1000 and price 800
            // give 20. Anything under 1 is raised to 1, so a real discount never displays as 0.
            if (_lsTblshopproducts[position].pprice > _lsTblshopproducts[position].price && _lsTblshopproducts[position].price > 0)
            {
                view.lbloldprice.Visibility = Android.Views.ViewStates.Visible;
                view.cvoffpercent.Visibility = Android.Views.ViewStates.Visible;
                view.lbloldprice.Text = Globalfunction.PersianDigit((_lsTblshopproducts[position].pprice / 10).ToString("#,##0"));
                float percent = ((float)(_lsTblshopproducts[position].pprice - _lsTblshopproducts[position].price) / _lsTblshopproducts[position].pprice) * 100;
                if (percent < 1)
                    percent = 1;
                view.txtoffpercent.Text = "٪" + Globalfunction.PersianDigit(Math.Round(percent).ToString());
            }
            else
            {
                view.lbloldprice.Visibility = Android.Views.ViewStates.Invisible;
                view.cvoffpercent.Visibility = Android.Views.ViewStates.Invisible;
            }
            // The strike-through is set on every bind, whether or not the old price is visible.
            view.lbloldprice.PaintFlags = Android.Graphics.PaintFlags.StrikeThruText;
            // The lock check runs before the invalid-price check. When both flags are set, the
            // invalid-price text and colour are the ones that remain.
            if (_lsTblshopproducts[position].islock)
            {
                view.llmain.Alpha = 0.7f;
                view.txtgaranty.SetTextColor(Android.Graphics.Color.ParseColor("#ed5a3a"));
                view.txtgaranty.Text = "نا موجود";
            }
            else
            {
                view.txtgaranty.SetTextColor(Android.Graphics.Color.Blue);

            }
            if (_lsTblshopproducts[position].notvalidprice)
            {
                view.llmain.Alpha = 0.7f;
                view.txtgaranty.SetTextColor(Android.Graphics.Color.Red);
                view.txtgaranty.Text = "قیمت این کالا ممکن است نامعتبر باشد";
            }

        }
        /// <summary>
        /// Handlers are attached here, once per holder, rather than in OnBindViewHolder, so
        /// recycling does not stack extra subscriptions.
        /// </summary>
        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            View itemView = Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.shopproduct_row, parent, false);

            shopproductholder vh = new shopproductholder(itemView, OnClick);
            vh.llgozaresh.Click += Llgozaresh_Click;
            return vh;

        }
        /// <summary>
        /// Only the text box of the most recently opened report dialog is kept. submitreport reads
        /// this field when the user confirms.
        /// </summary>
        EditText _EditTextcomment;
        /// <summary>
        /// The row id is looked up from the sender's Tag when the user presses confirm, using the
        /// position stored at the last bind.
        /// </summary>
        private void Llgozaresh_Click(object sender, EventArgs e)
        {

            View v = _context.LayoutInflater.Inflate(Resource.Layout.addcourse_item, null);
            AlertDialog.Builder adb = new AlertDialog.Builder(_context);
            adb.SetTitle("ثبت گزارش");
            adb.SetView(v);
            adb.SetPositiveButton("تایید", (c, ev) =>
            {
                submitreport(_lsTblshopproducts[(int)((Android.Widget.LinearLayout)sender).Tag].id);
            });
            adb.SetNegativeButton("انصراف", (c, ev) => { return; });

            _EditTextcomment = v.FindViewById<EditText>(Resource.Id.txtkey);
            _EditTextcomment.Hint = "";
            adb.Show();

        }
        /// <summary>
        /// Any exception from the network call is caught here and shown as an error toast. This
        /// matters because async void would otherwise let it escape to the caller.
        /// </summary>
        public async void submitreport(long exid)
        {
            try
            {

                await DownloadData.Newshopreport(exid, _EditTextcomment.Text);
                Toast.MakeText(_context , "با تشکر ، گزارش شما ثبت شد", ToastLength.Long).Show();

            }
            catch
            {
                Toast.MakeText(_context, "خطا در ثبت گزارش", ToastLength.Long).Show();
            }
        }
        public override int ItemCount
        {
            get
            {
                return _lsTblshopproducts.Count;
            }
        }

    }
}
