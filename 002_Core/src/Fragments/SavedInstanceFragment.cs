/*
 * Keeps a bundle of state in a headless fragment that the fragment manager retains across
 * configuration changes of its host activity. Callers get the single instance by tag through
 * GetInstance, add data with Pushdata and take it back with PopData.
 */
using Android.OS;
using Android.Views;
using Android.App;

namespace Core.Fragments
{
    public class SavedInstanceFragment : Fragment
    {
        private static readonly string TAG = "SavedInstanceFragment";

        // store the state using Bundle
        Bundle mBundle = null;

        /**
        * Default Constructor
        */
        public SavedInstanceFragment()
        {
            // A retained instance is kept when the activity is recreated, so mBundle survives
            // rotation along with it.
            RetainInstance = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /**
         * Pushing Data to the Fragment
         */
        public SavedInstanceFragment Pushdata(Bundle instanceState)
        {

            if (mBundle == null)
            {
                mBundle = instanceState;
            }
            else
            {
                mBundle.PutAll(instanceState);
            }

            return this;
        }

        /**
         * Pulls the Data associated with the Fragment
         */
        public Bundle PopData()
        {
            Bundle data = mBundle;
            mBundle = null;

            return data;
        }

        /**
         * Retrieves an Instance of the Fragment
         */
        public static SavedInstanceFragment GetInstance(FragmentManager fragmentManager)
        {
            // The cast succeeds only when the fragment under this tag is a SavedInstanceFragment.
            SavedInstanceFragment fragment = (SavedInstanceFragment)fragmentManager.FindFragmentByTag(TAG);

            if (fragment == null)
            {
                fragment = new SavedInstanceFragment();
                // Added with no container, so it has no view. Commit schedules the transaction,
                // but the returned object can hold data straight away.
                fragmentManager
                    .BeginTransaction()
                    .Add(fragment, TAG)
                    .Commit();
            }

            return fragment;
        }
    }
}
