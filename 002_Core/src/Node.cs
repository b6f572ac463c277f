/*
 * Keeps every field of a tree node in one Newtonsoft JObject. Typed properties read through the
 * string indexer or GetValue<T> and write straight back into that object. Setters store values in
 * different shapes: integers become strings, dates become universal sortable strings, and flags
 * become "true"/"false", "1"/"0" or raw JSON booleans depending on the property, so GetValue<T>
 * accepts all of these forms when reading. Tags live in a nested "Tags" object whose keys may
 * carry a one-letter prefix such as "I:" or "C:", which the tag lookups strip or try in turn. One
 * of the Initialize overloads must run before any other member, because every accessor
 * dereferences the JSON object it sets, and the nested template types only add named accessors
 * over that same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Xml.Linq;

namespace Core
{
    /// <summary>
    /// Implements INode to provide a Node for use in its simplest form
    /// Internally this is simply a dictionary of all the keys, which may or may not exist
    /// Higher order typed versions of Node may be required if some keys need to be initialized
    /// </summary>
    public class Node : INode
    {
        /// <summary>
        /// The single backing store for every property, tag and flag. Copy shares this reference
        /// between the original and the clone.
        /// </summary>
        private JObject _jsonObject;
        private IDictionary<string, string> _tags;
        /// <summary>
        /// Created lazily by Tags and reused afterwards. MemberwiseClone copies this reference, so
        /// a copied node returns the proxy that was built for the node it was copied from.
        /// </summary>
        private TagProxy _tagProxy;

        /// <summary>
        /// Starts a node with an empty JSON object and writes nothing else, so every getter returns
        /// its missing-key result until values are set: an empty string, 0, false or
        /// DateTime.MinValue.
        /// </summary>
        public void Initialize()
        {
            _jsonObject = new JObject();
        }

        /// <summary>
        /// Adopts the given object by reference rather than copying it, so later edits through this
        /// node also change the caller's JObject.
        /// </summary>
        public void Initialize(JObject obj)
        {
            _jsonObject = obj;
            // Writes "IsTemp":"false" into the adopted object and overwrites whatever flag it
            // carried. A caller that needs to keep the flag must read it first and set it again
            // afterwards, as Copy does.
            IsTemp = false;
        }

        /// <summary>
        /// Produces a shallow copy: the clone shares this node's JObject and Children, so a field
        /// set on either node is visible through both. JSONCopy is the member that yields a copy
        /// that can be edited independently.
        /// </summary>
        public INode Copy()
        {
            INode copy = (INode)this.MemberwiseClone();
            // The flag is read before Initialize runs because Initialize resets IsTemp to false in
            // the shared JSON, which would also clear it on this node.
            bool isTemp = this.IsTemp;
            copy.Initialize(_jsonObject);
            // Restoring both flags writes them back into the shared object. The IsVoucher setter
            // also logs the node name, so every copy produces a log line.
            copy.IsTemp = isTemp;
            copy.IsVoucher = this.IsVoucher;
            return copy;
        }

        /// <summary>
        /// Builds an independent node: the JObject copy constructor clones the whole token tree, so
        /// changes to the copy's fields or tags leave this node untouched. Only the JSON is handed
        /// to NodeFactory.GetNode, so the in-memory Children are not part of what is passed on.
        /// </summary>
        public INode JSONCopy()
        {
            INode copy = NodeFactory.GetNode(new JObject(_jsonObject));
            // Both flags are written after the factory call, so the copy ends with this node's
            // values whatever the factory set. The IsVoucher assignment logs the name as usual.
            copy.IsTemp = this.IsTemp;
            copy.IsVoucher = this.IsVoucher;
            return copy;
        }

        /// <summary>
        /// Gets a copy of the node as a JSONObject, with no periods in the tag keys
        /// which should satisfy the FireBase requirements for a valid JSON object to use as
        /// a map element
        /// 
        /// .'s converted to _'s in tag names in the map
        /// 
        /// </summary>
        /// <returns>JsonObject</returns>
        public JObject ToSafeJSONObject()
        {
            // Works on a deep copy of the JSON, so replacing the Tags object below does not alter
            // this node. The node is expected to have a Tags object, because the loop reads its
            // keys directly.
            JObject copy = new JObject(this.ToJsonObject());
            JObject tags = copy["Tags"] as JObject;
            JObject repairedTags = new JObject();

            foreach (string key in tags.Keys())
            {
                // Only periods change, so "I:menu.colour" becomes "I:menu_colour". Two keys that
                // differ only by '.' versus '_', such as "a.b" and "a_b", end up as one key
                // holding whichever value the loop wrote last.
                repairedTags[key.Replace('.', '_')] = tags[key]; 
            }
            // Swaps in the rebuilt object so the returned JSON carries only the renamed tag keys.
            // Top-level fields are left as they were.
            copy["Tags"] = repairedTags;
            return copy;
        }

        /// <summary>
        /// Raw string access to any top-level field. A missing key reads as an empty string rather
        /// than null, which is why the indexer-based string properties do not return null.
        /// </summary>
        public string this[string Key]
        {
            get
            {
                // Leading and trailing double quotes are trimmed from the token's text, so text
                // that was stored with its own quotes reads back without them. Object or array
                // values come back as their JSON text.
                if (_jsonObject.ContainsKey(Key)) return _jsonObject[Key].ToString().Trim(new char[] { '"' });
                else return string.Empty;
            }
            set
            {
                // The string is stored as a JSON string token, so numeric text set here stays a
                // string in the JSON and in ToSafeJSONObject output.
                _jsonObject[Key] = value;
            }
        }

        /// <summary>
        /// True only for a tag whose value is exactly "1"; "true", "yes" or " 1" all return false.
        /// Because the lookup goes through HasTag and then GetTag, a tag stored under an "I:" or
        /// "C:" prefix also counts.
        /// </summary>
        public bool TagValueIsTrue(string Key)
        {
                if (HasTag(Key) && GetTag(Key) == "1")
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Converts a top-level field to T and returns default(T) when the key is absent: 0 for
        /// int, false for bool, DateTime.MinValue for DateTime, and null for string, unlike the
        /// indexer's empty string. Bool, DateTime and double each have their own branch. Every
        /// other T is converted from the quote-trimmed text with the invariant culture, so
        /// non-numeric text requested as an int throws.
        /// </summary>
        public T GetValue<T>(string Key)
        {
            if (!_jsonObject.ContainsKey(Key)) return default(T);

            string output = null;

            if (typeof(T) == typeof(Boolean))
            {
                // Flags arrive as "true"/"false" strings, as "1"/"0" strings, or as raw JSON
                // booleans whose text is "True" or "False". Boolean.TryParse ignores case, so all
                // of those except "1" and "0" pass through unchanged.
                output = _jsonObject[Key].ToString().Trim(new[] { '"' });

                bool result = false;
                if (!Boolean.TryParse(output, out result))
                {
                    // Text that TryParse rejects falls to a strict rule: "1" maps to true and any
                    // other text, including "0", "yes" and an empty string, maps to false. The
                    // ChangeType call that follows therefore always gets text it can convert for
                    // bool.
                    output = output == "1" ? "true" : "false"; // some values are stored as 1/0 rather than true/false
                }
            }

            else if (typeof(T) == typeof(DateTime))
            {
                // The nullable cast lets Newtonsoft turn the token into a DateTime directly. Only
                // when the cast yields no value is the text handed to ToUTCDateTime instead.
                if (((DateTime?)_jsonObject[Key]).HasValue)
                {
                    DateTime dt = (DateTime)_jsonObject[Key];
                    // T is DateTime in this branch, so ChangeType returns the same value boxed and
                    // unboxed. No conversion to UTC happens here; the properties that need UTC
                    // call ToUniversalTime themselves.
                    T val = (T)Convert.ChangeType(dt, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                    return val;
                }

                DateTime dtParsed = _jsonObject[Key].ToString().Trim('"').ToUTCDateTime();
                return (T)Convert.ChangeType(dtParsed, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (typeof(T) == typeof(double))
            {
                // Reads through the token's explicit double conversion rather than through the
                // trimmed text. This accepts both JSON numbers and the invariant-culture strings
                // written by the double setters, such as "51.5".
                var dbl = (double)_jsonObject[Key];
                T val = (T)Convert.ChangeType(dbl, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                return val;
            }
            else
            {
                // Covers int, string and any other convertible type. For example, TTL stored as
                // "300" becomes the int 300, and a string request returns the trimmed text itself.
                output = _jsonObject[Key].ToString().Trim(new[] { '"' });
            }

            // Reached only from the bool branch and the fallback branch. In the bool case the text
            // is by now "true", "false" or a case variant that TryParse accepted.
            T Value = (T)Convert.ChangeType(output, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            return Value;
        }

        public JObject ToJsonObject()
        {
            // Returns the live backing object, not a copy, so a caller that modifies it changes
            // this node directly.
            return _jsonObject;
        }

        public string ToXml()
        {
            // Serialises the element tree and URL-encodes the whole XML string so it can travel as
            // a single encoded value. Consumers must decode it before parsing it as XML.
            return System.Web.HttpUtility.UrlEncode(this.ToXmlElement().ToString());
        }

        /// <summary>
        /// Builds a Node element with identity fields as attributes, every other top-level field as
        /// a child element, and optional Children and Tags elements. It calls itself on each child
        /// node, so a whole subtree is emitted.
        /// </summary>
        public XElement ToXmlElement()
        {
            // keys that are written as attributes or handled separately
            var listExclude = new List<string>() { "Type", "ID", "OriginalID", "AliasUri", "AliasMode", "AliasContext", "SortOrder", "TTL", "TimeStamp", "CacheExpires", "CommonChildType", "Tags", "AncestorIDArray", "ParentID" };

            // Keys in the exclusion list never become child elements. Of those keys, only Type,
            // ID, SortOrder, TTL, OriginalID and the three Alias fields are written back as
            // attributes, and Tags gets its own element. TimeStamp, CacheExpires, CommonChildType,
            // AncestorIDArray and ParentID therefore do not appear in the XML at all.
            XElement xmlNode = new XElement("Node");

            xmlNode.SetAttributeValue("Type", this.Type);
            xmlNode.SetAttributeValue("ID", this.ID);
            // SortOrder and TTL go through GetValue<int>, so a missing value is written as "0"
            // rather than left out. Type and ID use the indexer, which gives an empty attribute
            // when the field is absent.
            xmlNode.SetAttributeValue("SortOrder", this.SortOrder.ToString());
            xmlNode.SetAttributeValue("TTL", this.TTL.ToString());

            // optional attributes only apply in rare cases so only include if we've got valid data in them
            if(!string.IsNullOrWhiteSpace(this.OriginalID)) xmlNode.SetAttributeValue("OriginalID", this.OriginalID);
            // Each alias attribute is tested on its own, so any subset of them can appear, and a
            // value that is only whitespace is left out.
            if(!string.IsNullOrWhiteSpace(this.AliasUri)) xmlNode.SetAttributeValue("AliasUri", this.AliasUri);
            if(!string.IsNullOrWhiteSpace(this.AliasMode)) xmlNode.SetAttributeValue("AliasMode", this.AliasMode);
            if(!string.IsNullOrWhiteSpace(this.AliasContext)) xmlNode.SetAttributeValue("AliasContext", this.AliasContext);

            // write any raw elements straight out
            _jsonObject.Keys().Where(key => !listExclude.Contains(key)).ForEach(key =>
            {
                // Every field that is not excluded becomes an element named after its key and
                // holds the indexer's text. This includes flags such as IsTemp and IsTicket. Keys
                // must be valid XML names, or building the XName throws.
                xmlNode.SetElementValue(key, this[key]);
            });

            // deal with any children at this node
            if (this.Children != null && this.Children.Count() != 0)
            {
                // Each child is serialised by this same method, so whole subtrees nest under
                // Children elements. The Children element is left out when the list is null or
                // empty.
                var xmlChildren = this.Children.Select(n => n.ToXmlElement());
                XElement childrenList = new XElement("Children");
                childrenList.Add(xmlChildren);
                xmlNode.Add(childrenList);
            }

            // do any tags
            var tags = this._jsonObject["Tags"] as JObject;
            // The as-cast yields null when there is no Tags object or the value is not a JSON
            // object, and the null check then skips the whole tags block.
            IDictionary<string, JToken> dictTags = tags;
            if (dictTags != null)
            {
                if (dictTags.Count > 0)
                {
                    XElement xmlTags = new XElement("Tags");

                    dictTags.ForEach(tag =>
                    {
                        XElement xmlKVP = new XElement("Tag");
                        // Replace removes every "I:" and "C:" in the key, not only a leading one.
                        // So "I:Size" and "C:Size" both become the key Size, and a key that holds
                        // such text in its middle loses it as well.
                        xmlKVP.SetAttributeValue("key", tag.Key.Replace("I:", "").Replace("C:",""));
                        // The value is the token's text, so a nested object or array is written as
                        // JSON text inside the Tag element.
                        xmlKVP.SetValue(tag.Value.ToString());
                        xmlTags.Add(xmlKVP);
                    });

                    xmlNode.Add(xmlTags);
                }
            }

            return xmlNode;
        }

        public string ID
        {
            get
            {
                return this["ID"];
            }
            set
            {
                // Writes straight to the JSON object, just as the indexer setter does. A null
                // value is stored as a JSON null, which the getter then reads back as an empty
                // string.
                this._jsonObject["ID"] = value;
            }
        }
                
        public string OriginalID
        {
            get
            {
                return this["OriginalID"];
            }
            set
            {
                this._jsonObject["OriginalID"] = value;
            }
        }

        public string ParentID
        {
            get
            {
                return this["ParentID"];
            }
            set
            {
                this._jsonObject["ParentID"] = value;
            }
        }

        public string CommonChildType
        {
            get
            {
                return this["CommonChildType"];
            }
            set
            {
                this._jsonObject["CommonChildType"] = value;
            }
        }

        /// <summary>
        /// Stored as a JSON array under "AncestorIDArray". The getter builds a new list on every
        /// call, so adding to or removing from the returned list has no effect until the list is
        /// assigned back through the setter.
        /// </summary>
        public List<string> AncestorIDs
        {
            get
            {
                var ancestorIDArray = this._jsonObject["AncestorIDArray"] as JArray;
                // A node with no array, or with a non-array value under that key, reads as an
                // empty list rather than null.
                if (ancestorIDArray == null) return new List<string>();

                return ancestorIDArray.Select(val => (string)val).ToList();
            }
            set
            {
                // The setter replaces the whole array. For example, assigning ["a","b"] after
                // ["a","b","c"] leaves exactly two entries.
                var arrayJson = new JArray();
                value.ForEach(val => arrayJson.Add(val));
                this._jsonObject["AncestorIDArray"] = arrayJson;
            }
        }       
        
        /// <summary>
        /// Stored as text, so 300 becomes "300", and read back through GetValue&lt;int&gt;, which
        /// returns 0 when the key is missing.
        /// </summary>
        public int TTL
        {
            get
            {
                return this.GetValue<int>("TTL");
            }
            set
            {
                _jsonObject["TTL"] = value.ToString();
            }
        }

        /// <summary>
        /// The "u" format writes the clock reading as given, followed by a Z, without converting
        /// it, so only UTC values round-trip unchanged. The getter converts the parsed result to
        /// UTC.
        /// </summary>
        public DateTime CacheExpires
        {
            get
            {
                return this.GetValue<DateTime>("CacheExpires").ToUniversalTime();
            }
            set
            {
                _jsonObject["CacheExpires"] = value.ToString("u");
            }
        }

        /// <summary>
        /// Uses the same storage as CacheExpires, but the getter returns the parsed value without
        /// calling ToUniversalTime, so its Kind is whatever the JSON conversion produced.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return this.GetValue<DateTime>("TimeStamp");
            }
            set
            {
                _jsonObject["TimeStamp"] = value.ToString("u");
            }
        }
        /// <summary>
        /// Stored as a string like TTL and emitted as an attribute by ToXmlElement. A missing value
        /// reads as 0 and is written to the XML as "0".
        /// </summary>
        public int SortOrder
        {
            get
            {
                return this.GetValue<int>("SortOrder");
            }
            set
            {
                _jsonObject["SortOrder"] = value.ToString();
            }
        }

        public string AliasUri
        {
            get
            {
                return this["AliasUri"];
            }
            set
            {
                _jsonObject["AliasUri"] = value;
            }
        }

        public string AliasMode
        {
            get
            {
                return this["AliasMode"];
            }
            set
            {
                _jsonObject["AliasMode"] = value;
            }
        }

        public string AliasContext
        {
            get
            {
                return this["AliasContext"];
            }
            set
            {
                _jsonObject["AliasContext"] = value;
            }
        }

        /// <summary>
        /// Not in the XML exclusion list, so ToXmlElement writes it as a child element like any
        /// other plain field.
        /// </summary>
        public string TreeMode
        {
            get
            {
                return this["TreeMode"];
            }
            set
            {
                _jsonObject["TreeMode"] = value;
            }
        }

        /// <summary>
        /// Name, Type, Subtitle, Desc and URLRef all go through the indexer on both sides. Name is
        /// also the text that the IsVoucher setter writes to the log.
        /// </summary>
        public string Name
        {
            get
            {
                return this["Name"];
            }
            set
            {
                this["Name"] = value;
            }
        }

        public string Type
        {
            get
            {
                return this["Type"];
            }
            set
            {
                this["Type"] = value;
            }
        }

        public string Subtitle
        {
            get
            {
                return this["Subtitle"];
            }
            set
            {
                this["Subtitle"] = value;
            }
        }

        public string Desc
        {
            get
            {
                return this["Desc"];
            }
            set
            {
                this["Desc"] = value;
            }
        }

        public string URLRef
        {
            get
            {
                return this["URLRef"];
            }
            set
            {
                this["URLRef"] = value;
            }
        }

        /// <summary>
        /// Stored as the strings "true" or "false" and read through GetValue&lt;bool&gt;, so a
        /// missing key means false. Initialize(JObject) and Copy both write to this field.
        /// </summary>
        public bool IsTemp
        {
            get
            {
                return GetValue<bool>("IsTemp");
            }
            set
            {
                _jsonObject["IsTemp"] = value ? "true" : "false";
            }
        }

        /// <summary>
        /// The flag lives under the key "IsTicket", not "IsVoucher", so that is the name that
        /// appears in the JSON and as an XML element.
        /// </summary>
        public bool IsVoucher
        {
            get
            {
                return GetValue<bool>("IsTicket");
            }
            set
            {
                _jsonObject["IsTicket"] = value ? "true" : "false";
                // Every assignment logs, including the assignments made by Copy and JSONCopy.
                Utilities.ConsoleLog("Ticket flagged: " + this.Name);
            }
        }

        /// <summary>
        /// Each node instance gets one proxy, built on first access with this node passed to its
        /// constructor.
        /// </summary>
        public TagProxy Tags
        {
            get
            {
                if (_tagProxy == null) _tagProxy = new TagProxy(this);
                return _tagProxy;
            }
        }

        /// <summary>
        /// Finds a tag where the tag key is exactly that provided
        /// but some legacy entites have tags as either I:MyKey or C:MyKey, so if exact match not found,
        /// search for each of the other available keys before giving up
        /// </summary>
        /// <param name="Key">Exact name of tag key</param>
        /// <returns>null or associated tag data</returns>
        public string GetTag(string Key)
        {
            // Without a Tags object, or with an empty one, the result is null before any lookup is
            // made.
            if (!HasTags()) return null;
            IDictionary<string, JToken> tags = (IDictionary<string, JToken>)_jsonObject["Tags"];

            JToken val = null;
            // Keys are tried in this order: the exact key, then "I:" + Key, then "C:" + Key. For
            // Key "Size", an exact "Size" wins over "I:Size", which wins over "C:Size", and no
            // other prefix is tried.
            if (tags.TryGetValue(Key, out val)) return val.ToString();
            else if (tags.TryGetValue("I:" + Key, out val)) return val.ToString();
            else if (tags.TryGetValue("C:" + Key, out val)) return val.ToString();
            else return null;
        }

        public string GetTagOrDefault(string Key)
        {
            // Uses the same lookup as GetTag but turns null into an empty string, for callers that
            // concatenate or compare the result.
            return GetTag(Key) ?? string.Empty;
        }

        /// <summary>
        /// Flattens the tags into a new dictionary with one-letter prefixes removed. Edits to the
        /// returned dictionary do not touch the node.
        /// </summary>
        public IDictionary<string, string> GetAllTags()
        {
            var tags = _jsonObject["Tags"] as JObject;
            if (tags == null) return new Dictionary<string, string>();

            var dictTags = new Dictionary<string, string>();

            tags.Properties().ForEach(prop =>
                {
                    string key = prop.Name;
                    // A key whose second character is ':' loses its first two characters, so
                    // "I:Size" becomes "Size", and so does any other one-letter prefix such as
                    // "X:Size". When both "I:Size" and "C:Size" exist, they collapse to one entry
                    // holding the value read last.
                    if (key[1] == ':') key = key.Substring(2);
                    
                    dictTags[key] = prop.Value.ToString();
                });
            return dictTags;
        }

        /// <summary>
        /// Writes the key exactly as given, with no prefix, and requires the node to already have a
        /// Tags object. If "I:Key" already exists, this adds a separate "Key" entry, which GetTag
        /// then prefers because it tries the exact key first.
        /// </summary>
        public void SetTag(string Key, string Value)
        {
            ((IDictionary<string, JToken>)_jsonObject["Tags"])[Key] = Value;
        }

        /// <summary>
        /// Matches a stored key after dropping any one-letter prefix, and counts it only if its
        /// value is not empty or whitespace. Any letter prefix matches here while GetTag tries only
        /// I: and C:, so a key like "X:Key" makes HasTag true while GetTag returns null.
        /// </summary>
        public bool HasTag(string Key)
        {
            if (_jsonObject["Tags"] == null) return false;
            IDictionary<string, JToken> tags = (IDictionary<string, JToken>)_jsonObject["Tags"];
            // Only the first matching key in property order is checked. If "I:Key" is blank and
            // "C:Key" holds a value, the result depends on which of the two comes first.
            string foundKey = tags.Keys.FirstOrDefault(k =>
                                                       {
                                                           var tagKey = k;
                                                           if (tagKey[1] == ':') tagKey = tagKey.Substring(2);
                                                           return tagKey == Key;
                                                       });

            return foundKey != null && !string.IsNullOrWhiteSpace(tags[foundKey].ToString());
        }

        public bool HasTags()
        {
            // A missing Tags key gives false. A present one must be a JSON object, because it is
            // cast to JObject to count its properties.
            if (_jsonObject["Tags"] == null) return false;
            return ((JObject)_jsonObject["Tags"]).Count > 0;
        }

        /// <summary>
        /// Does a read-modify-write through AncestorIDs, which is needed because the getter returns
        /// a fresh list. List.Remove drops only the first occurrence, so a duplicated ID keeps one
        /// copy. The array is rewritten even when the ID is absent, and a node with no array ends
        /// with an empty one.
        /// </summary>
        public void RemoveAncestorID(string ID)
        {
            var ancestorIDs = AncestorIDs;
            ancestorIDs.Remove(ID);
            AncestorIDs = ancestorIDs;
        }

        /// <summary>
        /// Held in memory only, outside the JSON object, so it is not part of ToJsonObject or
        /// ToSafeJSONObject output. ToXmlElement is the only member here that serialises it.
        /// </summary>
        public IEnumerable<INode> Children { get; set; }

        #region Template Types

        /// <summary>
        /// The template types below add no storage of their own. Each one only names fields or
        /// converts values over the inherited JSON object, and the empty ones differ from Node only
        /// by their type.
        /// </summary>
        public class Group : Node
        {
        }

        public class Container : Node
        {
            public class Tabs : Node
            {
            }

            public class MapListingNavigator : Node
            {
            }
        }

        public class Iterator : Node
        {
            public IteratorType IteratorType
            {
                get
                {
                    // An empty or missing value means ActiveVouchers. Any other text must name a
                    // member exactly, with matching case, or Enum.Parse throws.
                    return string.IsNullOrEmpty(this["IteratorType"]) ? IteratorType.ActiveVouchers : (IteratorType)Enum.Parse(typeof(IteratorType), this["IteratorType"]);
                }
                set
                {
                    // Stores the member name, such as ActiveVouchers, so the value round-trips
                    // through Enum.Parse in the getter.
                    this._jsonObject["IteratorType"] = value.ToString();
                }
            }
        }

        public class Layout : Node
        {
            public class Row : Node
            {
            }
        }

        public class Link : Node
        {
            public string Uri
            {
                get
                {
                    return this["Uri"];
                }
                set
                {
                    this._jsonObject["Uri"] = value;
                }
            }
        }

        public class QueryResult : Node
        {
            public class FurtherResultsAvailable : Node
            {
            }
        }

        public class Internal : Node
        {
            /// <summary>
            /// Diagnostic fields for an error node. Each is a plain string stored under the
            /// property's own name and read back as empty when absent.
            /// </summary>
            public class Error : Node
            {
                public string StackTrace
                {
                    get
                    {
                        return this["StackTrace"];
                    }
                    set
                    {
                        this._jsonObject["StackTrace"] = value;
                    }
                }

                public string Category
                {
                    get
                    {
                        return this["Category"];
                    }
                    set
                    {
                        this._jsonObject["Category"] = value;
                    }
                }

                public string EndpointIP
                {
                    get
                    {
                        return this["EndpointIP"];
                    }
                    set
                    {
                        this._jsonObject["EndpointIP"] = value;
                    }
                }

                public string UserID
                {
                    get
                    {
                        return this["UserID"];
                    }
                    set
                    {
                        this._jsonObject["UserID"] = value;
                    }
                }

                public string BinaryVersion
                {
                    get
                    {
                        return this["BinaryVersion"];
                    }
                    set
                    {
                        this._jsonObject["BinaryVersion"] = value;
                    }
                }

                public string BinaryName
                {
                    get
                    {
                        return this["BinaryName"];
                    }
                    set
                    {
                        this._jsonObject["BinaryName"] = value;
                    }
                }

                public string OS
                {
                    get
                    {
                        return this["OS"];
                    }
                    set
                    {
                        this._jsonObject["OS"] = value;
                    }
                }

                public string RequestID
                {
                    get
                    {
                        return this["RequestID"];
                    }
                    set
                    {
                        this._jsonObject["RequestID"] = value;
                    }
                }

                public string ServerID
                {
                    get
                    {
                        return this["ServerID"];
                    }
                    set
                    {
                        this._jsonObject["ServerID"] = value;
                    }
                }
            }

            public class SimpleResponse : Node
            {
            }

            public class SimpleRequest : Node
            {
            }

            public class AuthenticationRequiredError : Node
            {
            }

            public class Subscribers : Node
            {
                public class Subscriber : Node
                {
                }
            }

            public class User : Node
            {
                public string Email
                {
                    get
                    {
                        return this["Email"];
                    }
                    set
                    {
                        this._jsonObject["Email"] = value;
                    }
                }

                /// <summary>
                /// Stored as "1" or "0", unlike IsTemp. GetValue&lt;bool&gt; maps "1" to true and
                /// "0" to false because neither string parses as a boolean.
                /// </summary>
                public bool Approved
                {
                    get
                    {
                        return this.GetValue<bool>("Approved");
                    }
                    set
                    {
                        this._jsonObject["Approved"] = value ? "1" : "0";
                    }
                }

                /// <summary>
                /// Follows the same "1"/"0" convention as Approved, so both flags read false when
                /// the key is missing.
                /// </summary>
                public bool Blocked
                {
                    get
                    {
                        return this.GetValue<bool>("Blocked");
                    }
                    set
                    {
                        this._jsonObject["Blocked"] = value ? "1" : "0";
                    }
                }

                /// <summary>
                /// Written in "u" format and returned without UTC conversion, unlike the voucher
                /// and picker dates, which call ToUniversalTime.
                /// </summary>
                public DateTime Created
                {
                    get
                    {
                        return this.GetValue<DateTime>("Created");
                    }
                    set
                    {
                        this._jsonObject["Created"] = value.ToString("u");
                    }
                }

                public string AuthToken
                {
                    get
                    {
                        return this["AuthToken"];
                    }
                    set
                    {
                        this._jsonObject["AuthToken"] = value;
                    }
                }

                /// <summary>
                /// Also returned without ToUniversalTime, so the Kind of the result is whatever the
                /// JSON date conversion produced.
                /// </summary>
                public DateTime AuthTokenExpiry
                {
                    get
                    {
                        return this.GetValue<DateTime>("AuthTokenExpiry");
                    }
                    set
                    {
                        this._jsonObject["AuthTokenExpiry"] = value.ToString("u");
                    }
                }

                public string ContentRoot
                {
                    get
                    {
                        return this["ContentRoot"];
                    }
                    set
                    {
                        this._jsonObject["ContentRoot"] = value;
                    }
                }

                /// <summary>
                /// Stored as one pipe-separated string, so {"admins","editors"} becomes
                /// "admins|editors". A missing field reads as a one-element array holding an empty
                /// string, because splitting "" yields [""], and a name that contains '|' comes
                /// back split in two.
                /// </summary>
                public string[] GroupMemberships
                {
                    get
                    {
                        return this["GroupMemberships"].Split('|');
                    }
                    set
                    {
                        this._jsonObject["GroupMemberships"] = string.Join("|", value);
                    }
                }
            }

            public class RIT : Node
            {
            }



        }

        public class Task : Node
        {

        }

        public class Kanban : Node
        {
            /// <summary>
            /// Kanban.Task is a separate type from Node.Task above, so code that matches nodes by
            /// type treats the two as distinct.
            /// </summary>
            public class Task : Node
            { }
            public class Column : Node
            { }


        }
        public class Tag : Node
        {
            /// <summary>
            /// Holds its value as a top-level "Value" field of its own JSON, not inside the Tags
            /// object that GetTag reads.
            /// </summary>
            public string Value
            {
                get
                {
                    return this["Value"];
                }
                set
                {
                    this._jsonObject["Value"] = value;
                }
            }
        }

        public class Data : Node
        {
            public class Dictionary : Node
            {
                public class KeyValuePair : Node
                {
                    /// <summary>
                    /// The pair's value is held as a plain string, so callers convert typed values
                    /// themselves.
                    /// </summary>
                    public string Value
                    {
                        get
                        {
                            return this["Value"];
                        }
                        set
                        {
                            this._jsonObject["Value"] = value;
                        }
                    }
                }
            }

            public class TimeSeries : Node
            {
                public class TimeSeriesPoint : Node
                {
                    /// <summary>
                    /// Each point's value is a plain string, and a missing value reads as empty.
                    /// </summary>
                    public string Value
                    {
                        get
                        {
                            return this["Value"];
                        }
                        set
                        {
                            this._jsonObject["Value"] = value;
                        }
                    }
                }
            }
        }

        public class NewsFeed : Node
        {
            public class NewsItem : Node
            {
                /// <summary>
                /// Written in "u" format and returned without UTC conversion, like Created on User.
                /// </summary>
                public DateTime Published
                {
                    get
                    {
                        return this.GetValue<DateTime>("Published");
                    }
                    set
                    {
                        this._jsonObject["Published"] = value.ToString("u");
                    }
                }

                public string Author
                {
                    get
                    {
                        return this["Author"];
                    }
                    set
                    {
                        this._jsonObject["Author"] = value;
                    }
                }

                public string SourcePublication
                {
                    get
                    {
                        return this["SourcePublication"];
                    }
                    set
                    {
                        this._jsonObject["SourcePublication"] = value;
                    }
                }
            }
        }

        public class Media : Node
        {
            /// <summary>
            /// Declared here, so Image, Video and Audio all inherit Uri and store it under the same
            /// key.
            /// </summary>
            public string Uri
            {
                get
                {
                    return this["Uri"];
                }
                set
                {
                    this._jsonObject["Uri"] = value;
                }
            }

            public class Image : Media
            {
                /// <summary>
                /// Image declares SizeX and SizeY separately from Video. Both store them as integer
                /// text under the same keys, and a missing size reads as 0.
                /// </summary>
                public int SizeX
                {
                    get
                    {
                        return GetValue<int>("SizeX");
                    }
                    set
                    {
                        this._jsonObject["SizeX"] = value.ToString();
                    }
                }

                public int SizeY
                {
                    get
                    {
                        return GetValue<int>("SizeY");
                    }
                    set
                    {
                        this._jsonObject["SizeY"] = value.ToString();
                    }
                }

                public string LinkUri
                {
                    get
                    {
                        return this["LinkUri"];
                    }
                    set
                    {
                        this._jsonObject["LinkUri"] = value;
                    }
                }

                public string AlternateUri
                {
                    get
                    {
                        return this["AlternateUri"];
                    }
                    set
                    {
                        this._jsonObject["AlternateUri"] = value;
                    }
                }
            }

            public class Video : Node.Media
            {
                public int SizeX
                {
                    get
                    {
                        return GetValue<int>("SizeX");
                    }
                    set
                    {
                        this._jsonObject["SizeX"] = value.ToString();
                    }
                }

                public int SizeY
                {
                    get
                    {
                        return GetValue<int>("SizeY");
                    }
                    set
                    {
                        this._jsonObject["SizeY"] = value.ToString();
                    }
                }

                /// <summary>
                /// Kept as integer text, so 90 becomes "90"; the unit is not fixed by this code.
                /// Audio declares its own Duration under the same key.
                /// </summary>
                public int Duration
                {
                    get
                    {
                        return GetValue<int>("Duration");
                    }
                    set
                    {
                        this._jsonObject["Duration"] = value.ToString();
                    }
                }
            }

            public class Audio : Node.Media
            {
                public int Duration
                {

                    get
                    {
                        return GetValue<int>("Duration");
                    }
                    set
                    {
                        this._jsonObject["Duration"] = value.ToString();
                    }
                }
            }
        }

        public class GeoTag : Node
        {
            /// <summary>
            /// Written with the invariant culture, so the decimal separator is always '.'. For
            /// example, 51.5 is stored as "51.5" even where the machine culture uses a comma, and
            /// GetValue&lt;double&gt; reads it back through its double branch.
            /// </summary>
            public double Lat
            {
                get
                {
                    return GetValue<double>("Lat");
                }
                set
                {
                    this._jsonObject["Lat"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// Uses the same invariant-culture storage as Lat, so the pair survives a round trip on
            /// any machine culture.
            /// </summary>
            public double Long
            {
                get
                {
                    return GetValue<double>("Long");
                }
                set
                {
                    this._jsonObject["Long"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        public class MultiMap : Node
        {
        }

        public class Orderable : Node
        {
            /// <summary>
            /// Purchaseable derives from Orderable, while Option, though nested in Orderable,
            /// derives from Node directly. Only Purchaseable is therefore an Orderable by type.
            /// </summary>
            public class Purchaseable : Node.Orderable
            {
                /// <summary>
                /// Price uses the same invariant-culture double storage as GeoTag, and a missing
                /// price reads as 0.
                /// </summary>
                public double Price
                {
                    get
                    {
                        return GetValue<double>("Price");
                    }
                    set
                    {
                        _jsonObject["Price"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            public class Option : Node
            {
                /// <summary>
                /// The two limits are stored independently as integer text and each reads back as 0
                /// when absent.
                /// </summary>
                public int MaximumChoices
                {
                    get
                    {
                        return GetValue<int>("MaximumChoices");
                    }
                    set
                    {
                        _jsonObject["MaximumChoices"] = value.ToString();
                    }
                }

                public int MinimumChoices
                {
                    get
                    {
                        return GetValue<int>("MinimumChoices");
                    }
                    set
                    {
                        _jsonObject["MinimumChoices"] = value.ToString();
                    }
                }
            }
        }

        public class Chatroom : Node
        {
            public class ChatMessage : Node
            {
                public string UserID
                {
                    get
                    {
                        return this["UserID"];
                    }
                    set
                    {
                        _jsonObject["UserID"] = value;
                    }
                }

                public string UserNickname
                {
                    get
                    {
                        return this["UserNickname"];
                    }
                    set
                    {
                        _jsonObject["UserNickname"] = value;
                    }
                }

                public string ChatroomID
                {
                    get
                    {
                        return this["ChatroomID"];
                    }
                    set
                    {
                        _jsonObject["ChatroomID"] = value;
                    }
                }

                /// <summary>
                /// Assigned as a raw JSON boolean rather than a string. Its text then reads "True"
                /// or "False", which GetValue&lt;bool&gt; accepts through TryParse.
                /// </summary>
                public bool Redacted
                {
                    get
                    {
                        return GetValue<bool>("Redacted");
                    }
                    set
                    {
                        _jsonObject["Redacted"] = value;
                    }
                }

                public string InReplyToID
                {
                    get
                    {
                        return this["InReplyToID"];
                    }
                    set
                    {
                        _jsonObject["InReplyToID"] = value;
                    }
                }
            }
        }

        public class FormControls : Node
        {
            public class Label : Node
            {
            }

            public class TextBox : Node
            {
                /// <summary>
                /// The current text of the box, stored as a plain string field.
                /// </summary>
                public string Value
                {
                    get
                    {
                        return this["Value"];
                    }
                    set
                    {
                        _jsonObject["Value"] = value;
                    }
                }

                public string ValidationRegex
                {
                    get
                    {
                        return this["ValidationRegex"];
                    }
                    set
                    {
                        _jsonObject["ValidationRegex"] = value;
                    }
                }

                public string StringType
                {
                    get
                    {
                        return this["StringType"];
                    }
                    set
                    {
                        _jsonObject["StringType"] = value;
                    }
                }

                /// <summary>
                /// ReadOnly and Password are stored as raw JSON booleans, like Redacted, and read
                /// false when missing.
                /// </summary>
                public bool ReadOnly
                {
                    get
                    {
                        return GetValue<bool>("ReadOnly");
                    }
                    set
                    {
                        _jsonObject["ReadOnly"] = value;
                    }
                }

                /// <summary>
                /// A line count kept as integer text. A missing value reads as 0.
                /// </summary>
                public int Lines
                {
                    get
                    {
                        return GetValue<int>("Lines");
                    }
                    set
                    {
                        _jsonObject["Lines"] = value.ToString();
                    }
                }

                public bool Password
                {
                    get
                    {
                        return GetValue<bool>("Password");
                    }
                    set
                    {
                        _jsonObject["Password"] = value;
                    }
                }
            }

            public class ImagePicker : Node
            {
                public int Quality
                {
                    get
                    {
                        return GetValue<int>("Quality");
                    }
                    set
                    {
                        _jsonObject["Quality"] = value.ToString();
                    }
                }

                public int MaxWidth
                {
                    get
                    {
                        return GetValue<int>("MaxWidth");
                    }
                    set
                    {
                        _jsonObject["MaxWidth"] = value.ToString();
                    }
                }

                public int MaxHeight
                {
                    get
                    {
                        return GetValue<int>("MaxHeight");
                    }
                    set
                    {
                        _jsonObject["MaxHeight"] = value.ToString();
                    }
                }

                /// <summary>
                /// Crop is stored as a raw JSON boolean, like the other form flags that assign a
                /// bool directly.
                /// </summary>
                public bool Crop
                {
                    get
                    {
                        return GetValue<bool>("Crop");
                    }
                    set
                    {
                        _jsonObject["Crop"] = value;
                    }
                }

                /// <summary>
                /// Source, Value and TargetUri read through GetValue&lt;string&gt;, so a missing
                /// field gives null here, where the indexer-based properties give an empty string.
                /// </summary>
                public string Source
                {
                    get
                    {
                        return GetValue<string>("Source");
                    }
                    set
                    {
                        _jsonObject["Source"] = value.ToString();
                    }
                }

                public string Value
                {
                    get
                    {
                        return GetValue<string>("Value");
                    }
                    set
                    {
                        _jsonObject["Value"] = value.ToString();
                    }
                }

                public string TargetUri
                {
                    get
                    {
                        return GetValue<string>("TargetUri");
                    }
                    set
                    {
                        _jsonObject["TargetUri"] = value.ToString();
                    }
                }
            }

            public class BarcodePicker : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        this._jsonObject["TargetUri"] = value;
                    }
                }

                /// <summary>
                /// Formats is kept as a single string and is not split or checked here.
                /// </summary>
                public string Formats
                {
                    get
                    {
                        return this["Formats"];
                    }
                    set
                    {
                        this._jsonObject["Formats"] = value;
                    }
                }
            }

            public class PaymentCardPicker : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        this._jsonObject["TargetUri"] = value;
                    }
                }
            }

            public class ListBox : Node
            {
                public string Value
                {
                    get
                    {
                        return this["Value"];
                    }
                    set
                    {
                        this._jsonObject["Value"] = value;
                    }
                }
            }

            public class DateTimePicker : Node
            {
                public string PickerType
                {
                    get
                    {
                        return this["PickerType"];
                    }
                    set
                    {
                        this._jsonObject["PickerType"] = value;
                    }
                }

                /// <summary>
                /// The three dates are written in "u" format and converted to UTC on read. A
                /// missing field starts from DateTime.MinValue before that conversion.
                /// </summary>
                public DateTime MinValue
                {
                    get
                    {
                        return this.GetValue<DateTime>("MinValue").ToUniversalTime();
                    }
                    set
                    {
                        this._jsonObject["MinValue"] = value.ToString("u");
                    }
                }

                public DateTime MaxValue
                {
                    get
                    {
                        return this.GetValue<DateTime>("MaxValue").ToUniversalTime();
                    }
                    set
                    {
                        this._jsonObject["MaxValue"] = value.ToString("u");
                    }
                }

                public DateTime Value
                {
                    get
                    {
                        return this.GetValue<DateTime>("Value").ToUniversalTime();
                    }
                    set
                    {
                        this._jsonObject["Value"] = value.ToString("u");
                    }
                }
            }

            public class Toggle : Node
            {
                /// <summary>
                /// Stored as a raw JSON boolean, so its text is "True" or "False" when read through
                /// GetValue&lt;bool&gt;.
                /// </summary>
                public bool State
                {
                    get
                    {
                        return this.GetValue<bool>("State");
                    }
                    set
                    {
                        this._jsonObject["State"] = value;
                    }
                }

                public string OnValue
                {
                    get
                    {
                        return this["OnValue"];
                    }
                    set
                    {
                        this._jsonObject["OnValue"] = value;
                    }
                }

                public string OffValue
                {
                    get
                    {
                        return this["OffValue"];
                    }
                    set
                    {
                        this._jsonObject["OffValue"] = value;
                    }
                }
            }

            public class ImageToggle : Node
            {
                /// <summary>
                /// Repeats Toggle's State, OnValue and OffValue rather than inheriting them, and
                /// adds image URIs and integer sizes under their own keys.
                /// </summary>
                public bool State
                {
                    get
                    {
                        return this.GetValue<bool>("State");
                    }
                    set
                    {
                        this._jsonObject["State"] = value;
                    }
                }

                public string OnValue
                {
                    get
                    {
                        return this["OnValue"];
                    }
                    set
                    {
                        this._jsonObject["OnValue"] = value;
                    }
                }

                public string OffValue
                {
                    get
                    {
                        return this["OffValue"];
                    }
                    set
                    {
                        this._jsonObject["OffValue"] = value;
                    }
                }

                public string OnImageUri
                {
                    get
                    {
                        return this["OnImageUri"];
                    }
                    set
                    {
                        this._jsonObject["OnImageUri"] = value;
                    }
                }

                public string OffImageUri
                {
                    get
                    {
                        return this["OffImageUri"];
                    }
                    set
                    {
                        this._jsonObject["OffImageUri"] = value;
                    }
                }

                public int SizeX
                {
                    get
                    {
                        return this.GetValue<int>("SizeX");
                    }
                    set
                    {
                        this._jsonObject["SizeX"] = value.ToString();
                    }
                }

                public int SizeY
                {
                    get
                    {
                        return this.GetValue<int>("SizeY");
                    }
                    set
                    {
                        this._jsonObject["SizeY"] = value.ToString();
                    }
                }
            }

            public class SecureWalletPicker : Node
            {
                public string ItemType
                {
                    get
                    {
                        return this["ItemType"];
                    }
                    set
                    {
                        this._jsonObject["ItemType"] = value;
                    }
                }
            }

            public class ContactPicker : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        this._jsonObject["TargetUri"] = value;
                    }
                }

                /// <summary>
                /// Filters and the regex fields are stored as plain text; the pattern is not
                /// compiled or checked here.
                /// </summary>
                public string Filters
                {
                    get
                    {
                        return this["Filters"];
                    }
                    set
                    {
                        this._jsonObject["Filters"] = value;
                    }
                }

                public string ValidationRegex
                {
                    get
                    {
                        return this["ValidationRegex"];
                    }
                    set
                    {
                        _jsonObject["ValidationRegex"] = value;
                    }
                }

                public string ValidationRegexFailureMessage
                {
                    get
                    {
                        return this["ValidationRegexFailureMessage"];
                    }
                    set
                    {
                        _jsonObject["ValidationRegexFailureMessage"] = value;
                    }
                }
            }

            public class Button : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        this._jsonObject["TargetUri"] = value;
                    }
                }
            }

            public class ContextItem : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        this._jsonObject["TargetUri"] = value;
                    }
                }

                public string ContextItemPosition
                {
                    get
                    {
                        return this["ContextItemPosition"];
                    }
                    set
                    {
                        this._jsonObject["ContextItemPosition"] = value;
                    }
                }

                public string IconType
                {
                    get
                    {
                        return this["IconType"];
                    }
                    set
                    {
                        this._jsonObject["IconType"] = value;
                    }
                }
            }

            public class OptionPicker : Node
            {
                public bool IsRating
                {
                    // Stored as "true"/"false" strings, like IsTemp, so a missing value reads as
                    // false.
                    get
                    {
                        return GetValue<bool>("IsRating");
                    }

                    set
                    {
                        _jsonObject["IsRating"] = value ? "true" : "false";
                    }
                }
            }

            public class VZeroPicker : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        _jsonObject["TargetUri"] = value;
                    }
                }

                public string ClientToken
                {
                    get
                    {
                        return this["ClientToken"];
                    }
                    set
                    {
                        _jsonObject["ClientToken"] = value;
                    }
                }

                /// <summary>
                /// Written with the invariant culture and read through the double branch of
                /// GetValue, like Price.
                /// </summary>
                public double Total
                {
                    get
                    {
                        return GetValue<double>("Total");
                    }
                    set
                    {
                        _jsonObject["Total"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                public string SubmitButtonText
                {
                    get
                    {
                        return this["SubmitButtonText"];
                    }
                    set
                    {
                        _jsonObject["SubmitButtonText"] = value;
                    }
                }
            }

            public class PayWithGooglePicker : Node
            {
                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        _jsonObject["TargetUri"] = value;
                    }
                }

                public string Provider
                {
                    get
                    {
                        return this["Provider"];
                    }
                    set
                    {
                        _jsonObject["Provider"] = value;
                    }
                }

                /// <summary>
                /// Kept as a string field holding JSON text, not as a nested object. The indexer
                /// returns it as text with any surrounding double quotes trimmed.
                /// </summary>
                public string ParametersJSON
                {
                    get
                    {
                        return this["ParametersJSON"];
                    }
                    set
                    {
                        _jsonObject["ParametersJSON"] = value;
                    }
                }

                public string CurrencyCode
                {
                    get
                    {
                        return this["CurrencyCode"];
                    }
                    set
                    {
                        _jsonObject["CurrencyCode"] = value;
                    }
                }

                public double Total
                {
                    get
                    {
                        return GetValue<double>("Total");
                    }
                    set
                    {
                        _jsonObject["Total"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                /// <summary>
                /// Stored as "true"/"false" strings and read false when missing.
                /// </summary>
                public bool Sandbox
                {
                    get
                    {
                        return this.GetValue<bool>("Sandbox");
                    }
                    set
                    {
                        _jsonObject["Sandbox"] = value ? "true" : "false";
                    }
                }
            }

			/// <summary>
			/// Uses the same field layout as the preceding picker, with Merchant in place of
			/// ParametersJSON.
			/// </summary>
			public class AndroidPayPicker : Node
			{
				public string TargetUri
				{
					get
					{
						return this["TargetUri"];
					}
					set
					{
						_jsonObject["TargetUri"] = value;
					}
				}

				public string Provider
				{
					get
					{
						return this["Provider"];
					}
					set
					{
						_jsonObject["Provider"] = value;
					}
				}

				public string Merchant
				{
					get
					{
						return this["Merchant"];
					}
					set
					{
						_jsonObject["Merchant"] = value;
					}
				}

				public string CurrencyCode
				{
					get
					{
						return this["CurrencyCode"];
					}
					set
					{
						_jsonObject["CurrencyCode"] = value;
					}
				}

				/// <summary>
				/// Total uses the invariant-culture double storage shared by the other pickers.
				/// </summary>
				public double Total
				{
					get
					{
                        return GetValue<double>("Total");
					}
					set
					{
						_jsonObject["Total"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
				}

				public bool Sandbox
				{
					get
					{
						return this.GetValue<bool>("Sandbox");
					}
					set
					{
						_jsonObject["Sandbox"] = value ? "true" : "false";
					}
				}
			}

            public class SocialLoginPicker : Node
            {
                public string Provider
                {
                    get
                    {
                        return this["Provider"];
                    }
                    set
                    {
                        _jsonObject["Provider"] = value;
                    }
                }

                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        _jsonObject["TargetUri"] = value;
                    }
                }
            }

            public class AdyenPicker : Node
            {
                /// <summary>
                /// APIKey, SetupUri and TargetUri are plain string fields, so they appear in
                /// ToJsonObject output and as XML elements like any other field that is not
                /// excluded.
                /// </summary>
                public string APIKey
                {
                    get
                    {
                        return this["APIKey"];
                    }
                    set
                    {
                        _jsonObject["APIKey"] = value;
                    }
                }

                public string SetupUri
                {
                    get
                    {
                        return this["SetupUri"];
                    }
                    set
                    {
                        _jsonObject["SetupUri"] = value;
                    }
                }

                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        _jsonObject["TargetUri"] = value;
                    }
                }
            }

            public class TokeniseWithCreditcall : Node
            {
                /// <summary>
                /// TerminalID, TransactionKey and the URIs are plain string fields. Like every
                /// field that is not excluded, ToXmlElement emits them.
                /// </summary>
                public string TerminalID
                {
                    get
                    {
                        return this["TerminalID"];
                    }
                    set
                    {
                        _jsonObject["TerminalID"] = value;
                    }
                }

                public string TransactionKey
                {
                    get
                    {
                        return this["TransactionKey"];
                    }
                    set
                    {
                        _jsonObject["TransactionKey"] = value;
                    }
                }

                public string TargetUri
                {
                    get
                    {
                        return this["TargetUri"];
                    }
                    set
                    {
                        _jsonObject["TargetUri"] = value;
                    }
                }

                public string CreditcallSDKServerUri
                {
                    get
                    {
                        return this["CreditcallSDKServerUri"];
                    }
                    set
                    {
                        _jsonObject["CreditcallSDKServerUri"] = value;
                    }
                }
            }

			public class OrderGroup : Node { }
        }

        /// <summary>
        /// The voucher dates are written in "u" format and converted to UTC on read. Interval and
        /// Lifetime are integer text, and LifetimeUnits is a free string that this code does not
        /// interpret.
        /// </summary>
        public class Voucher : Node
        {
            public int Interval
            {
                get
                {
                    return this.GetValue<int>("Interval");
                }
                set
                {
                    _jsonObject["Interval"] = value.ToString();
                }
            }

            public DateTime LastDisplayed
            {
                get
                {
                    return this.GetValue<DateTime>("LastDisplayed").ToUniversalTime();
                }
                set
                {
                    _jsonObject["LastDisplayed"] = value.ToString("u");
                }
            }

            public DateTime Activated
            {
                get
                {
                    return this.GetValue<DateTime>("Activated").ToUniversalTime();
                }
                set
                {
                    _jsonObject["Activated"] = value.ToString("u");
                }
            }

            public DateTime Expiry
            {
                get
                {
                    return this.GetValue<DateTime>("Expiry").ToUniversalTime();
                }
                set
                {
                    _jsonObject["Expiry"] = value.ToString("u");
                }
            }

            public int Lifetime
            {
                get
                {
                    return this.GetValue<int>("Lifetime");
                }
                set
                {
                    this._jsonObject["Lifetime"] = value.ToString();
                }
            }

            public string LifetimeUnits
            {
                get
                {
                    return this["LifetimeUnits"];
                }
                set
                {
                    this._jsonObject["LifetimeUnits"] = value;
                }
            }

            public string ComparisonHash
            {
                get
                {
                    return this["ComparisonHash"];
                }
                set
                {
                    this._jsonObject["ComparisonHash"] = value;
                }
            }

            public string Logic
            {
                get
                {
                    return this["Logic"];
                }
                set
                {
                    this._jsonObject["Logic"] = value;
                }
            }

            /// <summary>
            /// Stored as "true"/"false" strings, so a missing value reads as false.
            /// </summary>
            public bool ForceExpired
            {
                get
                {
                    return GetValue<bool>("ForceExpired");
                }
                set
                {
                    this._jsonObject["ForceExpired"] = value ? "true" : "false";
                }
            }

            /// <summary>
            /// Inherits all voucher timing fields and adds CodeType as a plain string.
            /// </summary>
            public class BarCode : Node.Voucher
            {
                public string CodeType
                {
                    get
                    {
                        return this["CodeType"];
                    }
                    set
                    {
                        this._jsonObject["CodeType"] = value;
                    }
                }
            }

            public class Activator : Node.Voucher
            {
                
            }

            public class Countdown : Node.Voucher
            {
                
            }

            /// <summary>
            /// Adds PassType and Seed as plain strings and UpdateResolution as integer text, on top
            /// of the inherited voucher fields.
            /// </summary>
            public class FlashPass : Node.Voucher
            {
                public string PassType
                {
                    get
                    {
                        return this["PassType"];
                    }
                    set
                    {
                        _jsonObject["PassType"] = value;
                    }
                }
                
                public string Seed
                {
                    get
                    {
                        return this["Seed"];
                    }
                    set
                    {
                        _jsonObject["Seed"] = value;
                    }
                }

                public int UpdateResolution
                {
                    get
                    {
                        return GetValue<int>("UpdateResolution");
                    }
                    set
                    {
                        _jsonObject["UpdateResolution"] = value.ToString();
                    }
                }
                
            }

        }
        #endregion
    }
}
