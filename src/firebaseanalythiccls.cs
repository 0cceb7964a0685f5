/*
 * Sends one Firebase Analytics event whose bundle carries item_id, item_name, item_category and
 * value from the arguments. Any exception while logging is swallowed so that analytics cannot
 * break the caller; mods holds event-name constants such as app_open.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace brasaren
{
    public class firebaseanalythiccls
    {
        public static List<string> lsttag;

        public static class mods
        {
            public const string main_appopen = "app_open";
        }

        public static void uploadanalythicdata(Context context, string itemid, string itemname, string itemcategory, string value, string eventname)
        {
            try
            {
                Bundle bundle = new Bundle();
                bundle.PutString("item_id", itemid);
                bundle.PutString("item_name", itemname);
                bundle.PutString("item_category", itemcategory);
                bundle.PutString("value", value);
                Firebase.Analytics.FirebaseAnalytics.GetInstance(context).LogEvent(eventname, bundle);
            }
            catch { }
        }
    }
}
