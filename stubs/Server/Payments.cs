// Stand-in for the brand's content server: payments. The app's payment pickers (card drop-in,
// Google Pay, Android Pay, Adyen, a scanned card) post what the payment provider gave them to the
// picker's TargetUri (part://Brand.Pay?picker=<id>): a nonce or token in the form values under the
// picker's ID, an Android Pay CardEase token in the URI (<bucketID>_AndroidPayToken), a scanned
// card as <id>_CardNo/_CardExpiryMonth/_CardExpiryYear/_CardType. The amount is the picker's own
// Total in the brand's data; a checkout's picker has none: it takes the basket its URI names
// (bucketID) and the payment places the order. Brand/PaymentSetup answers the Adyen SDK's setup
// request (raw).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Payments
    {
        /// <summary>part://Brand.Pay?picker=&lt;id&gt;: takes the payment and answers with a receipt.</summary>
        public static Reply Pay(ServerRequest request)
        {
            var brand = request.Brand;
            var pickerID = request["picker"];
            var picker = brand.Find(pickerID);
            if (picker == null || !Nodes.Text(picker, "Type").StartsWith("Node.FormControls.")) return Reply.Error("There is no payment " + pickerID);

            var type = Nodes.Text(picker, "Type").Substring("Node.FormControls.".Length);
            var provider = Nodes.Text(picker, "Provider");
            string method, token;
            switch (type)
            {
                case "VZeroPicker":
                    method = "Card (Braintree)";
                    token = request.Control(pickerID);
                    break;
                case "PayWithGooglePicker":
                    method = "Google Pay";
                    token = request.Control(pickerID);
                    // the CardEase gateway's token comes base64-encoded and the URI says which wallet
                    if (provider.StartsWith("creditcall", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!request["digital-wallet"].Equals("googlepay", StringComparison.OrdinalIgnoreCase)) token = string.Empty;
                        token = FromBase64(token);
                        method += " (CardEase)";
                    }
                    break;
                case "AndroidPayPicker":
                    method = "Android Pay";
                    if (provider.StartsWith("creditcall", StringComparison.OrdinalIgnoreCase))
                    {
                        // creditcall:<card hash>|<card reference>
                        token = request[request["bucketID"] + "_AndroidPayToken"];
                        if (!Regex.IsMatch(token, @"^creditcall:[^|]+\|.+$")) token = string.Empty;
                        method += " (CardEase)";
                    }
                    else
                    {
                        token = request.Control(pickerID);
                    }
                    break;
                case "AdyenPicker":
                    method = "Adyen";
                    token = request.Control(pickerID);
                    break;
                case "PaymentCardPicker":
                    {
                        var number = new string(request.Control(pickerID + "_CardNo").Where(char.IsDigit).ToArray());
                        int month, year;
                        int.TryParse(request.Control(pickerID + "_CardExpiryMonth"), out month);
                        int.TryParse(request.Control(pickerID + "_CardExpiryYear"), out year);
                        if (year > 0 && year < 100) year += 2000;
                        if (!ValidCardNumber(number)) return Refuse("The card number is not valid");
                        if (CardExpired(month, year)) return Refuse("The card has expired");
                        var scheme = request.Control(pickerID + "_CardType");
                        method = (scheme.Length > 0 ? scheme : "Card") + " ending " + number.Substring(number.Length - 4);
                        token = "card-" + Hash(number + "/" + month + "/" + year);
                        break;
                    }
                default:
                    return Reply.Error("There is no payment " + pickerID);
            }
            if (string.IsNullOrWhiteSpace(token)) return Refuse("The payment was not completed");

            decimal amount;
            Workflows.PricedBasket basket;
            var refusal = Amount(request, picker, out amount, out basket);
            if (refusal != null) return refusal;
            var page = brand.ParentOf(picker);
            var what = page == null ? brand.Name : Nodes.Text(page, "Name");
            var paymentID = "PAY" + DateTime.UtcNow.ToString("yyMMdd", CultureInfo.InvariantCulture) + Convert.ToHexString(RandomNumberGenerator.GetBytes(3));
            request.Server.Store.Append("payments", new JObject
            {
                ["PaymentID"] = paymentID,
                ["PickerID"] = pickerID,
                ["Method"] = method,
                ["Amount"] = amount.ToString("0.00", CultureInfo.InvariantCulture),
                ["Token"] = token,
                ["UserID"] = request.User?.ID,
                ["Device"] = request.DeviceID,
            });
            if (basket != null) return Workflows.PlaceOrder(request, basket, paymentID);

            var money = Workflows.Money(brand, amount);
            var root = Nodes.Make("payment-" + paymentID, "Node", "Payment received", what + ", " + money);
            Nodes.Tags(root)["ClientAction.Forms.ClearCache"] = "1";
            var nodes = Nodes.Page(root, new[]
            {
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-amount", "Amount", money),
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-method", "Paid with", method),
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-reference", "Reference", paymentID),
            });
            ContentEndpoints.KeepPage(request, nodes, true);
            return Reply.Nodes(nodes);
        }

        /// <summary>
        /// Brand/PaymentSetup (raw): the payment data the Adyen SDK asks for, for the Adyen picker
        /// whose SDK token the form values hold: the amount in minor units, the currency, a
        /// reference, and the token back.
        /// </summary>
        public static Reply PaymentSetup(ServerRequest request)
        {
            var picker = request.Brand.All
                .FirstOrDefault(n => Nodes.Text(n, "Type") == "Node.FormControls.AdyenPicker" && request.Control(Nodes.Text(n, "ID")).Length > 0);
            if (picker == null) return Reply.Raw("No payment has been started", 400);
            decimal amount;
            Workflows.PricedBasket basket;
            if (Amount(request, picker, out amount, out basket) != null) return Reply.Raw("The basket cannot be paid for", 400);
            var setup = new JObject
            {
                ["amount"] = new JObject { ["value"] = (long)Math.Round(amount * 100m), ["currency"] = request.Brand.CurrencyCode },
                ["countryCode"] = request.Brand.CountryCode,
                ["reference"] = "ADY" + Convert.ToHexString(RandomNumberGenerator.GetBytes(4)),
                ["sdkToken"] = request.Control(Nodes.Text(picker, "ID")),
            };
            return Reply.Raw(Convert.ToBase64String(Encoding.UTF8.GetBytes(setup.ToString(Newtonsoft.Json.Formatting.None))));
        }

        /// <summary>
        /// What the picker takes: its own Total in the brand's data, or for a picker without one
        /// (the checkout's) the total of the basket its URI names (bucketID), as the app posts it.
        /// Returns the refusal, or null.
        /// </summary>
        static Reply Amount(ServerRequest request, JObject picker, out decimal amount, out Workflows.PricedBasket basket)
        {
            basket = null;
            if (decimal.TryParse(Nodes.Text(picker, "Total"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount)) return null;
            var refusal = Workflows.PriceBasket(request, request["bucketID"], out basket);
            if (basket != null) amount = basket.Total;
            return refusal;
        }

        static Reply Refuse(string message) => Reply.Nodes(Nodes.Error(message, "Payment"));

        static string FromBase64(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 16).ToLowerInvariant();

        /// <summary>A card number (digits only) of a card's length whose check digit is right.</summary>
        public static bool ValidCardNumber(string digits) => digits.Length >= 12 && digits.Length <= 19 && Luhn(digits);

        /// <summary>True when the card's expiry month (four-digit year) has ended, or is no month at all.</summary>
        public static bool CardExpired(int month, int year) => month < 1 || month > 12 || year < 2000 || new DateTime(year, month, 1).AddMonths(1) <= DateTime.UtcNow;

        static bool Luhn(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }
    }
}
