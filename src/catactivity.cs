/*
 * Browses the category tree one level at a time inside a single activity. On start it checks
 * connectivity and shows either a retry screen or the list. LoadList downloads the children of a
 * category id and refills the shared recycler list in place. Taps come back from catadaptorrc
 * through catclick, which either drills down with LoadList or opens ListActivity for a leaf. A
 * header row shows the current parent, and tapping it reloads the grandparent level.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Widget;
using Android.Support.V7.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.Views;
using Android.Content;
using Android.Net;

namespace brasaren
{
    [Activity(Label = "دسته بندی", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class catactivity : AppCompatActivity
    {
        private LinearLayout _linearfather;
        private TextView _txtfather;
        /// <summary>
        /// _fatherid is the category whose children are listed, and _grandfatherid is its parent,
        /// which is the level the header row goes back to.
        /// </summary>
        private long _fatherid;
        private long _grandfatherid;
        /// <summary>
        /// Categories the user has entered. They are kept because each load replaces
        /// _lsTblCategories with the children, which would otherwise lose the parent's own record
        /// that holds its title and fatherid.
        /// </summary>
        private List<tblCategory> _selecteCategories = new List<tblCategory>();

        private catadaptorrc _catAdapterrc;
        private RecyclerView _catlistrc;
        private RecyclerView.LayoutManager _catlistRCLM;

        private List<tblCategory> _lsTblCategories;

        private ProgressBar _loadingpbcat;

        private Handler _timerhandeler;
        private string _searchstr;
        Toast toast;
        protected override void AttachBaseContext(Android.Content.Context newBase)
        {
            base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            internetchek();
            

        }
        private void loadactivity()
        {
            SetContentView(Resource.Layout.activitycatingeneral);

            _catlistrc = FindViewById<RecyclerView>(Resource.Id.cathermrltview);
            _catlistRCLM = new LinearLayoutManager(this);

            _loadingpbcat = FindViewById<ProgressBar>(Resource.Id.loadingbcat);

            _linearfather = FindViewById<LinearLayout>(Resource.Id.linearfather);

            _txtfather = FindViewById<TextView>(Resource.Id.txtfather);
            
            _linearfather.Click += _linearfather_Click;


            // Without the extra, _fatherid keeps its default of 0 and the top level is loaded.
            if (Intent.HasExtra("catid"))
            {
                _fatherid = Intent.GetLongExtra("catid", 0);

            }
            
            DownloadData.submitgoogleanalythicview("category :id=" + _fatherid.ToString(), this);
            LoadList(_fatherid);
            _catlistrc.RequestFocus();

            new Handler().Post(foothertoolbar);
        }
        void foothertoolbar()
        {
            try
            {

                var transaction = this.FragmentManager.BeginTransaction();
                var _frg = new toolbarfragment(this, 0, 0, true, "دسته بندی");
                transaction.Replace(Resource.Id.toolbarfragment, _frg);
                transaction.Commit();
            }
            catch (Exception)
            {
            }
        }
        private void internetchek()
        {
            if (!isonline())
            {
                SetContentView(Resource.Layout.noneinternetactive);
                Button ButRetry = FindViewById<Button>(Resource.Id.ButRetry);
                ButRetry.Click += Butretry_Click;

            }
            else
            {
                loadactivity();
            }
        }

        /// <summary>
        /// Rebuilds the activity only when connectivity is back; otherwise it shows a toast and
        /// stays on the retry screen.
        /// </summary>
        private void Butretry_Click(object sender, EventArgs e)
        {
            if (!isonline())
            {
                Toast.MakeText(this, "هنوز اتصال برقرار نیست !!", ToastLength.Short).Show();
            }
            else
            {
                loadactivity();
            }
        }
        private bool isonline()
        {
            try
            {
                var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                var activenetworkinfo = connectivityManager.ActiveNetworkInfo;


                // With no active network ActiveNetworkInfo is null, so this access throws and the
                // catch reports offline.
                return activenetworkinfo.IsConnected;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        private void _linearfather_Click(object sender, EventArgs e)
        {
            goto_parent();
        }

        private void loadListActivity(long catid)
        {
            var intent = new Intent(this, typeof(ListActivity));
            intent.PutExtra("catid", catid);
            // The title comes from the currently listed category with this id, so the id is
            // expected to be in _lsTblCategories.
            intent.PutExtra("cattitle", _lsTblCategories.Where(s => s.ID == catid).FirstOrDefault().title);
            StartActivity(intent);
        }


        internal void catclick(tblCategory category)
        {
            if (category.islast)
            {
                loadListActivity(category.ID);
            }
            else
            {
                LoadList(category.ID);
            }
        }

        private void goto_parent()
        {
            // Example: after drilling from the top level into a category whose fatherid is 0, this
            // loads 0, which fails the fatherid > 0 test and hides the header.
            LoadList(_grandfatherid);
        }

        private void _linearcatfather_Click(object sender, EventArgs e)
        {
            goto_parent();
        }
        /// <summary>
        /// Runs as async void, so failures are handled inside it. A non-empty searchstr hides the
        /// header row.
        /// </summary>
        private async void LoadList(long fatherid, string searchstr = "")
        {
            try
            {
                if (searchstr != "")
                {
                    _linearfather.Visibility = ViewStates.Gone;
                }
                _loadingpbcat.Visibility = ViewStates.Visible;
                List<tblCategory> catsdownload;
                // The header appears only when a list is already loaded, the id is positive and
                // not 38, and its record is found in the visible list or among the categories
                // entered earlier.
                if (_lsTblCategories != null && _lsTblCategories.Count > 0 && fatherid > 0 && fatherid != 38 && _selecteCategories.Concat(_lsTblCategories).Where(s => s.ID == fatherid).Any())
                {

                    if (!_selecteCategories.Where(s => s.ID == fatherid).Any())
                    {
                        // The record is copied from the visible list on first entry, so coming
                        // back to this level later still finds its title and parent after the list
                        // has been replaced.
                        _selecteCategories.Add(_lsTblCategories.Where(s => s.ID == fatherid).FirstOrDefault());
                    }

                    var _selecteCat = _selecteCategories.Where(s => s.ID == fatherid).Take(1).FirstOrDefault();

                    // Example: entering category 5 whose fatherid is 2 sets _grandfatherid to 2
                    // and shows 5's title, so tapping the header loads level 2.
                    _grandfatherid = _selecteCat.fatherid;
                    _txtfather.Text = _selecteCat.title;
                    _linearfather.Visibility = ViewStates.Visible;

                }
                else
                {
                    _linearfather.Visibility = ViewStates.Gone;

                }

                catsdownload =  await DownloadData.SelectAllCategory(this, fatherid, searchstr);

                _fatherid = fatherid;
                _searchstr = searchstr;
                // The adapter holds a reference to _lsTblCategories, so later loads clear and
                // refill that same list and then notify, instead of assigning a new list.
                if (_catAdapterrc == null)
                {
                    _lsTblCategories = catsdownload;
                    _catAdapterrc = new catadaptorrc(this, _lsTblCategories);
                    _catlistrc.SetAdapter(_catAdapterrc);
                    _catlistrc.SetLayoutManager(_catlistRCLM);
                }
                else
                {
                    _lsTblCategories.Clear();
                    _lsTblCategories.AddRange(catsdownload);
                    _catAdapterrc.NotifyDataSetChanged();
                }
            }
            catch (System.Exception)
            {
                // A failure while online is ignored. When offline, the list is emptied and a toast
                // is shown, unless the previous toast is still visible, so repeated failures do
                // not stack toasts.
                if (!isonline())
                {
                    if (toast == null || !toast.View.IsShown)
                    {
                        if (_lsTblCategories != null && _catAdapterrc != null)
                        {
                            _lsTblCategories.Clear();
                            _catAdapterrc.NotifyDataSetChanged();
                        }
                        toast = Toast.MakeText(this, "شما به اینترنت متصل نیستید !!", ToastLength.Short);
                        toast.Show();
                    }

                }
            }

            // Runs after both success and a caught failure, so the spinner is hidden either way.
            _loadingpbcat.Visibility = ViewStates.Gone;
        }
    }
}
