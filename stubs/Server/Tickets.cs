// Stand-in for the brand's content server: tickets. Each ticket is a Node.Voucher (Lifetime,
// LifetimeUnits, TimeStamp, and Activated / Expiry once activated) whose children are its parts
// (Node.Voucher.Activator, .Countdown, .BarCode, .FlashPass), made from the brand's
// ticket-types.json when a basket is checked out. GetTickets lists them for the device that
// holds them, ActivateTicket / SetTicketTimeout record what the app did, RequestVoucherUnlock
// moves them to another device, HandleScannedBarcode checks a scanned code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Tickets
    {
        /// <summary>Keys of a kept ticket that stay on the server.</summary>
        static readonly string[] ServerOnlyKeys = { "Code", "Parts", "OwnerID", "Updated", "Cancelled" };

        /// <summary>Allowance for the device's clock when it asks for the tickets changed since a time.</summary>
        static readonly TimeSpan ClockAllowance = TimeSpan.FromMinutes(5);

        /// <summary>A new ticket of the brand's type for the request's user (not yet stored).</summary>
        public static JObject Issue(ServerRequest request, string typeID, string orderID)
        {
            var type = request.Brand.TicketTypes[typeID];
            var id = "T-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(5));
            var code = "GC" + string.Concat(RandomNumberGenerator.GetBytes(6).Select(b => (b % 10).ToString(CultureInfo.InvariantCulture)));
            var ticket = Nodes.Make(id, "Node.Voucher", Nodes.Text(type, "Name"), Nodes.Text(type, "Subtitle"));
            ticket["TimeStamp"] = Nodes.Date(DateTime.UtcNow);
            ticket["Lifetime"] = Nodes.Text(type, "Lifetime");
            ticket["LifetimeUnits"] = Nodes.Text(type, "LifetimeUnits");
            ticket["IsTicket"] = "true";
            var tags = type["Tags"] is JObject typeTags ? (JObject)typeTags.DeepClone() : new JObject();
            tags["Voucher.TypeID"] = typeID;
            tags["Ticket.OrderID"] = orderID;
            ticket["Tags"] = tags;
            ticket["OwnerID"] = request.User.ID;
            ticket["Code"] = code;
            ticket["Updated"] = Nodes.Date(DateTime.UtcNow);
            ticket["Parts"] = IssueParts(type["Parts"] as JArray, id, code);
            return ticket;
        }

        /// <summary>
        /// The parts of a new ticket from the type's templates (a part may hold parts of its own,
        /// e.g. a drawer holding the code): each gets an ID from the ticket's and its kind, a
        /// flash pass its seed, a barcode the script that gives the ticket's code.
        /// </summary>
        static JArray IssueParts(JArray templates, string id, string code)
        {
            var parts = new JArray();
            foreach (JObject template in (templates ?? new JArray()))
            {
                var part = (JObject)template.DeepClone();
                var kind = Nodes.Text(part, "Type").Split('.').Last();
                part["ID"] = id + "-" + kind.ToLowerInvariant();
                if (part["Tags"] == null) part["Tags"] = new JObject();
                if (kind == "FlashPass") part["Seed"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                if (kind == "BarCode") part["Logic"] = "'" + code + "'";
                if (part["Parts"] is JArray inner) part["Parts"] = IssueParts(inner, part["ID"].ToString(), code);
                parts.Add(part);
            }
            return parts;
        }

        /// <summary>A kept ticket's parts, each with the node it sits under, its own parts after it.</summary>
        static IEnumerable<KeyValuePair<JObject, JObject>> PartsUnder(JObject parent, JToken parts)
        {
            foreach (JObject part in (parts as JArray ?? new JArray()))
            {
                var copy = (JObject)part.DeepClone();
                copy.Remove("Parts");
                yield return new KeyValuePair<JObject, JObject>(copy, parent);
                foreach (var inner in PartsUnder(copy, part["Parts"])) yield return inner;
            }
        }

        /// <summary>A kept ticket as the app gets it: without the server's own keys.</summary>
        static JObject ForApp(JObject ticket)
        {
            var copy = (JObject)ticket.DeepClone();
            foreach (var key in ServerOnlyKeys) copy.Remove(key);
            return copy;
        }

        static DateTime? Expiry(JObject ticket) => Nodes.ParseDate(Nodes.Text(ticket, "Expiry"));

        /// <summary>The latest expiry a ticket activated at the given time may have: Lifetime in minutes or calendar months.</summary>
        static DateTime LatestExpiry(JObject ticket, DateTime activated)
        {
            int lifetime;
            int.TryParse(Nodes.Text(ticket, "Lifetime"), NumberStyles.Integer, CultureInfo.InvariantCulture, out lifetime);
            return Nodes.Text(ticket, "LifetimeUnits").Equals("calendarmonths", StringComparison.OrdinalIgnoreCase)
                ? activated.AddMonths(lifetime)
                : activated.AddMinutes(lifetime);
        }

        /// <summary>
        /// Galnora/ClientSupport/GetTickets (since, "u" time; none or 1970 = all): a group holding
        /// the user's tickets that changed since then, each followed by its parts. The first
        /// device to fetch them holds them; on another device the group comes back empty with
        /// ClientAction.ShowTicketUnlockRequest="1". Tickets moved to a device count as changed
        /// for it from the time they moved.
        /// </summary>
        public static Reply GetTickets(ServerRequest request)
        {
            if (request.User == null)
            {
                var empty = Nodes.Make("tickets", "Node.Group", "Log in to see your tickets");
                return Reply.Nodes(Nodes.Page(empty, new JObject[0]));
            }
            var store = request.Server.Store;
            var device = request.DeviceID;
            var holder = store.UpdateUser(request.User.ID, user =>
            {
                if (string.IsNullOrEmpty(user.TicketDeviceID) && device.Length > 0)
                {
                    user.TicketDeviceID = device;
                    user.TicketDeviceSince = Nodes.Date(DateTime.UtcNow);
                }
            });
            var elsewhere = device.Length > 0 && holder.TicketDeviceID != device;
            var movedHere = Nodes.ParseDate(holder.TicketDeviceSince) ?? DateTime.MinValue;
            var asked = Nodes.ParseDate(request["since"]);
            var since = asked == null || asked.Value.Year < 1971 ? DateTime.MinValue : asked.Value - ClockAllowance;
            var tickets = elsewhere ? new List<JObject>() : store.LoadTickets(request.User.ID)
                .Where(t => (Nodes.ParseDate(Nodes.Text(t, "Updated")) ?? Nodes.ParseDate(Nodes.Text(t, "TimeStamp")) ?? DateTime.MinValue) > since || movedHere > since)
                .ToList();
            var root = Nodes.Make("tickets-" + request.User.ID, "Node.Group",
                elsewhere ? "Your tickets are on another device" : "My tickets",
                elsewhere ? "Ask to move them to this device" : (tickets.Count == 1 ? "1 ticket" : tickets.Count + " tickets") + (since > DateTime.MinValue ? " changed" : string.Empty));
            Nodes.Tags(root)["ClientAction.ShowTicketUnlockRequest"] = elsewhere ? "1" : "0";
            var pairs = new List<KeyValuePair<JObject, JObject>>();
            foreach (var ticket in tickets)
            {
                var copy = ForApp(ticket);
                pairs.Add(new KeyValuePair<JObject, JObject>(copy, root));
                pairs.AddRange(PartsUnder(copy, ticket["Parts"]));
            }
            return Reply.Nodes(Nodes.Flat(root, pairs));
        }

        /// <summary>One of the user's tickets (or one of its parts) with what is below it, as GetNodesWithNode answers.</summary>
        public static Reply TicketReply(ServerRequest request, string id)
        {
            if (request.User == null || !id.StartsWith("T-")) return null;
            foreach (var ticket in request.Server.Store.LoadTickets(request.User.ID))
            {
                var copy = ForApp(ticket);
                var parts = PartsUnder(copy, ticket["Parts"]).ToList();
                if (Nodes.Text(ticket, "ID") == id) return Reply.Nodes(Nodes.Flat(copy, parts));
                var part = parts.FirstOrDefault(p => Nodes.Text(p.Key, "ID") == id).Key;
                if (part != null) return Reply.Nodes(Nodes.Flat(part, parts.Where(p => p.Value == part)));
            }
            return null;
        }

        /// <summary>
        /// Galnora/ClientSupport/ActivateTicket (ticketid, todt, activateddt[, Ticket_ExpiryReason]):
        /// records the activation; the expiry is never later than the ticket's lifetime allows and
        /// never later than one recorded before (a forced expiry only shortens). Answers "OK",
        /// with a timed alert before the ticket runs out.
        /// </summary>
        public static Reply ActivateTicket(ServerRequest request)
        {
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            var id = request["ticketid"];
            var now = DateTime.UtcNow;
            var activated = Nodes.ParseDate(request["activateddt"]) ?? now;
            if (activated > now.AddMinutes(5)) activated = now;
            var asked = Nodes.ParseDate(request["todt"]);
            var reason = request["Ticket_ExpiryReason"];
            var store = request.Server.Store;
            JObject ticket = null;
            var expiry = DateTime.MinValue;
            var refusal = store.UpdateList("tickets", request.User.ID, tickets =>
            {
                ticket = tickets.FirstOrDefault(t => Nodes.Text(t, "ID") == id);
                if (ticket == null) return Reply.Error("You have no ticket " + id);
                var before = Expiry(ticket);
                if (before != null && before.Value <= now && (asked == null || asked.Value >= before.Value))
                    return Reply.Error("This ticket expired on " + Nodes.Date(before.Value));
                var latest = before ?? LatestExpiry(ticket, activated);
                expiry = asked == null || asked.Value > latest ? latest : asked.Value;
                if (ticket["Activated"] == null) ticket["Activated"] = Nodes.Date(activated);
                ticket["Expiry"] = Nodes.Date(expiry);
                ticket["Updated"] = Nodes.Date(now);
                if (reason.Length > 0) Nodes.Tags(ticket)["Ticket.ExpiryReason"] = reason;
                return null;
            });
            if (refusal != null) return refusal;
            store.Append("activations", new JObject { ["TicketID"] = id, ["UserID"] = request.User.ID, ["Device"] = request.DeviceID, ["Expiry"] = Nodes.Date(expiry), ["Reason"] = reason });

            var reply = Nodes.Simple("OK", "Valid until " + Nodes.Date(expiry));
            var warnAt = expiry.AddMinutes(-15);
            if (warnAt > now)
            {
                var alertID = "expiry-" + id;
                var alert = new JObject
                {
                    ["stringId"] = alertID,
                    ["intId"] = (int)(BitConverter.ToUInt32(SHA1.HashData(System.Text.Encoding.ASCII.GetBytes(alertID)), 0) & 0x7fffffff),
                    ["type"] = "timed",
                    ["title"] = Nodes.Text(ticket, "Name") + " runs out soon",
                    ["text"] = "It runs out at " + expiry.ToString("HH:mm", CultureInfo.InvariantCulture) + " UTC",
                    ["datetime"] = warnAt.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                    ["lat"] = 0,
                    ["lon"] = 0,
                    ["radius"] = 0,
                    ["targeturi"] = "part://Brand.Node?id=" + request.Brand.TicketsPageID,
                };
                Nodes.Tags(reply)["Notification.SetAlert"] = new JArray(alert).ToString(Formatting.None);
            }
            return Reply.Nodes(reply);
        }

        /// <summary>
        /// For a check-in: the user's tickets cancelled on the server ("Cancelled", e.g. refunded)
        /// that are not yet used up, as ClientAction.Tickets.ForceExpiry (IDs joined by "|"). The
        /// app expires them at once and reports it as an activation ending now, which takes them
        /// off the list.
        /// </summary>
        public static void AddCancellations(ServerRequest request, JObject tags)
        {
            if (request.User == null) return;
            var now = DateTime.UtcNow;
            var ids = request.Server.Store.LoadTickets(request.User.ID)
                .Where(t => Nodes.Text(t, "Cancelled").Length > 0 && (Expiry(t) ?? DateTime.MaxValue) > now)
                .Select(t => Nodes.Text(t, "ID")).ToList();
            if (ids.Count > 0) tags["ClientAction.Tickets.ForceExpiry"] = string.Join("|", ids);
        }

        /// <summary>Galnora/ClientSupport/SetTicketTimeout (ticketid, todt, atdt): the ticket's Ticket.Timeout tag.</summary>
        public static Reply SetTicketTimeout(ServerRequest request)
        {
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            var id = request["ticketid"];
            var timeout = Nodes.ParseDate(request["todt"]);
            if (timeout == null) return Reply.Error("The timeout is missing");
            var found = request.Server.Store.UpdateList("tickets", request.User.ID, tickets =>
            {
                var ticket = tickets.FirstOrDefault(t => Nodes.Text(t, "ID") == id);
                if (ticket == null) return false;
                Nodes.Tags(ticket)["Ticket.Timeout"] = Nodes.Date(timeout.Value);
                ticket["Updated"] = Nodes.Date(DateTime.UtcNow);
                return true;
            });
            if (!found) return Reply.Error("You have no ticket " + id);
            return Reply.Nodes(Nodes.Simple("OK", "Times out at " + Nodes.Date(timeout.Value)));
        }

        /// <summary>Galnora/ClientSupport/RequestVoucherUnlock: the user's tickets move to this device.</summary>
        public static Reply RequestVoucherUnlock(ServerRequest request)
        {
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            var device = request.DeviceID;
            if (device.Length == 0) return Reply.Error("This device could not be identified");
            var store = request.Server.Store;
            var previous = string.Empty;
            store.UpdateUser(request.User.ID, user =>
            {
                previous = user.TicketDeviceID ?? string.Empty;
                if (previous != device)
                {
                    user.TicketDeviceID = device;
                    user.TicketDeviceSince = Nodes.Date(DateTime.UtcNow);
                }
            });
            var moved = previous != device;
            if (moved) store.Append("unlocks", new JObject { ["UserID"] = request.User.ID, ["From"] = previous, ["To"] = device });
            var message = moved ? "Your tickets have been moved to this device" : "Your tickets are already on this device";
            // The app shows a simple response's name as a toast.
            var reply = Nodes.Simple(message);
            Nodes.Tags(reply)["ClientAction.ShowTicketUnlockRequest"] = "0";
            return Reply.Nodes(reply);
        }

        /// <summary>Galnora/ClientSupport/HandleScannedBarcode (value, contextnode).</summary>
        public static Reply HandleScannedBarcode(ServerRequest request)
        {
            return Scanned(request, request["value"]);
        }

        /// <summary>part://Brand.Scan?picker=...: what a barcode picker scanned, from the form values.</summary>
        public static Reply ScanWithPicker(ServerRequest request)
        {
            var value = request.Control(request["picker"]);
            if (value.Length == 0) value = request["value"];
            return Scanned(request, value);
        }

        /// <summary>
        /// A scanned code: a ticket's code is checked (valid, not activated, expired); a part URI
        /// or a node's ID opens it; a web address becomes a link.
        /// </summary>
        public static Reply Scanned(ServerRequest request, string value)
        {
            value = (value ?? string.Empty).Trim();
            if (value.Length == 0) return Reply.Error("Nothing was scanned");
            var context = Nodes.FromPostedXml(request["contextnode"]);
            request.Server.Store.Append("scans", new JObject
            {
                ["Value"] = value,
                ["ContextNodeID"] = context == null ? string.Empty : Nodes.Text(context, "ID"),
                ["UserID"] = request.User?.ID,
                ["Device"] = request.DeviceID,
            });
            if (value.StartsWith("part://", StringComparison.OrdinalIgnoreCase)) return request.Server.FollowPartUri(request, value);

            var store = request.Server.Store;
            foreach (var owner in store.Keys("tickets"))
            {
                var ticket = store.LoadTickets(owner).FirstOrDefault(t => Nodes.Text(t, "Code") == value);
                if (ticket != null) return TicketCheck(request, ticket, store.LoadUser(Nodes.Text(ticket, "OwnerID")));
            }
            if (request.Brand.Find(value) != null) return ContentEndpoints.NodeReply(request, value);
            if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var link = Nodes.Link("scan-link-" + Accounts.Sha1Upper(value).Substring(0, 10), value, value, "Scanned web address");
                link["ParentID"] = string.Empty;
                return Reply.Nodes(link);
            }
            return Reply.Error("The code " + value + " is not recognised");
        }

        static Reply TicketCheck(ServerRequest request, JObject ticket, UserRecord owner)
        {
            var now = DateTime.UtcNow;
            var expiry = Expiry(ticket);
            string verdict, when;
            if (expiry == null) { verdict = "Ticket not activated yet"; when = "Not activated"; }
            else if (expiry.Value <= now) { verdict = "Ticket expired"; when = "Expired " + Nodes.Date(expiry.Value); }
            else { verdict = "Valid ticket"; when = "Valid until " + Nodes.Date(expiry.Value); }
            var id = "scan-" + Nodes.Text(ticket, "ID") + "-" + now.ToString("HHmmss", CultureInfo.InvariantCulture);
            var root = Nodes.Make(id, "Node", verdict, Nodes.Text(ticket, "Name"));
            Nodes.Tags(root)["ClientAction.ShowMessage.Toast"] = verdict;
            Nodes.Tags(root)["Scan.Result"] = expiry == null ? "inactive" : expiry.Value <= now ? "expired" : "valid";
            var holder = owner == null || string.IsNullOrEmpty(owner.Name) ? "Unknown" : owner.Name.Split(' ')[0];
            var nodes = Nodes.Page(root, new[]
            {
                Nodes.KeyValue(id + "-ticket", "Ticket", Nodes.Text(ticket, "Name")),
                Nodes.KeyValue(id + "-holder", "Holder", holder),
                Nodes.KeyValue(id + "-status", "Status", when),
                Nodes.KeyValue(id + "-bought", "Bought", Nodes.Text(ticket, "TimeStamp")),
            });
            ContentEndpoints.KeepPage(request, nodes, false);
            return Reply.Nodes(nodes);
        }
    }
}
