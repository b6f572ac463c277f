using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core
{
    /// <summary>
    /// The app's store of nodes, keyed by node ID, that every screen reads. Nodes come from the
    /// server replies (root first) and are kept in memory; the ones that are not temporary are
    /// also kept in a cache file in the app's data folder, read back when the store is created, so
    /// content and tickets survive a restart.
    ///
    /// Start runs a refresh loop: every interval it saves pending changes and, when the node that
    /// the current screen shows has passed its CacheExpires (set from TTL seconds when the node is
    /// stored, or by ForceExpiry), asks the server for that node again and hands the reply to the
    /// callback.
    /// </summary>
    public class NodeStore
    {
        public const string CacheFileName = "NodeStore.json";

        readonly object sync = new object();
        readonly Dictionary<string, INode> nodes = new Dictionary<string, INode>();
        readonly SemaphoreSlim saveLock = new SemaphoreSlim(1, 1);
        readonly string cacheFilePath;

        bool dirty = false;
        long byteLength = 0;

        System.Timers.Timer refreshTimer;
        object refreshCaller;
        Action<IEnumerable<INode>> refreshCallback;
        int refreshing = 0;
        readonly Dictionary<string, DateTime> lastRefreshAttempt = new Dictionary<string, DateTime>();

        public NodeStore()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (string.IsNullOrEmpty(folder)) folder = Path.GetTempPath();
            cacheFilePath = Path.Combine(folder, CacheFileName);
            LoadCache();
        }

        #region Cache file

        void LoadCache()
        {
            try
            {
                if (!File.Exists(cacheFilePath)) return;
                string json = File.ReadAllText(cacheFilePath);
                byteLength = System.Text.Encoding.UTF8.GetByteCount(json);
                var cached = NodeFactory.FromJson(json);
                lock (sync)
                {
                    foreach (INode node in cached)
                    {
                        if (!string.IsNullOrEmpty(node.ID)) nodes[node.ID] = node;
                    }
                }
                Utilities.ConsoleLog("NodeStore: " + nodes.Count + " node(s) read from cache");
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("NodeStore: cache not read (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Writes the non-temporary nodes to the cache file (a JSON array of node objects, the same
        /// shape the server sends). Concurrent saves run one after the other.
        /// </summary>
        public async Task SaveToCache()
        {
            await saveLock.WaitAsync().ConfigureAwait(false);
            try
            {
                string json;
                lock (sync)
                {
                    var persistent = new Dictionary<string, INode>();
                    foreach (var kv in nodes)
                    {
                        if (!kv.Value.IsTemp) persistent[kv.Key] = kv.Value;
                    }
                    json = persistent.Count == 0 ? "[]" : Serialization.SerializeToJson(persistent);
                    dirty = false;
                }

                string folder = Path.GetDirectoryName(cacheFilePath);
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                string tmp = cacheFilePath + ".tmp";
                await Task.Run(() =>
                {
                    File.WriteAllText(tmp, json);
                    File.Copy(tmp, cacheFilePath, true);
                    File.Delete(tmp);
                }).ConfigureAwait(false);
                byteLength = System.Text.Encoding.UTF8.GetByteCount(json);
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("NodeStore: cache not saved (" + ex.Message + ")");
            }
            finally
            {
                saveLock.Release();
            }
        }

        /// <summary>
        /// Empties the store and deletes the cache file.
        /// </summary>
        public void ClearCache()
        {
            lock (sync)
            {
                nodes.Clear();
                dirty = false;
            }
            try
            {
                if (File.Exists(cacheFilePath)) File.Delete(cacheFilePath);
            }
            catch { }
            byteLength = 0;
        }

        /// <summary>Size in bytes of the node cache as last written or read.</summary>
        public long NodeStoreByteLength
        {
            get { return byteLength; }
        }

        public int Count()
        {
            lock (sync) return nodes.Count;
        }

        #endregion

        #region Refresh loop

        /// <summary>
        /// Starts the refresh loop (see the class summary). Caller is the object requests are made
        /// for (normally the app); OnCompletion gets the server's reply, root first, on a worker
        /// thread.
        /// </summary>
        public void Start(object Caller, Action<IEnumerable<INode>> OnCompletion, int millisecs)
        {
            Stop();
            refreshCaller = Caller;
            refreshCallback = OnCompletion;
            refreshTimer = new System.Timers.Timer(millisecs > 0 ? millisecs : 5000);
            refreshTimer.AutoReset = true;
            refreshTimer.Elapsed += (s, e) => RefreshTick();
            refreshTimer.Start();
        }

        public void Stop()
        {
            var timer = refreshTimer;
            refreshTimer = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        void RefreshTick()
        {
            if (Interlocked.Exchange(ref refreshing, 1) == 1) return;
            try
            {
                if (dirty) SaveToCache().GetAwaiter().GetResult();

                var app = (refreshCaller as CoreApplication) ?? (Android.App.Application.Context as CoreApplication);
                var activity = app?.CurrentActivity as Base_ActionBarActivity;
                if (activity == null || activity.activityIsPaused || activity.activityIsVoucher || activity.activityUpdatingDisabled) return;

                INode shown = activity.nodeRoot;
                if (shown == null || string.IsNullOrEmpty(shown.ID)) return;
                INode stored = NodeWithID(shown.ID) ?? shown;
                if (!IsExpired(stored)) return;

                lock (lastRefreshAttempt)
                {
                    DateTime last;
                    // One attempt per node per interval of its TTL (at least 30 s), so a server
                    // that keeps failing is not asked every tick.
                    int ttl = Math.Max(stored.TTL, 30);
                    if (lastRefreshAttempt.TryGetValue(stored.ID, out last) && last.AddSeconds(ttl) > DateTime.UtcNow) return;
                    lastRefreshAttempt[stored.ID] = DateTime.UtcNow;
                }

                if (Utilities.DeviceIsConnected(app) != Utilities.DeviceConnectionStatus.Connected) return;

                Utilities.ConsoleLog("NodeStore: refreshing " + stored.ID);
                var results = Communications.QueryWithNode(this, stored).ToList();
                if (results.Count == 0 || results.First() is Node.Internal.Error) return;

                // Restart the expiry clock now, whatever the callback does with the reply.
                if (stored.TTL > 0) stored.CacheExpires = DateTime.UtcNow.AddSeconds(stored.TTL);

                refreshCallback?.Invoke(results);
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("NodeStore refresh: " + ex.Message);
            }
            finally
            {
                Interlocked.Exchange(ref refreshing, 0);
            }
        }

        /// <summary>
        /// True when the node carries a CacheExpires time that has passed. A node without one
        /// (TTL 0 and never force-expired) does not expire.
        /// </summary>
        public bool IsExpired(INode node)
        {
            if (node == null) return true;
            if (string.IsNullOrWhiteSpace(node["CacheExpires"])) return false;
            try
            {
                return node["CacheExpires"].ToUTCDateTime() <= DateTime.UtcNow;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Marks the node as expired now, so the next navigation to it or refresh of it asks the
        /// server again.
        /// </summary>
        public void ForceExpiry(string id)
        {
            if (string.IsNullOrEmpty(id)) return;
            id = id.Trim().Trim('"');
            INode node = NodeWithID(id);
            if (node == null) return;
            node.CacheExpires = DateTime.UtcNow.AddSeconds(-1);
            lock (lastRefreshAttempt) lastRefreshAttempt.Remove(id);
            lock (sync) dirty = true;
        }

        #endregion

        #region Reading

        public bool Exists(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return false;
            lock (sync) return nodes.ContainsKey(ID);
        }

        public INode NodeWithID(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return null;
            lock (sync)
            {
                INode node;
                return nodes.TryGetValue(ID, out node) ? node : null;
            }
        }

        /// <summary>The node whose OriginalID is the given ID (a copy made from that node).</summary>
        public INode NodeByOriginalID(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return null;
            lock (sync) return nodes.Values.FirstOrDefault(n => n.OriginalID == ID);
        }

        /// <summary>
        /// The ID of the service a node belongs to: its "ServiceID" tag, else the node it was
        /// copied from (OriginalID), else its own ID.
        /// </summary>
        public string NodeServiceID(INode node)
        {
            if (node == null) return null;
            string tag = node.GetTag("ServiceID");
            if (!string.IsNullOrEmpty(tag)) return tag;
            if (!string.IsNullOrEmpty(node.OriginalID)) return node.OriginalID;
            return node.ID;
        }

        public INode NodeByServiceID(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return null;
            lock (sync)
            {
                return nodes.Values.FirstOrDefault(n => n.GetTag("ServiceID") == ID)
                    ?? nodes.Values.FirstOrDefault(n => n.OriginalID == ID)
                    ?? (nodes.ContainsKey(ID) ? nodes[ID] : null);
            }
        }

        /// <summary>
        /// Among the nodes under contentRoot, the ID of the one that stands for the bookmarked
        /// service (an alias of it, or a node of that service); null when there is none.
        /// </summary>
        public string BookmarkedServiceAliasNodeID(string contentRoot, string serviceID)
        {
            if (string.IsNullOrEmpty(serviceID)) return null;
            var under = string.IsNullOrEmpty(contentRoot) ? AllNodes() : DescendantsOf(contentRoot);
            var match = under.FirstOrDefault(n => !string.IsNullOrEmpty(n.AliasUri) && NodeServiceID(n) == serviceID)
                ?? under.FirstOrDefault(n => NodeServiceID(n) == serviceID);
            return match?.ID;
        }

        List<INode> AllNodes()
        {
            lock (sync) return nodes.Values.ToList();
        }

        static IEnumerable<INode> Ordered(IEnumerable<INode> list)
        {
            return list.OrderBy(n => SafeSortOrder(n)).ThenBy(n => n.Name);
        }

        static int SafeSortOrder(INode n)
        {
            try { return n.SortOrder; } catch { return 0; }
        }

        /// <summary>The nodes whose ParentID is ID, by SortOrder then Name.</summary>
        public IEnumerable<INode> Children(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return new List<INode>();
            List<INode> list;
            lock (sync) list = nodes.Values.Where(n => n.ParentID == ID).ToList();
            return Ordered(list).ToList();
        }

        /// <summary>The children of ID whose Type is exactly Type.</summary>
        public IEnumerable<INode> Children(string ID, string Type)
        {
            return Children(ID).Where(n => n.Type == Type).ToList();
        }

        public int ChildCount(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return 0;
            lock (sync) return nodes.Values.Count(n => n.ParentID == ID);
        }

        public bool HasChildren(string ID)
        {
            return ChildCount(ID) > 0;
        }

        public bool HasChildren(string ID, string Type)
        {
            if (string.IsNullOrEmpty(ID)) return false;
            lock (sync) return nodes.Values.Any(n => n.ParentID == ID && n.Type == Type);
        }

        List<INode> DescendantsOf(string ID)
        {
            if (string.IsNullOrEmpty(ID)) return new List<INode>();
            lock (sync) return NodesBelow(new[] { ID });
        }

        /// <summary>
        /// The nodes below the given IDs (their children, the children's children, ...), nearest
        /// first, each once. The caller holds sync.
        /// </summary>
        List<INode> NodesBelow(IEnumerable<string> ids)
        {
            var byParent = nodes.Values.Where(n => !string.IsNullOrEmpty(n.ParentID)).ToLookup(n => n.ParentID);
            var seen = new HashSet<string>(ids);
            var queue = new Queue<string>(seen);
            var below = new List<INode>();
            while (queue.Count > 0)
            {
                foreach (INode child in byParent[queue.Dequeue()])
                {
                    if (!seen.Add(child.ID)) continue;
                    below.Add(child);
                    queue.Enqueue(child.ID);
                }
            }
            return below;
        }

        /// <summary>All nodes below ID (children, their children, ...) whose Type is exactly Type.</summary>
        public IEnumerable<INode> Descendants(string ID, string Type)
        {
            return Ordered(DescendantsOf(ID).Where(n => Type == null || n.Type == Type)).ToList();
        }

        /// <summary>
        /// The stored tickets: nodes stored as tickets that are vouchers (Node.Voucher and its
        /// kinds), leaving out the parts of a ticket (vouchers below a ticket, also inside a group
        /// of the ticket's).
        /// </summary>
        public IEnumerable<INode> Tickets()
        {
            lock (sync)
            {
                return nodes.Values
                    .Where(n => n is Node.Voucher && n.IsVoucher)
                    .Where(n =>
                    {
                        INode parent;
                        var seen = new HashSet<string>();
                        for (string id = n.ParentID; !string.IsNullOrEmpty(id) && seen.Add(id) && nodes.TryGetValue(id, out parent); id = parent.ParentID)
                        {
                            if (parent is Node.Voucher && parent.IsVoucher) return false;
                        }
                        return true;
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// The ID of the node levels steps up from id (its parent for 1); stops at the top.
        /// </summary>
        public string NavigateBack(string id, int levels)
        {
            string current = id;
            for (int i = 0; i < levels; i++)
            {
                INode node = NodeWithID(current);
                if (node == null || string.IsNullOrEmpty(node.ParentID)) break;
                current = node.ParentID;
            }
            return current;
        }

        /// <summary>
        /// Asks the server for the nodes that go with nodeQuery and stores them; true when the
        /// server answered with nodes that are not an error.
        /// </summary>
        public bool QueryWithNode(object Caller, INode nodeQuery)
        {
            if (nodeQuery == null) return false;
            var results = Communications.QueryWithNode(NodeFactory.RequestCaller(Caller), nodeQuery).ToList();
            if (results.Count == 0 || results.First() is Node.Internal.Error) return false;
            Add(results, true, false, false, true).GetAwaiter().GetResult();
            return true;
        }

        #endregion

        #region Writing

        public Task Add(INode node, bool nodesAreTemp = false, bool isTicket = false)
        {
            if (node == null) return Task.CompletedTask;
            lock (sync)
            {
                Put(node, nodesAreTemp, isTicket);
                dirty = true;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores a server reply (root first). Nodes with an ID already stored replace the stored
        /// ones. When the reply carries the root's children, children of the root stored earlier
        /// that are not in the reply are dropped (with what is under them), so the store matches
        /// the server; tickets are never dropped this way. isBanner marks the nodes as banner
        /// content, which is never dropped as stale either. Saves the cache afterwards unless
        /// saveToCache is false (the next refresh tick saves it then).
        /// </summary>
        public async Task Add(IEnumerable<INode> nodesToAdd, bool nodesAreTemp = false, bool isTicket = false, bool isBanner = false, bool saveToCache = true)
        {
            if (nodesToAdd == null) return;
            var list = nodesToAdd.Where(n => n != null && !string.IsNullOrEmpty(n.ID)).ToList();
            if (list.Count == 0) return;

            lock (sync)
            {
                INode root = list[0];
                var incomingIDs = new HashSet<string>(list.Select(n => n.ID));
                if (!isTicket && !isBanner && list.Skip(1).Any(n => n.ParentID == root.ID))
                {
                    RemoveWithDescendants(nodes.Values
                        .Where(n => n.ParentID == root.ID && !incomingIDs.Contains(n.ID) && !n.IsVoucher && !bannerIDs.Contains(n.ID))
                        .Select(n => n.ID).ToList());
                }

                foreach (INode node in list)
                {
                    Put(node, nodesAreTemp, isTicket);
                    if (isBanner) bannerIDs.Add(node.ID);
                }
                dirty = true;
            }

            if (saveToCache) await SaveToCache().ConfigureAwait(false);
        }

        readonly HashSet<string> bannerIDs = new HashSet<string>();

        void Put(INode node, bool nodesAreTemp, bool isTicket)
        {
            INode existing;
            nodes.TryGetValue(node.ID, out existing);

            // A temporary copy never demotes a stored permanent node to temporary.
            node.IsTemp = nodesAreTemp && (existing == null || existing.IsTemp);
            if (isTicket) node.IsVoucher = true;
            else if (existing != null && existing.IsVoucher && !node.IsVoucher) node.IsVoucher = true;

            // A reply's root comes without its parent: the stored node keeps its place.
            if (existing != null && string.IsNullOrEmpty(node.ParentID) && !string.IsNullOrEmpty(existing.ParentID))
            {
                node.ParentID = existing.ParentID;
                node.AncestorIDs = existing.AncestorIDs;
            }

            if (node.TTL > 0 && string.IsNullOrWhiteSpace(node["CacheExpires"]))
                node.CacheExpires = DateTime.UtcNow.AddSeconds(node.TTL);

            nodes[node.ID] = node;
        }

        /// <summary>Replaces the stored node with the same ID (or adds it).</summary>
        public void Update(INode nodeToSave)
        {
            if (nodeToSave == null || string.IsNullOrEmpty(nodeToSave.ID)) return;
            lock (sync)
            {
                nodes[nodeToSave.ID] = nodeToSave;
                dirty = true;
            }
        }

        /// <summary>Moves the node under another parent, with the given ancestor IDs, and stores it.</summary>
        public void UpdateWithNewPosition(INode nodeToSave, string _parentID, List<string> _anc)
        {
            if (nodeToSave == null) return;
            nodeToSave.ParentID = _parentID;
            nodeToSave.AncestorIDs = _anc ?? new List<string>();
            Update(nodeToSave);
        }

        /// <summary>Removes the node and everything under it.</summary>
        public void Remove(string _nodeID)
        {
            if (string.IsNullOrEmpty(_nodeID)) return;
            lock (sync)
            {
                RemoveWithDescendants(new[] { _nodeID });
                dirty = true;
            }
        }

        public void DeleteNodeAndChildren(string ID)
        {
            Remove(ID);
        }

        /// <summary>Removes the nodes with the given IDs and everything below them. The caller holds sync.</summary>
        void RemoveWithDescendants(IList<string> ids)
        {
            foreach (string id in ids.Concat(NodesBelow(ids).Select(n => n.ID)).ToList())
            {
                nodes.Remove(id);
                bannerIDs.Remove(id);
            }
        }

        /// <summary>Removes every ticket and its parts.</summary>
        public void DeleteAllTickets()
        {
            lock (sync)
            {
                RemoveWithDescendants(nodes.Values.Where(n => n.IsVoucher).Select(n => n.ID).ToList());
                dirty = true;
            }
        }

        /// <summary>Removes the given tickets and their parts.</summary>
        public void DeleteVouchersAndChildren(IEnumerable<Node.Voucher> vouchers)
        {
            if (vouchers == null) return;
            lock (sync)
            {
                RemoveWithDescendants(vouchers.Where(v => v != null && !string.IsNullOrEmpty(v.ID)).Select(v => v.ID).ToList());
                dirty = true;
            }
        }

        /// <summary>
        /// Removes all nodes. With deleteTickets false the tickets (and their parts) are kept.
        /// The cache file is rewritten to match.
        /// </summary>
        public void DeleteAllNodes(bool deleteTickets)
        {
            lock (sync)
            {
                if (deleteTickets)
                {
                    nodes.Clear();
                    bannerIDs.Clear();
                }
                else
                {
                    var keep = new HashSet<string>(nodes.Values.Where(n => n.IsVoucher).Select(n => n.ID));
                    keep.UnionWith(NodesBelow(keep).Select(n => n.ID));
                    foreach (string id in nodes.Keys.Where(k => !keep.Contains(k)).ToList()) nodes.Remove(id);
                    bannerIDs.Clear();
                }
                dirty = true;
            }
            lock (lastRefreshAttempt) lastRefreshAttempt.Clear();
            Task.Run(() => SaveToCache());
        }

        /// <summary>
        /// Brings the stored tickets in line with the activations this device has made that the
        /// server has not confirmed yet (app.ActivatedTickets): each such ticket gets the expiry
        /// and activation time that were recorded, and the activation is sent to the server
        /// again. Confirmed ones ("OK") are dropped from the pending list.
        /// </summary>
        public void ExpireActivatedTickets(CoreApplication app)
        {
            if (app == null || app.ActivatedTickets == null) return;

            List<KeyValuePair<string, Dictionary<string, string>>> pending;
            lock (app.ActivatedTickets) pending = app.ActivatedTickets.ToList();

            foreach (var entry in pending)
            {
                INode ticket = NodeWithID(entry.Key);
                if (ticket != null && entry.Value != null)
                {
                    string todt, activateddt;
                    if (entry.Value.TryGetValue("todt", out todt) && !string.IsNullOrEmpty(todt)) ticket["Expiry"] = todt;
                    if (entry.Value.TryGetValue("activateddt", out activateddt) && !string.IsNullOrEmpty(activateddt)) ticket["Activated"] = activateddt;
                    Update(ticket);
                }

                string ticketID = entry.Key;
                NodeFactory.ActivateServerTicket(app, entry.Value, (replies) =>
                {
                    INode first = replies.FirstOrDefault();
                    if (first != null && first.Name == "OK")
                    {
                        lock (app.ActivatedTickets) app.ActivatedTickets.Remove(ticketID);
                        try { Settings.SerializeActivatedTickets(app, app.ActivatedTickets); } catch { }
                    }
                });
            }
        }

        #endregion
    }
}
