// Stand-in for the phone's view of its network: counts the HTTP requests the app has in flight (from
// the events .NET's HTTP handler writes to its "HttpHandlerDiagnosticListener"), so that the device can
// wait for the replies before it shows the screen, and notes each request to a host other than the
// content server (the device shows them: no run should reach the code's fixed hosts).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Device
{
	public static class Requests
	{
		const string RequestEvent = "System.Net.Http.Request";
		const string ResponseEvent = "System.Net.Http.Response";

		static int inFlight;
		static int installed;

		/// <summary>The requests sent and not yet answered (or failed).</summary>
		public static int InFlight => Volatile.Read (ref inFlight);

		/// <summary>The content server's address ("http://127.0.0.1:port/"): requests elsewhere are noted.</summary>
		public static string ServerAddress { get; set; }

		static readonly List<string> elsewhere = new List<string> ();

		/// <summary>The requests to hosts other than the content server since the last call.</summary>
		public static List<string> TakeElsewhere ()
		{
			lock (elsewhere) {
				var list = new List<string> (elsewhere);
				elsewhere.Clear ();
				return list;
			}
		}

		public static void Install ()
		{
			if (Interlocked.Exchange (ref installed, 1) == 0)
				DiagnosticListener.AllListeners.Subscribe (new Listeners ());
		}

		sealed class Listeners : IObserver<DiagnosticListener>
		{
			public void OnNext (DiagnosticListener listener)
			{
				if (listener.Name == "HttpHandlerDiagnosticListener")
					listener.Subscribe (new Events (), name => name == RequestEvent || name == ResponseEvent);
			}
			public void OnCompleted () { }
			public void OnError (Exception error) { }
		}

		sealed class Events : IObserver<KeyValuePair<string, object>>
		{
			public void OnNext (KeyValuePair<string, object> e)
			{
				if (e.Key == RequestEvent) {
					Interlocked.Increment (ref inFlight);
					var uri = (e.Value?.GetType ().GetProperty ("Request")?.GetValue (e.Value) as System.Net.Http.HttpRequestMessage)?.RequestUri;
					var server = ServerAddress == null ? null : new Uri (ServerAddress);
					if (uri != null && (server == null || uri.Host != server.Host || uri.Port != server.Port))
						lock (elsewhere)
							elsewhere.Add (uri.ToString ());
				} else if (e.Key == ResponseEvent)
					Interlocked.Decrement (ref inFlight);
			}
			public void OnCompleted () { }
			public void OnError (Exception error) { }
		}
	}
}
