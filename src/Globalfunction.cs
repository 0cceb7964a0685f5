/*
 * Static helpers shared by the app's screens. They cover hashing, base64url and AES encryption;
 * conversion between ASCII and Persian or Arabic-Indic digits; truncation and relative-time
 * labels; display-density arithmetic; async loading of list images; and starting view, share and
 * store intents plus a simple dialog. The only state they touch is each image view's Tag, which
 * loadlistimage uses to tell whether a finished download still belongs to that view. Relative
 * image paths are joined to globalvar.mainsiteaddress after their leading slashes are trimmed, so
 * that address is expected to end in a slash.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace brasaren
{
    public class Globalfunction
    {
        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes the 16-byte digest as 32 lowercase hex
        /// characters, two per byte via the x2 format; a null input throws from GetBytes.
        /// </summary>
        public static string GenerateHash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Produces base64url without padding: standard base64, then trailing '=' removed, '+'
        /// turned into '-' and '/' into '_'. For example, "a" encodes as "YQ==" and comes back as
        /// "YQ".
        /// </summary>
        public static string Base64EncodeURL(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The key string is hashed twice: SHA-256 gives the 32-byte AES key and MD5 the 16-byte
        /// IV, so the same text and key always give the same output. Mode and padding are the Aes
        /// defaults (CBC, PKCS7), and the result is standard padded base64, not the URL form above.
        /// </summary>
        public static string EncryptAes(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(key));
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string PersianDigit(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                // Maps '0' to '9' onto the consecutive digits that start at '۰' by adding the
                // offset, so '7' becomes '۰' plus 7; every other character passes through
                // unchanged.
                sb.Append(c >= '0' && c <= '9' ? (char)('۰' + (c - '0')) : c);
            }
            return sb.ToString();
        }

        public static string engelishDigit(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                // Both the Extended Arabic-Indic range and the Arabic-Indic range fold back to
                // ASCII by the same offset, so mixed input such as '۱٢3' comes out as '123'.
                if (c >= '۰' && c <= '۹')
                    sb.Append((char)('0' + (c - '۰')));
                else if (c >= '٠' && c <= '٩')
                    sb.Append((char)('0' + (c - '٠')));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static string Summary(string text, int length, bool adddots)
        {
            // Null gives an empty string and text no longer than length comes back as is, so dots
            // appear only when something was cut: length 5 on "abcdefgh" gives "abcde...". A
            // negative length with non-empty text throws from Substring.
            if (text == null)
            {
                return "";
            }
            if (text.Length <= length)
            {
                return text;
            }
            return text.Substring(0, length) + (adddots ? "..." : "");
        }

        public static string TimeDiff(DateTime time)
        {
            // Sorts the age into minutes, hours, days, 30-day months and 365-day years, truncates
            // the count and writes it in Persian digits before a fixed suffix. For example, 90
            // minutes gives 1 hour, 45 days gives 1 month and 400 days gives 1 year. A time in the
            // future gives a negative span and lands in the first branch.
            TimeSpan diff = DateTime.Now - time;
            if (diff.TotalMinutes < 1)
                return "لحظاتی پیش";
            if (diff.TotalHours < 1)
                return PersianDigit(((int)diff.TotalMinutes).ToString()) + " دقیقه پیش";
            if (diff.TotalDays < 1)
                return PersianDigit(((int)diff.TotalHours).ToString()) + " ساعت پیش";
            if (diff.TotalDays < 30)
                return PersianDigit(((int)diff.TotalDays).ToString()) + " روز پیش";
            if (diff.TotalDays < 365)
                return PersianDigit(((int)(diff.TotalDays / 30)).ToString()) + " ماه پیش";
            return PersianDigit(((int)(diff.TotalDays / 365)).ToString()) + " سال پیش";
        }

        public static bool isonline(Context context)
        {
            // Counts as offline when there is no active network, when it is not connected, or when
            // any exception is thrown while asking.
            try
            {
                Android.Net.ConnectivityManager cm = (Android.Net.ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                Android.Net.NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
                return activeNetwork != null && activeNetwork.IsConnected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int getdpval(int dp, Context context)
        {
            // Multiplies by the display density and truncates toward zero: 10 dp at density 1.5
            // gives 15 px, and 3 dp at 1.5 gives 4 because 4.5 is cut down.
            return (int)(dp * context.Resources.DisplayMetrics.Density);
        }

        public static int calculateNoOfColumns(Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            // Width in dp split into 180-dp columns, truncated: 1080 px at density 3 is 360 dp, so
            // 2 columns; a screen under 180 dp wide yields 0.
            float dpWidth = displayMetrics.WidthPixels / displayMetrics.Density;
            return (int)(dpWidth / 180);
        }

        public static int getRelativeTop(View view)
        {
            // Adds each ancestor's Top while climbing the parent chain, stopping at the view whose
            // parent is the root view, so the sum is the view's top measured from the root.
            if (view.Parent == null || view.Parent == view.RootView)
                return view.Top;
            return view.Top + getRelativeTop((View)view.Parent);
        }

        public static async void loadlistimage(ImageView imgitem, string url, Context context, int placeholder = Resource.Drawable.noimage, int error = Resource.Drawable.noimage)
        {
            // Shows the placeholder at once and stamps the view's Tag with the URL. Rows are
            // recycled, so a later call for another item overwrites the Tag, and the checks after
            // the await compare it to stop an older download from replacing a newer image.
            imgitem.SetImageResource(placeholder);
            imgitem.Tag = url;
            if (string.IsNullOrEmpty(url))
            {
                imgitem.SetImageResource(error);
                return;
            }
            // A URL not starting with http is a path on the main site: "uploads/a.jpg" and
            // "/uploads/a.jpg" both become the site address followed by "uploads/a.jpg". The Tag
            // is reset to that full URL because the later checks compare against it.
            if (!url.StartsWith("http"))
            {
                url = globalvar.mainsiteaddress + url.TrimStart('/');
                imgitem.Tag = url;
            }
            try
            {
                // A stored copy is shown without the Tag check because no await has passed yet;
                // only the network download can be overtaken by a rebind of the view.
                Bitmap bitmap = DownloadData.loadimagefromstorage(url);
                if (bitmap == null)
                {
                    bitmap = await DownloadData.GetImageBitmapFromUrl(url);
                    if ((string)imgitem.Tag != url)
                    {
                        return;
                    }
                }
                if (bitmap != null)
                    imgitem.SetImageBitmap(bitmap);
                else
                    imgitem.SetImageResource(error);
            }
            catch
            {
                // Errors show the error image only while the view still belongs to this URL.
                if ((string)imgitem.Tag == url)
                    imgitem.SetImageResource(error);
            }
        }

        public static void openlinlk(string url, string title, Context context)
        {
            ISharedPreferences shared = context.GetSharedPreferences("Norrario", FileCreationMode.Private);
            // The inappbrows preference counts as off unless it has been set. When on, the link
            // opens as a view intent carrying the session extra and the title; otherwise it takes
            // the plain browser path without the new-task flag.
            if (shared.GetBoolean("inappbrows", false))
            {
                // in-app browser: a custom tab of the device's browser
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.PutExtra("android.support.customtabs.extra.SESSION", (string)null);
                intent.PutExtra(Intent.ExtraTitle, title);
                context.StartActivity(intent);
                return;
            }
            openlinlkinbrowser(url, context, false);
        }

        public static void openlinlkinbrowser(string url, Context context, bool newtask)
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            // NewTask is added only on request; a caller holding a context that is not an activity
            // needs it to start an activity. If no app handles the URI, Android's StartActivity
            // throws ActivityNotFoundException.
            if (newtask)
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }
            context.StartActivity(intent);
        }

        public static void gotoapppage(string packagename, Context context, bool newtask)
        {
            // Builds a market-scheme URI for the package, so the store page opens only when some
            // app handles that scheme.
            openlinlkinbrowser("market://details?id=" + packagename, context, newtask);
        }

        public static void share(string text, string subject, Context context)
        {
            // The text goes out as plain text through the system chooser with a fixed caption, so
            // the user picks the target app each time.
            Intent sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.SetType("text/plain");
            sharingIntent.PutExtra(Intent.ExtraSubject, subject);
            sharingIntent.PutExtra(Intent.ExtraText, text);
            context.StartActivity(Intent.CreateChooser(sharingIntent, "اشتراک گذاری"));
        }

        public static void showtutorial(Activity activity, View view, string text, bool cancelable)
        {
            // Returns silently when the view is null or not currently shown on screen. Otherwise
            // it shows a message with one positive button, whose empty handler leaves closing to
            // the dialog; cancelable decides whether back or an outside tap can dismiss it.
            if (view == null || !view.IsShown)
            {
                return;
            }
            AlertDialog.Builder alert = new AlertDialog.Builder(activity);
            alert.SetMessage(text);
            alert.SetCancelable(cancelable);
            alert.SetPositiveButton("متوجه شدم", (c, e) => { });
            alert.Show();
        }
    }
}
