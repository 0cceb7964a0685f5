/*
 * Checks the product list screen against the fake server's data in three modes: a category list, a
 * deep-linked list and a search. It also covers the sort, brand and filter dialogs and the
 * view-mode toggle. Each test starts the app, drives it through `Device`, and compares the rows on
 * screen with `Server.Query` called with the arguments the screen is expected to send. The helpers
 * read titles straight from the laid-out children of a RecyclerView. So they see only rows that
 * have been bound, and they assume every child has a text view with the given id.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using StandIn;
using Xunit;

namespace brasaren.Tests
{
    public class ItemListTests : AppTest
    {
        static RecyclerView Rc(int id) => Top.FindViewById<RecyclerView>(id);
        /// <summary>
        /// Reads the text view `textId` from each child of the list `listId`. The defaults point at
        /// the item list and its title label, and the category strip is read by passing its own
        /// ids.
        /// </summary>
        static List<string> Rows(int listId = Resource.Id.itemlistRC, int textId = Resource.Id.lbltitle) =>
            Enumerable.Range(0, Rc(listId).ChildCount).Select(i => Rc(listId).GetChildAt(i).FindViewById<TextView>(textId).Text).ToList();
        /// <summary>
        /// Shapes expected titles the same way the rows are expected to show them, so a test can
        /// compare a server query with `Rows()` directly.
        /// </summary>
        static List<string> Titles(IEnumerable<NorrarioServer.Item> items) => items.Select(i => Globalfunction.Summary(i.Title, 50, true)).ToList();
        /// <summary>
        /// Assumes every child of the group is a TextView, so it is used only on the brand radio
        /// group and the filter layout, whose children are checked boxes and headers.
        /// </summary>
        static List<string> Texts(string group) { var g = Find<ViewGroup>(group); return Enumerable.Range(0, g.ChildCount).Select(i => ((TextView)g.GetChildAt(i)).Text).ToList(); }
        List<string> Cats(Func<NorrarioServer.Category, bool> which) => Server.Data.categories.Where(which).Select(c => c.title).ToList();
        /// <summary>
        /// Clicks the show-more control and waits 300 before measuring, so the height is read after
        /// the layout change. One call is one toggle, so repeated calls alternate the state.
        /// </summary>
        static int ToggleCatListHeight() { Device.Click("llshowmore"); Device.Wait(300); return Find<LinearLayout>("llcatlist").Height; }

        /// <summary>
        /// The deep link carries the category id in its `id` query parameter. The main screen is
        /// started first, so Back from the list has somewhere to return to.
        /// </summary>
        void OpenList(long catid) { StartMain(); Device.Open("emallsappcats://cats?id=" + catid); }
        void OpenSearch() { StartMain(); Device.Click("llsearch"); }

        [Fact]
        public void category_list_shows_its_items_and_a_sub_category_strip_with_more_and_less()
        {
            // No deep link is used here: the list must be opened by the answer the main screen
            // gets at startup.
            Server.Data.pushaction = "defaultcatid=3,cattilte=مد و پوشاک,";   // the push answer opens the category's list
            StartMain();
            Assert.Equal("مد و پوشاک", Text("txtheadtitle"));
            // The default order of a category list is expected to be by visits, descending.
            Assert.Equal(Titles(Server.Query(3, sort: "visit", sortdi: "desc")), Rows());
            Assert.Equal(Cats(c => c.fatherid == 3), Rows(Resource.Id.catlist, Resource.Id.txttitle));
            // `less` is the collapsed height, taken as the height of the show-more bar, and `more`
            // is the full display height. The three toggles must read collapsed, expanded,
            // collapsed in that order.
            int less = Find<LinearLayout>("llshowmore").Height, more = Device.Display.HeightPixels;
            Assert.Equal(new[] { less, more, less }, new[] { ToggleCatListHeight(), ToggleCatListHeight(), ToggleCatListHeight() });
        }

        [Fact]
        public void deep_link_shows_sub_categories_stops_at_the_empty_page_and_an_empty_category_shows_txtnoitem()
        {
            OpenList(6);
            Assert.IsType<ListActivity>(Top);
            Assert.Equal(Titles(Server.Query(6, sort: "visit", sortdi: "desc")), Rows());   // 10 + 2, then an empty page
            Assert.False(Top.FindViewById<TextView>(Resource.Id.txtnoitem).IsShown);

            // A second deep link is opened while the list is already on top. The strip must then
            // show the children of category 5.
            Device.Open("emallsappcats://cats?id=5");
            Assert.Equal(Cats(c => c.fatherid == 5), Rows(Resource.Id.catlist, Resource.Id.txttitle));

            // Category 404 has no items, so the no-item label must show and the list must have no
            // children at all.
            Device.Open("emallsappcats://cats?id=404");
            Assert.Equal("کالایی یافت نشد", Text("txtnoitem"));
            Assert.Equal(0, Rc(Resource.Id.itemlistRC).ChildCount);
        }

        [Fact]
        public void search_mode_searches_500ms_after_typing_and_a_found_category_lists_that_text()
        {
            OpenSearch();
            // The search box must not query as soon as text is typed.
            Device.Type("txtsearch", "اپل");
            // At 499 after typing the list is still hidden, and 1 more reaches exactly 500. So the
            // search must fire at the 500 mark, not later.
            Device.Wait(499);
            Assert.False(Rc(Resource.Id.itemlistRC).IsShown);
            Device.Wait(1);
            Assert.Equal(Titles(Server.Query(0, "اپل", sort: "visit", sortdi: "desc")), Rows());
            // The expected strip lists only leaf categories (`islast`) whose own query for the
            // same text finds at least one item, kept in server order.
            var found = Server.Data.categories.Where(c => c.islast && Server.Query(c.ID, "اپل").Count > 0).Select(c => c.title);
            Assert.Equal(found, Rows(Resource.Id.catlist, Resource.Id.txttitle));

            // Clicking a found category is expected to narrow the search to category 6 and to show
            // the text and the category title joined by a dash in the header.
            Device.Click("گوشی موبایل");
            Assert.Equal("اپل-گوشی موبایل", Text("txtheadtitle"));
            Assert.Equal(Titles(Server.Query(6, "اپل", sort: "visit", sortdi: "desc")), Rows());
        }

        [Fact]
        public void a_search_narrowed_to_one_item_still_shows_its_row()
        {
            OpenSearch();
            Device.Type("txtsearch", "اپل");
            Device.Wait(500);
            // The second typing replaces the first text. After its own 500 delay, the list must
            // show only the results for the new text.
            Device.Type("txtsearch", "Flip5");
            Device.Wait(500);
            Assert.Equal(Titles(Server.Query(0, "Flip5", sort: "visit", sortdi: "desc")), Rows());
            // Guards the one-row case: a result list of exactly one item must still lay out a row.
            Assert.Single(Rows());
        }

        [Fact]
        public void mic_answer_searches_clear_empties_and_back_finishes()
        {
            OpenSearch();
            Device.Click("imgbutmic");
            // `Device.Outside` records requests that leave the app. The mic must launch the
            // recognizer with the prompt shown.
            Assert.Equal("speech recognizer: دنبال چی هستین؟", Device.Outside.Last());
            // The spoken answer is written into the search box and then goes through the same 500
            // delay as typed text.
            Device.Say("لنوو");
            Assert.Equal("لنوو", Text("txtsearch"));
            Device.Wait(500);
            Assert.Equal(Titles(Server.Query(0, "لنوو", sort: "visit", sortdi: "desc")), Rows());

            Device.Click("imgclearsearch");
            Assert.Equal("", Text("txtsearch"));
            // Clearing must hide both lists and the clear button itself, not only empty the box.
            Assert.False(Rc(Resource.Id.itemlistRC).IsShown || Rc(Resource.Id.catlist).IsShown || Top.FindViewById<ImageButton>(Resource.Id.imgclearsearch).IsShown);
            Device.Click("imgbutbacksearch");
            Assert.IsType<mainactivity>(Top);
        }

        [Fact]
        public void retyping_restarts_the_delay_and_no_recognizer_shows_a_dialog()
        {
            OpenSearch();
            // Types one letter, then 300 later the full word. Only 300 has passed since the last
            // typing, so the list is still hidden, and 200 more reaches 500 after the retype. That
            // shows each keystroke restarts the delay rather than counting from the first.
            Device.Type("txtsearch", "ا");
            Device.Wait(300);
            Device.Type("txtsearch", "اپل");
            Device.Wait(300);
            Assert.False(Rc(Resource.Id.itemlistRC).IsShown);
            Device.Wait(200);
            Assert.Equal(Titles(Server.Query(0, "اپل", sort: "visit", sortdi: "desc")), Rows());

            // With no recognizer installed, the mic must show an install dialog instead of
            // launching anything.
            Device.SpeechRecognizerInstalled = false;
            Device.Click("imgbutmic");
            Assert.Contains("== dialog: برای جستجوی صوتی افزونه گوگل را نصب کنید !!", Screen);
        }

        [Fact]
        public void sort_dialog_reloads_in_each_order_and_keeps_the_choice()
        {
            OpenList(6);
            // The loop starts from the default order and carries the last choice into `previous`.
            // Each time the dialog reopens, the option picked before must still be checked.
            string previous = "پربازدید ترین";
            // Each tuple is an option label, the sort key and the direction the query must use.
            // The last option, the visit order, is expected with an empty direction, not "desc".
            foreach (var (option, sort, direction) in new[] { ("گران ترین", "price", "desc"), ("ارزان ترین", "price", "asc"), ("بیشترین تخفیف", "discount", "desc"), ("پربازدید ترین", "visit", "") })
            {
                Device.Click("llsort");
                Assert.True(Find<RadioButton>(previous).Checked);
                Device.Check(option);
                Device.PressDialog("positive");
                Assert.Equal(Titles(Server.Query(6, sort: sort, sortdi: direction)), Rows());
                previous = option;
            }
        }

        [Fact]
        public void brand_dialog_filters_names_ok_keeps_one_brand_cancel_clears_it()
        {
            // Items pointing at brand 5 are moved to 40000 as well, so the brand still owns its
            // items after the id change.
            Server.Data.brands.Find(b => b.ID == 5).ID = 40000;   // a brand id above short.MaxValue
            Server.Data.items.ForEach(i => i.brandid = i.brandid == 5 ? 40000 : i.brandid);
            OpenList(6);
            Device.Click("llbrand");
            // The dialog lists only brands that have at least one item in category 6, in server
            // order.
            var brands = Server.Data.brands.Where(b => Server.Query(6).Any(i => i.brandid == b.ID)).ToList();
            Assert.Equal(brands.Select(b => b.titlefa), Texts("brandradiogroup"));
            // Typing in the dialog's search view filters the radio buttons by name, leaving one
            // match here.
            Device.Type("searchViewBrand", "سام");
            Assert.Equal(new[] { "سامسونگ" }, Texts("brandradiogroup"));
            Device.Check("سامسونگ");
            Device.PressDialog("positive");
            // The query must filter by brand id 1, with the default visit order kept.
            Assert.Equal(Titles(Server.Query(6, brandid: 1, sort: "visit", sortdi: "desc")), Rows());

            Device.Click("llbrand");
            // With the chosen brand filtered out, pressing ok without a new choice must leave the
            // brand filter as it was.
            Device.Type("searchViewBrand", "نوکیا");   // the chosen brand is filtered out: ok without a choice keeps it
            Device.PressDialog("positive");
            Assert.Equal(Titles(Server.Query(6, brandid: 1, sort: "visit", sortdi: "desc")), Rows());

            Device.Click("llbrand");
            Assert.True(Find<RadioButton>("سامسونگ").Checked);
            // Cancel clears the brand filter, and the list returns to the unfiltered query.
            Device.PressDialog("negative");
            Assert.Equal(Titles(Server.Query(6, sort: "visit", sortdi: "desc")), Rows());
        }

        [Fact]
        public void filter_dialog_attributes_only_priced_and_price_range_filter_the_list()
        {
            Server.Data.filteratts[0].Filteritems[2].ID = 40000;   // "256 گیگابایت", an id above short.MaxValue
            // Every item filter id 3 becomes 40000, so the checked attribute value still matches
            // items after its id change.
            Server.Data.items.ForEach(i => i.filters = i.filters.Select(f => f == 3 ? 40000 : f).ToList());
            OpenList(6);
            Device.Click("llfiltr");
            var atts = Server.Data.filteratts.Where(a => Server.Tree(a.catid).Contains(6));
            // The filter layout shows, for each attribute whose category tree contains 6, the
            // attribute title followed by its values.
            Assert.Equal(atts.SelectMany(a => a.Filteritems.Select(f => f.title).Prepend(a.Atttitle)), Texts("llfilter"));
            Device.Check("256 گیگابایت");
            Device.Check("chkonlyhasprice");
            Device.PressDialog("positive");
            // The expected filter string wraps the checked id in commas, and the only-priced box
            // maps to `hasprice: true`.
            Assert.Equal(Titles(Server.Query(6, filter: ",40000,", hasprice: true, sort: "visit", sortdi: "desc")), Rows());

            Device.Click("llfiltr");
            Assert.True(Find<CheckBox>("256 گیگابایت").Checked && Find<CheckBox>("chkonlyhasprice").Checked);
            Device.Type("txtpricefrom", "10000000");
            Device.Type("txtpriceto", "60000000");
            // The range label is expected to show the bounds with Persian digits and thousands
            // groups.
            Assert.Equal("از قیمت ۱۰,۰۰۰,۰۰۰ تا قیمت ۶۰,۰۰۰,۰۰۰ تومان", Text("txtpricerange"));
            Device.PressDialog("positive");
            // The bounds sent to the server are ten times the typed values: 10,000,000 becomes
            // 100,000,000 and 60,000,000 becomes 600,000,000.
            Assert.Equal(Titles(Server.Query(6, filter: ",40000,", hasprice: true, minprice: 100000000, maxprice: 600000000, sort: "visit", sortdi: "desc")), Rows());
        }

        [Fact]
        public void price_boxes_take_persian_digits_and_from_above_to_is_refused()
        {
            OpenList(6);
            Device.Click("llfiltr");
            Assert.Equal("تمام بازه های قیمتی", Text("txtpricerange"));
            // Persian digits typed into a price box must be accepted and regrouped with commas. An
            // upper bound alone changes the range label to an at-most form.
            Device.Type("txtpriceto", "۵۰۰۰۰");
            Assert.Equal("۵۰,۰۰۰", Text("txtpriceto"));
            Assert.Equal("کمتر از قیمت ۵۰,۰۰۰ تومان", Text("txtpricerange"));
            // Latin digits with commas are converted to grouped Persian digits.
            Device.Type("txtpricefrom", "1,250,000");
            Assert.Equal("۱,۲۵۰,۰۰۰", Text("txtpricefrom"));
            // A lower bound of 1,250,000 above an upper bound of 50,000 must be refused with a
            // toast. The list stays unfiltered, so its row count equals the full query.
            Device.PressDialog("positive");
            Assert.Equal("باز قیمتی صحیح نمی باشد", Device.Toasts.Last());
            Assert.Equal(Server.Query(6).Count, Rows().Count);

            Device.Click("llfiltr");
            Assert.Equal("۵۰,۰۰۰", Text("txtpriceto"));
            // An upper bound of 0 is treated as no upper bound: the label falls back to the
            // at-least form with the lower bound only.
            Device.Type("txtpriceto", "0");
            Assert.Equal("بیشتر از قیمت ۱,۲۵۰,۰۰۰ تومان", Text("txtpricerange"));
            // With both bounds empty or zero, the label returns to the all-ranges text.
            Device.Type("txtpricefrom", "");
            Assert.Equal("تمام بازه های قیمتی", Text("txtpricerange"));
        }

        [Fact]
        public void toolbar_action_cycles_grid_card_list_and_stores_the_mode()
        {
            OpenList(8);
            // Each click of the action moves to the next mode in the order card, grid, list. The
            // stored mode, the toolbar icon and the item image height must all follow.
            foreach (var (mode, icon, imageDp) in new[] { (3, "cardflip", 200), (1, "griditem", 100), (2, "listitem", ViewGroup.LayoutParams.MatchParent) })
            {
                Device.Click("llaction");
                Assert.Equal(mode, Prefs.GetInt("listviewmode", 0));
                Assert.Contains("#imgicon [drawable " + icon + "]", Screen);
                // The expected height is in dp times the display density, for example 200 dp at
                // density 2 gives 400. MatchParent is negative and is compared unscaled.
                Assert.Equal(imageDp < 0 ? imageDp : (int)(imageDp * Device.Display.Density), Rc(Resource.Id.itemlistRC).GetChildAt(0).FindViewById<ImageView>(Resource.Id.imgitem).LayoutParameters.Height);
                Assert.Equal(Server.Query(8).Count, Rows().Count);
            }
        }
    }
}
