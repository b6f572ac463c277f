// Tickets: downloading the user's tickets and storing them, the ticket wallet, a ticket's screen in each
// state (activation, countdown, code, flash pass), expiry (timeouts, forced expiry, activations sent
// again), the alert an activation sets, and scanning a code with the camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Core;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	/// <summary>
	/// Tests ticket handling from end to end through device runs: after logging in, a user's
	/// tickets are downloaded, listed, sorted in the wallet, activated, expired and scanned, and
	/// the tests check both the screens and the ticket files the server keeps for each user.
	/// Several tests run the app more than once on the same DataFolder, so state saved on the phone
	/// in one run carries into the next. The last test skips the device and calls the list-sorting
	/// and status methods on an application object built without its constructor, with the clock
	/// cases made relative to the current time.
	/// </summary>
	public class TicketsTests
	{
		// The test user and the second user (stubs/Server/Data/users), from the start.
		static readonly string[] LogInFirstUser = Then ("tap OK", LogIn, "wait 1");
		/// <summary>
		/// The second user logs in with their own number and PIN, and the short wait lets the
		/// download after login finish.
		/// </summary>
		static readonly string[] LogInSecondUser = Then ("tap OK", LogInAs ("07700 900456", "4321"), "wait 1");

		/// <summary>
		/// Reads server/tickets/&lt;user&gt;.json, which is an array of ticket objects. Single
		/// throws if no ticket, or more than one, has the ID.
		/// </summary>
		static JObject ServerTicket (string data, string user, string id) =>
			JArray.Parse (File.ReadAllText (Path.Combine (data, "server", "tickets", user + ".json"))).OfType<JObject> ().Single (t => (string) t["ID"] == id);

		[Fact]
		public void Opening_My_tickets_downloads_the_users_tickets_and_lists_them ()
		{
			var run = DeviceRun.Run (Then (LogInFirstUser, "tap My tickets"));
			// The expected text includes the screen dump's indentation, so the checks also fix
			// each title's depth next to its subtitle.
			Assert.Contains ("\"Day pass\"\n              TextView #subtitle_one \"Tap to activate\"", run.Last);
			Assert.Contains ("\"Charge pack (2 of 2)\"\n              TextView #subtitle_one \"Tap to activate\"", run.Last);
			Assert.Contains ("\"Month pass\"\n              TextView #subtitle_one \"Expired Saturday, 03 February 2024\"", run.Last);
			// A ticket's parts are not tickets, also those in a group of the ticket's.
			Assert.DoesNotContain ("\"Scan at the charger\"", run.Last);
			Assert.DoesNotContain ("\"Activate now\"", run.Last);
		}

		[Fact]
		public void The_wallet_sorts_the_tickets_into_three_tabs_and_opens_a_ticket ()
		{
			var run = DeviceRun.Run (Then (LogInFirstUser, "tap My tickets", "tap Ticket wallet", "tap Expired (1)", "tap Available (5)", "tap Week pass"));
			var wallet = After (run, "tap Ticket wallet");
			Assert.Contains ("== TicketWalletActivity", wallet);
			foreach (var tab in new[] { "Active (0)", "Available (5)", "Expired (1)" })
				Assert.Contains ("TextView #action_item \"" + tab + "\"", wallet);
			Assert.Contains ("\"Month pass\"\n        TextView #txtView_CellTimeStamp \"Purchased Tue 2 Jan 2024 at 09:05\"\n        TextView #txtView_CellExpiry \"Expired Sat 3 Feb 2024 at 08:00\"",
				After (run, "tap Expired (1)"));
			var available = After (run, "tap Available (5)");
			foreach (var ticket in new[] { "Day pass", "Week pass", "Weekend pass", "Charge pack (1 of 2)", "Charge pack (2 of 2)" })
				Assert.Contains ("TextView #txtView_Title \"" + ticket + "\"", available);
			Assert.StartsWith ("tap Week pass\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity > TicketWalletActivity) ==", run.Last);
			Assert.Contains ("Button #btnActivateTicket \"Activate now\"", run.Last);
		}

		[Fact]
		public void Activating_a_ticket_starts_its_countdown_shows_its_code_tells_the_server_and_sets_an_alert ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (LogInFirstUser, "tap My tickets", "tap Week pass", "tap Activate now", "tap OK", "wait 1", "alarm", "back", "tap Ticket wallet"));
			Assert.Contains ("-- dialog \"Are you sure?\" --\n  TextView #title \"Are you sure?\"\n  TextView #message \"If you activate this now it will expire on ",
				After (run, "tap Activate now"));
			var active = After (run, "wait 1", 2);
			// Seven days less the seconds the run has taken leaves 6 whole days.
			Assert.Contains ("TextView #tvCountdownDays \"6\"", active);
			Assert.DoesNotContain ("Activate now", active);
			// The code (a script the app runs) shows in the drawer once the ticket is active.
			Assert.Contains ("FrameLayout #navigation_drawer", active);
			Assert.Contains ("\"Hold this code to the charger's reader\"", active);
			// After confirming, no dialog is left open.
			Assert.DoesNotContain ("-- dialog", active);
			Assert.DoesNotContain ("EXPIRED", active);

			var expiry = DateTime.Parse ((string) ServerTicket (data, "u-1001", "T-SEED0WEEK")["Expiry"]).ToUniversalTime ();
			// The ten-minute window allows for the time between activation and this check.
			Assert.InRange (expiry, DateTime.UtcNow.AddDays (7).AddMinutes (-10), DateTime.UtcNow.AddDays (7));
			// The alarm step fires the alert set at activation, and the alert's time matches the
			// server's expiry written in UTC.
			Assert.Matches ("notification \\d+: Week pass runs out soon - It runs out at " + expiry.ToString ("HH:mm") + " UTC", After (run, "alarm"));

			Assert.Contains ("TextView #action_item \"Active (1)\"", run.Last);
			// The trailing text is cut off after the hours, because the minutes depend on how long
			// the run took.
			Assert.Contains ("\"Week pass\"\n        TextView #txtView_CellTimeStamp \"Purchased Tue 2 Jan 2024 at 09:05\"\n        TextView #txtView_CellExpiry \"Expires in 6 days,  23 hours,  ",
				run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void An_activation_made_offline_is_sent_when_the_wallet_opens ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (LogInFirstUser, "tap My tickets", "network off", "tap Day pass", "tap Activate now", "tap OK", "wait 1"));
			// 24 hours less the elapsed seconds leaves 23 in the hours field.
			Assert.Contains ("TextView #tvCountdownHours \"23\"", run.Last);
			// While offline the server's ticket still has no expiry.
			Assert.Null (ServerTicket (data, "u-1001", "T-SEED0DAY1")["Expiry"]);

			// A second run on the same folder starts with the activation still queued, and opening
			// the wallet sends it.
			var later = DeviceRun.RunIn (data, "tap My tickets", "tap Ticket wallet", "wait 1");
			Assert.Contains ("TextView #action_item \"Active (1)\"", later.Last);
			var expiry = DateTime.Parse ((string) ServerTicket (data, "u-1001", "T-SEED0DAY1")["Expiry"]).ToUniversalTime ();
			Assert.InRange (expiry, DateTime.UtcNow.AddDays (1).AddMinutes (-10), DateTime.UtcNow.AddDays (1));
		}

		[Fact]
		public void Tickets_on_another_phone_move_here_on_request_and_the_expired_tab_shows_the_newest_five ()
		{
			// The home, wait and resume steps start the check-in that happens on return, and the
			// final OK accepts the offer to show all expired tickets.
			var run = DeviceRun.Run (Then (LogInSecondUser, "home", "wait 3", "resume", "tap My tickets", "tap Ticket wallet", "tap ticketUnlockButton",
				"tap Reset tickets", "tap OK", "wait 1", "tap Expired (8)", "tap Available (1)", "tap Expired (8)", "tap OK"));
			// The check-in on coming back says the tickets are on another phone.
			var elsewhere = After (run, "tap Ticket wallet");
			Assert.Contains ("TextView #tickeUnlockTextView \"Your tickets are on another device.\"", elsewhere);
			// While the tickets are on another phone, the wallet lists none of them.
			Assert.Contains ("TextView #action_item \"Expired (0)\"", elsewhere);
			Assert.Contains ("toast: Your tickets have been moved to this device", After (run, "tap ticketUnlockButton"));

			// The day pass whose time to activate ran out is expired, and the server told.
			Assert.Contains ("TextView #txtView_CellExpiry \"Available until Thu 31 Dec 2099 at 23:00\"", After (run, "tap Available (1)"));
			string[] newest = { "Wed 10 Jul 2024", "Mon 10 Jun 2024", "Fri 10 May 2024", "Wed 10 Apr 2024", "Sun 31 Mar 2024 at 23:00. Expired due to Timeout" };
			foreach (var expired in run.Screens.Where (s => s.StartsWith ("tap Expired (8)\n")))
			{
				// The first four lines compare only their first 15 characters, the weekday and
				// date, and ignore the time. The fifth is compared whole, so its timeout reason is
				// checked as well.
				Assert.Equal (newest, ExpiryLines (expired).Select (l => l.Substring ("Expired ".Length)).Select ((l, i) => i == 4 ? l : l.Substring (0, 15)));
				// Both visits to the expired tab, before and after the visit to the available tab,
				// are limited to the newest five.
				Assert.Contains ("toast: Showing 5 out of 8 expired tickets - show all?", expired);
			}
			// All of them, still the newest first.
			var all = ExpiryLines (run.Last);
			Assert.Equal (8, all.Count);
			Assert.StartsWith ("Expired Wed 10 Jul 2024", all[0]);
			Assert.StartsWith ("Expired Wed 10 Jan 2024", all[7]);
		}

		/// <summary>
		/// Takes the text between the first quote and the closing quote of each expiry cell. A line
		/// with no quote would be kept whole, because IndexOf returns -1.
		/// </summary>
		static List<string> ExpiryLines (string screen) =>
			screen.Split ('\n').Where (l => l.Contains ("#txtView_CellExpiry")).Select (l => l.Substring (l.IndexOf ('"') + 1).TrimEnd ('"')).ToList ();

		[Fact]
		public void A_ticket_refunded_on_the_server_is_expired_at_the_next_check_in ()
		{
			using var data = new DataFolder ();
			// The check-in after home, wait and resume finds the refund and moves the weekend
			// pass, which takes the available count from 5 to 4.
			var run = DeviceRun.RunIn (data, Then (LogInFirstUser, "tap My tickets", "home", "wait 3", "resume", "wait 1", "tap Ticket wallet", "tap Expired (2)"));
			Assert.Contains ("TextView #action_item \"Available (4)\"", run.Last);
			Assert.Matches ("\"Weekend pass\"\n.*\n        TextView #txtView_CellExpiry \"Expired [^\"]*\\. Expired due to Cancellation\"", run.Last);
			var expiry = DateTime.Parse ((string) ServerTicket (data, "u-1001", "T-SEED0WKND")["Expiry"]).ToUniversalTime ();
			// The forced expiry is set to the time of the check-in, so the server's value falls
			// within the last ten minutes.
			Assert.InRange (expiry, DateTime.UtcNow.AddMinutes (-10), DateTime.UtcNow);
		}

		[Fact]
		public void Activating_the_first_day_of_a_pack_gives_the_second_its_deadline ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (LogInFirstUser, "tap My tickets", "tap Charge pack (2 of 2)", "tap Activate now", "tap OK", "back",
				"tap Charge pack (1 of 2)", "tap Activate now", "tap OK", "wait 1", "back", "tap Ticket wallet", "tap Available (4)"));
			// The first "Activate now" belongs to the second ticket of the pack and is refused
			// because the first is not active yet.
			Assert.Contains ("TextView #message \"You must activate this ticket first: /  / Charge pack (1 of 2)\"", After (run, "tap Activate now"));
			// The deadline is 30 days after activation, shown in local time and formatted with the
			// invariant culture to match the screen.
			var deadline = DateTime.UtcNow.AddDays (30).ToLocalTime ().ToString ("ddd d MMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
			Assert.Contains ("\"Charge pack (2 of 2)\"\n        TextView #txtView_CellTimeStamp \"Purchased Tue 2 Jan 2024 at 09:05\"\n        TextView #txtView_CellExpiry \"Available until " + deadline,
				run.Last);
			Assert.NotNull (ServerTicket (data, "u-1001", "T-SEED0PK02")["Tags"]["Ticket.Timeout"]);
			// The server took the deadline, so the phone keeps no deadline waiting to be sent.
			var waiting = File.ReadAllText (Path.Combine (data, "app", "files", ".config", "ticket_timeouts"), Encoding.Latin1);
			Assert.DoesNotContain ("T-SEED0PK02", waiting);
		}

		[Fact]
		public void The_word_of_the_day_pass_shows_the_days_watermark ()
		{
			var run = DeviceRun.Run ("tap OK", "tap My tickets", "tap Word of the day");
			// The watermark: MD5 of "<hours since 1970 / 24>|24|<seed>"; hex digits 2-3 pick the word.
			int day = (int) Math.Floor ((DateTime.UtcNow - new DateTime (1970, 1, 1)).TotalHours) / 24;
			// ToHexString returns uppercase hex, and the seed must be the pass's own seed.
			string hash = Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (day + "|24|5EED0F0DA7C0DE01")));
			var words = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Assets", "ticketwords.txt")).Split ('\n');
			// Substring (1, 2) takes the second and third hex digits, 00 to FF, so the index is
			// between 0 and 255 and the word list needs at least 256 lines.
			string word = words[Convert.ToInt32 (hash.Substring (1, 2), 16)].ToUpperInvariant ();
			Assert.Contains ("FrameLayout #layout_animated\n                LinearLayout #layout_ticket_code\n                  AutoResizeTextView #txtTicketCode \"" + word + "\"", run.Last);
			Assert.DoesNotContain ("EXPIRED", run.Last);
		}

		[Fact]
		public void A_ticket_opened_at_a_time_still_to_come_stays_expired_for_the_clock_on_later_starts ()
		{
			using var data = new DataFolder ();
			// This first run saves the day pass's last-opened time to the phone's config.
			DeviceRun.RunIn (data, Then (LogInFirstUser, "tap My tickets", "tap Ticket wallet"));
			// The day pass's last opening is put a century on (the clock was set back), then back again (the clock caught up).
			string saved = Path.Combine (data, "app", "files", ".config", "ticket_last_opened");
			void Century (string from, string to) =>
				File.WriteAllText (saved, Regex.Replace (File.ReadAllText (saved, Encoding.Latin1), "(T-SEED0DAY1.{1,10}?)" + from, "${1}" + to, RegexOptions.Singleline), Encoding.Latin1);
			Century ("20", "21");
			// My tickets finds it this time; the wallet, on the next start, still knows.
			DeviceRun.RunIn (data, "tap My tickets");
			Century ("21", "20");
			var run = DeviceRun.RunIn (data, "tap My tickets", "tap Ticket wallet", "tap Expired (3)", "tap Day pass", "refresh");
			// The third run, after the clock has caught up, still counts the day pass as expired.
			Assert.Contains ("TextView #action_item \"Available (3)\"", After (run, "tap Ticket wallet"));
			Assert.Contains ("TextView #txtView_Title \"Day pass\"", After (run, "tap Expired (3)"));
			Assert.Contains ("AutoResizeTextView #txtVoucherExpired \"EXPIRED\"", After (run, "tap Day pass"));
			// The refresh step shows the reason the day pass expired.
			Assert.Contains ("AutoResizeTextView #txtVoucherExpiredAR \"This ticket expired because the device clock was changed.\"", run.Last);
		}

		[Fact]
		public void Scanning_a_ticket_code_from_the_scan_a_code_picker_and_from_the_scan_action_checks_the_ticket_and_a_web_address_opens_in_the_web_view ()
		{
			using var data = new DataFolder ();
			// Each QrCode call saves a picture of the text in the data folder, which a camera step
			// then feeds to the scanner.
			string picture = data.QrCode ("GC771204");
			// A web address on this phone: nothing listens there.
			string poster = data.QrCode ("http://127.0.0.1:9/poster/42");
			var run = DeviceRun.RunIn (data, "tap OK", "tap Scan a code", "camera " + picture, "back", "tap My tickets", "tap Check a ticket", "camera " + picture,
				"back", "tap Check a ticket", "camera " + poster);
			Assert.StartsWith ("tap Scan a code\n== ZxingActivity", After (run, "tap Scan a code"));
			Assert.Contains ("TextView #textViewTop \"Check a ticket or open a poster's link\"", After (run, "tap Scan a code"));
			Assert.StartsWith ("tap Check a ticket\n== ZxingActivity", After (run, "tap Check a ticket"));
			// Both scans of the ticket code, from the picker and from the tickets page, must give
			// the same check result.
			foreach (var result in run.Screens.Where (s => s.StartsWith ("camera " + picture)))
			{
				Assert.Contains ("TextView \"Ticket not activated yet\"", result);
				Assert.Contains ("\"Ticket\"\n              TextView #subtitle_one \"Week pass\"", result);
				Assert.Contains ("\"Holder\"\n              TextView #subtitle_one \"Alex\"", result);
			}
			Assert.StartsWith ("camera " + poster + "\n== WebViewActivity", run.Last);
			Assert.Contains ("http://127.0.0.1:9/poster/42", run.Last);
		}

		[Fact]
		public void A_tickets_list_and_state_follow_its_expiry_timeout_forced_expiry_and_the_clock ()
		{
			// The object is built without its constructor, so only the lists and dictionaries set
			// below exist, and the voucher methods must find what they read there.
			var app = (CoreApplication) RuntimeHelpers.GetUninitializedObject (typeof (CoreApplication));
			app.ListActiveVouchers = new List<Node.Voucher> ();
			app.ListAvailableVouchers = new List<Node.Voucher> ();
			app.ListExpiredVouchers = new List<Node.Voucher> ();
			// The "tampered" ID is in the tampered list, so that ticket is expired however its
			// dates look.
			app.VouchersTimeTampered = new List<string> { "tampered" };
			// The "u" format writes universal time. One ticket was last shown a day ago and the
			// other is shown a day ahead.
			app.TicketsLastDisplayed = new Dictionary<string, string> {
				["seen-before"] = DateTime.UtcNow.AddDays (-1).ToString ("u"),
				["seen-later"] = DateTime.UtcNow.AddDays (1).ToString ("u"),
			};
			string Hours (int h) => DateTime.UtcNow.AddHours (h).ToString ("u");
			Node.Voucher Ticket (string id, string expiry = null, string timeout = null, bool forced = false)
			{
				// Tags is always present so that a timeout can be added to it.
				var json = new JObject { ["ID"] = id, ["Type"] = "Node.Voucher", ["Name"] = id, ["IsTicket"] = "true", ["Tags"] = new JObject () };
				if (expiry != null) json["Expiry"] = expiry;
				if (timeout != null) json["Tags"]["Ticket.Timeout"] = timeout;
				if (forced) json["ForceExpired"] = "true";
				return (Node.Voucher) NodeFactory.GetNode (json);
			}
			// In these cases, Hours (1) is an hour from now and Hours (-1) an hour ago, used
			// either as the expiry or as the timeout for activation.
			var tickets = new[] {
				Ticket ("ready"), Ticket ("running", Hours (1)), Ticket ("used", Hours (-1)),
				Ticket ("ready-until", timeout: Hours (1)), Ticket ("too-late", timeout: Hours (-1)), Ticket ("running-too-late", Hours (1), Hours (-1)),
				Ticket ("forced", forced: true), Ticket ("tampered"), Ticket ("seen-before"), Ticket ("seen-later"),
			};

			// The method fills the three lists on app and returns the tickets that have just timed
			// out.
			var timedOut = Voucher.PopulateVoucherDataLists (tickets, new NodeStore (), app);
			// A ticket with no expiry is available, as long as its timeout has not passed and its
			// last-shown time is not in the future.
			Assert.Equal (new[] { "ready", "ready-until", "seen-before" }, app.ListAvailableVouchers.Select (v => v.ID));
			Assert.Equal (new[] { "running" }, app.ListActiveVouchers.Select (v => v.ID));
			// The expired IDs are sorted back into input order, so the order inside the list
			// itself is not checked.
			Assert.Equal (new[] { "used", "too-late", "running-too-late", "forced", "tampered", "seen-later" }, app.ListExpiredVouchers.Select (v => v.ID).OrderBy (id => Array.FindIndex (tickets, t => t.ID == id)));
			// Those out of time to activate expire at their timeout, for that reason; the server is to be told.
			Assert.Equal (new[] { "too-late", "running-too-late" }, timedOut.Select (v => v.ID));
			Assert.All (timedOut, v => Assert.Equal ("Timeout", v.GetTag ("Ticket.ExpiryReason")));
			// The expiry is set to the timeout, an hour ago, give or take a minute.
			Assert.All (timedOut, v => Assert.InRange (v.Expiry, DateTime.UtcNow.AddHours (-1).AddMinutes (-1), DateTime.UtcNow.AddHours (-1).AddMinutes (1)));
			// A ticket last shown at a time still to come means the clock was put back: it stays expired.
			Assert.InRange (app.TicketsLastDisplayed["seen-before"].ToUTCDateTime ().ToUniversalTime (), DateTime.UtcNow.AddMinutes (-1), DateTime.UtcNow.AddMinutes (1));

			// These tickets are built again, while app still records "seen-later" as shown a day
			// ahead.
			var states = new[] { Ticket ("ready"), Ticket ("running", Hours (1)), Ticket ("used", Hours (-1)), Ticket ("too-late", timeout: Hours (-1)), Ticket ("seen-later") }
				.Select (t => Voucher.GetVoucherStatus (t, app));
			// A last-shown time in the future gives invalid, not expired.
			Assert.Equal (new[] { Voucher.VoucherStatus.available, Voucher.VoucherStatus.active, Voucher.VoucherStatus.expired, Voucher.VoucherStatus.expired, Voucher.VoucherStatus.invalid }, states);
		}
	}
}
