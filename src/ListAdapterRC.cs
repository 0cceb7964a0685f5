/*
 * Shows a list of tblItem records as RecyclerView rows and opens a detail screen when a row is
 * tapped. OnCreateViewHolder inflates one of three row layouts, chosen by _listmode, and wraps it
 * in a listviewholder. The holder looks up the row's views once and sends clicks back to OnClick
 * with the row's position. OnBindViewHolder fills in price, discount, title and image. While
 * binding, it also raises endoflist, downlimitevents and uplimitevents depending on the position
 * being bound, and uses flags so each event does not fire again on every bind.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using System.Drawing;
using Android.Graphics;
using static Android.Support.V7.Widget.RecyclerView;
using Newtonsoft.Json;
using Android.Util;
using Java.IO;

namespace brasaren
{
   /// <summary>
   /// Caches the row's child views so binding does not repeat FindViewById calls. The constructor
   /// wires the row click to the adapter's callback.
   /// </summary>
   public  class  listviewholder : RecyclerView.ViewHolder
    {
        public TextView lbltitle { get; private set; }
        public TextView lbloldprice { get; private set; }
        public TextView lbloffercount { get; private set; }
        public TextView lblprice { get; private set; }
        public ImageView imgitem { get; private set; }
        public Android.Support.V7.Widget.CardView cvcvoffpercent { get; private set; }
        public TextView txtoffpercent { get; private set; }

        public listviewholder(View itemView, Action<int> listener) : base(itemView)
        {
            lbltitle = itemView.FindViewById<TextView>(Resource.Id.lbltitle);
            lblprice = itemView.FindViewById<TextView>(Resource.Id.lblprice);
            lbloldprice = itemView.FindViewById<TextView>(Resource.Id.lbloldprice);
          
            imgitem = itemView.FindViewById<ImageView>(Resource.Id.imgitem);

            cvcvoffpercent = itemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvcvoffpercent);
            txtoffpercent = itemView.FindViewById<TextView>(Resource.Id.txtoffpercent);
            
            // Position is read when the click happens, not when the holder is built, so a recycled
            // holder reports the row it currently shows.
            itemView.Click += (sender, e) => listener(Position);
           
        }
    }
    public class ListAdapterRC : RecyclerView.Adapter
    {
        
        /// <summary>
        /// Only a reference to the caller's list is stored, so the adapter indexes directly into
        /// that list.
        /// </summary>
        List<tblItem> _lsTblItems;
        public int _listmode;
        Activity _context;
        /// <summary>
        /// Binding any position at or below this value raises downlimitevents once, until an
        /// uplimit bind re-arms it.
        /// </summary>
        public int downlimit = 5;
        /// <summary>
        /// Zero disables the uplimit check entirely.
        /// </summary>
        public int uplimit=0;
        /// <summary>
        /// Alternates between the two limit events, so down and up fire in turn rather than
        /// repeatedly.
        /// </summary>
        bool allowdown = true;
        /// <summary>
        /// Holds endoflist to one firing per arrival at the last row.
        /// </summary>
        bool allowendofpage = true;

        /// <summary>
        /// Number of rows that share the screen width in mode 2.
        /// </summary>
        public double _iteminpage;
        public event EventHandler<int> endoflist;
        public event EventHandler<int> downlimitevents;
        public event EventHandler<int> uplimitevents;

        public ListAdapterRC(Activity context, List<tblItem> lsTblItems, int listmode = 1, double iteminpage=2.2) 
        {
            _lsTblItems = lsTblItems;
            _listmode = listmode;
            _context = context;
            _iteminpage = iteminpage;
        }

        /// <summary>
        /// Serializes the tapped item to JSON and passes it under the extra key "seleteditem" to
        /// detailactivity.
        /// </summary>
        void OnClick(int position)
        {
            var serializedstr = JsonConvert.SerializeObject(_lsTblItems[position]);
           
            Intent intent = new Intent(_context, typeof(detailactivity));
            intent.PutExtra("seleteditem", serializedstr);
            _context.StartActivity(intent);
            _context.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeIn);

        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Binding the last row fires endoflist once. Binding any earlier row sets the flag
            // again, so scrolling back and returning fires it anew.
            if (position>= (_lsTblItems.Count- 1))
            {
                if (!allowendofpage)
                {
                }
                else
                {
                    allowendofpage = false;
                    if (endoflist != null)
                    {
                        endoflist(this, position);
                    }

                }
            }
            else
            {
                allowendofpage = true;
            }
            // With downlimit 5, binding position 3 fires downlimitevents and clears allowdown.
            // Later binds at or below 5 stay silent until uplimit is reached.
            if (position <= downlimit && allowdown)
            {
                
                 allowdown = false;
                if (downlimitevents != null)
                {
                    downlimitevents(this, position);
                }
            }

            // Only after a down event has fired can reaching uplimit fire uplimitevents, which
            // re-arms the down event.
            if (uplimit>0 &&  position >= uplimit && !allowdown)
            {

                allowdown = true;
                if (uplimitevents != null)
                {
                    uplimitevents(this, position);
                }
            }


           
            
            var itemHolder = holder as listviewholder;
            // The colour is reset on every bind because recycled rows may still carry the grey set
            // in the no-offer branch.
            itemHolder.lblprice.SetTextColor(Android.Graphics.Color.ParseColor("#2196F3"));
            // A minprice of zero shows the fixed text and hides the old price and discount badge.
            if (_lsTblItems[position].minprice==0)
            {
                itemHolder.lblprice.Text = "بدون قیمت";


                itemHolder.lbloldprice.Visibility = Android.Views.ViewStates.Invisible;
                itemHolder.cvcvoffpercent.Visibility = Android.Views.ViewStates.Invisible;

            }
            else
            {
                if (_lsTblItems[position].offercount == 0)
                {
                    // The price is divided by 10, formatted with thousands separators, and
                    // converted to Persian digits. For example, 1250000 becomes 125,000 before
                    // digit conversion.
                    itemHolder.lblprice.Text = string.Format("{0} تومان", Globalfunction.PersianDigit((_lsTblItems[position].minprice / 10).ToString("#,##0")));
                    itemHolder.lblprice.SetTextColor(Android.Graphics.Color.ParseColor("#818387"));
                    itemHolder.lbloldprice.Visibility = Android.Views.ViewStates.Invisible;
                    itemHolder.cvcvoffpercent.Visibility = Android.Views.ViewStates.Invisible;

                }
                else
                {
                    itemHolder.lblprice.Text = string.Format("{0} تومان", Globalfunction.PersianDigit((_lsTblItems[position].minprice / 10).ToString("#,##0")));

                    // The discount badge appears only when pprice is above minprice. Otherwise
                    // both are hidden so a recycled row does not keep a stale badge.
                    if ((_lsTblItems[position].pprice>_lsTblItems[position].minprice) & _lsTblItems[position].minprice >0)
                    {
                        itemHolder.lbloldprice.Visibility = Android.Views.ViewStates.Visible;

                        itemHolder.cvcvoffpercent.Visibility = Android.Views.ViewStates.Visible;

                        itemHolder.lbloldprice.Text = Globalfunction.PersianDigit((_lsTblItems[position].pprice / 10).ToString("#,##0"));

                        // The percent off is taken from pprice. For example, pprice 1000 and
                        // minprice 750 give (250/1000)*100 = 25.
                        var f = (float)(_lsTblItems[position].pprice - _lsTblItems[position].minprice) / _lsTblItems[position].pprice * 100;
                        // Small discounts are raised to 1, so pprice 1000 and minprice 995 (0.5%)
                        // show 1 rather than 0.
                        if (f < 1)
                        {
                            f = 1;
                        }
                        itemHolder.txtoffpercent.Text = "٪" + Globalfunction.PersianDigit(Math.Round(f).ToString());
                    }
                    else
                    {
                        itemHolder.lbloldprice.Visibility = Android.Views.ViewStates.Invisible;
                        itemHolder.cvcvoffpercent.Visibility = Android.Views.ViewStates.Invisible;
                        
                    }

                    // The strike-through is set even when the old price is hidden, so it is
                    // already in place when the view is reused.
                    itemHolder.lbloldprice.PaintFlags = PaintFlags.StrikeThruText;


                }

            }

            // The title is shortened by Globalfunction.Summary with a limit of 50 before display.
            itemHolder.lbltitle.Text = Globalfunction.Summary(_lsTblItems[position].Title, 50, true);

            // Mode 3 skips image loading.
            if (_listmode != 3)
            {
                Globalfunction.loadlistimage(imgitem: itemHolder.imgitem, url: _lsTblItems[position].imgurl, context: _context);
            }
            
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

          

            View itemView;
            // Mode 1 and mode 2 have their own layouts, and any other value uses the plain list
            // row layout.
            if (_listmode==1)
            {
                itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowitemtablemodeitem, parent, false);
            }
            else if (_listmode==2)
            {
                DisplayMetrics metrics = _context.Resources.DisplayMetrics;
                itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowitemteme3, parent, false);
                // Each row is given a fixed width of the screen width divided by _iteminpage. For
                // example, 1080 / 2.2 ≈ 490.9, which Convert.ToInt32 rounds to 491 pixels. The
                // inflated height is kept.
                LinearLayout.LayoutParams layoutParamsmin = new LinearLayout.LayoutParams(Convert.ToInt32(metrics.WidthPixels / _iteminpage), itemView.LayoutParameters.Height);
                layoutParamsmin.SetMargins(1, 0, 1, 0);
                itemView.LayoutParameters = layoutParamsmin;
            }
            else
            {
                itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowitemlist, parent, false);
            }

            
            listviewholder vh = new listviewholder(itemView, OnClick);
            return vh;
        }

        public override int ItemCount
        {
            get { return _lsTblItems.Count; }
        }
    }
}
