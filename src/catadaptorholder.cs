/*
 * Holds the title and card views of one category row and forwards a tap on the row to the
 * adapter's listener, passing the row's position at the moment of the tap.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace brasaren
{
    public class catadaptorholder : RecyclerView.ViewHolder
    {
        public TextView txttitle { get; private set; }
        public CardView cvcatitem { get; private set; }
        public catadaptorholder(View itemView, Action<int> listener) : base(itemView)
        {
            txttitle = itemView.FindViewById<TextView>(Resource.Id.txttitle);
            cvcatitem = itemView.FindViewById<CardView>(Resource.Id.cvcatitem);

            itemView.Click += (sender, e) => listener(Position);
        }
    }
}
