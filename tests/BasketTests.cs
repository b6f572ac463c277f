// Basket: orderables with options, adding to the basket (the add button, the count pictures), the
// basket bar and its maximum, taking items out, checkout (with and without a login) and what the
// server answers, "Buy again" (the basket filled by the server), and the payment pickers.
using System;
using System.IO;
using System.Linq;
using Core;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	/// <summary>
	/// Each test scripts a run of the app through DeviceRun and asserts on the text dumps of the
	/// screens it produced. The tests after the divider call Bucket and the option rules directly,
	/// with no run.
	/// </summary>
	public class BasketTests
	{
		/// <summary>
		/// Builds the basket bar exactly as the screen dump prints it, so the second line's
		/// indentation must match the dump; for example Bar ("1", "11.50") expects "1 item(s)"
		/// followed by "£11.50".
		/// </summary>
		static string Bar (string items, string total) =>
			"TextView #textViewBucketItems \"" + items + " item(s)\"\n          TextView #textViewBucketValue \"£" + total + "\"";

		/// <summary>
		/// The numbered boxes follow screen order: #2 is the rapid charger, #3 coffee, #4 valet
		/// parking and #5 the car wash, with the standard charger as the first box.
		/// </summary>
		[Fact]
		public void Options_keep_each_groups_minimum_and_maximum_and_go_into_the_basket_with_the_item ()
		{
			// The second tap on chkOptionChoice#2 comes after the extras, so the last screen also
			// shows that a one-only group ignores a tap on its ticked box.
			var run = DeviceRun.Run ("tap OK", "tap Shop", "tap Day pass", "tap chkOptionChoice#2", "tap chkOptionChoice#3", "tap chkOptionChoice#4",
				"tap chkOptionChoice#5", "tap chkOptionChoice#2", "tap Add to basket");
			// The screen just after opening the item shows the base price and each group before
			// any choice is made.
			var page = After (run, "tap Day pass");
			Assert.Contains ("\"£5.00\"", page);
			Assert.Contains ("\"Charger speed -  (only one option)\"", page);
			// The mandatory one-only group starts with its first choice already ticked.
			Assert.Contains ("\"Standard (7 kW) (£0.00)\"\n                  CheckBox #chkOptionChoice [x]", page);
			// One only: the rapid charger takes the place of the standard one, and stays when tapped again.
			foreach (var screen in new[] { After (run, "tap chkOptionChoice#2"), run.Last })
				Assert.Contains ("\"Standard (7 kW) (£0.00)\"\n                  CheckBox #chkOptionChoice [ ]\n              LinearLayout #layoutBrowserOrderableOptionItem\n                LinearLayout #layoutNavigationItemLabel\n                  TextView #txtOptionName \"Rapid (50 kW) (£2.00)\"\n                  CheckBox #chkOptionChoice [x]", screen);
			// Up to 2 extras: the third is refused.
			Assert.Contains ("\"Valet parking (£3.00)\"\n                  CheckBox #chkOptionChoice [x]", After (run, "tap chkOptionChoice#4"));
			// Coffee and valet already fill the extras maximum of 2, so the car wash box stays
			// unticked.
			Assert.Contains ("\"Car wash (£4.00)\"\n                  CheckBox #chkOptionChoice [ ]", After (run, "tap chkOptionChoice#5"));
			// 5.00 + 2.00 rapid + 1.50 coffee + 3.00 valet
			Assert.Contains (Bar ("1", "11.50"), run.Last);
			// Once the basket holds something, its button reads "Complete".
			Assert.Contains ("Button #buttonBucket \"Complete\"\n", run.Last);
			Assert.Contains ("toast: Your item has been added to your basket.", run.Last);
			// No line of the run's output may report a crash, across every step of the run.
			Assert.DoesNotContain ("crash:", run.Output);
		}

		/// <summary>
		/// The week pass costs 20.00, so each count shown is the count times 20.00.
		/// </summary>
		[Fact]
		public void The_count_pictures_set_how_many_go_in_and_the_basket_keeps_its_maximum ()
		{
			// The count starts at 1; five taps of "One more" would reach 6 but stop at the
			// maximum, and one "One fewer" brings it back to 4.
			var run = DeviceRun.Run ("tap OK", "tap Shop", "tap Week pass", "tap One more", "tap One more", "tap One more", "tap One more", "tap One more",
				"tap One fewer", "tap Put in the basket", "tap One more", "tap Add to basket", "back");
			// The first tap raises the count from 1 to 2: 2 × 20.00 = 40.00.
			Assert.Contains ("\"2 item(s) £40.00\"", After (run, "tap One more"));
			// The configured maximum is 5: the count stops there.
			Assert.Contains ("\"5 item(s) £100.00\"", After (run, "tap One more", 5));
			// 5 − 1 = 4 items, 4 × 20.00 = 80.00.
			Assert.Contains ("\"4 item(s) £80.00\"", After (run, "tap One fewer"));
			var added = After (run, "tap Put in the basket");
			Assert.Contains (Bar ("4", "80.00"), added);
			// The toast is plural when several copies go in at once; the singular form appears in
			// the options test.
			Assert.Contains ("toast: Your items have been added to your basket.", added);
			// 4 in the basket and 5 more would pass the maximum.
			var refused = After (run, "tap Add to basket");
			Assert.Contains ("toast: You can have at most 5 items in your basket.", refused);
			// A refused add leaves the bar as it was, and the bar is still unchanged after going
			// back.
			Assert.Contains (Bar ("4", "80.00"), refused);
			Assert.Contains (Bar ("4", "80.00"), run.Last);
		}

		[Fact]
		public void Items_come_out_of_the_basket_on_its_page_and_the_page_closes_when_it_is_empty ()
		{
			// The first "tap OK" answers the opening dialog, so the removal's OK taps come second
			// and third.
			var run = DeviceRun.Run ("tap OK", "tap Shop", "tap Type 2 cable (5 m)", "tap Add to basket", "back", "tap Week pass", "tap Add to basket", "back",
				"tap Your basket", "tap Type 2 cable (5 m)", "tap Cancel", "tap Type 2 cable (5 m)", "tap OK", "tap Week pass", "tap OK");
			var basket = After (run, "tap Your basket");
			Assert.Contains ("TextView \"Your basket\"", basket);
			Assert.Contains ("\"Type 2 cable (5 m)\"\n              TextView #subtitle_one \"£12.50\"", basket);
			// 12.50 for the cable plus 20.00 for the week pass gives 32.50.
			Assert.Contains (Bar ("2", "32.50"), basket);
			// The first tap on the cable was in the shop; the second, on the basket page, asks
			// before removing.
			Assert.Contains ("\"Remove this item from your basket?\"", After (run, "tap Type 2 cable (5 m)", 2));
			// Cancel removes nothing.
			Assert.Contains (Bar ("2", "32.50"), After (run, "tap Cancel"));
			// 32.50 − 12.50 = 20.00 with one item left.
			var one = After (run, "tap OK", 2);
			Assert.DoesNotContain ("\"Type 2 cable (5 m)\"", one);
			Assert.Contains (Bar ("1", "20.00"), one);
			// After the list redraws, the page still holds exactly one basket button line.
			Assert.Single (one.Split ('\n').Where (l => l.Contains ("#buttonBucket")));
			// The last one out: back on the shop, with an empty basket.
			Assert.StartsWith ("tap OK\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Last);
			Assert.Contains ("\"Buy again\"", run.Last);
			Assert.Contains (Bar ("0", "0.00"), run.Last);
		}

		[Fact]
		public void A_checkout_asks_for_a_login_then_the_basket_is_paid_for_ordered_and_emptied ()
		{
			// The folder holds the device log and the server files that are read after the run,
			// and it is disposed when the test ends.
			using var data = new DataFolder ();
			// The run buys a day pass with the rapid charger and coffee, which gives 5.00 + 2.00 +
			// 1.50 = 8.50.
			var run = DeviceRun.RunIn (data, "tap OK", "tap Shop", "tap Day pass", "tap chkOptionChoice#2", "tap chkOptionChoice#3", "tap Add to basket", "back",
				"tap Complete", "type formTextbox 07700 900123", "type formTextbox#2 1234", "tap cell_button_title_text_view", "tap Pay by card",
				"card 4111111111111112 12/30", "tap Scan your card", "tap OK", "pay ok", "tap Android Pay (CardEase)", "tap Buy with Android Pay", "back", "back");
			Assert.Contains (Bar ("1", "8.50"), After (run, "back"));
			// Without a login, Complete opens the login form; the typed phone and PIN are sent by
			// the cell_button tap.
			Assert.Contains ("TextView \"Log in\"", After (run, "tap Complete"));
			// The payment pickers for the basket's total; not paying (the default) or a bad card orders nothing.
			var checkout = After (run, "tap cell_button_title_text_view");
			Assert.Contains ("\"Total\"\n              TextView #subtitle_one \"£8.50\"", checkout);
			Assert.Contains ("TextView #title \"Scan your card\"", checkout);
			// Before "pay ok", the card picker comes back cancelled.
			Assert.Contains ("toast: Cancelled", After (run, "tap Pay by card"));
			// The entered card is refused before any payment is made.
			Assert.Contains ("\"The card number is not valid\"", After (run, "tap Scan your card"));
			// The picker shows the basket's total, not the price of a single item.
			Assert.Contains ("#checkPaymentTotalValue \"£8.50\"", After (run, "tap Android Pay (CardEase)"));
			var order = After (run, "tap Buy with Android Pay");
			// The order line names the chosen options in brackets after the item.
			Assert.Contains ("\"Day pass (Rapid (50 kW), Coffee while you wait)\"\n              TextView #subtitle_one \"£8.50\"", order);
			Assert.Contains ("\"1 ticket has been added to your wallet\"", order);
			Assert.Contains ("toast: Thank you for your order", order);
			Assert.Contains (Bar ("0", "0.00"), run.Last);

			// One payment, for the basket, with the CardEase token as the gateway gave it (the card's hash holds a '+').
			var payment = Assert.Single (data.ServerLog ("payments"));
			Assert.Equal ("8.50", (string) payment["Amount"]);
			// The hash is the first run of non-space characters after "CardHash: " in the device
			// log.
			var hash = System.Text.RegularExpressions.Regex.Match (File.ReadAllText (Path.Combine (data, "device.log")), @"CardHash: (\S+)").Groups[1].Value;
			// The hash is compared unaltered, followed by the '|' separator.
			Assert.StartsWith ("creditcall:" + hash + "|", (string) payment["Token"]);
			// Lines starting with // (after leading spaces) are dropped before the file is parsed
			// as a JSON array.
			var orders = JArray.Parse (string.Join ("\n", File.ReadAllLines (Path.Combine (data, "server", "orders", "u-1001.json")).Where (l => !l.TrimStart ().StartsWith ("//"))));
			// The last entry is the order placed by this run.
			var placed = (JObject) orders.Last;
			// The order and the payment are joined by the same PaymentID.
			Assert.Equal ((string) payment["PaymentID"], (string) placed["PaymentID"]);
			Assert.Equal ("8.50", (string) placed["Total"]);
			// Each option is recorded by the ID it had in the shop, in the order it was chosen.
			Assert.Equal (new[] { "gc-opt-speed-rapid", "gc-opt-extras-coffee" }, placed["Lines"][0]["Options"].Select (o => (string) o));
			string ticket = (string) placed["Tickets"][0];
			// The order's first ticket must also be present in the user's ticket file.
			Assert.Contains (JArray.Parse (File.ReadAllText (Path.Combine (data, "server", "tickets", "u-1001.json"))), t => (string) t["ID"] == ticket);
		}

		[Fact]
		public void Buy_again_fills_the_basket_with_the_last_order_and_checkout_takes_out_what_is_no_longer_sold ()
		{
			// The run logs in before opening the shop, so "Buy again" has a last order to draw on.
			var run = DeviceRun.Run (Then ("tap OK", LogIn, "tap Shop", "tap Buy again", "tap Complete", "tap OK", "tap Complete",
				"card 4111111111111111 12/30", "tap Scan your card", "back", "back"));
			var filled = After (run, "tap Buy again");
			// The day pass's chosen option is part of the day pass, not an item of its own.
			Assert.Contains (Bar ("3", "85.00"), filled);
			Assert.Contains ("\"Month pass\"", filled);
			// The first Complete reports the item that is no longer sold; after OK, the second
			// Complete goes on to payment.
			Assert.Contains ("\"Month pass is no longer on sale\"", After (run, "tap Complete"));
			var order = After (run, "tap Scan your card");
			// The day pass keeps the option chosen in the earlier order.
			Assert.Contains ("\"Day pass (Standard (7 kW))\"\n              TextView #subtitle_one \"£5.00\"", order);
			// Taking out the month pass drops the total from 85.00 to 25.00, so that line counted
			// for 60.00.
			Assert.Contains ("\"Total\"\n              TextView #subtitle_one \"£25.00\"", order);
			// The two items still on sale each give a ticket.
			Assert.Contains ("\"2 tickets have been added to your wallet\"", order);
			// Paid with a scanned card, the basket is emptied as with any other payment.
			Assert.Contains ("toast: Thank you for your order", order);
			Assert.Contains (Bar ("0", "0.00"), run.Last);
		}

		[Fact]
		public void Each_payment_picker_comes_back_unpaid_until_the_user_pays_and_then_hands_the_payment_to_the_server ()
		{
			using var data = new DataFolder ();
			// The first round of picker taps comes before "pay ok" and the card details, so each
			// ends unpaid; the second round repeats them and pays.
			var run = DeviceRun.RunIn (data, "tap OK", "tap Shop", "tap Charge bundle", "tap Pay by card", "tap Google Pay", "tap Google Pay (CardEase)",
				"tap Android Pay", "tap OK", "tap Android Pay (CardEase)", "back", "tap Pay with Adyen", "tap Pay", "tap Scan your card",
				"pay ok", "card 4111111111111111 12/30",
				"tap Pay by card", "back", "tap Google Pay", "back", "tap Google Pay (CardEase)", "back", "tap Android Pay", "back",
				"tap Android Pay (CardEase)", "tap Buy with Android Pay", "back", "tap Pay with Adyen", "tap Pay", "back", "tap Scan your card");
			// Without a count, each After finds the first round, where every picker closes back to
			// the item screen.
			foreach (var picker in new[] { "Pay by card", "Google Pay", "Google Pay (CardEase)" }) {
				Assert.StartsWith ("tap " + picker + "\n== ABS_Browser_Activity", After (run, "tap " + picker));
				Assert.Contains ("toast: Cancelled", After (run, "tap " + picker));
			}
			// These two pickers fail in their own way before paying, instead of cancelling.
			Assert.Contains ("\"Android Pay is not installed.\"", After (run, "tap Android Pay"));
			Assert.Contains ("Android Pay not available", After (run, "tap Android Pay (CardEase)"));
			Assert.Contains ("toast: An error occurred processing the payment", After (run, "tap Pay"));
			// In the first round, scanning a card stays two screens up on the item.
			Assert.StartsWith ("tap Scan your card\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", After (run, "tap Scan your card"));
			Assert.DoesNotContain ("crash:", run.Output);

			// Each pair joins a paying tap to the "Paid with" text its receipt must show.
			var paidWith = new[] {
				("tap Pay by card", "Card (Braintree)"), ("tap Google Pay", "Google Pay"), ("tap Google Pay (CardEase)", "Google Pay (CardEase)"),
				("tap Android Pay", "Android Pay"), ("tap Buy with Android Pay", "Android Pay (CardEase)"), ("tap Pay", "Adyen"),
				("tap Scan your card", "Visa ending 1111"),
			};
			foreach (var (command, method) in paidWith) {
				// The same taps also appear in the unpaid round, so the last matching screen is
				// the paid one.
				var receipt = run.Screens.Last (screen => screen.StartsWith (command + "\n"));
				Assert.Contains ("TextView \"Payment received\"", receipt);
				// The charge bundle costs 12.50 for every provider.
				Assert.Contains ("\"Amount\"\n              TextView #subtitle_one \"£12.50\"", receipt);
				Assert.Contains ("\"Paid with\"\n              TextView #subtitle_one \"" + method + "\"", receipt);
			}
			// What each provider gave went to the server under the picker's ID (the scanned card as its parts),
			// once: nothing while unpaid.
			var payments = data.ServerLog ("payments");
			// Seven IDs for seven paying taps, in tap order, so the unpaid round logged none.
			Assert.Equal (new[] { "gc-pay-card", "gc-pay-gpay", "gc-pay-gpay-cc", "gc-pay-apay", "gc-pay-apay-cc", "gc-pay-adyen", "gc-pay-scan" }, payments.Select (p => (string) p["PickerID"]));
			// Each provider's token is passed on as given; the scanned card's entry has no token
			// checked here.
			Assert.Equal ("fake-valid-nonce", (string) payments[0]["Token"]);
			Assert.Equal ("fake-google-pay-nonce", (string) payments[1]["Token"]);
			Assert.Equal ("test-payment-token", (string) payments[2]["Token"]);
			Assert.Equal ("fake-android-pay-nonce", (string) payments[3]["Token"]);
			Assert.StartsWith ("creditcall:", (string) payments[4]["Token"]);
			Assert.StartsWith ("adyen-payload-", (string) payments[5]["Token"]);
		}

		[Fact]
		public void A_payment_whose_answer_cannot_be_fetched_closes_the_picker_with_an_error ()
		{
			// "pay ok" makes the picker pay, but with the network off the answer to the payment
			// cannot be fetched.
			var run = DeviceRun.Run ("tap OK", "tap Shop", "tap Charge bundle", "pay ok", "network off", "tap Google Pay");
			Assert.StartsWith ("tap Google Pay\n== ABS_Browser_Activity", run.Last);
			Assert.Contains ("toast: An error occurred", run.Last);

			// The CardEase gateway cannot be asked, having no address: the buy button still comes, and the
			// payment ends in an error that closes the picker.
			using var data = new DataFolder ();
			// In content/20-shop.json the tags lose their CreditcallSDKServerUri entry and keep
			// ItemCount.
			data.ServerData (("content/20-shop.json", "\"Tags\": { \"CreditcallSDKServerUri\": \"~/cardease\", \"ItemCount\": \"1\" }", "\"Tags\": { \"ItemCount\": \"1\" }"));
			var gateway = DeviceRun.RunIn (data, "tap OK", "tap Shop", "tap Charge bundle", "pay ok", "tap Android Pay (CardEase)", "tap Buy with Android Pay", "tap OK");
			// The error shows as a dialog, and its OK returns to the item screen two screens up.
			Assert.Contains ("TextView #message \"An error occurred.\"", After (gateway, "tap Buy with Android Pay"));
			Assert.StartsWith ("tap OK\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", gateway.Last);
			Assert.DoesNotContain ("crash:", gateway.Output);
		}

		// ---------------------------------------------------------------- the rules underneath

		static INode Item (string json) => NodeFactory.FromJson (json).First ();

		[Fact]
		public void A_basket_totals_each_item_with_its_options_and_keeps_copies_apart ()
		{
			// Works on Bucket directly, with no run.
			var bucket = new Bucket ("Basket", "basket");
			var day = Item ("{\"ID\":\"gc-prod-day\",\"Type\":\"Node.Orderable.Purchaseable\",\"Name\":\"Day pass\",\"Price\":\"5.00\",\"Tags\":{}}");
			var group = Item ("{\"ID\":\"gc-opt-extras\",\"Type\":\"Node.Orderable.Option\",\"Name\":\"Extras\",\"Tags\":{}}");
			var coffee = Item ("{\"ID\":\"gc-opt-extras-coffee\",\"Type\":\"Node.Orderable.Purchaseable\",\"Name\":\"Coffee\",\"Price\":\"1.50\",\"Tags\":{}}");
			group.Children = new[] { coffee }.ToList ();
			day.Children = new[] { group }.ToList ();
			// The same objects passed in get their new IDs, which is why day and coffee are
			// checked after the call.
			bucket.AddItem (day);
			// A blank price counts as nothing, so the total is 5.00 + 1.50 + 0 + 12.50 = 19.00.
			bucket.AddItem (Item ("{\"ID\":\"gc-prod-cable\",\"Type\":\"Node.Orderable.Purchaseable\",\"Name\":\"Cable\",\"Price\":\" \",\"Tags\":{}}"));
			bucket.AddItem (Item ("{\"ID\":\"gc-prod-cable\",\"Type\":\"Node.Orderable.Purchaseable\",\"Name\":\"Cable\",\"Price\":\"12.50\",\"Tags\":{}}"));

			// Compared to 3 decimal places because the total is a float.
			Assert.Equal (19.00f, bucket.TotalValue (), 3);
			// Options are not counted: two cables plus a day pass make 3.
			Assert.Equal (3, bucket.Count ());
			// Each copy gets an ID of its own and remembers the brand's; its parts point at their new parent.
			Assert.Equal ("gc-prod-day", day.OriginalID);
			Assert.Equal ("gc-opt-extras-coffee", coffee.OriginalID);
			Assert.Equal (group.ID, coffee.ParentID);
			var cables = bucket.Items.Where (n => n.OriginalID == "gc-prod-cable").ToList ();
			Assert.Equal (2, cables.Count);
			Assert.NotEqual (cables[0].ID, cables[1].ID);
			// Taking one copy out leaves the other; an option's ID takes nothing out.
			bucket.removeItem (coffee.ID);
			Assert.Equal (3, bucket.Count ());
			bucket.removeItem (cables[1].ID);
			Assert.Equal (2, bucket.Count ());
			// Removing the priced cable leaves 19.00 − 12.50 = 6.50.
			Assert.Equal (6.50f, bucket.TotalValue (), 3);
		}

		[Fact]
		public void An_option_groups_minimum_and_maximum_choose_how_its_boxes_behave ()
		{
			(OrderableOptions.OptionChoiceType, string) Rule (int min, int max)
			{
				// The result is an array: item 0 is the choice type and item 1 the label's suffix.
				var result = Browser_OrderableOption_Fragment.GetOptionChoiceType (min, max);
				return ((OrderableOptions.OptionChoiceType) result[0], (string) result[1]);
			}
			// A minimum of 0 is optional whatever the maximum; equal bounds above 1 require
			// exactly that number; 1 and 1 is the one-only case; otherwise the label shows the
			// range.
			Assert.Equal ((OrderableOptions.OptionChoiceType.mand_one_only, " (only one option)"), Rule (1, 1));
			Assert.Equal ((OrderableOptions.OptionChoiceType.opt_to_max, " (optional)"), Rule (0, 0));
			Assert.Equal ((OrderableOptions.OptionChoiceType.opt_to_max, " (up to 2)"), Rule (0, 2));
			Assert.Equal ((OrderableOptions.OptionChoiceType.mand_min_to_max, " (1 to 3)"), Rule (1, 3));
			Assert.Equal ((OrderableOptions.OptionChoiceType.mand_singlevalue, " (you must select 2)"), Rule (2, 2));
		}
	}
}
