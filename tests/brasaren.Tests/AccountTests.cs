/*
 * Drives the login and signup screens end to end against the in-process server set up by the base
 * class. Each test checks what the app saves in shared preferences, what reaches the server and
 * which screen ends on top. AddUser seeds an account whose stored pass is Hash of the plain
 * password. OpenLogin reaches the login screen through the main menu, and LogInWith fills and
 * submits it. ToSignupDetailsStep walks the mobile signup through its code step, so Register can
 * then fill the details step.
 */
using Android.Text;
using Android.Widget;
using Newtonsoft.Json;
using StandIn;
using Xunit;
using static NorrarioServer.Server;

namespace brasaren.Tests
{
    public class AccountTests : AppTest
    {
        /// <summary>
        /// Password is the plain text typed into the form. WrongLoginToast is compared by equality,
        /// so every refused login must produce exactly this toast.
        /// </summary>
        const string Password = "secret123", WrongLoginToast = "اطلاعات وارد شده صحیح نمی باشد در صورتی که عضو ایمالز نیستید از قسمت ثبت نام ،حساب خود را فعال کنید";

        NorrarioServer.User AddUser()
        {
            // The server keeps Hash(Password), not the plain text. The tests then expect the app's
            // saved pass to equal Hash applied once more to that value.
            var u = new NorrarioServer.User { id = 7, fullname = "سارا احمدی", email = "sara@example.com", mobile = "09121234567", pass = Hash(Password) };
            Server.Data.users.Add(u);
            return u;
        }

        /// <summary>
        /// Reads back the user JSON the app keeps under "currentuser". The tests rely on this being
        /// null before any login succeeds, because the base constructor clears the saved user.
        /// </summary>
        static tbluser Saved => JsonConvert.DeserializeObject<tbluser>(Prefs.GetString("currentuser", ""));

        void OpenLogin()
        {
            // StartMain closes the first-start dialogs. The login screen is then opened from the
            // drawer, so the main activity stays below it on the stack.
            StartMain();
            Device.Click("llmenu");
            Device.Click("lluserlogin");
        }

        static void LogInWith(string who, string pass)
        {
            Device.Type("txtemail", who);
            Device.Type("txtpass", pass);
            Device.Click("cvlogin");
        }

        /// <summary>
        /// The first cvsignup click asks the server for a code. The test reads that code directly
        /// from the server's pendingcodes, keyed by the mobile number, instead of receiving it. The
        /// second cvsignup click confirms the code and leaves the details step on screen.
        /// </summary>
        void ToSignupDetailsStep(string mobile)
        {
            OpenLogin();
            Device.Click("cvsignin");
            Device.Click("cvregisterbymobile");
            Device.Type("txtemailmobile", mobile);
            Device.Click("cvsignup");
            Device.Type("txtconfirmcode", Server.Data.pendingcodes[mobile]);
            Device.Click("cvsignup");
        }

        /// <summary>
        /// The same cvsignup id submits every signup step, so this only registers a user while the
        /// details step is showing.
        /// </summary>
        static void Register(string name, string pass, string pass2)
        {
            Device.Type("txtfullname", name);
            Device.Type("txtpass", pass);
            Device.Type("txtpass2", pass2);
            Device.Click("cvsignup");
        }

        [Fact]
        public void login_keeps_user_sends_push_status_and_main_shows_the_name()
        {
            var u = AddUser();
            OpenLogin();
            // Checking chkshowpass switches txtpass to a visible-password input type. Checking it
            // a second time must restore the masked type.
            Device.Check("chkshowpass");
            Assert.Equal(InputTypes.ClassText | InputTypes.TextVariationVisiblePassword, Find<EditText>("txtpass").InputType);
            Device.Check("chkshowpass");
            Assert.Equal(InputTypes.ClassText | InputTypes.TextVariationPassword, Find<EditText>("txtpass").InputType);

            // The mobile number is typed into the txtemail field, so that field accepts either
            // identifier.
            LogInWith(u.mobile, Password);

            // After a successful login, the login screen closes and only the main activity
            // remains.
            Assert.IsType<mainactivity>(Top);
            Assert.Single(Device.Activities);
            Assert.Equal(u.id, Saved.id);
            Assert.Equal(Hash(Hash(Password)), Saved.pass);
            // A successful login registers this device's Android id under the user's id in the
            // server's device list.
            Assert.Contains(Server.Data.devices, d => d.uid == u.id && d.did == Device.AndroidId);
            Device.Click("llmenu");
            Assert.Equal(u.fullname, Text("txtloginuser"));
            Assert.NotNull(Device.Find("imglogout"));
        }

        [Fact]
        public void google_button_opens_googleauth_and_its_deep_link_logs_that_user_in()
        {
            var u = AddUser();
            OpenLogin();
            Device.Click("cvgooglelogin");
            // Google login leaves the app. Exactly one outside launch is expected: a browser
            // opening the server's googleauth page with fromapp=1.
            var link = Assert.Single(Device.Outside);
            Assert.StartsWith("browser: " + Url, link);
            Assert.EndsWith("/googleauth.aspx?fromapp=1", link);

            // This stands in for the page redirecting back to the app. The deep link carries the
            // email and the plain password as URL-escaped JSON in the user parameter.
            Device.Open("ir.norrario.app:/googleauth?user=" + Uri.EscapeDataString(JsonConvert.SerializeObject(new { u.email, pass = Password })));
            // Nothing is saved until the confirm dialog, which shows the email, is accepted.
            Assert.Null(Saved);
            Assert.Contains(u.email, Screen);
            Device.PressDialog("positive");

            Assert.Equal(u.fullname, Saved.fullname);
            Assert.Equal(Hash(Hash(Password)), Saved.pass);
            // After the Google login, exactly one login activity is still on the stack; it is not
            // closed as the form login closes it.
            Assert.Single(Device.Activities, a => a is login);
        }

        [Fact]
        public void login_failing_while_online_closes_the_wait_dialog_with_a_toast()
        {
            var u = AddUser();
            OpenLogin();
            // Stopping the server makes the request fail while the device still reports itself
            // online. On this path the wait dialog must be dismissed, and exactly one error toast
            // appears.
            Server.Stop();
            LogInWith(u.mobile, Password);
            Assert.DoesNotContain("لطفا کمی صبر کنید", Screen);
            Assert.Equal("خطا در دریافت اطلاعات لطفا دوباره تلاش کنید", Assert.Single(Device.Toasts));
        }

        [Fact]
        public void login_refuses_input_under_5_and_a_wrong_password_with_a_toast()
        {
            // These three accounts cover the refusals: a 4-character mobile number, a 4-character
            // password, and a 5-character password typed wrong in its last digit.
            Server.Data.users.Add(new NorrarioServer.User { id = 8, fullname = "a b", mobile = "0912", pass = Hash(Password) });
            Server.Data.users.Add(new NorrarioServer.User { id = 9, fullname = "c d", mobile = "09123", pass = Hash("1234") });
            Server.Data.users.Add(new NorrarioServer.User { id = 10, fullname = "e f", mobile = "09124", pass = Hash("12345") });
            OpenLogin();
            LogInWith("0912", Password);
            LogInWith("09123", "1234");
            LogInWith("09124", "12346");
            // Every refusal gives the same toast. The app stays on login, saves no user and
            // registers no device under a positive user id.
            Assert.Equal(new[] { WrongLoginToast, WrongLoginToast, WrongLoginToast }, Device.Toasts);
            Assert.IsType<login>(Top);
            Assert.Null(Saved);
            Assert.DoesNotContain(Server.Data.devices, d => d.uid > 0);

            // The correct 5-character password succeeds, so 5 characters is accepted and 4 is
            // refused.
            LogInWith("09124", "12345");
            Assert.Equal(10, Saved.id);
        }

        [Fact]
        public void signup_by_mobile_with_the_sent_code_registers_logs_in_and_closes_to_main()
        {
            ToSignupDetailsStep("09351112233");
            // One toast follows the code step and one follows the details step, in that order.
            Assert.Equal(new[] { "لطفا کد دریافتی را وارد کنید", "لطفا مشخصات خود را تکمیل کنید" }, Device.Toasts);

            Register("علی رضایی", "pass1234", "pass1234");

            // No user is seeded here, so the new registration is the only account on the server.
            var u = Assert.Single(Server.Data.users);
            Assert.Equal(("علی رضایی", "09351112233", Hash("pass1234")), (u.fullname, u.mobile, u.pass));
            Assert.Equal(Hash(Hash("pass1234")), Saved.pass);
            Assert.IsType<mainactivity>(Top);
            Assert.Single(Device.Activities);
            Device.Click("llmenu");
            Assert.Equal("علی رضایی", Text("txtloginuser"));
        }

        [Fact]
        public void signup_shows_taken_email_and_wrong_code_as_toasts_and_stays_on_the_step()
        {
            AddUser();
            OpenLogin();
            Device.Click("cvsignin");
            // Email signup reuses the txtemailmobile field and changes only its hint.
            Device.Click("cvregisterbyemail");
            Assert.Equal("آدرس ایمیل", Find<EditText>("txtemailmobile").Hint);
            Device.Type("txtemailmobile", "sara@example.com");
            Device.Click("cvsignup");
            // An email that is already registered is refused with a toast at the first step.
            Assert.Equal("این ایمیل قبلا ثبت نام شده است", Device.Toasts.Last());
            Device.Type("txtemailmobile", "new@example.com");
            Device.Click("cvsignup");
            // A guessed code is expected to be rejected. The code field stays on screen and no
            // user is added.
            Device.Type("txtconfirmcode", "00000");
            Device.Click("cvsignup");
            Assert.Equal("کد تایید وارد شده صحیح نیست", Device.Toasts.Last());
            Assert.NotNull(Device.Find("txtconfirmcode"));
            Assert.Single(Server.Data.users);
        }

        [Fact]
        public void register_checks_name_and_password_in_the_fields_errors()
        {
            ToSignupDetailsStep("09351112233");
            // Err reads the inline error the app sets on a field, not a toast.
            string Err(string id) => Find<EditText>(id).Error;

            // A name with no space is refused. A 5-character password raises an error only on
            // txtpass, leaving txtpass2 clear.
            Register("abcdef", "12345", "12345");
            Assert.NotNull(Err("txtfullname"));
            Assert.Contains("بیشتر", Err("txtpass"));
            Assert.Null(Err("txtpass2"));

            // A name of "a bc" is refused as well. A 21-character password exceeds the upper
            // limit.
            Register("a bc", new string('x', 21), new string('x', 21));
            Assert.NotNull(Err("txtfullname"));
            Assert.Contains("کمتر از 20", Err("txtpass"));

            // "ab cd" passes the name check. Mismatched passwords mark both password fields, and
            // nothing is registered.
            Register("ab cd", "123456", "123465");
            Assert.Null(Err("txtfullname"));
            Assert.Contains("یکی باشد", Err("txtpass"));
            Assert.Contains("یکی باشد", Err("txtpass2"));
            Assert.Empty(Server.Data.users);

            // Exactly 20 characters is accepted, so passwords from 6 to 20 characters pass.
            Register("ab cd", new string('x', 20), new string('x', 20));
            Assert.Equal("ab cd", Assert.Single(Server.Data.users).fullname);
        }
    }
}
