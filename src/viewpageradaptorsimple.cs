using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using Java.Lang;
using Android.Graphics;
using Android.Support.V4.View;

namespace brasaren
{
	/// <summary>
	/// A PagerAdapter that shows one image page per URL in the list passed in, inflating
	/// bannerslider_layout for each page and loading its image through
	/// Globalfunction.loadlistimage. A tap on a page raises isclick with that page's position.
	/// GetItemPosition always returns PositionNone, so every data-set change makes the pager
	/// rebuild all pages.
	/// </summary>
	public class viewpageradaptorsimple :PagerAdapter
	{
		Activity _context;
		private List<string> _lstpics;
		private List<View> _ViewliList;
		private bool _isfit;

		public event EventHandler<int> isclick;

		public viewpageradaptorsimple(Activity context, List<string> lstpics, bool isfit = false){
			_context = context;
			_lstpics = lstpics;
			_isfit = isfit;
			_ViewliList = new List<View>();
		}


		public override bool IsViewFromObject (View view, Java.Lang.Object obj)
		{
			// Each page object is the inflated view itself, so an identity comparison is enough.
			return view == obj;
		}

		public override int Count {
			get { return _lstpics.Count;}
		}


		public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
		{

			View item = _ViewliList.Where(s=>s.Tag.ToString() == _lstpics[position]).FirstOrDefault();
			if (item != null) {
				container.AddView (item);
				return item;
			}



			var itemview = LayoutInflater.From (container.Context).Inflate (Resource.Layout.bannerslider_layout, container, false);
			// The position stored here is what View_Click reads back and reports through isclick.
			itemview.Tag = position;
			itemview.Click += View_Click;
			ImageView imageView = itemview.FindViewById<ImageView> (Resource.Id.imageview);
			// With _isfit set, images are center-cropped; otherwise the layout's own scale type
			// applies.
			if(_isfit){
				imageView.SetScaleType (ImageView.ScaleType.CenterCrop);
			}
			var ic = Resource.Drawable.noimage;
			Globalfunction.loadlistimage (imageView, _lstpics[position],_context, ic, ic);

			container.AddView (itemview);
			return itemview;
		}

		void View_Click (object sender, EventArgs e)
		{
			// The null check avoids an exception when nothing has subscribed to isclick.
			if (isclick != null)
				isclick (this, (int)((View)sender).Tag);
		}

		public override int GetItemPosition (Java.Lang.Object @object)
		{
			return PositionNone;
		}

		public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object obj)
		{
			// The object given here is the view returned by InstantiateItem, so the cast to View
			// holds.
			container.RemoveView ((View)obj);
		}


	}


}
