// Stand-in for the brand's content server: one brand's content, read from its folder.
// brand.json names it; content/*.json hold its nodes (flat, each with its ParentID); nodes
// without a parent other than the root are pages served by ID only (the login form, the
// account editor, the wallet forms). ticket-types.json, regions.json, languages.json,
// strings/<iso>.json and media/ hold the rest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Brand
    {
        /// <summary>Keys a node file may hold for the server only; they never go to the app.</summary>
        static readonly string[] ServerOnlyKeys = { "Workflow", "RequiresLogin", "TicketType", "Widget" };

        public string Key { get; private set; }
        public string Name { get; private set; }
        public string RootID { get; private set; }
        /// <summary>The currency's symbol (in prices the app shows) and its ISO 4217 code.</summary>
        public string Currency { get; private set; }
        public string CurrencyCode { get; private set; }
        /// <summary>The country's name (for phone numbers) and its ISO 3166 code.</summary>
        public string Country { get; private set; }
        public string CountryCode { get; private set; }
        /// <summary>The page that lists the user's tickets (links to it go in order confirmations).</summary>
        public string TicketsPageID { get; private set; }
        public string Folder { get; private set; }
        public string MediaFolder => Path.Combine(Folder, "media");
        public JObject Languages { get; private set; }
        public JArray Regions { get; private set; }
        public Dictionary<string, JObject> TicketTypes { get; } = new Dictionary<string, JObject>();

        readonly Dictionary<string, JObject> nodes = new Dictionary<string, JObject>();
        readonly Dictionary<string, List<JObject>> children = new Dictionary<string, List<JObject>>();
        readonly Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static Brand Load(string folder)
        {
            var info = Nodes.ReadObject(Path.Combine(folder, "brand.json"));
            var brand = new Brand
            {
                Folder = folder,
                Key = Nodes.Text(info, "Package"),
                Name = Nodes.Text(info, "Name"),
                RootID = Nodes.Text(info, "RootID"),
                Currency = Nodes.Text(info, "Currency"),
                CurrencyCode = Nodes.Text(info, "CurrencyCode"),
                Country = Nodes.Text(info, "Country"),
                CountryCode = Nodes.Text(info, "CountryCode"),
                TicketsPageID = Nodes.Text(info, "TicketsPageID"),
            };
            if (string.IsNullOrEmpty(brand.Key)) brand.Key = Path.GetFileName(folder);

            foreach (var file in Directory.GetFiles(Path.Combine(folder, "content"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                foreach (JObject node in Nodes.ReadArray(file))
                {
                    var id = Nodes.Text(node, "ID");
                    if (brand.nodes.ContainsKey(id)) throw new InvalidDataException("Node " + id + " is defined twice (" + file + ")");
                    if (node["Tags"] == null) node["Tags"] = new JObject();
                    brand.nodes[id] = node;
                }
            }
            foreach (var node in brand.nodes.Values)
            {
                var parent = Nodes.Text(node, "ParentID");
                if (string.IsNullOrEmpty(parent)) continue;
                if (!brand.nodes.ContainsKey(parent)) throw new InvalidDataException("Node " + Nodes.Text(node, "ID") + " has an unknown parent " + parent);
                if (!brand.children.TryGetValue(parent, out var list)) brand.children[parent] = list = new List<JObject>();
                list.Add(node);
            }
            // Sort siblings: an explicit SortOrder first, otherwise the order of the file.
            foreach (var list in brand.children.Values)
            {
                for (int i = 0; i < list.Count; i++)
                    if (list[i]["SortOrder"] == null) list[i]["SortOrder"] = ((i + 1) * 10).ToString(CultureInfo.InvariantCulture);
                var sorted = list.Select((n, i) => new { n, i }).OrderBy(x => SortOrder(x.n)).ThenBy(x => x.i).Select(x => x.n).ToList();
                list.Clear();
                list.AddRange(sorted);
            }
            if (!brand.nodes.ContainsKey(brand.RootID)) throw new InvalidDataException("The brand's root " + brand.RootID + " is missing");

            var ticketTypes = Path.Combine(folder, "ticket-types.json");
            if (File.Exists(ticketTypes))
                foreach (JObject type in Nodes.ReadArray(ticketTypes))
                    brand.TicketTypes[Nodes.Text(type, "ID")] = type;

            foreach (var node in brand.nodes.Values)
            {
                var ticketType = Nodes.Text(node, "TicketType");
                if (ticketType.Length > 0 && !brand.TicketTypes.ContainsKey(ticketType))
                    throw new InvalidDataException("Node " + Nodes.Text(node, "ID") + " issues an unknown ticket type " + ticketType);
            }

            var regions = Path.Combine(folder, "regions.json");
            brand.Regions = File.Exists(regions) ? Nodes.ReadArray(regions) : new JArray();

            var languages = Path.Combine(folder, "languages.json");
            brand.Languages = File.Exists(languages) ? Nodes.ReadObject(languages) : new JObject();

            var stringsFolder = Path.Combine(folder, "strings");
            if (Directory.Exists(stringsFolder))
                foreach (var file in Directory.GetFiles(stringsFolder, "*.json"))
                    brand.strings[Path.GetFileNameWithoutExtension(file)] = Nodes.ReadObject(file).Properties().ToDictionary(p => p.Name, p => p.Value.ToString());

            return brand;
        }

        static int SortOrder(JObject node)
        {
            int value;
            return int.TryParse(Nodes.Text(node, "SortOrder"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public JObject Find(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return nodes.TryGetValue(id, out var node) ? node : null;
        }

        public IEnumerable<JObject> All => nodes.Values;

        public IReadOnlyList<JObject> ChildrenOf(string id)
        {
            return children.TryGetValue(id, out var list) ? list : new List<JObject>();
        }

        public IEnumerable<JObject> Descendants(string id)
        {
            foreach (var child in ChildrenOf(id))
            {
                yield return child;
                foreach (var below in Descendants(Nodes.Text(child, "ID"))) yield return below;
            }
        }

        public JObject ParentOf(JObject node)
        {
            return Find(Nodes.Text(node, "ParentID"));
        }

        /// <summary>True when the node is part of the tree under the brand's root.</summary>
        public bool InTree(JObject node)
        {
            for (var n = node; n != null; n = ParentOf(n))
                if (Nodes.Text(n, "ID") == RootID) return true;
            return false;
        }

        /// <summary>A yes/no key of a node file: true, "1" or "true".</summary>
        public static bool Flag(JObject node, string key)
        {
            var token = node[key];
            return token != null && (token.Type == JTokenType.Boolean ? (bool)token : token.ToString() == "1" || token.ToString().Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        public static bool RequiresLogin(JObject node) => Flag(node, "RequiresLogin");

        /// <summary>True when this node or one above it is only for logged-in users.</summary>
        public bool Protected(JObject node)
        {
            for (var n = node; n != null; n = ParentOf(n))
                if (RequiresLogin(n)) return true;
            return false;
        }

        /// <summary>
        /// The node and everything below it, root first, as the app gets it. Below a page for
        /// logged-in users the nodes go only to a logged-in request.
        /// </summary>
        public List<JObject> Subtree(string id, ServerRequest request)
        {
            var root = Find(id);
            var rootCopy = ForApp(root, request);
            var pairs = new List<KeyValuePair<JObject, JObject>>();
            if (!RequiresLogin(root) || request.User != null)
                Collect(id, rootCopy, request, pairs);
            return Nodes.Flat(rootCopy, pairs);
        }

        void Collect(string id, JObject parentCopy, ServerRequest request, List<KeyValuePair<JObject, JObject>> pairs)
        {
            foreach (var child in ChildrenOf(id))
            {
                var copy = ForApp(child, request);
                pairs.Add(new KeyValuePair<JObject, JObject>(copy, parentCopy));
                if (RequiresLogin(child) && request.User == null) continue;
                Collect(Nodes.Text(child, "ID"), copy, request, pairs);
            }
        }

        /// <summary>
        /// A copy for the app: without the server's own keys, "~/" turned into the server's
        /// address, {UserName}-style fields filled in, texts in the request's language.
        /// </summary>
        public JObject ForApp(JObject node, ServerRequest request)
        {
            var copy = (JObject)node.DeepClone();
            foreach (var key in ServerOnlyKeys) copy.Remove(key);
            copy.Remove("ParentID");
            copy.Remove("AncestorIDArray");
            Rewrite(copy, request);
            foreach (var key in new[] { "Name", "Subtitle", "Desc" })
                if (copy[key] != null) copy[key] = Translate(request.Language, Nodes.Text(copy, key));
            return copy;
        }

        void Rewrite(JToken token, ServerRequest request)
        {
            if (token is JObject obj)
            {
                foreach (var property in obj.Properties().ToList())
                {
                    if (property.Value.Type == JTokenType.String)
                        property.Value = Fill((string)property.Value, request);
                    else
                        Rewrite(property.Value, request);
                }
            }
            else if (token is JArray array)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    if (array[i].Type == JTokenType.String) array[i] = Fill((string)array[i], request);
                    else Rewrite(array[i], request);
                }
            }
        }

        string Fill(string value, ServerRequest request)
        {
            if (value.StartsWith("~/")) value = request.BaseAddress + value.Substring(2);
            if (value.IndexOf('{') < 0) return value;
            var user = request.User;
            var fields = new (string, Func<string>)[]
            {
                ("{UserName}", () => user?.Name),
                ("{UserEmail}", () => user?.Email),
                ("{UserPhone}", () => user?.PhoneNumber),
                ("{TicketCount}", () => user == null ? "0" : request.Server.Store.LoadTickets(user.ID).Count.ToString(CultureInfo.InvariantCulture)),
                ("{BrandName}", () => Name),
                ("{Time}", () => DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture)),
                ("{MessagesSent}", () => MessagesSent(request)),
            };
            // Each field is worked out only where a value names it.
            foreach (var (field, text) in fields)
                if (value.Contains(field)) value = value.Replace(field, text() ?? string.Empty);
            return value;
        }

        /// <summary>How many forms this phone has sent (the server's log of submissions).</summary>
        static string MessagesSent(ServerRequest request)
        {
            var device = request.DeviceID;
            return request.Server.Store.ReadLog("submissions").Count(s => device.Length > 0 && Nodes.Text(s, "Device") == device).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text in the given language: strings/&lt;iso&gt;.json maps a key or the English text to
        /// the translation; what it lacks stays in English.
        /// </summary>
        public string Translate(string iso, string text, string key = null)
        {
            if (string.IsNullOrEmpty(iso) || string.IsNullOrEmpty(text)) return text;
            if (!strings.TryGetValue(iso, out var dictionary)) return text;
            if (key != null && dictionary.TryGetValue(key, out var byKey)) return byKey;
            return dictionary.TryGetValue(text, out var byText) ? byText : text;
        }

        /// <summary>Types a search result can open; a match of another type (a label, an option...) leads to the page it is on.</summary>
        static readonly string[] PageTypes = { "Node", "Node.Link", "Node.Orderable", "Node.Orderable.Purchaseable", "Node.GeoTag", "Node.Container.MapListingNavigator" };

        /// <summary>
        /// The pages of the tree where every word of the query is in a node's texts or Keywords
        /// tag: the node itself when it can be opened, else the page that shows it.
        /// </summary>
        public List<JObject> Search(string query)
        {
            var words = (query ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return new List<JObject>();
            return Descendants(RootID)
                .Where(n => !Protected(n) && !string.IsNullOrEmpty(Nodes.Text(n, "Name")) && !Nodes.Text(n, "Name").StartsWith("javascript:"))
                .Where(n =>
                {
                    var text = (Nodes.Text(n, "Name") + " " + Nodes.Text(n, "Subtitle") + " " + Nodes.Text(n, "Desc") + " " + Nodes.Tag(n, "Keywords")).ToLowerInvariant();
                    return words.All(w => text.Contains(w));
                })
                .Select(PageOf)
                .Where(n => n != null && Nodes.Text(n, "ID") != RootID && Nodes.Tag(n, "Style.Page.Drawer").Length == 0)
                .Distinct()
                .ToList();
        }

        JObject PageOf(JObject node)
        {
            var n = node;
            while (n != null && !PageTypes.Contains(Nodes.Text(n, "Type"))) n = ParentOf(n);
            return n;
        }
    }
}
