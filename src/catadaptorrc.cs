/*
 * Binds a list of categories to a RecyclerView in a mode chosen by cattype, which decides the row
 * layout, whether rows animate when bound, and what a tap does. The list is held by reference, so
 * the owner can change it and call NotifyDataSetChanged, and ItemCount reads its live count. Each
 * holder created here calls back into OnClick with the tapped position.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace brasaren
{
    public class catadaptorrc : RecyclerView.Adapter
    {
        int _cattype;
        List<tblCategory> _lsTblCategories;
        Activity _context;
        public catadaptorrc(Activity context, List<tblCategory> lsTblCategories, int cattype = 1, string searchstr = "")
        {
            _context = context;
            _cattype = cattype;
            _lsTblCategories = lsTblCategories;
        }
        void OnClick(int position)
        {
            // Mode 3 navigates by starting activities: a leaf opens ListActivity, id 0 returns to
            // mainactivity, and any other category opens a new catactivity for that id.
            if (_cattype == 3)
            {
                var reqlast = _lsTblCategories[position].islast;
                if (reqlast)
                {
                    Intent intent = new Intent(_context, typeof(ListActivity));
                    intent.PutExtra("catid", _lsTblCategories[position].ID);
                    intent.PutExtra("cattitle", _lsTblCategories[position].title);
                    _context.StartActivity(intent);
                }
                else {
                     if (_lsTblCategories[position].ID == 0)
                    {
                        Intent intent = new Intent(_context, typeof(mainactivity));
                        // ClearTop closes activities above mainactivity if one is already running,
                        // and this screen is finished as well.
                        intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        _context.StartActivity(intent);
                        _context.Finish();
                    }
                    else {

                        Intent intent = new Intent(_context, typeof(catactivity));
                        intent.PutExtra("catid", _lsTblCategories[position].ID);
                        _context.StartActivity(intent);
                    }
                    
                    return; 
                }
            }
            else if (_context is catactivity cat) {
                cat.catclick(_lsTblCategories[position]);
            }
            else {
                Intent intent = new Intent(_context, typeof(ListActivity));
                intent.PutExtra("catid", _lsTblCategories[position].ID);
                // A category that carries findstr passes it on as searchincat and prefixes it to
                // the title; for example findstr "x" and title "y" give the title "x-y".
                if (_lsTblCategories[position].findstr != null && _lsTblCategories[position].findstr != "") {
                    intent.PutExtra("searchincat", _lsTblCategories[position].findstr);
                    intent.PutExtra("cattitle", _lsTblCategories[position].findstr +"-"+ _lsTblCategories[position].title);
                }
                else {

                    intent.PutExtra("cattitle", _lsTblCategories[position].title);
                }

                
                _context.StartActivity(intent);
            }

        
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as catadaptorholder;
            vh.txttitle.Text = _lsTblCategories[position].title;

            try
            {
                vh.cvcatitem.Tag = position;
            }
            catch (Exception)
            {
            }
            
            // Every bind outside mode 3 replays the row animation, including rows that are bound
            // again while scrolling.
            if (_cattype != 3)
            {
                Animation l1 = AnimationUtils.LoadAnimation(_context, Resource.Animation.anim);

                vh.ItemView.StartAnimation(l1);
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;
            // cattype 1 and 2 each have their own row layout; any other value, mode 3 included,
            // uses itemcategories.
            if (_cattype == 1)
            {
                itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemcatactivity, parent, false);

            }
            else if (_cattype == 2)
            {
                itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cateditemactivity, parent, false);

            }
            else
            {

                itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemcategories, parent, false);
            }
            var vh = new catadaptorholder(itemView, OnClick);
            return vh;
        }


        public override int ItemCount
        {
            get { return _lsTblCategories.Count; }
        }
    }
}
