// Stand-in for the parts of the Android platform (Mono.Android) that the app imports with `using` but
// takes no type from: each namespace is declared here, empty but for a marker, so the imports resolve.
namespace Android.Accounts { internal static class Namespace { } }
namespace Android.Animation { internal static class Namespace { } }
namespace Android.App.Job { internal static class Namespace { } }
namespace Android.Bluetooth.LE { internal static class Namespace { } }
namespace Android.Graphics.Drawables.Shapes { internal static class Namespace { } }
namespace Android.Graphics.Fonts { internal static class Namespace { } }
namespace Android.Graphics.Pdf { internal static class Namespace { } }
namespace Android.Hardware { internal static class Namespace { } }
namespace Android.Hardware.Display { internal static class Namespace { } }
namespace Android.InputMethodServices { internal static class Namespace { } }
namespace Android.Service.Autofill { internal static class Namespace { } }
namespace Android.Support.V4.Hardware.Display { internal static class Namespace { } }
namespace Android.Telephony { internal static class Namespace { } }
namespace Java.Net { internal static class Namespace { } }
namespace Java.Text { internal static class Namespace { } }
namespace Java.Util.Zip { internal static class Namespace { } }
namespace Org.Apache.Http.Util { internal static class Namespace { } }
namespace Org.Json { internal static class Namespace { } }
namespace Org.W3c.Dom { internal static class Namespace { } }
