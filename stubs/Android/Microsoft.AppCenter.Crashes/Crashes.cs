// Stands in for App Center Crashes (Microsoft.AppCenter.Crashes.Crashes), the crash reporting
// service the app names when it starts App Center; it reports nothing.
namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
	}
}
