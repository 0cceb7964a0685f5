using Android.Widget;
using StandIn;
using Xunit;

namespace brasaren.Tests
{
    public class MainScreenTests : AppTest
    {
        [Fact]
        public void J2_online_start_shows_slider_top_lists_and_categories()
        {
            Device.Launch();

            Assert.IsType<mainactivity>(Top);
            Assert.Equal(3, Find<LinearLayout>("lldots").ChildCount);
            var tops = Find<Android.Support.V7.Widget.RecyclerView>("rctops");
            Assert.Equal(Server.Data.tops.Count, tops.ChildCount);
            Assert.Equal(Server.Data.tops[0].maintitle, Text("txttoptitle"));
            Assert.EndsWith(" تومان", Text("lblprice"));
            Assert.Equal(4, Find<Android.Support.V7.Widget.RecyclerView>("rccat").ChildCount);
            Assert.Equal(1, Prefs.GetInt("runtime", 0));
            Assert.Contains(Url, Prefs.GetString("extraaddress", ""));
        }
    }
}
