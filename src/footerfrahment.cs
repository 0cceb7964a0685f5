/*
 * A fragment that only keeps the activity and selected tab number it was constructed with.
 */
using Android.App;

namespace brasaren
{
    public class footerfrahment : Fragment
    {
        Activity _activity;
        int _selectedtab;

        public footerfrahment(Activity activity, int selectedtab)
        {
            _activity = activity;
            _selectedtab = selectedtab;
        }
    }
}
