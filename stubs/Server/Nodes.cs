// Stand-in for the brand's content server: the node shapes it sends and reads.
// Nodes go out as flat JSON objects, one per node, keyed as Node.cs reads them (ID, Type, Name,
// ParentID, AncestorIDArray, SortOrder, Tags {key: value} ...); nodes come in as the XML that
// Node.ToXmlElement writes, URL-encoded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Nodes
    {
        public static JObject Make(string id, string type, string name, string subtitle = null)
        {
            var node = new JObject();
            node["ID"] = id;
            node["Type"] = type;
            node["Name"] = name ?? string.Empty;
            if (!string.IsNullOrEmpty(subtitle)) node["Subtitle"] = subtitle;
            node["Tags"] = new JObject();
            return node;
        }

        public static JObject Tags(JObject node)
        {
            var tags = node["Tags"] as JObject;
            if (tags == null)
            {
                tags = new JObject();
                node["Tags"] = tags;
            }
            return tags;
        }

        public static string Text(JObject node, string key)
        {
            var token = node[key];
            if (token == null || token.Type == JTokenType.Null) return string.Empty;
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public static string Tag(JObject node, string key)
        {
            var tags = node["Tags"] as JObject;
            if (tags == null || tags[key] == null) return string.Empty;
            return tags[key].ToString();
        }

        public static JObject Error(string message, string category = "Request")
        {
            var node = Make("error-" + Guid.NewGuid().ToString("N").Substring(0, 12), "Node.Internal.Error", message);
            node["Category"] = category;
            node["RequestID"] = Guid.NewGuid().ToString();
            node["ServerID"] = Environment.MachineName;
            return node;
        }

        public static JObject AuthenticationRequired()
        {
            return Make("authentication-required", "Node.Internal.AuthenticationRequiredError", "Please log in to continue");
        }

        public static JObject Simple(string name, string subtitle = null)
        {
            return Make("response-" + Guid.NewGuid().ToString("N").Substring(0, 12), "Node.Internal.SimpleResponse", name, subtitle);
        }

        public static JObject KeyValue(string id, string name, string value)
        {
            var node = Make(id, "Node.Data.Dictionary.KeyValuePair", name);
            node["Value"] = value ?? string.Empty;
            return node;
        }

        public static JObject Link(string id, string name, string uri, string subtitle = null)
        {
            var node = Make(id, "Node.Link", name, subtitle);
            node["Uri"] = uri;
            return node;
        }

        public static JObject Label(string id, string name, string desc = null)
        {
            var node = Make(id, "Node.FormControls.Label", name);
            if (!string.IsNullOrEmpty(desc)) node["Desc"] = desc;
            return node;
        }

        /// <summary>
        /// Lays a reply out flat, root first: the root gets an empty ParentID (the app looks for
        /// the one node without a parent), the others keep their parent and get the chain of
        /// ancestors from the root down, and SortOrder goes as text in the order given.
        /// </summary>
        public static List<JObject> Flat(JObject root, IEnumerable<KeyValuePair<JObject, JObject>> childrenWithParents)
        {
            var list = new List<JObject>();
            root["ParentID"] = string.Empty;
            root["AncestorIDArray"] = new JArray();
            if (root["SortOrder"] == null) root["SortOrder"] = "0";
            list.Add(root);
            var ancestors = new Dictionary<string, List<string>> { [Text(root, "ID")] = new List<string>() };
            int order = 0;
            foreach (var pair in childrenWithParents)
            {
                var child = pair.Key;
                var parentID = Text(pair.Value, "ID");
                var chain = new List<string>(ancestors.TryGetValue(parentID, out var up) ? up : new List<string>()) { parentID };
                child["ParentID"] = parentID;
                child["AncestorIDArray"] = new JArray(chain);
                order += 10;
                if (child["SortOrder"] == null) child["SortOrder"] = order.ToString(CultureInfo.InvariantCulture);
                if (child["Tags"] == null) child["Tags"] = new JObject();
                ancestors[Text(child, "ID")] = chain;
                list.Add(child);
            }
            return list;
        }

        /// <summary>A root with direct children, laid out flat.</summary>
        public static List<JObject> Page(JObject root, IEnumerable<JObject> children)
        {
            return Flat(root, children.Select(c => new KeyValuePair<JObject, JObject>(c, root)));
        }

        public static string Date(DateTime utc)
        {
            return utc.ToUniversalTime().ToString("u", CultureInfo.InvariantCulture);
        }

        /// <summary>Reads the app's dates: "u" ("yyyy-MM-dd HH:mm:ssZ") and other ISO forms, as UTC.</summary>
        public static DateTime? ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            DateTime result;
            if (DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
                return DateTime.SpecifyKind(result, DateTimeKind.Utc);
            return null;
        }

        /// <summary>Numbers the app formats with its own culture: "51.5", "51,5", "1,234.500", "1.234,500".</summary>
        public static double? ParseNumber(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            text = text.Trim().Replace(" ", "").Replace("\u00a0", "");
            int comma = text.LastIndexOf(','), dot = text.LastIndexOf('.');
            if (comma >= 0 && dot >= 0)
            {
                // the later of the two is the decimal separator, the other groups thousands
                if (comma > dot) text = text.Replace(".", "").Replace(',', '.');
                else text = text.Replace(",", "");
            }
            else if (comma >= 0)
            {
                text = text.Replace(',', '.');
            }
            double value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
            return null;
        }

        public static decimal Price(JObject node)
        {
            decimal value;
            return decimal.TryParse(Text(node, "Price"), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0m;
        }

        public static JArray ReadArray(string path)
        {
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
                return JArray.Load(reader);
        }

        public static JObject ReadObject(string path)
        {
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        public static JObject ParseObject(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        #region Nodes sent by the app

        /// <summary>
        /// A node parameter as the app sends it: Node.ToXml() is URL-encoded once more than the
        /// form encoding, so the value still reads "%3cNode+Type..." after the body is decoded.
        /// </summary>
        public static JObject FromPostedXml(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            var text = value.Trim();
            if (!text.StartsWith("<")) text = HttpUtility.UrlDecode(text);
            try
            {
                return FromXml(XElement.Parse(text));
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// &lt;Node Type ID SortOrder TTL [OriginalID ...]&gt;&lt;Key&gt;value&lt;/Key&gt;...&lt;Children&gt;...&lt;/Children&gt;
        /// &lt;Tags&gt;&lt;Tag key="k"&gt;v&lt;/Tag&gt;&lt;/Tags&gt;&lt;/Node&gt;; children are kept under "Children".
        /// </summary>
        public static JObject FromXml(XElement element)
        {
            var node = new JObject();
            foreach (var attribute in element.Attributes())
                node[attribute.Name.LocalName] = attribute.Value;
            var tags = new JObject();
            var children = new JArray();
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Tags":
                        foreach (var tag in child.Elements("Tag"))
                            tags[(string)tag.Attribute("key") ?? string.Empty] = tag.Value;
                        break;
                    case "Children":
                        foreach (var item in ChildrenOf(child))
                            children.Add(item);
                        break;
                    default:
                        node[child.Name.LocalName] = child.Value;
                        break;
                }
            }
            node["Tags"] = tags;
            node["Children"] = children;
            return node;
        }

        /// <summary>
        /// Children as elements, or (as Bucket.ToXml writes them) as lines of URL-encoded node XML.
        /// </summary>
        static IEnumerable<JObject> ChildrenOf(XElement children)
        {
            if (children.Elements().Any())
                return children.Elements().Select(FromXml).ToList();
            var list = new List<JObject>();
            foreach (var line in children.Value.Split('\n'))
            {
                var node = FromPostedXml(line);
                if (node != null) list.Add(node);
            }
            return list;
        }

        public static IEnumerable<JObject> PostedChildren(JObject posted)
        {
            var children = posted["Children"] as JArray;
            return children == null ? Enumerable.Empty<JObject>() : children.OfType<JObject>();
        }

        #endregion
    }
}
