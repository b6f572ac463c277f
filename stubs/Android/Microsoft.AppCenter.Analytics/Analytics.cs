// Stands in for App Center Analytics (Microsoft.AppCenter.Analytics.Analytics), the service the
// app names when it starts App Center; it collects nothing.
namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
	}
}
