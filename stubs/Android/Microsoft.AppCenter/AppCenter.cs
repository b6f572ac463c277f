// Stands in for Visual Studio App Center's SDK entry point (Microsoft.AppCenter.AppCenter). There
// is no App Center service: Start records the app secret and the services asked for, and
// nothing is sent.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		static readonly object gate = new object ();
		static readonly List<Type> started = new List<Type> ();

		/// <summary>True once Start has run with an app secret.</summary>
		public static bool Configured { get; private set; }

		public static void Start (string appSecret, params Type[] services)
		{
			if (string.IsNullOrEmpty (appSecret))
				return;
			lock (gate) {
				Configured = true;
				foreach (var s in services ?? Array.Empty<Type> ())
					if (!started.Contains (s))
						started.Add (s);
			}
		}
	}
}
