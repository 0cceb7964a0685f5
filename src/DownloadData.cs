/*
 * Handles the app's traffic with its web service and its local file cache. Nearly every request
 * method builds a form of fields, posts it with WebClient to a path under
 * globalvar.mainsiteaddress, decodes the UTF-8 reply, and either returns the text or parses it as
 * JSON with Newtonsoft. The fields usually identify the device id, the logged-in user id and the
 * app version. Addresschk may replace globalvar.mainsiteaddress, so it decides which host the
 * later request methods reach. Analytics helpers wrap the Google Analytics plugin and swallow its
 * failures, and image helpers keep a disk cache keyed by a hash of each URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace brasaren
{
    /// <summary>
    /// Static members only, with no fields of its own. Shared state lives in globalvar (host
    /// address, paths, app version) and in the app's shared preferences.
    /// </summary>
    public class DownloadData
    {
        /// <summary>
        /// Picks the service host by posting to each candidate address in turn until one answers
        /// usefully. It is async void, so callers cannot await it. globalvar.mainsiteaddress
        /// changes only when a reply names a new default, and that may happen after the caller has
        /// moved on.
        /// </summary>
        public async static void Addresschk(Context context)
        {


            // The same form goes to every candidate address. Only the host in the URL differs
            // between attempts.
            System.Collections.Specialized.NameValueCollection pram = new System.Collections.Specialized.NameValueCollection();
            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            // A uid of 0 stands for a device with no logged-in user. Every request method below
            // that reads currentuser uses the same rule.
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            pram.Add("uid", uid.ToString());
            pram.Add("did", id);
            pram.Add("appv", globalvar.appv);


            List<tblwebsiteaddress> tbladdress = new List<tblwebsiteaddress>();
            // The "extraaddress" entry in these private preferences holds the last address list
            // the server sent. On a later run that list is tried before the built-in one.
            Android.Content.ISharedPreferences sharedmemory = context.GetSharedPreferences("Norrario", Android.Content.FileCreationMode.Private);
            // GetString returns the "" default when nothing has been saved yet, which skips the
            // parse below.
            string strextraaddress = sharedmemory.GetString("extraaddress", "");
            if (strextraaddress != null && strextraaddress != "")
            {
                try
                {
                    // A stored value that is not valid JSON throws here and is ignored. tbladdress
                    // then stays the empty list created above, so the fallback list is used.
                    tbladdress = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblwebsiteaddress>>(strextraaddress);
                }
                catch { }
            }
            // With no usable stored list, five fixed entries are built. They are tried in the
            // order they are added.
            if(tbladdress == null || tbladdress.Count ==0)
            {
                tblwebsiteaddress tblweb = new tblwebsiteaddress();
                // Each fallback entry is valid from now for one year. settodefault is false, so
                // these entries are never adopted from this list, only contacted.
                tblweb.starttime = DateTime.Now;
                tblweb.endtime = DateTime.Now.AddYears(1);
                tblweb.settodefault = false;
                tblweb.mainaddress = "https://pricehub.example/";
                tbladdress.Add(tblweb);


                tblweb = new tblwebsiteaddress();
                tblweb.starttime = DateTime.Now;
                tblweb.endtime = DateTime.Now.AddYears(1);
                tblweb.settodefault = false;
                tblweb.mainaddress = "https://pricehub-mirror.example/";
                tbladdress.Add(tblweb);

                tblweb = new tblwebsiteaddress();
                tblweb.starttime = DateTime.Now;
                tblweb.endtime = DateTime.Now.AddYears(1);
                tblweb.settodefault = false;
                tblweb.mainaddress = "https://pricehub-mirror.example/";
                tbladdress.Add(tblweb);

                tblweb = new tblwebsiteaddress();
                tblweb.starttime = DateTime.Now;
                tblweb.endtime = DateTime.Now.AddYears(1);
                tblweb.settodefault = false;
                tblweb.mainaddress = "https://pricehub-alt.example/";
                tbladdress.Add(tblweb);

                tblweb = new tblwebsiteaddress();
                tblweb.starttime = DateTime.Now;
                tblweb.endtime = DateTime.Now.AddYears(1);
                tblweb.settodefault = false;
                tblweb.mainaddress = "https://pricehub-alt.example/";
                tbladdress.Add(tblweb);
            }



            // Stops early on the "okok" reply or when a server-sent entry is adopted. A failed
            // request or an unparsable reply moves on to the next address, and if every address
            // fails the host stays as it was.
            for (int i=0;i< tbladdress.Count;i++)
            {

                try
                {
                    // The service path is appended with no separator, so each mainaddress has to
                    // end with a slash for the URL to be well formed.
                    string url = tbladdress[i].mainaddress + "wservice/maininit.ashx";




                    {
                        using (WebClient webClient = new WebClient())
                        {
                            webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                            string responseBody = "";
                            // UploadValuesTaskAsync posts the form as URL-encoded fields. A
                            // network error or non-success status throws a WebException, which the
                            // empty catch below turns into "try the next address".
                            var responseBytes = await webClient.UploadValuesTaskAsync(url, "POST", pram);
                            responseBody = new UTF8Encoding().GetString(responseBytes);
                            // "okok" ends the search without touching globalvar.mainsiteaddress.
                            // The current host is kept, not the one that answered.
                            if (responseBody != null && responseBody == "okok")
                            {
                                break;
                            }
                            else if (responseBody != null && responseBody != "")
                            {
                                // Any other non-empty reply is read as a JSON list of addresses. A
                                // parse error falls into the catch and the loop continues with the
                                // next candidate.
                                List<tblwebsiteaddress> tblnewaddress = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblwebsiteaddress>>(responseBody);
                                foreach(tblwebsiteaddress tblwebs in tblnewaddress)
                                {
                                    // The first entry with settodefault set and an address longer
                                    // than five characters wins. For example, if the first
                                    // fallback host returns three entries and only the second has
                                    // settodefault true, that second address becomes the main site
                                    // and the loop ends.
                                    if(tblwebs.mainaddress != null && tblwebs.mainaddress.Length > 5 && tblwebs.settodefault)
                                    {
                                        globalvar.mainsiteaddress = tblwebs.mainaddress;
                                        // The reply is written back only when it differs from what
                                        // was stored, so an unchanged list costs no preference
                                        // write.
                                        if (strextraaddress != responseBody)
                                        {
                                            sharedmemory.Edit().PutString("extraaddress", responseBody).Commit();
                                        }
                                        // Returns from the whole method, not just the foreach.
                                        // Later candidate addresses are never contacted once a
                                        // default has been adopted.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }


        }










        /// <summary>
        /// Fills in the plugin's tracking configuration and calls InitTracker. Each public send
        /// helper below calls it before every send, so no separate setup step is needed.
        /// </summary>
        private static void initanalythicTracker(Context context)
        {
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.TrackingId = "UA-XXXXXXXXX-X";
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppId = "YOUR_APP_ID";
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppName = "norrario";
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppVersion = globalvar.appv;
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.InitTracker();
        }
        /// <summary>
        /// Reports a screen view under pagename. Any exception, including one from setup, is
        /// swallowed so analytics can never interrupt the caller.
        /// </summary>
        public static void submitgoogleanalythicview(string pagename, Context context)
        {
            try {
                initanalythicTracker(context);
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView(pagename);

            }catch { }
        }
        /// <summary>
        /// Wraps the message in a new Exception only to carry it. isfetal is passed as the plugin's
        /// fatal flag, and failures are swallowed.
        /// </summary>
        public static void submitgoogleanalythicerror(string errorms, bool isfetal, Context context)
        {
            try
            {
                initanalythicTracker(context);
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendException(new Exception(errorms), isfetal);

            }
            catch { }
        }
        /// <summary>
        /// Sends a category/action event pair, swallowing any failure like the other send helpers.
        /// </summary>
        public static void submitgoogleanalythicevent(string category,string action, Context context)
        {
            try
            {
                initanalythicTracker(context);
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent(category, action);

            }
            catch { }
        }
























        /// <summary>
        /// Registers the device for push messages. It subscribes to fixed topics, then posts the
        /// device's identity, push token and topic list to apppush.ashx. It returns the raw reply,
        /// or "error" if any step throws, so a caller cannot tell that case from a server that
        /// literally answers "error".
        /// </summary>
        public static async Task<string> updatepushststus(Context context, string msgkey,bool isopenbyuser)
        {
            try { 


            var myParams = new System.Collections.Specialized.NameValueCollection();

            string lsttagstr = "";

            // The topic list is fixed here and also published through firebaseanalythiccls.lsttag
            // for other code to read.
            List<string> lsttags = new List<string>();
            lsttags.Add("android");
            lsttags.Add("playstore");
            firebaseanalythiccls.lsttag = lsttags;
            if (lsttags != null && lsttags.Count > 0)
            {
                foreach (string tagitem in lsttags)
                {
                    Firebase.Messaging.FirebaseMessaging.Instance.SubscribeToTopic(tagitem);
                    // Builds the tags field by appending '#' after every topic. The two topics
                    // above give "android#playstore#", with a trailing '#'.
                    lsttagstr = lsttagstr + tagitem + "#";
                }
            }


            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            // An empty msgkey leaves the field out entirely. Otherwise the key is sent
            // AES-encrypted through Globalfunction.EncryptAes, never in plain text.
            if (msgkey != "")
            {
                myParams.Add("msgkey", Globalfunction.EncryptAes(msgkey, "YOUR_MSG_KEY"));
            }
            myParams.Add("appv", globalvar.appv);
            myParams.Add("tags", lsttagstr);
            myParams.Add("Instanceid", Firebase.Iid.FirebaseInstanceId.Instance.Token);
            // Manufacturer and model are joined by one space to form the device name.
            myParams.Add("devicename", Build.Manufacturer + " " + Build.Model);
            // bool.ToString yields "True" or "False", so that is the exact text the server
            // receives.
            myParams.Add("isopenbyuser", isopenbyuser.ToString());
            myParams.Add("action", "insertupdate");
                // Logs the same identity values as an analytics event before the post. The event
                // is therefore sent even if the request that follows fails.
                DownloadData.submitgoogleanalythicevent("updatepush", "tags: " + lsttagstr + ",uid:" + uid.ToString() + ",did:" + id + ",Instanceid: " + Firebase.Iid.FirebaseInstanceId.Instance.Token + ",devicename:" + Build.Manufacturer + " " + Build.Model, context);

                string getpushlink = globalvar.mainsiteaddress + "wservice/apppush.ashx";




                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                        string responseBody = "";
                        var responseBytes = await webClient.UploadValuesTaskAsync(getpushlink, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                        return responseBody;
                    }
                }


            }
            catch (Exception)
            {
                return "error";
            }
        }


        /// <summary>
        /// Submits an entry for the lottery with the given id. Unlike most calls here it also sends
        /// the stored user password, which is empty for anonymous devices. It returns the raw
        /// reply, and network errors propagate to the caller.
        /// </summary>
        public static async Task<string> submitlottry(Context context,long lottryid)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            string pass = "";
            if (currentuser != null)
            {
                uid = currentuser.id;
                pass = currentuser.pass;
            }
            myParams.Add("uid", uid.ToString());
            myParams.Add("pass", pass);
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            myParams.Add("lottryid",lottryid.ToString());
            myParams.Add("action", "submit");


            string getlottrylink = globalvar.mainsiteaddress + "wservice/lottoryws.ashx";




            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getlottrylink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    // GetString always returns a string, so in practice the reply text is
                    // returned, possibly empty.
                    if (responseBody != null)
                    {
                        return responseBody;
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Fetches the current lottery as a tbllottry. It posts to the same endpoint as
        /// submitlottry but sends no action field and no user id, only the app version and device
        /// id.
        /// </summary>
        public static async Task<tbllottry> lottry(Context context)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            myParams.Add("appv", globalvar.appv);
            myParams.Add("did", id);
            string getlottrylink = globalvar.mainsiteaddress + "wservice/lottoryws.ashx";





            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getlottrylink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    if(responseBody != null)
                    {
                        // A reply of JSON null deserializes to null. Non-JSON text throws to the
                        // caller, because this method has no catch.
                        tbllottry lottry= Newtonsoft.Json.JsonConvert.DeserializeObject<tbllottry>(responseBody);
                        return lottry;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Fetches a single tblappmsg for this device and user. Exceptions from the request or the
        /// parse reach the caller.
        /// </summary>
        public static async Task<tblappmsg> Appmsg(Context context)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);

            string getmsglink = globalvar.mainsiteaddress + "wservice/appmsgws.ashx";


            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getmsglink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    if(responseBody != null)
                    {
                        tblappmsg msglist = Newtonsoft.Json.JsonConvert.DeserializeObject<tblappmsg>(responseBody);
                        return msglist;
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Loads a category list. catid is sent only when positive and searchstr only when
        /// non-empty. With the defaults, only the three identity fields are posted.
        /// </summary>
        public static async Task<List<tblCategory>> SelectAllCategory(Context context,long catid = 0,string searchstr="") {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            if (catid > 0)
            {
                myParams.Add("catid", catid.ToString());
            }
            if (!string.IsNullOrEmpty(searchstr))
            {
                myParams.Add("searchstr", searchstr);
            }
            

            string getcatlink = globalvar.mainsiteaddress + "wservice/catlist.ashx";


            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getcatlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblCategory> catlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblCategory>>(responseBody);
                    return catlist;
                }
            }
        }


        /// <summary>
        /// Loads one category with action "selectcat". Unlike SelectAllCategory it always sends
        /// catid, even the default 0.
        /// </summary>
        public static async Task<tblCategory> SelectCategory(Context context, long catid = 0)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            myParams.Add("action", "selectcat");
            myParams.Add("catid", catid.ToString());
            string getcatlink = globalvar.mainsiteaddress + "wservice/catlist.ashx";


            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getcatlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    tblCategory catlist = Newtonsoft.Json.JsonConvert.DeserializeObject<tblCategory>(responseBody);
                    return catlist;
                }
            }
        }


        /// <summary>
        /// Asks catlist.ashx for a category's price limits. No device or user fields are sent, and
        /// no Context is needed.
        /// </summary>
        public static async Task<tblpricelimit> Pricelimit(long catid = 0)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            
            myParams.Add("catid", catid.ToString());
            myParams.Add("action", "pricelimit");

            string getcatlink = globalvar.mainsiteaddress + "wservice/catlist.ashx";




            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getcatlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    tblpricelimit catlist = Newtonsoft.Json.JsonConvert.DeserializeObject<tblpricelimit>(responseBody);
                    return catlist;
                }
            }
        }








        /// <summary>
        /// Loads one page of items with optional sort, filter and price constraints. Each optional
        /// argument becomes a form field only when it differs from its default, except selectstr,
        /// which is always sent. The JSON reply is parsed only after the WebClient has been
        /// disposed.
        /// </summary>
        public static async Task<List<tblItem>> SelectAllItem(Context context, short pagenum,short itemperpage,string sort="",string sortdirection="",long catid=0,string filterstr="",long brandid=0,string searchstr="",bool onlyhasprice=false,long minprice=0,long maxprice=0,string selectstr="")
        {

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            string responseBody = "";


            var myParams = new System.Collections.Specialized.NameValueCollection();
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            // pagenum comes in zero-based and is sent one-based. Page 0 becomes 1 and the field is
            // left out. Page 2 becomes 3 and is sent as page=3. At the short maximum the increment
            // wraps to a negative value in unchecked code, which also leaves the field out.
            pagenum++;
            if (pagenum > 1)
            {
                myParams.Add("page", pagenum.ToString());
            }
            // A zero or negative itemperpage leaves the page size to the server.
            if (itemperpage > 0)
            {
                myParams.Add("Itemperpage", itemperpage.ToString());
            }
            if (!string.IsNullOrEmpty(sort))
            {
                myParams.Add("sort", sort);
            }
            if (!string.IsNullOrEmpty(sortdirection))
            {
                // The direction goes out under the key "sortdi", not "sortdirection".
                myParams.Add("sortdi", sortdirection);
            }
            if (catid > 0)
            {
                myParams.Add("catid", catid.ToString());
            }
            if (!string.IsNullOrEmpty(filterstr))
            {
                myParams.Add("filter", filterstr);
            }
            if (brandid > 0)
            {
                myParams.Add("brandid", brandid.ToString());
            }
            if (!string.IsNullOrEmpty(searchstr))
            {
                myParams.Add("search", searchstr);
            }
            if(onlyhasprice)
            {
                // Only a true onlyhasprice sends the "hsaprice" flag, as "1". False sends nothing.
                myParams.Add("hsaprice", "1");
            }
            // Price bounds count only when positive, so 0 means "no bound" on either side.
            if (minprice>0)
            {
                myParams.Add("minprice", minprice.ToString());
            }
            if (maxprice > 0)
            {
                myParams.Add("maxprice", maxprice.ToString());
            }
            myParams.Add("selectstr", selectstr);

            string getitemlink = globalvar.mainsiteaddress + "wservice/itemlist.ashx";



            
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                }
            }


            List<tblItem> catlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblItem>>(responseBody);
            return catlist;
        }





        /// <summary>
        /// Loads the last items seen by the user and device given by the caller, with action
        /// "lastseen". It reads no Context, so the caller must supply uid and deviceid. totalitem
        /// defaults to 10.
        /// </summary>
        public static async Task<List<tblItem>> SelectLastseenUserItem(long uid,string deviceid, short totalitem = 10)
        {


            string responseBody = "";
            var myParams = new System.Collections.Specialized.NameValueCollection();
            string url = globalvar.mainsiteaddress + "wservice/itemlist.ashx";
            myParams.Add("action", "lastseen");
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", deviceid);
            myParams.Add("total", totalitem.ToString());

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    var responseBytes = await webClient.UploadValuesTaskAsync(url, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                }
            }

            List<tblItem> lstitem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblItem>>(responseBody);
            return lstitem;
        }



        
        /// <summary>
        /// Lists the categories an item belongs to, with action "itemcat" on the category endpoint.
        /// </summary>
        public static async Task<List<tblCategory>> selectallitemcat(long itemid)
        {


            string responseBody = "";
            var myParams = new System.Collections.Specialized.NameValueCollection();
            string url = globalvar.mainsiteaddress + "wservice/catlist.ashx";
            myParams.Add("action", "itemcat");
            myParams.Add("itemid", itemid.ToString());
            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    var responseBytes = await webClient.UploadValuesTaskAsync(url, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                }
            }

            List<tblCategory> lstitem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblCategory>>(responseBody);
            return lstitem;

        }




        /// <summary>
        /// Lists items tied to the given user, with action "userprice". Only the uid is sent, with
        /// no password or device id.
        /// </summary>
        public static async Task<List<tblItem>> Selectuserpricelist(long uid)
        {


            string responseBody = "";
            var myParams = new System.Collections.Specialized.NameValueCollection();
            string url = globalvar.mainsiteaddress + "wservice/itemlist.ashx";
            myParams.Add("action", "userprice");
            myParams.Add("uid", uid.ToString());


            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    var responseBytes = await webClient.UploadValuesTaskAsync(url, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                }
            }

            List<tblItem> lstitem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblItem>>(responseBody);
            return lstitem;

        }




        /// <summary>
        /// Lists brands, optionally limited to one category. With catid 0 the form is posted with
        /// no fields at all.
        /// </summary>
        public static async Task<List<tblBrand>> SelectAllBrand(long catid = 0)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();
            if (catid > 0)
            {
                myParams.Add("catid", catid.ToString());
            }

            string getbrandlink = globalvar.mainsiteaddress + "wservice/brandlist.ashx";




            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getbrandlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblBrand> catlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblBrand>>(responseBody);
                    return catlist;
                }
            }
        }




        /// <summary>
        /// Lists filter attributes, optionally for one category. It follows the same rule as
        /// SelectAllBrand: catid is sent only when positive.
        /// </summary>
        public static async Task<List<tblfilteratt>> SelectAllFilteratt(long catid = 0)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();
            if (catid > 0)
            {
                myParams.Add("catid", catid.ToString());
            }

            string getbrandlink = globalvar.mainsiteaddress + "wservice/filterlist.ashx";




            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getbrandlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblfilteratt> catlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblfilteratt>>(responseBody);
                    return catlist;
                }
            }
        }


        /// <summary>
        /// Loads one item's details. The item id goes under the key "id", alongside the user,
        /// device and app version fields.
        /// </summary>
        public static async Task<tblItem> SelectItem(long itemid, Context context)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }

            myParams.Add("id", itemid.ToString());
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            string getitemlink = globalvar.mainsiteaddress + "wservice/itemdetail.ashx";


            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    tblItem item = Newtonsoft.Json.JsonConvert.DeserializeObject<tblItem>(responseBody);
                    return item;
                }
            }
        }


        /// <summary>
        /// Lists shop offers for an item, with the item id sent as "id".
        /// </summary>
        public static async Task<List<tblshopproduct>> SelectAllItemShop(long itemid)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("id", itemid.ToString());
            string getitemlink = globalvar.mainsiteaddress + "wservice/shopproduct.ashx";


            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblshopproduct> itemshoplist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblshopproduct>>(responseBody);
                    return itemshoplist;
                }
            }
        }



        /// <summary>
        /// Posts the item id as "itemid" to niazmandiha.ashx and returns the parsed list.
        /// </summary>
        public static async Task<List<tblniazimportant>> SelectAllniazitem(long itemid)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("itemid", itemid.ToString());
            string getitemlink = globalvar.mainsiteaddress + "wservice/niazmandiha.ashx";



            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblniazimportant> items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblniazimportant>>(responseBody);
                    return items;
                }
            }
        }


        /// <summary>
        /// Lists items similar to the given item, with action "similar" on the item list endpoint.
        /// </summary>
        public static async Task<List<tblItem>> SelectAllsimilaritem(long itemid)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("itemid", itemid.ToString());
            myParams.Add("action", "similar");
            string getitemlink = globalvar.mainsiteaddress + "wservice/itemlist.ashx";




            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblItem> items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblItem>>(responseBody);
                    return items;
                }
            }
        }







        /// <summary>
        /// Lists an item's properties, with the item id sent as "id".
        /// </summary>
        public static async Task<List<tblitemproperties>> SelectAllItemProperties(long itemid)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("id", itemid.ToString());
            string getitemlink = globalvar.mainsiteaddress + "wservice/itemproperties.ashx";


            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblitemproperties> items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblitemproperties>>(responseBody);
                    return items;
                }
            }
        }

        /// <summary>
        /// Lists news entries for an item from itemnews.ashx.
        /// </summary>
        public static async Task<List<tbloutnews>> selectallitemoutnews(long itemid)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("id", itemid.ToString());
            string getnewslink = globalvar.mainsiteaddress + "wservice/itemnews.ashx";



            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getnewslink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tbloutnews> items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tbloutnews>>(responseBody);
                    return items;
                }
            }
        }


        /// <summary>
        /// Loads an item's comments. totalitem and pnum are always sent, including their default of
        /// 0. How the server reads those zeros is up to the server.
        /// </summary>
        public static async Task<List<tblcomment>> SelectAllItemComment(long itemid,int totalitem=0,int pnum=0)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("id", itemid.ToString());
            myParams.Add("totalitem", totalitem.ToString());
            myParams.Add("pnum", pnum.ToString());
            string getitemlink = globalvar.mainsiteaddress + "wservice/itemcomments.ashx";



            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getitemlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblcomment> comlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblcomment>>(responseBody);
                    return comlist;
                }
            }
        }

        /// <summary>
        /// Lists ads for the given zone id.
        /// </summary>
        public static async Task<List<tblads>> SelectAllads(long zoneid)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();


            myParams.Add("zoneid", zoneid.ToString());
            string geturl = globalvar.mainsiteaddress + "wservice/adlist.ashx";
           



            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    List<tblads> comlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tblads>>(responseBody);
                    return comlist;
                }
            }
        }


        /// <summary>
        /// Loads the top lists for the device and user. Unlike most loaders in this class, a
        /// network or JSON error here returns null instead of throwing, so callers must check for
        /// null.
        /// </summary>
        public static async Task<List<tbltopitems>> SelectAlltops(Context context)
        {


            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
            tbluser currentuser = globalvar.currentuser(context);
            long uid = 0;
            if (currentuser != null)
            {
                uid = currentuser.id;
            }
            myParams.Add("uid", uid.ToString());
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);

            

            string geturl = globalvar.mainsiteaddress + "wservice/toplist.ashx";





            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    
                    try
                    {
                        var responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                        List<tbltopitems> toplist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tbltopitems>>(responseBody);
                        return toplist;
                    } catch (Exception)
                    {
                        return null;
                    }

                }
            }
        }





        /// <summary>
        /// Adds the item to the user's price-change notification list. Only the exact reply "ok"
        /// counts as success, and any other text returns false. Network errors still throw.
        /// </summary>
        public static async Task<bool> changepricenotification(string email, long uid, string hashpass, long itemid)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();
            myParams.Add("email", email);
            myParams.Add("uid", uid.ToString());
            myParams.Add("pass", hashpass);
            myParams.Add("itemid", itemid.ToString());
            myParams.Add("action", "addtolist");
            string getvlink = globalvar.mainsiteaddress + "wservice/users.ashx";





            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getvlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    if (responseBody == "ok")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Asks whether the user already follows the item. Only the exact reply "yes" gives true.
        /// </summary>
        public static async Task<bool> checkitemuser(string email, long uid, string hashpass, long itemid)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();
            myParams.Add("email", email);
            myParams.Add("uid", uid.ToString());
            myParams.Add("pass", hashpass);
            myParams.Add("itemid", itemid.ToString());
            myParams.Add("action", "checkitemuser");
            string getvlink = globalvar.mainsiteaddress + "wservice/users.ashx";





            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    var responseBytes = await webClient.UploadValuesTaskAsync(getvlink, "POST", myParams);
                    responseBody = new UTF8Encoding().GetString(responseBytes);
                    if (responseBody == "yes")
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Posts a new comment and returns the server's raw reply text. The password hash goes
        /// under the key "phash", not "pass".
        /// </summary>
        public static async Task<string> Newcomment(long itemid,long uid,string uhashpass,string commentbody)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();
            myParams.Add("itemid", itemid.ToString());
            myParams.Add("commentbody", commentbody);
            myParams.Add("uid", uid.ToString());
            myParams.Add("phash", uhashpass);
            myParams.Add("action", "newcomment");
            string getvlink = globalvar.mainsiteaddress + "wservice/itemcomments.ashx";




            

            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    if (myParams.Count > 0)
                    {
                        byte[] responseBytes = await webClient.UploadValuesTaskAsync(getvlink, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }
                    else
                    {
                        byte[] responseBytes = await webClient.DownloadDataTaskAsync(getvlink);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }


                    return responseBody;
                }
            }
        }


        /// <summary>
        /// Sends a report about an external shop item with free-text comment, returning the
        /// server's reply unchanged.
        /// </summary>
        public static async Task<string> Newshopreport(long exitemid, string comment)
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();
            myParams.Add("exitemid", exitemid.ToString());
            myParams.Add("comment", comment);
            string getvlink = globalvar.mainsiteaddress + "wservice/shopreports.ashx";





            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    if (myParams.Count > 0)
                    {
                        byte[] responseBytes = await webClient.UploadValuesTaskAsync(getvlink, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }
                    else
                    {
                        byte[] responseBytes = await webClient.DownloadDataTaskAsync(getvlink);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }


                    return responseBody;
                }
            }
        }



        /// <summary>
        /// First registration step: asks the server to send a confirmation code to an email address
        /// or mobile number. The address is passed through Globalfunction.Base64EncodeURL before
        /// posting. Any exception becomes the string "error".
        /// </summary>
        public static async Task<string> register_sendconfirmcode(Context context, string emailmobile,bool ismobile)
        {
            try
            {
                var myParams = new System.Collections.Specialized.NameValueCollection();

                string id = globalvar.getandroidid(context);

                string base64emailmobile = Globalfunction.Base64EncodeURL(emailmobile);

                myParams.Add("did", id);
                myParams.Add("appv", globalvar.appv);
                myParams.Add("action", "sendconfirmcode");
                myParams.Add("emailmobile", base64emailmobile);
                // ismobile tells the server how to read emailmobile, as "1" for a mobile number
                // and "0" for an email address.
                if (ismobile)
                {
                    myParams.Add("ismobile", "1");
                }
                else
                {
                    myParams.Add("ismobile", "0");
                }
                string geturl = globalvar.mainsiteaddress + "wservice/users.ashx";



                





                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                        string responseBody = "";
                        var responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                        return responseBody;
                    }
                }
            }
            catch
            {
                return "error";
            }
        }



        /// <summary>
        /// Checks a confirmation code for the email or mobile number. It encodes the value the same
        /// way as register_sendconfirmcode, and failures are reported as "error".
        /// </summary>
        public static async Task<string> register_confirmcode(Context context,string confirmcode,bool ismobile, string emailmobile)
        {
            try
            {
                var myParams = new System.Collections.Specialized.NameValueCollection();

                string id = globalvar.getandroidid(context);

                string base64emailmobile = Globalfunction.Base64EncodeURL(emailmobile);

                myParams.Add("did", id);
                myParams.Add("appv", globalvar.appv);
                myParams.Add("action", "confirmcode");
                myParams.Add("emailmobile", base64emailmobile);
                myParams.Add("confirmcode", confirmcode);
                if (ismobile)
                {
                    myParams.Add("ismobile", "1");
                }
                else
                {
                    myParams.Add("ismobile", "0");
                }
                string geturl = globalvar.mainsiteaddress + "wservice/users.ashx";



                





                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                        string responseBody = "";
                        var responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                        return responseBody;
                    }
                }
            }
            catch
            {
                return "error";
            }
        }



        /// <summary>
        /// Creates the account with name and password. It sends the same encoded emailmobile and
        /// the same confirmcode as the confirmation step, and like the other register calls it maps
        /// any exception to "error".
        /// </summary>
        public static async Task<string> register_emailmobile(Context context, string emailmobile, string confirmcode, string fullname, string pass, bool ismobile)
        {
            try
            {
                var myParams = new System.Collections.Specialized.NameValueCollection();

                string id = globalvar.getandroidid(context);

                string base64emailmobile = Globalfunction.Base64EncodeURL(emailmobile);


                myParams.Add("did", id);
                myParams.Add("appv", globalvar.appv);
                myParams.Add("action", "registeremailmobile");
                myParams.Add("emailmobile", base64emailmobile);
                myParams.Add("confirmcode", confirmcode);
                myParams.Add("fullname", fullname);
                myParams.Add("pass", pass);
                if (ismobile)
                {
                    myParams.Add("ismobile", "1");
                }
                else
                {
                    myParams.Add("ismobile", "0");
                }
                string geturl = globalvar.mainsiteaddress + "wservice/users.ashx";



                





                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                        string responseBody = "";
                        var responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                        return responseBody;
                    }
                }
            } 
            catch
            {
                return "error";
            }
        }




        /// <summary>
        /// Registers a user with action "register". Unlike the register_ methods, the email is not
        /// Base64 encoded, moaref is always sent (empty by default), and errors propagate to the
        /// caller.
        /// </summary>
        public static async Task<string> RegisterUser(Context context, string fullname, string email,string pass,string mobile,string moaref="")
        {
            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);
           
            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            myParams.Add("fullname", fullname);
            myParams.Add("email", email);
            myParams.Add("pass", pass);
            myParams.Add("mobile", mobile);  
            myParams.Add("action", "register");
            myParams.Add("moaref", moaref);
            string geturl = globalvar.mainsiteaddress + "wservice/users.ashx";

            


            
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    if (myParams.Count > 0)
                    {
                        byte[] responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }
                    else
                    {
                        byte[] responseBytes = await webClient.DownloadDataTaskAsync(geturl);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }


                    return responseBody;
                }
            }

        }


        /// <summary>
        /// Activates an account by email and confirmation code, returning the server's reply as
        /// text.
        /// </summary>
        public static async Task<string> Activeuser(string email, string confirmcode)
        {
            System.Collections.Specialized.NameValueCollection myParams = new System.Collections.Specialized.NameValueCollection();
            myParams.Add("email", email);
            myParams.Add("confirmcode", confirmcode);
            myParams.Add("action", "activeuser");
            string geturl = globalvar.mainsiteaddress + "wservice/users.ashx";




            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";

                    string responseBody = "";
                    if (myParams.Count > 0)
                    {
                        byte[] responseBytes = await webClient.UploadValuesTaskAsync(geturl, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }
                    else
                    {
                        byte[] responseBytes = await webClient.DownloadDataTaskAsync(geturl);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }


                    return responseBody;
                }
            }
        }



        /// <summary>
        /// Logs in with an email or mobile value and a password. The JSON reply becomes the
        /// tbluser. A reply of JSON null gives null, and non-JSON text makes the Newtonsoft parse
        /// throw to the caller.
        /// </summary>
        public static async Task<tbluser> loginuser(Context context, string emailmobile, string pass)
        {
            string responseBody = "";


            var myParams = new System.Collections.Specialized.NameValueCollection();

            string id = globalvar.getandroidid(context);

            myParams.Add("did", id);
            myParams.Add("appv", globalvar.appv);
            myParams.Add("emailmobile", emailmobile);
            myParams.Add("pass", pass);
            myParams.Add("action", "login");
            string loginlink = globalvar.mainsiteaddress + "wservice/users.ashx";




            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["Accept-Encoding"] = "gzip,deflate";


                    if (myParams.Count > 0)
                    {
                        byte[] responseBytes = await webClient.UploadValuesTaskAsync(loginlink, "POST", myParams);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }
                    else
                    {
                        byte[] responseBytes = await webClient.DownloadDataTaskAsync(loginlink);
                        responseBody = new UTF8Encoding().GetString(responseBytes);
                    }

                    
                    
                }
                
            }
            tbluser user = Newtonsoft.Json.JsonConvert.DeserializeObject<tbluser>(responseBody);
            return user;
            
        }




        /// <summary>
        /// Returns a cached image without any network access, or null if no fresh copy exists. The
        /// file name is the URL hash plus its extension, for example a URL ending in ".jpg" maps to
        /// hash + ".jpg". Only files written in the last seven days count. A width or height of 0
        /// decodes at full size.
        /// </summary>
        public static Bitmap loadimagefromstorage(string url,int reqwidth=0,int reqheight = 0)
        {
            string fh = Globalfunction.GenerateHash(url);
            string filename = string.Format("{0}{1}", fh, Path.GetExtension(url));
            string savepath = Path.Combine(globalvar.imagepath, filename);
            byte[] img = new byte[] { };
            if (File.Exists(savepath))
            {
                TimeSpan tmspn = DateTime.Now - File.GetLastWriteTime(savepath);
                if (tmspn.TotalDays <= 7)
                {
                    img = File.ReadAllBytes(savepath);
                    return decodeimage(img,reqheight,reqwidth);
                }

            }

            return null;
        }




        /// <summary>
        /// Finds the largest power of two that keeps both halved dimensions above the requested
        /// size. For a 4000x3000 image and a 500x500 request: 2000 and 1500 exceed 500, giving 2.
        /// Then 1000 and 750 exceed 500, giving 4. At 500 and 375 the test fails, so 4 is returned
        /// and the image decodes at about 1000x750.
        /// </summary>
        private static int calculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int inSampleSize = 1;
            try
            {
                // Images already within the requested size keep a sample size of 1.
                if (options.OutHeight > reqHeight || options.OutWidth > reqWidth)
                {
                    int halfHeight = options.OutHeight / 2;
                    int halfWidth = options.OutWidth / 2;
                    while ((halfHeight / inSampleSize) > reqHeight
                            && (halfWidth / inSampleSize) > reqWidth)
                    {
                        inSampleSize *= 2;
                    }
                }
            }
            catch { }
            return inSampleSize;
        }


        /// <summary>
        /// Deletes every file directly inside globalvar.appsavepath, skipping any file that cannot
        /// be deleted. Directory.GetFiles throws if the directory does not exist.
        /// </summary>
        public static void deleteunistaledapp()
        {
            foreach(string sfile in Directory.GetFiles(globalvar.appsavepath))
            {
                try
                {
                    File.Delete(sfile);
                }catch(Exception)
                {

                }
            }
        }


        /// <summary>
        /// Downloads a file into globalvar.appsavepath under the last path segment of the URL,
        /// replacing any earlier copy. It returns the save path even when the download was empty
        /// and nothing was written.
        /// </summary>
        public static async Task<string> downloadapp(string url)
        {
            string ext = Path.GetExtension(url);
            if(ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }
            // The file name comes straight from the URL, so two URLs ending in the same name share
            // one save path.
            string filename = Path.GetFileName(url);


            string savepath = Path.Combine(globalvar.appsavepath, filename);
            byte[] img = new byte[] { };
            if (!Directory.Exists(globalvar.appsavepath))
            {
                Directory.CreateDirectory(globalvar.appsavepath);
            }
            // The old copy is removed before the download starts. If the download then throws, no
            // file is left at that path.
            if (File.Exists(savepath))
            {
                    File.Delete(savepath);
            }

            {
                using (WebClient webClient = new WebClient())
                {
                    // The whole body is held in memory before being written to disk.
                    img = await webClient.DownloadDataTaskAsync(url);
                }
            }
            if (img.Length != 0)
            {
                File.WriteAllBytes(savepath, img);
            }


            return savepath;
        }

        /// <summary>
        /// Returns a bitmap for the URL, using the disk cache when a copy is less than seven days
        /// old and downloading otherwise. The bytes are always written back to the cache before
        /// decoding. A download error throws to the caller.
        /// </summary>
        public static async Task<Bitmap> GetImageBitmapFromUrl(string url,int reqwidth = 0, int reqheight = 0)
        {
            Bitmap imageBitmap = null;
            string ext = Path.GetExtension(url);
            if (ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }
            string fh = Globalfunction.GenerateHash(url);
            // The extension's leading dot was stripped above and is added back here. A URL ending
            // in ".png" gives hash + ".png", the same name loadimagefromstorage looks for.
            string filename = string.Format("{0}.{1}", fh, ext);
            string savepath = Path.Combine(globalvar.imagepath, filename);
            byte[] img = new byte[] { };
            if (!Directory.Exists(globalvar.imagepath))
            {
                Directory.CreateDirectory(globalvar.imagepath);
            }
            if (File.Exists(savepath))
            {
                TimeSpan tmspn = DateTime.Now - File.GetLastWriteTime(savepath);
                if(tmspn.TotalDays <= 7)
                {
                    img = File.ReadAllBytes(savepath);

                }
            }

            // A cached file shorter than 10 bytes is treated like a missing one and fetched again.
            if (img.Length < 10)
            {
                using (WebClient webClient = new WebClient())
                {
                    img = await webClient.DownloadDataTaskAsync(url);
                }
            }
            if (img.Length != 0) {
                // The write happens even for bytes just read from the cache, which resets the file
                // time. An image used at least once a week therefore never expires.
                File.WriteAllBytes(savepath, img);
                imageBitmap = decodeimage(img,reqheight, reqwidth);
            }

                
            return imageBitmap;
        }


        /// <summary>
        /// Decodes image bytes, downsampling only when both requested dimensions are positive.
        /// BitmapFactory returns null for bytes it cannot decode.
        /// </summary>
        public static Bitmap decodeimage(byte[] imageBytes, int reqheight, int reqwidth)
        {
            if (reqheight > 0 && reqwidth > 0)
            {
                var options = new BitmapFactory.Options { InJustDecodeBounds = true };
                // With InJustDecodeBounds set, this pass allocates no pixels and only fills
                // OutWidth and OutHeight for calculateInSampleSize.
                Bitmap bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options);


                options.InSampleSize = calculateInSampleSize(options, reqwidth, reqheight);
                // The flag must be cleared before the second pass, or it would again return no
                // bitmap.
                options.InJustDecodeBounds = false;
                Bitmap decodedByte = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options);
                return decodedByte;
            }
            else
            {
                return BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
            }
        }

        public static Bitmap GetImageBitmapFromStorage(string url)
        {
            Bitmap imageBitmap = null;
            string ext = Path.GetExtension(url);
            string fh = Globalfunction.GenerateHash(url);
            string filename = string.Format("{0}.{1}", fh, ext);
            string savepath = Path.Combine(globalvar.imagepath, filename);
            byte[] img = new byte[] { };
            if (!Directory.Exists(globalvar.imagepath))
            {
                Directory.CreateDirectory(globalvar.imagepath);
            }
            // A cached copy counts here only within two days of its last write, tighter than the
            // seven days used by the other cache readers.
            if (File.Exists(savepath))
            {
                TimeSpan tmspn = DateTime.Now - File.GetLastWriteTime(savepath);
                if (tmspn.TotalDays <= 2)
                {
                    img = File.ReadAllBytes(savepath);

                }
            }
            return null;
        }
    }
}
