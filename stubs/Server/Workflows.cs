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
                case "request-unlock":
                    return Tickets.RequestVoucherUnlock(request);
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

        /// <summary>The form controls that a button sends: every control on the button's page.</summary>
        static List<JObject> FormControlsOf(Brand brand, JObject button)
        {
            var page = brand.ParentOf(button);
            if (page == null) return new List<JObject>();
            return brand.Descendants(Nodes.Text(page, "ID")).Where(n => ValueTypes.Contains(Nodes.Text(n, "Type"))).ToList();
        }

        /// <summary>
        /// A form's submit button: checks the required fields and each text box's ValidationRegex,
        /// keeps the submission, and answers with a receipt that shows what was received.
        /// </summary>
        static Reply SubmitForm(ServerRequest request, JObject button, JObject workflow)
        {
            var brand = request.Brand;
            var buttonID = Nodes.Text(button, "ID");
            var controls = FormControlsOf(brand, button);
            var required = (workflow["Required"] as JArray)?.Select(t => t.ToString()).ToList() ?? new List<string>();

            var missing = controls.Where(c => required.Contains(Nodes.Text(c, "ID")) && request.Control(Nodes.Text(c, "ID")).Trim().Length == 0)
                                  .Select(c => brand.Translate(request.Language, Nodes.Text(c, "Name"))).ToList();
            if (missing.Count > 0) return Refuse(buttonID, "Please fill in: " + string.Join(", ", missing));
            foreach (var control in controls)
            {
                var pattern = Nodes.Text(control, "ValidationRegex");
                var value = request.Control(Nodes.Text(control, "ID"));
                if (pattern.Length > 0 && value.Length > 0 && !Regex.IsMatch(value, pattern))
                    return Refuse(buttonID, brand.Translate(request.Language, Nodes.Text(control, "Name")) + " is not valid");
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
                lines.Add(Nodes.KeyValue(receiptID + "-" + controlID, brand.Translate(request.Language, Nodes.Text(control, "Name")), Describe(brand, request, control, value)));
            }
            request.Server.Store.Append("submissions", new JObject
            {
                ["ReceiptID"] = receiptID,
                ["FormID"] = Nodes.Text(brand.ParentOf(button), "ID"),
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
            if (number.Length < 12 || number.Length > 19 || !Luhn(number)) return Refuse(buttonID, "The card number is not valid");
            var match = Regex.Match(expiry, @"^(\d{1,2})\s*/\s*(\d{2}|\d{4})$");
            if (!match.Success) return Refuse(buttonID, "Please enter the expiry date as MM/YY");
            int month = int.Parse(match.Groups[1].Value), year = int.Parse(match.Groups[2].Value);
            if (year < 100) year += 2000;
            if (month < 1 || month > 12 || new DateTime(year, month, 1).AddMonths(1) <= DateTime.UtcNow) return Refuse(buttonID, "The card has expired");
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
                ["holder"] = holder,
            };
            var key = request.User != null ? request.User.ID : "device-" + request.DeviceID;
            request.Server.Store.UpdateList("wallet", key, list => { list.Add((JObject)item.DeepClone()); return list.Count; });

            var root = Nodes.Make("wallet-added-" + Nodes.Text(item, "token"), "Node", "Card added", description);
            Nodes.Tags(root)["ClientAction.Wallet.Add"] = item.ToString(Newtonsoft.Json.Formatting.None);
            Nodes.Tags(root)["ClientAction.Forms.ClearCache"] = "1";
            Nodes.Tags(root)["ClientAction.ShowMessage.Toast"] = description + " added";
            return Reply.Nodes(Nodes.Page(root, new[]
            {
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-card", "Card", description),
                Nodes.KeyValue(Nodes.Text(root, "ID") + "-expiry", "Expires", Nodes.Text(item, "expiry")),
            }));
        }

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

        #region Checkout

        /// <summary>
        /// Workflows/HandleEvent (ControlNodeID = the basket's ID, Event = Checkout): prices each
        /// item from the brand's own data (the product and the options chosen), checks each
        /// option group's minimum and maximum, records the order, issues the tickets the products
        /// stand for, and answers with the order and ClientAction.Bucket.Clear.
        /// </summary>
        public static Reply HandleEvent(ServerRequest request)
        {
            var eventName = request["Event"];
            if (!eventName.Equals("Checkout", StringComparison.OrdinalIgnoreCase)) return Reply.Error("The event " + eventName + " is not handled");
            var bucketID = request["ControlNodeID"];
            var xml = request["c3-bucket-" + bucketID];
            if (bucketID.Length == 0 || xml.Length == 0) return Reply.Error("Your basket is empty");
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());

            JObject bucket;
            try
            {
                bucket = Nodes.FromXml(System.Xml.Linq.XElement.Parse(xml));
            }
            catch (System.Xml.XmlException)
            {
                return Reply.Error("The basket could not be read");
            }
            var items = Nodes.PostedChildren(bucket).ToList();
            if (items.Count == 0) return Reply.Error("Your basket is empty");

            var brand = request.Brand;
            var lines = new List<Tuple<JObject, string, decimal>>();
            foreach (var item in items)
            {
                var productID = Nodes.Text(item, "OriginalID");
                if (productID.Length == 0) productID = Nodes.Text(item, "ID");
                var product = brand.Find(productID);
                if (product == null || !Nodes.Text(product, "Type").StartsWith("Node.Orderable"))
                    return Reply.Error("\"" + Nodes.Text(item, "Name") + "\" is no longer on sale");
                decimal price = Nodes.Price(product);
                var chosenNames = new List<string>();
                var chosen = Nodes.PostedChildren(item).ToList();
                foreach (var group in brand.ChildrenOf(productID).Where(g => Nodes.Text(g, "Type") == "Node.Orderable.Option"))
                {
                    var groupID = Nodes.Text(group, "ID");
                    var picks = chosen.Where(c => Original(c) == groupID).SelectMany(Nodes.PostedChildren)
                                      .Select(p => brand.Find(Original(p)))
                                      .Where(p => p != null && Nodes.Text(p, "ParentID") == groupID).ToList();
                    int min, max;
                    int.TryParse(Nodes.Text(group, "MinimumChoices"), out min);
                    if (!int.TryParse(Nodes.Text(group, "MaximumChoices"), out max) || max == 0) max = int.MaxValue;
                    if (picks.Count < min || picks.Count > max)
                    {
                        var rule = min == max ? "exactly " + min : picks.Count < min ? "at least " + min : "at most " + max;
                        return Reply.Error("Please choose " + rule + " of \"" + Nodes.Text(group, "Name") + "\" for " + Nodes.Text(product, "Name"));
                    }
                    foreach (var pick in picks)
                    {
                        price += Nodes.Price(pick);
                        chosenNames.Add(Nodes.Text(pick, "Name"));
                    }
                }
                var name = Nodes.Text(product, "Name") + (chosenNames.Count > 0 ? " (" + string.Join(", ", chosenNames) + ")" : string.Empty);
                lines.Add(Tuple.Create(product, name, price));
            }

            var total = lines.Sum(l => l.Item3);
            var orderID = "GC" + DateTime.UtcNow.ToString("yyMMdd", CultureInfo.InvariantCulture) + Convert.ToHexString(RandomNumberGenerator.GetBytes(3));
            var issued = new List<JObject>();
            foreach (var line in lines)
            {
                var ticketType = Nodes.Text(line.Item1, "TicketType");
                if (ticketType.Length > 0) issued.Add(Tickets.Issue(request, ticketType, orderID));
            }
            if (issued.Count > 0)
            {
                var store = request.Server.Store;
                lock (store)
                {
                    var tickets = store.LoadTickets(request.User.ID);
                    tickets.AddRange(issued);
                    store.SaveTickets(request.User.ID, tickets);
                }
            }
            request.Server.Store.Append("orders", new JObject
            {
                ["OrderID"] = orderID,
                ["UserID"] = request.User.ID,
                ["Device"] = request.DeviceID,
                ["BucketID"] = bucketID,
                ["Lines"] = new JArray(lines.Select(l => new JObject { ["ProductID"] = Nodes.Text(l.Item1, "ID"), ["Name"] = l.Item2, ["Price"] = l.Item3.ToString("0.00", CultureInfo.InvariantCulture) })),
                ["Total"] = total.ToString("0.00", CultureInfo.InvariantCulture),
                ["Tickets"] = new JArray(issued.Select(t => Nodes.Text(t, "ID"))),
            });

            string Money(decimal amount) => brand.Currency + amount.ToString("0.00", CultureInfo.InvariantCulture);
            var root = Nodes.Make("order-" + orderID, "Node", "Order " + orderID + " confirmed", "Total " + Money(total));
            var tags = Nodes.Tags(root);
            tags["ClientAction.Bucket.Clear"] = bucketID;
            tags["ClientAction.ShowMessage.Toast"] = "Thank you for your order";
            if (issued.Count > 0)
            {
                tags["ClientAction.Tickets.Update"] = "1";
                tags["ClientAction.Tickets.ForceUpdate"] = "1";
            }
            var children = new List<JObject>();
            int n = 0;
            foreach (var line in lines)
                children.Add(Nodes.KeyValue("order-" + orderID + "-line" + (++n), line.Item2, Money(line.Item3)));
            children.Add(Nodes.KeyValue("order-" + orderID + "-total", "Total", Money(total)));
            if (issued.Count > 0)
            {
                children.Add(Nodes.Label("order-" + orderID + "-tickets", issued.Count == 1 ? "1 ticket has been added to your wallet" : issued.Count + " tickets have been added to your wallet"));
                children.Add(Nodes.Link("order-" + orderID + "-wallet", "Show my tickets", "part://Brand.Node?id=" + brand.TicketsPageID));
            }
            var nodes = Nodes.Page(root, children);
            ContentEndpoints.KeepPage(request, nodes, true);
            return Reply.Nodes(nodes);
        }

        static string Original(JObject posted)
        {
            var original = Nodes.Text(posted, "OriginalID");
            return original.Length > 0 ? original : Nodes.Text(posted, "ID");
        }

        #endregion
    }
}
