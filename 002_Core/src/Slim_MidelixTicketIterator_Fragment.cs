using System;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Content;
using Android.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;

namespace Core
{
    public class Slim_MidelixTicketIterator_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;

        private LinearLayout layoutTextHolder;
        private ImageView leftIcon;
        private ImageView rightIcon;
        private TextView txtView1;
        private TextView txtView2;
        private TextView txtView3;
        private TextView txtView4;
        private BrowserViewHelper.CellStyle cellStyles;

        /// <summary>
        /// layoutRoot is the inflated Slim_MidelixTicketIterator layout; layoutHeader and
        /// layoutInner are found inside it, so it must be inflated before SetUpBaseLayout runs.
        /// </summary>
        public RelativeLayout layoutRoot;
        public RelativeLayout layoutHeader;
        public RelativeLayout layoutInner;

        /// <summary>
        /// Width of the parent row as passed to newInstance; the cell padding and the right image
        /// width are both derived from it.
        /// </summary>
        public float rowWidth;
        /// <summary>
        /// Share of the row this cell takes, parsed from a Style.Cell.Width value such as "50%"; it
        /// stays 100 when the tag is absent.
        /// </summary>
        public int nodePercentageWidth;

        /// <summary>
        /// Horizontal margin and padding for the inner layout, handed to BaseLayoutObject both in
        /// its constructor and in SetUpBaseLayoutObject; both start at 0.
        /// </summary>
        public int fragInnerHorizMargin = 0;
        public int fragInnerHorizPadding = 0;
        public int fragIntWidthPx;
        public SlimFragmentViewHelper.BaseLayoutObject baseLayoutObject;

        /// <summary>
        /// When disableOnClick is true, the first Submit that sends a request sets
        /// buttonIsDisabled, and Submit sends nothing further while it stays set.
        /// </summary>
        bool disableOnClick = false;
        bool buttonIsDisabled = false;
        /// <summary>
        /// Confirmation and slow-request texts are copied from tags once, in SetVariablesFromTags;
        /// an empty message means no dialog and no progress message.
        /// </summary>
        string strConfirmationTitle = string.Empty;
        string strConfirmationMessage = string.Empty;
        string strSlowRequestMessage = string.Empty;
        AlertDialog.Builder dialog;
        bool isBucketRemovableItem = false;
        /// <summary>
        /// One-shot timer for the slow-request message in Submit; it stops itself after firing and
        /// is also stopped when the reply arrives.
        /// </summary>
        public Timer timerSlowRequestMessage;
        /// <summary>
        /// Repeating timer created by AddUpdateTimer from the RefreshInterval tag; OnDestroyView
        /// stops and disposes it.
        /// </summary>
        public Timer timerInternalUpdate;

        /// <summary>
        /// True when the collapse tags make this row a collapse trigger; SetUpInteractions reads it
        /// for leaf nodes only.
        /// </summary>
        bool isCollapseTrigger = false;

        /// <summary>
        /// Bucket ID that btnRemoveBasketItem_Click uses to find the bucket this node is removed
        /// from.
        /// </summary>
        string bucketRemovableItemBucketID = string.Empty;

        /// <summary>
        /// Builds the fragment and stores the node, tag name and parent row width in fields, which
        /// OnCreateView reads later.
        /// </summary>
        public static Slim_MidelixTicketIterator_Fragment newInstance(INode _node, string _tagName, float parentRowWidth)
        {
            var frag = new Slim_MidelixTicketIterator_Fragment();
            frag.node = _node;
            frag.tagName = _tagName;
            frag.rowWidth = parentRowWidth;

            frag.nodePercentageWidth = 100;
            if (_node.Tags != null && _node.Tags.ContainsKey("Style.Cell.Width"))
            {                
                var strWidth = _node.Tags["Style.Cell.Width"];
                // The last character is cut before parsing, so "50%" gives 50. On a failed parse
                // TryParse writes 0 into nodePercentageWidth, replacing the 100.
                if (int.TryParse(strWidth.Remove(strWidth.Length - 1), out frag.nodePercentageWidth))
                { }
            }

            return frag;
        }

        /// <summary>
        /// Keeps the host as an ABS_Browser_Activity for the rest of the fragment; the cast throws
        /// if the host is any other activity type.
        /// </summary>
        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = ((ABS_Browser_Activity)_activity);
        }

        /// <summary>
        /// Nothing is built when node is null, and the method then returns fragmentView as it
        /// already stands.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            // v8.5
            this.app = (CoreApplication)((Activity)activity).Application;

            RestoreStateFromBundle(bundle, app);

            //v8.5
            if (node != null)
            {
                var childNodes = app.NodeStore.Children(node.ID).ToList();

                try
                {
                    // When Node.HasJavascript is "1", node is replaced by the result of evaluating
                    // its script against its parent and the activity's pending add count. Any
                    // exception is swallowed, leaving the unevaluated node and
                    // hasEvaluatedJavascript unchanged; that flag matters later in SetUpBaseLayout
                    // and UpdateContent.
                    if (node.Tags != null && node.Tags.ContainsKey("Node.HasJavascript") && node.Tags["Node.HasJavascript"] == "1")
                    {
                        var parentNode = app.NodeStore.NodeWithID(node.ParentID);
                        this.node = Utilities.EvaluateNodeJavascript(app, node, parentNode, activity.orderableToAddCount);
                        hasEvaluatedJavascript = true;
                    }
                }
                catch { }

                // layoutRoot has to exist before SetUpBaseLayout, which looks up the header and
                // inner layouts inside it. Passing false for attachToRoot means the container only
                // supplies layout parameters.
                layoutRoot = (RelativeLayout)inflater.Inflate(Resource.Layout.Slim_MidelixTicketIterator, container, false);

                //rest of variables (in order of xml fields)
                var strHeaderBackgroundColor = node.Tags["Style.Header.BackgroundColor"];
                var strHeaderForegroundColor = node.Tags["Style.Header.ForegroundColor"];
                var strHeaderName = node.Tags["Style.Header.Name"];
                var strHeaderSubtitle = node.Tags["Style.Header.Subtitle"];
                var strCountdownName = node.Tags["Style.Countdown.Name"];
                var strCountdownSubtitle = node.Tags["Style.Countdown.Subtitle"];
                var strImageUri = node.Tags["Style.Image.Uri"];
                var strImageX = node.Tags["Style.Image.X"];
                var strImageY = node.Tags["Style.Image.Y"];

                //base layout that will contain all the row geometry and background color
                this.fragmentView = SetUpBaseLayout(inflater, container, bundle);

                //in this method we will create local variables (same as android) that is from the Tags and represents the styling of the viewq
                SetVariablesFromTags();

                // Order matters here: SetVariablesFromTags fills strStyleLeftIcon and
                // isCollapseTrigger, SetUpCustomView uses the first and finds rightIcon, and
                // SetUpInteractions then reads isCollapseTrigger and may hide rightIcon,
                // overriding the visibility SetUpCustomView chose.
                SetUpCustomView();

                SetUpInteractions();

                CheckPinning();

                //you can find this function in FragmentViewTag.cs
                var fragTag = new FragmentViewTag(node, tagName);

                //tell the fragment layout (the row) the following data
                this.fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragTag);
            }

            return fragmentView;
        }

        /// <summary>
        /// Attaches at most one click handler, chosen by node type; a leaf Node that is not a
        /// collapse trigger gets none.
        /// </summary>
        void SetUpInteractions()
        {
            // A plain leaf Node never navigates: it either passes its collapse set to
            // AddCollapseTrigger or does nothing, and its right image is hidden at creation.
            if (node.Type == "Node" && node.TreeMode.ToLower() == "leaf")
            {
                if (isCollapseTrigger)
                {
                    fragmentView.Click += btnCollapse_Click;
                }
                rightIcon.Visibility = ViewStates.Gone;
            }
            // FormControl button override (Production 7.6.2 onwards)
            else if (node.Type == "Node.FormControls.Button")
            {
                fragmentView.Click += btnFormControlButton_Click;
            }
            else
            {
                // Every other node type, including links and voucher activators, goes through
                // btnNavigate_Click.
                fragmentView.Click += btnNavigate_Click;
            }
        }

        /// <summary>
        /// Copies behaviour and icon tags into fields once, at view creation; UpdateContent does
        /// not call this again, so later node changes don't refresh these fields. Nothing happens
        /// when the node has no tags.
        /// </summary>
        void SetVariablesFromTags()
        {

            if (node.HasTags())
            {
                //left icon
                if (node.Tags.ContainsKey("Style.Icon"))
                {
                    strStyleLeftIcon = node.Tags["Style.Icon"];
                }
                if (node.Tags.ContainsKey("Style.Icon.W"))
                {
                    strStyleLeftIconWidth = node.Tags["Style.Icon.W"];
                }
                if (node.Tags.ContainsKey("Style.Icon.H"))
                {
                    strStyleLeftIconHeight = node.Tags["Style.Icon.H"];
                }

                //confirmation tags
                if (node.Tags.ContainsKey("ConfirmationTitle"))
                {
                    strConfirmationTitle = node.Tags["ConfirmationTitle"];
                }
                if (node.Tags.ContainsKey("ConfirmationMessage"))
                {
                    strConfirmationMessage = node.Tags["ConfirmationMessage"];
                }

                if (node.Tags.ContainsKey("SlowRequestMessage"))
                {
                    strSlowRequestMessage = node.Tags["SlowRequestMessage"];
                }

                //determine if collapse mode
                if ((
                    node.HasTag("Style.Cell.Collapse.SetID") &&
                    node.HasTag("Style.Cell.Collapse.Type") &&
                    node.GetTag("Style.Cell.Collapse.Type") == "parent"
                    ) || node.GetTag("Style.Cell.Collapse.Type") == "hybrid")
                {
                    // The row is a trigger either with a SetID and Type "parent", or with Type
                    // "hybrid" alone; in both cases btnCollapse_Click reads the SetID tag on each
                    // tap.
                    this.isCollapseTrigger = true;
                }

                if (node.HasTag("RefreshInterval"))
                {
                    // The 1000 only seeds the variable: TryParse writes 0 into it when the tag
                    // isn't a whole number, so that case reaches AddUpdateTimer with 0.
                    var refreshInterval = 1000;
                    if (int.TryParse(node.Tags["RefreshInterval"], out refreshInterval)) { }

                    this.AddUpdateTimer(refreshInterval);
                }
            }
        }

        /// <summary>
        /// Finds the header and inner layouts inside layoutRoot and hands the row geometry to
        /// BaseLayoutObject, returning its baseView.
        /// </summary>
        public View SetUpBaseLayout(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            this.app = (CoreApplication)Activity.Application;

            if (bundle != null)
            {
                // On recreation, unless JavaScript has already been evaluated, the node is looked
                // up again by the "nodeID" saved in the bundle, replacing whatever newInstance set.
                if (!hasEvaluatedJavascript) this.node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));
            }

            this.layoutInner = this.layoutRoot.FindViewById<RelativeLayout>(Resource.Id.slim_midelix_iterator_relative_layout_inner);

            //defined above as public RelativeLayout layoutHeader
            this.layoutHeader = this.layoutRoot.FindViewById<RelativeLayout>(Resource.Id.relative_header);

            //Base layout is from helper file BaseLayoutObject
            //v8.5.57
            this.baseLayoutObject = (new SlimFragmentViewHelper.BaseLayoutObject(layoutRoot,
                                                                    this.fragIntWidthPx,
                                                                    this.fragInnerHorizMargin,
                                                                    this.fragInnerHorizPadding)
                                                   .SetUpBaseLayoutObject(activity,
                                                                    this.fragIntWidthPx,
                                                                    this.rowWidth,
                                                                    this.nodePercentageWidth,
                                                                    this.layoutRoot,
                                                                    this.layoutInner,
                                                                    this.node,
                                                                    this.fragInnerHorizMargin,
                                                                    this.fragInnerHorizPadding
                                                            ));

            // The returned view becomes fragmentView, which SetUpCustomView searches for child
            // views and SetUpInteractions attaches clicks to.
            return baseLayoutObject.baseView;
        }

        /// <summary>
        /// Styles the row from the node's tags: the four text lines, fonts and sizes, header
        /// colour, padding and both icons. It runs at creation and again on the UI thread after
        /// each UpdateContent. The outer catch swallows any failure, such as a missing key in one
        /// of the tag indexers; steps already done keep their effect and the rest are skipped.
        /// </summary>
        public void SetUpCustomView()
        {
            try
            {
                // Get References to the child Views
                this.leftIcon = fragmentView.FindViewById(Resource.Id.relative_text_view_frag_left_icon)as ImageView;
                this.rightIcon = fragmentView.FindViewById(Resource.Id.relative_text_view_frag_right_icon) as ImageView;

                this.txtView1 = fragmentView.FindViewById(Resource.Id.turnip_iterator_line1) as TextView;
                this.txtView2 = fragmentView.FindViewById(Resource.Id.turnip_iterator_line2) as TextView;
                this.txtView3 = fragmentView.FindViewById(Resource.Id.slim_midelix_iterator_line1) as TextView;
                this.txtView4 = fragmentView.FindViewById(Resource.Id.slim_midelix_iterator_line2) as TextView;

                //Apply Styling and Navigation to the views
                txtView1.Text = node.Tags["Style.Header.Name"];
                txtView2.Text = node.Tags["Style.Header.Subtitle"];
                txtView3.Text = node.Tags["Style.Countdown.Name"];
                txtView4.Text = node.Tags["Style.Countdown.Subtitle"];

                //wipe the textviews if there is no text
                txtView1.Visibility = txtView1.Text == string.Empty ? ViewStates.Gone : ViewStates.Visible;
                // An empty tag hides its line entirely so the remaining lines close up; on a later
                // UpdateContent a line that has text becomes visible again.
                txtView2.Visibility = txtView2.Text == string.Empty ? ViewStates.Gone : ViewStates.Visible;
                txtView3.Visibility = txtView3.Text == string.Empty ? ViewStates.Gone : ViewStates.Visible;
                txtView4.Visibility = txtView4.Text == string.Empty ? ViewStates.Gone : ViewStates.Visible;

                //v8.5 Set new typeface and style - we do it before 
                if (node.HasTags() && node.Tags.ContainsKey("Style.Countdown.FontSize"))
                {
                    // The whole block is keyed on Style.Countdown.FontSize but also reads
                    // Style.Cell.FontName, Style.Cell.FontSize and Style.Cell.Subtitle.FontSize.
                    // The typeface lookup has its own catch, so a failing font keeps the current
                    // typeface and the sizes below still apply.
                    try
                    {
                        // ".ttf" is appended, so the tag holds the font file name without its
                        // extension.
                        Typeface newFont = app.GetTypeFace(Activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                        if(newFont != null)
                        {                            
                            txtView1.SetTypeface(newFont, Android.Graphics.TypefaceStyle.Normal);
                            txtView2.SetTypeface(newFont, Android.Graphics.TypefaceStyle.Normal);
                            txtView3.SetTypeface(newFont, Android.Graphics.TypefaceStyle.Normal);
                            txtView4.SetTypeface(newFont, Android.Graphics.TypefaceStyle.Normal);
                        }                        
                    }
                    catch { }

                    // The size calls sit outside the inner catch, so a missing size tag throws to
                    // the outer catch and skips the header colour, padding and icons below.
                    // txtView1 and txtView3 share Style.Cell.FontSize.
                    txtView1.SetTextSize(Android.Util.ComplexUnitType.Sp, SlimFragmentViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.FontSize"]));
                    txtView2.SetTextSize(Android.Util.ComplexUnitType.Sp, SlimFragmentViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.Subtitle.FontSize"]));
                    txtView3.SetTextSize(Android.Util.ComplexUnitType.Sp, SlimFragmentViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.FontSize"]));
                    txtView4.SetTextSize(Android.Util.ComplexUnitType.Sp, SlimFragmentViewHelper.SetFontSizeInSp(node.Tags["Style.Countdown.FontSize"]));

                }

                // Color.ParseColor expects a form such as "#RRGGBB" or "#AARRGGBB" and throws on
                // anything else, which ends the styling here.
                this.layoutHeader.SetBackgroundColor(Color.ParseColor(node.Tags["Style.Header.BackgroundColor"]));                

                //v8.5 Set padding row styling                
                if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.Padding"))
                {
                    // The padding tag is resolved against rowWidth into left, top, right and
                    // bottom values held in Item1 to Item4.
                    var paddingSet = SlimFragmentViewHelper.CalculateSpacing(node.Tags["Style.Cell.Padding"], rowWidth);

                    // The four lines are padded as two stacked pairs: txtView1 gets all four
                    // sides, txtView2 drops top and bottom so it sits right under it, txtView3
                    // takes only the top and txtView4 only the bottom, so each pair is framed as
                    // one block.
                    this.txtView1.SetPadding(paddingSet.Item1, //left
                                        paddingSet.Item2, //top
                                        paddingSet.Item3, //right
                                        paddingSet.Item4  //bottom
                                    );

                    this.txtView2.SetPadding(paddingSet.Item1, //left
                                        0,                    //top
                                        paddingSet.Item3,   //right
                                        0  //bottom
                                    );
                    this.txtView3.SetPadding(paddingSet.Item1, //left
                                        paddingSet.Item2, //top
                                        paddingSet.Item3,   //right
                                        0  //bottom
                                    );
                    this.txtView4.SetPadding(paddingSet.Item1,  //left
                                        0,  //top
                                        paddingSet.Item3,   //right
                                        paddingSet.Item4  //bottom
                                    );

                    // White text on the two header lines is set only in this branch; without a
                    // padding tag they keep their current colour.
                    txtView1.SetTextColor(Color.White);
                    txtView2.SetTextColor(Color.White);
                    // The right image takes only the right-side padding value, matching the text
                    // lines' right edge.
                    this.rightIcon.SetPadding(0,
                                            0,   //top
                                            paddingSet.Item3,   //right
                                            0  //bottom
                                            );

                    // Inner layout padding is cleared so only the per-view padding set above
                    // applies.
                    this.layoutInner.SetPadding(0, //left
                                            0,  //top
                                            0,   //right
                                            0  //bottom
                                        );
                }


                // right Icon
                rightIcon.Visibility = ViewStates.Visible;

                // The right image is shown only when both Style.Image.Uri and Style.Image.Width
                // exist; Style.Image.X and Style.Image.Y are then needed too, as they are read
                // without a check.
                if (node.HasTags() && node.Tags.ContainsKey("Style.Image.Uri") && node.Tags.ContainsKey("Style.Image.Width"))
                {
                    strStyleRightIcon = node.Tags["Style.Image.Uri"];

                    var imgViewWidthPx = (int)(100 * activity.Resources.DisplayMetrics.Density);
                    var imgViewHeightPx = (int)(100 * activity.Resources.DisplayMetrics.Density);

                    // The width tag is a percentage such as "25%"; the sign is removed and
                    // int.Parse throws on anything left that isn't a whole number.
                    var percentage = int.Parse(node.Tags["Style.Image.Width"].Replace("%", ""));
                    // rowWidth is cast to int before an integer division, so the row is counted in
                    // whole hundredths: rowWidth 1080.0 with 25% gives 1080 / 100 = 10, times 25 =
                    // 250 pixels, and any rowWidth from 1000 up to 1099.99 gives the same 250.
                    var colmequals = (int)this.rowWidth / 100 * percentage;

                    var imageX = Convert.ToInt32(node.Tags["Style.Image.X"]);
                    var imageY = Convert.ToInt32(node.Tags["Style.Image.Y"]);

                    var ratio = (float)colmequals / (float)imageX;
                    // The height is imageY scaled by the ratio, truncated to whole pixels. For
                    // example, colmequals 500 and imageX 300 give 1.67, so the height is
                    // imageY x 1.67.
                    var rowheightpx = (int)(imageY * ratio);

                    // The 100 dp defaults are replaced by the scaled size, so the loader receives
                    // the width and height worked out above.
                    imgViewWidthPx = colmequals;
                    imgViewHeightPx = rowheightpx;

                    // With AdjustViewBounds the ImageView keeps the drawable's aspect ratio within
                    // this maximum width.
                    this.rightIcon.SetMaxWidth(imgViewWidthPx);
                    this.rightIcon.SetAdjustViewBounds(true);

                    // The load runs in a task started on the thread pool, so SetUpCustomView
                    // returns before the image arrives; the task is neither awaited nor kept.
                    var task = new System.Threading.Tasks.Task(async () =>
                    {
                        await BrowserViewHelper.GetImageViewImage(activity, this.rightIcon, strStyleRightIcon, imgViewWidthPx, imgViewHeightPx, true);
                    });
                    task.Start();

                    this.rightIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    this.rightIcon.Visibility = ViewStates.Gone;
                }

                //Left Icon
                if(!string.IsNullOrEmpty(this.strStyleLeftIcon))
                {
                    // Without W and H tags the icon is requested at 50 dp square, converted to
                    // pixels by the screen density.
                    var imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
                    var imgViewHeightPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
                    
                    if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H"))
                    {
                        // W and H are in dp and rounded to the nearest pixel by adding 0.5 before
                        // truncating: 30 dp at density 2.625 is 78.75, plus 0.5 is 79.25, so 79
                        // pixels. The layout parameters are set directly, so the view itself takes
                        // that size as well as the loader.
                        var strWidth = System.Convert.ToInt32(node.Tags["Style.Icon.W"]);
                        imgViewWidthPx = (int)((strWidth * activity.Resources.DisplayMetrics.Density) + 0.5f);
                        this.leftIcon.LayoutParameters.Width = imgViewWidthPx;

                        var strHeight = System.Convert.ToInt32(node.Tags["Style.Icon.H"]);
                        imgViewHeightPx = (int)((strHeight * activity.Resources.DisplayMetrics.Density) + 0.5f);
                        this.leftIcon.LayoutParameters.Height = imgViewHeightPx;
                    }
                    //v8.5.1 Centre leftIcon loadImage onto UI-Thread
                    var task = new System.Threading.Tasks.Task(async () => {
                        await BrowserViewHelper.GetImageViewImage(activity, this.leftIcon, strStyleLeftIcon, imgViewWidthPx, imgViewHeightPx, true);
                            });
                    task.Start();

                    this.leftIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    // An empty or never-set Style.Icon hides the left icon.
                    this.leftIcon.Visibility = ViewStates.Gone;
                }

            }
            catch { }
        }


        /// <summary>
        /// Takes a new node for the row, re-evaluates its JavaScript when it was evaluated at
        /// creation and the fragment has resumed, re-tags the view and restyles it. It is called
        /// from the update timer's thread-pool thread, so the view work goes through RunOnUiThread.
        /// Any failure is swallowed.
        /// </summary>
        public override void UpdateContent(INode _node)
         {
            try
            {
                ////////// ***************** Evaluate ********************////////////////
                node = _node;

                // Re-evaluation starts from the NodeStore entry with the same ID, not from _node,
                // together with that entry's parent.
                if (hasEvaluatedJavascript)
                {
                    if (fragmentIsActive)
                    {
                        var nodeBefore = app.NodeStore.NodeWithID(node.ID);
                        var parentNode = app.NodeStore.NodeWithID(node.ParentID);
                        // Only an Orderable parent, with the pending add count, is passed to the
                        // script here; for any other parent the script gets null and 0, unlike
                        // OnCreateView, which passes the parent whatever its type.
                        if (parentNode is Node.Orderable)
                        {
                            var parentOrderable = (Node.Orderable)parentNode;
                            this.node = Utilities.EvaluateNodeJavascript(app, nodeBefore, parentOrderable, activity.orderableToAddCount);
                            hasEvaluatedJavascript = true;
                        }
                        else
                        {
                            this.node = Utilities.EvaluateNodeJavascript(app, nodeBefore, null, 0);
                            hasEvaluatedJavascript = true;
                        }
                    }
                }
                
                // The view tag is rebuilt so it carries the new node; only SetUpCustomView is
                // re-run, so click handlers, timers and the tag-derived fields from creation stay
                // as they were.
                var fragTag = new FragmentViewTag(node, tagName);
                this.fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragTag);

                ((Activity)activity).RunOnUiThread(() =>
                {
                    //  call below to re - set post the addition to collapse
                    SetUpCustomView();

                });

            }
            catch { }
        }

        /// <summary>
        /// Starts a timer that calls UpdateContent every interval milliseconds; System.Timers.Timer
        /// repeats by default and raises Elapsed on a thread-pool thread. Each call replaces
        /// timerInternalUpdate with a new timer.
        /// </summary>
        public void AddUpdateTimer(int interval)
        {
            try
            {
                this.timerInternalUpdate = new Timer();
                // An interval of 0 or less makes the Interval setter throw; the catch swallows it,
                // leaving timerInternalUpdate holding a timer that never started, which
                // OnDestroyView still disposes.
                this.timerInternalUpdate.Interval = (double)interval; //milliseconds
                this.timerInternalUpdate.Enabled = true;
                this.timerInternalUpdate.Start();

                this.timerInternalUpdate.Elapsed += new ElapsedEventHandler((object tsender, ElapsedEventArgs te) =>
                {
                    // node is read when each tick fires, so every tick passes whatever node the
                    // fragment holds at that moment.
                    this.UpdateContent(node);
                });
            }
            catch { }
        }

        /// <summary>
        /// Asks for confirmation, then removes this node from the bucket whose ID is
        /// bucketRemovableItemBucketID and from NodeStore. If no bucket has that ID, OK does
        /// nothing.
        /// </summary>
        void btnRemoveBasketItem_Click(object sender, EventArgs e)
        {
            var dialog = new AlertDialog.Builder(activity);
            dialog.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
            dialog.SetMessage(app.Localisation.GetStringWithKey("ConfirmBucketItemDelete"));
            dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, ev) =>
            {
                var bucket = app.Buckets.FirstOrDefault(b => b.ID == this.bucketRemovableItemBucketID);
                if (bucket != null)
                {
                    bucket.removeItem(node.ID);
                    ((CoreApplication)Activity.Application).NodeStore.Remove(node.ID);

                    // Removing the last item clears the form values and closes this screen instead
                    // of refreshing it.
                    if (bucket.Items.Count == 0)
                    {
                        ClearFormValuesOnBucketEmpty();
                        Activity.Finish();
                    }
                    else
                    {
                        // With Bucket.RemovableItem.RefreshCheckout, a SubmitBucket request for
                        // the tagged bucket ID fetches a node ID and opens a new browser screen on
                        // it; without that tag the list fragment is replaced in place.
                        if (node.Tags.ContainsKey("Bucket.RemovableItem.RefreshCheckout"))
                        {
                            // A refresh needs a live connection; while connecting or offline only
                            // a toast is shown, and the item stays removed.
                            if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
                            {
                                var tags = new Dictionary<string, string>();
                                tags.Add("InitType", "SubmitBucket");
                                tags.Add("BucketID", node.Tags["Bucket.RemovableItem.BucketID"]);
                                NavigationProcessor.GetNodeIDForNavAction(tags, activity, (strNodeID) =>
                                {
                                    var intent = new Intent();
                                    intent.SetClass(Context, typeof(ABS_Browser_Activity));
                                    intent.PutExtra("NodeID", strNodeID);

                                    intent.AddFlags(ActivityFlags.NewTask);
                                    StartActivity(intent);

                                    // The current screen's root node ID is added to
                                    // ActivityBrowserIDsToRemoveFromBackStack; the add is skipped
                                    // when the app or that list is null.
                                    if ((app != null && app.ActivityBrowserIDsToRemoveFromBackStack != null)) app.ActivityBrowserIDsToRemoveFromBackStack.Add(activity.nodeRoot.ID);
                                });
                            }
                            else if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connecting)
                            {
                                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
                            }
                            else
                            {
                                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            activity.ReplaceCoreListFragment();
                        }
                    }
                }
            });

            dialog.SetNegativeButton("Cancel", (btn, ev) => { ((AlertDialog)btn).Dismiss(); });
            dialog.Show();
        }

        /// <summary>
        /// Passes this row's collapse set ID to AddCollapseTrigger on each tap.
        /// </summary>
        void btnCollapse_Click(object sender, EventArgs e)
        {
            AddCollapseTrigger(node.GetTag("Style.Cell.Collapse.SetID"));
        }
        void btnNavigate_Click(object sender, EventArgs e)
        {
            if (node is Node.Link)
            {
                var link = (Node.Link)node;

                // A link with no URI does nothing, not even the confirmation.
                if (string.IsNullOrEmpty(link.Uri)) return;

                if (link.Uri.StartsWith("internal://"))
                {
                    switch (link.Uri)
                    {
                        case "internal://bucketaction/add":
                            // Adding is allowed only while DisableBucketSubmission is empty;
                            // otherwise the tap is ignored.
                            if (string.IsNullOrEmpty(app.DisableBucketSubmission))
                            {
                                // The orderable is the link's parent node. If it isn't an
                                // Orderable the case breaks and the tap falls through to ordinary
                                // navigation below.
                                var orderable = app.NodeStore.NodeWithID(node.ParentID);
                                if (orderable is Node.Orderable)
                                {
                                    CoreListFragment cv = null;
                                    // The list fragment is either the parent or the grandparent: a
                                    // failed cast on the parent throws and the catch tries one
                                    // level up. A null parent casts to null, and then nothing is
                                    // added.
                                    try
                                    {
                                        cv = (CoreListFragment)ParentFragment;
                                    }
                                    catch
                                    {
                                        cv = (CoreListFragment)ParentFragment.ParentFragment;

                                    }
                                    if (cv != null)
                                    {
                                        //v8.3 - in bucket submission, a max basket items was applied. Lets do that here:
                                        if (app.MaximumBucketItems != 0)
                                        {
                                            // A MaximumBucketItems of 0 means no limit. With a
                                            // limit, the add goes ahead only if the items already
                                            // in the bucket plus the pending count fit: limit 10,
                                            // 7 in the bucket and 3 pending gives 10, which is
                                            // allowed.
                                            var bucket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
                                            int noOfItems = bucket.Count();
                                            if (noOfItems + activity.orderableToAddCount <= app.MaximumBucketItems)
                                            {
                                                Bucket.AddOrderableToBasket((Node.Orderable)orderable, cv, app, activity, activity.orderableToAddCount);
                                            }
                                            else
                                            {
                                                Snackbar.Make(this.fragmentView, string.Format(app.Localisation.GetStringWithKey("MaxBucketItems"), app.MaximumBucketItems), Snackbar.LengthIndefinite)
                                                        .SetAction(app.Localisation.GetStringWithKey("OK"), (view) => { })
                                                        .Show();
                                            }
                                        }
                                        else
                                        {
                                            Bucket.AddOrderableToBasket((Node.Orderable)orderable, cv, app, activity, activity.orderableToAddCount);
                                        }
                                    }
                                    return;
                                }
                            }
                            else
                            {
                                // do nothing - as we don't allow submissions
                                return;
                            }
                            break;
                        // Increment and decrement reuse the same parent and list-fragment lookup
                        // as add, breaking to ordinary navigation when the parent isn't an
                        // Orderable.
                        case "internal://bucketaction/count/increment":
                            var orderableInc = app.NodeStore.NodeWithID(node.ParentID);
                            if (orderableInc is Node.Orderable)
                            {
                                CoreListFragment cvinc = null;
                                try
                                {
                                    cvinc = (CoreListFragment)ParentFragment;
                                }
                                catch
                                {
                                    cvinc = (CoreListFragment)ParentFragment.ParentFragment;
                                }
                                if (cvinc != null)
                                {
                                    if (app.MaximumBucketItems != 0)
                                    {
                                        var bucket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
                                        int noOfItems = bucket.Count();
                                        // The check uses < rather than <= because it runs before
                                        // the pending count grows by one: limit 10 with 7 in the
                                        // bucket and 3 pending gives 10, not below 10, so the
                                        // increment that would make 11 is refused. A refused
                                        // increment shows no message.
                                        if (noOfItems + activity.orderableToAddCount < app.MaximumBucketItems)
                                        {
                                            Bucket.IncrementOrderableToAdd((Node.Orderable)orderableInc, cvinc, app, activity);
                                        }
                                    }
                                    else
                                    {
                                        Bucket.IncrementOrderableToAdd((Node.Orderable)orderableInc, cvinc, app, activity);
                                    }
                                }
                                return;
                            }
                            break;
                        case "internal://bucketaction/count/decrement":
                            var orderableDec = app.NodeStore.NodeWithID(node.ParentID);
                            if (orderableDec is Node.Orderable)
                            {
                                CoreListFragment cvDec = null;
                                try
                                {
                                    cvDec = (CoreListFragment)ParentFragment;
                                }
                                catch
                                {
                                    cvDec = (CoreListFragment)ParentFragment.ParentFragment;
                                }
                                if (cvDec != null)
                                {
                                    // Decrement has no limit check.
                                    Bucket.DecrementOrderableToAdd((Node.Orderable)orderableDec, cvDec, app, activity);
                                }
                                return;
                            }
                            break;
                        case "internal://back":
                            activity.Finish();
                            return;
                        case "internal://home":
                            app.ReturnToRoot = true;
                            activity.Finish();
                            return;
                        case "internal://refresh":
                            activity.RefreshView();
                            return;
                        case "internal://languages":
                            activity.ShowLanguagePicker();
                            return;
                        default:
                            break;
                    }
                }
            }
            else if (node is Node.Voucher.Activator)
            {
                // The activator's parent is looked up as a Voucher; the as-cast gives null for any
                // other node type, and that null is passed on.
                var coreApp = (CoreApplication)((Activity)activity).Application;
                var parentNode = coreApp.NodeStore.NodeWithID(node.ParentID) as Node.Voucher;
                activity.ActivateVoucher(parentNode, app, activity);

                return;
            }
            
            // A non-empty ConfirmationMessage puts a Yes/No dialog in front of navigation, titled
            // with ConfirmationTitle or the localised AreYouSure; No just dismisses.
            if (!string.IsNullOrEmpty(this.strConfirmationMessage))
            {
                dialog = new AlertDialog.Builder(Activity);
                var strTitle = !string.IsNullOrEmpty(this.strConfirmationTitle) ? this.strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure");
                dialog.SetTitle(strTitle);
                dialog.SetMessage(strConfirmationMessage);

                dialog.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), (btnConfirm, de) =>
                {
                    NavigationProcessor.StartNavigationIntent(node, (ABS_Browser_Activity) activity);
                });
                dialog.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) => { ((AlertDialog)btn).Dismiss(); });

                dialog.Show();
            }
            else
            {
                NavigationProcessor.StartNavigationIntent(node, (ABS_Browser_Activity) activity);
            }
        }

        /// <summary>
        /// Same confirmation rule as navigation, but Yes calls Submit.
        /// </summary>
        void btnFormControlButton_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.strConfirmationMessage))
            {
                dialog = new AlertDialog.Builder(Activity);
                var strTitle = !string.IsNullOrEmpty(this.strConfirmationTitle) ? this.strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure");
                dialog.SetTitle(strTitle);
                dialog.SetMessage(strConfirmationMessage);

                dialog.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), (btnConfirm, de) =>
                {
                    Submit();
                });
                dialog.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) => { ((AlertDialog)btn).Dismiss(); });

                dialog.Show();
            }
            else
            {
                Submit();
            }
        }

        /// <summary>
        /// Sends a HandleControlClickEvent request for this control node when the device is
        /// connected and opens the node that comes back. While connecting or offline it only shows
        /// a toast, posted to the UI thread.
        /// </summary>
        public void Submit()
        {

            if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
            {
                // With a slow-request message set, a 3 second timer shows it as progress if the
                // reply hasn't arrived; the timer stops itself after firing once, and the reply
                // callback stops it if the reply comes first.
                if (!string.IsNullOrEmpty(strSlowRequestMessage) && !buttonIsDisabled)
                {
                    timerSlowRequestMessage = new Timer();
                    timerSlowRequestMessage.Interval = 3000; //milliseconds
                    timerSlowRequestMessage.Enabled = true;
                    timerSlowRequestMessage.Start();
                   
                    timerSlowRequestMessage.Elapsed += new ElapsedEventHandler((object tsender, ElapsedEventArgs te) =>
                    {
                        if (activity != null)
                        {
                            // Elapsed fires on a thread-pool thread, so the progress call is
                            // posted to the UI thread.
                            activity.RunOnUiThread(() => {
                                activity.ShowProgress(strSlowRequestMessage);
                            });
                        }
                        timerSlowRequestMessage.Stop();
                    });
                }

                if (!buttonIsDisabled)
                {
                    // Once buttonIsDisabled is set, later calls send no request and start no
                    // slow-request timer.
                    if (disableOnClick) buttonIsDisabled = true;

                    var tags = new Dictionary<string, string>();
                    tags.Add("InitType", "HandleControlClickEvent");
                    tags.Add("ControlNodeID", this.node.ID);

                    // Inside this callback node is the lambda's parameter, the node returned for
                    // the control, not the fragment's field.
                    NavigationProcessor.GetNodeForNavAction(tags, activity, (node) =>
                    {
                        if (timerSlowRequestMessage != null) timerSlowRequestMessage.Stop();
                        // A null reply only stops the timer; nothing is opened.
                        if (node != null)
                        {
                            activity.RunOnUiThread(() => {
                                // A Link answer navigates using that returned link. Any other
                                // answer opens a new browser screen on the returned node's ID.
                                if (node is Node.Link)
                                {
                                    NavigationProcessor.StartNavigationIntent(node, (ABS_Browser_Activity) activity);             
                                }
                                else
                                {
                                    var intent = new Intent();
                                    intent.SetClass(activity, typeof(ABS_Browser_Activity));
                                    intent.PutExtra("NodeID", node.ID);
                                    activity.StartActivity(intent);
                                }
                            });
                        }
                    });
                }
            }
            else if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connecting)
            {
                activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
                });
            }
            else
            {
                activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
                });
            }
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
        }

        /// <summary>
        /// Stops and disposes the refresh timer so its ticks no longer call UpdateContent once the
        /// views are gone, and clears the field.
        /// </summary>
        public override void OnDestroyView()
        {
            if (this.timerInternalUpdate != null)
            {
                this.timerInternalUpdate.Stop();
                this.timerInternalUpdate.Dispose();
                this.timerInternalUpdate = null;
            }
            base.OnDestroyView();
        }

        public override void OnCreateContextMenu(IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, view, menuInfo);
        }
        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            // UpdateContent re-evaluates JavaScript only when fragmentIsActive is true, so
            // re-evaluation waits until the fragment has resumed.
            this.fragmentIsActive = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Left icon source from Style.Icon, set in SetVariablesFromTags; SetUpCustomView shows the
        /// icon only when this is non-empty.
        /// </summary>
        string strStyleLeftIcon;

        string strStyleLeftIconWidth;
        string strStyleLeftIconHeight;

        /// <summary>
        /// Right image source copied from Style.Image.Uri in SetUpCustomView and read by the
        /// image-loading task it starts.
        /// </summary>
        string strStyleRightIcon;
        string strStyleRightIconWidth;
        string strStyleRightIconHeight;
    }
}
