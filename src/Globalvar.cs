/*
 * Keeps app-wide static state: the site address, storage paths, a running notification request
 * code, and the signed-in user. saveuser hashes the password, writes the user as JSON to private
 * shared preferences and caches it. currentuser returns the cache or reloads it from those
 * preferences. clearsaveduser removes both the stored entry and the cache.
 */
using Android.App;
using Android.Content;
using System;
using System.Collections.Generic;
using System.Text;
using Android.OS;
using Android.Runtime;
using Android.Content.PM;
using System.IO;

using Newtonsoft.Json;
using Android.Content.Res;
using Android.Provider;
using Android.Webkit;

namespace brasaren
{
    public class globalvar
    {
        public static string mainsiteaddress = "https://norrario.example/";
        public static Intent inttmp;
        public static bool isfirstload=true;

        public static int _notificationrequestcode = 0;

        /// <summary>
        /// Post-increment returns the current value, then raises it, so successive calls give 0, 1,
        /// 2 within one process.
        /// </summary>
        public static int getnotificationrequestcode()
        {
            return _notificationrequestcode++;
        }

        public static string appv = "1";
   
        public static bool? chrominstaled =null;
        public static bool startfrommain = false;


        public static string getandroidid(Context activity)
        {
            return Android.Provider.Settings.Secure.GetString(activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }



        /// <summary>
        /// Parses the Android ID as a base-16 number, so an ID of "1f" gives 31.
        /// </summary>
        public static long runtime(Context activity)
        {
            return Convert.ToInt64(getandroidid(activity), 16);
        }

     
 



        /// <summary>
        /// The image buffer folder is placed inside this hidden folder under the app data
        /// directory.
        /// </summary>
        public static string dbpath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), ".norrario");
        public static readonly string imagepath = System.IO.Path.Combine(dbpath,".picbuffer");
        public static readonly string appsavepath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "app");



        static tbluser _currentuser;

        /// <summary>
        /// The password on the passed object is replaced in place by its hash, so the stored JSON,
        /// the cache and the caller's object all hold the hash.
        /// </summary>
        public static void saveuser(tbluser inuser, Activity ac)
        {
            inuser.pass = Globalfunction.GenerateHash(inuser.pass);
            var prefs = ac.GetSharedPreferences("Norrario", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            prefEditor.PutString("currentuser", JsonConvert.SerializeObject(inuser));
            prefEditor.Commit();
            _currentuser = inuser;
        }


        public static void clearsaveduser(Activity ac)
        {
            var prefs = ac.GetSharedPreferences("Norrario", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            prefEditor.Remove("currentuser");
            prefEditor.Commit();
            _currentuser = null;
        }

 
        /// <summary>
        /// Reads the same preferences name and key that saveuser writes, and caches the result so
        /// later calls skip the read.
        /// </summary>
        public static tbluser currentuser(Context ac)
        {

     
            if (_currentuser!=null)
            {
                return _currentuser;
            }
        


            var prefs = ac.GetSharedPreferences("Norrario", FileCreationMode.Private);

            string tmp =prefs.GetString("currentuser", "");

     
            if (tmp!=null)
            {
                _currentuser = JsonConvert.DeserializeObject<tbluser>(tmp);
                return _currentuser;
            }

            return null;
        }
     
    }
}
