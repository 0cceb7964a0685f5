/*
 * Runs a four-panel signup flow. The user picks mobile or email, receives a confirmation code,
 * enters it, and then submits a name and password. currentstep decides which panel activestep
 * shows and which server call the single signup button makes. Each server step moves currentstep
 * forward only when the reply is "ok". emailmobile and confirmcode are captured in steps 2 and 3
 * and sent again in step 4, so the steps must run in order. After registration it tries to log in
 * with the hashed password and saves the user if that succeeds.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Views;
using Android.Content.PM;
using Android.Graphics;
using Android.Content;
using Plugin.GoogleAnalytics;
using Calligraphy;
using Android.Text;

namespace brasaren
{
    [Activity(Label = "login", Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class signup : Android.App.Activity
    {
        /// <summary>
        /// Values 1 to 4 match the llstep panels. Step 1 has no case in the button handler, so the
        /// button does nothing until a method is chosen.
        /// </summary>
        int currentstep = 1;
        /// <summary>
        /// This flag goes with every server call and tells the server how to read emailmobile.
        /// </summary>
        bool ismobile = true;
        LinearLayout _llstep1, _llstep2, _llstep3, _llstep4;
        Android.Support.V7.Widget.CardView _cvregisterbymobile, _cvregisterbyemail;
        TextView _txtemailmobile, _txtconfirmcode;
        EditText _txtfullname, _txtpass, _txtpass2;
        Android.Support.V7.Widget.CardView _cvsignup;
        CheckBox _chkshowpass;
        ProgressDialog _progress;
        /// <summary>
        /// Only the presence of the intent extra sets this; the extra's value is not read.
        /// </summary>
        bool _redirecttouserpanel = false;

        /// <summary>
        /// Wrapping the base context with Calligraphy makes its font handling apply to this
        /// activity's views.
        /// </summary>
        protected override void AttachBaseContext(Context newBase)
        {
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(newBase));
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.signup);
            DownloadData.submitgoogleanalythicview("signup", this);
            _llstep1 = FindViewById<LinearLayout>(Resource.Id.llstep1);
            _llstep2 = FindViewById<LinearLayout>(Resource.Id.llstep2);
            _llstep3 = FindViewById<LinearLayout>(Resource.Id.llstep3);
            _llstep4 = FindViewById<LinearLayout>(Resource.Id.llstep4);

            _cvregisterbymobile = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvregisterbymobile);
            _cvregisterbymobile.Click += _cvregisterbymobile_Click;

            _cvregisterbyemail = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvregisterbyemail);
            _cvregisterbyemail.Click += _cvregisterbyemail_Click;

            _txtemailmobile = FindViewById<TextView>(Resource.Id.txtemailmobile);
            _txtconfirmcode= FindViewById<TextView>(Resource.Id.txtconfirmcode);
            _txtpass = FindViewById<EditText>(Resource.Id.txtpass);
            _txtpass2 = FindViewById<EditText>(Resource.Id.txtpass2);
            _txtfullname = FindViewById<EditText>(Resource.Id.txtfullname);
            _cvsignup = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvsignup);
            _chkshowpass = FindViewById<CheckBox>(Resource.Id.chkshowpass);


            _cvsignup.Click += _butregister_Click;
            _chkshowpass.CheckedChange += _chkshowpass_CheckedChange;

            if (Intent.HasExtra("redirecttouserpanel"))
                _redirecttouserpanel = true;
            // Posting to a Handler delays the toolbar fragment transaction until after OnCreate
            // returns.
            new Handler().Post(foothertoolbar);
        }
        /// <summary>
        /// Switches the input field to an email keyboard before showing step 2.
        /// </summary>
        private void _cvregisterbyemail_Click(object sender, EventArgs e)
        {
            currentstep = 2;
            ismobile = false;
            _txtemailmobile.Hint = "آدرس ایمیل";
            _txtemailmobile.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            activestep();
        }

        private void _cvregisterbymobile_Click(object sender, EventArgs e)
        {
            currentstep = 2;
            ismobile = true;
            activestep();
            _txtemailmobile.Hint = "شماره موبایل";
        }

        void hideall()
        {
            _llstep1.Visibility = ViewStates.Gone;
            _llstep2.Visibility = ViewStates.Gone;
            _llstep3.Visibility = ViewStates.Gone;
            _llstep4.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Hides every panel and then shows only the one for currentstep. A value outside 1 to 4
        /// leaves all panels hidden.
        /// </summary>
        void activestep()
        {
            hideall();
            switch (currentstep)
            {
                case 1:
                    _llstep1.Visibility = ViewStates.Visible;
                    break;
                case 2:
                    _llstep2.Visibility = ViewStates.Visible;
                    break;
                case 3:
                    _llstep3.Visibility = ViewStates.Visible;
                    break;
                case 4:
                    _llstep4.Visibility = ViewStates.Visible;
                    break;
            }
        }
        /// <summary>
        /// Any exception is swallowed, so if the toolbar fragment cannot be placed, the activity
        /// still runs without crashing.
        /// </summary>
        void foothertoolbar()
        {
            try
            {

                var trans = FragmentManager.BeginTransaction();
                var newFragment = new toolbarfragment(this, 0, 0, true, "ثبت نام");
                trans.Replace(Resource.Id.frmtoolbar, newFragment);
                trans.Commit();
            }
            catch (Exception) { }
        }

        private void _butregister_Click(object sender, EventArgs e)
        {
            switch (currentstep)
            {
                case 2:
                    sendconfirmcode();
                    break;
                case 3:
                    checkconfirmcode();
                    break;
                case 4:
                    registeruser();
                    break;
            }
        }

        /// <summary>
        /// Server replies: "error" shows a generic toast, "ok" moves on to the code panel, and any
        /// other text is shown to the user as-is.
        /// </summary>
        async void sendconfirmcode()
        {
            emailmobile = _txtemailmobile.Text;
            _progress = ProgressDialog.Show(this, "", "لطفا کمی صبر کنید");

            string res = await DownloadData.register_sendconfirmcode(this, emailmobile,ismobile);
            _progress.Cancel();
            if (res == "error")
            {
                Toast.MakeText(this, "خطا در ثبت", ToastLength.Long).Show();
            }   
            else if (res == "ok")
            {
                currentstep = currentstep + 1;
                activestep();
                Toast.MakeText(this, "لطفا کد دریافتی را وارد کنید", ToastLength.Long).Show();
            }
            else
            {
                Toast.MakeText(this, res, ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// These fields carry the values from steps 2 and 3 into registeruser.
        /// </summary>
        string emailmobile;
        string confirmcode;
        /// <summary>
        /// Reads emailmobile from step 2, so sendconfirmcode must have run first. The reply is
        /// handled the same way: only "ok" moves to the details panel.
        /// </summary>
        async void checkconfirmcode()
        {
            confirmcode = _txtconfirmcode.Text;

            _progress = ProgressDialog.Show(this, "", "لطفا کمی صبر کنید");

            string res = await DownloadData.register_confirmcode(this, confirmcode:confirmcode, ismobile: ismobile, emailmobile: emailmobile);
            _progress.Cancel();
            if (res == "error")
            {
                Toast.MakeText(this, "خطا در ثبت", ToastLength.Long).Show();
            }   
            else if (res == "ok")
            {
                currentstep = currentstep + 1;
                activestep();
                Toast.MakeText(this, "لطفا مشخصات خود را تکمیل کنید", ToastLength.Long).Show();
            }
            else
            {
                Toast.MakeText(this, res, ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Both password boxes switch together, so the password and its repeat are always shown or
        /// masked in the same way.
        /// </summary>
        private void _chkshowpass_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                _txtpass.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
                _txtpass2.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
            }
            else
            {
                _txtpass.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                _txtpass2.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
            }
        }
        /// <summary>
        /// Every rule is checked before returning, so all failing fields get an Error at once. A
        /// later rule on the same field overwrites an earlier message. For example, a 4-character
        /// password that also does not match shows the mismatch text. The name must be at least 5
        /// characters and contain a space, and the password must be 6 to 20 characters.
        /// </summary>
        async void registeruser()
        {
          
            bool isvalid = true;
            if (_txtfullname.Text.Length < 5)
            {
                _txtfullname.Error = "نام و نام خانوادگی صحیح صحیح نمی باشد";
                isvalid = false;
            }
            if (!_txtfullname.Text.Contains(" "))
            {
                _txtfullname.Error = "نام و نام خانوادگی صحیح صحیح نمی باشد";
                isvalid = false;
            }
            if (_txtpass.Text.Length < 6)
            {
                _txtpass.Error = "رمز عبور باید بیشتر از  کاراکتر باشد";
                isvalid = false;
            }
            if (_txtpass.Text.Length > 20)
            {
                _txtpass.Error = "رمز عبور باید کمتر از 20 کاراکتر باشد";
                isvalid = false;
            }
            if (_txtpass.Text != _txtpass2.Text)
            {
               _txtpass.Error = "رمز عبور و تکرار آن باید یکی باشد ";
                _txtpass2.Error = "رمز عبور و تکرار آن باید یکی باشد ";
                isvalid = false;
            }
            if (!isvalid)
                return;
            _progress = ProgressDialog.Show(this, "", "لطفا کمی صبر کنید");

            string res = await DownloadData.register_emailmobile(this, emailmobile: emailmobile,  confirmcode: confirmcode, fullname: _txtfullname.Text, pass: _txtpass.Text, ismobile: ismobile);
            _progress.Cancel();
            if (res == "error")
            {
                Toast.MakeText(this, "خطا در ثبت", ToastLength.Long).Show();
            }
            else if (res == "ok")
            {
                // After a successful registration it logs in with the hashed password. If a user
                // with a positive id comes back, it is saved. Either way the activity finishes, so
                // a failed login only means a success toast without a saved user.
                var user = await DownloadData.loginuser(this, emailmobile, Globalfunction.GenerateHash(_txtpass.Text));
                _progress.Cancel();

                if (user != null && user.id > 0)
                {
                    globalvar.saveuser(user, this);
                    Finish();
                }
                else
                {
                    Toast.MakeText(this, "ثبت نام شما با موفقیت انجام شد", ToastLength.Long).Show();
                    Finish();
                }
            }
            else
            {
                Toast.MakeText(this, res, ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Returns false when there is no active network or when the connectivity lookup throws.
        /// </summary>
        private bool isonline()
        {
            try
            {
                var connectivityManager = (Android.Net.ConnectivityManager)GetSystemService(Android.Content.Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                return activeConnection != null && activeConnection.IsConnected;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Only forwards to the base implementation; no request codes are handled here.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
