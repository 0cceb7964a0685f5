/*
 * A grid layout manager that always reports right-to-left layout, whatever the device's direction,
 * so its columns fill from the right edge.
 */
using Android.Content;
using Android.Support.V7.Widget;

namespace brasaren
{
    public class GridLayoutManagerRTL : GridLayoutManager
    {
        public GridLayoutManagerRTL(Context context, int spanCount) : base(context, spanCount)
        {
        }

        public GridLayoutManagerRTL(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, spanCount, orientation, reverseLayout)
        {
        }

        protected override bool IsLayoutRTL => true;
    }
}
