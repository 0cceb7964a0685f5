using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using brasaren;
using Newtonsoft.Json;
using StandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace brasaren.Tests
{
    /// <summary>Each test: the server replacement on a free loopback port, a new device with the app
    /// pointed at it as the launcher does, and the app's static state as at a fresh start.</summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly NorrarioServer.Server Server = new NorrarioServer.Server();
        protected readonly string Url;
        /// <summary>
        /// A per-test data directory, so preferences and files never leak between tests.
        /// </summary>
        readonly string _dataDir = Path.Combine(Path.GetTempPath(), "norrario-test-" + Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            Url = Server.Start();
            // The device must be booted before globalvar and Prefs are touched below.
            Device.Boot(typeof(mainactivity).Assembly, _dataDir);
            // globalvar is static and outlives each test, so every field the app reads at start is
            // reset here.
            globalvar.mainsiteaddress = Url;
            globalvar.isfirstload = true;
            globalvar.startfrommain = false;
            globalvar.clearsaveduser(new Activity());
            // One address valid for the whole run and marked default keeps every address lookup on
            // the test server.
            var address = new tblwebsiteaddress { mainaddress = Url, starttime = DateTime.Now, endtime = DateTime.Now.AddYears(1), settodefault = true };
            Prefs.Edit().PutString("extraaddress", JsonConvert.SerializeObject(new[] { address })).Commit();
        }

        protected static ISharedPreferences Prefs => Device.AppContext.GetSharedPreferences("Norrario", FileCreationMode.Private);
        protected static Activity Top => Device.Top;
        protected static string Screen => Device.Screen();
        protected static T Find<T>(string spec) where T : View => (T)Device.Find(spec);
        protected static string Text(string spec) => Find<TextView>(spec).Text;

        /// <summary>The main screen, with the first-start dialogs (app message, tutorial) closed.</summary>
        protected void StartMain()
        {
            // With no app message, the first-start message dialog is not shown.
            Server.Data.appmsg = null;
            // Counters of 5 keep the three tutorials from opening.
            Prefs.Edit().PutInt("tutorialshowmain", 5).PutInt("tutorialshowlist", 5).PutInt("tutorialshowdetail", 5).Commit();
            Device.Launch();
        }

        /// <summary>A registered user, logged in as the login screen leaves it.</summary>
        protected NorrarioServer.User LogIn(string password = "secret123")
        {
            // Count + 1 keeps the id distinct from users added earlier in the test.
            var user = new NorrarioServer.User { id = Server.Data.users.Count + 1, fullname = "سارا احمدی", email = "sara@example.com", pass = NorrarioServer.Server.Hash(password) };
            Server.Data.users.Add(user);
            globalvar.saveuser(new tbluser { id = user.id, fullname = user.fullname, email = user.email, pass = user.pass }, new Activity());
            return user;
        }

        public void Dispose()
        {
            Server.Stop();
            // Cleanup failure must not fail the test, so an IO error is ignored.
            try { Directory.Delete(_dataDir, true); } catch (IOException) { }
        }
    }
}
