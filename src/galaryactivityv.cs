/*
 * Portrait picture gallery: it reads a JSON list of picture URLs from the launching intent, pages
 * through them with a ViewPager and opens on the requested picture.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Newtonsoft.Json;

namespace brasaren
{
    [Activity(Label = "galary", Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class galaryactivityv : Activity
    {
        protected override void AttachBaseContext(Context newBase)
        {
            base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.galaryactivityv);
            DownloadData.submitgoogleanalythicview("galary", this);

            // The itemgalary extra must be present, because a missing one passes null to
            // DeserializeObject, which throws.
            List<string> lstpics = JsonConvert.DeserializeObject<List<string>>(Intent.GetStringExtra("itemgalary"));
            ViewPager vpgalary = FindViewById<ViewPager>(Resource.Id.vpgalary);
            vpgalary.Adapter = new viewpageradaptorsimple(this, lstpics, false);
            // The selected extra defaults to 0, the first picture, and is applied without a scroll
            // animation.
            vpgalary.SetCurrentItem(Intent.GetIntExtra("selected", 0), false);
        }
    }
}
