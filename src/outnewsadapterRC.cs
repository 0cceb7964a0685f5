/*
 * Binds tbloutnews records to recycler rows inflated from outnews_row. Each holder caches its
 * title, summary and image views, binding fills them from the item at the position, and a tap
 * opens the item's url with its title through Globalfunction.openlinlk, in the in-app or the
 * external browser.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace brasaren
{
    public class outnewsholder : RecyclerView.ViewHolder
    {
        public TextView txttitle { get; private set; }
        public TextView txtsummry { get; private set; }
        public ImageView imgnews { get; private set; }
        public outnewsholder(View itemView, Action<int> listener) : base(itemView)
        {
            txttitle = itemView.FindViewById<TextView>(Resource.Id.txttitle);
            txtsummry = itemView.FindViewById<TextView>(Resource.Id.txtsummry);
            imgnews = itemView.FindViewById<ImageView>(Resource.Id.imgnews);
            // Position is read at tap time, so the listener gets the row's current index after
            // recycling.
            itemView.Click += (sender, e) => listener(Position);
        }
    }

    public class outnewsadapterRC : RecyclerView.Adapter
    {
        List<tbloutnews> _lsttbloutnews;
        Activity _context;

        public outnewsadapterRC(Activity context, List<tbloutnews> lsttbloutnews)
        {
            _context = context;
            _lsttbloutnews = lsttbloutnews;
        }

        void OnClick(int position)
        {
            Globalfunction.openlinlk(_lsttbloutnews[position].url, _lsttbloutnews[position].title, _context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as outnewsholder;
            vh.txttitle.Text = _lsttbloutnews[position].title;
            // A summary over 150 characters is cut to 150 and given three dots; a null summary
            // shows as empty.
            vh.txtsummry.Text = Globalfunction.Summary(_lsttbloutnews[position].summry, 150, true);
            // An image path not starting with http is joined to the main site address inside
            // loadlistimage.
            Globalfunction.loadlistimage(vh.imgnews, _lsttbloutnews[position].img, _context, Resource.Drawable.nopic, Resource.Drawable.nopic);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.outnews_row, parent, false);
            return new outnewsholder(itemView, OnClick);
        }

        public override int ItemCount
        {
            get { return _lsttbloutnews.Count; }
        }
    }
}
