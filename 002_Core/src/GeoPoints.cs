using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Core
{
    /// <summary>
    /// A point shown on a map of geo tags: the node it stands for, the texts of its info window,
    /// where it is, and the marker drawn for it (null until the marker is added to the map).
    /// </summary>
    public class BaseGeoPoint
    {
        public string nodeID;
        public string title;
        public string snippet;
        public LatLng position;
        public Marker marker;
        public BitmapDescriptor icon;

        public BaseGeoPoint(string nodeID, string title, string snippet, LatLng position, Marker marker, BitmapDescriptor icon)
        {
            this.nodeID = nodeID;
            this.title = title;
            this.snippet = snippet;
            this.position = position;
            this.marker = marker;
            this.icon = icon;
        }
    }

    /// <summary>
    /// One geo tag on a clustering map: besides the base point, its sort order, the icon shown
    /// while it is selected, and what a tap does (ClickAction, ClickLinkUri, and a form value
    /// "key|value" to set).
    /// </summary>
    public class GeoPoint : BaseGeoPoint
    {
        public int sortOrder;
        public BitmapDescriptor iconSelected;
        public bool isSelected;
        public string clickAction;
        public string clickLinkUri;
        public string clickFormValueKeyValue;

        public GeoPoint(string nodeID, string title, string snippet, int sortOrder, LatLng position, Marker marker, BitmapDescriptor icon,
                        BitmapDescriptor iconSelected, bool isSelected, string clickAction, string clickLinkUri, string clickFormValueKeyValue)
            : base(nodeID, title, snippet, position, marker, icon)
        {
            this.sortOrder = sortOrder;
            this.iconSelected = iconSelected;
            this.isSelected = isSelected;
            this.clickAction = clickAction;
            this.clickLinkUri = clickLinkUri;
            this.clickFormValueKeyValue = clickFormValueKeyValue;
        }
    }

    /// <summary>
    /// Several geo tags drawn as one marker (title = how many); listGeoTags holds their nodes.
    /// </summary>
    public class GeoPointCluster : BaseGeoPoint
    {
        public List<INode> listGeoTags;

        public GeoPointCluster(string nodeID, string title, string snippet, LatLng position, Marker marker, BitmapDescriptor icon, List<INode> listGeoTags)
            : base(nodeID, title, snippet, position, marker, icon)
        {
            this.listGeoTags = listGeoTags ?? new List<INode>();
        }
    }
}

namespace PlotTag
{
    /// <summary>
    /// A geo tag on a (non-clustering) map, with the sort order that decides which marker is drawn
    /// on top.
    /// </summary>
    public class GeoPointV2 : Core.BaseGeoPoint
    {
        public int sortOrder;

        public GeoPointV2(string nodeID, string title, string snippet, int sortOrder, LatLng position, Marker marker, BitmapDescriptor icon)
            : base(nodeID, title, snippet, position, marker, icon)
        {
            this.sortOrder = sortOrder;
        }
    }
}
