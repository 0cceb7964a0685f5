/*
 * Shows a list of tblitemproperties rows in a RecyclerView, where each row is either a group
 * heading or an attribute/value pair whose value has HTML stripped. Rows alternate backgrounds by
 * position parity. While binding, it raises endoflist near the end of the list and uplimitevents
 * inside a four-position window starting at uplimit, so a host can load more data. Row clicks
 * reach ItemClick through OnClick, which each view holder receives.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;

namespace brasaren
{
    public class itempropertiesadapterRC : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> endoflist;
        public event EventHandler<int> uplimitevents;
        /// <summary>
        /// The constructor replaces this initial list with the caller's list reference, so later
        /// changes the caller makes to that list show up in ItemCount and binding.
        /// </summary>
        List<tblitemproperties> _lsTblitempropertieses = new List<tblitemproperties>();
        private Activity _context;
        /// <summary>
        /// The uplimit window is active only when this value is above zero.
        /// </summary>
        public int uplimit=0;
        public int downlimit=0;

        public itempropertiesadapterRC(Activity context, List<tblitemproperties> lsTblitempropertieses)
        {

            _lsTblitempropertieses = lsTblitempropertieses;
            _context = context;
        }


        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as itempropertiesvholder;
        
            // Fires for the last two positions: with Count 20, positions 18 and 19 give 2 and 1
            // and fire, while 17 gives 3 and does not.
            if (( _lsTblitempropertieses.Count- position) <= 2)
            {
                if (endoflist != null)
                endoflist(this, position);
            }

            // With uplimit 10, binding positions 10 through 13 raises the event; 14 and above do
            // not.
            if (uplimit>0 && position>=uplimit && position <(uplimit + 4) )
            {
                if (uplimitevents != null)
                uplimitevents(this, position);
            }
         
                // Each branch sets the visibility of both layouts because recycled holders may
                // last have shown the other kind of row.
                if (!string.IsNullOrEmpty(_lsTblitempropertieses[position].grouptitle))
            {
                vh.txthead.Text = _lsTblitempropertieses[position].grouptitle;
                vh.llhead.Visibility = ViewStates.Visible;
                vh.llattval.Visibility = ViewStates.Gone;
                vh.llhead.SetBackgroundColor(position % 2 == 0 ? Color.AliceBlue : Color.Transparent);
            }
            else
            {
                vh.txtatt.Text = _lsTblitempropertieses[position].atttitle;
                // "<br />" is first turned into "<br/>" so both forms become a newline. For
                // "a<b>b</b><br />c" this gives "a<b>b</b>\nc", and the regex on the next line
                // removes the remaining tags to give "ab\nc".
                vh.txtattval.Text = _lsTblitempropertieses[position].val.Replace("<br />", "<br/>").Replace("<br/>", "\n");
                vh.txtattval.Text = System.Text.RegularExpressions.Regex.Replace(vh.txtattval.Text, "<.*?>", string.Empty);
                vh.llhead.Visibility = ViewStates.Gone;
                vh.llattval.Visibility = ViewStates.Visible;
                vh.llattval.SetBackgroundColor(position % 2 == 0 ? Color.AliceBlue : Color.Transparent);
            }


        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView =
                LayoutInflater.From(parent.Context).
                Inflate(Resource.Layout.itempropertiesrowlayout, parent,
                false);

            // OnClick is handed to the holder so a tap reports that row's position through
            // ItemClick.
            var vh = new itempropertiesvholder(itemView, OnClick);
            return vh;
        }

        public override int ItemCount
        {
            get { return _lsTblitempropertieses.Count; }
        }

     
    }



}
