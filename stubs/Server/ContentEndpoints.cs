// Stand-in for the brand's content server: content. The brand's tree (GetBrandContent), a node
// and what is below it (GetNodesWithNode, part://Brand.Node?id=...), search, bookmarks, the
// wallet forms, the widget, charge points near a map region, languages and translated strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class ContentEndpoints
    {
        const int SearchLimit = 20;

        /// <summary>Galnora/ClientSupport/GetBrandContent: the whole tree, its root first and tagged IsRootContent="1".</summary>
        public static Reply GetBrandContent(ServerRequest request) => NodeReply(request, request.Brand.RootID);

        /// <summary>Galnora/ClientSupport/GetNodesWithNode (Node = the node's XML): that node, with no parent, and what is below it.</summary>
        public static Reply GetNodesWithNode(ServerRequest request)
        {
            var posted = Nodes.FromPostedXml(request["Node"]);
            if (posted == null) return Reply.Error("The request names no node");
            return NodeReply(request, Nodes.Text(posted, "ID"));
        }

        /// <summary>part://Brand.Node?id=...</summary>
        public static Reply NodeByID(ServerRequest request)
        {
            return NodeReply(request, request["id"]);
        }

        /// <summary>
        /// A node of the brand, or a page the server made (a receipt, an order, the user's
        /// tickets...). IDs the app gives iterated copies ("id|3") name the node they came from.
        /// </summary>
        public static Reply NodeReply(ServerRequest request, string id)
        {
            id = (id ?? string.Empty).Split('|')[0];
            var brand = request.Brand;
            var node = brand.Find(id);
            if (node != null)
            {
                if (Brand.RequiresLogin(node) && request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
                var nodes = brand.Subtree(id, request);
                if (id == brand.RootID) Nodes.Tags(nodes[0])["IsRootContent"] = "1";
                return Reply.Nodes(nodes);
            }
            switch (id)
            {
                case "bookmarks": return BookmarksPage(request);
                case "account-editor": return Accounts.GetAccountEditor(request);
            }
            if (id.StartsWith("tickets-")) return Tickets.GetTickets(request);
            var ticket = Tickets.TicketReply(request, id);
            if (ticket != null) return ticket;
            var page = request.Server.Store.LoadObject("pages", id);
            if (page != null)
            {
                var owner = Nodes.Text(page, "OwnerID");
                if (owner.Length > 0 && (request.User == null || request.User.ID != owner)) return Reply.Nodes(Nodes.AuthenticationRequired());
                return Reply.Nodes(((JArray)page["Nodes"]).OfType<JObject>());
            }
            return Reply.Error("There is no node " + id);
        }

        /// <summary>Keeps a page the server made so that the app can fetch it again by its root's ID.</summary>
        public static void KeepPage(ServerRequest request, List<JObject> nodes, bool personal)
        {
            // What the app was told to do once (clear the basket, show a toast...) is not kept.
            var kept = nodes.Select(n => (JObject)n.DeepClone()).ToList();
            foreach (var tags in kept.Select(n => n["Tags"]).OfType<JObject>())
                foreach (var property in tags.Properties().Where(p => p.Name.StartsWith("ClientAction.") || p.Name.StartsWith("Notification.")).ToList())
                    property.Remove();
            var page = new JObject
            {
                ["OwnerID"] = personal && request.User != null ? request.User.ID : string.Empty,
                ["Nodes"] = new JArray(kept),
            };
            request.Server.Store.SaveObject("pages", Nodes.Text(nodes[0], "ID"), page);
        }

        /// <summary>
        /// part://Brand.Search?page=...&amp;box=...: a text box's autocomplete. The page comes back
        /// as it is, followed by a link to each node that matches the box's text.
        /// </summary>
        public static Reply SearchPage(ServerRequest request)
        {
            var brand = request.Brand;
            var pageID = request["page"];
            if (brand.Find(pageID) == null) return Reply.Error("There is no page " + pageID);
            var query = request.Control(request["box"]);
            if (query.Length == 0) query = request["q"];
            var nodes = brand.Subtree(pageID, request);
            var root = nodes[0];
            var order = nodes.Count * 10;
            if (query.Trim().Length > 0)
            {
                var found = brand.Search(query).Where(n => Nodes.Text(n, "ID") != pageID && Nodes.Text(n, "ParentID") != pageID).Take(SearchLimit).ToList();
                var results = found.Count == 0
                    ? new List<JObject> { Nodes.Label(pageID + "-none", "Nothing matches \"" + query.Trim() + "\"") }
                    : found.Select(n => ResultLink(brand, request, n, pageID + "-result-")).ToList();
                foreach (var result in results)
                {
                    order += 10;
                    result["SortOrder"] = order.ToString(CultureInfo.InvariantCulture);
                    result["ParentID"] = Nodes.Text(root, "ID");
                    result["AncestorIDArray"] = new JArray(Nodes.Text(root, "ID"));
                    nodes.Add(result);
                }
            }
            return Reply.Nodes(nodes);
        }

        static JObject ResultLink(Brand brand, ServerRequest request, JObject node, string prefix)
        {
            var copy = brand.ForApp(node, request);
            var where = brand.ParentOf(node);
            var subtitle = Nodes.Text(copy, "Subtitle");
            if (subtitle.Length == 0 && where != null) subtitle = "In " + brand.Translate(request.Language, Nodes.Text(where, "Name"));
            var link = Nodes.Link(prefix + Nodes.Text(node, "ID"), Nodes.Text(copy, "Name"), "part://Brand.Node?id=" + Nodes.Text(node, "ID"), subtitle);
            Nodes.Tags(link)["Search.NodeID"] = Nodes.Text(node, "ID");
            Nodes.Tags(link)["Search.NodeType"] = Nodes.Text(node, "Type");
            return link;
        }

        /// <summary>ep/galnora/search-for-services (k): a Node.QueryResult with a link to each match.</summary>
        public static Reply SearchForServices(ServerRequest request)
        {
            var keywords = request["k"].Trim();
            if (keywords.Length == 0) return Reply.Error("Please enter something to search for");
            var found = request.Brand.Search(keywords);
            var root = Nodes.Make("search-" + Accounts.Sha1Upper(keywords.ToLowerInvariant()).Substring(0, 10), "Node.QueryResult",
                found.Count == 1 ? "1 result for \"" + keywords + "\"" : found.Count + " results for \"" + keywords + "\"");
            var children = found.Take(SearchLimit).Select(n => ResultLink(request.Brand, request, n, "search-result-")).ToList();
            if (found.Count > SearchLimit)
                children.Add(Nodes.Make("search-more", "Node.QueryResult.FurtherResultsAvailable", (found.Count - SearchLimit) + " more"));
            return Reply.Nodes(Nodes.Page(root, children));
        }

        #region Bookmarks

        /// <summary>
        /// Bookmarks are kept per user; the app sends these calls without a caller, so without
        /// c3-userauth they go to the list of the device-less visitor.
        /// </summary>
        static string BookmarkKey(ServerRequest request) => request.User != null ? request.User.ID : "anonymous";

        /// <summary>ep/galnora/add-service-bookmark (node = the node's XML) -> the bookmark, a link to the node.</summary>
        public static Reply AddBookmark(ServerRequest request)
        {
            var posted = Nodes.FromPostedXml(request["node"]);
            if (posted == null) return Reply.Error("The request names no node to bookmark");
            var id = Nodes.Text(posted, "ID").Split('|')[0];
            var node = request.Brand.Find(id);
            if (node == null) return Reply.Error("There is no node " + id);
            var name = Nodes.Text(node, "Name");
            request.Server.Store.UpdateList("bookmarks", BookmarkKey(request), list =>
            {
                if (!list.Any(b => Nodes.Text(b, "NodeID") == id))
                    list.Add(new JObject { ["NodeID"] = id, ["Name"] = name, ["Added"] = Nodes.Date(DateTime.UtcNow) });
                return list.Count;
            });
            var link = Nodes.Link("bookmark-" + id, request.Brand.Translate(request.Language, name), "part://Brand.Node?id=" + id, "Bookmarked");
            Nodes.Tags(link)["Bookmark.NodeID"] = id;
            link["ParentID"] = string.Empty;
            return Reply.Nodes(link);
        }

        /// <summary>ep/galnora/remove-service-bookmark (node = the node's XML).</summary>
        public static Reply RemoveBookmark(ServerRequest request)
        {
            var posted = Nodes.FromPostedXml(request["node"]);
            if (posted == null) return Reply.Error("The request names no node");
            var id = Nodes.Text(posted, "ID").Split('|')[0];
            if (id.StartsWith("bookmark-")) id = id.Substring("bookmark-".Length);
            var removed = request.Server.Store.UpdateList("bookmarks", BookmarkKey(request), list => list.RemoveAll(b => Nodes.Text(b, "NodeID") == id));
            return removed == 0 ? Reply.Error("That is not bookmarked") : Reply.Nodes(Nodes.Simple("Bookmark removed"));
        }

        /// <summary>part://Brand.Bookmarks: a page with a link to each bookmarked node.</summary>
        public static Reply BookmarksPage(ServerRequest request)
        {
            var brand = request.Brand;
            var bookmarks = request.Server.Store.LoadList("bookmarks", BookmarkKey(request));
            var root = Nodes.Make("bookmarks", "Node", "My bookmarks");
            var children = bookmarks
                .Where(b => brand.Find(Nodes.Text(b, "NodeID")) != null)
                .Select(b =>
                {
                    var id = Nodes.Text(b, "NodeID");
                    var link = Nodes.Link("bookmark-" + id, brand.Translate(request.Language, Nodes.Text(brand.Find(id), "Name")), "part://Brand.Node?id=" + id);
                    Nodes.Tags(link)["Bookmark.NodeID"] = id;
                    return link;
                }).ToList();
            if (children.Count == 0) children.Add(Nodes.Label("bookmarks-none", "You have not bookmarked anything yet"));
            return Reply.Nodes(Nodes.Page(root, children));
        }

        #endregion

        /// <summary>ep/galnora/get-wallet-addition-form (type): the form that adds an item of that type (page "wallet-form-&lt;type&gt;").</summary>
        public static Reply GetWalletAdditionForm(ServerRequest request)
        {
            var type = request["type"];
            var id = "wallet-form-" + type;
            if (type.Length == 0 || request.Brand.Find(id) == null) return Reply.Error("Items of type \"" + type + "\" can't be added to the wallet");
            return Reply.Nodes(request.Brand.Subtree(id, request));
        }

        /// <summary>Galnora/ClientSupport/GetWidgetContent: the nodes the brand puts on the home-screen widget.</summary>
        public static Reply GetWidgetContent(ServerRequest request)
        {
            var brand = request.Brand;
            var root = Nodes.Make("widget", "Node", brand.Name, "Updated " + DateTime.UtcNow.ToString("HH:mm", CultureInfo.InvariantCulture) + " UTC");
            var children = brand.All
                .Where(n => Brand.Flag(n, "Widget") && brand.InTree(n) && !brand.Protected(n))
                .Select(n =>
                {
                    var copy = brand.ForApp(n, request);
                    return Nodes.Link("widget-" + Nodes.Text(n, "ID"), Nodes.Text(copy, "Name"), "part://Brand.Node?id=" + Nodes.Text(n, "ID"), Nodes.Text(copy, "Subtitle"));
                }).ToList();
            return Reply.Nodes(Nodes.Page(root, children));
        }

        /// <summary>
        /// part://Brand.ChargePoints (c3-mapregion-latitude/-longitude/-radius): the map region
        /// first, then every charge point of the brand inside the radius, nearest first.
        /// </summary>
        public static Reply ChargePointsNear(ServerRequest request)
        {
            var latitude = Nodes.ParseNumber(request["c3-mapregion-latitude"]);
            var longitude = Nodes.ParseNumber(request["c3-mapregion-longitude"]);
            if (latitude == null || longitude == null) return Reply.Error("The map region is missing");
            var radius = Nodes.ParseNumber(request["c3-mapregion-radius"]) ?? 2000;
            var brand = request.Brand;
            var points = brand.All
                .Where(n => Nodes.Text(n, "Type") == "Node.GeoTag" && Nodes.Tag(n, "GeoTag.Kind") == "chargepoint" && !brand.Protected(n))
                .Select(n => new { node = n, metres = Metres(latitude.Value, longitude.Value, Nodes.ParseNumber(Nodes.Text(n, "Lat")) ?? 0, Nodes.ParseNumber(Nodes.Text(n, "Long")) ?? 0) })
                .Where(p => p.metres <= radius)
                .OrderBy(p => p.metres)
                .ToList();
            var root = Nodes.Make("chargepoints-near", "Node.GeoTag",
                points.Count == 1 ? "1 charge point nearby" : points.Count + " charge points nearby");
            root["Lat"] = latitude.Value.ToString(CultureInfo.InvariantCulture);
            root["Long"] = longitude.Value.ToString(CultureInfo.InvariantCulture);
            Nodes.Tags(root)["Style.GeoTag.ClusteringDensityCalibration"] = "1";
            Nodes.Tags(root)["GeoTag.Radius"] = Math.Round(radius).ToString(CultureInfo.InvariantCulture);
            var children = points.Select(p =>
            {
                var copy = brand.ForApp(p.node, request);
                var away = p.metres < 1000 ? Math.Round(p.metres) + " m away" : (p.metres / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km away";
                var subtitle = Nodes.Text(copy, "Subtitle");
                copy["Subtitle"] = subtitle.Length == 0 ? away : subtitle + " · " + away;
                return copy;
            }).ToList();
            return Reply.Nodes(Nodes.Page(root, children));
        }

        /// <summary>Great-circle distance in metres.</summary>
        public static double Metres(double lat1, double lon1, double lat2, double lon2)
        {
            const double EarthRadius = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        #region Languages (raw)

        /// <summary>
        /// Galnora/ClientSupport/GetAvailableLanguages?brand=...&amp;format=raw:
        /// {"English":{"iso":"en","active":"1","locale":"GB"}, ...}.
        /// </summary>
        public static Reply GetAvailableLanguages(ServerRequest request)
        {
            return Reply.Raw(request.Brand.Languages.ToString(Formatting.None));
        }

        /// <summary>
        /// Galnora/ClientSupport/GetLocalisedResources?format=raw (languageFile = the app's English
        /// strings as JSON): the same keys in the language of c3-language.
        /// </summary>
        public static Reply GetLocalisedResources(ServerRequest request)
        {
            JObject english;
            try
            {
                english = Nodes.ParseObject(request["languageFile"]);
            }
            catch (JsonException)
            {
                return Reply.Raw("The strings file could not be read", 400);
            }
            var iso = request.Language.Length > 0 ? request.Language : request["language"];
            if (iso.Length == 0) return Reply.Raw("No language was asked for", 400);
            var known = request.Brand.Languages.Properties().Any(p => string.Equals(Nodes.Text((JObject)p.Value, "iso"), iso, StringComparison.OrdinalIgnoreCase));
            if (!known) return Reply.Raw("The language " + iso + " is not available", 400);
            var translated = new JObject();
            foreach (var property in english.Properties())
                translated[property.Name] = property.Value.Type == JTokenType.String
                    ? request.Brand.Translate(iso, (string)property.Value, property.Name)
                    : property.Value.DeepClone();
            return Reply.Raw(translated.ToString(Formatting.Indented));
        }

        #endregion
    }
}
