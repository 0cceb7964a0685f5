/*
 * Shows the about screen: it reads the app's version name from the package manager, wires the
 * three contact cards and the rules row to open site pages through Globalfunction.openlinlk, and
 * posts the shared toolbar fragment once creation has finished. The view fields are found in
 * OnCreate after SetContentView, so they can only be used from that point on.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

namespace brasaren
{
    [Activity(Label = "درباره ما", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class about : Activity
    {
        CardView _cvmail;
        CardView _cvcall;
        CardView _cvbug;
        TextView _txtversion;
        LinearLayout _llruls;
        protected override void AttachBaseContext(Android.Content.Context newBase)
        {
            // Wraps the base context with Calligraphy so its fonts apply to views inflated here;
            // this has to happen before OnCreate inflates the layout.
            base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.about);
            DownloadData.submitgoogleanalythicview("about", this);
            _cvmail = FindViewById<CardView>(Resource.Id.cvmail);
            _cvcall = FindViewById<CardView>(Resource.Id.cvcall);
            _cvbug = FindViewById<CardView>(Resource.Id.cvbug);

            _txtversion = FindViewById<TextView>(Resource.Id.txtversion);
            _llruls = FindViewById<LinearLayout>(Resource.Id.llruls);


            string pkg = ApplicationContext.PackageName;
            // Flag 0 requests only the basic package info, and VersionName is then shown after the
            // prefix.
            PackageInfo versioninfo = ApplicationContext.PackageManager.GetPackageInfo(pkg, 0);
            _txtversion.Text = "نسخه " + versioninfo.VersionName;

            _cvmail.Click += _cvmail_Click;
            // All three cards share one handler, so mail, call and bug each open the same site
            // page.
            _cvcall.Click += _cvmail_Click;
            _cvbug.Click += _cvmail_Click;
            _llruls.Click += _llruls_Click;

            // Posting defers the toolbar until the current message has run, which is after
            // OnCreate returns; any exception is swallowed and leaves the screen without a
            // toolbar.
            new Handler().Post(foothertoolbar);
        }
        void foothertoolbar()
        {
            try
            {

                var transaction = FragmentManager.BeginTransaction();
                var _frg = new toolbarfragment(this, 0, 0, true, "درباره ما");
                transaction.Replace(Resource.Id.toolbarfragment, _frg);
                transaction.Commit();
            }
            catch (Exception)
            {
            }
        }
        private void _llruls_Click(object sender, EventArgs e)
        {
            Globalfunction.openlinlk(globalvar.mainsiteaddress + "/Text/24707/", "", this);
        }

        private void _cvmail_Click(object sender, EventArgs e)
        {
            Globalfunction.openlinlk(globalvar.mainsiteaddress + "/%D8%AA%D9%85%D8%A7%D8%B3", "", this);
        }
    }
}
