// Forms: each form control keeps its value in the app's form values, a button sends them to the server
// (Workflows/HandleEventWithNode, c3-controlvals), and the app carries out the client actions of the reply.
// The brand's forms: "Contact us", "My saved cards" and the wallet's "Add a card" form.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	public class FormsTests
	{
		static readonly string[] ContactUs = { "tap OK", "tap Contact us" };

		// Fills in the required fields: the name and the message (the email is the second text field).
		static readonly string[] NameAndMessage = { "type \"Your name\" Alice", "type formTextbox#3 Hello there" };

		static readonly string[] AddACard = {
			"tap Saved cards", "tap + Saved cards", "type \"Card number\" 4111111111111111",
			"type \"Expiry date (MM/YY)\" 12/30", "type \"Name on the card\" A Smith", "tap Add card", "back",
		};

		/// <summary>A receipt line: the control's name, then what the server received.</summary>
		static void Received (string screen, string name, string value)
		{
			Assert.Matches ("TextView #title \"" + Regex.Escape (name) + "\"\\n\\s*TextView #subtitle_one \"" + Regex.Escape (value), screen);
		}

		/// <summary>A small photo (40 x 30, shades of colour) for the camera or the gallery.</summary>
		static string Photo (DataFolder data) =>
			data.Picture (40, 30, Enumerable.Range (0, 40 * 30).Select (i => unchecked ((int) 0xFF000000) | (i % 40 * 6) << 16 | (i / 40 * 8) << 8 | 120).ToArray ());

		[Fact]
		public void The_contact_form_sends_the_value_of_every_control_and_goes_back_where_it_came_from ()
		{
			using var data = new DataFolder ();
			string photo = Photo (data);
			var run = DeviceRun.RunIn (data, Then (ContactUs, NameAndMessage,
				"type formTextbox#2 alice@example.com",
				"type formTextbox#4 ring the garage",                       // a note kept on the phone only
				"tap General", "tap Billing",                              // list box
				"tap m_toggle_Switch",                                     // toggle: on -> off
				"tap editTextTimeDialog#2", "type DatePicker 2025-06-01", "tap Set",
				"tap editTextTimeDialog#3", "type TimePicker 14:30", "tap OK",
				"tap A favourite: tap to undo",                            // image toggle: on -> off
				"tap ImageView#6", "tap ImageView#5", "tap ImageView#6",   // option picker: the second of three, again
				"tap Text message",                                        // order group: Text message off
				"tap Add a photo", "tap Camera", "camera " + photo,        // image picker
				"tap Recommend us to a friend", "pick contact \"Jo Bloggs\" \"07700 900456\"", "tap 07700 900456",
				"tap Send", "back", "tap Contact us"));

			var form = run.Screens[run.Screens.Count - 4];
			Assert.Contains ("Switch #m_toggle_Switch [ ]", form);
			Assert.Contains ("EditText #editTextTimeDialog \"1 Jun 2025\"", form);
			Assert.Contains ("EditText #editTextTimeDialog \"14:30\"", form);
			Assert.Contains ("ImageView desc \"Not a favourite: tap to make this site a favourite\"", form);
			Assert.Contains ("TextView #txtSubtitleOne \"Tap to replace this photo\"", form);
			Assert.Contains ("TextView #txtSubtitleOne \"Mobile 07700 900456\"", form, StringComparison.OrdinalIgnoreCase);

			var receipt = run.Screens[run.Screens.Count - 3];
			Assert.Contains ("TextView \"Thank you, Alice\"", receipt);
			Assert.Contains ("toast: Your message has been sent", receipt);
			Received (receipt, "Email", "alice@example.com");
			Received (receipt, "Message", "Hello there");
			Received (receipt, "Topic", "Billing");
			Received (receipt, "Reply by email", "Off");
			Received (receipt, "Date of your visit", "1 June 2025");
			Received (receipt, "Time of your visit", "14:30");
			Received (receipt, "Make this site a favourite", "Off");
			Received (receipt, "How was it?", "Good");
			Received (receipt, "How may we contact you?", "Email, Post");
			Received (receipt, "Add a photo", "Photo (");
			Assert.Matches ("TextView #title \"Recommend us to a friend\"\\n\\s*TextView #subtitle_one \"(?i:mobile) 07700 900456\"", receipt);
			Assert.DoesNotContain ("ring the garage", receipt);

			// The server kept the values it was sent (the note stayed on the phone).
			var sent = (JObject) data.ServerLog ("submissions").Single ()["Values"];
			Assert.Equal ("Alice", (string) sent["gc-f-name"]);
			Assert.Equal ("Email|Text message|Post|^1|0|1|", (string) sent["gc-f-contact-prefs"]);
			Assert.Null (sent["gc-f-note"]);

			// Back from the reply is the page the form was opened from; the form opens again empty,
			// loaded afresh (its count of messages sent).
			Assert.StartsWith ("back\n== ABS_Browser_Activity ==", run.Screens[run.Screens.Count - 2]);
			Assert.Contains ("\"We read every message. Sent from this phone so far: 1\"", run.Last);
			Assert.Equal (4, Count (run.Last, "EditText #formTextbox \"\""));
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void A_refused_form_shows_why_and_its_send_button_works_again ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (ContactUs, "tap Text message", "tap Send", "tap OK", "tap Post",
				"tap Add a photo", "tap Gallery", "pick image " + Photo (data), "type \"Your name\" Alice", "type formTextbox#3 Hello there", "tap Send"));

			var refused = run.Screens[4];
			Assert.Contains ("TextView #message \"Please fill in: Your name, Message\"", refused);
			// The controls the refusal updated show their rows once.
			Assert.Equal (1, Count (refused, "TextView #Title \"Text message\""));
			Assert.Equal (3, Count (refused, "ImageView \n"));

			// The button was disabled by the tap and enabled again by the refusal.
			Assert.StartsWith ("tap Send\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Last);
			Assert.Contains ("TextView \"Thank you, Alice\"", run.Last);
			// The rows rebuilt by the refusal kept the choices: Text message stays off.
			Received (run.Last, "How may we contact you?", "Email\"");
			Received (run.Last, "Add a photo", "Photo (");

			// A photo from the downloads provider, whose document id is "raw:" and the file's path.
			using var downloads = new DataFolder ();
			var picked = DeviceRun.RunIn (downloads, Then (ContactUs, "tap Add a photo", "tap Gallery",
				"answer ok content://com.android.providers.downloads.documents/document/raw%3A" + Uri.EscapeDataString (Photo (downloads))));
			Assert.Contains ("TextView #txtSubtitleOne \"Tap to replace this photo\"", picked.Last);
		}

		[Fact]
		public void A_card_added_through_the_wallet_form_is_picked_removed_and_cleared ()
		{
			var run = DeviceRun.Run (Then ("tap OK", "tap My saved cards", "tap Remove this card", "tap OK", "tap Saved cards", "tap + Saved cards",
				"type \"Card number\" 4111111111111111", "type \"Expiry date (MM/YY)\" 13/30", "type \"Expiry date (MM/YY)\" 12/30",
				"type \"Name on the card\" A Smith", "enter", "back", "tap Remove this card", AddACard,
				"tap Remove all cards", "tap Cancel", "tap Remove all cards", "tap OK", "tap OK", "tap My saved cards"));

			Assert.Contains ("TextView #message \"Please choose a card first\"", After (run, "tap Remove this card"));
			Assert.Contains ("EditText #formTextbox \"4111 1111 1111 1111\"", After (run, "type \"Card number\" 4111111111111111"));
			Assert.Contains ("EditText #formTextbox \"13/30\" (tinted red)", After (run, "type \"Expiry date (MM/YY)\" 13/30"));
			Assert.Contains ("EditText #formTextbox \"12/30\" (focus)", After (run, "type \"Expiry date (MM/YY)\" 12/30"));

			// Enter in the last field sends the form; the reply adds the card to the phone's wallet.
			Assert.Contains ("TextView \"Card added\"", After (run, "enter"));
			Assert.Contains ("toast: Visa ending 1111 added", After (run, "enter"));
			// The form left the back stack: back returns to the picker, which shows the new card.
			Assert.StartsWith ("back\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", After (run, "back"));
			Assert.Contains ("TextView #txtSubtitleOne \"Visa ending 1111\"", After (run, "back"));

			Assert.Contains ("toast: Visa ending 1111 removed", After (run, "tap Remove this card", 2));
			Assert.Contains ("TextView #txtSubtitleOne \"Tap here\"", After (run, "tap Remove this card", 2));

			Assert.Contains ("TextView #txtSubtitleOne \"Visa ending 1111\"", After (run, "back", 2));
			Assert.Contains ("TextView #message \"Remove every saved card from this phone?\"", After (run, "tap Remove all cards"));
			Assert.Contains ("TextView #txtSubtitleOne \"Visa ending 1111\"", After (run, "tap Cancel"));
			Assert.Contains ("TextView #message \"Your saved cards have been removed from this phone\"", After (run, "tap OK", 3));
			// The alert closes the page; the page opened again has no card to show.
			Assert.StartsWith ("tap OK\n== ABS_Browser_Activity ==", After (run, "tap OK", 4));
			Assert.Contains ("TextView #txtSubtitleOne \"Tap here\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_saved_cards_page_lists_each_card_through_its_iterator ()
		{
			var run = DeviceRun.Run (Then ("tap OK", "tap My saved cards", AddACard, "tap Saved cards", "tap + Saved cards",
				"type \"Card number\" 5555555555554444", "type \"Expiry date (MM/YY)\" 06/29", "type \"Name on the card\" A Smith", "tap Add card", "back",
				"back", "tap My saved cards", "tap Saved cards", "tap Visa ending 1111", "tap Remove this card", "back", "tap My saved cards"));
			var listed = After (run, "tap My saved cards", 2);
			Assert.Contains ("TextView #title \"Visa ending 1111\"\n              TextView #subtitle_one \"Expires 12/30\"", listed);
			Assert.Contains ("TextView #title \"Mastercard ending 4444\"\n              TextView #subtitle_one \"Expires 06/29\"", listed);
			Assert.DoesNotContain ("TextView #title \"Visa ending 1111\"", run.Last);
			Assert.Contains ("TextView #title \"Mastercard ending 4444\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void A_logged_in_user_fills_the_form_with_their_account_details_in_place ()
		{
			var run = DeviceRun.Run (Then ("tap OK", LogIn, "tap Contact us", "tap Use my account details"));
			Assert.StartsWith ("tap Use my account details\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Last);
			Assert.Contains ("EditText #formTextbox \"Alex Tester\"", run.Last);
			Assert.Contains ("EditText #formTextbox \"alex.tester@example.com\"", run.Last);
		}

		[Fact]
		public void The_chosen_start_page_replaces_the_apps_root ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Start page", "tap Home", "tap Shop", "tap Use this start page", "back", "back");
			Assert.Contains ("toast: The app now starts with Shop", run.Screens[5]);
			Assert.StartsWith ("back\n== ABS_Browser_Activity ==", run.Last);
			Assert.Contains ("TextView \"Shop\"", run.Last);
			Assert.Contains ("\"Day pass\"", run.Last);
			Assert.DoesNotContain ("\"Charge points\"", run.Last);
		}

		[Fact]
		public void A_time_picker_without_a_time_stays_empty_west_of_Greenwich_and_can_be_cleared ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, new Dictionary<string, string> { ["TZ"] = "America/New_York" }, Then (ContactUs, NameAndMessage,
				"tap editTextTimeDialog#3", "type TimePicker 06:30", "tap OK",
				"tap editTextTimeDialog#3", "type TimePicker 08:15", "tap OK", "tap imgClearTime#2",
				"tap editTextTimeDialog#3", "type TimePicker 09:00", "tap OK", "tap Send"));

			Assert.Contains ("EditText #editTextTimeDialog \"\" hint \"tap here\"\n            ImageView #imgClearTime\n            ImageView desc", run.Screens[2]);
			Assert.DoesNotContain ("toast:", run.Screens[2]);
			Assert.Contains ("toast: Please choose a time after 07:00", run.Screens[7]);
			Assert.Contains ("EditText #editTextTimeDialog \"08:15\" hint \"tap here\" (focus)\n            ImageView #imgClearTime", run.Screens[10]);
			Assert.Contains ("EditText #editTextTimeDialog \"\" hint \"tap here\"", run.Screens[11]);
			Received (run.Last, "Time of your visit", "09:00");
		}
	}
}
