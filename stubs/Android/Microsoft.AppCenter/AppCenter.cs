// Stands in for Visual Studio App Center's SDK entry point (Microsoft.AppCenter.AppCenter). There
// is no App Center service: Start accepts the app secret and the services asked for, and nothing
// is sent.
using System;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start (string appSecret, params Type[] services) { }
	}
}
