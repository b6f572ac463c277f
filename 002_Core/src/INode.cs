using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Core
{
    /// <summary>
    /// The public surface of a node (see Node). Every node the app handles is one of the nested
    /// classes of Node, reached through this interface.
    /// </summary>
    public interface INode
    {
        void Initialize();
        void Initialize(JObject obj);

        INode JSONCopy();

        JObject ToJsonObject();
        string ToXml();
        XElement ToXmlElement();

        string this[string Key] { get; set; }

        string ID { get; set; }
        string OriginalID { get; set; }
        string ParentID { get; set; }
        string CommonChildType { get; set; }
        List<string> AncestorIDs { get; set; }
        int TTL { get; set; }
        DateTime CacheExpires { get; set; }
        int SortOrder { get; set; }
        string AliasUri { get; set; }
        string TreeMode { get; set; }
        string Name { get; set; }
        string Type { get; set; }
        string Subtitle { get; set; }
        string Desc { get; set; }
        bool IsTemp { get; set; }
        bool IsVoucher { get; set; }

        TagProxy Tags { get; }
        bool TagValueIsTrue(string Key);
        string GetTag(string Key);
        IDictionary<string, string> GetAllTags();
        void SetTag(string Key, string Value);
        bool HasTag(string Key);
        bool HasTags();

        IEnumerable<INode> Children { get; set; }
    }
}
