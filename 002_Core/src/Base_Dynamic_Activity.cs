using Android.App;
using Android.Support.V7.App;

namespace Core
{
    /// <summary>
    /// A test screen whose cells are Base_Dynamic_Fragments (ActivityRowFragments,
    /// ActivityFragment_DynamicLayout): what those fragments read from their activity.
    /// </summary>
    public abstract class Base_Dynamic_Activity : AppCompatActivity
    {
        public string styleBodyForegroundColor = string.Empty;
        public bool activityHideDividers = false;
        public ProgressDialog pd;
    }
}
