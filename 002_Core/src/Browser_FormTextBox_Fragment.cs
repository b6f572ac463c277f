/*
 * Shows one text-box form control on the browser screen and keeps its text in the application's
 * form-value dictionaries, keyed by the node's ID. OnCreateView inflates the layout and may run
 * the node's javascript. SetUpView then styles the widgets from the node's tags and
 * PopulateEditText fills them, and after that handlers for text changes, focus, Enter and touch
 * are attached. Each text change validates the text and saves it, and can restart a debounce timer
 * that re-runs javascript or an autocomplete timer that posts back and refreshes the list.
 * OnResume, UpdateContent and OnDestroy later re-sync the text, restyle the container and stop the
 * timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Node = Core.Node;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Text;
using System.Text.RegularExpressions;
using System.Timers;
using Android.Runtime;
using Android.Views.Accessibility;
using Android.Views.InputMethods;

namespace Core
{
    /// <summary>
    /// Implements IOnTouchListener so touches on the EditText reach OnTouch, which records the
    /// touch before the EditText handles it as usual.
    /// </summary>
    public class Browser_FormTextBox_Fragment : Browser_Base_Fragment, View.IOnTouchListener
    {
        public TextView textTitle;
        public EditText editText;
        public BrowserViewHelper.CellStyle cellStyles;
        public ProgressBar progressBar;

        public CoreApplication app;
        public Node.FormControls.TextBox nodeTextBox;

        /// <summary>
        /// Set in OnCreateView only when both the AutoCompleteParentID and PostbackUri tags exist.
        /// It lets text changes start the autocomplete timer and stops UpdateContent from restyling
        /// the view.
        /// </summary>
        private bool isAutoComplete = false;
        /// <summary>
        /// Keeps a second postback from starting while one is running. It is cleared on success, on
        /// an exception and in the failure callback.
        /// </summary>
        private bool isGettingResults = false;
        /// <summary>
        /// Becomes true on the first touch or accessibility click. Autocomplete requests start only
        /// after that, so text filled in by code before any touch never triggers a postback.
        /// </summary>
        private bool editTextClicked = false;
        private bool updateContentOnChange = false;
        /// <summary>
        /// Chosen in OnCreate. When true, the populate and text-change paths read and write
        /// app.FormValuesLocal instead of app.FormValues.
        /// </summary>
        private bool storeLocalOnly = false;
        /// <summary>
        /// Zero means no limit. It is set from Style.Cell.MaxChars in SetUpView and used both for
        /// the length filter and the auto-advance check.
        /// </summary>
        private int maxChars = 0;
        private bool autoFocusNextControl = false;
        private bool autoClearTextOnFocus = false;

        /// <summary>
        /// Passed on to SetContainerStyles; it is 0 when newInstance was called without a width.
        /// </summary>
        private float parentWidthPx;
        /// <summary>
        /// Measured in seconds; OnCreateView turns it into the timer interval in milliseconds.
        /// </summary>
        private int autoCompleteDelay;
        private System.Timers.Timer timerAutoComplete;
        /// <summary>
        /// Debounce timer for javascript re-evaluation; it exists only when
        /// Style.Cell.UpdateContentOnChange is present.
        /// </summary>
        private System.Timers.Timer timerUpdateJavascript;

        /// <summary>
        /// Only stores the arguments on the new fragment. Nothing is inflated or styled until
        /// OnCreateView runs.
        /// </summary>
        public static Browser_FormTextBox_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            var fragment = new Browser_FormTextBox_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;
            fragment.parentWidthPx = _parentWidthPx;
            return fragment;
        }

        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            // The explicit cast needs the host to be an ABS_Browser_Activity; any other host
            // throws InvalidCastException here.
            activity = (ABS_Browser_Activity)_activity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // set where to save/load form values

            if (this.node != null && this.node.Tags != null)
            {
                // The value is compared after ToLower, so "Local" or "LOCAL" also select local
                // storage. Any other value, or no tag, keeps the shared FormValues store.
                if (this.node.Tags.ContainsKey("FormValuesStorage") && this.node.Tags["FormValuesStorage"].ToLower() == "local")
                {
                    storeLocalOnly = true;
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,Bundle bundle)
        {
            // app must be set before SetUpView and the handlers below, because they all read or
            // write its form-value dictionaries.
            app = (CoreApplication)((Activity)this.activity).Application;
            this.fragmentView = inflater.Inflate(Resource.Layout.Browser_FormTextBox, container, false);
            RestoreStateFromBundle(bundle, app);

            if (this.node != null)
            {
                // evaluate javascript for populate / visibility options

                try 
                {
                    // Javascript runs only when the tag is exactly "1". The evaluated node
                    // replaces this.node before the cast and before SetUpView, so the view is
                    // built from the evaluated result. An exception leaves the original node in
                    // place.
                    if (this.node.Tags != null && this.node.Tags.ContainsKey("Node.HasJavascript") && this.node.Tags["Node.HasJavascript"] == "1")
                    { 
                        var foundNode = app.NodeStore.NodeWithID(this.node.ParentID);
                        this.node = Utilities.EvaluateNodeJavascript(app, this.node, foundNode, activity.orderableToAddCount);
                        hasEvaluatedJavascript = true;
                    }
                }
                catch {}

                // The as-cast gives null for any node that is not a TextBox.
                nodeTextBox = this.node as Node.FormControls.TextBox;

                // populate the fragment
                try { SetUpView(); } catch {}

                // SetUpView above is what finds editText, so it has to run before this listener
                // and the handlers below are attached.
                editText.SetOnTouchListener(this);

                SetAccessibilityOnClickListener();

                if (this.node.Tags != null)
                {
                    // The value is matched case-insensitively; "creditcard" adds a watcher that
                    // reformats the text as it changes.
                    if (this.node.Tags.ContainsKey("Style.Cell.TextFormatting")){
                        switch (this.node.Tags["Style.Cell.TextFormatting"].ToLower())
                        {
                            case "creditcard":
                                editText.AddTextChangedListener(new CreditCardTextWatcher(editText));
                                break;
                        }
                    }

                    if (this.node.Tags.ContainsKey("Style.FormControl.UpdateContentOnChange"))
                    {
                        updateContentOnChange = true;

                        // Only the tag's presence matters. AfterTextChanged restarts this timer on
                        // every edit, so with a 500 ms interval the javascript runs once, half a
                        // second after the last keystroke.
                        timerUpdateJavascript = new System.Timers.Timer();
                        timerUpdateJavascript.Interval = 500; // 0.5 seconds
                        timerUpdateJavascript.Elapsed += delegate(object tsender, ElapsedEventArgs te)
                        {
                            // Stopping first turns the normally repeating timer into a one-shot
                            // that waits for the next edit to restart it.
                            timerUpdateJavascript.Stop();
                            ReevaluateJavascriptContentOnChange();
                        };
                    }

                    // Style.Cell.Keyboard.EnterAction values: Go, None, Search, Send  

                    if (this.node.Tags.ContainsKey("Style.Cell.Keyboard.EnterAction"))
                    {
                        // The value is matched case-insensitively. An unknown value leaves
                        // ImeOptions as the layout set it, while a missing tag selects Next.
                        switch(this.node.Tags["Style.Cell.Keyboard.EnterAction"].ToLower())
                        {
                            case "go":
                                editText.ImeOptions = ImeAction.Go;
                                break;
                            case "none":
                                editText.ImeOptions = ImeAction.None;
                                break;
                            case "search":
                                editText.ImeOptions = ImeAction.Search;
                                break;
                            case "send":
                                editText.ImeOptions = ImeAction.Send;
                                break;
                    
                        }
                    }
                    else {
                        editText.ImeOptions = ImeAction.Next;
                    }
            
                    // Attempt to trigger active control click event with ID specified in Style.Cell.Keyboard.SubmitControlClickEventWithID

                    if (this.node.Tags.ContainsKey("Style.Cell.Keyboard.SubmitControlClickEventWithID"))
                    {
                        // The ID is captured once here; the Enter handler uses this value even if
                        // the node's tags change later.
                        string submitControlID = this.node.Tags["Style.Cell.Keyboard.SubmitControlClickEventWithID"];

                        editText.KeyPress += delegate(object sender, View.KeyEventArgs e) {

                            // Each key starts out unhandled so typing still reaches the EditText.
                            // Only Enter on key-down is consumed below.
                            e.Handled = false;

                            if (e.Event.Action == KeyEventActions.Down)
                            {
                                if (e.KeyCode == Keycode.Enter)
                                {

                                    // Describes a click event on the control with the configured
                                    // ID; the callback receives the node that the event resolves
                                    // to, or null.
                                    var navAction = new Dictionary<string,string>{
                                        { "InitType", "HandleControlClickEvent" },
                                        { "ControlNodeID", submitControlID }
                                    };

                                    NavigationProcessor.GetNodeForNavAction(navAction, activity, node =>
                                    {
                                        if (node != null)
                                        {
                                            // Starting activities is posted to the UI thread.
                                            activity.RunOnUiThread(() =>
                                            {
                                                // A Link goes through the normal navigation intent.
                                                // Any other node opens a new ABS_Browser_Activity
                                                // that shows the node by its ID.
                                                if (node is Node.Link)
                                                {
                                                    NavigationProcessor.StartNavigationIntent(node, activity);
                                                }
                                                else
                                                {
                                                    var intentBrowser = new Intent();
                                                    intentBrowser.SetClass(activity, typeof (ABS_Browser_Activity));
                                                    intentBrowser.PutExtra("NodeID", node.ID);
                                                    activity.StartActivity(intentBrowser);
                                                }
                                            });
                                        }
                                    });

                                    // Enter is marked as consumed even though the lookup finishes
                                    // later, so the EditText's own Enter handling is skipped.
                                    e.Handled = true;
                                }
                            }
                        };
                    }

                    if (this.node.Tags.ContainsKey("Style.Cell.RequestFocus"))
                    {
                        editText.RequestFocus();
                    }

                    // Autocomplete needs both tags; with only one of them the field behaves as a
                    // plain text box.
                    if (this.node.Tags.ContainsKey("Style.Cell.AutoCompleteParentID") && this.node.Tags.ContainsKey("Style.Cell.PostbackUri"))
                    {
                        isAutoComplete = true;

                        if (this.node.Tags.ContainsKey("Style.Cell.RetainFocus"))
                        {
                            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                            // The soft keyboard is requested at once so the field stays ready for
                            // typing.
                            inputMethodManager.ShowSoftInput(editText, ShowFlags.Implicit);
                        }

                        if (this.node.Tags.ContainsKey("Style.Cell.AutoCompleteDelay"))
                        {
                            // A value that does not parse falls back to 1 second.
                            if (!int.TryParse(this.node.Tags["Style.Cell.AutoCompleteDelay"], out autoCompleteDelay))
                            {
                                autoCompleteDelay = 1;
                            }
                        }

                        string postBackUri = this.node.Tags["Style.Cell.PostbackUri"];

                        activity.activityUpdatingDisabled = true;

                        timerAutoComplete = new System.Timers.Timer();
                        // Worked values: a tag of "3" gives 3000 ms. "abc", "0" and "-2" all end
                        // up as 1, which gives 1000 ms. With no tag the field stays 0 and also
                        // becomes 1000 ms.
                        if (autoCompleteDelay <= 0) autoCompleteDelay = 1;
                        timerAutoComplete.Interval = autoCompleteDelay * 1000;
                        timerAutoComplete.Elapsed += delegate (object tsender, ElapsedEventArgs te)
                        {
                            // Disabling the timer first makes each Start fire only once.
                            timerAutoComplete.Enabled = false;
                            // If a postback is already running, this tick is dropped rather than
                            // queued.
                            if (!isGettingResults)
                            {
                                isGettingResults = true;
                                activity.RunOnUiThread(() =>
                                {
                                    // show loading spinner before making requests
                                    progressBar.Visibility = ViewStates.Visible;
                                });
                                // Results come back through the async callback. The second lambda
                                // is the failure path, and it only resets the state.
                                NodeFactory.FetchNodesWithPartUri(activity, postBackUri, async results =>
                                {
                                    try
                                    {
                                        if (results != null && results.Count() > 0)
                                        {
                                            // Single needs exactly one node with an empty or
                                            // whitespace ParentID. Zero or several such nodes
                                            // throw, and the catch below absorbs that by resetting
                                            // the flags without updating the view.
                                            activity.nodeRoot = results.Single(n => string.IsNullOrWhiteSpace(n.ParentID));
                                            // Takes the root's direct children, sorts them by
                                            // SortOrder and then Name, and removes duplicates by
                                            // ID, keeping the first one.
                                            activity.listChildren = results.Where(n => n.ParentID == activity.nodeRoot.ID).OrderBy(n => n.SortOrder).ThenBy(n => n.Name).ToList().DistinctBy(p => p.ID);

                                            // Awaited, so the UI update below is queued only after
                                            // the store has taken the results.
                                            await app.NodeStore.Add(results, true, false, false, true); // overrite with local results

                                            activity.RunOnUiThread(() =>
                                            {
                                        
                                                // hide loading spinner after results have been retrieved
                                                progressBar.Visibility = ViewStates.Invisible;
                                                activity.SetActivityProperties(activity.nodeRoot);

                                                // The list fragment is found by the tag "list". If
                                                // it is missing, only the activity properties are
                                                // refreshed.
                                                CoreListFragment fragment = (CoreListFragment)activity.SupportFragmentManager.FindFragmentByTag("list");
                                                if (fragment !=null)
                                                {
                                                    fragment.UpdateViewData();
                                                } 
                                            });

                                        }
                                        // Reset here for both non-empty and empty results, so the
                                        // next edit can start a new request.
                                        isGettingResults = false;
                                        timerAutoComplete.Stop();
                                    }
                                    catch 
                                    {
                                        isGettingResults = false;
                                        timerAutoComplete.Stop();
                                    }
                                }, ex =>
                                {
                                    isGettingResults = false;
                                    timerAutoComplete.Stop();
                                });
                            }
                        };
                    }
                }

                // Runs after every change, including changes made by code such as PopulateEditText
                // or auto-clear. Saving and javascript scheduling happen only while the box has
                // focus; the autocomplete and auto-advance checks run in any case.
                editText.AfterTextChanged += delegate(object sender, Android.Text.AfterTextChangedEventArgs e)
                {
                        if (editText.HasFocus)
                        {
                            // Scrolling happens only for autocomplete fields that carry
                            // Style.Cell.ScrollToTop.
                            if (isAutoComplete && this.node.Tags != null && this.node.Tags.ContainsKey("Style.Cell.ScrollToTop")) ScrollEditTextToTop();

                            if (!string.IsNullOrEmpty(nodeTextBox.ValidationRegex))
                            {
                                // apply regex validation for form, based on Header JSON "ValidationRegex"

                                Regex r = new Regex(nodeTextBox.ValidationRegex, RegexOptions.IgnoreCase);

                                // Matching ignores case and is not anchored unless the pattern is.
                                // For example, with "^[a-z]{3}$" the text "AbC" is saved as typed,
                                // while "Ab" turns the box red and saves an empty string.
                                if (r.IsMatch(editText.Text))
                                {
                                    if (!storeLocalOnly)
                                        app.FormValues[nodeTextBox.ID] = editText.Text;
                                    else app.FormValuesLocal[nodeTextBox.ID] = editText.Text;
                                    // Passing null removes the red tint that a failed match left.
                                    editText.Background.SetColorFilter(null);
                                }
                                else
                                {
                                    // The tint is drawn over the existing background, so the
                                    // widget keeps its shape.
                                    editText.Background.SetColorFilter(Color.Red, PorterDuff.Mode.SrcAtop);
                                    if (!storeLocalOnly)
                                        app.FormValues[nodeTextBox.ID] = string.Empty;
                                    else app.FormValuesLocal[nodeTextBox.ID] = string.Empty;
                                }

                                // An empty box is never shown red, but the value saved above for
                                // it is still the empty string.
                                if (editText.Text.Length == 0) editText.Background.SetColorFilter(null);
                            }
                            else
                            {
                                // no validation, simply save value
                                if (!storeLocalOnly)
                                    app.FormValues[nodeTextBox.ID] = editText.Text;
                                else app.FormValuesLocal[nodeTextBox.ID] = editText.Text;
                            }


                            if (updateContentOnChange)
                            {
                                // update list according to javascript rules
                                if (timerUpdateJavascript != null)
                                {
                                    // Stop then Start restarts the countdown, which is how each
                                    // keystroke pushes the javascript run back by another 500 ms.
                                    timerUpdateJavascript.Stop();
                                    timerUpdateJavascript.Start();
                                }
                            }
                        }


                        // Starts the one-shot autocomplete countdown. This happens whether or not
                        // the box has focus, but only after a touch.
                        if (isAutoComplete && editTextClicked)
                        {
                            timerAutoComplete.Start();    
                        }


                        // if needed, goes to the next form control when this control has reached max char count, based on FormHidden.MaxChars
                        if (autoFocusNextControl)
                        {
                            // Example: with MaxChars "16", typing the 16th character makes the
                            // length equal maxChars, so focus moves to the next view on the right
                            // and javascript is re-run. If no view is found to the right, nothing
                            // happens.
                            if (maxChars != 0 && editText.Text.Length == maxChars)
                            {
                                var nextView = editText.FocusSearch(FocusSearchDirection.Right);

                                if (nextView != null)
                                {
                                    nextView.RequestFocus();
                                    ReevaluateJavascriptContentOnChange();
                                }
                            }
                        }

                };

                // Fires both when focus is gained and when it is lost, so both cases re-run
                // javascript when UpdateContentOnChange is set.
                editText.FocusChange += delegate(object sender, View.FocusChangeEventArgs e) {
                    if (updateContentOnChange)
                    {
                        ReevaluateJavascriptContentOnChange();
                    }
                };

                // attempt to map editText to label, for accessibility
                try {
                    // Links the label to the field for accessibility services; a failure is
                    // ignored.
                    textTitle.LabelFor = editText.Id;
                } catch{}

                CheckPinning();

                // Wraps the node and tag name in a Java object so the view's Tag can carry them.
                // UpdateContent replaces it with the newer node.
                var fragmentViewTag = new FragmentViewTag(this.node, this.tagName);
                this.fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);
            }    

            return this.fragmentView;
        }
        /// <summary>
        /// Returns false so the EditText still does its normal focus and cursor handling after the
        /// touch is recorded.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            SetOnTouchProperties();
            return false;
        }

        /// <summary>
        /// With an accessibility service, activation may come as a click rather than a touch, so
        /// the same bookkeeping is attached to Click.
        /// </summary>
        private void SetAccessibilityOnClickListener()
        {
            // when Talkback is enabled, editText requires the touch accessibility event for updating in same manner as normal, also for autocomplete functionality

            try
            {


                AccessibilityManager manager = (AccessibilityManager)activity.GetSystemService(Context.AccessibilityService);

                // Checked only once at creation; turning accessibility on later adds no handler.
                if (manager.IsEnabled)
                {
                    editText.Click += delegate(object sender, EventArgs e)
                    {
                        SetOnTouchProperties();
                    };

                }
            }
            catch {}

        }

        /// <summary>
        /// Shared by touch and accessibility click: it enables autocomplete, records this control
        /// as the one with focus, and clears the text if auto-clear is on.
        /// </summary>
        private void SetOnTouchProperties()
        {
            editTextClicked = true;

            app.FormControlWithFocusID = node.ID;

            if (autoClearTextOnFocus)
            {
                editText.Text = string.Empty;
                // Clearing the text raises AfterTextChanged, which also saves the empty value
                // through the normal path if the box already has focus.
                app.FormValues[node.ID] = string.Empty;
                ReevaluateJavascriptContentOnChange();
            }
        }

        /// <summary>
        /// Scrolls the parent list so this field sits at the top. It is posted to the UI thread,
        /// and any failure is ignored.
        /// </summary>
        private void ScrollEditTextToTop()
        {
            activity.RunOnUiThread(() =>
            {
                try
                {
                    // get list fragment
                    CoreListFragment fragment;
    
                    try
                    {
                        // An explicit cast throws when the parent is not a CoreListFragment, and
                        // the fallback then tries the grandparent. A null parent casts to null and
                        // skips the scroll.
                        fragment = (CoreListFragment)this.ParentFragment;
                    }
                    catch 
                    {
                        fragment = (CoreListFragment)this.ParentFragment.ParentFragment;

                    }

                    if (fragment != null)
                    {

                        // The scroll position is the field's offset from the root view, not from
                        // its direct parent.
                        int relativeTop = GetRelativeTop(editText);

                        fragment.scrollView.ScrollTo(0, relativeTop);
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Adds up Top values while walking up the parents until a parent is the root view. For
        /// example, a field at Top 20 in a layout at Top 300 whose parent is the root gives 320. It
        /// is called only from ScrollEditTextToTop, whose catch absorbs any exception.
        /// </summary>
        private int GetRelativeTop(View myView)
        {
            if (myView.Parent == myView.RootView)
                return myView.Top;
            else
                return myView.Top + GetRelativeTop((View)myView.Parent);
        }

        /// <summary>
        /// With firstRun true, it finds the widgets and applies every tag-driven style. With false,
        /// as UpdateContent passes, it only rebuilds cellStyles and reapplies the container styles.
        /// </summary>
        public void SetUpView(bool firstRun = true)
        {
            cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

            if (firstRun)
            {
                textTitle = this.fragmentView.FindViewById(Resource.Id.title) as TextView;
                editText = this.fragmentView.FindViewById(Resource.Id.formTextbox) as EditText;
                progressBar = this.fragmentView.FindViewById(Resource.Id.progressBar) as ProgressBar;
                textTitle.Text = this.node.Name;

                // The cell foreground colour is checked after the body colour, so it wins when
                // both are set.
                var textColor = string.Empty;

                // style Node: "style.body.forecolor"
                if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor))
                    textColor = activity.styleBodyForegroundColor;


                // style Node: "style.cell.forecolor"
                if (!string.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor))
                    textColor = cellStyles.strStyleCellForegroundColor;


                // style Node :"style.cell.hidelabel" / "style.cell.hidenativewidgets"
                if (!string.IsNullOrEmpty(cellStyles.strStyleCellHideLabel))
                {
                    // Only the value "1" hides the label; its text then becomes the EditText's
                    // hint so the field still has a prompt.
                    if (cellStyles.strStyleCellHideLabel == "1")
                    {  
                        this.textTitle.Visibility = ViewStates.Gone;
                        editText.Hint = node.Name;

                        // style Node: Style.Cell.HintTextColor

                        if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.HintTextColor"))
                        {
                            try {
                                // ParseColor throws on a string it cannot read. The catch then
                                // keeps the default hint colour.
                                editText.SetHintTextColor(Android.Graphics.Color.ParseColor(node.Tags["Style.Cell.HintTextColor"]));
                            } catch {}
                        }
                    }
                }  

                // style Node: Style.Cell.ForeColor
                if (!string.IsNullOrEmpty(textColor))
                {
                    // The same colour goes to both the label and the typed text.
                    var colorFromHex = Utilities.GetColorFromHexString(textColor);
                    this.textTitle.SetTextColor(colorFromHex);
                    editText.SetTextColor(colorFromHex);
                }

                // style Node: Style.Cell.Font.Size
                if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
                {
                    // The same converted size goes to the label and the field so they match.
                    this.textTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
                    editText.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
                }

                try
                {
                    // style Node: Style.Cell.HideNativeWidgets
                    if (!string.IsNullOrEmpty(cellStyles.strStyleCellHideNativeWidgets))
                    {
                        // Any non-empty value removes the background drawable.
                        editText.SetBackgroundDrawable(null);
                    }
                }
                catch(Exception ex)
                {

                }

                try {
                    // style Node: Style.Cell/Text.FontName
                    if (node.Tags.ContainsKey("Style.Cell.FontName")) {
                        
                        // ".ttf" is added to the tag value, so "MyFont" loads "MyFont.ttf". If
                        // null comes back, the default typeface stays.
                        var typeFace = app.GetTypeFace(this.activity, node.Tags["Style.Cell.FontName"] + ".ttf");

                        if (typeFace != null) {
                            this.textTitle.SetTypeface(typeFace, TypefaceStyle.Normal);
                            this.editText.SetTypeface(typeFace, TypefaceStyle.Normal);
                        }
                    }
                } catch {}

                // The text is filled in before the StringType switch, so the Uppercase case below
                // also applies to the loaded value.
                PopulateEditText();

                //Style.ReadOnly
                if(nodeTextBox.ReadOnly)
                {
                    editText.Enabled = false;
                }
                else
                {
                    editText.Enabled = true;
                }

                // More than one line makes the field multi-line with that many lines. Otherwise
                // the layout's setting stays.
                if (nodeTextBox.Lines > 1)
                {
                    editText.SetLines(nodeTextBox.Lines);
                    editText.SetSingleLine(false);
                }

                if (nodeTextBox.StringType != null)
                {
                    // style Node :"StringType" "Text","Numeric", "Email", "Uppercase"

                    switch (nodeTextBox.StringType)
                    {
                        // Matching is case-sensitive; a value outside these four leaves the
                        // InputType unchanged.
                        case "Text":
                            editText.InputType = Android.Text.InputTypes.ClassText;
                            break;
                        
                        case "Numeric":
                            // Numeric entry uses the phone input class, which brings up a dial-pad
                            // keyboard.
                            editText.InputType = Android.Text.InputTypes.ClassPhone;
                            break;
                        
                        case "Email":
                            editText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions | Android.Text.InputTypes.TextVariationEmailAddress;
                            break;
                        
                        case "Uppercase":
                            // Existing text is uppercased once here. New typing is capitalised by
                            // the CapCharacters flag.
                            editText.Text = editText.Text.ToUpper();
                            editText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapCharacters;
                            break;
                    }
                } 
                else
                {
                    // handle null instances of StringType by setting it as Text

                    editText.InputType = Android.Text.InputTypes.ClassText;
                }

                // Applied after StringType, so a password field's InputType replaces whatever the
                // switch set.
                if (nodeTextBox.Password)
                {
                    // masking sensitive data
                    editText.TransformationMethod = PasswordTransformationMethod.Instance;
                    editText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions | Android.Text.InputTypes.TextVariationPassword;
                }
                else
                {
                    editText.TransformationMethod = null;
                }

                // move cursor to end of edittext value
                var intEditTextLength = editText.Text.Length;
                // Setting start and end to the text length puts the cursor after the last
                // character with nothing selected.
                editText.SetSelection(intEditTextLength, intEditTextLength);
               
                try {

                    // set which control to go to when this one gets filled up
                    // eg. entering creditcard number, when it gets to 16 characters, it will bring you to the expiry date EditTet on keysboard, so you dont have to close the keyboard

                    if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.MaxChars")) {


                        // A failed parse sets maxChars to 0, which leaves both the length filter
                        // and auto-advance off.
                        if (int.TryParse(node.Tags["Style.Cell.MaxChars"], out maxChars))
                        {
                            if (maxChars != 0)
                            {
                                // The filter stops input beyond maxChars, so the auto-advance
                                // check fires at exactly that length.
                                editText.SetFilters(new Android.Text.IInputFilter[] {new Android.Text.InputFilterLengthFilter(maxChars)});

                            }
                        }
                    }
                } catch {}

                try {
                    // Only the tag's presence matters; the flag is read by the AfterTextChanged
                    // handler.
                    if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.AutoFocusNextControl"))
                    {
                            autoFocusNextControl = true;
                    }
                } catch {}

                try {
                    // Only the tag's presence matters; SetOnTouchProperties clears the field when
                    // it is set.
                    if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.AutoClearTextOnFocus"))
                    {
                        autoClearTextOnFocus = true;
                    }
                } catch {}

                try {
                    if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.TextAlign"))
                    {
                        // The values are matched case-sensitively; anything other than "left",
                        // "center" or "right" keeps the layout gravity.
                        switch(node.Tags["Style.Cell.TextAlign"])
                        {
                            case "left":
                                editText.Gravity = GravityFlags.Left;
                                break;
                            case "center":
                                editText.Gravity = GravityFlags.CenterHorizontal;
                                break;
                            case "right":
                                editText.Gravity = GravityFlags.Right;
                                break;
                        }
                    }
	
                } catch {}



                // accessibility for elements that do not have a title label

                if (node.HasTags() && node.Tags.ContainsKey("Style.Accessibility.Label"))
                {                   
                    // Gives screen readers a description when the label is hidden or missing.
                    editText.ContentDescription = node.Tags["Style.Accessibility.Label"];
                }

            }
        }

        /// <summary>
        /// Swaps in a new node, re-runs its javascript if it was evaluated before, refreshes the
        /// view tag, and restyles the container unless this is an autocomplete field. Any exception
        /// is swallowed.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
            try {
            
                node = _node;
                nodeTextBox = this.node as Node.FormControls.TextBox;

                // Javascript is re-run only for nodes that were evaluated before, and only while
                // the fragment is active.
                if (hasEvaluatedJavascript)
                {
                    // evaluate javascript for populate / visibility options
                    if (fragmentIsActive)
                    {
                        var foundNode = app.NodeStore.NodeWithID(node.ID);
                        var foundNodeParent = app.NodeStore.NodeWithID(node.ParentID);

                        // An Orderable parent is passed along with the activity's
                        // orderableToAddCount; otherwise null and 0 are passed.
                        if (foundNodeParent is Node.Orderable)
                        {
                            var parentOrderable = (Node.Orderable)foundNodeParent;
                            node = Utilities.EvaluateNodeJavascript(app, foundNode,parentOrderable, activity.orderableToAddCount);
                            hasEvaluatedJavascript = true;
                        }
                        else
                        {
                            node = Utilities.EvaluateNodeJavascript(app, foundNode, null, 0);
                            hasEvaluatedJavascript = true;
                        }
                    }
                }
            
                var fragmentViewTag = new FragmentViewTag(node, this.tagName);
                this.fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);
            
                // Autocomplete fields are not restyled here. Non-autocomplete fields get the
                // container styles reapplied on the UI thread.
                if (!isAutoComplete)
                {
                    activity.RunOnUiThread(() =>
                    {
                        cellStyles = new BrowserViewHelper.CellStyle(node);
                        BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);
                        SetUpView(false);
                    });
                }
            }
            catch {}
        }

        /// <summary>
        /// Precedence is: a non-blank stored value, then the node's Value, then the current text.
        /// For example, a stored "  " with a Value of "abc" shows "abc". The final non-blank text
        /// is then written back to the store, so the store holds what is on screen.
        /// </summary>
        public void PopulateEditText()
        {
            var formValue = string.Empty;

			if (!storeLocalOnly)
				formValue = app.FormValues.ContainsKey(nodeTextBox.ID) ? app.FormValues[nodeTextBox.ID] : string.Empty;
			else
				formValue = app.FormValuesLocal.ContainsKey(nodeTextBox.ID) ? app.FormValuesLocal[nodeTextBox.ID] : string.Empty;

			if (!string.IsNullOrWhiteSpace(formValue))
            {
                editText.Text = formValue;
            }
            else if (!string.IsNullOrEmpty(nodeTextBox.Value))
            {
                editText.Text = nodeTextBox.Value;
            }

			if (!string.IsNullOrWhiteSpace(editText.Text))
			{
				if (!storeLocalOnly)
					app.FormValues[nodeTextBox.ID] = editText.Text;
				else app.FormValuesLocal[nodeTextBox.ID] = editText.Text;
			}
        }

        /// <summary>
        /// Unlike PopulateEditText, this ignores the node's Value and only restores a non-blank
        /// stored value.
        /// </summary>
        public void PopulateEditTextOnResume()
        {
            var formValue = string.Empty;

			if (!storeLocalOnly)
				formValue = app.FormValues.ContainsKey(nodeTextBox.ID) ? app.FormValues[nodeTextBox.ID] : string.Empty;
			else
				formValue = app.FormValuesLocal.ContainsKey(nodeTextBox.ID) ? app.FormValuesLocal[nodeTextBox.ID] : string.Empty;

			if (!string.IsNullOrWhiteSpace(formValue))
			{
				editText.Text = formValue;
			}

			// The text is written back only if a key for this control already exists; no new entry
			// is created.
			if (!storeLocalOnly)
			{
				if (app.FormValues.ContainsKey(nodeTextBox.ID))
				{
					if (!string.IsNullOrWhiteSpace(editText.Text))
					{
						app.FormValues[nodeTextBox.ID] = editText.Text;
					}
				}
			}
			else
			{
				if (app.FormValuesLocal.ContainsKey(nodeTextBox.ID))
				{
					if (!string.IsNullOrWhiteSpace(editText.Text))
					{
						app.FormValuesLocal[nodeTextBox.ID] = editText.Text;
					}
				}
			}
			     
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
        }

        public override void OnResume()
        {
            base.OnResume();

			// Stored values are re-synced before any UpdateContent below, so text saved while
			// paused shows again.
			PopulateEditTextOnResume();

            if (timerAutoComplete != null && timerAutoComplete.Enabled)
            {
                timerAutoComplete.Start();
            }

            // UpdateContent runs only if fragmentIsActive was already true when this resume began.
            // The flag is set only after this check.
            if (hasEvaluatedJavascript)
            {
                if(fragmentIsActive)
                {
                    UpdateContent(node);
                }
            }

            fragmentIsActive = true;
        }

        public override void OnPause ()
        {
            base.OnPause ();

            if (timerAutoComplete != null && !timerAutoComplete.Enabled)
            {
                timerAutoComplete.Stop();
            }
        }

        /// <summary>
        /// Stops and disposes whichever timers were created, then removes the stored value when the
        /// node asks for it.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (timerAutoComplete != null)
            {
                timerAutoComplete.Stop();
                timerAutoComplete.Dispose();
            }

            if (timerUpdateJavascript != null)
            {
                timerUpdateJavascript.Stop();
                timerUpdateJavascript.Dispose();
            }

            // Style.Cell.DeleteValueOnDestroy == 1
            //
            // For multi cell views, when this view is added multiple times, will not get its value removed from form globals when child view is deleted, this is required,
            // as when the parent view is deleted (user clicks back), it wil request FormVIewModel, which will request this control to collect its value, even though
            // its child has been deleted eg. "FormHidden_ChildContainer"
            // when this field is not null, does not set App.FormValues to empty string, will retain its reference, and it will automatically be set to null again on view creation.

            // however, we do not want to set Style.Cell.DeleteValueOnDestroy == 1 in cases where we do not want the application to forget the value of a control when it is destroyed
            // eg. list of multiple form selects. we would want to retain the value of some of them, while we want to forget the value of other pretty arbitary fields when not in use

            if (app != null && node != null && node.HasTags() && node.Tags.ContainsKey("Style.Cell.DeleteValueOnDestroy") && node.Tags["Style.Cell.DeleteValueOnDestroy"] == "1")
            {
                // clearing may throw for FormHidden_Child items which get initialized multiple times
                try {
                    // Removes the ID from both dictionaries whichever store was in use; a missing
                    // key makes Remove return false instead of throwing.
                    app.FormValues.Remove(nodeTextBox.ID);
                    app.FormValuesLocal.Remove(nodeTextBox.ID);
                } catch {}
            }
        }

    }
}
