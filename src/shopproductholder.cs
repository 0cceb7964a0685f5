/*
 * Holds the views of one offer row, looking each one up once from the inflated layout, so the
 * adapter can set them on every bind without searching the layout again. A tap anywhere on the row
 * is passed to a callback together with the row's current position.
 */
using System;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;

namespace brasaren
{
    public class shopproductholder : RecyclerView.ViewHolder
    {
        public TextView txtitemtitle { get; private set; }
        public TextView txtshoptitle { get; private set; }
        public TextView txtlocation { get; private set; }
        public TextView txtgaranty { get; private set; }
        public TextView txtprice { get; private set; }
        public ImageView imgshoplogo { get; private set; }
        public ImageButton imgbutshopinfo { get; private set; }
        public LinearLayout llmain { get; private set; }
        public Android.Support.V7.Widget.CardView cvmain { get; private set; }
        public LinearLayout llgozaresh { get; private set; }

        public TextView txtgotoshop { get; private set; }
        public Android.Support.V7.Widget.CardView cvgotoshop { get; private set; }
        public TextView lbloldprice { get; private set; }
        public Android.Support.V7.Widget.CardView cvoffpercent { get; private set; }

        public TextView txtoffpercent { get; private set; }

        /// <summary>
        /// The listener takes the position, and the position is read at tap time rather than when
        /// the holder is built. This matters because one holder is reused for many positions.
        /// </summary>
        public shopproductholder(View itemView, Action<int> listener) : base(itemView)
        {
            txtitemtitle = itemView.FindViewById<TextView>(Resource.Id.txtitemtitle);
            txtshoptitle = itemView.FindViewById<TextView>(Resource.Id.txtshoptitle);
            txtlocation = itemView.FindViewById<TextView>(Resource.Id.txtlocation);
            txtgaranty = itemView.FindViewById<TextView>(Resource.Id.txtgaranty);
            txtprice = itemView.FindViewById<TextView>(Resource.Id.txtprice);
            cvmain = itemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvmain);
            // ItemView is the base-class property filled from itemView by base(itemView), so
            // lookups through either name search the same row layout.
            llgozaresh = ItemView.FindViewById<LinearLayout>(Resource.Id.llgozaresh);
            imgshoplogo= itemView.FindViewById<ImageView>(Resource.Id.imgshoplogo);
            txtgotoshop = ItemView.FindViewById<TextView>(Resource.Id.txtgotoshop);
            cvgotoshop = ItemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvgotoshop);
            llmain = itemView.FindViewById<LinearLayout>(Resource.Id.llmain);
            llmain = itemView.FindViewById<LinearLayout>(Resource.Id.llmain);
            lbloldprice= ItemView.FindViewById<TextView>(Resource.Id.lbloldprice);
            cvoffpercent = ItemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvoffpercent);
            txtoffpercent = ItemView.FindViewById<TextView>(Resource.Id.txtoffpercent);

            // base.Position returns whatever position the holder is bound to when the tap happens,
            // which keeps the callback correct after recycling.
            itemView.Click += (sender, e) => listener(base.Position);
        }
    }
}
