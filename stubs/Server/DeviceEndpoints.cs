// Stand-in for the brand's content server: what the device reports. ping, CheckIn (kept per
// device, answers the session's state), UpdatePushToken, StoreDeviceIDFA, the regions to watch
// (GetRegionsForMonitoring), region events (RegisterRegionEvent -> a link the app shows as a
// notification) and alerts that went off (AlertTriggered).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class DeviceEndpoints
    {
        /// <summary>ping -> "OK".</summary>
        public static Reply Ping(ServerRequest request)
        {
            return Reply.Nodes(Nodes.Simple("OK", Nodes.Date(DateTime.UtcNow)));
        }

        /// <summary>Updates devices/&lt;device&gt;.json with what this request says about the device.</summary>
        static JObject Device(ServerRequest request, Action<JObject> change)
        {
            var id = request.DeviceID.Length > 0 ? request.DeviceID : "unknown";
            var store = request.Server.Store;
            lock (store)
            {
                var device = store.LoadObject("devices", id) ?? new JObject { ["DeviceID"] = id, ["FirstSeen"] = Nodes.Date(DateTime.UtcNow) };
                device["LastSeen"] = Nodes.Date(DateTime.UtcNow);
                device["UserAgent"] = request.UserAgent;
                if (request.User != null) device["UserID"] = request.User.ID;
                change(device);
                store.SaveObject("devices", id, device);
                return device;
            }
        }

        /// <summary>
        /// Galnora/ClientSupport/CheckIn: records the check-in (capabilities, language, regions,
        /// location) and answers the session's state: ClientAction.Session.Logout when the auth
        /// header no longer matches a live token (ClientAction.Session.Reset, with the reason as its
        /// name, when the token was revoked because the PIN changed on another device),
        /// ClientAction.ShowTicketUnlockRequest for a user whose tickets are on another device, and
        /// ClientAction.Session.ResetVouchers once when they moved away from this one;
        /// ClientAction.Tickets.ForceExpiry for tickets cancelled on the server.
        /// </summary>
        public static Reply CheckIn(ServerRequest request)
        {
            DateTime previousCheckIn = DateTime.MinValue;
            var device = Device(request, d =>
            {
                previousCheckIn = Nodes.ParseDate(Nodes.Text(d, "LastCheckIn")) ?? DateTime.MinValue;
                int count;
                int.TryParse(Nodes.Text(d, "CheckIns"), out count);
                d["CheckIns"] = (count + 1).ToString(CultureInfo.InvariantCulture);
                d["LastCheckIn"] = Nodes.Date(DateTime.UtcNow);
                foreach (var header in new[] { "c3-capabilities", "c3-language", "c3-inregions" })
                    if (request.Header(header).Length > 0) d[header.Substring(3)] = request.Header(header);
                // The app's diagnostics are JSON ({"nodestore":{"count","bytelength"}}); unreadable ones are not kept.
                d.Remove("diagnostics");
                try { if (request.Header("c3-diagnostics").Length > 0) d["diagnostics"] = JObject.Parse(request.Header("c3-diagnostics")); }
                catch (JsonReaderException) { }
                if (request["c3-userlat"].Length > 0) d["Location"] = request["c3-userlat"] + "," + request["c3-userlong"];
            });
            request.Server.Store.Append("checkins", new JObject
            {
                ["Device"] = request.DeviceID,
                ["UserID"] = request.User?.ID,
                ["ClientTime"] = request["c3-clienttime"],
                ["Capabilities"] = request.Header("c3-capabilities"),
            });

            var reply = Nodes.Simple("OK", "Check-in " + Nodes.Text(device, "CheckIns"));
            var tags = Nodes.Tags(reply);
            if (request.AuthRejected && request.AuthRevoked == "pin-changed")
            {
                reply["Name"] = "Your PIN was changed on another device. Please log in again.";
                tags["ClientAction.Session.Reset"] = "1";
            }
            else if (request.AuthRejected) tags["ClientAction.Session.Logout"] = "1";
            if (request.User != null)
            {
                var holder = request.User.TicketDeviceID;
                var elsewhere = !string.IsNullOrEmpty(holder) && request.DeviceID.Length > 0 && holder != request.DeviceID;
                tags["ClientAction.ShowTicketUnlockRequest"] = elsewhere ? "1" : "0";
                if (!elsewhere) Tickets.AddCancellations(request, tags);
                // Moved away from this device since it last checked in: its copies go.
                if (elsewhere && request.Server.Store.ReadLog("unlocks").Any(e => Nodes.Text(e, "UserID") == request.User.ID
                    && Nodes.Text(e, "From") == request.DeviceID && (Nodes.ParseDate(Nodes.Text(e, "ServerTime")) ?? DateTime.MinValue) >= previousCheckIn))
                {
                    reply["Name"] = "Your tickets have been moved to another device.";
                    tags["ClientAction.Session.ResetVouchers"] = "1";
                }
            }
            return Reply.Nodes(reply);
        }

        /// <summary>Galnora/ClientSupport/UpdatePushToken (Platform, Package, Token).</summary>
        public static Reply UpdatePushToken(ServerRequest request)
        {
            var token = request["Token"];
            if (token.Length == 0) return Reply.Error("No push token was sent");
            Device(request, d =>
            {
                d["PushToken"] = token;
                d["PushPlatform"] = request["Platform"];
                d["Package"] = request["Package"];
            });
            return Reply.Nodes(Nodes.Simple("OK"));
        }

        /// <summary>Galnora/ClientSupport/StoreDeviceIDFA (IDFA, AppsFlyerDeviceID in the body).</summary>
        public static Reply StoreDeviceIDFA(ServerRequest request)
        {
            // The app leaves "IDFA={0}" unformatted in the URL, so only the body counts.
            var idfa = request.Form["IDFA"] ?? string.Empty;
            var appsFlyer = request.Form["AppsFlyerDeviceID"] ?? string.Empty;
            if (idfa.Length == 0 && appsFlyer.Length == 0) return Reply.Error("No advertising ID was sent");
            Device(request, d =>
            {
                if (idfa.Length > 0) d["AdvertisingID"] = idfa;
                if (appsFlyer.Length > 0) d["AppsFlyerDeviceID"] = appsFlyer;
            });
            return Reply.Nodes(Nodes.Simple("OK"));
        }

        /// <summary>
        /// Galnora/ClientSupport/GetRegionsForMonitoring: the first node's Name holds the JSON list
        /// [{id, type: "region"|"beacon", location: {latitude, longitude}, radius, uuid, major, minor}].
        /// </summary>
        public static Reply GetRegionsForMonitoring(ServerRequest request)
        {
            var list = new JArray(request.Brand.Regions.OfType<JObject>().Select(r => new JObject
            {
                ["id"] = Nodes.Text(r, "id"),
                ["type"] = Nodes.Text(r, "type"),
                ["location"] = new JObject { ["latitude"] = r["latitude"], ["longitude"] = r["longitude"] },
                ["radius"] = r["radius"],
                ["uuid"] = Nodes.Text(r, "uuid"),
                ["major"] = Nodes.Text(r, "major"),
                ["minor"] = Nodes.Text(r, "minor"),
            }));
            var node = Nodes.Make("regions-" + request.Brand.Key, "Node", list.ToString(Formatting.None));
            node["ParentID"] = string.Empty;
            return Reply.Nodes(node);
        }

        static readonly TimeSpan LateRegionEvent = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Galnora/ClientSupport/RegisterRegionEvent (eventtype, at, id, uuid, major, minor, type):
        /// records it; when the region has a message for that event and the event is not late,
        /// answers a Node.Link (title, text, where a tap leads), which the app shows as a
        /// notification; else "OK".
        /// </summary>
        public static Reply RegisterRegionEvent(ServerRequest request)
        {
            var id = request["id"];
            var eventType = request["eventtype"].ToLowerInvariant();
            var region = request.Brand.Regions.OfType<JObject>().FirstOrDefault(r =>
                (id.Length > 0 && Nodes.Text(r, "id") == id) ||
                (request["uuid"].Length > 0 && Nodes.Text(r, "uuid").Equals(request["uuid"], StringComparison.OrdinalIgnoreCase)
                    && Nodes.Text(r, "major") == request["major"] && Nodes.Text(r, "minor") == request["minor"]));
            if (region == null) return Reply.Error("There is no region " + id);
            request.Server.Store.Append("regionevents", new JObject
            {
                ["RegionID"] = Nodes.Text(region, "id"),
                ["Event"] = eventType,
                ["At"] = request["at"],
                ["Type"] = request["type"],
                ["Device"] = request.DeviceID,
                ["UserID"] = request.User?.ID,
            });
            // An event sent late (kept by the app while it was offline) is recorded, but its moment
            // has passed: no message for it.
            var at = Nodes.ParseDate(request["at"]);
            if (at != null && DateTime.UtcNow - at.Value > LateRegionEvent) return Reply.Nodes(Nodes.Simple("OK"));
            var message = region[eventType == "enter" ? "OnEnter" : eventType == "exit" ? "OnExit" : "OnDwell"] as JObject;
            if (message == null) return Reply.Nodes(Nodes.Simple("OK"));
            var brand = request.Brand;
            var link = Nodes.Link("region-" + Nodes.Text(region, "id") + "-" + eventType,
                brand.Translate(request.Language, Nodes.Text(message, "Title")),
                "part://Brand.Node?id=" + Nodes.Text(message, "TargetID"),
                brand.Translate(request.Language, Nodes.Text(message, "Text")));
            link["ParentID"] = string.Empty;
            return Reply.Nodes(link);
        }

        /// <summary>Clients/Telnovia/AlertTriggered?alertid=... (also sent as Clients.Telnovia.AlertTriggered).</summary>
        public static Reply AlertTriggered(ServerRequest request)
        {
            var alert = request["alertid"];
            if (alert.Length == 0) return Reply.Error("No alert was named");
            request.Server.Store.Append("alerts", new JObject { ["AlertID"] = alert, ["Device"] = request.DeviceID, ["UserID"] = request.User?.ID });
            return Reply.Nodes(Nodes.Simple("OK"));
        }
    }
}
