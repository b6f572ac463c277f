// The app's own services: the script engine's functions (dialogs that wait for the user, a scan, the
// node store), the content provider other apps query, social login, the news feed, the rating and
// request dialogs, the permission prompts, the app's timer, the root check, image prefetching and the
// home screen widget.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Core;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	// The script's scan gives the scanner half a second to leave before the page is refreshed, as
	// the app does on a phone; so this runs when no other device run competes for the machine.
	[CollectionDefinition (nameof (ScriptTests), DisableParallelization = true)]
	[Collection (nameof (ScriptTests))]
	public class ScriptTests
	{
		// A screen whose script waits for the user keeps a thread busy until the answer: the device
		// shows it when its wait runs out, so these runs wait less.
		static readonly string[] ShortWait = { "--timeout", "12" };

		[Fact]
		public void A_pages_script_asks_the_user_scans_a_code_and_writes_the_quote_into_the_page ()
		{
			using var data = new DataFolder ();
			string code = data.QrCode ("CP-17");
			var run = DeviceRun.RunIn (data, null, ShortWait, "tap OK", "tap Cost calculator", "type \"Minutes of charging\" 30",
				"tap m_toggle_Switch", "tap OK", "tap m_toggle_Switch#2", "camera " + code, "back", "tap Cost calculator",
				"tap m_toggle_Switch", "tap Close", "tap m_toggle_Switch", "back");
			Assert.Contains ("\"Choose the minutes and the charger for a quote\"", run.Screens[2]);
			Assert.Contains ("TextView #title \"A note for quote " + Base64 ("S0") + "\"", run.Screens[2]);
			Assert.Contains ("\"Standard rate: 30 minutes cost £6.00\"", run.Screens[3]);
			// confirm: a question that waits for OK or Cancel; OK takes the rapid rate (toast).
			Assert.Contains ("TextView #message \"Rapid chargers cost more. Use the rapid rate?\"", run.Screens[4]);
			Assert.Contains ("toast: Rapid rate applied", run.Screens[5]);
			Assert.Contains ("\"Rapid rate: 30 minutes cost £10.50\"", run.Screens[5]);
			// scanBarcode: the scanner opens and its code comes back to the script.
			Assert.StartsWith ("tap m_toggle_Switch#2\n== ZxingActivity", run.Screens[6]);
			Assert.Contains ("\"Rapid rate: 30 minutes cost £10.50 at charge point CP-17\"", run.Screens[7]);
			// Opened again: the page's saved quote, and the note's title made with byteProcessor.
			Assert.Contains ("\"Rapid rate: 30 minutes cost £10.50 at charge point CP-17\"", run.Screens[9]);
			Assert.Contains ("TextView #title \"A note for quote " + Base64 ("R30CP-17") + "\"", run.Screens[9]);
			// alert: a message that waits for Close.
			Assert.Contains ("TextView #message \"Back to the standard rate\"", run.Screens[10]);
			// The question again, answered with back: the rate stays and the script is not left waiting.
			Assert.Contains ("TextView #message \"Rapid chargers cost more. Use the rapid rate?\"", run.Screens[12]);
			Assert.DoesNotContain ("still busy", run.Last);
			Assert.Contains ("\"Standard rate: 30 minutes cost £6.00 at charge point CP-17\"", run.Last);
			Assert.DoesNotContain ("-- dialog", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		static string Base64 (string text) => Convert.ToBase64String (Encoding.UTF8.GetBytes (text));
	}

	public class AppTests
	{

		static string Prefs (string data, string package = "net.galnora.zenlalor") => Path.Combine (data, "app", "shared_prefs", package + "_preferences.xml");

		/// <summary>A setting the app keeps on the phone (its preferences file).</summary>
		static string Setting (string data, string name, string package = "net.galnora.zenlalor")
			=> (string) XElement.Load (Prefs (data, package)).Elements ().FirstOrDefault (e => (string) e.Attribute ("name") == name);

		/// <summary>Changes a setting the app keeps, as time spent with the app would have (the app is not running).</summary>
		static void SetSetting (string data, string name, string value)
		{
			var map = XElement.Load (Prefs (data));
			map.Elements ().Where (e => (string) e.Attribute ("name") == name).Remove ();
			map.Add (new XElement ("string", new XAttribute ("name", name), value));
			map.Save (Prefs (data));
		}

		const string AppState = "content://net.galnora.zenlalor.AppStateProvider/AppState";

		[Fact]
		public void Another_app_reads_the_login_from_the_content_provider_only_when_it_is_the_brands_and_signed_alike ()
		{
			using var data = new DataFolder ();
			var options = new[] { "--package", "com.ixnotia.first.mtickets", "--install", "com.ixnotia.first.wallet:same-key",
				"--install", "com.ixnotia.first.copycat", "--install", "com.example.reader:same-key" };
			var run = DeviceRun.RunIn (data, null, options, Then ("tap OK", "query " + AppState + " from com.ixnotia.first.wallet", LogIn,
				"query " + AppState + "/1 from com.ixnotia.first.wallet", "query " + AppState + " from com.ixnotia.first.copycat",
				"query " + AppState + " from com.example.reader"));
			Assert.Contains ("com.ixnotia.first.wallet read 1 row(s)\n  _id=1 Name=no auth token", run.Screens[2]);
			string header = Setting (data, "AuthHeader", "com.ixnotia.first.mtickets");
			Assert.EndsWith ("|u-1001", header);
			Assert.Contains ("com.ixnotia.first.wallet read 1 row(s)\n  _id=1 Name=" + header + "\n", run.Screens[7]);
			Assert.Contains ("com.ixnotia.first.copycat was refused: SecurityException: Unknown packagename", run.Screens[8]);
			Assert.Contains ("com.example.reader was refused: SecurityException: Unknown packagename", run.Screens[9]);

			// The app built under its own package shares nothing.
			using var phone = new DataFolder ();
			var own = DeviceRun.RunIn (phone, null, new[] { "--install", "com.ixnotia.first.wallet:same-key" }, "tap OK", "query " + AppState + " from com.ixnotia.first.wallet");
			Assert.Contains ("com.ixnotia.first.wallet was refused: SecurityException: Unknown packagename", own.Last);
		}

		[Fact]
		public void Logging_in_with_google_trades_the_accounts_code_for_a_token_and_logs_that_user_in ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, "tap OK", "tap Log in", "tap Log in with Google", "signin nobody", "tap Log in with Google",
				"signin alex.tester@example.com", "tap Log in with Google");
			// At first the sign-in page signs nobody in: the login form stays.
			Assert.StartsWith ("tap Log in with Google\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Screens[3]);
			Assert.Contains ("\"Log in with your phone number and PIN.\"", run.Screens[3]);
			// An account the server refuses to trade a token for: the error is shown, the login form stays.
			Assert.StartsWith ("tap Log in with Google\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Screens[5]);
			Assert.Contains ("toast: ", run.Screens[5]);
			Assert.DoesNotContain ("crash:", run.Output);
			Assert.Contains ("toast: You have been logged in.", run.Last);
			Assert.StartsWith ("tap Log in with Google\n== ABS_Browser_Activity ==", run.Last);
			Assert.DoesNotContain ("\"See your tickets and your account\"", run.Last);
			Assert.Equal ("alex.tester@example.com", Setting (data, "Email"));
			Assert.Contains (data.ServerLog ("logins"), l => (string) l["Result"] == "ok (Google)");
		}

		[Fact]
		public void A_link_to_the_news_feed_opens_it ()
		{
			var run = DeviceRun.Run ("tap OK", "tap About us", "tap News and offers", "back");
			Assert.StartsWith ("tap News and offers\n== AppboyNewsFeedActivity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", run.Screens[3]);
			Assert.Contains ("\"We have no updates. Please check again later.\"", run.Screens[3]);
			Assert.Contains ("TextView \"About us\"", run.Last);
		}

		[Fact]
		public void A_question_from_the_server_is_asked_in_a_dialog_and_its_answer_sent_back ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, "tap OK", "tap Report a fault", "tap Send", "tap OK", "tap Report a fault", "type \"Charge point number\" 17", "tap Send");
			Assert.Contains ("-- dialog \"Report a fault\" --", run.Screens[2]);
			Assert.Contains ("TextView #message \"Which charge point does not work?\"", run.Screens[2]);
			Assert.Contains ("EditText \"\" hint \"Charge point number\"", run.Screens[2]);
			Assert.Contains ("Button #button1 \"Send\"", run.Screens[2]);
			Assert.Contains ("Button #button3 \"Cancel\"", run.Screens[2]);
			Assert.Contains ("\"Please give the number of the charge point\"", run.Screens[3]);
			Assert.Contains ("toast: Thank you. We will look at charge point 17 today.", run.Last);
			Assert.DoesNotContain ("-- dialog", run.Last);
			Assert.Contains (data.ServerLog ("faults"), f => (string) f["ChargePoint"] == "17");
		}

		[Fact]
		public void The_rating_dialog_comes_after_five_days_every_fifth_time_until_the_user_answers_it ()
		{
			using var data = new DataFolder ();
			Assert.DoesNotContain ("Rate this app", DeviceRun.RunIn (data, "tap OK").Last);
			SetSetting (data, "AppFirstLaunchTimestamp", DateTime.UtcNow.AddDays (-6).ToString ("u"));
			var later = DeviceRun.RunIn (data, "tap Remind me later");
			Assert.Contains ("-- dialog \"Rate this app\" --\n  TextView #title \"Rate this app\"\n  TextView #message \"If you like this app, please rate it.\"", later.Screens[0]);
			Assert.DoesNotContain ("-- dialog", later.Last);
			Assert.DoesNotContain ("Rate this app", DeviceRun.RunIn (data).Last);

			SetSetting (data, "AppRateDialogCount", "5");
			var rate = DeviceRun.RunIn (data, "tap Rate it now");
			Assert.Contains ("-- dialog \"Rate this app\"", rate.Screens[0]);
			Assert.Contains ("request to another app: Intent { act=android.intent.action.VIEW dat=market://details?id=net.galnora.zenlalor", rate.Last);

			// Answered: not asked again, even on the fifth time.
			SetSetting (data, "AppRateDialogCount", "10");
			Assert.DoesNotContain ("Rate this app", DeviceRun.RunIn (data).Last);
		}

		[Fact]
		public void A_phone_state_permission_denied_twice_closes_the_app ()
		{
			var run = DeviceRun.Run ("permission deny", "tap OK", "tap OK", "wait 11");
			Assert.Contains ("-- dialog \"Are you sure?\" --", run.Screens[2]);
			Assert.Contains ("\"Allow access to the phone state? /  / Press OK to continue.\"", run.Screens[2]);
			Assert.Contains ("\"Phone state permission was denied.\"", run.Screens[3]);
			Assert.DoesNotContain ("Button", run.Screens[3]);
			Assert.Contains ("== (the app is not running) ==", run.Last);
			Assert.Contains ("the app killed its process", run.Last);
		}

		[Fact]
		public void The_app_notes_an_update_at_its_first_start_and_when_its_version_grows ()
		{
			using var data = new DataFolder ();
			DeviceRun.RunIn (data, "tap OK");
			Assert.Equal ("True", Setting (data, "AppHasUpdatedSinceLastLaunch"));
			Assert.Equal ("1", Setting (data, "PreviousAppVersionAtLaunch"));
			SetSetting (data, "AppHasUpdatedSinceLastLaunch", "False");
			DeviceRun.RunIn (data);
			Assert.Equal ("False", Setting (data, "AppHasUpdatedSinceLastLaunch"));
			SetSetting (data, "PreviousAppVersionAtLaunch", "0");
			DeviceRun.RunIn (data);
			Assert.Equal ("True", Setting (data, "AppHasUpdatedSinceLastLaunch"));
			Assert.Equal ("1", Setting (data, "PreviousAppVersionAtLaunch"));
		}

		[Fact]
		public void The_apps_minute_timer_fetches_tickets_checks_in_every_fifteen_minutes_and_closes_the_app_left_idle ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then ("tap OK", LogIn, "tap My tickets", "clock 15", "home", "clock 31", "clock 1"));
			string log = File.ReadAllText (Path.Combine (data, "device.log"));
			// The tickets page downloads the tickets when it opens, then once a minute while it shows.
			Assert.Equal (16, Count (log, "POST /Galnora/ClientSupport/GetTickets"));
			// The start's check-in, and one after fifteen minutes in the foreground (none in the background).
			Assert.Equal (2, data.ServerLog ("checkins").Count);
			Assert.DoesNotContain ("the app is not running", After (run, "clock 31"));
			Assert.Contains ("== (the app is not running) ==", run.Last);
		}

		[Fact]
		public void The_idle_count_starts_again_when_the_app_comes_back ()
		{
			var run = DeviceRun.Run ("tap OK", "home", "clock 20", "resume", "home", "clock 31", "clock 1");
			Assert.DoesNotContain ("the app is not running", After (run, "clock 31"));
			Assert.Contains ("== (the app is not running) ==", run.Last);
		}

		[Fact]
		public void Failed_launch_check_ins_count_and_warn_on_the_root_until_a_check_in_gets_through ()
		{
			const string warning = "TextView #message \"This app has not reached the server for a while. Please connect to the internet soon.\"";
			using var data = new DataFolder ();
			DeviceRun.RunIn (data, "tap OK");
			SetSetting (data, "OLFCIC", "9");
			var unreachable = DeviceRun.RunIn (data, null, new[] { "--server", "http://127.0.0.1:9" }, new string[0]);
			Assert.StartsWith ("== ABS_Browser_Activity ==", unreachable.Screens[0]);
			Assert.Contains (warning, unreachable.Screens[0]);
			Assert.Equal ("10", Setting (data, "OLFCIC"));

			// The count starts again from a check-in that gets through; starts without a network count too.
			var run = DeviceRun.RunIn (data, Then ("network off", Enumerable.Repeat ("start SplashActivity", 10).ToArray (), "tap OK",
				"network on", "home", "wait 3", "resume", "network off", "home", "wait 3", "resume"));
			Assert.DoesNotContain (warning, After (run, "start SplashActivity", 9));
			Assert.StartsWith ("start SplashActivity\n== ABS_Browser_Activity", After (run, "start SplashActivity", 10));
			Assert.Contains (warning, After (run, "start SplashActivity", 10));
			Assert.Equal (3, data.ServerLog ("checkins").Count);
			Assert.DoesNotContain ("-- dialog", run.Last);
		}

		[Fact]
		public void A_phone_with_superuser_installed_reports_itself_rooted ()
		{
			using var data = new DataFolder ();
			DeviceRun.RunIn (data, null, new[] { "--install", "eu.chainfire.supersu" }, "tap OK");
			Assert.Contains (data.ServerLog ("checkins"), c => ((string) c["Capabilities"]).Contains (",rooted,"));
		}

		[Fact]
		public void The_images_of_the_brands_pages_are_fetched_ahead_into_the_apps_files ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, "tap OK");
			Assert.DoesNotContain ("rate_on", run.Output);
			string server = run.Output.Split ('\n').First (l => l.StartsWith ("Content server: ")).Split (' ')[2];
			// A picture on the contact page, which has not been opened: its cache file is named after its address.
			string uri = server + "media/rate_on.png?1";
			string name = string.Concat (System.Security.Cryptography.MD5.HashData (Encoding.UTF8.GetBytes (uri)).Select (b => b.ToString ("x2"))) + ".png";
			string cached = Path.Combine (data, "app", "files", name);
			Assert.True (File.Exists (cached), "no " + cached + " for " + uri);
			string shipped = Path.Combine (AppContext.BaseDirectory, "Data", "brands", "net.galnora.core", "media", "rate_on.png.b64");
			Assert.Equal (Convert.FromBase64String (File.ReadAllText (shipped).Trim ()), File.ReadAllBytes (cached));
		}

		[Fact]
		public void The_home_screen_widget_shows_what_the_app_draws_and_a_tap_redraws_it ()
		{
			var run = DeviceRun.Run ("widget add", "widget tap cmd");
			Assert.Matches ("widget 1 on the home screen: #update \"[0-9]{1,2}\", #cmd \\(tap\\)", run.Screens[1]);
			Assert.Matches ("widget 1 on the home screen: #update \"[0-9]{1,2}\", #cmd \\(tap\\)", run.Last);
		}

		[Fact]
		public void A_which_su_that_finds_nothing_is_no_sign_of_root ()
		{
			var command = ExecShell.SHELL_CMD.check_su_binary;
			var saved = command.ToArray ();
			try {
				// The host's `which` plays the phone's.
				command[0] = "/usr/bin/which";
				command[1] = "no-such-su";
				Assert.False (new Root ().checkRootMethod3 ());
				command[1] = "sh";
				Assert.True (new Root ().checkRootMethod3 ());
				command[0] = "/no/such/which";
				Assert.False (new Root ().checkRootMethod3 ());
			} finally {
				saved.CopyTo (command, 0);
			}
		}

		[Fact]
		public void The_scripts_byte_buffer_loads_numbers_big_endian_text_and_base64_and_signs_with_the_client_certificate ()
		{
			var bytes = new JSByteProcessor (null);
			bytes.LoadUInt (300, 2);
			Assert.Equal (new byte[] { 0x01, 0x2C }, bytes.AsData ());
			bytes.LoadUInt (70000, 4);
			Assert.Equal (new byte[] { 0x00, 0x01, 0x11, 0x70 }, bytes.AsData ());
			bytes.Push (0xFF);
			Assert.Equal (5, bytes.Length ());
			Assert.Equal (255, bytes.ValueAtIndex (4));
			bytes.LoadUTF8 ("R30");
			Assert.Equal ("UjMw", bytes.AsBase64 ());
			bytes.LoadBase64 ("ASw=");
			Assert.Equal (new byte[] { 0x01, 0x2C }, bytes.AsData ());
			bytes.Clear ();
			Assert.Equal ("", bytes.AsBase64 ());

			// Signed with the app's client certificate (1), checked with the public key that goes with it (2).
			var signer = new JSByteProcessor (new Android.Content.ContextWrapper ());
			signer.LoadUTF8 ("R30");
			string signature = Convert.ToBase64String (signer.Sign (1));
			signer.LoadUTF8 ("R30");
			Assert.True (signer.VerifyBase64Signature (2, signature));
			signer.LoadUTF8 ("R31");
			Assert.False (signer.VerifyBase64Signature (2, signature));
		}
	}
}