// The in-memory data of the stand-in Norrario web service (loaded from data.json).
// Field names follow the app's tbl* classes where a field is sent to the app as is.

namespace NorrarioServer;

public class NorrarioData
{
    public List<Address> addresses = new();
    public List<Category> categories = new();
    public List<Brand> brands = new();
    public List<FilterAtt> filteratts = new();
    public List<Shop> shops = new();
    public List<Item> items = new();
    public List<Ad> ads = new();
    public List<Top> tops = new();
    public List<Lottery> lotteries = new();
    public AppMsg? appmsg;                 // null = no app message
    public string? pushaction;             // e.g. "defaultitemid=3"; null/empty = answer "ok"
    public List<User> users = new();
    // state made by requests
    public Dictionary<string, string> pendingcodes = new();   // emailmobile -> confirm code
    public List<Seen> seen = new();                            // item views, oldest first
    public List<PushDevice> devices = new();
    public List<Report> reports = new();
}

public class Address { public string mainaddress = ""; public DateTime starttime, endtime; public bool settodefault; }
public class Category { public long ID; public string title = ""; public bool islast; public long fatherid; }
public class Brand { public long ID; public string titlefa = ""; }
public class FilterItem { public long ID; public string title = ""; }
public class FilterAtt { public long catid; public string Atttitle = ""; public List<FilterItem> Filteritems = new(); }
public class Ad { public long zoneid; public string imgurl = ""; public string link = ""; }

public class Shop
{
    public long shopid;
    public string shoptitle = "", shoplocation = "", shopdesc = "", shoplogo = "", tell = "";
    public bool notshopsite;
}

// one shop's offer of an item; the shop's own fields come from NorrarioData.shops
public class Offer
{
    public long id, shopid, price, specialprice, pprice;
    public string? buyurl, garanty, itemtitle;        // itemtitle null = the item's Title
    public bool isspecial, islock, notvalidprice;
}

public class PropGroup { public string grouptitle = ""; public List<string[]> atts = new(); }
public class News { public string title = "", url = "", summry = "", img = ""; }
public class Comment { public DateTime intime; public string commenttext = "", comentusername = ""; public long uid; }
public class NiazSite { public string niazsite = ""; public List<NiazItem> niazlist = new(); }
public class NiazItem { public string title = "", mahal = "", intimestr = "", price = "", mainimg = "", URL = ""; }

public class Item
{
    public long ID, catid, brandid, visit, pprice;
    public string Title = "", Title2 = "", imgurl = "";
    public List<long> filters = new();
    public List<string> thumbs = new();
    public List<Offer> offers = new();
    public Dictionary<string, long> history = new();   // price history for chartshow.aspx: label -> rial
    public List<PropGroup> props = new();
    public List<News> news = new();
    public List<Comment> comments = new();
    public List<NiazSite> niaz = new();

    // shops that count for the price: price > 0 and not locked
    internal IEnumerable<Offer> Priced() => offers.Where(o => o.price > 0 && !o.islock);
    public long MinPrice() => Priced().Select(o => o.price).DefaultIfEmpty(0).Min();
    public long MaxPrice() => Priced().Select(o => o.price).DefaultIfEmpty(0).Max();
    internal int OfferCount() => Priced().Count();
    public double Discount() { long m = MinPrice(); return pprice > m && m > 0 ? (double)(pprice - m) / pprice : 0; }
}

public class Top
{
    public string maintitle = "", sort = "", sortmod = "", filter = "", selectstr = "", searchstr = "";
    public long catid, brandid, minprice, maxprice;
    public bool onlyhasprice;
}

public class Lottery
{
    public long id;
    public string title = "", description = "", gift = "", banner = "";
    public DateTime starttime, endtime;
    public bool isactive;
    public List<long> entries = new();   // ids of users who took part
}

public class AppMsg { public long id; public string title = "", urladdress = "", message = "", okactionurl = "", cancelaction = ""; public bool isquestion; }

public class User
{
    public long id;
    public string fullname = "";
    public string? mobile, email;
    public string pass = "";              // hash of the plain password
    public List<long> watches = new();    // item ids (addtolist)
}

public class Seen { public long uid, itemid; public string did = ""; public DateTime time; }
public class PushDevice { public long uid; public string did = "", tags = "", instanceid = "", devicename = "", isopenbyuser = "", appv = ""; public DateTime time; }
public class Report { public long exitemid; public string comment = ""; public DateTime intime; }
