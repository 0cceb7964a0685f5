// Stands in for the Norrario web service (wservice/*.ashx, chartshow.aspx, appmsg.aspx and the images) that the
// app's DownloadData class talks to; written from the app's callers (src/DownloadData.cs).
// Form POSTs in, JSON (or plain text such as "ok") out; all answers are computed from NorrarioData.
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace NorrarioServer;

public class Server : IDisposable
{
    public NorrarioData Data { get; }
    HttpListener? listener;

    static readonly byte[] Png = Convert.FromBase64String(   // blank 1x1 PNG
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");

    // loads data.json from beside the assembly unless another path is given
    public Server(string? dataPath = null)
    {
        dataPath ??= Path.Combine(AppContext.BaseDirectory, "data.json");
        // The stub keeps all its state in memory. Data.json is read once here and never written
        // back, so users, comments, visits, views and devices added by requests are lost when the
        // process stops.
        Data = JsonConvert.DeserializeObject<NorrarioData>(File.ReadAllText(dataPath)) ?? new();
    }

    // port 0 = a free loopback port; returns the base URL "http://127.0.0.1:PORT/"
    public string Start(int port = 0)
    {
        for (int tries = 0; ; tries++)
        {
            int p = port > 0 ? port : FreePort();
            var l = new HttpListener();
            l.Prefixes.Add($"http://127.0.0.1:{p}/");
            try { l.Start(); }
            catch (HttpListenerException) when (port == 0 && tries < 10) { l.Close(); continue; }
            listener = l;
            Task.Run(() => Loop(l));
            return $"http://127.0.0.1:{p}/";
        }
    }

    public void Stop() { listener?.Close(); listener = null; }
    public void Dispose() => Stop();

    static int FreePort()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int p = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return p;
    }

    async Task Loop(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await l.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        int status = 200;
        string type = "text/plain; charset=utf-8";
        byte[] body;
        try
        {
            var f = HttpUtility.ParseQueryString(req.Url!.Query);
            if (req.HasEntityBody)
                using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) f.Add(HttpUtility.ParseQueryString(r.ReadToEnd()));
            string path = req.Url.AbsolutePath.ToLowerInvariant();
            object? answer = null;
            // Every path ending in .png or .jpg gets the same blank 1x1 PNG, whatever its name or
            // folder. The stub has no real pictures, so item images, thumbs, ads and shop logos
            // all load but show nothing.
            if (path.EndsWith(".png") || path.EndsWith(".jpg")) { answer = Png; type = "image/png"; }
            else if (path == "/appmsg.aspx") { lock (Data) answer = $"<html><body dir=\"rtl\"><p>{WebUtility.HtmlEncode(Data.appmsg?.message)}</p></body></html>"; type = "text/html; charset=utf-8"; }
            else if (path == "/chartshow.aspx") { lock (Data) answer = Chart(L(f, "id")); type = "text/html; charset=utf-8"; }
            else if (path.StartsWith("/wservice/") && path.EndsWith(".ashx"))
                lock (Data) answer = Ashx(path[10..^5], f, req.Url.GetLeftPart(UriPartial.Authority) + "/");
            if (answer == null) { status = 404; answer = "not found"; type = "text/plain; charset=utf-8"; }
            if (answer is byte[] b) body = b;
            else if (answer is string s) body = Encoding.UTF8.GetBytes(s);
            else { type = "application/json; charset=utf-8"; body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)); }
        }
        catch (Exception e) { status = 500; type = "text/plain; charset=utf-8"; body = Encoding.UTF8.GetBytes(e.Message); }
        try
        {
            var res = ctx.Response;
            res.StatusCode = status; res.ContentType = type; res.ContentLength64 = body.Length;
            res.OutputStream.Write(body);
            res.Close();
        }
        catch { }
    }

    // ---- helpers shared with the app: Globalfunction.GenerateHash / Base64EncodeURL ----
    public static string Hash(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
    public static string Base64Url(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static string FromBase64Url(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4))); }
        catch (FormatException) { return ""; }
    }

    static string S(NameValueCollection f, string k) => f[k]?.Trim() ?? "";
    static long L(NameValueCollection f, string k) => long.TryParse(f[k], out var v) ? v : 0;

    Item? FindItem(long id) => Data.items.Find(i => i.ID == id);
    Category? FindCat(long id) => Data.categories.Find(c => c.ID == id);
    User? Auth(long uid, string h) => Data.users.Find(u => u.id == uid && Hash(u.pass) == h.ToLowerInvariant());
    User? FindUser(string em) => Data.users.Find(u => string.Equals(u.email, em, StringComparison.OrdinalIgnoreCase) || u.mobile == em);

    // the category and all categories under it
    public HashSet<long> Tree(long catid)
    {
        var set = new HashSet<long> { catid };
        for (bool grew = true; grew;)
        {
            grew = false;
            foreach (var c in Data.categories) if (set.Contains(c.fatherid) && set.Add(c.ID)) grew = true;
        }
        return set;
    }

    // the item query behind itemlist and the top lists; catid 0 = all items
    public List<Item> Query(long catid = 0, string? search = null, long brandid = 0, string? filter = null, bool hasprice = false,
        long minprice = 0, long maxprice = 0, string? sort = null, string? sortdi = null)
    {
        var tree = catid > 0 ? Tree(catid) : null;
        var filterIds = (filter ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(x => long.TryParse(x, out var v) ? v : -1).ToList();
        search = search?.Trim();
        var q = Data.items.Where(i => (tree == null || tree.Contains(i.catid))
            && (string.IsNullOrEmpty(search) || i.Title.Contains(search, StringComparison.OrdinalIgnoreCase))
            && (brandid <= 0 || i.brandid == brandid)
            && filterIds.All(i.filters.Contains)                               // every filter item must match
            && (!hasprice || i.MinPrice() > 0)
            && (minprice <= 0 && maxprice <= 0 || i.MinPrice() > 0 && (minprice <= 0 || i.MinPrice() >= minprice)
                && (maxprice <= 0 || i.MinPrice() <= maxprice)));
        bool asc = sortdi == "asc";
        q = sort switch
        {
            "visit" => asc ? q.OrderBy(i => i.visit) : q.OrderByDescending(i => i.visit),
            "price" => q.OrderBy(i => i.MinPrice() == 0).ThenBy(i => sortdi == "desc" ? -i.MinPrice() : i.MinPrice()),
            "discount" => asc ? q.OrderBy(i => i.Discount()) : q.OrderByDescending(i => i.Discount()),
            _ => q
        };
        return q.ToList();
    }

    static object ItemOut(Item i) => new
    {
        i.ID, i.Title, i.Title2, offercount = (short)i.OfferCount(), minprice = i.MinPrice(),
        maxprice = i.OfferCount() > 0 ? i.MaxPrice() : i.offers.Select(o => o.price).DefaultIfEmpty(0).Max(),   // none priced: the last price
        i.pprice, i.imgurl, Thumblist = i.thumbs
    };

    static object CatOut(Category c, string findstr = "") => new { c.ID, c.title, c.islast, c.fatherid, findstr };

    object OfferOut(Item i, Offer o)
    {
        var s = Data.shops.Find(x => x.shopid == o.shopid) ?? new Shop { shopid = o.shopid };
        return new
        {
            o.id, o.shopid, s.shoptitle, itemtitle = o.itemtitle ?? i.Title, s.shoplocation, buyurl = o.buyurl ?? "/Shop/Go/" + o.id,
            o.garanty, s.shopdesc, s.shoplogo, o.isspecial, o.islock, o.price, o.specialprice, s.tell, s.notshopsite, o.notvalidprice, o.pprice
        };
    }

    static List<T> Page<T>(IEnumerable<T> list, long page, long per) => per <= 0 ? list.ToList() : list.Skip((int)(page * per)).Take((int)per).ToList();

    // answer of wservice/<name>.ashx: string = plain text, other = JSON, null = 404
    object? Ashx(string name, NameValueCollection f, string baseUrl)
    {
        string act = S(f, "action");
        long catid = L(f, "catid"), uid = L(f, "uid");
        Item? item;
        switch (name)
        {
            case "maininit":
                return Data.addresses.Where(a => a.mainaddress != baseUrl)
                    .Select(a => new Address { mainaddress = a.mainaddress, starttime = a.starttime, endtime = a.endtime })
                    .Append(new Address { mainaddress = baseUrl, starttime = DateTime.Today, endtime = DateTime.Today.AddYears(1), settodefault = true })
                    .ToList();

            case "toplist":
                return Data.tops.Select(t => new
                {
                    t.maintitle, t.sort, t.sortmod, t.catid, t.filter, t.brandid, t.onlyhasprice, t.selectstr, t.searchstr, t.minprice, t.maxprice,
                    itemlist = Query(t.catid, t.searchstr, t.brandid, t.filter, t.onlyhasprice, t.minprice, t.maxprice, t.sort, t.sortmod)
                        .Take(10).Select(ItemOut).ToList()
                }).ToList();

            case "adlist":
                return Data.ads.Where(a => a.zoneid == L(f, "zoneid")).Select(a => new { a.imgurl, a.link }).ToList();

            case "catlist":
                switch (act)
                {
                    case "pricelimit":
                        var priced = Query(catid, hasprice: true);
                        return new
                        {
                            maxprice = priced.Select(i => i.MaxPrice()).DefaultIfEmpty(0).Max(),
                            minprice = priced.Select(i => i.MinPrice()).DefaultIfEmpty(0).Min()
                        };
                    case "itemcat":
                        var breadcrumb = new List<object>();
                        item = FindItem(L(f, "itemid"));
                        for (var c = item == null ? null : FindCat(item.catid); c != null; c = c.fatherid == c.ID ? null : FindCat(c.fatherid))
                            breadcrumb.Add(CatOut(c));
                        return breadcrumb;
                    case "selectcat":
                        var cat = FindCat(catid);
                        return cat == null ? "null" : CatOut(cat);
                    case "":
                        string search = S(f, "searchstr");
                        if (search == "")
                            return Data.categories.Where(c => c.fatherid == catid).Select(c => CatOut(c)).ToList();
                        var tree = catid > 0 ? Tree(catid) : null;
                        return Data.categories.Where(c => c.islast && (tree == null || tree.Contains(c.ID))
                                && Data.items.Any(i => i.catid == c.ID && i.Title.Contains(search, StringComparison.OrdinalIgnoreCase)))
                            .Select(c => CatOut(c, search)).ToList();
                }
                return null;

            case "itemlist":
                switch (act)
                {
                    case "lastseen":
                        string did = S(f, "did");
                        long total = L(f, "total");
                        var seen = Data.seen.Where(s => uid > 0 ? s.uid == uid : did != "" && s.did == did).Select(s => s.itemid).Reverse().Distinct();
                        return seen.Take(total > 0 ? (int)total : 10).Select(FindItem).OfType<Item>().Select(ItemOut).ToList();
                    case "similar":
                        item = FindItem(L(f, "itemid"));
                        return Data.items.Where(i => item != null && i.catid == item.catid && i.ID != item.ID)
                            .OrderByDescending(i => i.visit).Select(ItemOut).ToList();
                    case "userprice":
                        var user = Data.users.Find(u => u.id == uid);
                        return (user?.watches ?? new()).Select(FindItem).OfType<Item>().Select(ItemOut).ToList();
                    case "":
                        long page = Math.Max(1, L(f, "page")), per = L(f, "Itemperpage");
                        var list = Query(catid, S(f, "search"), L(f, "brandid"), S(f, "filter"), S(f, "hsaprice") == "1",
                            L(f, "minprice"), L(f, "maxprice"), S(f, "sort"), S(f, "sortdi"));
                        return Page(list, page - 1, per > 0 ? per : 10).Select(ItemOut).ToList();
                }
                return null;

            case "itemdetail":
                item = FindItem(L(f, "id"));
                if (item == null) return "null";
                item.visit++;
                Data.seen.Add(new Seen { uid = uid, did = S(f, "did"), itemid = item.ID, time = DateTime.Now });
                return ItemOut(item);

            case "shopproduct":
                item = FindItem(L(f, "id"));
                return item == null ? new List<object>() : item.offers.Select(o => OfferOut(item, o)).ToList();

            case "itemproperties":
                return (FindItem(L(f, "id"))?.props ?? new()).SelectMany(g =>
                        g.atts.Select(a => new { grouptitle = "", atttitle = a[0], val = a.Length > 1 ? a[1] : "" })
                            .Prepend(new { grouptitle = g.grouptitle, atttitle = "", val = "" }))
                    .ToList();

            case "itemnews":
                return FindItem(L(f, "id"))?.news ?? new();

            case "niazmandiha":
                return FindItem(L(f, "itemid"))?.niaz ?? new();

            case "brandlist":
                var btree = catid > 0 ? Tree(catid) : null;
                var bids = Data.items.Where(i => btree == null || btree.Contains(i.catid)).Select(i => i.brandid).ToHashSet();
                return Data.brands.Where(b => bids.Contains(b.ID)).ToList();

            case "filterlist":
                var ftree = Tree(catid);
                return Data.filteratts.Where(a => catid <= 0 || ftree.Contains(a.catid) || Tree(a.catid).Contains(catid))
                    .Select(a => new { a.Atttitle, a.Filteritems }).ToList();

            case "itemcomments":
                if (act == "newcomment")
                {
                    var user = Auth(uid, S(f, "phash"));
                    item = FindItem(L(f, "itemid"));
                    string text = S(f, "commentbody");
                    if (user == null) return "خطا: کاربر یا رمز عبور معتبر نیست";
                    if (item == null) return "خطا: کالا پیدا نشد";
                    if (text == "") return "خطا: متن نظر خالی است";
                    item.comments.Add(new Comment { intime = DateTime.Now, commenttext = text, comentusername = user.fullname, uid = user.id });
                    return "ok";
                }
                if (act != "") return null;
                var coms = (FindItem(L(f, "id"))?.comments ?? new()).OrderByDescending(c => c.intime)
                    .Select(c => new { c.intime, c.commenttext, c.comentusername });
                return Page(coms, L(f, "pnum"), L(f, "totalitem"));

            case "users":
                return Users(act, f);

            case "lottoryws":
                var lot = Data.lotteries.Find(l => l.isactive);
                if (act == "")
                    return lot == null ? "" : (object)new { lot.id, lot.title, lot.description, lot.starttime, lot.endtime, lot.gift, lot.banner, lot.isactive };
                if (act != "submit") return null;
                if (Auth(uid, S(f, "pass")) == null) return "خطا: کاربر یا رمز عبور معتبر نیست";
                if (lot == null || lot.id != L(f, "lottryid")) return "خطا: قرعه کشی فعال پیدا نشد";
                if (lot.entries.Contains(uid)) return "exist";
                lot.entries.Add(uid);
                return "ok";

            case "appmsgws":   // a relative page address of the message is served by this server
                if (Data.appmsg == null) return "";
                return new AppMsg { id = Data.appmsg.id, title = Data.appmsg.title, isquestion = Data.appmsg.isquestion, message = Data.appmsg.message,
                    urladdress = Data.appmsg.urladdress.StartsWith("http") ? Data.appmsg.urladdress : baseUrl + Data.appmsg.urladdress,
                    okactionurl = Data.appmsg.okactionurl, cancelaction = Data.appmsg.cancelaction };

            case "apppush":
                if (act != "insertupdate") return null;
                string deviceid = S(f, "did");
                var d = Data.devices.Find(x => x.did == deviceid);
                if (d == null) Data.devices.Add(d = new PushDevice { did = deviceid });
                d.uid = uid; d.tags = S(f, "tags"); d.instanceid = S(f, "Instanceid"); d.devicename = S(f, "devicename");
                d.isopenbyuser = S(f, "isopenbyuser"); d.appv = S(f, "appv"); d.time = DateTime.Now;
                return string.IsNullOrEmpty(Data.pushaction) ? "ok" : Data.pushaction;

            case "shopreports":
                Data.reports.Add(new Report { exitemid = L(f, "exitemid"), comment = S(f, "comment"), intime = DateTime.Now });
                return "ok";
        }
        return null;
    }

    object? Users(string act, NameValueCollection f)
    {
        long uid = L(f, "uid");
        switch (act)
        {
            case "sendconfirmcode":
            case "confirmcode":
            case "registeremailmobile":
                string em = FromBase64Url(S(f, "emailmobile")).Trim();
                bool mobile = S(f, "ismobile") == "1";
                if (em == "") return "ایمیل یا شماره موبایل وارد نشده است";
                if (FindUser(em) != null) return "این " + (mobile ? "شماره موبایل" : "ایمیل") + " قبلا ثبت نام شده است";
                if (act == "sendconfirmcode")
                {
                    string code = Random.Shared.Next(10000, 100000).ToString();
                    Data.pendingcodes[em] = code;
                    Console.WriteLine($"confirm code for {em}: {code}");   // stands in for the SMS / mail
                    return "ok";
                }
                if (!Data.pendingcodes.TryGetValue(em, out var pending) || pending != S(f, "confirmcode"))
                    return "کد تایید وارد شده صحیح نیست";
                if (act == "confirmcode") return "ok";
                string fullname = S(f, "fullname"), pass = f["pass"] ?? "";
                if (fullname == "" || pass == "") return "نام و رمز عبور را وارد کنید";
                Data.users.Add(new User
                {
                    id = Data.users.Select(u => u.id).DefaultIfEmpty(0).Max() + 1, fullname = fullname,
                    mobile = mobile ? em : null, email = mobile ? null : em, pass = Hash(pass)
                });
                Data.pendingcodes.Remove(em);
                return "ok";

            case "login":
                var u = FindUser(S(f, "emailmobile"));
                if (u == null || u.pass != S(f, "pass").ToLowerInvariant())
                    return new { id = 0L, fullname = "", mobile = "", email = "", pass = "" };
                return new { u.id, u.fullname, mobile = u.mobile ?? "", email = u.email ?? "", u.pass };

            case "addtolist":
            case "checkitemuser":
                var user = Auth(uid, S(f, "pass"));
                long itemid = L(f, "itemid");
                if (user == null) return "خطا: کاربر یا رمز عبور معتبر نیست";
                if (act == "checkitemuser") return user.watches.Contains(itemid) ? "yes" : "no";
                if (FindItem(itemid) == null) return "خطا: کالا پیدا نشد";
                if (!user.watches.Remove(itemid)) user.watches.Add(itemid);
                return "ok";
        }
        return null;
    }

    // chartshow.aspx?id=N: the item's price history as an HTML page with an inline SVG line and a table
    string? Chart(long id)
    {
        var it = FindItem(id);
        if (it == null) return null;
        var pts = it.history.ToList();
        if (pts.Count == 0 && it.MinPrice() > 0) pts.Add(new("امروز", it.MinPrice()));
        var sb = new StringBuilder("<!DOCTYPE html><html dir=\"rtl\" lang=\"fa\"><head><meta charset=\"utf-8\">"
            + "<meta name=\"viewport\" content=\"width=device-width\"><title>نمودار قیمت</title></head><body style=\"font-family:sans-serif\">");
        sb.Append($"<h3>{WebUtility.HtmlEncode(it.Title)}</h3>");
        if (pts.Count == 0) sb.Append("<p>سابقه قیمتی برای این کالا ثبت نشده است</p>");
        else
        {
            long max = pts.Max(p => p.Value), min = pts.Min(p => p.Value);
            double span = Math.Max(1, max - min);
            var xy = pts.Select((p, k) => $"{20 + k * 260 / Math.Max(1, pts.Count - 1)},{(int)(130 - (p.Value - min) / span * 100)}");
            sb.Append("<svg width=\"300\" height=\"150\" viewBox=\"0 0 300 150\"><polyline fill=\"none\" stroke=\"#e53935\" stroke-width=\"2\" points=\"")
              .Append(string.Join(" ", xy)).Append("\"/></svg><table border=\"1\" cellpadding=\"4\"><tr><th>تاریخ</th><th>کمترین قیمت (تومان)</th></tr>");
            foreach (var p in pts)
                sb.Append($"<tr><td>{WebUtility.HtmlEncode(p.Key)}</td><td>{(p.Value / 10).ToString("N0", CultureInfo.InvariantCulture)}</td></tr>");
            sb.Append("</table>");
        }
        return sb.Append("</body></html>").ToString();
    }
}
