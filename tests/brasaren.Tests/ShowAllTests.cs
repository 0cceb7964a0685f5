/*
 * Covers the show-all pages reached from item 1's detail tabs: the shop offers with their sort
 * tabs and reports, the full properties and news, and the paged comments. `OpenDetail` opens item
 * 1 by deep link, selects a tab and presses its show-all control. Each test then reads one text
 * column of `rclist` and compares it with item 1's data in `Server.Data`. `RowText` and `LogIn`
 * come from `DetailTests` through the static using.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using StandIn;
using Xunit;
using static brasaren.Tests.DetailTests;

namespace brasaren.Tests
{
    public class ShowAllTests : AppTest
    {
        NorrarioServer.Item Item1 => Server.Data.items.Find(i => i.ID == 1);
        string ShopTitle(NorrarioServer.Offer o) => Server.Data.shops.Find(s => s.shopid == o.shopid).shoptitle;
        static List<string> Column(int id) => Enumerable.Range(0, Find<RecyclerView>("rclist").ChildCount).Select(r => RowText("rclist", r, id)).ToList();

        void OpenDetail(string tab, string showall)
        {
            Device.Open("emallsappitem://item?id=1");
            Device.Click(tab);
            Device.Click(showall);
            Assert.IsType<showallactivity>(Top);
        }

        [Fact]
        public void shop_sort_tabs_reorder_the_list_and_a_shop_opens_its_link()
        {
            var offers = Item1.offers;
            OpenDetail("فروشندگان", "llshowallshop");
            // Before any sort tab is pressed, offers keep the server's order.
            Assert.Equal(offers.Select(ShopTitle), Column(Resource.Id.txtshoptitle));

            Device.Click("قیمت");
            // Locked offers sort last, because false sorts before true. The rest are ordered by
            // price, ascending.
            var byPrice = offers.OrderBy(o => o.islock).ThenBy(o => o.price).ToList();
            Assert.Equal(byPrice.Select(ShopTitle), Column(Resource.Id.txtshoptitle));

            Device.Click("فروشگاه ویژه");
            // Non-locked offers come first, by special price descending, then by price ascending.
            var bySpecial = offers.OrderBy(o => o.islock).ThenByDescending(o => o.specialprice).ThenBy(o => o.price);
            Assert.Equal(bySpecial.Select(ShopTitle), Column(Resource.Id.txtshoptitle));

            Device.Click("گارانتی");
            var shops = Column(Resource.Id.txtshoptitle);
            var noGuarantee = offers.Single(o => o.garanty == null && !o.islock);
            // Under the guarantee sort, the only unlocked offer without a guarantee must come
            // second to last, and the locked offer must come last.
            Assert.Equal(new[] { ShopTitle(noGuarantee), ShopTitle(offers.Single(o => o.islock)) }, shops.TakeLast(2));

            Device.Click(Find<RecyclerView>("rclist").GetChildAt(0));
            // The shop is matched by title, since the guarantee sort changed the row order.
            var first = offers.First(o => ShopTitle(o) == shops[0]);
            // Opening a shop goes through the server's `Shop/Go/` path with the offer id.
            Assert.Equal("browser: " + Url + "Shop/Go/" + first.id, Device.Outside.Last());
        }

        [Fact]
        public void shop_report_is_sent_and_thanked()
        {
            OpenDetail("فروشندگان", "llshowallshop");
            // `#2` is the second row, so the report must carry `offers[1]`'s id.
            Device.Click("llgozaresh#2");
            Device.Type("txtkey", "قیمت اشتباه است");
            Device.PressDialog("positive");

            var report = Assert.Single(Server.Data.reports);
            Assert.Equal((Item1.offers[1].id, "قیمت اشتباه است"), (report.exitemid, report.comment));
            Assert.Equal("با تشکر ، گزارش شما ثبت شد", Device.Toasts.Last());
        }

        [Fact]
        public void all_properties_and_news_and_a_news_row_opens_its_url()
        {
            OpenDetail("مشخصات", "llshowallpropertis");
            // Each property group takes one header row plus one row per attribute.
            Assert.Equal(Item1.props.Sum(g => g.atts.Count + 1), Find<RecyclerView>("rclist").ChildCount);
            Assert.Equal(Item1.props[0].grouptitle, RowText("rclist", 0, Resource.Id.txthead));
            Assert.Equal(Item1.props[0].atts[0][0], RowText("rclist", 1, Resource.Id.txtatt));

            Device.Back();
            Device.Click("llshowallnews");
            Assert.Equal(Item1.news.Select(n => n.title), Column(Resource.Id.txttitle));
            // Child 4 is the fifth row, so it opens `news[4]`.
            Device.Click(Find<RecyclerView>("rclist").GetChildAt(4));
            Assert.Equal("browser: " + Item1.news[4].url, Device.Outside.Last());
        }

        [Fact]
        public void all_comments_page_on_and_a_new_comment_reloads_them_and_the_detail()
        {
            OpenDetail("نظرات", "llshowallcomment");
            // Comments are expected newest first, by `intime`.
            Assert.Equal(Item1.comments.OrderByDescending(c => c.intime).Select(c => c.commenttext), Column(Resource.Id.txtoldadd));

            // Without a login, the new-comment card opens the login page instead of the form.
            Device.Click("cvnewcomment");
            Assert.IsType<login>(Top);
            Device.Back();
            LogIn();
            Device.Click("cvnewcomment");
            Device.Type("edtnewcomment", "ارزش خرید دارد");
            Device.PressDialog("positive");

            // The server must hold 15 comments after the post, and the show-all list must reload
            // to show all 15 with the new one on top.
            Assert.Equal(15, Item1.comments.Count);
            var texts = Column(Resource.Id.txtoldadd);
            Assert.Equal(15, texts.Count);
            Assert.Equal("ارزش خرید دارد", texts[0]);

            Device.Back();
            Assert.IsType<detailactivity>(Top);
            // Back on the detail page, the comment list there must have reloaded as well.
            Assert.Equal("ارزش خرید دارد", RowText("rcpcomment", 0, Resource.Id.txtoldadd));
        }
    }
}
