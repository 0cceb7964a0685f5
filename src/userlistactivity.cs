/*
 * An activity that shows either the user's price-tracking list or their recently seen items in a
 * right-to-left grid, depending on the "mod" intent extra. OnCreate reads that extra. If it is
 * missing, OnCreate returns early, so no data loads and no toolbar is built. Otherwise
 * load_user_list fetches data asynchronously and fills the RecyclerView, and a posted callback
 * places the toolbar fragment.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Support.V7.Widget;

namespace brasaren
{
	[Activity (Label = "userlist",Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class userlistactivity : Activity
	{

		private RecyclerView _rclist;
		private string _listmod;
		private TextView _txtnoitem;
		private ProgressBar _pb;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.userlist_layout);

			DownloadData.submitgoogleanalythicview("userlastactivity",this);


			_rclist = FindViewById<RecyclerView> (Resource.Id.List);
			_txtnoitem = FindViewById<TextView> (Resource.Id.TextViewNoitem);
			_pb = FindViewById<ProgressBar> (Resource.Id.pb);

			if ( Intent.HasExtra("mod") == true)
				_listmod = Intent.GetStringExtra ("mod");
			else
				return;

			load_user_list ();
			// Posting the call defers the fragment transaction until after OnCreate returns.
			new Handler().Post(() => { foothertoolbar();});
		}

		void foothertoolbar(){
			try{
				var _txt = "";
				// Only "userlist" gets the price-tracking title; any other mod value gets the
				// last-seen title.
				if (_listmod == "userlist") { _txt = "لیست پیگیری قیمت"; }else{ _txt = "آخرین مشاهدات";}
				var ft = FragmentManager.BeginTransaction();
				var toolbarfragment = new toolbarfragment(this, 0, 0, true,_txt);
				ft.Replace(Resource.Id.mypgetoolbar, toolbarfragment);
				ft.Commit();
			}catch{
			}
		}

		/// <summary>
		/// This method is async void, so callers cannot await it. Both branches catch their own
		/// exceptions, which lets the progress bar be hidden at the end in every case.
		/// </summary>
		async void load_user_list ()
		{
			_pb.Visibility = Android.Views.ViewStates.Visible;

			var user = globalvar.currentuser (this);
			var deviceid = globalvar.getandroidid (this);

			// Any mod value other than "userlist" falls through to the last-seen branch.
			if (_listmod == "userlist") {
				try{
					var _list = await DownloadData.Selectuserpricelist (user.id);

					//show or hide no item
					if (_list == null || _list.Count == 0)
						_txtnoitem.Visibility = Android.Views.ViewStates.Visible;
					else
						_txtnoitem.Visibility = Android.Views.ViewStates.Gone;

					// In this branch the adapter and layout manager are set even when the list is
					// null or empty, unlike the last-seen branch.
					var _adapter = new ListAdapterRC (this, _list, 2, 2.2);
					_rclist.SetLayoutManager (new GridLayoutManagerRTL(this, Globalfunction.calculateNoOfColumns(this)));
					_rclist.SetAdapter (_adapter);
				}catch{
					// Any failure in the download or the binding just shows the no-items text.
					_txtnoitem.Visibility = Android.Views.ViewStates.Visible;
				}
			} else {
				try{
					var _list = await DownloadData.SelectLastseenUserItem (user.id, deviceid, 30);
					//show or hide no item
					if (_list == null || _list.Count == 0)
						_txtnoitem.Visibility = Android.Views.ViewStates.Visible;
					else{
						// The grid is built only when items exist, so an empty result leaves the
						// RecyclerView without an adapter.
						var _adapter = new ListAdapterRC (this, _list, 2, 2.2);
						_rclist.SetLayoutManager (new GridLayoutManagerRTL(this, Globalfunction.calculateNoOfColumns(this)));
						_rclist.SetAdapter (_adapter);					
					}
				}catch{
					_txtnoitem.Visibility = Android.Views.ViewStates.Visible;
				}
			}

			_pb.Visibility = Android.Views.ViewStates.Gone;
		}
	}
}
