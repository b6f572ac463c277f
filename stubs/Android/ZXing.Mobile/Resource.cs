// Stands in for the resource id class of the ZXing.Net.Mobile scanner library: the ids that the app's
// Resource.UpdateIdValues copies its own values into.
namespace ZXing.Mobile
{
    public partial class Resource
    {
        public partial class Id
        {
            public static int contentFrame;
        }

        public partial class Layout
        {
            public static int zxingscanneractivitylayout;
            public static int zxingscannerfragmentlayout;
        }
    }
}
