/*
 * Drives the app's main screen. On start it records the package version, checks connectivity,
 * increments a saved launch counter, and then loads the home page. Control runs OnCreate →
 * internetchek → submitrunapp → loadactivity. loadactivity fetches top items and slider ads while
 * a loading layout is up, then inflates activity_rmain, binds the drawer menu views and their
 * handlers, and only after that calls the loaders that read those fields. Categories, the lottery
 * entry, the server message and the push redirect are loaded by separate async void methods, each
 * filling its own field and views. One private preferences file holds the launch count, the rating
 * flag, the tutorial counter and the in-app browser switch; account-only menu actions start login
 * with request code 20, and OnActivityResult refreshes the login row for that code.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;

namespace brasaren
{
/// <summary>
/// Locked to portrait; as the launcher activity it is where the startup chain begins.
/// </summary>
[Activity(Label = "Norrario", MainLauncher = true, Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
public class mainactivity : Activity
{
    const bool bazarshare = false;


    /// <summary>
    /// Row that receives one dot button per slider page in load_slider.
    /// </summary>
    LinearLayout _lldots;
    Android.Support.V4.View.ViewPager _vpmainslider;
    viewpageradaptorsimple _viewpageradaptor;
    /// <summary>
    /// Dot buttons in page order, so index i belongs to slider page i; _vpmainslider_PageScrolled
    /// recolours them by that index.
    /// </summary>
    List<ImageButton> _lstimgdots = new List<ImageButton>();

    /// <summary>
    /// Wraps the base context with Calligraphy before anything else uses it, so that library's font
    /// handling applies to views this activity inflates.
    /// </summary>
    protected override void AttachBaseContext(Context newBase)
    {
        base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
    }
    /// <summary>
    /// Only starts the chain; the layout is set later by internetchek (offline screen) or
    /// loadactivity (loading and main screens).
    /// </summary>
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
                
        // A failure reading package info is swallowed and leaves _version and globalvar.appv as
        // they were.
        try
        {
            _PACKAGE_NAME = this.ApplicationContext.PackageName;
            Android.Content.PM.PackageInfo pInfo = this.ApplicationContext.PackageManager.GetPackageInfo(_PACKAGE_NAME, 0);
            _version = pInfo.VersionCode.ToString();
            globalvar.appv = _version;
        }
        catch { }

        // Called before the connectivity check, so the main page view is reported even on the
        // offline path.
        DownloadData.submitgoogleanalythicview("mainpage", this);

        internetchek();
    }
    /// <summary>
    /// Filled by loadactivity before load_slider and load_tops read them; either can still be null
    /// or empty when every fetch failed.
    /// </summary>
    private List<tblads> _sliderads;
    private List<tbltopitems> _lsttops;
    /// <summary>
    /// Non-null tells auto_change_slider to advance on its next tick; _vpmainslider_PageScrolled
    /// sets it back to null.
    /// </summary>
    Android.OS.Handler _timerhandeler;

    RecyclerView _rctops;
    topitemAdapterRC _topitemAdapterRc;
    private CardView cvslider;
    /// <summary>
    /// Asks for a rating unless the stored "rated" flag is set; base.OnResume is called on both
    /// paths.
    /// </summary>
    protected override void OnResume()
    {
        ISharedPreferences shared = this.GetSharedPreferences("Norrario", FileCreationMode.Private);
        bool rated = shared.GetBoolean("rated", false);
        if (rated)
        {
            base.OnResume();
            return;
        }
        // Needs a run count above 10 that is a multiple of 10, so launch 20 or 30 prompts while 10
        // or 25 does not; startfrommain is set at the end of loadactivity.
        if (globalvar.startfrommain && _runtime > 10 && _runtime % 10 == 0 && !_rateasked)
        {
            // Per-instance flag, so one activity instance prompts at most once even though
            // OnResume runs on every return.
            _rateasked = true;
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("ثبت نظر");
            alert.SetMessage("لطفا با ثبت نظرتون درباره dravonex به ما انرژی بدین");
            // Accepting stores "rated" = true before leaving for the app page, so the prompt never
            // returns.
            alert.SetPositiveButton("باشه", (c, e) =>
            {

                shared.Edit().PutBoolean("rated", true).Commit();

                Globalfunction.gotoapppage( _PACKAGE_NAME, this, false);
            });
            // Declining stores nothing, so the prompt can come back on a later qualifying launch.
            alert.SetNegativeButton("فعلا نه", (c, e) =>
            {
            });
            // This choice stores the same flag as accepting but opens nothing.
            alert.SetNeutralButton("دیگه نپرس", (c, e) =>
            {
                shared.Edit().PutBoolean("rated", true).Commit();
            });


            alert.Show();
        }
        base.OnResume();
    }


    /// <summary>
    /// Reads the push status string and, when it names an item or a category, opens the matching
    /// screen on top of the main page.
    /// </summary>
    private async void loadfirebase()
    {
        var s = await DownloadData.updatepushststus(this, "", true);
        // Item ids are taken to the end of the string. For example, "x,defaultitemid=42," has its
        // commas removed to give "xdefaultitemid=42", and the id becomes "42".
        if (s.Contains("defaultitemid="))
        {
            s = s.Replace(",", "");

            string itemid = s.Substring(s.IndexOf("defaultitemid=") + "defaultitemid=".Length);
            Android.Content.Intent i = new Android.Content.Intent(this, typeof(detailactivity));
            i.PutExtra("itemid", itemid);
            this.StartActivity(i);
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }
        else if (s.Contains("defaultcatid="))
        {
            int length = s.IndexOf(",", s.IndexOf("defaultcatid=")) - s.IndexOf("defaultcatid=") - "defaultcatid=".Length;
            string catid = s.Substring(s.IndexOf("defaultcatid=") + "defaultcatid=".Length, length);



            length = s.IndexOf(",", s.IndexOf("cattilte=")) - s.IndexOf("cattilte=") - "cattilte=".Length;
            string cattitle = s.Substring(s.IndexOf("cattilte=") + "cattilte=".Length, length);


            Android.Content.Intent i = new Android.Content.Intent(this, typeof(ListActivity));
            // Passed as a long, matching the 0L extra that the most-visited menu item sends to
            // ListActivity.
            i.PutExtra("catid", Convert.ToInt64( catid));
            i.PutExtra("cattitle", cattitle);
            this.StartActivity(i);
        }

        // Runs after either redirect and also when the string contains neither key.
        firebaseanalythiccls.uploadanalythicdata(this, "", "", "", "", firebaseanalythiccls.mods.main_appopen);
    }
    /// <summary>
    /// Increments and saves the launch counter before loading the page. For example, a stored 9
    /// becomes 10 in both _runtime and preferences.
    /// </summary>
    private void submitrunapp()
    {
        try
        {
            ISharedPreferences shared = this.GetSharedPreferences("Norrario", FileCreationMode.Private);
            // On an exception the counter is left unsaved, but loadactivity still runs.
            _runtime = shared.GetInt("runtime", 0);
            _runtime++;
            shared.Edit().PutInt("runtime", _runtime).Commit();

        }
        catch { }

        loadactivity();
    }
    private void confirmaddress()
    {
        DownloadData.Addresschk(this);

    }


    /// <summary>
    /// Builds the main screen. It waits for top items and slider ads first, then swaps in the full
    /// layout, binds views, and starts every other loader.
    /// </summary>
    private async void loadactivity()
    {
        // The loading layout is shown only on the first load; a retry after going offline skips
        // it.
        if (globalvar.isfirstload)
        {
            SetContentView(Resource.Layout.loading);
            globalvar.isfirstload = false;
        }
        
        confirmaddress();

        // Up to five attempts. A non-empty result stops the loop; an exception is logged and waits
        // 10 s; an empty result retries immediately. At worst this is about 50 s of delay before
        // the page appears.
        for (int i = 0; i < 5; i++)
        {
            try
            {
                _lsttops =await DownloadData.SelectAlltops(this);
                if  ( _lsttops != null && _lsttops.Count > 0)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                DownloadData.submitgoogleanalythicerror("error on load mainpage top item : " + ex.Message,false,this);
                await System.Threading.Tasks.Task.Delay(10000);
 
            }

        }
 
        try
        {
            // Slider fetch failures are only logged, so _sliderads stays as before and load_slider
            // hides the slider card.
            _sliderads = await DownloadData.SelectAllads(1);
        }
        catch (Exception ex)
        {
            DownloadData.submitgoogleanalythicerror("error on load mainpage slider : " + ex.Message,false,this);
        }
      
        // Every FindViewById below depends on this layout being set first; the load_ methods that
        // follow read the fields bound here.
        SetContentView(Resource.Layout.activity_rmain);
        

        _vpmainslider = FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.vpmainslider);
        _lldots = FindViewById<LinearLayout>(Resource.Id.lldots);

        _rctops = FindViewById<RecyclerView>(Resource.Id.rctops);
        cvslider = FindViewById<CardView>(Resource.Id.cvslider);  
 
        _drmenu = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drmenu);
        _llmenu = FindViewById<LinearLayout>(Resource.Id.llmenu);
        _lluserlogin = FindViewById<LinearLayout>(Resource.Id.lluserlogin);
        _imglogout = FindViewById<ImageView>(Resource.Id.imglogout);
        _txtloginuser = FindViewById<TextView>(Resource.Id.txtloginuser);
        _llmenuitemuserprice = FindViewById<LinearLayout>(Resource.Id.llmenuitemuserprice);
        _llmenuitemlastseen = FindViewById<LinearLayout>(Resource.Id.llmenuitemlastseen);
        _llmenuitemsearch = FindViewById<LinearLayout>(Resource.Id.llmenuitemsearch);
        _llmenuitemcat = FindViewById<LinearLayout>(Resource.Id.llmenuitemcat);
        _llmenuitemmostvisit = FindViewById<LinearLayout>(Resource.Id.llmenuitemmostvisit);
        _llmenuitemshoprequest = FindViewById<LinearLayout>(Resource.Id.llmenuitemshoprequest);
        _llmenuitemaboutus = FindViewById<LinearLayout>(Resource.Id.llmenuitemaboutus);
        _llmenuitemghore = FindViewById<LinearLayout>(Resource.Id.llmenuitemghore);
        _txtmenuitemghore = FindViewById<TextView>(Resource.Id.txtmenuitemghore);
        _llmenuemallsshare = FindViewById<LinearLayout>(Resource.Id.llmenuemallsshare);
        LinearLayout llsearch = FindViewById<LinearLayout>(Resource.Id.llsearch);
        _rccat = FindViewById<RecyclerView>(Resource.Id.rccat);

        _swinbrowser = FindViewById<Switch>(Resource.Id.swinbrowser);
        _txtlmenuiteminappbowser = FindViewById<TextView>(Resource.Id.txtlmenuiteminappbowser);


        _llmenuemallsshare.Click += _llmenuemallsshare_Click;
        _llmenuitemghore.Click += _llmenuitemghore_Click;
        _llmenuitemaboutus.Click += _llmenuitemaboutus_Click;
        _llmenuitemshoprequest.Click += _llmenuitemshoprequest_Click;
        _llmenuitemmostvisit.Click += _llmenuitemmostvisit_Click;
        _llmenuitemcat.Click += _llmenuitemcat_Click;
        _llmenuitemuserprice.Click += _llmenuitemuserprice_Click;
        _llmenuitemlastseen.Click += _llmenuitemlastseen_Click;
        _lluserlogin.Click += _lluserlogin_Click;
        _llmenu.Click += _llmenu_Click;
        _llmenuitemsearch.Click += _llmenuitemsearch_Click;
        llsearch.Click += Llsearch_Click;

        // Attached before load_inapp_brows_status, so setting the switch from preferences can fire
        // this handler.
        _swinbrowser.CheckedChange += _swinbrowser_CheckedChange;

        load_slider();
        load_tops();

        UpdateLoginStatus();
        loadcat();
        loadghore();


        load_inapp_brows_status();


         


        // Posted to the message queue so the server message dialog is built after the current
        // layout pass, not inline.
        new Android.OS.Handler().Post(loadappmsg);

        // Runs one second later, once the logo and menu views it points at are on screen.
        new Android.OS.Handler().PostDelayed(showtutorial, 1000);
         

        loadfirebase();


        // Marks the main page as loaded; OnResume needs this before it can show the rating prompt.
        globalvar.startfrommain = true;
    }

    /// <summary>
    /// Opens the app download page through Globalfunction.openlinlk; any exception is swallowed.
    /// </summary>
    private void _llmenuemallsshare_Click(object sender, EventArgs e)
    {
        try
        {
            Globalfunction.openlinlk("http://norrario.example/app/?tag=inapp", "دانلود اپلیکشن dravonex", this);
        }
        catch { }
    }

    /// <summary>
    /// Opens ListActivity in search mode, the same as the search item in the drawer.
    /// </summary>
    private void Llsearch_Click(object sender, EventArgs e)
    {
        Android.Content.Intent intent = new Android.Content.Intent(this, typeof(ListActivity));
        intent.PutExtra("searchmod", true);
        this.StartActivity(intent);

    }
    /// <summary>
    /// Restores the in-app browser setting, defaulting to off, and updates both the label and the
    /// switch.
    /// </summary>
    void load_inapp_brows_status()
    {
        ISharedPreferences shared = GetSharedPreferences("Norrario", FileCreationMode.Private);
        bool inappbrowsstatus = shared.GetBoolean("inappbrows", false);

        show_inappbrowsstatus(inappbrowsstatus);
        // Setting Checked to a value different from the current state fires
        // _swinbrowser_CheckedChange, which writes the same value back and relabels.
        _swinbrowser.Checked = inappbrowsstatus;
    }
    void show_inappbrowsstatus(bool status)
    {
        if (status)
        {
            _txtlmenuiteminappbowser.Text = "مرورگر داخلی - فعال";
        }
        else
        {
            _txtlmenuiteminappbowser.Text = "مرورگر داخلی - غیر فعال";
        }
    }
    /// <summary>
    /// Saves the new switch state under "inappbrows" straight away and updates the label to match.
    /// </summary>
    private void _swinbrowser_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
    {
        ISharedPreferences shared = GetSharedPreferences("Norrario", FileCreationMode.Private);
        shared.Edit().PutBoolean("inappbrows", e.IsChecked).Commit();
        show_inappbrowsstatus(e.IsChecked);
    }
    /// <summary>
    /// Increments a saved counter on each call and shows one hint per count: the logo hint on the
    /// first launch, the menu-button hint on the second, and nothing after that.
    /// </summary>
    public void showtutorial()
    {
        try
        {
            ISharedPreferences shared = GetSharedPreferences("Norrario", FileCreationMode.Private);
            int showtutorial = shared.GetInt("tutorialshowmain", 0);
            showtutorial++;
            shared.Edit().PutInt("tutorialshowmain", showtutorial).Commit();

            switch (showtutorial)
            {

                case 1:
                    {
                        ImageView img = FindViewById<ImageView>(Resource.Id.imglogo);

                        Globalfunction.showtutorial(this, img, "dravonex یه جستجو گر قیمته که قیمت لحظه ای کالا هارو به شما نشون میده ،یادتون باشه قبل از هر خرید اول قیمت لحظه ای اون کالا رو تو dravonex و با استفاده از این قسمت پیدا کنید",false);
                        break;

                    }

                case 2:
                    {
                        ImageView img = FindViewById<ImageView>(Resource.Id.imgbmenu);
                        Globalfunction.showtutorial(this, img, " با استفاده از این قسمت به منوی اپلیکشن دسترسی پیدا می کنین ، برای ورود ،مشاهده آخرین کالاهای بازدید شده و کالاهای پیگیری شده و سایر قابلیت های اپلیکشن از این قسمت استفاده کنید", false );
                        break;
                    }
            }
        }
        catch { }
    }

    /// <summary>
    /// Relies on _tbllottry set by loadghore, which makes this menu item visible only after a
    /// lottery record arrives.
    /// </summary>
    private void _llmenuitemghore_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();
        // Reuses the lottry layout shared with loadappmsg; here the WebView is always hidden and
        // only the description text can show.
        var view1 = LayoutInflater.Inflate(Resource.Layout.lottry, null);

        AlertDialog.Builder alert = new AlertDialog.Builder(this);
        alert.SetTitle(_tbllottry.title);
        alert.SetView(view1);
        alert.SetPositiveButton("شرکت می کنم", (c, t) =>
        {
            lottrysubmit();
        });
        alert.SetNegativeButton("انصراف", (c, v) =>
        {

        });

        WebView wb = view1.FindViewById<WebView>(Resource.Id.wvmsg);
        wb.Visibility = ViewStates.Gone;


        TextView tx = view1.FindViewById<TextView>(Resource.Id.txtmsg);
        if (_tbllottry.description != null && _tbllottry.description.Length > 0)
        {
            tx.Visibility = ViewStates.Visible;
            tx.Text = _tbllottry.description;
        }
        else
        {
            tx.Visibility = ViewStates.Gone;
        }


        alert.Show();

    }
    /// <summary>
    /// Registers the signed-in user for the current lottery and reports the server's answer with a
    /// toast.
    /// </summary>
    private async void lottrysubmit()
    {
        Android.App.ProgressDialog pgd = null;
        try
        {
            DownloadData.submitgoogleanalythicevent("lottory", "submit start", this);
            _drmenu.CloseDrawers();

            tbluser curuser = globalvar.currentuser(this);
            // A user counts as signed in only when non-null with a positive id, the same test used
            // by every account-only action here.
            if (curuser == null || curuser.id <= 0)
            {
                Toast.MakeText(this, "برای شرکت در قرعه کشی لطفا وارد شوید و سپس در قرعه کشی شرکت کنید", ToastLength.Long).Show();

                Android.Content.Intent i = new Android.Content.Intent(this, typeof(login));
                // Request code 20 makes OnActivityResult refresh the login row when login returns;
                // the user must tap the lottery again afterwards.
                StartActivityForResult(i, 20);
                return;
            }

            pgd = Android.App.ProgressDialog.Show(this, "", "لطفا کمی صبر کنید");
            pgd.Show();
            var s = await DownloadData.submitlottry(this, _tbllottry.id);
            // The progress dialog is cancelled before the result is checked, and again in the
            // catch if the call throws.
            pgd.Cancel();

            // The server answers "ok" for a new entry or "exist" for an earlier one; any other
            // string is logged and shown as a failure.
            if (s == "ok")
            {
                DownloadData.submitgoogleanalythicevent("lottory", "submit ok", this);
                Toast.MakeText(this, "ثبت نام شما با موفقیت انجام شد", ToastLength.Long).Show();
                return;
            }
            else if (s == "exist")
            {
                DownloadData.submitgoogleanalythicevent("lottory", "submited before", this);
                Toast.MakeText(this, "ثبت نام شما قبلا انجام شده است", ToastLength.Long).Show();
                return;
            }
            else
            {
                DownloadData.submitgoogleanalythicerror("error in submit lottory", false, this);

                Toast.MakeText(this, "خطا در عملیات ثبت نام", ToastLength.Long).Show();
                return;
            }
        }
        catch (Exception ex)
        {
            if (pgd != null) pgd.Cancel();
            DownloadData.submitgoogleanalythicerror("Exception in submit lottry " + ex.Message, false, this);
        }
    }
    /// <summary>
    /// Holds the last server message so the dialog buttons can read its actions after loadappmsg
    /// returns.
    /// </summary>
    tblappmsg _appmsg;
    tbllottry _tbllottry;
    /// <summary>
    /// Leaves the lottery item hidden when the call returns null or throws.
    /// </summary>
    private async void loadghore()
    {
        try
        {
            _tbllottry = await DownloadData.lottry(this);
            if (_tbllottry != null)
            {
                _llmenuitemghore.Visibility = ViewStates.Visible;
                _txtmenuitemghore.Text = _tbllottry.title;
            }
        }
        catch { }

    }
    /// <summary>
    /// Shows an optional server message in a dialog, with a web page, text, or both, depending on
    /// which fields are filled.
    /// </summary>
    private async void loadappmsg()
    {
        try
        {
            _appmsg = await DownloadData.Appmsg(this);

            if (_appmsg == null) return;


            var view1 = LayoutInflater.Inflate(Resource.Layout.lottry, null);

            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(_appmsg.title);
            alert.SetView(view1);
            alert.SetPositiveButton("تایید", (c, e) =>
            {
                appmsgok();
            });
            // The cancel button is added only for question messages; otherwise the dialog has just
            // the confirm button.
            if (_appmsg.isquestion)
            {
                alert.SetNegativeButton("انصراف", (c, e) =>
                {
                    appmsgcancel();
                });
            }


            WebView wb = view1.FindViewById<WebView>(Resource.Id.wvmsg);
            // The page is loaded only when the address contains "http" in any letter case;
            // otherwise the WebView is hidden.
            if (_appmsg.urladdress != null && _appmsg.urladdress.ToLower().Contains("http"))
            {
                wb.Visibility = ViewStates.Visible;
                wb.LoadUrl(_appmsg.urladdress);
                // JavaScript settings are applied after LoadUrl is called.
                wb.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                wb.Settings.JavaScriptEnabled = true;
            }
            else
            {
                wb.Visibility = ViewStates.Gone;
            }

            TextView tx = view1.FindViewById<TextView>(Resource.Id.txtmsg);
            if (_appmsg.message != null && _appmsg.message.Length > 0)
            {
                tx.Visibility = ViewStates.Visible;
                tx.Text = _appmsg.message;
            }
            else
            {
                tx.Visibility = ViewStates.Gone;
            }


            alert.Show();

        }
        catch (Exception ex)
        {
            DownloadData.submitgoogleanalythicerror("Exception in loadapp msg " + ex.Message, false, this);
        }
    }
    /// <summary>
    /// Handles the message's cancel action. "exit" is checked first, so an action containing both
    /// "exit" and "http" closes the activity rather than opening the link.
    /// </summary>
    private void appmsgcancel()
    {
        if (_appmsg.cancelaction == null) return;

        if (_appmsg.cancelaction.Contains("exit"))
        {
            this.Finish();
            return;
        }

        if (_appmsg.cancelaction.Contains("http"))
        {
            Globalfunction.openlinlk(_appmsg.cancelaction, "", this);
            return;
        }
    }
    /// <summary>
    /// Only an action containing "http" does anything; any other text is ignored.
    /// </summary>
    private void appmsgok()
    {
        if (_appmsg.okactionurl == null) return;



        if (_appmsg.okactionurl.Contains("http"))
        {
            Globalfunction.openlinlk(_appmsg.okactionurl, "", this);
            return;
        }
    }
    List<tblCategory> _catlst;
    /// <summary>
    /// Fills the horizontal category strip; a failed fetch shows an error toast and leaves the
    /// strip empty.
    /// </summary>
    private async void loadcat()
    {

        try
        {
            _catlst = await DownloadData.SelectAllCategory(this, 0, "");
            catadaptorrc adaptor = new catadaptorrc(this, _catlst, 3, "");
            // The third argument reverses the layout, so the first category appears at the right
            // edge.
            LinearLayoutManager lm = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, true);
            _rccat.SetLayoutManager(lm);
            _rccat.SetAdapter(adaptor);
        }
        catch
        {
            Toast.MakeText(this, "خطا در دریافت اطلاعات لطفا دوباره تلاش کنید", ToastLength.Long).Show();
        }


    }

    private void _llmenuitemaboutus_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        Android.Content.Intent i = new Android.Content.Intent(this, typeof(about));
        this.StartActivity(i);
    }

    /// <summary>
    /// The shop request page address is built from globalvar.mainsiteaddress and opened with
    /// openlinlk.
    /// </summary>
    private void _llmenuitemshoprequest_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();
        string s = globalvar.mainsiteaddress + "ShopRequest";

        Globalfunction.openlinlk(s, "", this);

    }

    /// <summary>
    /// Opens ListActivity with catid 0 and the most-visited title.
    /// </summary>
    private void _llmenuitemmostvisit_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        Android.Content.Intent intent = new Android.Content.Intent(this, typeof(ListActivity));
        intent.PutExtra("catid", 0L);
        intent.PutExtra("cattitle", "پربازدید ترین ها");
        this.StartActivity(intent);
    }

    private void _llmenuitemcat_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        Android.Content.Intent intent = new Android.Content.Intent(this, typeof(catactivity));
         
        this.StartActivity(intent);
         
    }

    private void _llmenuitemsearch_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        Android.Content.Intent intent = new Android.Content.Intent(this, typeof(ListActivity));
        intent.PutExtra("searchmod", true);
        this.StartActivity(intent);
    }

    /// <summary>
    /// Sends users who are not signed in to login (code 20) instead of the last-seen list.
    /// </summary>
    private void _llmenuitemlastseen_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        tbluser curuser = globalvar.currentuser(this);
        if (curuser == null || curuser.id <= 0)
        {
            Android.Content.Intent i = new Android.Content.Intent(this, typeof(login));
            StartActivityForResult(i, 20);
            return;
        }

        Android.Content.Intent intent = new Android.Content.Intent(this, typeof(userlistactivity));
        intent.PutExtra("mod", "lastseen");
        this.StartActivity(intent);
    }

    /// <summary>
    /// Same login gate as the last-seen item, but opens the user list mode.
    /// </summary>
    private void _llmenuitemuserprice_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        tbluser curuser = globalvar.currentuser(this);
        if (curuser == null || curuser.id <= 0)
        {
            Android.Content.Intent i = new Android.Content.Intent(this, typeof(login));
            StartActivityForResult(i, 20);
            return;
        }

        Android.Content.Intent intent = new Android.Content.Intent(this, typeof(userlistactivity));
        intent.PutExtra("mod", "userlist");
        this.StartActivity(intent);
    }

    /// <summary>
    /// Shows the logout icon and the user's full name when signed in; otherwise shows the sign-in
    /// prompt.
    /// </summary>
    private void UpdateLoginStatus()
    {
        tbluser curuser = globalvar.currentuser(this);
        if (curuser == null || curuser.id <= 0)
        {
            _imglogout.Visibility = ViewStates.Gone;
            _txtloginuser.Text = "ورود و ثبت نام";
        }
        else
        {
            _imglogout.Visibility = ViewStates.Visible;
            _txtloginuser.Text = curuser.fullname;
        }
    }

    /// <summary>
    /// Tapping the account row signs in when signed out, or asks for confirmation before clearing
    /// the saved user and refreshing the row.
    /// </summary>
    private void _lluserlogin_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();

        tbluser curuser = globalvar.currentuser(this);
        if (curuser == null || curuser.id <= 0)
        {
            Android.Content.Intent i = new Android.Content.Intent(this, typeof(login));
            StartActivityForResult(i, 20);
            return;
        }

        Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
        alert.SetTitle("آیا تمایل دارید از حساب کاربری خود خارج شوید؟");
        alert.SetPositiveButton("خروج از حساب کاربری", (c, s) =>
        {
            globalvar.clearsaveduser(this);

            UpdateLoginStatus();
            return;
        });
        alert.SetNegativeButton("انصراف", (c, t) =>
        {
        });

        alert.Show();
    }
    /// <summary>
    /// Any return from a code 20 login refreshes the row whatever the result code; base is not
    /// called and other codes are ignored.
    /// </summary>
    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
    {
        if (requestCode == 20)
        {
            UpdateLoginStatus();
        }
    }

    Android.Support.V4.Widget.DrawerLayout _drmenu;
    LinearLayout _llmenu;
    LinearLayout _lluserlogin;
    ImageView _imglogout;
    TextView _txtloginuser;

    LinearLayout _llmenuitemuserprice;
    LinearLayout _llmenuitemlastseen;
    LinearLayout _llmenuitemsearch;
    LinearLayout _llmenuitemcat;
    LinearLayout _llmenuitemmostvisit;
    LinearLayout _llmenuitemshoprequest;
    LinearLayout _llmenuitemaboutus;
    LinearLayout _llmenuitemghore;
    LinearLayout _llmenuemallsshare;

    TextView _txtmenuitemghore;
    RecyclerView _rccat;
    Switch _swinbrowser;
    TextView _txtlmenuiteminappbowser;
    /// <summary>
    /// Closes any open drawer, then opens the drawer anchored to the right edge.
    /// </summary>
    private void _llmenu_Click(object sender, EventArgs e)
    {
        _drmenu.CloseDrawers();
        _drmenu.OpenDrawer((int)GravityFlags.Right);

    }
    /// <summary>
    /// Replaces the framfooter container with a footerfrahment built with the value 4 and commits
    /// the change; exceptions are swallowed.
    /// </summary>
    private void foothertoolbar()
    {
        try
        {
            var trans = FragmentManager.BeginTransaction();

            var framfooter = new footerfrahment(this, 4);
            trans.Replace(Resource.Id.framfooter, framfooter);
            trans.Commit();
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// True for three seconds after the first back press, during which a second press finishes the
    /// activity.
    /// </summary>
    bool closing = false;
    public override void OnBackPressed()
    {

        // The drawer is null until loadactivity binds it, so the loading and offline screens use
        // the default back behaviour.
        if (_drmenu == null)
        {
            base.OnBackPressed();
            return;
        }
        if (_drmenu.IsDrawerOpen((int)GravityFlags.Right))
        {
            _drmenu.CloseDrawers();
            return;
        }
        // Press order is: drawer open closes it; otherwise the first press warns and the second
        // press within three seconds exits.
        if (closing)
        {
            Finish();
        }
        else
        {
            closing = true;
            Toast.MakeText(this, "برای خروج کلید برگشت را یک بار دیگر لمس کتید", ToastLength.Long).Show();
            // Clears the flag after 3000 ms, so a press after that counts as a first press again.
            new Handler().PostDelayed(() => closing = false, 3 * 1000);
        }


    }
    string _newversionstr;
    string _PACKAGE_NAME;
    string _version;
    /// <summary>
    /// Launch count after submitrunapp's increment; OnResume reads it for the rating prompt.
    /// </summary>
    int _runtime;
    bool _rateasked;
    /// <summary>
    /// Empty body, so nothing is written to outState and base.OnSaveInstanceState is not called.
    /// </summary>
    protected override void OnSaveInstanceState(Bundle outState)
    {
    }
    /// <summary>
    /// When offline, shows the no-internet layout and stops; the retry button repeats the check
    /// before continuing to submitrunapp.
    /// </summary>
    private void internetchek()
    {

        if (!Globalfunction.isonline(this))
        {

            SetContentView(Resource.Layout.nointernet);
            Button butretry = FindViewById<Button>(Resource.Id.butretry);
            butretry.Click += Butretry_Click;
            return;
        }

        submitrunapp();
    }

    /// <summary>
    /// A retry that is still offline only shows a toast and stays on the same screen.
    /// </summary>
    private void Butretry_Click(object sender, EventArgs e)
    {
        if (!Globalfunction.isonline(this))
        {
            Toast.MakeText(this, "هنوز اتصال برقرار نیست !!", ToastLength.Short).Show();
            return;
        }

        submitrunapp();
    }





    /// <summary>
    /// Builds the slider and its dots from _sliderads; with no ads the whole card is hidden.
    /// </summary>
    private void load_slider()
    {

        try
        {
            if (_sliderads == null || _sliderads.Count == 0)
            {
                cvslider.Visibility = ViewStates.Gone;
                return;
            }

            // Image URLs keep the order of _sliderads, so the page index reported by isclick is
            // also an index into that list.
            _viewpageradaptor = new viewpageradaptorsimple(this, _sliderads.Select(s => s.imgurl).ToList(), true );
            _viewpageradaptor.isclick += _viewpageradaptor_isclick;
            _vpmainslider.Adapter = _viewpageradaptor;

            _vpmainslider.PageScrolled += _vpmainslider_PageScrolled;


            // Each dot is 6 dp square. All dots share this one LayoutParams object, so the 4 dp
            // side margins set inside the loop apply to every dot, including the first.
            LinearLayout.LayoutParams llvpar = new LinearLayout.LayoutParams(Globalfunction.getdpval(6, this), Globalfunction.getdpval(6, this));
            for (int i = 0; i < _viewpageradaptor.Count; i++)
            {
                ImageButton _img = new ImageButton(this);
                _img.SetBackgroundResource(Resource.Drawable.circle);
                _img.LayoutParameters = llvpar;
                llvpar.SetMargins(Globalfunction.getdpval(4, this), 0, Globalfunction.getdpval(4, this), 0);
                _lldots.AddView(_img);

                _lstimgdots.Add(_img);
            }
        }
        catch (Exception ex)
        {
            if (!Globalfunction.isonline(this))
            {
                Toast.MakeText(this, "شما به اینترنت متصل نیستید !!", ToastLength.Short).Show();
            }
            DownloadData.submitgoogleanalythicerror("error on show mainpage slider : " + ex.Message,false,this);
        }
 



    }

    /// <summary>
    /// Scrolling clears _timerhandeler, so the next auto_change_slider tick skips advancing once,
    /// then highlights the dot for the page index in e.Position.
    /// </summary>
    private void _vpmainslider_PageScrolled(object sender, Android.Support.V4.View.ViewPager.PageScrolledEventArgs e)
    {
        _timerhandeler = null;

        foreach (ImageButton imb in _lstimgdots)
        {
            imb.SetBackgroundResource(Resource.Drawable.circle);
        }
        _lstimgdots[e.Position].SetBackgroundResource(Resource.Drawable.circlesel);


    }

    /// <summary>
    /// Opens the link of the ad at the tapped page index.
    /// </summary>
    private void _viewpageradaptor_isclick(object sender, int e)
    {
        string url = _sliderads[e].link;
        Globalfunction.openlinlk(url, "", this);
    }

    /// <summary>
    /// Sets a vertical list of top items only when some were loaded; otherwise the RecyclerView
    /// gets no adapter.
    /// </summary>
    private void load_tops()
    {
        try
        {
            if (_lsttops != null && _lsttops.Count > 0)
            {
                _topitemAdapterRc = new topitemAdapterRC(this, _lsttops);
                
                RecyclerView.LayoutManager LayoutManager = new LinearLayoutManager(this);

                // Auto-measure lets the list size itself to its content inside the page.
                LayoutManager.AutoMeasureEnabled = true;
                _rctops.SetLayoutManager(LayoutManager);
                _rctops.SetAdapter(_topitemAdapterRc);



            }
        }
        catch (Exception ex)
        {
            DownloadData.submitgoogleanalythicerror("error on show top items : " + ex.Message,false,this);
        }

    }
    /// <summary>
    /// Each tick advances one page (when the handler field is set) and schedules the next tick 5 s
    /// later. The first call, with a null field, only schedules.
    /// </summary>
    private void auto_change_slider()
    {
        if (_timerhandeler != null)
        {
            int pos = _vpmainslider.CurrentItem + 1;
            // Wraps past the last page. For example, with 3 pages and the current page at 2, pos
            // becomes 3, which is greater than 2, so it resets to 0.
            if (pos > _vpmainslider.Adapter.Count - 1)
            {
                pos = 0;
            }
            _vpmainslider.SetCurrentItem(pos, true);
        }

        // A new Handler is created on every tick, which sets the field non-null again for the next
        // advance.
        _timerhandeler = new Android.OS.Handler();
        _timerhandeler.PostDelayed(auto_change_slider, 5000);
    }

}
}
