/*
 * Hosts a NodeStore inside a bound Android service so that bound clients reach one store instance
 * through the service. NodeStoreService creates the store in its constructor, and every public
 * method except OnBind forwards its call to the store unchanged. OnBind hands clients a
 * NodeStoreBinder wrapping the service. On the client side, NodeStoreServiceConnection receives
 * that binder once the system connects. It records the binder on the given INodeStoreActivity,
 * marks it bound and then runs the supplied callback, so store calls through the binder become
 * possible from that callback on.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Content;

namespace Core
{
    /// <summary>
    /// Local binder that returns the service object itself, which works only when the client runs
    /// in the same process.
    /// </summary>
    public class NodeStoreBinder : Binder
    {
        NodeStoreService service;

        public NodeStoreBinder(NodeStoreService service)
        {
            this.service = service;
        }

        public NodeStoreService GetNodeStoreService()
        {
            return service;
        }
    }

    [Service]
    [IntentFilter(new String[] { "net.galnora.C3GENERICNS.NodeStoreService" })]
    public class NodeStoreService : Service
    {

        // Created once per service instance; every forwarding method below acts on it.
        NodeStore nodeStore;
        NodeStoreBinder binder;

        public NodeStoreService()
        {
            this.nodeStore = new NodeStore();

        }

        // async void: the call returns before the save finishes, and the caller can neither await
        // it nor catch its exceptions at the call site.
        public async void SaveToCache()
        {
            await nodeStore.SaveToCache();
        }

        public void ClearCache()
        {
            nodeStore.ClearCache();
        }

        public bool Exists(string ID)
        {
            return nodeStore.Exists(ID);
        }

        public int ChildCount(string ID)
        {
            return nodeStore.ChildCount(ID);
        }

        public void Start(Object Caller, Action<IEnumerable<INode>> OnCompletion, int millisecs)
        {
            nodeStore.Start(Caller, OnCompletion, millisecs);
        }

        public void Stop()
        {
            nodeStore.Stop();
        }

        public INode NodeWithID(string ID)
        {
            return nodeStore.NodeWithID(ID);
        }

        public INode NodeByServiceID(string ID)
        {
            return nodeStore.NodeByServiceID(ID);
        }

        public INode NodeByOrginalID(string ID)
        {
            return nodeStore.NodeByOriginalID(ID);
        }

        public string NodeServiceID(INode node)
        {
            return nodeStore.NodeServiceID(node);
        }

        public string BookmarkedServiceAliasNodeID(string contentRoot, string serviceID)
        {
            return nodeStore.BookmarkedServiceAliasNodeID(contentRoot, serviceID);
        }

        public IEnumerable<INode> Children(string ID)
        {
            return nodeStore.Children(ID);
        }

        public IEnumerable<INode> Children(string ID, string Type)
        {
            return nodeStore.Children(ID, Type);
        }

        public IEnumerable<INode> Tickets()
        {
            return nodeStore.Tickets();
        }

        public bool HasChildren(string ID)
        {
            return nodeStore.HasChildren(ID);
        }

        public bool HasChildren(string ID, string Type)
        {
            return nodeStore.HasChildren(ID, Type);
        }

        public string NavigateBack(string id, int levels)
        {
            return nodeStore.NavigateBack(id, levels);
        }

        public async void Add(INode node, bool nodesAreTemp = false, bool isTicket = false)
        {
            await nodeStore.Add(node, nodesAreTemp, isTicket);
        }

        // Also async void, so nodes may not yet be stored or cached when this returns, and an
        // immediate lookup may not see them.
        public async void Add(IEnumerable<INode> nodes, bool nodesAreTemp = false, bool isTicket = false, bool isBanner = false, bool saveToCache = true)
        {
            await nodeStore.Add(nodes, nodesAreTemp, isTicket, isBanner, saveToCache);
        }

        public void DeleteNodeAndChildren(string ID)
        {
            nodeStore.DeleteNodeAndChildren(ID);
        }

        public void DeleteAllTickets()
        {
            nodeStore.DeleteAllTickets();
        }

        public void Update(INode nodeToSave)
        {
            nodeStore.Update(nodeToSave);
        }

        public void UpdateWithNewPosition(INode nodeToSave, string _parentID, List<string> _anc)
        {
            nodeStore.UpdateWithNewPosition(nodeToSave, _parentID, _anc);
        }

        public void Remove(string _nodeID)
        {
            nodeStore.Remove(_nodeID);
        }

        public bool QueryWithNode(Object Caller, INode nodeQuery)
        {
            return nodeStore.QueryWithNode(Caller, nodeQuery);
        }

        public void ForceExpiry(string id)
        {
            nodeStore.ForceExpiry(id);
        }

        // Return the communication channel to the service.
        public override IBinder OnBind(Intent intent)
        {
            // A new binder is made per bind, each wrapping this same service, so all clients share
            // one NodeStore.
            binder = new NodeStoreBinder(this);
            return binder;
        }
    }

    public class NodeStoreServiceConnection : Java.Lang.Object, IServiceConnection
    {
        INodeStoreActivity activity;
        NodeStoreBinder binder;

        Action NodeStoreConnected;

        public NodeStoreBinder Binder
        {
            get { return binder; }
        }

        public NodeStoreServiceConnection(INodeStoreActivity activity, Action nodeStoreConnected)
        {
            this.activity = activity;
            NodeStoreConnected = nodeStoreConnected;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // Only an in-process NodeStoreBinder passes this check; any other binder is ignored
            // and the callback never runs.
            NodeStoreBinder nodeStoreBinder = service as NodeStoreBinder;

            if (nodeStoreBinder != null)
            {
                var binder = (NodeStoreBinder)service;
                // The activity gets the binder and the bound flag before the callback runs, so the
                // callback can use them.
                this.activity.nodeStoreBinder = binder;
                this.activity.nodeStoreIsBound = true;
                this.binder = (NodeStoreBinder)service;

                if (NodeStoreConnected != null)
                    NodeStoreConnected();
            }
        }

        public void OnServiceDisconnected(ComponentName name)
        {
        }
    }
}
