/*
 * Covers the about page and image loading through the on-disk image cache. Cache files are named
 * from `Hash` of the full image URL plus its extension and sit in `globalvar.imagepath`. Tests
 * delete or pre-write those files, then read the screen print to see whether each image view shows
 * a loaded bitmap or a fallback drawable.
 */
using StandIn;
using Xunit;
using static NorrarioServer.Server;

namespace brasaren.Tests
{
    public class OtherTests : AppTest
    {
        /// <summary>
        /// The image bytes the cache is expected to hold after a download; loaded images print as a
        /// 1x1 bitmap.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");

        // the cache file of an image URL, fresh for the test
        static string CacheFile(string url)
        {
            // The extension is taken from the URL, so a `.gif` URL maps to a `.gif` cache file.
            var file = Path.Combine(globalvar.imagepath, Hash(url) + Path.GetExtension(url));
            File.Delete(file);
            return file;
        }

        // the screen print lines of the image views with this id, in order
        static string[] Images(string id) => Screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("ImageView #" + id + " ")).ToArray();

        void OpenAbout()
        {
            StartMain();
            Device.Click("llmenu");
            Device.Click("llmenuitemaboutus");
        }

        [Fact]
        public void about_shows_version_opens_contact_and_rules_pages_and_back_finishes()
        {
            OpenAbout();
            Assert.IsType<about>(Top);
            Assert.Equal("نسخه " + Device.Manifest.VersionName, Text("txtversion"));

            // The four clicks open pages in the external browser in this order, so
            // `Device.Outside[3]` is the rules page.
            foreach (var id in new[] { "cvmail", "cvcall", "cvbug", "llruls" }) Device.Click(id);

            Assert.Equal(4, Device.Outside.Count(o => o.StartsWith("browser: " + Url)));
            // The three contact cards all go to the same encoded path, and the rules page goes to
            // a different one.
            Assert.Equal(3, Device.Outside.Count(o => o.EndsWith("/%D8%AA%D9%85%D8%A7%D8%B3")));
            Assert.EndsWith("/Text/24707/", Device.Outside[3]);
            Device.Click("llback");
            Assert.IsType<mainactivity>(Top);
        }

        [Fact]
        public void about_toolbar_search_icon_opens_search_mode()
        {
            OpenAbout();
            Device.Click("llsearch");
            Assert.IsType<ListActivity>(Top);
            // The about toolbar search opens the list activity with the `searchmod` extra, so the
            // search box is shown.
            Assert.True(Top.Intent.HasExtra("searchmod"));
            Assert.NotNull(Device.Find("txtsearch"));
        }

        [Fact]
        public void slider_and_list_images_load_through_the_disk_cache_and_a_failed_one_shows_noimage()
        {
            var ads = Server.Data.ads.Where(a => a.zoneid == 1).ToList();
            ads[0].imgurl = "images/ads/gone.gif";
            // The first ad points at a missing image, and its cache file is deleted so it must be
            // fetched and fail.
            CacheFile(Url + ads[0].imgurl);
            var cached = CacheFile(Url + ads[1].imgurl);

            StartMain();

            var slides = Images("imageview");
            Assert.Equal(ads.Count, slides.Length);
            Assert.EndsWith("[drawable noimage]", slides[0]);
            // The second ad loads from the server, and its cache file must then hold exactly those
            // bytes.
            Assert.EndsWith("[bitmap 1x1]", slides[1]);
            Assert.Equal(Png, File.ReadAllBytes(cached));
            Assert.All(Images("imgitem"), l => Assert.EndsWith("[bitmap 1x1]", l));
        }

        [Fact]
        public void cached_image_shows_without_the_server_and_failed_shop_logos_show_nopic()
        {
            var ad = Server.Data.ads.First(a => a.zoneid == 1);
            // The server cannot serve this image, so it can only show if it is read from the cache
            // file written below.
            ad.imgurl = "/images/ads/only-cached.gif";   // the server answers 404
            // The leading slash is trimmed so the cache name is built from the same URL the app is
            // expected to request.
            var file = CacheFile(Url + ad.imgurl.TrimStart('/'));
            File.WriteAllBytes(file, Png);
            Server.Data.shops.ForEach(s => s.shoplogo = "images/shops/gone.gif");
            try
            {
                StartMain();
                Assert.EndsWith("[bitmap 1x1]", Images("imageview")[0]);
                Device.Click("lbltitle");
                Assert.IsType<detailactivity>(Top);
                Assert.All(Images("imgshoplogo"), l => Assert.EndsWith("[drawable nopic]", l));
                // Guards against `Assert.All` passing on an empty set of shop logos.
                Assert.NotEmpty(Images("imgshoplogo"));
            }
            finally { File.Delete(file); }
        }
    }
}
