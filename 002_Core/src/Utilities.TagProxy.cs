/*
 * Gives a node's tags a dictionary-like interface: the indexer and ContainsKey forward to the
 * wrapped INode's GetTag, SetTag and HasTag, and no tag data is held here.
 */
using System;
using Java.Lang;
using Android.Graphics;
using Exception = System.Exception;

namespace Core
{
    public class TagProxy
    {
        #region Private Members
        private INode _nodeParent;
        #endregion

        #region Constructor
        public TagProxy(INode nodeParent)
        {
            _nodeParent = nodeParent;
        }
        #endregion

        #region Methods
        public string this[string Key]
        {
            get
            {
                return _nodeParent.GetTag(Key);
            }
            set
            {
                _nodeParent.SetTag(Key, value);
            }
        }

        public bool ContainsKey(string Key)
        {
            return _nodeParent.HasTag(Key);
        }
        #endregion
    }
}
