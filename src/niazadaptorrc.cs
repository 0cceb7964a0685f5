/*
 * Binds a list of tblniazitem records to recycler rows inflated from niaz_row. The holder looks up
 * a row's text and image views once, the adapter fills them for each position, and a tap opens the
 * item's URL with its title through Globalfunction.openlinlk. The list is kept by reference and
 * not copied, so the count and bound rows follow whatever the caller does to it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace brasaren
{
    public class niazadaptorholder : RecyclerView.ViewHolder
    {
        public TextView txttitle { get; private set; }
        public TextView txtmahal { get; private set; }
        public TextView txtprice { get; private set; }
        public TextView txtintime { get; private set; }
        public ImageView imgniaz { get; private set; }
        public niazadaptorholder(View itemView, Action<int> listener) : base(itemView)
        {
            txttitle = itemView.FindViewById<TextView>(Resource.Id.txttitle);
            txtmahal = itemView.FindViewById<TextView>(Resource.Id.txtmahal);
            txtprice = itemView.FindViewById<TextView>(Resource.Id.txtprice);
            txtintime = itemView.FindViewById<TextView>(Resource.Id.txtintime);
            imgniaz = itemView.FindViewById<ImageView>(Resource.Id.imgniaz);
            // Position is read when the row is tapped, not when the holder is built, so a recycled
            // row reports the item it currently shows.
            itemView.Click += (sender, e) => listener(Position);
        }
    }

    public class niazadaptorrc : RecyclerView.Adapter
    {
        List<tblniazitem> _lstniaz;
        Activity _context;

        public niazadaptorrc(Activity context, List<tblniazitem> lstniaz)
        {
            _context = context;
            _lstniaz = lstniaz;
        }

        void OnClick(int position)
        {
            Globalfunction.openlinlk(_lstniaz[position].URL, _lstniaz[position].title, _context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Only holders made in OnCreateViewHolder arrive here; any other holder type would
            // leave vh null and the next line would throw.
            var vh = holder as niazadaptorholder;
            vh.txttitle.Text = _lstniaz[position].title;
            vh.txtmahal.Text = _lstniaz[position].mahal;
            vh.txtprice.Text = _lstniaz[position].price;
            vh.txtintime.Text = _lstniaz[position].intimestr;
            // The image loads asynchronously, with nopic used as both the placeholder and the
            // error image.
            Globalfunction.loadlistimage(vh.imgniaz, _lstniaz[position].mainimg, _context, Resource.Drawable.nopic, Resource.Drawable.nopic);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.niaz_row, parent, false);
            return new niazadaptorholder(itemView, OnClick);
        }

        public override int ItemCount
        {
            get { return _lstniaz.Count; }
        }
    }
}
