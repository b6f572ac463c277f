using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// Where the app goes when a node is tapped (StartNavigationIntent), and the server round
    /// trips behind navigation actions (GetNodeIDForNavAction / GetNodeForNavAction).
    ///
    /// A navigation action is a dictionary whose "InitType" says what to do:
    /// <list type="bullet">
    /// <item>"Root", "Query" with "Query": a node ID, "//@ID='id'", or a part URI
    /// ("part://A.B?x=1", also "internal://part.A.B"). Stored nodes that have not expired are used
    /// as they are ("Root" always asks the server; an empty Root query asks for the brand
    /// content); otherwise the server is asked for the node (GetNodesWithNode) or the part URI.</item>
    /// <item>"HandleControlClickEvent" with "ControlNodeID": the control's click
    /// (Workflows/HandleEventWithNode).</item>
    /// <item>"SubmitBucket" with "BucketID": the basket checkout (Workflows/HandleEvent);
    /// "RefreshCheckout" the same, and the current screen then shows the answer.</item>
    /// <item>"ServerLogin": the login form (GetAuthenticationForm).</item>
    /// <item>"SemiAutomatedTicketUnlock": the ticket unlock request (RequestVoucherUnlock).</item>
    /// <item>"BarcodePicker" / "PaymentCardPicker" with "TargetUri": posts the form values (the
    /// scanned code or card is in them) to the target; "AppLink" with "URL" and "ContextNodeID":
    /// a scanned app link (HandleScannedBarcode). These four open the answer themselves.</item>
    /// </list>
    /// "ProgressCaption" is shown while the server works, unless "HideProgress" is present. The
    /// answer (root first) is stored, then the callback gets its root. An error answer is shown
    /// as a dialog, a simple response as a toast, and neither reaches the callback; nor does a
    /// login answer (the app handles that).
    /// </summary>
    public static class NavigationProcessor
    {
        static readonly Regex IdQuery = new Regex(@"^\s*//@ID\s*=\s*['""](?<id>[^'""]*)['""]\s*$", RegexOptions.Compiled);

        static readonly HashSet<string> OpensAnswerItself = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SemiAutomatedTicketUnlock", "BarcodePicker", "PaymentCardPicker", "AppLink"
        };

        #region Navigation actions

        public static void GetNodeIDForNavAction(IDictionary<string, string> initValues, ICoreActivity activity, Action<string> OnCompletion)
        {
            Run(initValues, activity, root => OnCompletion?.Invoke(root.ID));
        }

        public static void GetNodeForNavAction(IDictionary<string, string> initValues, ICoreActivity activity, Action<INode> OnCompletion)
        {
            Run(initValues, activity, root => OnCompletion?.Invoke(root));
        }

        static string Value(IDictionary<string, string> values, string key)
        {
            string v;
            return values != null && values.TryGetValue(key, out v) && v != null ? v : string.Empty;
        }

        static void Run(IDictionary<string, string> initValues, ICoreActivity activity, Action<INode> onRoot)
        {
            var app = NodeFactory.AppOf(activity);
            string initType = Value(initValues, "InitType");
            bool showProgress = initValues == null || !initValues.ContainsKey("HideProgress");

            if (showProgress && activity != null)
            {
                string caption = Value(initValues, "ProgressCaption");
                if (string.IsNullOrEmpty(caption) && app?.Localisation != null) caption = app.Localisation.GetStringWithKey("PleaseWait");
                try { activity.ShowProgress(caption); } catch { }
            }

            Task.Run(() =>
            {
                List<INode> results = null;
                bool fromStore = false;
                try
                {
                    results = Execute(initType, initValues ?? new Dictionary<string, string>(), activity, app, out fromStore);
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

                if (showProgress && activity != null)
                {
                    try { activity.HideProgress(); } catch { }
                }

                if (results == null || results.Count == 0)
                {
                    Toast(activity, app?.Localisation?.GetStringWithKey("UnableToContactServer") ?? "Unable to contact server");
                    return;
                }

                INode root = results.First();
                if (root is Node.Internal.Error)
                {
                    ShowError(activity, app, root.Name);
                    return;
                }
                if (root is Node.Internal.SimpleResponse)
                {
                    Toast(activity, root.Name);
                    return;
                }
                // A question for the user: a dialog made of the answer (its text boxes and links).
                if (root is Node.Internal.SimpleRequest && activity is Base_ActionBarActivity asking)
                {
                    asking.ShowSimpleRequest(results);
                    return;
                }
                if (root is Node.Internal.User)
                {
                    return;
                }

                try
                {
                    // Logging out clears the store itself and stores the answer, then goes back to the root.
                    if (app != null && root.HasTag("ClientAction.Navigate.LogOutUser"))
                    {
                        app.HandleClientAction_Navigate_LogOutUser(activity, results);
                        return;
                    }
                    if (!fromStore && app?.NodeStore != null)
                    {
                        bool isTemp = !string.Equals(initType, "Root", StringComparison.OrdinalIgnoreCase);
                        app.NodeStore.Add(results, isTemp, false, false, true).GetAwaiter().GetResult();
                        ProcessImagesAndPrefetch(results, activity as Activity);
                    }

                    // The answer becomes the app's root (the root screen restarts on it when shown).
                    if (app != null && root.HasTag("ClientAction.Navigate.ReplaceRoot"))
                        app.HandleClientAction_ReplaceRoot(activity, results);

                    if (string.Equals(initType, "RefreshCheckout", StringComparison.OrdinalIgnoreCase))
                    {
                        var screen = activity as Base_ActionBarActivity;
                        if (screen != null)
                        {
                            screen.nodeRoot = root;
                            screen.listChildren = results.Where(n => n.ParentID == root.ID).OrderBy(n => n.SortOrder).ThenBy(n => n.Name).ToList();
                        }
                    }

                    if (OpensAnswerItself.Contains(initType))
                    {
                        // A lone link (a scanned web address) is followed as a tapped link is.
                        if (root is Node.Link && activity is Activity from)
                            from.RunOnUiThread(() => StartNavigationIntent(root, activity));
                        else
                            OpenBrowser(activity, root.ID);
                    }

                    onRoot(root);
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }
            });
        }

        static List<INode> Execute(string initType, IDictionary<string, string> values, ICoreActivity activity, CoreApplication app, out bool fromStore)
        {
            fromStore = false;
            object caller = NodeFactory.RequestCaller(activity);
            NodeStore store = app?.NodeStore;

            switch (initType)
            {
                case "Root":
                    {
                        string query = Value(values, "Query");
                        if (string.IsNullOrWhiteSpace(query))
                            return Communications.GetBrandContentNodes(caller, Application.Context.PackageName, app).ToList();
                        return Query(query, true, caller, store, out fromStore);
                    }

                case "Query":
                    return Query(Value(values, "Query"), false, caller, store, out fromStore);

                case "HandleControlClickEvent":
                    {
                        string controlID = Value(values, "ControlNodeID");
                        INode control = store?.NodeWithID(controlID) ?? NodeFactory.BareNode(controlID);
                        return (Communications.HandleControlClickEvent(caller, control) ?? Enumerable.Empty<INode>()).ToList();
                    }

                case "SubmitBucket":
                case "RefreshCheckout":
                case "BarcodePicker":
                case "PaymentCardPicker":
                    {
                        // The checkout's and a picker's payment answers carry client actions (the
                        // basket cleared or an item taken out of it, a message) as a click's answer
                        // does; a login answer and a request to log in have had them already.
                        var answer = (initType.EndsWith("Picker")
                            ? Communications.GetEndPointUrl(caller, NodeFactory.PartUriToPath(Value(values, "TargetUri")))
                            : Communications.SubmitBucket(caller, Value(values, "BucketID"))).ToList();
                        if (app != null && answer.Count > 0 && !(answer[0] is Node.Internal.User) && !(answer[0] is Node.Internal.AuthenticationRequiredError))
                            app.HandleClientActions(answer[0], false, false);
                        return answer;
                    }

                case "ServerLogin":
                    return Communications.ServerLogin(caller, "Galnora/ClientSupport/GetAuthenticationForm?AppBrand=" + Application.Context.PackageName).ToList();

                case "SemiAutomatedTicketUnlock":
                    return Communications.RequestVoucherUnlock(caller).ToList();

                case "AppLink":
                    {
                        INode context = store?.NodeWithID(Value(values, "ContextNodeID"));
                        string contextXml = context != null ? context.ToXml() : string.Empty;
                        return Communications.SubmitAppLinkString(caller, Value(values, "URL"), contextXml).ToList();
                    }

                default:
                    Utilities.ConsoleLog("NavigationProcessor: unknown InitType " + initType);
                    return null;
            }
        }

        /// <summary>
        /// A node ID, "//@ID='id'" or a part URI: see the class summary.
        /// </summary>
        static List<INode> Query(string query, bool forceServer, object caller, NodeStore store, out bool fromStore)
        {
            fromStore = false;
            if (string.IsNullOrWhiteSpace(query)) return null;
            string q = query.Trim();

            if (q.StartsWith("internal://part", StringComparison.OrdinalIgnoreCase))
                q = "part://" + q.Substring("internal://part".Length).TrimStart('.', '/');

            if (q.StartsWith("part://", StringComparison.OrdinalIgnoreCase))
                return Communications.GetEndPointUrl(caller, NodeFactory.PartUriToPath(q)).ToList();

            var match = IdQuery.Match(q);
            string id = match.Success ? match.Groups["id"].Value : q;

            INode stored = store?.NodeWithID(id);
            if (!forceServer && IsFreshInStore(store, stored))
            {
                fromStore = true;
                return new List<INode> { stored }.Concat(store.Children(id)).ToList();
            }

            var results = Communications.QueryWithNode(caller, stored ?? NodeFactory.BareNode(id)).ToList();
            if (results.Count == 0 && stored != null)
            {
                // Offline: what the store has is better than nothing.
                fromStore = true;
                return new List<INode> { stored }.Concat(store.Children(id)).ToList();
            }
            return results;
        }

        /// <summary>
        /// A stored node that has not expired and has its content with it (children, or it is a
        /// voucher) is shown without asking the server.
        /// </summary>
        static bool IsFreshInStore(NodeStore store, INode stored)
        {
            return stored != null && !store.IsExpired(stored) && (store.HasChildren(stored.ID) || stored is Node.Voucher);
        }

        #endregion

        #region Opening screens

        /// <summary>
        /// Opens what a tapped node leads to: the payment, sign-in, barcode, card and image
        /// pickers for those controls; for a link (or an image's LinkUri, or a control's TargetUri)
        /// the place its URI names (see NavigateToUri); a map listing; otherwise the node's own
        /// screen, asking the server for its content first when the store lacks it.
        /// </summary>
        public static void StartNavigationIntent(INode node, ICoreActivity activity)
        {
            if (node == null) return;
            var act = activity as Activity;
            var app = NodeFactory.AppOf(activity);
            try
            {
                switch (node)
                {
                    case Node.FormControls.VZeroPicker picker:
                        StartPicker(act, typeof(VZeroPickerActivity), "NodeVZeroPickerID", picker.ID);
                        return;

                    case Node.FormControls.AndroidPayPicker picker:
                        StartPicker(act, IsCreditcall(picker.Provider) ? typeof(AndroidPay_CreditcallPickerActivity) : typeof(AndroidPay_BraintreePickerActivity),
                                    "NodeAndroidPayPickerID", picker.ID);
                        return;

                    case Node.FormControls.PayWithGooglePicker picker:
                        StartPicker(act, IsCreditcall(picker.Provider) ? typeof(GooglePay_CreditcallPickerActivity) : typeof(GooglePay_BraintreePickerActivity),
                                    "NodePayWithGooglePickerID", picker.ID);
                        return;

                    case Node.FormControls.SocialLoginPicker picker:
                        StartPicker(act, typeof(GoogleSignInActivity), "NodeSocialLoginPickerID", picker.ID);
                        return;

                    case Node.FormControls.AdyenPicker picker:
                        StartPicker(act, typeof(AdyenPickerActivity), "NodeAdyenPickerID", picker.ID);
                        return;

                    case Node.FormControls.BarcodePicker picker:
                        OpenBarcodeScanner(act, app, picker);
                        return;

                    case Node.FormControls.PaymentCardPicker picker:
                        OpenCardScanner(act, picker);
                        return;

                    case Node.FormControls.ImagePicker picker:
                        {
                            var intent = new Intent();
                            intent.SetClass(act, typeof(ImagePickerActivity));
                            intent.PutExtra("ImagePickerID", picker.ID);
                            intent.PutExtra("LaunchMode", "server");
                            act.StartActivity(intent);
                            return;
                        }

                    case Node.Link link:
                        NavigateToUri(link.Uri, node, activity);
                        return;

                    case Node.Media.Image image when !string.IsNullOrEmpty(image.LinkUri):
                        NavigateToUri(image.LinkUri, node, activity);
                        return;

                    case Node.Container.MapListingNavigator listing:
                        {
                            var intent = new Intent();
                            intent.SetClass(act, typeof(CycleHireActivity));
                            intent.PutExtra("NodeID", listing.ID);
                            intent.PutExtra("IsRoot", false);
                            act.StartActivity(intent);
                            return;
                        }
                }

                string targetUri = node["TargetUri"];
                if (!string.IsNullOrEmpty(targetUri))
                {
                    NavigateToUri(targetUri, node, activity);
                    return;
                }

                if (!string.IsNullOrEmpty(node.AliasUri))
                {
                    QueryAndOpen(activity, node.AliasUri);
                    return;
                }

                OpenNode(activity, node.ID);
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
                Toast(activity, app?.Localisation?.GetStringWithKey("VoucherNavigationControlError") ?? ex.Message);
            }
        }

        static bool IsCreditcall(string provider)
        {
            return !string.IsNullOrEmpty(provider) && provider.StartsWith("creditcall", StringComparison.OrdinalIgnoreCase);
        }

        static void StartPicker(Activity act, Type activityType, string extraName, string nodeID)
        {
            var intent = new Intent();
            intent.SetClass(act, activityType);
            intent.PutExtra(extraName, nodeID);
            act.StartActivity(intent);
        }

        static void OpenBarcodeScanner(Activity act, CoreApplication app, Node.FormControls.BarcodePicker picker)
        {
            if (app != null) app.nodeBarcodePickerToOpen = null;
            var intent = new Intent();
            intent.SetClass(act, typeof(BarcodeScanActivity));
            intent.AddFlags(ActivityFlags.NoHistory);
            intent.PutExtra("ContextNodeID", picker.ID);
            intent.PutExtra("TargetUri", picker.TargetUri);
            intent.PutExtra("Formats", picker.Formats);
            var screen = act as Base_ActionBarActivity;
            if (screen?.nodeRoot != null) intent.PutExtra("LaunchActivityNodeID", screen.nodeRoot.ID);
            if (!string.IsNullOrEmpty(picker.Subtitle)) intent.PutExtra("ScanInstructionMessage", picker.Subtitle);
            act.StartActivity(intent);
        }

        /// <summary>Request code of the card scan; its result comes back to Base_ActionBarActivity.</summary>
        const int RequestCardScan = 0x2C1;

        static void OpenCardScanner(Activity act, Node.FormControls.PaymentCardPicker picker)
        {
            var screen = act as Base_ActionBarActivity;
            if (screen != null)
            {
                screen.PaymentCardPickerID = picker.ID;
                screen.PaymentCardPickerTargetUri = picker.TargetUri;
            }
            var intent = new Intent(act, typeof(Card.IO.CardIOActivity));
            act.StartActivityForResult(intent, RequestCardScan);
        }

        /// <summary>
        /// Goes where a URI points:
        /// "part://..." (and "internal://part...") - asks the server and opens the answer;
        /// "internal://back", "internal://home", "internal://refresh", "internal://languages",
        /// "internal://null" - back, back to the root, refresh, the language picker, nothing;
        /// "internal://tickets[/active|/available|/expired][?purchased=true]" (or "wallet") - the
        /// ticket wallet on that tab; "internal://newsfeed[/category]" - the news feed;
        /// "internal://scan" - the barcode scanner; "internal://map/ID" - the map of a node;
        /// "internal://node/ID" - that node's screen;
        /// "http(s)://..." - the web view (with the node's "LinkJSRules" tag), or the device's
        /// browser when the node's "Link.OpenExternally" tag is "1";
        /// any other scheme (tel:, mailto:, geo:, ...) - the device's handler for it;
        /// empty - the node's own screen.
        /// </summary>
        public static void NavigateToUri(string uri, INode node, ICoreActivity activity)
        {
            var act = activity as Activity;
            var app = NodeFactory.AppOf(activity);
            string u = (uri ?? string.Empty).Trim();

            if (u.Length == 0)
            {
                if (node != null) OpenNode(activity, node.ID);
                return;
            }

            if (u.StartsWith("part://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("internal://part", StringComparison.OrdinalIgnoreCase))
            {
                QueryAndOpen(activity, u);
                return;
            }

            if (u.StartsWith("internal://", StringComparison.OrdinalIgnoreCase))
            {
                string rest = u.Substring("internal://".Length);
                string query = string.Empty;
                int qm = rest.IndexOf('?');
                if (qm >= 0) { query = rest.Substring(qm + 1); rest = rest.Substring(0, qm); }
                string[] parts = rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string head = parts.Length > 0 ? parts[0].ToLowerInvariant() : string.Empty;
                string arg = parts.Length > 1 ? parts[1] : string.Empty;

                switch (head)
                {
                    case "null":
                    case "":
                        return;
                    case "back":
                        act?.Finish();
                        return;
                    case "home":
                        if (app != null) app.ReturnToRoot = true;
                        act?.Finish();
                        return;
                    case "refresh":
                        activity?.RefreshView();
                        return;
                    case "languages":
                        (act as Base_ActionBarActivity)?.ShowLanguagePicker();
                        return;
                    case "tickets":
                    case "wallet":
                        {
                            var intent = new Intent();
                            intent.SetClass(act, typeof(TicketWalletActivity));
                            if (!string.IsNullOrEmpty(arg)) intent.PutExtra("DefaultTab", arg.ToLowerInvariant());
                            if (query.IndexOf("purchased=true", StringComparison.OrdinalIgnoreCase) >= 0) intent.PutExtra("TicketsJustPurchased", "true");
                            intent.PutExtra("CheckForNewTickets", "true");
                            act.StartActivity(intent);
                            return;
                        }
                    case "newsfeed":
                        {
                            var intent = new Intent();
                            intent.SetClass(act, typeof(AppboyNewsFeedActivity));
                            // The feed looks for category words (news, announcements, ...) and "modal" in
                            // this: what follows "newsfeed", which would itself read as "news".
                            intent.PutExtra("NewsFeedUri", arg + (query.Length > 0 ? "?" + query : string.Empty));
                            act.StartActivity(intent);
                            return;
                        }
                    case "scan":
                        {
                            var intent = new Intent();
                            intent.SetClass(act, typeof(BarcodeScanActivity));
                            intent.AddFlags(ActivityFlags.NoHistory);
                            var screen = act as Base_ActionBarActivity;
                            if (screen?.nodeRoot != null) intent.PutExtra("LaunchActivityNodeID", screen.nodeRoot.ID);
                            act.StartActivity(intent);
                            return;
                        }
                    case "map":
                        {
                            var intent = new Intent();
                            intent.SetClass(act, typeof(MapActivity_Clustering));
                            intent.PutExtra("nodeID", string.IsNullOrEmpty(arg) ? node?.ID : arg);
                            act.StartActivity(intent);
                            return;
                        }
                    case "node":
                        OpenNode(activity, arg);
                        return;
                    default:
                        Utilities.ConsoleLog("NavigationProcessor: unhandled link " + u);
                        return;
                }
            }

            if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                bool external = node != null && node.TagValueIsTrue("Link.OpenExternally");
                if (external)
                {
                    act.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(u)));
                    return;
                }
                var intent = new Intent();
                intent.SetClass(act, typeof(WebViewActivity));
                intent.PutExtra("Uri", u);
                string rules = node?.GetTag("LinkJSRules") ?? node?.GetTag("Link.JSRules");
                if (!string.IsNullOrEmpty(rules)) intent.PutExtra("LinkJSRules", rules);
                act.StartActivity(intent);
                return;
            }

            try
            {
                act.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(u)));
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("No handler for " + u + ": " + ex.Message);
                Toast(activity, app?.Localisation?.GetStringWithKey("AnErrorOccurred") ?? ex.Message);
            }
        }

        static void QueryAndOpen(ICoreActivity activity, string query)
        {
            var values = new Dictionary<string, string> { { "InitType", "Query" }, { "Query", query } };
            GetNodeIDForNavAction(values, activity, id => OpenBrowser(activity, id));
        }

        /// <summary>
        /// Opens a node's screen, after asking the server for its content when the store has no
        /// children for it or it has expired.
        /// </summary>
        public static void OpenNode(ICoreActivity activity, string nodeID)
        {
            if (string.IsNullOrEmpty(nodeID)) return;
            var app = NodeFactory.AppOf(activity);
            NodeStore store = app?.NodeStore;
            if (IsFreshInStore(store, store?.NodeWithID(nodeID)))
            {
                OpenBrowser(activity, nodeID);
                return;
            }
            QueryAndOpen(activity, "//@ID='" + nodeID + "'");
        }

        /// <summary>Opens ABS_Browser_Activity on the node (on the UI thread).</summary>
        static void OpenBrowser(ICoreActivity activity, string nodeID)
        {
            if (string.IsNullOrEmpty(nodeID)) return;
            var act = activity as Activity;
            // Without an activity the app starts the screen, in a task of its own.
            Context context = (Context)act ?? NodeFactory.AppOf(activity);
            if (context == null) return;
            Action start = () =>
            {
                var intent = new Intent();
                intent.SetClass(context, typeof(ABS_Browser_Activity));
                intent.PutExtra("NodeID", nodeID);
                if (act == null) intent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            };
            if (act != null) act.RunOnUiThread(start);
            else start();
        }

        #endregion

        #region Images

        /// <summary>
        /// Queues the images the nodes show for download (ImagePrefetchService) so that they are
        /// on disk by the time their views ask for them.
        /// </summary>
        public static void ProcessImagesAndPrefetch(IEnumerable<INode> nodes, Activity activity)
        {
            try
            {
                int added = BrowserViewHelper.AddUriToAppImagePrefetchUriHashSet(nodes, activity);
                if (added > 0)
                {
                    Context context = (Context)activity ?? Application.Context;
                    context.StartService(new Intent(context, typeof(ImagePrefetchService)));
                }
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
            }
        }

        #endregion

        #region Helpers

        static void Toast(ICoreActivity activity, string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            var act = (activity as Activity) ?? NodeFactory.AppOf(activity)?.CurrentActivity;
            if (act == null) return;
            act.RunOnUiThread(() => Android.Widget.Toast.MakeText(act, message, ToastLength.Long).Show());
        }

        static void ShowError(ICoreActivity activity, CoreApplication app, string message)
        {
            string title = app?.Localisation?.GetStringWithKey("Sorry") ?? "Sorry";
            var act = activity as Activity;
            if (activity != null && act != null)
            {
                act.RunOnUiThread(() =>
                {
                    try { activity.ShowDialog(title, message, false); }
                    catch { }
                });
            }
            Toast(activity, message);
        }

        #endregion
    }
}
