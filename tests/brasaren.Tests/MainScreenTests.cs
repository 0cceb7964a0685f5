/*
 * Covers the main screen from startup. It checks the offline retry, the slider, top lists and
 * category grid, and the pages that items, lists and ads open. It also covers the startup message
 * dialog, push registration, the tutorial, the rate prompt and the double-back exit. Expected
 * prices and titles are recomputed from `Server.Data` with the same formatting the cells are
 * expected to use. The state carried between starts, such as the start counter and the rated flag,
 * lives in `Prefs`, which some tests seed before starting.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using StandIn;
using Xunit;

namespace brasaren.Tests
{
    public class MainScreenTests : AppTest
    {
        /// <summary>
        /// Groups the number with commas, then maps each ASCII digit to its Persian digit by offset
        /// from Persian zero. For example, 1250000 becomes "1,250,000" and then the same with
        /// Persian digits, with the commas kept.
        /// </summary>
        static string FaGrouped(long n) => string.Concat(n.ToString("#,##0").Select(c => char.IsDigit(c) ? (char)('۰' + c - '0') : c));
        static TextView Cell(RecyclerView list, int row, int id) => list.GetChildAt(row).FindViewById<TextView>(id);
        static List<string> Titles(RecyclerView list) => Enumerable.Range(0, list.ChildCount).Select(i => Cell(list, i, Resource.Id.lbltitle).Text).ToList();
        /// <summary>
        /// A title longer than 50 characters is cut to its first 50 and gets "..." appended.
        /// Shorter or equal titles stay whole.
        /// </summary>
        static string Cut(string title) => title.Length > 50 ? title.Substring(0, 50) + "..." : title;
        /// <summary>
        /// Repeats the top list's own query settings, so the expected titles follow that list's
        /// category, search, brand, filters, price range and sort.
        /// </summary>
        List<string> TopTitles(NorrarioServer.Top t) => Server.Query(t.catid, t.searchstr, t.brandid, t.filter, t.onlyhasprice, t.minprice, t.maxprice, t.sort, t.sortmod).Select(i => Cut(i.Title)).ToList();

        [Fact]
        public void offline_start_shows_retry_until_online()
        {
            Device.Online = false;
            Device.Launch();
            // The first retry happens while still offline and must only toast.
            Device.Click("butretry");

            Assert.Equal("هنوز اتصال برقرار نیست !!", Device.Toasts.Last());
            // While offline, the top lists view must not exist at all; `Device.Find` throws when
            // nothing matches.
            Assert.Throws<InvalidOperationException>(() => Device.Find("rctops"));
            Device.Online = true;
            Device.Click("butretry");
            Assert.Equal(Server.Data.tops.Count, Find<RecyclerView>("rctops").ChildCount);
            // Only the failed retry toasts, so a successful retry must add no toast of its own.
            Assert.Single(Device.Toasts);
        }

        [Fact]
        public void online_start_shows_slider_top_lists_and_categories()
        {
            // Makes item 10 the most visited, so `second` is the runner-up by visits.
            Server.Data.items.First(i => i.ID == 10).visit = 1_000_000;
            var tops = Server.Data.tops;
            var second = Server.Data.items.OrderByDescending(i => i.visit).ElementAt(1);
            StartMain();

            Assert.Equal(Server.Data.ads.Count(a => a.zoneid == 1), Find<LinearLayout>("lldots").ChildCount);
            var topLists = Find<RecyclerView>("rctops");
            Assert.Equal(tops.Select(t => t.maintitle), Enumerable.Range(0, topLists.ChildCount).Select(i => Cell(topLists, i, Resource.Id.txttoptitle).Text));
            var firstTopItems = topLists.GetChildAt(0).FindViewById<RecyclerView>(Resource.Id.rctoitemdetail);
            // A top list row shows at most the first 10 of its query's items.
            Assert.Equal(TopTitles(tops[0]).Take(10), Titles(firstTopItems));
            // Row 0 is expected to have no price and show the no-price label.
            Assert.Equal("بدون قیمت", Cell(firstTopItems, 0, Resource.Id.lblprice).Text);
            // Prices are shown divided by ten, grouped and with Persian digits.
            Assert.Equal(FaGrouped(second.MinPrice() / 10) + " تومان", Cell(firstTopItems, 1, Resource.Id.lblprice).Text);
            var old = Cell(firstTopItems, 1, Resource.Id.lbloldprice);
            Assert.Equal(FaGrouped(second.pprice / 10), old.Text);
            Assert.True(old.IsShown && (old.PaintFlags & Android.Graphics.PaintFlags.StrikeThruText) != 0);
            // The discount fraction is turned into a rounded percent. `Math.Round` rounds halves
            // to even, so 0.125 gives 12.5 and then 12.
            Assert.Equal("٪" + FaGrouped((long)Math.Round(second.Discount() * 100)), Cell(firstTopItems, 1, Resource.Id.txtoffpercent).Text);
            Assert.Equal(Server.Data.categories.Count(c => c.fatherid == 0), Find<RecyclerView>("rccat").ChildCount);
            // One start sets the start counter to 1. The rate prompt tests rely on this.
            Assert.Equal(1, Prefs.GetInt("runtime", 0));
            Assert.Contains(Server.Data.addresses[0].mainaddress, Prefs.GetString("extraaddress", ""));
        }

        [Fact]
        public void top_list_item_and_ad_open_their_pages()
        {
            StartMain();

            // A `#n` suffix picks the n-th match counting from 1, so `#3` pairs with `tops[2]`
            // here and with `ads[2]` below.
            Device.Click("txtshowall#3");
            Assert.IsType<ListActivity>(Top);
            // A list opened from a top list hides the sort and filter controls.
            Assert.Equal(ViewStates.Gone, Top.FindViewById<LinearLayout>(Resource.Id.llcontrols).Visibility);
            Assert.Equal(TopTitles(Server.Data.tops[2]), Titles(Find<RecyclerView>("itemlistRC")));
            Device.Back();
            Device.Click("txttoptitle#1");
            Assert.IsType<ListActivity>(Top);
            Device.Back();
            Device.Click("lbltitle#1");
            Assert.IsType<detailactivity>(Top);
            Device.Back();
            Device.Click("imageview#3");
            Assert.Equal("browser: " + Server.Data.ads[2].link, Device.Outside.Last());
        }

        [Fact]
        public void app_message_ok_opens_its_link()
        {
            var msg = Server.Data.appmsg;
            Device.Launch();

            Assert.Contains("== dialog: " + msg.title, Screen);
            Assert.Equal(msg.message, Text("txtmsg"));
            // The message body is loaded in a WebView from the server URL joined with the
            // message's own address.
            Assert.Equal(Url + msg.urladdress, Find<Android.Webkit.WebView>("wvmsg").Url);
            Device.PressDialog("positive");
            Assert.Equal("browser: " + msg.okactionurl, Device.Outside.Last());
        }

        [Fact]
        public void App_message_cancel_exits_or_opens_link_and_no_message_shows_nothing()
        {
            Device.Launch();
            // With no cancel action set, cancel must close the app, leaving no activity on top.
            Device.PressDialog("negative");
            Assert.Null(Top);

            // A cancel action set on the message makes cancel open that link instead, with the
            // main screen staying up.
            Server.Data.appmsg.cancelaction = "http://norrario.example/later";
            Device.Launch();
            Device.PressDialog("negative");
            Assert.Equal("browser: http://norrario.example/later", Device.Outside.Last());
            Assert.IsType<mainactivity>(Top);

            // Two Backs leave the app before the next launch with no message.
            Device.Back(); Device.Back();
            Server.Data.appmsg = null;
            Device.Launch();
            Assert.DoesNotContain("== dialog", Screen);
        }

        [Fact]
        public void push_registration_opens_the_item_it_answers()
        {
            var item = Server.Data.items.First(i => i.ID == 3);
            // The startup push answer names item 3, so the app must go straight to that item's
            // detail page.
            Server.Data.pushaction = "defaultitemid=3";
            StartMain();

            Assert.IsType<detailactivity>(Top);
            Assert.Contains($"#txttitle \"{item.Title}\"", Screen);
            var device = Assert.Single(Server.Data.devices);
            // Exactly one device record is stored, keyed by the Android id with the shown tag
            // string.
            Assert.Equal((Device.AndroidId, "android#playstore#"), (device.did, device.tags));
            Assert.Contains("firebase: topic playstore", Device.Records);
        }

        [Fact]
        public void tutorial_shows_logo_then_menu_then_nothing()
        {
            // The startup message is removed so that any dialog seen comes from the tutorial.
            Server.Data.appmsg = null;
            var seen = new List<string>();
            for (int start = 0; start < 3; start++)
            {
                Device.Launch();
                Device.Wait(1000);
                seen.Add(Screen);
                // The first two starts show a tutorial step that is dismissed with ok, and the
                // third must show none.
                if (start < 2) Device.PressDialog("positive");
                Device.Back(); Device.Back();
            }

            Assert.Contains("dravonex یه جستجو گر قیمته", seen[0]);
            Assert.Contains("به منوی اپلیکشن دسترسی", seen[1]);
            Assert.DoesNotContain("== dialog", seen[2]);
        }

        /// <summary>
        /// Opening the about page and coming back brings the main screen back to the foreground,
        /// which is where the rate prompt is checked.
        /// </summary>
        void ResumeMain()
        {
            Device.Click("llmenu");
            Device.Click("llmenuitemaboutus");
            Device.Back();
        }

        [Fact]
        public void rate_prompt_yes_opens_store_and_marks_rated()
        {
            // The counter is seeded to 19, and one start adds one, so this start brings it to 20.
            Prefs.Edit().PutInt("runtime", 19).Commit();
            StartMain();
            ResumeMain();

            Assert.Contains("== dialog: ثبت نظر", Screen);
            Device.PressDialog("positive");
            Assert.Equal("store: market://details?id=" + Device.Manifest.Package, Device.Outside.Last());
            Assert.True(Prefs.GetBoolean("rated", false));
        }

        [Fact]
        public void Rate_prompt_never_marks_rated_and_is_not_shown_again()
        {
            Prefs.Edit().PutInt("runtime", 29).Commit();
            StartMain();
            ResumeMain();
            // The neutral answer sets the rated flag without opening anything outside the app, so
            // a later resume must not prompt again.
            Device.PressDialog("neutral");

            Assert.True(Prefs.GetBoolean("rated", false));
            Assert.Empty(Device.Outside);
            ResumeMain();
            Assert.DoesNotContain("== dialog", Screen);
        }

        [Fact]
        public void back_closes_drawer_then_needs_a_second_press_within_3_seconds()
        {
            StartMain();
            Device.Click("llmenu");
            // With the drawer open, Back only closes it and shows no toast.
            Device.Back();

            Assert.Contains("(drawer closed)", Screen);
            Assert.Empty(Device.Toasts);
            Device.Back();
            // After 3000 the first exit press has expired. The next Back toasts again instead of
            // exiting, and only a press right after that one closes the app.
            Device.Wait(3000);
            Device.Back();
            Assert.IsType<mainactivity>(Top);
            Assert.Equal(2, Device.Toasts.Count(t => t == "برای خروج کلید برگشت را یک بار دیگر لمس کتید"));
            Device.Back();
            Assert.Null(Top);
        }
    }
}
