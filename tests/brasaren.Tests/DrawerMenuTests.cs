/*
 * Exercises the main screen's right-side drawer: its entries, the in-app browser switch, login and
 * logout, the lottery entry and the user lists. ClickMenuItem asserts that the drawer opens and
 * then closes on selection, so every caller checks that behaviour too. Title and Rows read the
 * user lists. Titles over 50 characters are cut, and Rows first asserts that the empty-list text
 * is hidden.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using StandIn;
using Xunit;

namespace brasaren.Tests
{
    public class DrawerMenuTests : AppTest
    {
        /// <summary>
        /// The drawer is anchored at Right gravity.
        /// </summary>
        static bool DrawerOpen(Android.App.Activity main) => main.FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drmenu).IsDrawerOpen((int)GravityFlags.Right);

        static void ClickMenuItem(string item)
        {
            Device.Click("llmenu");
            // The main activity is captured before the click because the entry may push another
            // activity on top. The drawer is still checked on main.
            var main = Top;
            Assert.True(DrawerOpen(main));
            Device.Click(item);
            Assert.False(DrawerOpen(main));
        }

        [Fact]
        public void menu_items_close_the_drawer_and_open_their_screens()
        {
            StartMain();
            ClickMenuItem("llmenuitemcat");
            Assert.IsType<catactivity>(Top);
            Device.Back();
            ClickMenuItem("llmenuitemmostvisit");
            Assert.Equal("پربازدید ترین ها", Top.FindViewById<TextView>(Resource.Id.txtheadtitle).Text);
            // The most-visited list shows every item the server holds.
            Assert.Equal(Server.Data.items.Count, Find<RecyclerView>("itemlistRC").ChildCount);
            Device.Back();
            ClickMenuItem("llmenuitemsearch");
            Assert.True(Find<EditText>("txtsearch").IsShown);
            Device.Back();
            // Search opens both from the drawer and from main's search bar.
            Device.Click("llsearch");
            Assert.True(Find<EditText>("txtsearch").IsShown);
            Device.Back();
            ClickMenuItem("llmenuitemaboutus");
            Assert.IsType<about>(Top);
            Device.Back();
            ClickMenuItem("llmenuitemshoprequest");
            Device.Click("llmenu");
            Device.Click("llmenuemallsshare");
            // The share entry leaves the drawer open. It and shop request each open one outside
            // browser, in the order they were clicked.
            Assert.True(DrawerOpen(Top));
            Assert.Equal(new[] { "browser: " + Url + "ShopRequest", "browser: http://norrario.example/app/?tag=inapp" }, Device.Outside);
        }

        [Fact]
        public void in_app_browser_switch_is_stored_and_used_for_links()
        {
            StartMain();
            Device.Click("llmenu");
            // The switch is stored under inappbrows and relabels its menu item. Shop request uses
            // the in-app browser while it is on and the outside browser while it is off.
            Device.Check("swinbrowser");

            Assert.True(Prefs.GetBoolean("inappbrows", false));
            Assert.Equal("مرورگر داخلی - فعال", Text("txtlmenuiteminappbowser"));
            Device.Click("llmenuitemshoprequest");
            Device.Click("llmenu");
            Device.Check("swinbrowser");
            Assert.Equal("مرورگر داخلی - غیر فعال", Text("txtlmenuiteminappbowser"));
            Device.Click("llmenuitemshoprequest");
            Assert.Equal(new[] { "in-app browser: " + Url + "ShopRequest", "browser: " + Url + "ShopRequest" }, Device.Outside);
            Assert.False(Prefs.GetBoolean("inappbrows", true));
        }

        [Fact]
        public void login_entry_logs_in_through_login_and_out_after_confirm()
        {
            Server.Data.users.Add(new NorrarioServer.User { id = 7, fullname = "علی رضایی", email = "ali@example.com", pass = NorrarioServer.Server.Hash("secret123") });
            StartMain();
            ClickMenuItem("lluserlogin");
            Assert.IsType<login>(Top);
            Device.Type("txtemail", "ali@example.com");
            Device.Type("txtpass", "secret123");
            // Login from the drawer works by email. Confirming logout resets the label, hides the
            // logout icon and clears the saved user.
            Device.Click("cvlogin");

            Assert.IsType<mainactivity>(Top);
            Device.Click("llmenu");
            Assert.Equal("علی رضایی", Text("txtloginuser"));
            Assert.True(Find<ImageView>("imglogout").IsShown);
            Device.Click("lluserlogin");
            Device.PressDialog("positive");
            Device.Click("llmenu");
            Assert.Equal("ورود و ثبت نام", Text("txtloginuser"));
            Assert.False(Top.FindViewById<ImageView>(Resource.Id.imglogout).IsShown);
            Assert.Null(globalvar.currentuser(Top));
        }

        [Fact]
        public void lottery_join_succeeds_once_then_answers_exist()
        {
            // The seeded data must hold exactly one active lottery. Its title names the menu item,
            // and its description fills the dialog.
            var lottery = Server.Data.lotteries.Single(l => l.isactive);
            var user = LogIn();
            StartMain();
            Device.Click("llmenu");

            Assert.Equal(lottery.title, Text("txtmenuitemghore"));
            Device.Click("llmenuitemghore");
            Assert.Contains("== dialog: " + lottery.title, Screen);
            Assert.Equal(lottery.description, Text("txtmsg"));
            Device.PressDialog("positive");
            Assert.Equal("ثبت نام شما با موفقیت انجام شد", Device.Toasts.Last());
            // Joining records the user's id once. A second join toasts that the user is already
            // registered and adds no entry.
            Assert.Equal(new[] { user.id }, lottery.entries);
            ClickMenuItem("llmenuitemghore");
            Device.PressDialog("positive");
            Assert.Equal("ثبت نام شما قبلا انجام شده است", Device.Toasts.Last());
            Assert.Single(lottery.entries);
        }

        [Fact]
        public void Lottery_join_that_fails_closes_the_wait_dialog()
        {
            LogIn();
            StartMain();
            ClickMenuItem("llmenuitemghore");
            // Going offline before confirming makes the join fail, and no dialog may stay on
            // screen.
            Device.Online = false;
            Device.PressDialog("positive");

            Assert.DoesNotContain("== dialog", Screen);
        }

        [Fact]
        public void Lottery_join_logged_out_asks_login_and_no_active_lottery_hides_item()
        {
            StartMain();
            ClickMenuItem("llmenuitemghore");
            Device.PressDialog("positive");

            // Logged out, joining toasts a login request and opens login. No lottery records an
            // entry.
            Assert.StartsWith("برای شرکت در قرعه کشی لطفا وارد شوید", Device.Toasts.Last());
            Assert.IsType<login>(Top);
            Assert.Empty(Server.Data.lotteries.SelectMany(l => l.entries));

            // Three Backs unwind the stack. Relaunching with no active lottery removes the lottery
            // entry from the drawer.
            Device.Back(); Device.Back(); Device.Back();
            Server.Data.lotteries.ForEach(l => l.isactive = false);
            Device.Launch();
            Device.Click("llmenu");
            Assert.Throws<InvalidOperationException>(() => Device.Find("llmenuitemghore"));
        }

        [Fact]
        public void price_watch_and_last_seen_lists_show_the_users_items()
        {
            var user = LogIn();
            // Watches 3 and 1 are listed in that order. Seen items added as 5 then 8 are listed in
            // reverse, 8 then 5.
            user.watches.AddRange(new long[] { 3, 1 });
            foreach (var id in new long[] { 5, 8 }) Server.Data.seen.Add(new NorrarioServer.Seen { uid = user.id, itemid = id });
            StartMain();

            ClickMenuItem("llmenuitemuserprice");
            Assert.IsType<userlistactivity>(Top);
            Assert.Equal(new[] { 3L, 1L }.Select(Title), Rows());
            Device.Back();
            ClickMenuItem("llmenuitemlastseen");
            Assert.Equal(new[] { Title(8), Title(5) }, Rows());
        }

        string Title(long id)
        {
            var t = Server.Data.items.First(i => i.ID == id).Title;
            // A 60-character title becomes its first 50 characters plus "...", 53 characters in
            // all.
            return t.Length > 50 ? t.Substring(0, 50) + "..." : t;
        }

        static IEnumerable<string> Rows()
        {
            Assert.False(Top.FindViewById<TextView>(Resource.Id.TextViewNoitem).IsShown);
            var list = Find<RecyclerView>("List");
            return Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.lbltitle).Text).ToList();
        }

        [Fact]
        public void User_lists_need_login_and_show_no_item_when_empty()
        {
            StartMain();
            var entries = new[] { "llmenuitemuserprice", "llmenuitemlastseen" };
            // Logged out, both user lists open login. Logged in with no data, both show the
            // no-item text.
            foreach (var entry in entries) { ClickMenuItem(entry); Assert.IsType<login>(Top); Device.Back(); }
            LogIn();
            foreach (var entry in entries) { ClickMenuItem(entry); Assert.True(Find<TextView>("TextViewNoitem").IsShown); Device.Back(); }
        }
    }
}
