/*
 * Covers the item detail screen, reached from a main-screen list, from a push answer and from the
 * emallsappitem deep link. Expected texts are built from the server's item data, so the tests
 * follow the seeded values. Shown treats the InvalidOperationException that Device.Find throws as
 * "not on screen". Rows and RowText read the child views of a RecyclerView.
 */
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using StandIn;
using Xunit;

namespace brasaren.Tests
{
    public class DetailTests : AppTest
    {
        NorrarioServer.Item Item(long id) => Server.Data.items.Find(i => i.ID == id);
        /// <summary>
        /// Shifts each digit by its offset from '0' onto the Persian digit block, which starts at
        /// '۰'. Other characters pass through unchanged.
        /// </summary>
        internal static string Fa(string s) => string.Concat(s.Select(c => char.IsDigit(c) ? (char)('۰' + c - '0') : c));
        /// <summary>
        /// Divides rials by 10 and groups thousands. For example, 1234560 rials becomes 123456,
        /// which is formatted with group separators, given Persian digits and then the toman
        /// suffix.
        /// </summary>
        internal static string Toman(long rial) => Fa((rial / 10).ToString("#,##0")) + " تومان";
        internal static string RowText(string list, int row, int id) => Find<RecyclerView>(list).GetChildAt(row).FindViewById<TextView>(id).Text;
        static bool Shown(string spec) { try { return Device.Find(spec) != null; } catch (InvalidOperationException) { return false; } }
        static int Rows(string list) => Find<RecyclerView>(list).ChildCount;

        [Fact]
        public void item_from_a_top_list_shows_title_prices_slider_breadcrumb_shops_ads_and_similar()
        {
            var item = Item(1);
            StartMain();
            // The top list is matched on the first 35 characters of the title.
            Device.Click(item.Title.Substring(0, 35));

            Assert.IsType<detailactivity>(Top);
            // On the detail screen the full title must be the txttitle view.
            Assert.Equal("txttitle", Device.IdName(Device.Find(item.Title).Id));
            Assert.Equal(item.Title2, Text("txttitle2"));
            Assert.Equal(Toman(item.MinPrice()), Text("txtpricefrom"));
            Assert.Equal(Toman(item.MaxPrice()), Text("txtpriceto"));
            Assert.Equal(item.thumbs.Count, Find<ViewPager>("vpmainslider").Adapter.Count);
            Assert.Equal(item.thumbs.Count, Find<LinearLayout>("lldots").ChildCount);
            var cat = Server.Data.categories.Find(c => c.ID == item.catid);
            int depth = 0;
            // Counts the item's category and each ancestor found through fatherid until no
            // category matches. A category directly under a root gives a depth of 2, and the
            // breadcrumb has one row per level, nearest category first.
            for (var c = cat; c != null; c = Server.Data.categories.Find(x => x.ID == c.fatherid)) depth++;
            Assert.Equal(depth, Rows("rcBreadCrumb"));
            Assert.Equal(cat.title, RowText("rcBreadCrumb", 0, Resource.Id.txttitle));
            // When the item is reached from main, the breadcrumb has no home row; the deep-link
            // test expects one as its last row.
            Assert.False(Shown("صفحه اصلی"));
            Assert.Equal("فروشندگان (" + Fa(item.offers.Count.ToString()) + ")", Text("txtshopstitle"));
            // Only 3 shop rows are shown, with a show-all bar. The similar list holds the other
            // items of the same category, excluding this one.
            Assert.Equal(3, Rows("rcshops"));
            Assert.True(Shown("llshowallshop"));
            Assert.Equal("آگهی های " + item.niaz[0].niazsite, Text("txtniaztitle"));
            Assert.Equal(item.niaz[1].niazlist.Count, Rows("rcniaz2"));
            Assert.Equal(Server.Data.items.Count(i => i.catid == item.catid) - 1, Rows("rcsimilar"));

            // Back returns straight to main, and main is the only activity left.
            Device.Back();
            Assert.IsType<mainactivity>(Top);
            Assert.Single(Device.Activities);
        }

        [Fact]
        public void item_by_itemid_from_the_push_answer_shows_its_single_price()
        {
            var item = Item(33);
            // The server's push answer carries defaultitemid=33, so launching main opens that
            // item. Item 33 has a single price, so the upper price and show-all are hidden.
            Server.Data.pushaction = "defaultitemid=33";
            StartMain();

            Assert.IsType<detailactivity>(Top);
            Assert.Equal(item.Title2, Text("txttitle2"));
            Assert.Equal(Toman(item.MinPrice()), Text("txtpricefrom"));
            Assert.False(Shown("txtpricestopto"));
            Assert.False(Shown("llshowallshop"));
        }

        [Fact]
        public void deep_link_to_an_item_without_price_shows_last_price_and_back_goes_to_main()
        {
            // Item 28 has no current price. The price title shows the unavailable text, and the
            // upper price shows its first offer's price.
            Device.Open("emallsappitem://item?id=28");

            Assert.Equal("موجود نمی باشد", Text("txtgheymattitle"));
            Assert.Equal(Toman(Item(28).offers[0].price), Text("txtpriceto"));
            Assert.Equal("صفحه اصلی", RowText("rcBreadCrumb", Rows("rcBreadCrumb") - 1, Resource.Id.txttitle));

            // Back goes to main even though the app was launched directly into the detail screen.
            Device.Back();
            Assert.IsType<mainactivity>(Top);
            Assert.Single(Device.Activities);
        }

        [Fact]
        public void tabs_show_ten_properties_three_news_and_ten_comments_with_show_all()
        {
            var item = Item(1);
            Device.Open("emallsappitem://item?id=1");
            Device.Click("مشخصات");

            // Property rows flatten the attribute groups in order, capped at 10. Row
            // props[0].atts.Count is therefore the first attribute of the second group.
            Assert.Equal(10, Rows("rcproperties"));
            Assert.Equal(item.props[0].atts[0][0], RowText("rcproperties", 0, Resource.Id.txtatt));
            Assert.Equal(item.props[1].atts[0][0], RowText("rcproperties", item.props[0].atts.Count, Resource.Id.txtatt));
            Assert.True(Shown("llshowallpropertis"));
            Assert.Equal(3, Rows("rcpoutnews"));
            Assert.Equal(item.news[0].title, RowText("rcpoutnews", 0, Resource.Id.txttitle));
            Assert.True(Shown("llshowallnews"));

            Device.Click("نظرات");
            // Comments are capped at 10 and listed newest first by intime.
            Assert.Equal(10, Rows("rcpcomment"));
            Assert.Equal(item.comments.OrderByDescending(c => c.intime).First().commenttext, RowText("rcpcomment", 0, Resource.Id.txtoldadd));
            Assert.True(Shown("llshowallcomment"));
            Assert.False(Shown("txtnoitemcomments"));
        }

        [Fact]
        public void item_with_few_properties_no_news_and_no_comments_hides_show_all()
        {
            Device.Open("emallsappitem://item?id=3");
            Device.Click("مشخصات");
            // With fewer attributes than the cap, all rows are shown and show-all is hidden. The
            // news card is hidden, and the comments tab shows its empty text.
            Assert.Equal(Item(3).props.Sum(g => g.atts.Count), Rows("rcproperties"));
            Assert.False(Shown("llshowallpropertis"));
            Assert.False(Shown("cvnews"));

            Device.Click("نظرات");
            Assert.True(Shown("txtnoitemcomments"));
            Assert.False(Shown("rcpcomment"));
        }

        [Fact]
        public void new_comment_is_sent_and_the_comments_reload()
        {
            // LogIn saves the user directly, without going through the login screen.
            var user = LogIn();
            Device.Open("emallsappitem://item?id=1");
            Device.Click("نظرات");
            Device.Click("cvnewcomment");
            Device.Type("EditTextcomment", "شارژ باتری عالی است");
            Device.PressDialog("positive");

            // The server appends the new comment. After reloading, the app lists it first with the
            // user's name.
            var last = Item(1).comments.Last();
            Assert.Equal(("شارژ باتری عالی است", user.fullname), (last.commenttext, last.comentusername));
            Assert.Equal("شارژ باتری عالی است", RowText("rcpcomment", 0, Resource.Id.txtoldadd));
            Assert.Equal(user.fullname, RowText("rcpcomment", 0, Resource.Id.txtuname));
        }

        [Fact]
        public void comment_needs_login_and_a_rejected_comment_shows_a_toast()
        {
            Device.Open("emallsappitem://item?id=1");
            Device.Click("نظرات");
            Device.Click("cvnewcomment");
            // While logged out, the new-comment button opens login instead of the dialog.
            Assert.IsType<login>(Top);

            Device.Back();
            LogIn();
            Device.Click("cvnewcomment");
            // An empty comment is refused with a toast, and item 1's comment count must stay at
            // 14.
            Device.PressDialog("positive");
            Assert.Equal("خطا در ثبت اطلاعات", Device.Toasts.Last());
            Assert.Equal(14, Item(1).comments.Count);
        }

        [Fact]
        public void bell_reads_the_watch_state_and_toggles_it_on_the_server()
        {
            var user = LogIn();
            // The bell icon reflects whether the item's id is in the user's server-side watch
            // list. Each click toggles that list and the drawable.
            user.watches.Add(7);
            Device.Open("emallsappitem://item?id=7");
            Assert.Contains("#imgtoolbarleft [drawable alerticon_enable]", Screen);

            Device.Click("rlleft");
            Assert.DoesNotContain(7L, user.watches);
            Assert.Contains("#imgtoolbarleft [drawable alertioconcisable]", Screen);

            Device.Click("rlleft");
            Assert.Contains(7L, user.watches);
            Assert.Contains("#imgtoolbarleft [drawable alerticon_enable]", Screen);
        }

        [Fact]
        public void bell_when_logged_out_opens_login()
        {
            Device.Open("emallsappitem://item?id=7");
            Device.Click("rlleft");
            Assert.IsType<login>(Top);
        }

        [Fact]
        public void share_sends_the_item_link_and_chart_loads_its_page()
        {
            var item = Item(1);
            Device.Open("emallsappitem://item?id=1");
            Device.Click("rlleft2");
            // The shared text is the server URL, "erd/e.", the Base64Url of the item id, and then
            // the title.
            Assert.Equal("share sheet: " + Url + "erd/e." + NorrarioServer.Server.Base64Url("1") + "/ | فروشندگان و قیمت " + item.Title, Device.Outside.Last());

            Device.Click("llchartshow");
            var web = Find<WebView>("webView1");
            Assert.Equal(Url + "chartshow.aspx?id=1", web.Url);
            // The chart page loads in webView1, and its loading bar is gone once the load has
            // finished.
            Assert.Equal(ViewStates.Gone, ((View)web.Parent).FindViewById<ProgressBar>(Resource.Id.loadingpb).Visibility);
        }

        [Fact]
        public void slider_image_opens_the_gallery_at_that_image()
        {
            Device.Open("emallsappitem://item?id=7");
            // The spec imageview#3 corresponds to gallery pager position 2. The gallery pager
            // holds every thumb of the item.
            Device.Click("imageview#3");

            Assert.IsType<galaryactivityv>(Top);
            var pager = Find<ViewPager>("vpgalary");
            Assert.Equal(Item(7).thumbs.Count, pager.Adapter.Count);
            Assert.Equal(2, pager.CurrentItem);
        }
    }
}
