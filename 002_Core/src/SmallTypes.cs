using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// An extra toolbar entry read from the &lt;toolbaritem&gt; elements of config.xml: its title,
    /// icon and the URL it opens.
    /// </summary>
    public class ToolbarItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Url { get; set; }

        public ToolbarItem(string title, string icon, string url)
        {
            Title = title;
            Icon = icon;
            Url = url;
        }
    }

    /// <summary>
    /// One entry of the app's persisted log (Settings.SerializeLogItem / DeSerializeLogItem).
    /// </summary>
    [Serializable]
    public class LogItem
    {
        public DateTime TimeStamp { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }

        public LogItem()
        {
            TimeStamp = DateTime.UtcNow;
        }

        public LogItem(string category, string message) : this()
        {
            Category = category;
            Message = message;
        }
    }

    /// <summary>
    /// The root screen's styles (from its Style.Header.* and Style.Body.* tags), kept on the app so
    /// that screens without a node of their own (the ticket wallet) look the same.
    /// </summary>
    public class RootActivityStyles
    {
        public string styleHeaderBackgroundColor = string.Empty;
        public string styleHeaderForegroundColor = string.Empty;
        public string styleHeaderFontName = string.Empty;
        public string styleHeaderFontSize = string.Empty;
        public string styleHeaderBackgroundImage = string.Empty;
        public string styleBodyBackgroundColor = string.Empty;
        public string styleBodyForegroundColor = string.Empty;
        public string styleBodyBackgroundImage = string.Empty;
    }

    /// <summary>
    /// One tab of a tabbed list: a group node and its children.
    /// </summary>
    public class TabNodeGroup
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public string AliasUri { get; set; }
        public INode Node { get; set; }
        public List<INode> Nodes { get; set; }
    }

    /// <summary>
    /// Tag put on a node's view: which node it shows and the fragment tag it was added under.
    /// </summary>
    public class FragmentViewTag
    {
        public INode node;
        public string tagName;

        public FragmentViewTag(INode node, string tagName)
        {
            this.node = node;
            this.tagName = tagName;
        }
    }
}
