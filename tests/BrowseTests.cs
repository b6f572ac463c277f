// Browsing: each kind of node on a screen (labels with markdown and scripts, images and their taps, rows,
// section headers, collapsible sets, data dictionaries, tabs, links to other screens and to the web view),
// the drawer, iterators, paging, both refreshes, the node cache across a restart, the hide rules; search
// and the bookmarks page; the language picker.
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	public class BrowseTests
	{
		static string Label (string text) => "TextView #browser_label_text_textview \"" + text + "\"";

		[Fact]
		public void A_page_shows_markdown_scripts_hide_rules_a_collapsible_set_and_a_row_of_pictures_that_go_back_and_home ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Charging guide", "tap Steps", "tap Refresh", "tap Back",
				"tap Search", "type Search guide", "wait 2", "tap Charging guide", "tap Home");
			var guide = After (run, "tap Charging guide");
			Assert.Contains (Label ("Plug in, then show your pass."), guide);
			// A javascript: name runs through the script engine, with the functions of utilities.js.
			Assert.Contains (Label ("Passes from 5.00"), guide);
			Assert.Contains (Label ("Our charge points are open day and night."), guide);
			Assert.DoesNotContain ("Opening in 2019.", guide);
			Assert.DoesNotContain ("As a member", guide);
			Assert.Contains ("\"Log in for members' prices\"", guide);
			// The steps start collapsed; tapping their header shows them.
			Assert.DoesNotContain ("Park next to a free charge point", guide);
			Assert.Contains ("\"Steps\"", guide);
			Assert.Contains (Label ("1. Park next to a free charge point"), After (run, "tap Steps"));
			// Three pictures whose widths add up to 100% share a row.
			Assert.Contains ("LinearLayout #layout_root\n              LinearLayout #m_layout_width\n                ImageView #m_imageView_image desc \"Back\"\n"
				+ "              LinearLayout #m_layout_width\n                ImageView #m_imageView_image desc \"Home\"\n"
				+ "              LinearLayout #m_layout_width\n                ImageView #m_imageView_image desc \"Refresh\"", guide);
			// "refresh" loads the page again; its label's script runs again.
			Assert.Contains (Label ("Passes from 5.00"), After (run, "tap Refresh"));
			Assert.StartsWith ("tap Back\n== ABS_Browser_Activity ==", After (run, "tap Back"));
			// Two screens up, "home" goes back to the root.
			Assert.StartsWith ("tap Charging guide\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", After (run, "tap Charging guide", 2));
			Assert.StartsWith ("tap Home\n== ABS_Browser_Activity ==", run.Last);
			Assert.Contains ("\"Welcome to Galnora Charge\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void Data_dictionaries_rows_tabs_and_a_web_page_with_its_script_rules_links_and_history_show_on_their_screens ()
		{
			var run = DeviceRun.Run ("tap OK", "tap About us", "tap Staffed hours by site", "tap Waterloo", "back", "tap How to charge",
				"tap What a pass costs", "network off", "tap How to charge", "back", "back", "network on", "tap Buy a pass");
			var about = After (run, "tap About us");
			Assert.Contains ("TextView #txtSectionName \"STAFFED SITES ARE OPEN\"", about);
			Assert.Contains ("TextView #title \"Monday to Friday\"\n              TextView #subtitle_one \"09:00 to 17:00\"", about);
			Assert.Contains ("TextView #title \"Phone\"\n              TextView #subtitle_one \"020 7946 0000\"", about);
			// The logo and the text beside it, 50% each, make a row.
			Assert.Contains ("LinearLayout #layout_root\n              LinearLayout #container\n                " + Label ("Since 2019"), about);
			var tabs = After (run, "tap Staffed hours by site");
			Assert.Contains ("TabLayout #tabLayout\n        TextView \"King's Cross\"\n        TextView \"Waterloo\"\n      ViewPager #viewpager\n        TextView \"Every day 07:00 to 22:00\"", tabs);
			Assert.Contains ("ViewPager #viewpager\n        TextView \"Weekdays 08:00 to 18:00\"", After (run, "tap Waterloo"));
			// The page's title and links show; a link loads in place through the activity's WebViewClient.
			string guide = "WebView #webview1 http://127\\.0\\.0\\.1:\\d+/media/guide\\.html \"How to charge\" link \"What a pass costs\" link \"Buy a pass\" ran \"document\\.body\\.className = 'in-app';\"\n";
			Assert.Matches ("== WebViewActivity .*\n" + guide, After (run, "tap How to charge"));
			Assert.Contains ("/media/prices.html \"Prices\" link \"How to charge\"\n", After (run, "tap What a pass costs"));
			Assert.Matches ("/media/guide\\.html error \"[^\"]+\"", After (run, "tap How to charge", 2));
			// Back goes through the pages seen.
			Assert.Contains ("/media/prices.html \"Prices\"", After (run, "back", 2));
			Assert.Matches (guide, After (run, "back", 3));
			// An internal:// link closes the screen and opens the app's page.
			Assert.StartsWith ("tap Buy a pass\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", run.Last);
			Assert.Contains ("TextView #title \"Day pass\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_drawer_opens_a_page_whose_iterator_says_there_are_no_tickets_and_paging_shows_more_at_the_end ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Open menu", "tap My tickets", "wait 2", "back", "tap Charging guide", "tap Questions and answers", "scroll");
			var drawer = After (run, "tap Open menu");
			Assert.Contains ("FrameLayout #navigation_drawer\n    FlowLayout #flowLayout\n      LinearLayout #layoutTextHolder\n        TextView #title \"Home\"", drawer);
			Assert.Contains ("TextView #title \"Language\"", drawer);
			// The "no tickets" content stays once the tickets have come (and the iterators are made again).
			Assert.Contains (Label ("You have no tickets yet"), After (run, "wait 2"));
			var first = After (run, "tap Questions and answers");
			Assert.Contains ("\"Can I share a pass?\"", first);
			Assert.DoesNotContain ("More questions", first);
			Assert.DoesNotContain ("What if a charger is broken?", first);
			Assert.Contains ("TextView #title \"Can I share a pass?\"\n              TextView #subtitle_one \"One car per pass\"\n            LinearLayout #layoutTextHolder\n"
				+ "              TextView #title \"What if a charger is broken?\"", run.Last);
			Assert.Contains ("\"Can I get a refund?\"", run.Last);
			Assert.DoesNotContain ("More questions", run.Last);
		}

		[Fact]
		public void An_inner_page_shows_its_pinned_cells_above_and_below_the_list_and_its_side_drawer_opens_by_a_swipe ()
		{
			var run = DeviceRun.Run ("tap OK", "tap About us", "tap Help desk", "swipe right", "back", "swipe right", "tap Questions and answers");
			var help = After (run, "tap Help desk");
			// The pinned cell is above the list, the footer cell below it.
			Assert.Matches ("#layoutPinToTopRow\n(.*\n){2}.*\"We answer 09:00 to 17:00, Monday to Friday\"\n        EndlessScrollView #endlessScrollView\n"
				+ "(.*\n){3}        LinearLayout #layoutFooter\n(.*\n){2}.*\"Write to us\"", help);
			Assert.DoesNotContain ("navigation_drawer", help);
			Assert.Contains ("FrameLayout #navigation_drawer\n    FlowLayout #flowLayout\n      LinearLayout #layoutTextHolder\n        TextView #title \"Questions and answers\"", After (run, "swipe right"));
			// Back closes the drawer and stays on the page.
			Assert.StartsWith ("back\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", After (run, "back"));
			Assert.DoesNotContain ("navigation_drawer", After (run, "back"));
			Assert.Contains ("TextView \"Questions and answers\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		/// <summary>The server's time on the screen ("{Time}" in the guide's nodes).</summary>
		static string Checked (string screen) => System.Text.RegularExpressions.Regex.Match (screen, "(Charger status checked at|Answers as of) [0-9:]+").Value;

		[Fact]
		public void A_pull_to_refresh_and_the_stores_refresh_of_an_expired_page_show_what_the_server_says_now ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Charging guide", "tap Questions and answers", "wait 2", "refresh", "scroll", "scroll", "back", "wait 8");
			var faq = After (run, "tap Questions and answers");
			Assert.StartsWith ("Answers as of ", Checked (faq));
			Assert.NotEqual (Checked (faq), Checked (After (run, "refresh")));
			// Paging after the refresh shows the next questions once.
			Assert.Single (System.Text.RegularExpressions.Regex.Matches (After (run, "scroll", 2), "\"Can I get a refund\\?\""));
			// The guide lives 2 seconds: while it shows, the store asks for it again by itself.
			var guide = After (run, "back");
			Assert.StartsWith ("Charger status checked at ", Checked (guide));
			Assert.NotEqual (Checked (guide), Checked (run.Last));
			// The script of a label is run again for its new content.
			Assert.Contains (Label ("Passes from 5.00"), run.Last);
			Assert.DoesNotContain ("javascript:", run.Output);
		}

		[Fact]
		public void Pages_seen_once_open_from_the_cache_when_the_app_restarts_without_a_server ()
		{
			using var data = new DataFolder ();
			DeviceRun.RunIn (data, "tap OK", "tap About us");
			var offline = DeviceRun.RunIn (data, null, new[] { "--server", "http://127.0.0.1:9" }, "tap About us");
			Assert.Contains ("\"Welcome to Galnora Charge\"", offline.Screens[0]);
			Assert.Contains ("toast: Unable to contact the server.", offline.Output);
			Assert.StartsWith ("tap About us\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", offline.Last);
			Assert.Contains ("\"Monday to Friday\"", offline.Last);
		}

		[Fact]
		public void A_page_once_opened_keeps_its_place_in_its_parents_list ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Shop", "tap Type 2 cable (5 m)", "back", "back", "tap Shop");
			Assert.Contains ("TextView #txtSectionName \"ACCESSORIES\"\n            LinearLayout #layoutTextHolder\n              TextView #title \"Type 2 cable (5 m)\"", run.Last);
		}

		[Fact]
		public void Logging_in_hides_what_is_for_visitors_and_shows_what_is_for_members ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Charging guide", "tap Log in for members' prices",
				"type formTextbox 07700 900123", "type formTextbox#2 1234", "tap cell_button_title_text_view", "back");
			Assert.StartsWith ("tap cell_button_title_text_view\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Screens[6]);
			Assert.Contains (Label ("As a member you charge at the standard price."), run.Screens[6]);
			Assert.DoesNotContain ("Log in for members' prices", run.Screens[6]);
			Assert.DoesNotContain ("\"Log in\"", run.Last);
		}

		[Fact]
		public void Typing_in_the_search_box_lists_what_matches_and_a_result_opens_its_page ()
		{
			var run = DeviceRun.Run ("tap OK", "tap Search", "type Search week pass", "wait 2", "tap Week pass", "back", "back", "tap My bookmarks");
			var results = After (run, "wait 2");
			Assert.Contains ("EditText #formTextbox \"week pass\" (focus)\n            LinearLayout #layoutTextHolder\n              TextView #title \"Week pass\"", results);
			Assert.DoesNotContain ("\"Day pass\"", results);
			Assert.Contains ("TextView \"Week pass\"", After (run, "tap Week pass"));
			Assert.Contains (Label ("You have not bookmarked anything yet"), run.Last);
		}

		[Fact]
		public void The_language_picker_switches_the_content_and_the_apps_own_strings ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, "tap OK", "tap Open menu", "tap Language", "tap Français", "tap Open menu", "tap Language", "tap Português (Brasil)",
				"tap Open menu", "tap Language", "network off", "tap English");
			Assert.Contains ("-- dialog \"Select language\" --", After (run, "tap Language"));
			var french = After (run, "tap Français");
			Assert.Contains ("\"Bienvenue chez Galnora Charge\"", french);
			Assert.Contains ("TextView #title \"Boutique\"", french);
			Assert.Contains ("Button #button2 \"Annuler\"", After (run, "tap Language", 2));
			// A language whose code is not all lower case.
			Assert.Contains ("\"Bem-vindo à Galnora Charge\"", After (run, "tap Português (Brasil)"));
			Assert.Contains ("-- dialog \"Escolha o idioma\" --", After (run, "tap Language", 3));
			Assert.Contains ("Button #button2 \"Cancelar\"", After (run, "tap Language", 3));
			// Offline the language stays, and nothing is left switching.
			Assert.Contains ("\"Bem-vindo à Galnora Charge\"", run.Last);
			Assert.DoesNotContain ("#progress", run.Last);

			var again = DeviceRun.RunIn (data, "tap Open menu", "tap Language", "tap English");
			Assert.Contains ("\"Bem-vindo à Galnora Charge\"", again.Screens[0]);
			Assert.Contains ("\"Welcome to Galnora Charge\"", again.Last);
		}
	}
}
