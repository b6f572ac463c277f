using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core
{
    /// <summary>
    /// Turns the server's JSON into nodes, and fetches nodes from the server for callers that want
    /// them handed to a callback.
    ///
    /// Wire format: a reply is a JSON array of flat node objects, root first. Each object holds the
    /// node's fields under their property names (ID, Type, Name, ParentID, AncestorIDArray, Tags,
    /// ...). Type is "Node" or "Node." followed by the path of a class nested in Core.Node, e.g.
    /// "Node.Group", "Node.FormControls.Button", "Node.Voucher.FlashPass".
    /// </summary>
    public static class NodeFactory
    {
        /// <summary>Ticket download: the tickets changed since "since" ("u" format, UTC).</summary>
        const string cstrGetTickets = "Galnora/ClientSupport/GetTickets";
        /// <summary>Tells the server a ticket was activated (ticketid, todt, activateddt, ...).</summary>
        const string cstrActivateTicket = "Galnora/ClientSupport/ActivateTicket";
        /// <summary>Tells the server a ticket got a timeout (ticketid, todt, atdt).</summary>
        const string cstrSetTicketTimeout = "Galnora/ClientSupport/SetTicketTimeout";

        static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Reads a server reply into nodes, in reply order (root first). A single object gives one
        /// node. A node object carrying a "Children" array has those children read as well
        /// (placed after it, with ParentID set when absent) and set as its Children. A blank or
        /// unreadable reply gives an empty list. The result is a list, so repeated First() calls
        /// return the same node instance.
        /// </summary>
        public static IEnumerable<INode> FromJson(string json)
        {
            var result = new List<INode>();
            if (string.IsNullOrWhiteSpace(json)) return result;

            JToken token;
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    token = JToken.ReadFrom(reader);
                }
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("NodeFactory.FromJson: reply is not JSON (" + ex.Message + ")");
                return result;
            }

            if (token is JArray array)
            {
                foreach (var item in array)
                {
                    if (item is JObject obj) AddWithChildren(obj, null, result);
                }
            }
            else if (token is JObject single)
            {
                AddWithChildren(single, null, result);
            }

            return result;
        }

        static INode AddWithChildren(JObject obj, string parentID, List<INode> output)
        {
            JArray children = null;
            if (obj["Children"] is JArray arr)
            {
                children = arr;
                obj.Remove("Children");
            }

            if (parentID != null && string.IsNullOrEmpty((string)obj["ParentID"]))
                obj["ParentID"] = parentID;

            INode node = GetNode(obj);
            output.Add(node);

            if (children != null)
            {
                var childNodes = new List<INode>();
                foreach (var child in children)
                {
                    if (child is JObject childObj)
                        childNodes.Add(AddWithChildren(childObj, node.ID, output));
                }
                node.Children = childNodes;
            }
            return node;
        }

        /// <summary>
        /// Creates the node class the object's Type names ("Node.A.B" is Core.Node+A+B) and
        /// initialises it with the object itself (not a copy). Any Type that names no such class
        /// gives a plain Node.
        /// </summary>
        public static INode GetNode(JObject obj)
        {
            if (obj == null) obj = new JObject();

            string type = null;
            try { type = (string)obj["Type"]; } catch { }

            Type nodeType = ResolveType(type);
            Node node = (Node)Activator.CreateInstance(nodeType);
            node.Initialize(obj);
            return node;
        }

        static Type ResolveType(string type)
        {
            if (string.IsNullOrWhiteSpace(type)) return typeof(Node);
            return typeCache.GetOrAdd(type.Trim(), t =>
            {
                if (t == "Node") return typeof(Node);
                if (!t.StartsWith("Node.", StringComparison.Ordinal)) return typeof(Node);

                string clrName = typeof(Node).FullName + "+" + t.Substring(5).Replace('.', '+');
                Type found = typeof(Node).Assembly.GetType(clrName, false);
                if (found == null || !typeof(Node).IsAssignableFrom(found) || found.IsAbstract
                    || found.GetConstructor(Type.EmptyTypes) == null)
                    return typeof(Node);
                return found;
            });
        }

        #region Server requests

        /// <summary>
        /// "part://A.B.C?q=1" becomes the server path "A/B/C?q=1". Any other text is taken as a
        /// path already.
        /// </summary>
        public static string PartUriToPath(string partUri)
        {
            if (string.IsNullOrEmpty(partUri)) return string.Empty;
            string uri = partUri.Trim();
            if (!uri.StartsWith("part://", StringComparison.OrdinalIgnoreCase)) return uri.TrimStart('/');

            string rest = uri.Substring(7);
            string query = string.Empty;
            int q = rest.IndexOf('?');
            if (q >= 0)
            {
                query = rest.Substring(q);
                rest = rest.Substring(0, q);
            }
            return rest.Replace('.', '/') + query;
        }

        /// <summary>The app of an activity; for anything else (or nothing), the running app.</summary>
        internal static CoreApplication AppOf(object activity)
        {
            return ((activity as Android.App.Activity)?.Application as CoreApplication) ?? (Android.App.Application.Context as CoreApplication);
        }

        /// <summary>A plain node with only an ID: a query for that node's content.</summary>
        internal static INode BareNode(string id)
        {
            var node = new Node();
            node.Initialize();
            node.ID = id ?? string.Empty;
            node.Type = "Node";
            return node;
        }

        /// <summary>
        /// The object that goes to Communications as the request's Caller. The Caller decides
        /// which app's headers, form values and buckets travel with the request, so a caller that
        /// Communications cannot map to the app (a fragment, a nested activity type, a plain
        /// context) is replaced by its activity or by the app itself.
        /// </summary>
        internal static object RequestCaller(object caller)
        {
            var app = Android.App.Application.Context as CoreApplication;
            if (caller == null) return app;
            try
            {
                if (Communications.GetAppInstanceFromCaller(caller) != null) return caller;
            }
            catch { }

            if (caller is Android.Support.V4.App.Fragment fragment && fragment.Activity != null)
            {
                try
                {
                    if (Communications.GetAppInstanceFromCaller(fragment.Activity) != null) return fragment.Activity;
                }
                catch { }
            }
            return app;
        }

        /// <summary>
        /// Fetches the nodes a part URI names ("part://Clients.Shop.Basket?x=1") and hands them,
        /// root first, to OnSuccess on a worker thread, once the root's client actions are carried
        /// out (as a click's answer's are: a payment's order empties the basket). Transport
        /// failures, and exceptions thrown by OnSuccess, go to OnFailure.
        /// </summary>
        public static void FetchNodesWithPartUri(object Caller, string PartUri, Func<IEnumerable<INode>, Task> OnSuccess, Action<Exception> OnFailure)
        {
            string path = PartUriToPath(PartUri);
            Communications.PerformRequestAsync(RequestCaller(Caller), path, new Dictionary<string, string>(),
                (str) =>
                {
                    try
                    {
                        IEnumerable<INode> nodes = FromJson(str);
                        if (nodes.Any()) AppOf(Caller)?.HandleClientActions(nodes.First(), false, false);
                        if (OnSuccess != null)
                        {
                            Task task = OnSuccess(nodes);
                            if (task != null) task.GetAwaiter().GetResult();
                        }
                    }
                    catch (Exception ex)
                    {
                        Utilities.ConsoleLog(ex);
                        OnFailure?.Invoke(ex);
                    }
                },
                (ex) =>
                {
                    OnFailure?.Invoke(ex);
                });
        }

        /// <summary>
        /// Asks the server for the nodes that go with a node (its content: the node first, then
        /// its children) and hands them to OnSuccess on a worker thread. No reply, or an error
        /// node, goes to OnFailure.
        /// </summary>
        public static void FetchWithNode(object Caller, INode node, Action<IEnumerable<INode>> OnSuccess, Action<Exception> OnFailure)
        {
            Task.Run(() =>
            {
                try
                {
                    if (node == null) throw new ArgumentNullException(nameof(node));
                    var nodes = Communications.QueryWithNode(RequestCaller(Caller), node).ToList();
                    if (nodes.Count == 0)
                        throw new Exception("Unable to connect to server");
                    if (nodes.First() is Node.Internal.Error)
                        throw new Exception(nodes.First().Name);
                    OnSuccess?.Invoke(nodes);
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                    OnFailure?.Invoke(ex);
                }
            });
        }

        /// <summary>
        /// Downloads the user's tickets and stores them as tickets. The reply is a root node
        /// (which carries any client actions) followed by the tickets (Node.Voucher...) and their
        /// parts. Only tickets changed since the last download are asked for, unless
        /// forceUpdate is set. Activations made on this device that the server has not confirmed
        /// yet (app.ActivatedTickets) are kept over the server's copy. OnComplete runs on a worker
        /// thread after the store is saved; failures go to OnFailure.
        /// </summary>
        public static void FetchAndStoreVouchers(object Caller, NodeStore nodeStore, Action OnComplete, bool forceUpdate = false, Action<Exception> OnFailure = null)
        {
            var app = Android.App.Application.Context as CoreApplication;
            if (nodeStore == null && app != null) nodeStore = app.NodeStore;

            var parameters = new Dictionary<string, string>();
            DateTime since = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (!forceUpdate && app != null && app.ClientActions.LastTicketDownloadTimeStamp > since)
                since = app.ClientActions.LastTicketDownloadTimeStamp;
            parameters["since"] = since.ToString("u");
            DateTime requestedAt = DateTime.UtcNow;

            Communications.PerformRequestAsync(RequestCaller(Caller), cstrGetTickets, parameters,
                (str) =>
                {
                    try
                    {
                        var nodes = FromJson(str).ToList();
                        if (nodes.Count == 0) throw new Exception("Unable to connect to server");
                        if (nodes.First() is Node.Internal.Error) throw new Exception(nodes.First().Name);

                        INode root = nodes.First();
                        // The tickets and their parts are everything after the root; a reply that is
                        // only tickets (the first node already a ticket) keeps them all.
                        List<INode> ticketNodes = root is Node.Voucher ? nodes : nodes.Skip(1).ToList();

                        if (app != null) KeepUnconfirmedActivations(app, nodeStore, ticketNodes);

                        nodeStore.Add(ticketNodes, false, true, false, false).GetAwaiter().GetResult();
                        nodeStore.SaveToCache().GetAwaiter().GetResult();

                        if (app != null)
                            app.ClientActions.LastTicketDownloadTimeStamp = requestedAt;

                        OnComplete?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Utilities.ConsoleLog(ex);
                        OnFailure?.Invoke(ex);
                    }
                },
                (ex) =>
                {
                    OnFailure?.Invoke(ex);
                });
        }

        static void KeepUnconfirmedActivations(CoreApplication app, NodeStore nodeStore, List<INode> incoming)
        {
            if (app.ActivatedTickets == null || app.ActivatedTickets.Count == 0) return;
            foreach (INode node in incoming)
            {
                Dictionary<string, string> pending;
                if (!app.ActivatedTickets.TryGetValue(node.ID, out pending) || pending == null) continue;

                string todt, activateddt;
                if (pending.TryGetValue("todt", out todt) && !string.IsNullOrEmpty(todt)) node["Expiry"] = todt;
                if (pending.TryGetValue("activateddt", out activateddt) && !string.IsNullOrEmpty(activateddt)) node["Activated"] = activateddt;

                INode local = nodeStore?.NodeWithID(node.ID);
                if (local != null && local.HasTag("Ticket.ExpiryReason") && node.HasTags())
                    node.SetTag("Ticket.ExpiryReason", local.GetTag("Ticket.ExpiryReason"));
            }
        }

        /// <summary>
        /// Tells the server a ticket was activated on this device. OnCompletion gets the reply
        /// nodes (the first one named "OK" on success) on a worker thread; with no reply it is not
        /// called, so the activation stays pending.
        /// </summary>
        public static void ActivateServerTicket(object Caller, Dictionary<string, string> ActivatedTicketParams, Action<IEnumerable<INode>> OnCompletion)
        {
            PostTicketUpdate(Caller, cstrActivateTicket, ActivatedTicketParams, OnCompletion);
        }

        /// <summary>
        /// Tells the server a ticket got a timeout; same reply handling as ActivateServerTicket.
        /// </summary>
        public static void FlagSetTicketTimeout(object Caller, Dictionary<string, string> TicketTimeoutParams, Action<IEnumerable<INode>> OnCompletion)
        {
            PostTicketUpdate(Caller, cstrSetTicketTimeout, TicketTimeoutParams, OnCompletion);
        }

        static void PostTicketUpdate(object Caller, string url, Dictionary<string, string> values, Action<IEnumerable<INode>> OnCompletion)
        {
            // A copy is sent: PerformRequest adds its own keys to the dictionary it is given, and the
            // caller keeps its dictionary to retry later.
            var parameters = values == null ? new Dictionary<string, string>() : new Dictionary<string, string>(values);
            Communications.PerformRequestAsync(RequestCaller(Caller), url, parameters,
                (str) =>
                {
                    var nodes = FromJson(str).ToList();
                    if (nodes.Count > 0) OnCompletion?.Invoke(nodes);
                },
                (ex) =>
                {
                    Utilities.ConsoleLog("Ticket update not sent: " + ex.Message);
                });
        }

        #endregion
    }
}
