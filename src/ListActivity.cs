/*
 * Shows a paged, filterable product list with a collapsible category grid above it, starting from
 * a deep link, intent extras or an empty search screen. OnCreate checks connectivity, then
 * loadactivity binds views and picks a start mode. Every sort, brand, filter, search and paging
 * path funnels into LoadList, which compares its arguments with the fields holding the last
 * successful query, fetches a page through DownloadData.SelectAllItem, and only then overwrites
 * those fields. Page 0 loads also refresh the category grid through LoadCat. Toolbar and category
 * panel heights are animated by ValueAnimators, a drag handle and limit events raised by
 * ListAdapterRC, and the animating flag keeps toolbar animations from overlapping.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System.Collections.Generic;
using System;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Content;
using Android.Support.V4.View;
using Android.Net;
using Android.Views;
using Newtonsoft.Json;
using Android.Animation;
using System.Linq;
using Android.Text;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Speech;
using Android.Runtime;
using Java.Lang;

namespace brasaren
{
    /// <summary>
    /// Registered for VIEW intents with the custom scheme below, so a browsable link can open a
    /// category; loadactivity reads the link's id query parameter. The activity is its own touch
    /// listener for dragging the category panel's handle.
    /// </summary>
    [Activity(Label = "ListActivity", Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataSchemes = new[] { "emallsappcats" })]
    public class ListActivity : Activity,View.IOnTouchListener
    {
        RecyclerView _itemlistRC;
        RecyclerView.LayoutManager _itemlistRCLM;
        RecyclerView _RCcat;
        List<tblCategory> _catlst;
        LinearLayout _llcatlist;
        // Page size passed to every SelectAllItem call; pages are numbered from 0 in _currentpage.
        short _itemperpage = 10;
        List<tblItem> _lstItems;
        ListAdapterRC _listAdapterRC;
        List<tblItem> _lstcats;
        ListAdapterRC _listcatadaptorrc;
        // The fields from here to _onlyhasprice hold the query of the last successful LoadList.
        // LoadList compares incoming arguments against them to decide whether to reload, clear or
        // skip, and writes them only after a page arrives.
        string _searchstr = "";
        string _sort = "visit";
        string _sortdirection = "desc";
        short _currentpage = 0;
        string _catititle = "";
        long _catid = 0;
        long _brandid = 0;
        // Bounds as last passed to LoadList; filter_set passes ten times the values typed into the
        // dialog, so these differ from fromval and toval.
        long _minprice = 0;
        long _maxprice = 0;
        bool _onlyhasprice = false;
       
        ProgressBar _loadingpb;
        EditText _txtsearch;
        Handler _timerhandeler;
        Handler _timerhandeler2;
        Action _timerAction;
        RadioButton _rdovisit, _rdopricedesc, _rdopriceasc, _rdodescountdesc;

        LinearLayout _llbrand, _llsort, _llfiltr;
        RadioGroup _brandradiogroup;
        Android.Widget.SearchView _searchViewBrand;
        List<tblBrand> lsTblBrands;
        string _filterstr = "";
        TextView _txtpricerange;
        CheckBox _chkonlyhasprice;
        EditText _txtto, _txtfrom;
        // Price bounds as typed in the filter dialog, kept across openings to refill its fields; 0
        // means no bound on that side.
        long fromval = 0;
        long toval = 0;
        // Ids of the filter checkboxes ticked at the last confirm, used to re-tick them when the
        // dialog is rebuilt.
        List<int> _SelectedFilters = new List<int>();
        LinearLayout _linearLayoutfilter;
        LinearLayout _llshowmore, _llcontrols;
        ImageButton _imgbutbacksearch;
        LinearLayout _llsearch;
        // LoadList returns immediately whenever this is positive.
        long _userlistid = 0;
        ImageButton _imgclearsearch;
        // Height of _llcatlist captured on the first updatecatlistlayout call and restored on
        // later calls.
        int defaultcatlinierheight = 0;
        // Set when a page comes back empty so further paging stops; reset whenever LoadList clears
        // the list.
        bool endoflist = false;
        Toast toast;
        // Select string of the last load, passed on when the adapter asks for the next page.
        string _selecrstr = "";
        // View mode 1, 2 or 3, cycled by the toolbar action and persisted under listviewmode.
        int _listmod = 2;
        ImageButton _imgbutmic;
        TextView _txtnoitem;
        // True while a toolbar show or hide animation runs; cleared in Animator_AnimationEnd.
        // Scroll and adapter limit handlers ignore their triggers while it is set.
        bool animating;
        FrameLayout _ftagmentoolbar;
        // Full toolbar height, captured the first time a scroll or limit event fires and used as
        // the start or end value of the toolbar animations.
        int _defaulttooolbarsize = 0;
        toolbarfragment _toolbarfragment;
        ImageView _imgbutup;
        int _yDelta;
        // Offset between the touch Y and the category panel height at touch down, so that during a
        // drag the panel edge stays the same distance from the finger.
        int _Delta2;
        int _Delta3;
        LinearLayout _llmainlist;
        // Set when the adapter's up-limit event collapses the panel; chnagecatheght then hides the
        // panel once it reaches minimum height. The down-limit event clears it.
        bool _hidecat;
        protected override void AttachBaseContext(Context newBase)
        {
            // Wraps the base context with CalligraphyContextWrapper so views inflated by this
            // activity go through that library's font handling.
            base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // No layout is set here; internetchek chooses between the offline screen and the full
            // list layout.
            internetchek();
        }
        int _lllistmaxheght = 0;
        // Caches the tallest height the category panel may reach: screen height minus the panel's
        // top offset from Globalfunction.getRelativeTop. For example, a 1920 px screen with the
        // panel top at 400 gives 1520. The cached value is reused until forcerenew is true, which
        // Animator_AnimationEnd passes because showing or hiding the toolbar moves the panel's
        // top. A result of 0 or less is not treated as cached.
        private int calulatelistmaxheight(bool forcerenew=false)
        {
            if (_lllistmaxheght>0 && forcerenew==false)
            {
                return _lllistmaxheght;
            }
            var dm = this.Resources.DisplayMetrics;
            _lllistmaxheght = dm.HeightPixels- Globalfunction.getRelativeTop(_llcatlist);
            return _lllistmaxheght;
        }
     
        // Binds views and handlers, then picks the start mode from the intent. It must run after
        // connectivity is confirmed, and the retry button runs it again, inflating a fresh layout
        // and attaching handlers to the new views.
        void loadactivity()
        {
            SetContentView(Resource.Layout.ListActivity);
            _ftagmentoolbar = FindViewById<FrameLayout>(Resource.Id.toolbarfragment);
            _imgclearsearch = FindViewById<ImageButton>(Resource.Id.imgclearsearch);
            _imgclearsearch.Click += _imgclearsearch_Click;

            _itemlistRC = FindViewById<RecyclerView>(Resource.Id.itemlistRC);
            _imgbutup = FindViewById<ImageButton>(Resource.Id.imgbutup);

            _loadingpb = FindViewById<ProgressBar>(Resource.Id.loadingpb);
            _txtsearch = FindViewById<EditText>(Resource.Id.txtsearch);
            _llbrand = FindViewById<LinearLayout>(Resource.Id.llbrand);
            _llsort = FindViewById<LinearLayout>(Resource.Id.llsort);
            _llfiltr = FindViewById<LinearLayout>(Resource.Id.llfiltr);
            _llcontrols = FindViewById<LinearLayout>(Resource.Id.llcontrols);
            _llsearch = FindViewById<LinearLayout>(Resource.Id.llsearch);
            _imgbutmic = FindViewById<ImageButton>(Resource.Id.imgbutmic);
            _txtnoitem = FindViewById<TextView>(Resource.Id.txtnoitem);
         
            _RCcat = FindViewById<RecyclerView>(Resource.Id.catlist);
            _llcatlist = FindViewById<LinearLayout>(Resource.Id.llcatlist);
            _llshowmore = FindViewById<LinearLayout>(Resource.Id.llshowmore);
            _llmainlist= FindViewById<LinearLayout>(Resource.Id.llmainlist);
            _imgbutup.Click += _imgbutup_Click;
            _txtsearch.TextChanged += _txtsearch_TextChanged;
            _txtsearch.EditorAction += _txtsearch_EditorAction;
            _llsort.Click += _butsorting_Click;
            _llbrand.Click += _butbrands_Click;
            _llfiltr.Click += _butfilter_Click1;
            _imgbutmic.Click += _imgbutmic_Click;
            _imgbutbacksearch =FindViewById<ImageButton>(Resource.Id.imgbutbacksearch);
            _imgbutbacksearch.Click += _imgbutbacksearch_Click;
            _llshowmore.Click += _cvshowmore_Click;
            _llshowmore.SetOnTouchListener(this);
            // getdefaultview must run before the toolbar is built so that updatelisticon sees the
            // stored mode.
            getdefaultview();
            // A deep link supplies the category as its id query parameter; Convert.ToInt64 returns
            // 0 for a missing (null) parameter. The load is forced, so it runs even though page 0
            // equals _currentpage.
            var uri = this.Intent.Data;
            if (uri != null)
            {
                var id = uri.GetQueryParameter("id");
                var catid = System.Convert.ToInt64(id);
                LoadList(0, _searchstr, _sort, _sortdirection, catid, _filterstr, _brandid, _onlyhasprice, true, _minprice, _maxprice, _selecrstr);
            } 
            // Extras from another screen set the category, title, search text and optionally a
            // sort key; a sort key of two characters or fewer keeps the default visit sort.
            if (Intent.HasExtra("catid"))
            {
                var catid = Intent.GetLongExtra("catid", 0);
                _catititle = Intent.GetStringExtra("cattitle");
                _searchstr = Intent.GetStringExtra("searchincat");
                var sort = Intent.GetStringExtra("sort");
                if (sort != null && sort.Length > 2)
                {
                    _sort=sort;
                }
                LoadList(0, _searchstr, _sort, _sortdirection,catid,_filterstr, _brandid, _onlyhasprice, true, _minprice, _maxprice, _selecrstr);
                DownloadData.submitgoogleanalythicevent("list", "load list by cat and search: "+_catititle +" : "+_searchstr, this);
                DownloadData.submitgoogleanalythicview("list " + _catititle + " : " + _searchstr, this);

                // The title has already gone into the analytics strings above in its raw form;
                // this fallback applies to the toolbar fragment that is built afterwards.
                if (_catititle == null)
                {
                    _catititle = "";
                }

            }
            else if (Intent.HasExtra("topitem"))
            {
                // A top-items entry carries the whole query as JSON, so every LoadList argument
                // comes from it. The sort, brand and filter controls are hidden, which also makes
                // showtutorial return early.
                tbltopitems tp = JsonConvert.DeserializeObject<tbltopitems>(Intent.GetStringExtra("topitem"));
                _catititle = tp.maintitle;
                _llcontrols.Visibility = ViewStates.Gone;
                LoadList(0, tp.searchstr, tp.sort, tp.sortmod, tp.catid, tp.filter, tp.brandid, tp.onlyhasprice, true, tp.minprice, tp.maxprice,tp.selectstr);
                DownloadData.submitgoogleanalythicview("list top " + _catititle, this);

            }
            else  if(Intent.HasExtra("searchmod"))
            {
                // Search mode shows only the search bar. The list appears when LoadList gets
                // items, and the category panel appears when LoadCat gets categories, after text
                // is typed.
                _llsearch.Visibility = ViewStates.Visible;
                _ftagmentoolbar.Visibility = ViewStates.Gone;
                _llcontrols.Visibility = ViewStates.Gone;
                _itemlistRC.Visibility = ViewStates.Gone;
                _llcatlist.Visibility = ViewStates.Gone;
                DownloadData.submitgoogleanalythicview("list searchmod", this);
            }
            // Posted so the toolbar fragment is created after the current setup finishes. Its
            // constructor receives the icon from updatelisticon, which also installs the layout
            // manager that LoadList attaches when it first creates the adapter.
            new Handler().Post(() => { foothertoolbar(); });
            
            new Handler().PostDelayed(showtutorial, 2000);

        }
        // Counts how many times the list screen with visible controls has opened, stored under
        // tutorialshowlist. On the first count it shows a hint on the sort icon and on the second
        // a hint on the filter icon; from the third on nothing is shown. The count is not
        // incremented when the controls are hidden, and any exception is swallowed.
        public void showtutorial()
        {
            try
            {
                
                if (_llcontrols.Visibility == ViewStates.Gone)
                {
                    return;
                }
                ISharedPreferences pref = GetSharedPreferences("Norrario", FileCreationMode.Private);
                int tutorialshowlist = pref.GetInt("tutorialshowlist", 0);
                tutorialshowlist++;
                pref.Edit().PutInt("tutorialshowlist", tutorialshowlist).Commit();
                switch (tutorialshowlist)
                {
                    case 1:
                      ImageView _imgbutsor = FindViewById<ImageView>(Resource.Id.imgbutsor);
                    
                        Globalfunction.showtutorial(this, _imgbutsor, "برای مرتب سازی نتایج از این قسمت استفاده کنید",false);
                        
                        break;
                    case 2:
                        ImageView _imgbutfilter = FindViewById<ImageView>(Resource.Id.imgbutfilter);
                        Globalfunction.showtutorial(this, _imgbutfilter, "اگه میخواین فقط کالاهای یه سازنده رو مشاهده کنید از این قسمت استفاده کنید",false);

                        break;
                }
            }
            catch
            {

            }
        }
        // Scrolls the list back to its first item; the button is shown while the toolbar is
        // hidden.
        private void _imgbutup_Click(object sender, EventArgs e)
        {
            _itemlistRC.SmoothScrollToPosition(0);
        }
       // The handle's Tag records the panel state. showcat sets "up" after expanding, so a tap
       // then collapses; "down" or "" expands. If Tag is still unset, the exception from ToString
       // is caught and the tap does nothing.
       private void _cvshowmore_Click(object sender, EventArgs e)
        {


            try
            {

                if (_llshowmore.Tag.ToString() == "up")
                {
                    hidecat(300);
                }
                else
                {
                    showcat(300);
                }

            }
            catch
            {

            }

        }
        // Expands the category panel from its current height to the bottom of the screen over the
        // given duration, driving the height through Animator_Update_cat. It does nothing while no
        // categories are loaded.
        private void showcat(int duration=300)
        {
            if (_catlst == null || _catlst.Count == 0)
            {
                return;
            }
            var dm = this.Resources.DisplayMetrics;
            var scaleDownAnim = ValueAnimator.OfInt(_llcatlist.Height, dm.HeightPixels- Globalfunction.getRelativeTop(_llcatlist));
            scaleDownAnim.SetDuration(duration);
            scaleDownAnim.Update += Animator_Update_cat;
            scaleDownAnim.Start();
            _llshowmore.Tag = "up";

        }
        // Collapses the panel down to the height of the _llshowmore handle, so the handle stays
        // visible. Tag becomes "down", so the next tap expands.
        private void hidecat(int duration=300)
        {
            if (_catlst == null || _catlst.Count == 0)
            {
                return;
            }
            var scaleDownAnim = ValueAnimator.OfInt(_llcatlist.Height, _llshowmore.Height);
            scaleDownAnim.SetDuration(duration);
            scaleDownAnim.Update += Animator_Update_cat;
            scaleDownAnim.Start();
            _llshowmore.Tag = "down";
        }
        // Brings the panel to 150 dp while the user types a search. It skips when the panel is not
        // laid out (height 0) or is already at exactly that height. Tag is cleared, so the next
        // handle tap expands.
        private void halfcatview(int duration=300)
        {
            if (_catlst == null || _catlst.Count == 0)
            {
                return;
            }
            if (_llcatlist.Height==0)
            {
                return;
            }
            if (_llcatlist.Height == Globalfunction.getdpval(150,this))
            {
                return;
            }
            var scaleDownAnim = ValueAnimator.OfInt(_llcatlist.Height, Globalfunction.getdpval(150, this));
            scaleDownAnim.SetDuration(duration);
            scaleDownAnim.Update += Animator_Update_cat;
            scaleDownAnim.Start();
            _llshowmore.Tag = "";
        }
        // Every animation frame goes through chnagecatheght, which clamps the value and toggles
        // the panel's visibility.
        private void Animator_Update_cat(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            var val = (int)e.Animation.AnimatedValue;
            chnagecatheght(val);
        }
        // Replaces the toolbar container with a new toolbarfragment carrying the list-mode icon
        // and the category title, then subscribes to its action event. Exceptions are swallowed,
        // leaving the container as it was.
        async void foothertoolbar()
        {
            try
            {

                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                _toolbarfragment = new toolbarfragment(this,0, updatelisticon(_listmod),true,_catititle);
                transaction.Replace(Resource.Id.toolbarfragment, _toolbarfragment);
                transaction.Commit();
                _toolbarfragment.actionclicked += Toolbarfragment_actionclicked;
            }catch(System.Exception)
            {

            }
        }

        // Cycles the view mode 1 → 2 → 3 → 1, persists it, swaps the layout manager and icon, and
        // forces a reload of page 0 with the current query so items are rebound in the new mode.
        // For example, mode 3 becomes 4, which wraps to 1. The column fallback in getdefaultview
        // is not applied here, so mode 2 stays a grid.
        private void Toolbarfragment_actionclicked(object sender, int e)
        {
            _listmod++;
            if (_listmod>3)
            {
                _listmod = 1;
            }
           ISharedPreferences pref = GetSharedPreferences("Norrario", FileCreationMode.Private);
            pref.Edit().PutInt("listviewmode", _listmod).Commit();
            _toolbarfragment.changeicon(updatelisticon(_listmod));
            LoadList(0, _searchstr, _sort, _sortdirection, _catid, _filterstr, _brandid, _onlyhasprice, true, _minprice, _maxprice,_selecrstr);
        }
        // Runs only when the search bar is hidden. It slides the scroll-to-top button in and
        // shrinks the toolbar container from its full height to 0 over 200 ms.
        // Animator_AnimationEnd then clears animating and recomputes the panel's maximum height.
        private void  hidetoolbar()
        {
            if (_llsearch.Visibility==ViewStates.Gone)
            {
                Animation animation2 = AnimationUtils.LoadAnimation(this, Resource.Animation.slideup);
                _imgbutup.Visibility = ViewStates.Visible;
                _imgbutup.StartAnimation(animation2);
                var va = ValueAnimator.OfInt(_defaulttooolbarsize, 0);
                va.SetDuration(200);
                va.Update += Animator_Update;
                va.AnimationEnd += Animator_AnimationEnd;
                va.Start(); 
            }

        }
        // Mirror of hidetoolbar: it slides the up button out and grows the toolbar from 0 back to
        // _defaulttooolbarsize over 200 ms.
        private void showtollbar()
        {
            if (_llsearch.Visibility == ViewStates.Gone)
            {
                Animation animation2 = AnimationUtils.LoadAnimation(this, Resource.Animation.slidedown);
                _imgbutup.StartAnimation(animation2);
                var va = ValueAnimator.OfInt(0, _defaulttooolbarsize);
                va.SetDuration(200);
                va.Update += Animator_Update;
                va.AnimationEnd += Animator_AnimationEnd;
                va.Start();
            }

        }

        private void Animator_AnimationEnd(object sender, EventArgs e)
        {
            animating = false;
           calulatelistmaxheight(true);
        }

        // Applies each frame's height to the toolbar container. At 0 the toolbar is removed from
        // layout and the up button shown; the first non-zero frame while the toolbar is gone swaps
        // them back.
        private void Animator_Update(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            var val = (int)e.Animation.AnimatedValue;
            if (val <= 0)
            {
                _ftagmentoolbar.Visibility = ViewStates.Gone;
                _imgbutup.Visibility = ViewStates.Visible;
                return;
            }
            if (_ftagmentoolbar.Visibility == ViewStates.Gone)
            {
                _imgbutup.Visibility = ViewStates.Gone;
                _ftagmentoolbar.Visibility = ViewStates.Visible;
            }
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, val);
            _ftagmentoolbar.LayoutParameters = layoutParams;
        }

        // Starts the platform speech recognizer for one free-form result in fa_IR, with 1500 ms
        // silence limits and request code DIGIT_SPEECH_REQUEST2; OnActivityResult receives the
        // text. If starting it throws, a dialog with two no-op buttons is shown instead.
        void voicesearch()
        {
            try
            {
                DownloadData.submitgoogleanalythicevent("voicesearch", "startvoicesearch", this);
                string result = "android.hardware.microphone";
                if (result != "android.hardware.microphone")
                {
                    _imgbutmic.Visibility = ViewStates.Gone;
                    return;
                }
                Intent voiceIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                voiceIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
                voiceIntent.PutExtra(RecognizerIntent.ExtraPrompt, "دنبال چی هستین؟");
                voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
                voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
                voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
                voiceIntent.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
                voiceIntent.PutExtra(RecognizerIntent.ExtraLanguage,"fa_IR");

                StartActivityForResult(voiceIntent, DIGIT_SPEECH_REQUEST2);
            }
            catch (System.Exception ex)
            {
                AlertDialog.Builder builder1 = new AlertDialog.Builder(this);
                builder1.SetTitle("برای جستجوی صوتی افزونه گوگل را نصب کنید !!");
                builder1.SetPositiveButton("باشه", (c, ev) =>
                {
                });
                builder1.SetNegativeButton("الان نه", (c, ev) =>
                {
                   

                });
                builder1.Show();
            }
        }
        const int DIGIT_SPEECH_REQUEST2 = 30;
        // Only a successful result of the voice request is used. Its first match goes into the
        // search box, whose TextChanged handler then runs the debounced search. An empty match
        // list leaves the text unchanged.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultVal, Intent data)
        {
            if (requestCode == DIGIT_SPEECH_REQUEST2 && resultVal == Result.Ok)
            {
                var matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                string result = "";
                if (matches.Count != 0)
                {
                     result = matches[0];
                    _txtsearch.Text = result; 
                }
            }
            base.OnActivityResult(requestCode, resultVal, data);
        }

        private void _imgbutmic_Click(object sender, EventArgs e)
        {
            voicesearch();
        }
        // Shows the offline layout with a retry button when Globalfunction.isonline is false;
        // otherwise builds the full screen.
        void internetchek()
        {
            if (!Globalfunction.isonline(this))
            {
               SetContentView(Resource.Layout.nointernet);
                Button _butretry = FindViewById<Button>(Resource.Id.butretry);
                _butretry.Click += Butretry_Click;
                return;
            } 
            loadactivity();


        }

        // Re-checks connectivity. While still offline only a toast is shown; once online,
        // loadactivity replaces the offline layout.
        private void Butretry_Click(object sender, EventArgs e)
        {
            if (!Globalfunction.isonline(this))
            {
                Toast toast1 = Toast.MakeText(this, "هنوز اتصال برقرار نیست !!",ToastLength.Short);
                toast1.Show();
                return;
            }
            loadactivity();

        }

        // Reads the stored view mode, defaulting to 2. Grid mode falls back to list mode 1 when
        // Globalfunction.calculateNoOfColumns returns fewer than two columns. The stored
        // preference itself is not rewritten.
        void getdefaultview()
        {
            //int listmod =1 for list styple
            //int listmod =2 for grid styple
            //int listmod =3 for card flip styple
            try
            {
                ISharedPreferences pref = GetSharedPreferences("Norrario", FileCreationMode.Private);
                _listmod = pref.GetInt("listviewmode", 2);
                if (_listmod==2)
                {
                    int columncount = Globalfunction.calculateNoOfColumns(this);
                    if (columncount<2)
                    {
                        _listmod = 1;
                    }
                    else
                    {
                        _listmod = 2;
                    }

                }
            }
            catch (System.Exception )
            {
               

            }
        }
        // Installs the layout manager for the given mode and returns the drawable for the
        // toolbar's mode button. Modes 1 and 3 get a linear manager, and mode 2 gets
        // GridLayoutManagerRTL with the computed column count. _lstItems is assigned only right
        // before the adapter is created in LoadList, so its null check also guards the adapter.
        int updatelisticon(int listmod)
        {
            int icon;
            if (listmod == 1)
            {
                _itemlistRCLM = new LinearLayoutManager(this);
                if (_lstItems != null)
                {
                    _listAdapterRC._listmode = _listmod;
                }

                icon = Resource.Drawable.griditem;
            }
            else if (listmod == 2)
            {
                _itemlistRCLM = new GridLayoutManagerRTL(this, Globalfunction.calculateNoOfColumns(this));
                if (_lstItems != null)
                {
                    _listAdapterRC._listmode = _listmod;
                }
                icon = Resource.Drawable.listitem;
            }
            else
            {
                _itemlistRCLM = new LinearLayoutManager(this);
                if (_lstItems != null)
                {
                    _listAdapterRC._listmode = _listmod;
                }
                icon = Resource.Drawable.cardflip;
            }
            // Reattaching and notifying the adapter rebinds the rows under the new layout manager;
            // before the first load there is no adapter and only the manager is set.
            _itemlistRC.SetLayoutManager(_itemlistRCLM);
            if (_listAdapterRC != null)
            {
                _itemlistRC.SetAdapter(_listAdapterRC);
                _listAdapterRC.NotifyDataSetChanged();
            }


            return icon;
        }

        // Setting empty text fires TextChanged, which cancels any pending search and hides the
        // list, category panel and this button.
        private void _imgclearsearch_Click(object sender, EventArgs e)
        {
            _txtsearch.Text = "";
        }

        private void _imgbutbacksearch_Click(object sender, EventArgs e)
        {
            this.Finish();
        }

        // Debounces typing. Each change cancels the pending search and schedules a new one 500 ms
        // later with the text captured now, so typing abc quickly issues one LoadList for abc.
        // Empty text instead cancels the pending search and hides the list, the category panel and
        // the clear button.
        private void _txtsearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

            string newsearch = _txtsearch.Text;
            
            if (newsearch.Length == 0 )
            {
                _timerhandeler?.RemoveCallbacksAndMessages(null);
                _itemlistRC.Visibility = ViewStates.Gone;
                _llcatlist.Visibility = ViewStates.Gone;
                _imgclearsearch.Visibility = ViewStates.Gone;
                return;
            }
            _imgclearsearch.Visibility = ViewStates.Visible;
            // Shrinks the category panel to its 150 dp middle height while typing.
            halfcatview();
            if (_timerhandeler!=null)
            {
                _timerhandeler.RemoveCallbacksAndMessages(null);
            }
            _timerhandeler = new Handler();

            _timerhandeler.PostDelayed(() =>
            {
                // Nulled once the callback runs, so the next keystroke starts from a fresh
                // Handler.
                _timerhandeler = null;
                LoadList(0, newsearch, sort: _sort, sortdirection: _sortdirection,
                   catid: _catid, filterstr: _filterstr, brandid: _brandid, onlyhasprice: _onlyhasprice,
                   minprice: _minprice, maxprice: _maxprice, selectstr: "");
            }, 500);
        }

        // The search key only hides the keyboard; the search itself is already driven by the
        // TextChanged debounce.
        private void _txtsearch_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId ==ImeAction.Search)
            {
                View view = CurrentFocus;
                if (view != null)
                {
                    InputMethodManager imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
                }
            }
            
        }


        // Hides the toolbar once the list's ScrollY passes 2000 px and shows it again at 10 px or
        // less, ignoring both while an animation runs or in search mode; showing returns before
        // paging. Then, while the list is visible and no load is running, it loads the next page
        // near the bottom. For example, a 5000 px first child and a 1500 px list give 3500, and
        // ScrollY 3100 is within 500 of it.
        public void OnScrollChanged()
        {
            if (_defaulttooolbarsize == 0)
            {
                _defaulttooolbarsize = _ftagmentoolbar.Height;
            }
            if (_llsearch.Visibility != ViewStates.Visible)
            {
                int toolbarLimit = 2000;
                if (_itemlistRC.ScrollY > toolbarLimit && animating == false && _ftagmentoolbar.Visibility!=ViewStates.Gone)
                {
                    animating = true;
                    hidetoolbar();
                }
                else if(_itemlistRC.ScrollY <= 10 && animating == false && _ftagmentoolbar.Visibility == ViewStates.Gone)
                {
                    animating = true;
                    showtollbar();
                    return;

                }

            }

                if (_itemlistRC.Visibility!=ViewStates.Visible)
            {
                return;
            }
            int layouheight= _itemlistRC.GetChildAt(0).Height - _itemlistRC.Height;
            int delta = System.Math.Abs((layouheight) - _itemlistRC.ScrollY);
            if (delta < 500 && _loadingpb.Visibility == ViewStates.Gone)
            {
                LoadList((short)(_currentpage + 1), _searchstr, sort: _sort, 
                    sortdirection:_sortdirection, catid: _catid, filterstr:_filterstr, brandid: _brandid,
                    onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");
            }
        }

        // Opens the filter dialog immediately and fills the price fields from fromval and toval.
        // It then awaits the price limits and filter attributes for _catid before adding one title
        // and a checkbox per filter item, re-ticking Ids found in _SelectedFilters. A failed
        // attribute request leaves only the price fields.
        async void _butfilter_Click1(object sender, EventArgs e)
        {

            var builder = new Android.App.AlertDialog.Builder(this);
            var builderview = LayoutInflater.Inflate(Resource.Layout.GridFilter, null);
            builder.SetTitle("فیلتر قیمت و مشخصات کالا");
            builder.SetView(builderview);
            builder.SetPositiveButton("تایید", (c, s) => { filter_set(); });
            builder.SetNegativeButton("انصراف", (c, t) => { });
            builder.Show();
            ProgressBar loadingbrandpb = builderview.FindViewById<ProgressBar>(Resource.Id.loadingfilterpb);
            _linearLayoutfilter = builderview.FindViewById<LinearLayout>(Resource.Id.llfilter);
            _txtpricerange = builderview.FindViewById<TextView>(Resource.Id.txtpricerange);
            _chkonlyhasprice = builderview.FindViewById<CheckBox>(Resource.Id.chkonlyhasprice);
            _txtto = builderview.FindViewById<EditText>(Resource.Id.txtpriceto);
            // The handler is attached before the text is set, so restoring toval also runs the
            // formatting path.
            _txtto.AfterTextChanged += _txtto_AfterTextChanged;
            if (toval > 0)
            {
                _txtto.Text = toval.ToString();
            }
            update_price_str();
            _txtfrom = builderview.FindViewById<EditText>(Resource.Id.txtpricefrom);
            _txtfrom.AfterTextChanged += _txtfrom_AfterTextChanged;
            if (fromval > 0)
            {
                _txtfrom.Text = fromval.ToString();
            }
            if (_onlyhasprice)
            {
                _chkonlyhasprice.Checked = true;
            }

            tblpricelimit catpricelimit = new tblpricelimit();
            try
            {
                catpricelimit=await DownloadData.Pricelimit(_catid);
            }
            catch 
            {
                catpricelimit.maxprice = 990000000;
                catpricelimit.minprice = 10000;
            }
            
             List<tblfilteratt> lstfilteratt = new List<tblfilteratt>();
            try
            {
                // A failed request leaves the list empty, so no attribute sections are added.
                lstfilteratt = await DownloadData.SelectAllFilteratt(_catid);
            }
            catch
            {

            }
            loadingbrandpb.Visibility = ViewStates.Gone;


            LinearLayout.LayoutParams parameterslabel = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            parameterslabel.SetMargins(20, 10, 20, 10);
            foreach (var item in lstfilteratt)
            {
                TextView _lbltitle = new TextView(this);
                _lbltitle.Text = item.Atttitle;
                _lbltitle.Gravity = GravityFlags.Center;
                _lbltitle.TextSize = 20;
                _linearLayoutfilter.AddView(_lbltitle);
                foreach (var par in item.Filteritems)
                {
                    CheckBox _chkpar = new CheckBox(this);
                    _chkpar.Text = par.title;
                    // Each checkbox's Id is the filter item ID so filter_set can read selections
                    // back. The titles added above keep the default no-id value -1, which
                    // filter_set's Id >= 0 test uses to skip them.
                    _chkpar.Id = System.Convert.ToInt32(par.ID);
                    _chkpar.Gravity = GravityFlags.Right;

                    if (_SelectedFilters.Contains(_chkpar.Id))
                    {
                        _chkpar.Checked = true;
                    }
                    _chkpar.LayoutParameters = parameterslabel;
                    _linearLayoutfilter.AddView(_chkpar);
                }

            }
        }

        // Caps the field at 15 characters by dropping the last one; that assignment re-enters this
        // handler, which then passes the length check. The allow flag blocks the recursive call
        // caused by formatnberedittext rewriting Text, and the parsed value is read back from Tag.
        private void _txtfrom_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (_txtfrom.Text.Length > 15)
            {
                _txtfrom.Text = _txtfrom.Text.Substring(0, _txtfrom.Text.Length - 1);
                return;
            }
            if (_txtfrom_allowtoevent == false)
            {
                return;
            }
            _txtfrom_allowtoevent = false;
            formatnberedittext(_txtfrom);
            fromval = System.Convert.ToInt64(_txtfrom.Tag);
            update_price_str();
            _txtfrom_allowtoevent = true;
        }
        // Re-entrancy guards, one per price field, set false while formatting rewrites the text.
        bool _txtto_allowtoevent = true;
        bool _txtfrom_allowtoevent = true;
        // Same flow as _txtfrom_AfterTextChanged for the upper bound; toval becomes 0 for empty or
        // unparsable text.
        private void _txtto_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (_txtto.Text.Length > 15)
            {
                _txtto.Text = _txtto.Text.Substring(0, _txtto.Text.Length - 1);
                return;
            }
            if (_txtto_allowtoevent==false)
            {
                return;
            }
            _txtto_allowtoevent = false;

            formatnberedittext(_txtto);
            toval = System.Convert.ToInt64(_txtto.Tag);
            update_price_str();
            _txtto_allowtoevent = true;
           
        }

        // Strips commas and surrounding spaces, runs the digits through
        // Globalfunction.engelishDigit, parses a long into Tag, then rewrites the text grouped
        // with N0, passes it through Globalfunction.PersianDigit and moves the cursor to the end.
        // For example, 12345 stores 12345 and shows 12,345 where the culture groups with commas.
        // Empty or non-numeric text throws during parsing, leaving Tag 0 and the text as typed.
        private void formatnberedittext(EditText et)
        {
            try
            {
                string newstr = et.Text.Trim().Replace(",", "");
                newstr = Globalfunction.engelishDigit(newstr);
                long newval = System.Convert.ToInt64(newstr);
                et.Tag = newval;
                et.Text = string.Format("{0:N0}", newval);
                et.Text = Globalfunction.PersianDigit(et.Text);
                et.SetSelection(et.Text.Trim().Length);
            }
            catch
            {
                et.Tag = 0;
            }
        }
        // Chooses one of four summaries by which bounds are non-zero: neither, both, only the
        // lower or only the upper. Amounts are formatted with #,##0 and passed through
        // Globalfunction.PersianDigit.
        private void update_price_str()
        {
            if (fromval == 0 && toval == 0)
            {
                _txtpricerange.Text = "تمام بازه های قیمتی";
                return;
            }
            else if (fromval > 0 && toval > 0)
            {
                _txtpricerange.Text = "از قیمت " + Globalfunction.PersianDigit(fromval.ToString("#,##0")) + " تا قیمت " + Globalfunction.PersianDigit(toval.ToString("#,##0")) + " تومان";
                return;
            }
            else if (fromval > 0 && toval == 0)
            {
                _txtpricerange.Text = "بیشتر از قیمت " + Globalfunction.PersianDigit(fromval.ToString("#,##0")) + " تومان";
                return;
            }
            else if (fromval == 0 && toval > 0)
            {
                _txtpricerange.Text = "کمتر از قیمت " + Globalfunction.PersianDigit(toval.ToString("#,##0")) + " تومان";
                return;
            }
        }
        // Rejects a range whose lower bound exceeds a non-zero upper bound with a toast, so 2000
        // to 1000 is refused while 2000 to 0 passes. It then collects the ticked Ids into a
        // comma-wrapped string and reloads page 0. Ticking 12 and 34 gives ",12,34,", while
        // ticking none leaves ",", which becomes the empty string. The bounds are sent multiplied
        // by ten, so 1500 becomes 15000.
        void filter_set()
        {
            if (toval > 0 && fromval > toval)
            {
                Toast t = Toast.MakeText(this, "باز قیمتی صحیح نمی باشد",ToastLength.Short);
                t.Show();
                return;
            }
            _SelectedFilters.Clear();
            for (var i = 0; i < _linearLayoutfilter.ChildCount; i++)
            {

                if (_linearLayoutfilter.GetChildAt(i).Id >= 0)
                {
                    CheckBox chkpar = (CheckBox)_linearLayoutfilter.GetChildAt(i);
                    if (chkpar.Checked)
                    {
                        _SelectedFilters.Add(chkpar.Id);
                    }
                }
            }
            string st = ",";
            foreach (int val in _SelectedFilters)
            {
                st += val.ToString() + ",";
            }
            if (st.Replace(",", "").Length == 0)
            {
                st = "";
            }
            LoadList(0, _searchstr, sort: _sort, sortdirection: _sortdirection,
                catid: _catid, filterstr: st, brandid: _brandid,
                onlyhasprice: _chkonlyhasprice.Checked,
                minprice: fromval * 10, maxprice: toval * 10, selectstr: "");
        }

        // Opens the brand dialog, downloads the brands for _catid (an empty list on failure) and
        // lists them as radio buttons, which the search box filters as the user types. Confirm
        // applies the checked brand, and cancel reloads with no brand filter.
        async void _butbrands_Click(object sender, EventArgs e)
        {
            var builder = new Android.App.AlertDialog.Builder(this);
            var builderview = LayoutInflater.Inflate(Resource.Layout.BrandSelected, null);
            builder.SetTitle("انتخاب برند");
            builder.SetView(builderview);
            builder.SetPositiveButton("تایید", (c, s) => { brand_set(); });
            builder.SetNegativeButton("انصراف", (c, t) => { brand_clear(); });
            builder.Show();
            ProgressBar loadingbrandpb = builderview.FindViewById<ProgressBar>(Resource.Id.loadingbrandpb);
            _searchViewBrand = builderview.FindViewById<Android.Widget.SearchView>(Resource.Id.searchViewBrand);
            _brandradiogroup = builderview.FindViewById<RadioGroup>(Resource.Id.brandradiogroup);
            try
            {
                lsTblBrands = await DownloadData.SelectAllBrand(_catid);
            }
            catch 
            {
                lsTblBrands = new List<tblBrand>();
            }
          
            loadingbrandpb.Visibility = ViewStates.Gone;

            LoadBrandList("");
            _searchViewBrand.QueryTextChange += _searchViewBrand_QueryTextChange;

        }

        private void _searchViewBrand_QueryTextChange(object sender, Android.Widget.SearchView.QueryTextChangeEventArgs e)
        {
            LoadBrandList(e.NewText);
        }

        // Rebuilds the radio group from brands whose titlefa contains the search text, using an
        // ordinal, case-sensitive match in which an empty string matches all. Each button's Id is
        // the brand ID, and the current _brandid is pre-checked.
        void LoadBrandList(string searchstr)
        {
            var fulterlst = lsTblBrands.Where(s => s.titlefa.Contains(searchstr));
            _brandradiogroup.RemoveAllViews();
            foreach (var item in fulterlst)
            {

                RadioButton rbtn = new RadioButton(this);
                rbtn.Text = item.titlefa;
                rbtn.Id = System.Convert.ToInt32(item.ID);
                if (item.ID == _brandid)
                {
                    rbtn.Checked = true;
                }
                _brandradiogroup.AddView(rbtn);
            }
        }
        // CheckedRadioButtonId is -1 when nothing is selected, so confirming without a choice
        // changes nothing.
        void brand_set()
        {
            int newbrandid = _brandradiogroup.CheckedRadioButtonId;
            if (newbrandid <= 0)
            {
                return;
            }
            LoadList(0, _searchstr, sort: _sort, sortdirection: _sortdirection,
                catid: _catid, filterstr: _filterstr, brandid: newbrandid,
                onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");
            DownloadData.submitgoogleanalythicevent("list", "selected brand id:" + newbrandid.ToString(), this);
        }
        void brand_clear()
        {
            LoadList(0, _searchstr, sort: _sort, sortdirection: _sortdirection,
                catid: _catid, filterstr: _filterstr, brandid: 0,
                onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");
        }

        // Shows four sort options and pre-selects the one matching _sort and _sortdirection; visit
        // and discount match on the key alone. An unrecognised pair leaves all options unchecked.
        void _butsorting_Click(object sender, EventArgs e)
        {
            var builder = new Android.App.AlertDialog.Builder(this);
            var builderview = LayoutInflater.Inflate(Resource.Layout.Sorting2,null);
            builder.SetTitle("مرتب سازی");
            builder.SetView(builderview);
            builder.SetPositiveButton("تایید", (c, s) => { sort_set(); });
            builder.SetNegativeButton("انصراف", (c, t) => {  });
            builder.Show();
            _rdovisit = builderview.FindViewById<RadioButton>(Resource.Id.rdoVisit);
            _rdopricedesc = builderview.FindViewById<RadioButton>(Resource.Id.rdopricedesc);
            _rdopriceasc = builderview.FindViewById<RadioButton>(Resource.Id.rdopriceasc);
            _rdodescountdesc = builderview.FindViewById<RadioButton>(Resource.Id.rdodescountdesc);
            if (_sort == "visit")
            {
                _rdovisit.Checked = true;

            }
            else if (_sort == "price" && _sortdirection == "desc")
            {
                _rdopricedesc.Checked = true;

            }
            else if (_sort == "price" && _sortdirection == "asc")
            {
                _rdopriceasc.Checked = true;
                       
            }
            else if (_sort == "discount")
            {
                _rdodescountdesc.Checked = true;
                        
            }

        }

        // Maps the checked option to a sort key and direction and reloads page 0; visit is sent
        // with an empty direction. With no option checked, no reload happens.
        void sort_set()
        {
            if (_rdovisit.Checked)
            {
                LoadList(0, _searchstr, sort: "visit", sortdirection: "",
                    catid: _catid, filterstr: _filterstr, brandid: _brandid,
                    onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");


            }
            else if (_rdopricedesc.Checked)
            {
                LoadList(0, _searchstr, sort: "price", sortdirection: "desc",
                    catid: _catid, filterstr: _filterstr, brandid: _brandid,
                    onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");

            }
            else if (_rdopriceasc.Checked)
            {
                LoadList(0, _searchstr, sort: "price", sortdirection: "asc",
                    catid: _catid, filterstr: _filterstr, brandid: _brandid,
                    onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");


            }
            else if (_rdodescountdesc.Checked)
            {
                LoadList(0, _searchstr, sort: "discount", sortdirection: "desc",
                    catid: _catid, filterstr: _filterstr, brandid: _brandid,
                    onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: "");
            }
        }
        // The first call records the panel's current height, and later calls restore the panel to
        // it before the checks. No categories hides the panel. One to four set the handle's Tag to
        // "up", so a tap collapses, and five or more set "down", so a tap expands; the handle is
        // shown in both cases. For example, 3 items give "up" and 7 give "down".
        void updatecatlistlayout(int itemcount)
        {
            //get base height
            if (defaultcatlinierheight == 0)
            {
                defaultcatlinierheight = _llcatlist.Height;
            }
            else
            {
                LinearLayout.LayoutParams layoutParams_cat = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,  defaultcatlinierheight);
                _llcatlist.LayoutParameters = layoutParams_cat;
            }
              var itemcountlimit = 4;
            if (itemcount <= 0)
            {
                _llcatlist.Visibility = ViewStates.Gone;
                return;
            }
            else if(itemcount>0 && itemcount <= itemcountlimit)
            {
                _llshowmore.Tag = "up";
                _llshowmore.Visibility = ViewStates.Visible;
                return;
            }
                _llshowmore.Tag = "down";
             _llshowmore.Visibility = ViewStates.Visible;
           
        }
        // Skips the download when catid and findstr equal the last loaded query. This works
        // because LoadList calls it before overwriting _catid and _searchstr. Otherwise it fetches
        // the categories, shows them in an RTL grid with the computed column count, and hides the
        // panel when the list is empty or the download fails.
        async void LoadCat(long catid, string findstr)
        {
            if(_catid== catid && _searchstr == findstr)
            {
                return;
            }
            try
            {
                var rescat = await DownloadData.SelectAllCategory(this,catid, findstr);
                _catlst = rescat;
                catadaptorrc _listcatadaptorrc = new catadaptorrc(this, _catlst,2,findstr);
                _RCcat.SetLayoutManager(new GridLayoutManagerRTL(this, Globalfunction.calculateNoOfColumns(this),1,false));
                _RCcat.SetAdapter(_listcatadaptorrc);
                updatecatlistlayout(_listcatadaptorrc.ItemCount);
            
            if (_catlst == null ||_catlst.Count == 0)
                {
                    _llcatlist.Visibility = ViewStates.Gone;
                    return;
                }
                _llcatlist.Visibility = ViewStates.Visible;
            }catch 
            {
                _llcatlist.Visibility = ViewStates.Gone;
            }

        }
        // Central loader for every control. A request with no differing argument and forcetoload
        // false is ignored. Any change other than the page number, or forcetoload, clears the
        // current items, while a page change alone clears only for page 0. For example, with
        // _currentpage 0, asking for page 1 appends, and changing brandid clears. The query fields
        // are written only after the download succeeds, so a failed request keeps the old query.
        async void LoadList(short pagenum = 0, string searchstr = "", string sort = "visit",
            string sortdirection = "", long catid=0,string filterstr="",long brandid=0,
            bool onlyhasprice= false,bool forcetoload=false,long  minprice=0,long maxprice=0,string selectstr="")
        {
            if (_userlistid > 0)
            {
                return;
            }
            if (pagenum == 0)
            {
                // Only page 0 refreshes the category panel.
                LoadCat(catid,searchstr);
            }
            bool change = false;
            bool cleanlist = false;
            if (_currentpage!=pagenum || forcetoload)
            {
                change = true;
                cleanlist = pagenum == 0;
            }
            if (_searchstr!= searchstr || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_sort != sort || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_sortdirection != sortdirection || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_catid!=catid || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_filterstr != filterstr || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_brandid!=brandid || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_onlyhasprice!=onlyhasprice || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_minprice!= minprice || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (_maxprice!= maxprice || forcetoload)
            {
                change = true;
                cleanlist = true;
            }
            if (change == false)
            {
                return;
            }
            if (cleanlist)
            {
                // Clearing resets endoflist so a new query can page again.
                _lstItems?.Clear();
                _listAdapterRC?.NotifyDataSetChanged();
                endoflist = false;

            }
            // Paging stops here after an empty page until a clearing load.
            if (endoflist == true)
            {
                return;
            }
            _loadingpb.Visibility = ViewStates.Visible;
            try
            {
                if (cleanlist)
                {
                    _lstItems?.Clear();
                    
                }
                var lstItemsnew = await DownloadData.SelectAllItem(this, pagenum, _itemperpage, sort, sortdirection,
                    catid, filterstr, brandid, searchstr,
                    onlyhasprice, minprice, maxprice, selectstr);
                // An empty page marks the end; the no-items text appears only if nothing at all is
                // loaded for this query.
                if (lstItemsnew.Count == 0)
                {
                    endoflist = true;
                    if (_lstItems==null || _lstItems.Count==0)
                    {
                        _txtnoitem.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    _txtnoitem.Visibility = ViewStates.Gone;
                    _itemlistRC.Visibility = ViewStates.Visible;
                }
                _searchstr = searchstr;
                _currentpage = pagenum;
                _sort = sort;
                _sortdirection = sortdirection;
                _catid = catid;
                _filterstr = filterstr;
                _brandid = brandid;
                _onlyhasprice = onlyhasprice;
                _minprice = minprice;
                _maxprice = maxprice;
                _selecrstr = selectstr;
                // The first successful load creates the adapter around the downloaded list and
                // subscribes to its paging and limit events. Later loads add to that same list
                // object, which the adapter holds.
                if (_listAdapterRC == null)
                {
                    _lstItems = lstItemsnew;
                    _listAdapterRC = new ListAdapterRC(this, _lstItems,_listmod, Globalfunction.calculateNoOfColumns(this));
                    _listAdapterRC.endoflist += _listAdapterRC_endoflist;
                    _listAdapterRC.downlimitevents += _listAdapterRC_downlimitevents;
                    _listAdapterRC.uplimitevents += _listAdapterRC_uplimitevents;
                    _itemlistRC.SetLayoutManager(_itemlistRCLM);
                    _itemlistRC.SetAdapter(_listAdapterRC);
                  
                }
                else
                {
                    _lstItems.AddRange(lstItemsnew);
                    if (cleanlist)
                    {
                        _listAdapterRC.NotifyDataSetChanged();
                    }
                    else
                    {
                        // Appended pages notify only the inserted range, starting at the old
                        // count; for example, 20 items plus 10 new notify positions 20 to 29.
                        _listAdapterRC.NotifyItemRangeInserted(_lstItems.Count - lstItemsnew.Count, lstItemsnew.Count);
                    }
                    if (cleanlist)
                    {
                        _itemlistRC.SmoothScrollBy(0, 0);
                    }

                }
                // Computed once, when the adapter's uplimit is still 0 and a row is laid out:
                // visible rows plus one, times the column count, plus two. For example, a 1600 px
                // list with 400 px rows and 2 columns gives (4 + 1) × 2 + 2 = 12.
                if (_listAdapterRC != null && _itemlistRC.GetChildAt(0)!=null && _listAdapterRC.uplimit==0)
                {
                    int viewHeight = _itemlistRC.Height;
                    int cellHeight = _itemlistRC.GetChildAt(0).Height;
                    // Pad 1 extra cell for half shown cells
                    int count = (viewHeight / cellHeight) + 1;
                    _listAdapterRC.uplimit = (count * Globalfunction.calculateNoOfColumns(this))+2;
                }
            }
            catch (System.Exception )
            {
                // A failure shows the offline toast only when the device is offline and no earlier
                // toast is still showing; other errors are dropped silently.
                if (!Globalfunction.isonline(this))
                {
                    if ((toast == null || !toast.View.IsShown))
                    {
                        toast = Toast.MakeText(this, "شما به اینترنت متصل نیستید !!",ToastLength.Short);
                        toast.Show();
                    }
                   
                }
            }

            // Reached after success or failure, which lets OnScrollChanged trigger paging again.
            _loadingpb.Visibility = ViewStates.Gone;
        }

        // When no animation runs and the toolbar is showing, hides the toolbar, collapses the
        // category panel and sets _hidecat so the panel disappears at minimum height.
        private void _listAdapterRC_uplimitevents(object sender, int e)
        {
            if (animating==false && _ftagmentoolbar.Visibility!=ViewStates.Gone)
            {
                animating = true;
                if (_defaulttooolbarsize == 0)
                {
                    _defaulttooolbarsize = _ftagmentoolbar.Height;
                }
                hidetoolbar();
                hidecat(300);
                _hidecat = true;
            }
        }

        // Reverse of the up-limit handler, run when the toolbar is hidden. It shows the toolbar
        // and, if categories exist, clears _hidecat and slides the panel back into view at its
        // current height.
        private void _listAdapterRC_downlimitevents(object sender, int e)
        {
            if (animating == false && _ftagmentoolbar.Visibility == ViewStates.Gone)
            {
                animating = true;
                if (_defaulttooolbarsize == 0)
                {
                    _defaulttooolbarsize = _ftagmentoolbar.Height;
                }
                showtollbar();
                if (_catlst != null && _catlst.Count > 0)
                {
                    _hidecat = false;
                    Animation animation2 = AnimationUtils.LoadAnimation(this, Resource.Animation.slideup);
                    _llcatlist.Visibility = ViewStates.Visible;
                    _llcatlist.StartAnimation(animation2);
                }
               
            }
        }

        // Next-page request from the adapter; unlike OnScrollChanged, it keeps _selecrstr.
        private void _listAdapterRC_endoflist(object sender, int e)
        {
            LoadList((short)(_currentpage + 1), _searchstr, sort: _sort,
                    sortdirection: _sortdirection, catid: _catid, filterstr: _filterstr, brandid: _brandid,
                    onlyhasprice: _onlyhasprice, minprice: _minprice, maxprice: _maxprice, selectstr: _selecrstr);
        }

        // Drag handling for the _llshowmore handle. Down highlights it, records time and Y, and
        // stores the finger-to-height offset. Move sets the panel height to Y minus that offset:
        // down at Y 500 with height 200 gives offset 300, and a move to 650 gives 350. Up restores
        // the colour and lets calculatecatviewstatustouch settle the panel.
        public bool OnTouch(View v, MotionEvent e)
        {
            int X = (int)e.RawX;
            int Y = (int)e.RawY;
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _llshowmore.SetBackgroundColor(Android.Graphics.Color.Argb(255, 0, 161, 203));
                    catstarttime = DateTime.Now;
                    catstarty = Y;
                    LinearLayout.LayoutParams lParams2 = (LinearLayout.LayoutParams)_llcatlist.LayoutParameters;
                    _Delta2 = Y - (lParams2.Height);
                    break;
                case MotionEventActions.Up:
                    _llshowmore.SetBackgroundColor(Android.Graphics.Color.Argb(255, 204, 211, 229));
                    catendtime = DateTime.Now;
                    catendy = Y;
                    calculatecatviewstatustouch();
                    break;
                case MotionEventActions.Move:
                   return  chnagecatheght(Y - _Delta2);
                 
            }
            return true;
        }
        DateTime catstarttime, catendtime;
        int catstarty, catendy;
        // Speed is pixels per millisecond between Down and Up. Below 0.7 the panel snaps to the
        // nearer end, collapsing when its height is at most half the maximum. A faster fling
        // expands when the finger moved down and collapses when it moved up, over 500 / velocity
        // ms; for example, 300 px in 200 ms gives 1.5 and about 333 ms.
        private void calculatecatviewstatustouch()
        {
            double duration = (catendtime - catstarttime).TotalMilliseconds;
            int distance = System.Math.Abs(catendy - catstarty);
            double velocity = distance / duration;
            if (velocity<0.7)
            {
                LinearLayout.LayoutParams lParams2 = (LinearLayout.LayoutParams)_llcatlist.LayoutParameters;
                if (lParams2.Height <= (calulatelistmaxheight()/2))
                {
                    hidecat();
                }
                else
                {
                    showcat();
                }
                return;
            }
               
            if (catendy>= catstarty)
            {

                showcat((int)(500 / velocity));
            }
            else
            {

                hidecat((int)(500 / velocity));
            }

                
        }
        // Clamps the requested height between the handle's layout-parameter height and
        // calulatelistmaxheight, snapping to the maximum when within 10 px of it. With a maximum
        // of 1200, 1195 becomes 1200, and with a 60 px handle, 50 becomes 60. While _hidecat is
        // set, reaching the minimum removes the panel from layout; otherwise a gone panel is made
        // visible again. It returns true so OnTouch keeps consuming moves.
        private bool chnagecatheght(int hval)
        {
            LinearLayout.LayoutParams hparams = (LinearLayout.LayoutParams)_llshowmore.LayoutParameters;
            if (hval < hparams.Height)
            {
                hval = hparams.Height;
            }
            else
             if (hval+10 > calulatelistmaxheight())
            {
                hval = calulatelistmaxheight();
            }

            LinearLayout.LayoutParams layoutParams_cat = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, hval);
            _llcatlist.LayoutParameters = layoutParams_cat;
            if (_hidecat && hval <= hparams.Height)
            {
                _llcatlist.Visibility = ViewStates.Gone;
            }
            else
            if (_hidecat==false && _llcatlist.Visibility==ViewStates.Gone)
            {
                _llcatlist.Visibility = ViewStates.Visible;
            }
            return true;
        }
    }
}
