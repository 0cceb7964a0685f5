/*
 * Runs the login screen, which offers email/password entry, a Google sign-in opened in a browser,
 * and a link to signup. A deep link returning to this activity can carry a JSON user in its "user"
 * query parameter, which leads to a confirmation dialog. Every sign-in path ends in checkforlogin,
 * which checks lengths, hashes the password and calls DownloadData.loginuser. On success it saves
 * the user, sends analytics and push status, then finishes, opening mainactivity first when the
 * activity was started with the redirecttouserpanel extra. Signup is started for result code 100,
 * and this activity closes on return if a user is then stored.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Calligraphy;
using Newtonsoft.Json;
using System;

namespace brasaren
{
    /// <summary>
    /// The intent filter lets VIEW intents with this scheme and the /googleauth path open the
    /// activity, and checkforgoogleauth then reads their data.
    /// </summary>
    [Activity(Label = "login", Theme = "@style/MyTheme",  ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(new[] { "android.intent.action.VIEW" },
    Categories = new[] { "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE" },
         DataSchemes = new[] { "ir.norrario.app" },
DataPaths = new[] { "/googleauth" })]

    public class login : Activity
    {
        EditText _txtemail;
        EditText _txtpass;
        ProgressDialog _progress;
        Android.Support.V7.Widget.CardView _cvlogin;
        CheckBox _chkshowpass;
        Android.Support.V7.Widget.CardView _cvsignin;
        // Set only from the presence of the extra, whatever its value; checkforlogin uses it to
        // choose between just finishing and opening mainactivity.
        bool _redirecttouserpanel;
        EditText _txtcode;
        Android.Support.V7.Widget.CardView _cvgooglelogin;
        Android.Webkit.WebView _webView1;

        protected override void AttachBaseContext(Context newBase)
        {
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(newBase));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.login);


            DownloadData.submitgoogleanalythicview("loginpage", this);

            _txtemail = FindViewById<EditText>(Resource.Id.txtemail);
            _txtpass = FindViewById<EditText>(Resource.Id.txtpass);
            _cvlogin = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvlogin);
            _chkshowpass = FindViewById<CheckBox>(Resource.Id.chkshowpass);
            _cvsignin = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvsignin);
            _cvgooglelogin = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvgooglelogin);
            _webView1 = FindViewById<Android.Webkit.WebView>(Resource.Id.webView1);

            _cvgooglelogin.Click += _cvgooglelogin_Click;
            _chkshowpass.CheckedChange += _chkshowpass_CheckedChange;
            _cvsignin.Click += _cvsignin_Click;
            _cvlogin.Click += _butlogin_Click;

            // Runs on every create but acts only when the launching intent has data with a "user"
            // query parameter.
            checkforgoogleauth();

            if (Intent.HasExtra("redirecttouserpanel"))
                _redirecttouserpanel = true;

            // Posting defers the toolbar fragment transaction until after OnCreate returns;
            // foothertoolbar swallows any exception, so a failure leaves the bottom toolbar empty.
            new Handler().Post(foothertoolbar);

        }

        void checkforgoogleauth()
        {
            Android.Net.Uri uri = Intent.Data;
            if (uri != null)
            {
                string _user = uri.GetQueryParameter("user");
                if (_user == null)
                    return;
                // The deserialized email and pass are later passed to checkforlogin exactly as
                // typed credentials would be, so they go through the same length check and
                // hashing.
                tbluser user= JsonConvert.DeserializeObject<tbluser>(_user);
                Intent.SetFlags(ActivityFlags.ClearTop);
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("آیا تمایل دارید با حساب کاربری " + user.email + " وارد شوید؟");
                alert.SetPositiveButton("ورود", (c, e) => checkforlogin(user.email, user.pass));
                alert.SetNegativeButton("انصراف", (c, e) => { });
                alert.Show();
            }
        }

       private void _cvgooglelogin_Click(object sender, EventArgs e)
        {
            Globalfunction.openlinlkinbrowser(globalvar.mainsiteaddress + "/googleauth.aspx?fromapp=1", this,true);
        }


        void foothertoolbar()
        {
            try
            {
                var transaction2 = FragmentManager.BeginTransaction();

                var frag2 = new toolbarfragment(this, 0, 0, true, "ورود");
                transaction2.Replace(Resource.Id.framemaintoolbarbottom, frag2);
                transaction2.Commit();
            }
            catch (Exception)
            {
            }

        }

        private void _cvsignin_Click(object sender, EventArgs e)
        {
            Intent i1 = new Intent(this, typeof(signup));
            i1.PutExtra("redirecttouserpanel", true);
            // Request code 100 is the one OnActivityResult handles.
            StartActivityForResult(i1, 100);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case 100:
                    // resultCode is ignored; whether this activity closes depends only on a user
                    // being stored after signup.
                    tbluser user = globalvar.currentuser(this);
                    if (user != null)
                    {
                        Finish();
                    }
                    break;
            }

        }

        private void _chkshowpass_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Both branches keep ClassText and switch only the variation, so the field toggles
            // between masked and visible password text.
            if (e.IsChecked)
                _txtpass.InputType = (InputTypes.ClassText | InputTypes.TextVariationVisiblePassword);
            else
                _txtpass.InputType = (InputTypes.ClassText | InputTypes.TextVariationPassword);

        }

        private void _butlogin_Click(object sender, EventArgs e)
        {
            checkforlogin(_txtemail.Text, _txtpass.Text);
        }

        bool isonline()
        {
            try
            {
                Android.Net.ConnectivityManager cm = (Android.Net.ConnectivityManager)GetSystemService(ConnectivityService);
                Android.Net.NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
                // With no active network, ActiveNetworkInfo is null and the resulting exception is
                // caught, so the method returns false.
                return activeNetwork.IsConnected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        async void checkforlogin(string mail, string pass)
        {
            // Both values need at least five characters, so a four-character password such as
            // "abcd" is rejected before any network call.
            if (mail.Length < 5  ||  pass.Length<5)
            {
                Toast.MakeText(this, "اطلاعات وارد شده صحیح نمی باشد در صورتی که عضو ایمالز نیستید از قسمت ثبت نام ،حساب خود را فعال کنید", ToastLength.Long).Show();
                return;
            }

            try
            {
                // The dialog is shown before the await and is cancelled both after a reply and in
                // the catch block.
                _progress = ProgressDialog.Show(this, "", "لطفا کمی صبر کنید");


                // The password is hashed with Globalfunction.GenerateHash before it is sent. A
                // returned id above zero counts as success, and any other id shows the same
                // message as invalid input.
                tbluser user = await DownloadData.loginuser(this, mail, Globalfunction.GenerateHash(pass));

                _progress.Cancel();
                if (user.id > 0)
                {
                    globalvar.saveuser(user, this);

                    DownloadData.submitgoogleanalythicevent("login", "user loged : " + user.fullname + " id:" + user.id.ToString(), this);
                    firebaseanalythiccls.uploadanalythicdata(this, "","","","","login");
                    DownloadData.updatepushststus(this, "", true);
                    
                        if (_redirecttouserpanel)
                    {
                        // Finish comes before StartActivity, and the return skips the plain Finish
                        // below.
                        Intent i1 = new Intent(this, typeof(mainactivity));
                        Finish();
                        StartActivity(i1);
                        return;
                    }

                    Finish();
                }

                else
                {
                    Toast.MakeText(this, "اطلاعات وارد شده صحیح نمی باشد در صورتی که عضو ایمالز نیستید از قسمت ثبت نام ،حساب خود را فعال کنید", ToastLength.Long).Show();

                }
            }
            catch (Exception)
            {
                // A failure is logged first, then isonline picks between a no-connection message
                // and a generic retry message.
                DownloadData.submitgoogleanalythicerror("error on login",true,this);
                _progress.Cancel();
                if (!isonline())
                {
                    Toast.MakeText(this, "شما به اینترنت متصل نیستید !!", ToastLength.Short).Show();
                }
                else
                    Toast.MakeText(this, "خطا در دریافت اطلاعات لطفا دوباره تلاش کنید", ToastLength.Short).Show();

            }
        }
    }
}
