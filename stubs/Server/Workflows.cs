// Stand-in for the brand's content server: workflows. Workflows/HandleEventWithNode (a control
// clicked, the form's values in c3-controlvals) runs what the control's definition says
// ("Workflow" in the brand's node files, kept from the app); Workflows/HandleEvent checks out a
// basket (c3-bucket-<id>). Replies carry ClientAction.* tags that the app carries out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Workflows
    {
        static readonly string[] ValueTypes =
        {
            "Node.FormControls.TextBox", "Node.FormControls.ListBox", "Node.FormControls.Toggle", "Node.FormControls.ImageToggle",
            "Node.FormControls.DateTimePicker", "Node.FormControls.ImagePicker", "Node.FormControls.OptionPicker",
            "Node.FormControls.OrderGroup", "Node.FormControls.ContactPicker", "Node.FormControls.SecureWalletPicker",
            "Node.FormControls.BarcodePicker",
        };

        /// <summary>Workflows/HandleEventWithNode (Node = the control's XML, Event = Click).</summary>
        public static Reply HandleEventWithNode(ServerRequest request)
        {
            var posted = Nodes.FromPostedXml(request["Node"]);
            if (posted == null) return Reply.Error("The request names no control");
            var eventName = request["Event"];
            if (eventName.Length > 0 && !eventName.Equals("Click", StringComparison.OrdinalIgnoreCase))
                return Reply.Error("The event " + eventName + " is not handled");

            var id = Nodes.Text(posted, "ID").Split('|')[0];
            var control = request.Brand.Find(id);
            if (control == null)
            {
                // Not the brand's: a control that names where it leads, or a page the server made
                // (a receipt, an order, a ticket and its parts).
                var target = Nodes.Text(posted, "TargetUri");
                if (target.StartsWith("part://")) return request.Server.FollowPartUri(request, target);
                return ContentEndpoints.NodeReply(request, id);
            }
            if (request.Brand.Protected(control) && request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            request.Server.Store.Append("clicks", new JObject { ["ControlID"] = id, ["UserID"] = request.User?.ID, ["Device"] = request.DeviceID });

            var workflow = control["Workflow"] as JObject;
            var action = workflow == null ? string.Empty : Nodes.Text(workflow, "Action");
            switch (action)
            {
                case "login":
                    {
                        string error;
                        var user = Accounts.LogIn(request, request.Control(Nodes.Text(workflow, "Phone")), request.Control(Nodes.Text(workflow, "Pin")), out error);
                        if (user == null)
                        {
                            var node = Nodes.Error(error, "Authentication");
                            Nodes.Tags(node)["ClientAction.Controls.ReEnableControl"] = id;
                            return Reply.Nodes(node);
                        }
                        return Reply.Nodes(user);
                    }
                case "submit-form":
                    return SubmitForm(request, control, workflow);
                case "save-account":
                    return request.User == null ? Reply.Nodes(Nodes.AuthenticationRequired()) : Accounts.SaveAccount(request, workflow);
                case "logout":
                    return request.User == null ? Reply.Error("You are not logged in") : Accounts.LogOut(request);
                case "add-wallet-item":
                    return AddWalletItem(request, workflow, id);
                case "remove-wallet-item":
                    return RemoveWalletItem(request, workflow, id);
                case "clear-wallet":
                    return ClearWallet(request, workflow);
                case "fill-from-account":
                    return FillFromAccount(request, control, workflow);
                case "set-start-page":
                    return SetStartPage(request, workflow, id);
                case "request-unlock":
                    return Tickets.RequestVoucherUnlock(request);
                case "reorder":
                    return Reorder(request, workflow);
                case "":
                    break;
                default:
                    return Reply.Error("The control " + id + " has an unknown workflow " + action);
            }

            // No workflow: the control leads where its definition points.
            foreach (var key in new[] { "TargetUri", "Uri" })
            {
                var uri = Nodes.Text(control, key);
                if (uri.StartsWith("part://")) return request.Server.FollowPartUri(request, uri);
            }
            var postback = Nodes.Tag(control, "Style.Cell.PostbackUri");
            if (postback.StartsWith("part://")) return request.Server.FollowPartUri(request, postback);
            if (Nodes.Text(control, "Type") == "Node.FormControls.BarcodePicker")
                return Tickets.Scanned(request, request.Control(id));
            return ContentEndpoints.NodeReply(request, id);
        }

        /// <summary>
        /// A form's submit button (it sends every control on its page): checks the required fields and each text box's ValidationRegex,
        /// keeps the submission, and answers with a receipt that shows what was received.
        /// </summary>
        static Reply SubmitForm(ServerRequest request, JObject button, JObject workflow)
        {
            var brand = request.Brand;
            var buttonID = Nodes.Text(button, "ID");
            var formPage = brand.ParentOf(button);
            var controls = brand.Descendants(Nodes.Text(formPage, "ID")).Where(n => ValueTypes.Contains(Nodes.Text(n, "Type"))).ToList();
            var required = (workflow["Required"] as JArray)?.Select(t => t.ToString()).ToList() ?? new List<string>();
            string NameOf(JObject control) => brand.Translate(request.Language, Nodes.Text(control, "Name"));

            var missing = controls.Where(c => required.Contains(Nodes.Text(c, "ID")) && request.Control(Nodes.Text(c, "ID")).Trim().Length == 0)
                                  .Select(NameOf).ToList();
            if (missing.Count > 0) return Refuse(buttonID, "Please fill in: " + string.Join(", ", missing));
            foreach (var control in controls)
            {
                var pattern = Nodes.Text(control, "ValidationRegex");
                var value = request.Control(Nodes.Text(control, "ID"));
                if (pattern.Length > 0 && value.Length > 0 && !Regex.IsMatch(value, pattern))
                    return Refuse(buttonID, NameOf(control) + " is not valid");
            }

            var receiptID = "receipt-" + DateTime.UtcNow.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(2)).ToLowerInvariant();
            var values = new JObject();
            var lines = new List<JObject>();
            foreach (var control in controls)
            {
                var controlID = Nodes.Text(control, "ID");
                var value = request.Control(controlID);
                if (value.Length == 0) continue;
                values[controlID] = value;
                lines.Add(Nodes.KeyValue(receiptID + "-" + controlID, NameOf(control), Describe(brand, request, control, value)));
            }
            request.Server.Store.Append("submissions", new JObject
            {
                ["ReceiptID"] = receiptID,
                ["FormID"] = Nodes.Text(formPage, "ID"),
                ["UserID"] = request.User?.ID,
                ["Device"] = request.DeviceID,
                ["Values"] = values,
            });

            var title = Nodes.Text(workflow, "Title");
            var who = request.Control(Nodes.Text(workflow, "NameField")).Trim();
            if (who.Length == 0 && request.User != null) who = request.User.Name;
            var root = Nodes.Make(receiptID, "Node", title.Length == 0 ? "Thank you" : title + (who.Length > 0 ? ", " + who : string.Empty),
                lines.Count == 1 ? "We received 1 answer" : "We received " + lines.Count + " answers");
            var message = Nodes.Text(workflow, "Message");
            // The sent form is done with: the app goes back to the page it came from (the reply
            // shows over it), and the form's page loads afresh next time (its count of messages).
            var from = brand.ParentOf(formPage);
            while (from != null && Nodes.Text(from, "Type") == "Node.Group") from = brand.ParentOf(from);
            if (from != null) Nodes.Tags(root)["ClientAction.Navigate.Back.ToID"] = Nodes.Text(from, "ID");
            Nodes.Tags(root)["ClientAction.Nodes.ForceExpiry"] = Nodes.Text(formPage, "ID");
            Nodes.Tags(root)["ClientAction.Forms.ClearCache"] = "1";
            Nodes.Tags(root)["ClientAction.ShowMessage.Toast"] = message.Length > 0 ? message : "Sent";
            var reference = Nodes.Label(receiptID + "-ref", "Reference " + receiptID.Substring("receipt-".Length).ToUpperInvariant());
            var nodes = Nodes.Page(root, new[] { reference }.Concat(lines));
            ContentEndpoints.KeepPage(request, nodes, true);
            return Reply.Nodes(nodes);
        }

        static Reply Refuse(string controlID, string message)
        {
            var node = Nodes.Error(message, "Validation");
            Nodes.Tags(node)["ClientAction.Controls.ReEnableControl"] = controlID;
            return Reply.Nodes(node);
        }

        /// <summary>A form value as a person reads it (the option's name, "On", a date, a contact).</summary>
        static string Describe(Brand brand, ServerRequest request, JObject control, string value)
        {
            var id = Nodes.Text(control, "ID");
            switch (Nodes.Text(control, "Type"))
            {
                case "Node.FormControls.ListBox":
                    {
                        var option = brand.ChildrenOf(id).FirstOrDefault(o => Nodes.Text(o, "Value") == value || Nodes.Text(o, "Name") == value);
                        return option == null ? value : brand.Translate(request.Language, Nodes.Text(option, "Name"));
                    }
                case "Node.FormControls.Toggle":
                case "Node.FormControls.ImageToggle":
                    return value == Nodes.Text(control, "OnValue") ? "On" : value == Nodes.Text(control, "OffValue") ? "Off" : value;
                case "Node.FormControls.DateTimePicker":
                    {
                        var date = Nodes.ParseDate(value);
                        if (date == null) return value;
                        return Nodes.Text(control, "PickerType") == "Time"
                            ? date.Value.ToString("HH:mm", CultureInfo.InvariantCulture)
                            : date.Value.ToString("d MMMM yyyy", CultureInfo.InvariantCulture);
                    }
                case "Node.FormControls.OptionPicker":
                    {
                        var images = brand.ChildrenOf(id).Where(o => Nodes.Text(o, "Type") == "Node.Media.Image").ToList();
                        int position;
                        if (int.TryParse(request.Control(id + "ActivePosition"), out position) && position >= 0 && position < images.Count)
                            return brand.Translate(request.Language, Nodes.Text(images[position], "Name"));
                        var match = images.FirstOrDefault(o => value.EndsWith(Nodes.Text(o, "Uri").TrimStart('~', '/')));
                        return match == null ? value : Nodes.Text(match, "Name");
                    }
                case "Node.FormControls.OrderGroup":
                    {
                        // "A|B|^1|0|": the names, then whether each is chosen
                        var halves = value.Split('^');
                        var names = halves[0].TrimEnd('|').Split('|');
                        if (halves.Length < 2) return string.Join(", ", names.Where(n => n.Length > 0));
                        var states = halves[1].TrimEnd('|').Split('|');
                        var chosen = names.Where((n, i) => i < states.Length && states[i] == "1").ToList();
                        return chosen.Count == 0 ? "None" : string.Join(", ", chosen);
                    }
                case "Node.FormControls.ImagePicker":
                    {
                        try
                        {
                            var bytes = Convert.FromBase64String(value.Contains(",") ? value.Substring(value.IndexOf(',') + 1) : value);
                            return "Photo (" + Math.Max(1, bytes.Length / 1024) + " KB)";
                        }
                        catch (FormatException)
                        {
                            return "Photo";
                        }
                    }
                case "Node.FormControls.ContactPicker":
                    {
                        // {'type','label','value'} from the contact picker
                        try
                        {
                            var contact = Nodes.ParseObject(value.Replace('\'', '"'));
                            return (Nodes.Text(contact, "label") + " " + Nodes.Text(contact, "value")).Trim();
                        }
                        catch (Newtonsoft.Json.JsonException)
                        {
                            return value;
                        }
                    }
                default:
                    return value.Length > 200 ? value.Substring(0, 200) + "…" : value;
            }
        }

        /// <summary>The saved cards are kept per user, or per phone for a visitor.</summary>
        static string WalletKey(ServerRequest request) => request.User != null ? request.User.ID : "device-" + request.DeviceID;

        /// <summary>
        /// The wallet form's button: checks the card and answers ClientAction.Wallet.Add with its
        /// description; the card number itself is not kept, only a token for it.
        /// </summary>
        static Reply AddWalletItem(ServerRequest request, JObject workflow, string buttonID)
        {
            var itemType = Nodes.Text(workflow, "ItemType");
            var number = new string(request.Control(Nodes.Text(workflow, "Number")).Where(char.IsDigit).ToArray());
            var expiry = request.Control(Nodes.Text(workflow, "Expiry")).Trim();
            var holder = request.Control(Nodes.Text(workflow, "Holder")).Trim();
            if (!Payments.ValidCardNumber(number)) return Refuse(buttonID, "The card number is not valid");
            var match = Regex.Match(expiry, @"^(\d{1,2})\s*/\s*(\d{2}|\d{4})$");
            if (!match.Success) return Refuse(buttonID, "Please enter the expiry date as MM/YY");
            int month = int.Parse(match.Groups[1].Value), year = int.Parse(match.Groups[2].Value);
            if (year < 100) year += 2000;
            if (Payments.CardExpired(month, year)) return Refuse(buttonID, "The card has expired");
            if (holder.Length == 0) return Refuse(buttonID, "Please enter the name on the card");

            var scheme = number.StartsWith("4") ? "Visa" : Regex.IsMatch(number, "^5[1-5]") ? "Mastercard" : Regex.IsMatch(number, "^3[47]") ? "American Express" : "Card";
            var last4 = number.Substring(number.Length - 4);
            var description = scheme + " ending " + last4;
            var item = new JObject
            {
                ["desc"] = description,
                ["type"] = itemType,
                ["token"] = "tok_" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(),
                ["scheme"] = scheme,
                ["last4"] = last4,
                ["expiry"] = month.ToString("00") + "/" + (year % 100).ToString("00"),
                // the last day the card can be used, the date the saved-card iterator reads
                ["expires"] = new DateTime(year, month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["holder"] = holder,
            };
            request.Server.Store.UpdateList("wallet", WalletKey(request), list => { list.Add((JObject)item.DeepClone()); return list.Count; });

            var root = Nodes.Make("wallet-added-" + Nodes.Text(item, "token"), "Node", "Card added", description);
            Nodes.Tags(root)["ClientAction.Wallet.Add"] = item.ToString(Newtonsoft.Json.Formatting.None);
            // The addition form leaves the back stack: back from this reply returns to the page
            // that asked for a new card.
            Nodes.Tags(root)["ClientAction.Navigate.Back"] = "1";
            Nodes.Tags(root)["ClientAction.Forms.ClearCache"] = "1";
            Nodes.Tags(root)["ClientAction.ShowMessage.Toast"] = description + " added";
            return Reply.Nodes(Nodes.Page(root, new[]
            {
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-card", "Card", description),
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-expiry", "Expires", Nodes.Text(item, "expiry")),
            }));
        }

        /// <summary>
        /// A wallet picker's chosen item (its JSON, as the picker keeps it) is removed: the server
        /// forgets the token and tells the app to remove the item and show the page again.
        /// </summary>
        static Reply RemoveWalletItem(ServerRequest request, JObject workflow, string buttonID)
        {
            JObject item = null;
            try
            {
                var chosen = request.Control(Nodes.Text(workflow, "Picker"));
                if (chosen.Length > 0) item = Nodes.ParseObject(chosen);
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
            var token = item == null ? string.Empty : Nodes.Text(item, "token");
            if (token.Length == 0) return Refuse(buttonID, "Please choose a card first");
            request.Server.Store.UpdateList("wallet", WalletKey(request), list => list.RemoveAll(i => Nodes.Text(i, "token") == token));

            var reply = Nodes.Simple(Nodes.Text(item, "desc") + " removed");
            Nodes.Tags(reply)["ClientAction.Wallet.Remove"] = token;
            Nodes.Tags(reply)["ClientAction.View.Refresh"] = "1";
            return Reply.Nodes(reply);
        }

        /// <summary>Every saved item of the workflow's type goes, on the server and on the phone; the alert closes the page.</summary>
        static Reply ClearWallet(ServerRequest request, JObject workflow)
        {
            var itemType = Nodes.Text(workflow, "ItemType");
            int removed = request.Server.Store.UpdateList("wallet", WalletKey(request), list => list.RemoveAll(i => itemType.Length == 0 || Nodes.Text(i, "type") == itemType));

            var reply = Nodes.Simple(removed == 1 ? "1 card removed" : removed + " cards removed");
            Nodes.Tags(reply)["ClientAction.Wallet.Clear"] = "1";
            Nodes.Tags(reply)["ClientAction.ShowMessage.Alert"] = removed == 0 ? "There were no saved cards to remove" : "Your saved cards have been removed from this phone";
            return Reply.Nodes(reply);
        }

        /// <summary>
        /// The signed-in user's name and email go into the form's fields: the form comes back
        /// in place of the one shown, with the values set.
        /// </summary>
        static Reply FillFromAccount(ServerRequest request, JObject button, JObject workflow)
        {
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            var page = request.Brand.ParentOf(button);
            var nodes = request.Brand.Subtree(Nodes.Text(page, "ID"), request);
            var tags = Nodes.Tags(nodes[0]);
            tags["ClientAction.Forms.SetValue." + Nodes.Text(workflow, "Name")] = request.User.Name ?? string.Empty;
            tags["ClientAction.Forms.SetValue." + Nodes.Text(workflow, "Email")] = request.User.Email ?? string.Empty;
            tags["ClientAction.View.Replace"] = "1";
            return Reply.Nodes(nodes);
        }

        /// <summary>
        /// The page chosen in the workflow's list box (one of its options) becomes the app's root:
        /// its content comes back with ClientAction.Navigate.ReplaceRoot.
        /// </summary>
        static Reply SetStartPage(ServerRequest request, JObject workflow, string buttonID)
        {
            var listID = Nodes.Text(workflow, "Page");
            var chosen = request.Control(listID);
            var option = request.Brand.ChildrenOf(listID).FirstOrDefault(o => Nodes.Text(o, "Value") == chosen);
            var page = option == null ? null : request.Brand.Find(chosen);
            if (page == null) return Refuse(buttonID, "Please choose a start page");
            var nodes = request.Brand.Subtree(chosen, request);
            var tags = Nodes.Tags(nodes[0]);
            tags["ClientAction.Navigate.ReplaceRoot"] = "1";
            tags["ClientAction.ShowMessage.Toast"] = "The app now starts with " + request.Brand.Translate(request.Language, Nodes.Text(option, "Name"));
            return Reply.Nodes(nodes);
        }

        #region Checkout

        /// <summary>
        /// Workflows/HandleEvent (ControlNodeID = the basket's ID, Event = Checkout): prices the
        /// basket (PriceBasket) and answers with what it comes to and the payment pickers of the
        /// brand's checkout page for that total, their target naming the basket: the payment
        /// places the order (Payments.Pay, PlaceOrder).
        /// </summary>
        public static Reply HandleEvent(ServerRequest request)
        {
            var eventName = request["Event"];
            if (!eventName.Equals("Checkout", StringComparison.OrdinalIgnoreCase)) return Reply.Error("The event " + eventName + " is not handled");
            var bucketID = request["ControlNodeID"];
            PricedBasket basket;
            var refusal = PriceBasket(request, bucketID, out basket);
            if (refusal != null) return refusal;

            var brand = request.Brand;
            var total = basket.Total.ToString("0.00", CultureInfo.InvariantCulture);
            var pickers = brand.ChildrenOf("gc-checkout").Select(p => brand.ForApp(p, request)).ToList();
            foreach (var picker in pickers)
            {
                picker.Remove("SortOrder");
                picker["Total"] = total;
                picker["TargetUri"] = Nodes.Text(picker, "TargetUri") + "&bucketID=" + Uri.EscapeDataString(bucketID);
                if (picker["SetupUri"] != null) picker["SetupUri"] = Nodes.Text(picker, "SetupUri") + "?bucketID=" + Uri.EscapeDataString(bucketID);
                Nodes.Tags(picker)["ItemCount"] = basket.Lines.Count.ToString(CultureInfo.InvariantCulture);
            }
            var root = Nodes.Make("checkout-" + bucketID, "Node", "Checkout", "Total " + Money(brand, basket.Total));
            var nodes = Nodes.Page(root, OrderLines(brand, Nodes.Text(root, "ID"), basket).Concat(pickers));
            ContentEndpoints.KeepPage(request, nodes, true);
            return Reply.Nodes(nodes);
        }

        /// <summary>A basket priced from the brand's data: each item's product, name (with the options chosen) and price, and the options' IDs.</summary>
        public class PricedBasket
        {
            public string BucketID;
            public List<Tuple<JObject, string, decimal>> Lines = new List<Tuple<JObject, string, decimal>>();
            public List<List<string>> Options = new List<List<string>>();
            public decimal Total => Lines.Sum(l => l.Item3);
        }

        /// <summary>
        /// Prices the basket the app posts (c3-bucket-&lt;id&gt;) for a logged-in user: each item
        /// from the brand's own data (the product and the options chosen), each option group's
        /// minimum and maximum checked. Returns the refusal, or null; an item no longer on sale
        /// goes from the basket (ClientAction.Bucket.RemoveItem).
        /// </summary>
        public static Reply PriceBasket(ServerRequest request, string bucketID, out PricedBasket basket)
        {
            basket = null;
            var xml = request["c3-bucket-" + bucketID];
            if (bucketID.Length == 0 || xml.Length == 0) return Reply.Error("Your basket is empty");
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());

            var items = BasketItems(xml);
            if (items == null) return Reply.Error("The basket could not be read");
            if (items.Count == 0) return Reply.Error("Your basket is empty");

            var priced = new PricedBasket { BucketID = bucketID };
            foreach (var item in items)
            {
                JObject product;
                string name;
                decimal price;
                List<string> chosenIDs;
                var problem = PriceItem(request.Brand, item, out product, out name, out price, out chosenIDs);
                if (product == null)
                {
                    // The basket copy goes from the app's basket; the rest stays for another try.
                    var refusal = Nodes.Error(problem, "Validation");
                    Nodes.Tags(refusal)["ClientAction.Bucket.RemoveItem"] = Nodes.Text(item, "ID");
                    return Reply.Nodes(refusal);
                }
                if (problem != null) return Reply.Error(problem);
                priced.Lines.Add(Tuple.Create(product, name, price));
                priced.Options.Add(chosenIDs);
            }
            basket = priced;
            return null;
        }

        /// <summary>
        /// The paid basket's order: records it, issues the tickets the products stand for, and
        /// answers with the order and ClientAction.Bucket.Clear.
        /// </summary>
        public static Reply PlaceOrder(ServerRequest request, PricedBasket basket, string paymentID)
        {
            var brand = request.Brand;
            var lines = basket.Lines;
            var total = basket.Total;
            var orderID = "GC" + DateTime.UtcNow.ToString("yyMMdd", CultureInfo.InvariantCulture) + Convert.ToHexString(RandomNumberGenerator.GetBytes(3));
            var issued = new List<JObject>();
            foreach (var line in lines)
            {
                var ticketType = Nodes.Text(line.Item1, "TicketType");
                if (ticketType.Length > 0) issued.Add(Tickets.Issue(request, ticketType, orderID));
            }
            if (issued.Count > 0)
                request.Server.Store.UpdateList("tickets", request.User.ID, tickets => { tickets.AddRange(issued); return tickets.Count; });
            var order = new JObject
            {
                ["OrderID"] = orderID,
                ["UserID"] = request.User.ID,
                ["Device"] = request.DeviceID,
                ["BucketID"] = basket.BucketID,
                ["PaymentID"] = paymentID,
                ["Lines"] = new JArray(lines.Select((l, i) => new JObject { ["ProductID"] = Nodes.Text(l.Item1, "ID"), ["Name"] = l.Item2, ["Price"] = l.Item3.ToString("0.00", CultureInfo.InvariantCulture), ["Options"] = new JArray(basket.Options[i]) })),
                ["Total"] = total.ToString("0.00", CultureInfo.InvariantCulture),
                ["Tickets"] = new JArray(issued.Select(t => Nodes.Text(t, "ID"))),
            };
            request.Server.Store.UpdateList("orders", request.User.ID, list => { list.Add((JObject)order.DeepClone()); return list.Count; });
            request.Server.Store.Append("orders", order);

            var root = Nodes.Make("order-" + orderID, "Node", "Order " + orderID + " confirmed", "Total " + Money(brand, total));
            var tags = Nodes.Tags(root);
            tags["ClientAction.Bucket.Clear"] = basket.BucketID;
            tags["ClientAction.ShowMessage.Toast"] = "Thank you for your order";
            if (issued.Count > 0)
            {
                tags["ClientAction.Tickets.Update"] = "1";
            }
            var children = OrderLines(brand, Nodes.Text(root, "ID"), basket);
            if (issued.Count > 0)
            {
                children.Add(Nodes.Label("order-" + orderID + "-tickets", issued.Count == 1 ? "1 ticket has been added to your wallet" : issued.Count + " tickets have been added to your wallet"));
                children.Add(Nodes.Link("order-" + orderID + "-wallet", "Show my tickets", "part://Brand.Node?id=" + brand.TicketsPageID));
            }
            var nodes = Nodes.Page(root, children);
            ContentEndpoints.KeepPage(request, nodes, true);
            return Reply.Nodes(nodes);
        }

        internal static string Money(Brand brand, decimal amount) => brand.Currency + amount.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>A row for each item of the basket and its price, then the total.</summary>
        static List<JObject> OrderLines(Brand brand, string pageID, PricedBasket basket)
        {
            var children = new List<JObject>();
            int n = 0;
            foreach (var line in basket.Lines)
                children.Add(Nodes.KeyValue(pageID + "-line" + (++n), line.Item2, Money(brand, line.Item3)));
            children.Add(Nodes.KeyValue(pageID + "-total", "Total", Money(brand, basket.Total)));
            return children;
        }

        /// <summary>The items of a basket as the app posts it (c3-bucket-&lt;id&gt;); null when it cannot be read.</summary>
        static List<JObject> BasketItems(string xml)
        {
            if (string.IsNullOrEmpty(xml)) return new List<JObject>();
            try
            {
                return Nodes.PostedChildren(Nodes.FromXml(System.Xml.Linq.XElement.Parse(xml))).ToList();
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Prices one basket item from the brand's own data: the product and the options chosen,
        /// each option group's minimum and maximum checked. Returns what is wrong with it (null
        /// when nothing is); product is null when the item is no longer on sale.
        /// </summary>
        static string PriceItem(Brand brand, JObject item, out JObject product, out string name, out decimal price, out List<string> chosenIDs)
        {
            var productID = Original(item);
            product = brand.Find(productID);
            name = Nodes.Text(item, "Name");
            price = 0m;
            chosenIDs = new List<string>();
            if (product == null || !Nodes.Text(product, "Type").StartsWith("Node.Orderable") || Nodes.Text(product, "Type") == "Node.Orderable.Option")
            {
                product = null;
                return name + " is no longer on sale";
            }
            price = Nodes.Price(product);
            var chosenNames = new List<string>();
            // The chosen options: under their group (as the option screen adds them) or anywhere
            // below the item (as a basket filled by the server holds them).
            var chosen = PostedDescendants(item).ToList();
            foreach (var group in brand.ChildrenOf(productID).Where(g => Nodes.Text(g, "Type") == "Node.Orderable.Option"))
            {
                var groupID = Nodes.Text(group, "ID");
                var picks = chosen.Select(p => brand.Find(Original(p)))
                                  .Where(p => p != null && Nodes.Text(p, "ParentID") == groupID)
                                  .GroupBy(p => Nodes.Text(p, "ID")).Select(g => g.First()).ToList();
                int min, max;
                int.TryParse(Nodes.Text(group, "MinimumChoices"), out min);
                if (!int.TryParse(Nodes.Text(group, "MaximumChoices"), out max) || max == 0) max = int.MaxValue;
                if (picks.Count < min || picks.Count > max)
                {
                    var rule = min == max ? "exactly " + min : picks.Count < min ? "at least " + min : "at most " + max;
                    return "Please choose " + rule + " of \"" + Nodes.Text(group, "Name") + "\" for " + Nodes.Text(product, "Name");
                }
                foreach (var pick in picks)
                {
                    price += Nodes.Price(pick);
                    chosenNames.Add(Nodes.Text(pick, "Name"));
                    chosenIDs.Add(Nodes.Text(pick, "ID"));
                }
            }
            name = Nodes.Text(product, "Name") + (chosenNames.Count > 0 ? " (" + string.Join(", ", chosenNames) + ")" : string.Empty);
            return null;
        }

        /// <summary>
        /// part://Brand.Basket?bucket=&lt;id&gt;: the basket the app sends (c3-bucket-&lt;id&gt;), one
        /// row per item that the user can take out of it (Bucket.RemovableItem, the row's ID being
        /// the item's), each priced from the brand's data, and the total.
        /// </summary>
        public static Reply BasketPage(ServerRequest request)
        {
            var bucketID = request["bucket"];
            var items = BasketItems(request["c3-bucket-" + bucketID]);
            if (items == null) return Reply.Error("The basket could not be read");
            var brand = request.Brand;
            var rows = new List<JObject>();
            decimal total = 0m;
            foreach (var item in items)
            {
                JObject product;
                string name;
                decimal price;
                List<string> chosenIDs;
                var problem = PriceItem(brand, item, out product, out name, out price, out chosenIDs);
                var row = Nodes.Make(Nodes.Text(item, "ID"), "Node", name, problem ?? Money(brand, price));
                var rowTags = Nodes.Tags(row);
                rowTags["Bucket.RemovableItem"] = "1";
                rowTags["Bucket.RemovableItem.BucketID"] = bucketID;
                rows.Add(row);
                total += price;
            }
            // A page of its own for each content of the basket, so an earlier one kept on the phone never shows.
            var root = Nodes.Make("basket-" + bucketID + "-" + Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join(",", rows.Select(r => Nodes.Text(r, "ID")))))).Substring(0, 12).ToLowerInvariant(),
                "Node", "Your basket", items.Count == 0 ? "Your basket is empty" : "Total " + Money(brand, total));
            Nodes.Tags(root)["Bucket.ID"] = bucketID;
            Nodes.Tags(root)["Bucket.Name"] = "Basket";
            return Reply.Nodes(Nodes.Page(root, rows));
        }

        /// <summary>The brand's node a basket copy was made from ("id|n" when the server filled the basket).</summary>
        static string Original(JObject posted)
        {
            var original = Nodes.Text(posted, "OriginalID");
            return (original.Length > 0 ? original : Nodes.Text(posted, "ID")).Split('|')[0];
        }

        static IEnumerable<JObject> PostedDescendants(JObject posted)
        {
            foreach (var child in Nodes.PostedChildren(posted))
            {
                yield return child;
                foreach (var below in PostedDescendants(child)) yield return below;
            }
        }

        /// <summary>
        /// "Buy again": the user's last order goes back into the basket (ClientAction.Bucket.Clear,
        /// then ClientAction.Bucket.Populate.&lt;basket&gt;: a header node, then each line's
        /// product, its option groups and its options, flat, each naming its ancestors).
        /// </summary>
        static Reply Reorder(ServerRequest request, JObject workflow)
        {
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            var bucketID = Nodes.Text(workflow, "Bucket");
            var order = request.Server.Store.LoadList("orders", request.User.ID).LastOrDefault();
            if (order == null) return Reply.Error("You have not ordered anything yet");

            var brand = request.Brand;
            var fill = new JArray { Nodes.Make(bucketID, "Node", "Basket") };
            var rows = new List<JObject>();
            int n = 0;
            foreach (JObject line in (order["Lines"] as JArray ?? new JArray()))
            {
                var suffix = "|" + (n++).ToString(CultureInfo.InvariantCulture);
                var productID = Nodes.Text(line, "ProductID");
                var product = brand.Find(productID);
                // A product no longer on sale goes in as the order recorded it.
                var copy = product != null ? brand.ForApp(product, request) : Nodes.Make(productID, "Node.Orderable.Purchaseable", Nodes.Text(line, "Name"));
                if (product == null) copy["Price"] = Nodes.Text(line, "Price");
                copy["ID"] = productID + suffix;
                copy["AncestorIDArray"] = new JArray();
                fill.Add(copy);
                foreach (var optionID in (line["Options"] as JArray ?? new JArray()).Select(t => t.ToString()))
                {
                    var option = brand.Find(optionID);
                    var group = option == null ? null : brand.ParentOf(option);
                    if (group == null) continue;
                    var groupID = Nodes.Text(group, "ID") + suffix;
                    if (!fill.OfType<JObject>().Any(f => Nodes.Text(f, "ID") == groupID))
                    {
                        var groupCopy = brand.ForApp(group, request);
                        groupCopy["ID"] = groupID;
                        groupCopy["AncestorIDArray"] = new JArray(productID + suffix);
                        fill.Add(groupCopy);
                    }
                    var optionCopy = brand.ForApp(option, request);
                    optionCopy["ID"] = optionID + suffix;
                    optionCopy["AncestorIDArray"] = new JArray(productID + suffix, groupID);
                    fill.Add(optionCopy);
                }
                rows.Add(Nodes.KeyValue("reorder-" + Nodes.Text(order, "OrderID") + "-line" + n, Nodes.Text(line, "Name"), brand.Currency + Nodes.Text(line, "Price")));
            }

            var root = Nodes.Make("reorder-" + Nodes.Text(order, "OrderID"), "Node", "Buy again", "Order " + Nodes.Text(order, "OrderID"));
            var tags = Nodes.Tags(root);
            tags["Bucket.ID"] = bucketID;
            tags["Bucket.Name"] = "Basket";
            tags["ClientAction.Bucket.Clear"] = bucketID;
            tags["ClientAction.Bucket.Populate." + bucketID] = fill.ToString(Newtonsoft.Json.Formatting.None);
            return Reply.Nodes(Nodes.Page(root, rows));
        }

        #endregion
    }
}
