// Stands in for the resource id class of the Gcm.Client library (Google Cloud Messaging client): the ids that the app's
// Resource.UpdateIdValues copies its own values into.
namespace Gcm.Client
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
