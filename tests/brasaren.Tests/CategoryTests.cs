/*
 * Walks the category browser, which shows one level of the server's category tree and a father bar
 * for moving up one level. Expected titles come from the server data for a given fatherid, so the
 * tests follow whatever tree the server seeds. A category that opens a list instead of a deeper
 * level sends the app to ListActivity with its id. The last test covers the offline retry button.
 */
using Android.Support.V7.Widget;
using Android.Widget;
using StandIn;
using Xunit;

namespace brasaren.Tests
{
    public class CategoryTests : AppTest
    {
        /// <summary>
        /// Collects txttitle from each child view of the list, in on-screen order.
        /// </summary>
        List<string> ShownTitles() { var rc = Find<RecyclerView>("cathermrltview"); return Enumerable.Range(0, rc.ChildCount).Select(i => rc.GetChildAt(i).FindViewById<TextView>(Resource.Id.txttitle).Text).ToList(); }
        /// <summary>
        /// Root categories are the ones with fatherid 0.
        /// </summary>
        List<string> Children(long id) => Server.Data.categories.Where(c => c.fatherid == id).Select(c => c.title).ToList();
        static bool FatherBarShown => Top.FindViewById<LinearLayout>(Resource.Id.linearfather).IsShown;
        string Title(long id) => Server.Data.categories.First(c => c.ID == id).title;

        void OpenCategories() { StartMain(); Device.Click("llmenu"); Device.Click("llmenuitemcat"); }

        [Fact]
        public void categories_drill_down_father_bar_goes_up_and_last_opens_its_list()
        {
            OpenCategories();
            Assert.IsType<catactivity>(Top);
            Assert.Equal(Children(0), ShownTitles());
            Assert.False(FatherBarShown);

            // This drills down two levels, into 1 and then 5. The father bar then shows the parent
            // whose children are listed.
            Device.Click(Title(1));
            Device.Click(Title(5));
            Assert.Equal(Children(5), ShownTitles());
            Assert.Equal(Title(5), Text("txtfather"));

            // A father bar click goes up exactly one level, here back to category 1's children.
            Device.Click("linearfather");
            Assert.Equal(Children(1), ShownTitles());
            Assert.Equal(Title(1), Text("txtfather"));

            // Category 8 opens ListActivity with catid 8, and the list holds as many rows as the
            // server's query for 8 returns.
            Device.Click(Title(8));
            Assert.IsType<ListActivity>(Top);
            Assert.Equal(8, Top.Intent.GetLongExtra("catid", 0));
            Assert.Equal(Title(8), Text("txtheadtitle"));
            Assert.Equal(Server.Query(8).Count, Find<RecyclerView>("itemlistRC").ChildCount);

            Device.Back();
            // Back returns to the category screen showing category 1's level. One more father bar
            // click reaches the root and hides the bar.
            Device.Click("linearfather");
            Assert.Equal(Children(0), ShownTitles());
            Assert.False(FatherBarShown);
        }

        [Fact]
        public void opened_from_the_main_screen_the_father_bar_goes_back_up_to_that_category()
        {
            StartMain();
            // Opened from main, the browser starts at category 1's children with no father bar.
            // Going up from 5 stops at 1 rather than the root.
            Device.Click(Title(1));
            Assert.IsType<catactivity>(Top);
            Assert.Equal(Children(1), ShownTitles());
            Assert.False(FatherBarShown);

            Device.Click(Title(5));
            Assert.Equal(Children(5), ShownTitles());
            Assert.Equal(Title(5), Text("txtfather"));

            Device.Click("linearfather");
            Assert.Equal(Children(1), ShownTitles());
            Assert.False(FatherBarShown);
        }

        [Fact]
        public void offline_shows_ButRetry_which_toasts_until_online_then_lists()
        {
            StartMain();
            // Offline, the category screen opens with a retry button and no list. Retrying while
            // still offline only toasts, and Find throws because the list is absent.
            Device.Online = false;
            Device.Click("llmenu");
            Device.Click("llmenuitemcat");
            Assert.IsType<catactivity>(Top);

            Device.Click("ButRetry");
            Assert.Equal("هنوز اتصال برقرار نیست !!", Device.Toasts.Last());
            Assert.Throws<InvalidOperationException>(() => Device.Find("cathermrltview"));

            Device.Online = true;
            Device.Click("ButRetry");
            Assert.Equal(Children(0), ShownTitles());
        }
    }
}
