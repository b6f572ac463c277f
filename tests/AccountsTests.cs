// Accounts: logging in (the login screen and the server's login form), signing up, the forgotten PIN,
// logging out, the session across restarts, pages that need a login, the account editor, check-in and
// the session answers the server gives through it.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	public class AccountsTests
	{
		/// <summary>
		/// LogIn's last step is "tap cell_button_title_text_view", as the first assertion of the
		/// session test shows; like almost every run here, the steps begin with "tap OK".
		/// </summary>
		static readonly string[] LogInOnTheRoot = Then ("tap OK", LogIn);

		/// <summary>
		/// Opens the login activity directly instead of reaching it through the brand's pages.
		/// </summary>
		static readonly string[] LoginScreen = { "tap OK", "start ABS_Login_Activity" };

		[Fact]
		public void Logging_in_on_the_login_screen_opens_the_users_content_root ()
		{
			// Screens[0] is the screen before any step and Screens[n] the one after the nth, so
			// Screens[2] is the screen after "start ABS_Login_Activity". The number is typed in
			// its national form, and the server keeps this user as 447700900123, the form the
			// sign-up test reads back.
			var run = DeviceRun.Run (Then (LoginScreen, "type fragment_login_edit_phone 07700900123", "type fragment_login_edit_pin 1234", "tap fragment_login_button_login"));
			Assert.StartsWith ("start ABS_Login_Activity\n== ABS_Login_Activity", run.Screens[2]);
			// "(over ABS_Browser_Activity)" shows that the signed-in content opens above the root
			// browser rather than in its place.
			Assert.StartsWith ("tap fragment_login_button_login\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Last);
			Assert.Contains ("\"Charge points\"", run.Last);
			Assert.Contains ("\"My account\"", run.Last);
			Assert.DoesNotContain ("\"Log in\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void Signing_up_registers_the_user_and_logs_them_in ()
		{
			// The test gets a folder of its own because sign-up adds a user file that the test
			// reads back afterwards.
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (LoginScreen, "tap Sign up", "type fragment_signup_text_phone 07700900789", "type fragment_signup_text_pin 4321",
				"type fragment_signup_text_name Sam Newby", "type fragment_signup_text_email sam@example.com", "tap fragment_signup_button_confirm"));
			Assert.StartsWith ("tap fragment_signup_button_confirm\n== ABS_Browser_Activity", run.Last);
			Assert.Contains ("toast: Welcome Sam Newby!", run.Last);
			Assert.DoesNotContain ("\"Log in\"", run.Last);

			// The user is found by the number in its 44 form (07700900789 typed, 447700900789
			// stored). A single token means sign-up left exactly one session.
			var user = Directory.GetFiles (Path.Combine (data, "server", "users")).Select (f => JObject.Parse (File.ReadAllText (f)))
				.Single (u => (string) u["PhoneNumber"] == "447700900789");
			Assert.Equal ("Sam Newby", (string) user["Name"]);
			Assert.Single (user["Tokens"]);
		}

		[Fact]
		public void Forgot_PIN_opens_the_brands_reset_page_in_the_browser ()
		{
			var run = DeviceRun.Run (Then (LoginScreen, "tap Forgot PIN"));
			// The reset page goes to another app as a VIEW intent, so the run only records the
			// request.
			Assert.Contains ("request to another app: Intent { act=android.intent.action.VIEW dat=http://portal.example/reset?brand=net.galnora.zenlalor }", run.Last);
		}

		[Fact]
		public void The_session_outlives_a_restart_until_the_user_logs_out ()
		{
			// The three runs share this folder, so the second one starts with the first run's
			// session and the third with what the logout left.
			using var data = new DataFolder ();
			// Back on the root from the login form, the root no longer offers to log in.
			var first = DeviceRun.RunIn (data, LogInOnTheRoot);
			Assert.StartsWith ("tap cell_button_title_text_view\n== ABS_Browser_Activity ==", first.Last);
			Assert.DoesNotContain ("\"Log in\"", first.Last);

			// Logging out goes back to the root and forgets the signed-in pages.
			var again = DeviceRun.RunIn (data, "tap Members' area", "back", "tap My account", "tap Log out", "tap Members' area");
			// Still signed in from the first run, the root offers no login before any step.
			Assert.DoesNotContain ("\"Log in\"", again.Screens[0]);
			Assert.Contains ("\"Hello Alex Tester\"", After (again, "tap Members' area"));
			Assert.Contains ("EditText #formTextbox \"Alex Tester\"", After (again, "tap My account"));
			Assert.StartsWith ("tap Log out\n== ABS_Browser_Activity ==", After (again, "tap Log out"));
			Assert.Contains ("toast: You have been logged out", After (again, "tap Log out"));
			Assert.Contains ("\"Log in with your phone number and PIN.\"", again.Last);

			// Logged out for good: the next start is anonymous, and the wallet asks for a login.
			var after = DeviceRun.RunIn (data, "tap My tickets", "tap Ticket wallet");
			Assert.Contains ("\"Log in\"", after.Screens[0]);
			Assert.Contains ("toast: You need to be logged in to download tickets.", after.Last);
			Assert.Contains ("\"Log in with your phone number and PIN.\"", after.Last);
		}

		[Fact]
		public void A_page_that_needs_a_login_asks_for_it_and_then_opens ()
		{
			// The server's own login form takes the number with a space in it, while the login
			// screen refuses the same spaced number in the last test.
			var run = DeviceRun.Run ("tap OK", "tap My account", "type formTextbox 07700 900123", "type formTextbox#2 1234", "tap Log in");
			Assert.Contains ("\"Log in with your phone number and PIN.\"", run.Screens[2]);
			Assert.Contains ("TextView \"My account\"", run.Last);
			Assert.Contains ("EditText #formTextbox \"alex.tester@example.com\"", run.Last);
		}

		[Fact]
		public void The_account_editor_saves_the_users_details ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (LogInOnTheRoot, "tap My account", "type Name Alex Smith", "tap Save"));
			Assert.Contains ("toast: Your name has been saved", run.Last);
			// u-1001.json is the record of the user LogIn signs in as, and later tests edit the
			// same file.
			Assert.Equal ("Alex Smith", (string) JObject.Parse (File.ReadAllText (Path.Combine (data, "server", "users", "u-1001.json")))["Name"]);
		}

		[Fact]
		public void Check_in_at_start_and_on_return_ends_a_sign_in_the_server_no_longer_knows ()
		{
			using var data = new DataFolder ();
			DeviceRun.RunIn (data, LogInOnTheRoot);

			// The user's sign-in runs out on the server.
			string file = Path.Combine (data, "server", "users", "u-1001.json");
			// Every token gets an expiry in the past, so the next check-in finds no valid sign-in.
			var user = JObject.Parse (File.ReadAllText (file));
			foreach (var token in user["Tokens"])
				token["Expires"] = "2020-01-01 00:00:00Z";
			File.WriteAllText (file, user.ToString ());

			// "home", "wait 3", "resume" sends the app to the background and back, and coming back
			// checks in again.
			var run = DeviceRun.RunIn (data, "home", "wait 3", "resume");
			Assert.Contains ("\"Log in\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);

			var device = JObject.Parse (File.ReadAllText (Directory.GetFiles (Path.Combine (data, "server", "devices")).Single ()));
			// The count is three: one at each of the two starts and one on resume. Single also
			// requires that both runs were recorded as one device.
			Assert.Equal ("3", (string) device["CheckIns"]);
			Assert.True ((int) device["diagnostics"]["nodestore"]["count"] > 0);
		}

		[Fact]
		public void Another_phone_taking_the_tickets_or_changing_the_PIN_ends_what_this_one_had ()
		{
			using DataFolder a = new (), b = new ();
			var first = DeviceRun.RunIn (a, Then (LogInOnTheRoot, "tap My tickets"));
			Assert.Contains ("\"Day pass\"", first.Last);

			// Phone B shares phone A's server: the user moves the tickets there, then changes the PIN.
			Directory.CreateDirectory (b);
			// The link makes phone B's server folder the same one as phone A's, so both phones see
			// one set of users and tickets while each keeps its own device data.
			Directory.CreateSymbolicLink (Path.Combine (b, "server"), Path.Combine (a, "server"));
			var other = DeviceRun.RunIn (b, Then (LogInOnTheRoot, "home", "wait 3", "resume", "tap My tickets", "tap Move my tickets to this phone"));
			Assert.Contains ("toast: Your tickets have been moved to this device", other.Last);

			var moved = DeviceRun.RunIn (a, "back", "tap My tickets");
			// Screens[0] comes before "back", so A's first screen already carries the notice when
			// the app starts.
			Assert.Contains ("\"Your tickets have been moved to another device.\"", moved.Screens[0]);
			Assert.DoesNotContain ("\"Day pass\"", moved.Last);
			Assert.Contains ("\"Move my tickets to this phone\"", moved.Last);

			// The field's name has a space, so it is quoted; in the earlier "type Name" step,
			// everything after the first word is the text.
			var pin = DeviceRun.RunIn (b, "tap My account", "type \"New PIN\" 5678", "tap Save");
			Assert.Contains ("dialog \"Information\"", pin.Last);
			Assert.Contains ("\"Your PIN has been saved\"", pin.Last);

			// A must now log in with the new PIN 5678 instead of the 1234 that LogInOnTheRoot
			// used. Screens[0] holds the notice, and Screens[1], after "back", holds the login
			// offer.
			var reset = DeviceRun.RunIn (a, Then ("back", LogInAs ("07700 900123", "5678")));
			Assert.Contains ("\"Your PIN was changed on another device. Please log in again.\"", reset.Screens[0]);
			Assert.Contains ("\"Log in\"", reset.Screens[1]);
			Assert.DoesNotContain ("\"Log in\"", reset.Last);
		}

		[Fact]
		public async Task A_session_the_server_ends_on_an_inner_page_tells_why_on_the_root ()
		{
			using var data = new DataFolder ();
			// The run goes on in the background while the test changes the user's record under it.
			// "wait 5" leaves time for the change before the app goes home and resumes.
			var running = Task.Run (() => DeviceRun.RunIn (data, Then (LogInOnTheRoot, "tap My tickets", "wait 5", "home", "wait 3", "resume")));
			// Meanwhile the PIN changes on another phone: the server revokes this phone's login.
			string log = Path.Combine (data, "device.log"), user = Path.Combine (data, "server", "users", "u-1001.json");
			// Polls every 100 ms until the device log shows the tickets request, so the revocation
			// lands after the tickets page has loaded. It stops early if the run ends first.
			while (!running.IsCompleted && !(File.Exists (log) && File.ReadAllText (log).Contains ("POST /Galnora/ClientSupport/GetTickets")))
				await Task.Delay (100);
			var record = JObject.Parse (File.ReadAllText (user));
			foreach (var token in record["Tokens"])
				token["Revoked"] = "pin-changed";
			// The record is written to a side file and then moved over the old one, so a server
			// reading it meanwhile sees either the old record or the whole new one.
			File.WriteAllText (user + ".tmp", record.ToString ());
			File.Move (user + ".tmp", user, true);
			var run = await running;
			Assert.StartsWith ("resume\n== ABS_Browser_Activity ==", run.Last);
			// The reason shows on the root after resume, even though the session ended while an
			// inner page was open.
			Assert.Contains ("TextView #message \"Your PIN was changed on another device. Please log in again.\"", run.Last);
			Assert.Contains ("\"Log in\"", run.Last);
		}

		[Fact]
		public void Login_and_sign_up_refuse_what_they_cannot_use ()
		{
			var run = DeviceRun.Run (Then (LoginScreen,
				"type fragment_login_edit_phone 07700 900123", "type fragment_login_edit_pin 1234", "tap fragment_login_button_login",
				"type fragment_login_edit_phone 07700900999", "tap fragment_login_button_login",
				"tap Sign up", "type fragment_signup_text_phone 07700900123", "type fragment_signup_text_pin 12", "type fragment_signup_text_name Alex",
				"type fragment_signup_text_email alex@", "tap fragment_signup_button_confirm", "tap OK",
				"type fragment_signup_text_pin 1234", "type fragment_signup_text_email alex@example.com", "tap fragment_signup_button_confirm"));

			// The phone number must be digits only; the server knows no account for an unknown one,
			// and the login screen stays.
			Assert.Contains ("toast: Please enter your phone number and PIN.", run.Screens[5]);
			// Step five is the first login tap, with the spaced number. Step seven is the second,
			// and its unknown number comes back in its 44 form.
			Assert.StartsWith ("tap fragment_login_button_login\n== ABS_Login_Activity", run.Screens[7]);
			Assert.Contains ("toast: There is no account for 447700900999", run.Screens[7]);
			Assert.Contains ("Button #fragment_login_button_login \"Log in\"", run.Screens[7]);

			// Sign-up lists what is missing, and the server refuses a number that has an account.
			Assert.Contains ("A 4-digit PIN", run.Screens[13]);
			Assert.Contains ("A valid email address", run.Screens[13]);
			Assert.DoesNotContain ("A valid phone number", run.Screens[13]);
			Assert.Contains ("toast: An account already exists for this phone number", run.Last);
			Assert.StartsWith ("tap fragment_signup_button_confirm\n== ABS_Login_Activity", run.Last);
		}
	}
}
