// The start: the app runs from its launcher on the device, against the replacement content server.
using Xunit;

namespace Tests
{
	/// <summary>
	/// Starts the app from its launcher against the test server and checks two paths: a normal
	/// start that opens the brand's root page, where a tap goes one level down and back returns,
	/// and a first start where the server cannot be reached and the app offers a retry or closes.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void The_app_starts_to_the_brands_root_nodes_where_a_tap_opens_a_nodes_children_and_back_returns ()
		{
			// A fresh phone: the app explains why it asks for the phone state first.
			var run = DeviceRun.Run ("tap OK", "tap Shop", "back");
			// Screen 0 is the state before any step, when only the permission explanation is
			// showing.
			Assert.Contains ("dialog \"Information\"", run.Screens[0]);

			var root = run.Screens[1];
			Assert.StartsWith ("tap OK\n== ABS_Browser_Activity ==", root);
			foreach (var node in new[] { "Welcome to Galnora Charge", "Log in", "Charge points", "Shop", "My tickets", "About us" })
				Assert.Contains ("\"" + node + "\"", root);
			Assert.Contains ("== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Screens[2]);
			Assert.Contains ("\"Day pass\"", run.Screens[2]);
			Assert.DoesNotContain ("\"Charge points\"", run.Screens[2]);
			Assert.StartsWith ("back\n== ABS_Browser_Activity ==", run.Last);
			Assert.Contains ("\"Charge points\"", run.Last);
			// No request may go to a server other than the test server.
			Assert.DoesNotContain ("request elsewhere", run.Output);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void A_first_start_that_cannot_reach_the_server_offers_to_try_again_or_close ()
		{
			using var data = new DataFolder ();
			// The server address given here has nothing listening on it, so the first fetch fails.
			var run = DeviceRun.RunIn (data, null, new[] { "--server", "http://127.0.0.1:9" }, "tap OK", "tap OK", "tap Close");
			// Screen 1 follows the explanation and screen 2 follows "Try again": the retry fails
			// in the same way.
			foreach (var screen in new[] { run.Screens[1], run.Screens[2] }) {
				Assert.Contains ("-- dialog \"Sorry\" --\n  TextView #title \"Sorry\"\n  TextView #message \"Unable to contact the server.\"", screen);
				Assert.DoesNotContain ("has not reached the server", screen);
			}
			// Close quits the app, so no activity is left.
			Assert.Contains ("== (no activity) ==", run.Last);
		}
	}
}
