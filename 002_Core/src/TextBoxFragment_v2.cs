/*
 * Renders a form text box node as an EditText next to a hidden progress spinner, and mirrors the
 * text into app.FormValues under the node's ID. OnCreateView creates the views and calls SetUpView
 * for sizing, styling, input type and the initial value; OnResume refills the field from
 * FormValues. When tags give both an autocomplete parent and a postback URI, a text change starts
 * a System.Timers.Timer, and its Elapsed handler fetches nodes from that URI, adds them to the
 * node store and, on a CycleHireActivity host, refreshes its list. A validation regex on the node
 * tints a non-matching field red and stores an empty value.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Text.Method;
using Android.Text;
using System.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace Core
{
	public class TextBoxFragment_v2 : BaseFragment_v2
	{

		public Node.FormControls.TextBox nodeTextBox;
		EditText editText;
		public ProgressBar progressBar;
		public LinearLayout layoutProgressBar;
		public LinearLayout layoutEditText;

        bool isAutoComplete = false;
        /// <summary>
        /// The delay is in seconds and becomes the timer interval in milliseconds.
        /// </summary>
        int autoCompleteDelay = 1;
        /// <summary>
        /// Static, so it is shared by every TextBoxFragment_v2 and holds the last text seen by any
        /// of them.
        /// </summary>
        static string inputtedValue = string.Empty;
        /// <summary>
        /// Prevents a second fetch from starting while one is in flight. The success, catch and
        /// error paths each clear it.
        /// </summary>
        bool isGettingResults = false;
        System.Timers.Timer timerAutoComplete;

        bool isInToolbar;

		/// <summary>
		/// isInToolbar defaults to false; when true, SetUpView applies the compact toolbar layout.
		/// </summary>
		public static TextBoxFragment_v2 newInstance(INode node, float parentRowWidth, int nodePercentageWidth, bool isInToolbar = false)
		{
			TextBoxFragment_v2 fragment = new TextBoxFragment_v2();
			fragment.node = node;
			fragment.rowWidth = parentRowWidth;
			fragment.nodePercentageWidth = nodePercentageWidth;
            fragment.isInToolbar = isInToolbar;
			return fragment;
		}

		public override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			base.OnSaveInstanceState(savedInstanceState);
		}

		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach (context);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            View view = InitialiseBaseLayout(inflater, container, savedInstanceState);

            try{
			// A node that is not a TextBox leaves nodeTextBox null, so SetUpView throws into the
			// empty catch and the base view is returned without the text handler.
			nodeTextBox = node as Node.FormControls.TextBox;
			layoutEditText = new LinearLayout(this.Context);
			editText = new EditText (this.Context);
			layoutEditText.AddView (editText);
            layoutInner.AddView(layoutEditText);


			layoutProgressBar = new LinearLayout(this.Context);
			progressBar = new ProgressBar (this.Context);
			layoutProgressBar.AddView (progressBar);
			layoutInner.AddView (layoutProgressBar);

			// Must follow the view creation above, because SetUpView sets layout params on all
			// four views and fills the text.
			SetUpView ();

            if (node.Tags != null)
            {
                if (node.Tags.ContainsKey("Style.Cell.AutoCompleteParentID") && node.Tags.ContainsKey("Style.Cell.PostbackUri"))
                {
                    isAutoComplete = true;
                    if (node.Tags.ContainsKey("Style.Cell.AutoCompleteDelay"))
                    {
                        // TryParse writes 0 on failure, hence the reset to 1. A parsed value of 0
                        // or less makes the Interval setter throw, and the outer catch then skips
                        // attaching the text handler.
                        if (!Int32.TryParse(node.Tags["Style.Cell.AutoCompleteDelay"], out autoCompleteDelay))
                        {
                            autoCompleteDelay = 1;
                        }
                    }

                    string strQuery = node.Tags["Style.Cell.PostbackUri"];
                    timerAutoComplete = new System.Timers.Timer();
                    // For example, a delay of "2" gives 2000 ms.
                    timerAutoComplete.Interval = autoCompleteDelay * 1000;
                    timerAutoComplete.Elapsed += (tsender, te) =>
                    {
                        // Disabling the timer first makes each Start produce a single fetch, even
                        // though the timer repeats by default.
                        timerAutoComplete.Enabled = false;
                        if (!isGettingResults)
                        {
                            isGettingResults = true;
                            // Elapsed runs on a thread-pool thread, so view changes are posted
                            // with RunOnUiThread.
                            Activity.RunOnUiThread(() => progressBar.Visibility = ViewStates.Visible);
                            NodeFactory.FetchNodesWithPartUri(Activity, strQuery, async (results) =>
                            {
                                try
                                {
                                    if (results != null && results.Count() > 0)
                                    {
                                        // The first result goes to analytics. All results go to
                                        // the node store, and the results after the first are
                                        // handed to the list refresh.
                                        baseActivity.ProcessAnalyticsNode(results.FirstOrDefault());
                                        app.NodeStore.Add(results, true, false, false, true);

                                        List<string> listFragmentIDsToKeep = new List<string>();
                                        // This node's ID is passed in the list of IDs to keep
                                        // during the refresh.
                                        listFragmentIDsToKeep.Add(node.ID);
                                        Activity.RunOnUiThread(() =>
                                        {
                                            progressBar.Visibility = ViewStates.Invisible;
                                        });
                                        // This is an exact type comparison, so a host derived from
                                        // CycleHireActivity is not refreshed.
                                        if (baseActivity.GetType() == typeof(CycleHireActivity))
                                        {
                                            var cycleHireActivity = (CycleHireActivity)baseActivity;
                                            cycleHireActivity.RefreshSingleList(results.Skip(1), listFragmentIDsToKeep);
                                        }
                                    }
                                    // Resetting the flag and stopping the timer lets the next edit
                                    // start a new fetch.
                                    isGettingResults = false;
                                    timerAutoComplete.Stop();
                                }
                                catch
                                {
                                    isGettingResults = false;
                                    timerAutoComplete.Stop();
                                }
                            }, (error) =>
                            {
                                isGettingResults = false;
                                timerAutoComplete.Stop();
                            });
                        }
                    };
                }
            }

            editText.AfterTextChanged += (object sender, global::Android.Text.AfterTextChangedEventArgs e) =>
			{
				// Only edits made while the field has focus are validated and stored. Text set
				// while unfocused, as by PopulateEditText, bypasses this block.
				if(editText.HasFocus)
				{
					// Keeps the caret at the end of the text after each change.
					editText.SetSelection (editText.Text.Length);

					if (!String.IsNullOrEmpty (nodeTextBox.ValidationRegex)) 
					{
						// Matching ignores case, and IsMatch succeeds on a match anywhere in the
						// text unless the pattern is anchored. With ^\d+$, the text "12a" is
						// tinted red and stored as empty.
						Regex regex = new Regex (nodeTextBox.ValidationRegex, RegexOptions.IgnoreCase);
						if (regex.IsMatch(editText.Text)) 
						{
							app.FormValues [nodeTextBox.ID] = editText.Text;
							editText.Background.SetColorFilter (null);
						} 
						else 
						{
							editText.Background.SetColorFilter (Color.Red, PorterDuff.Mode.SrcAtop);
							app.FormValues [nodeTextBox.ID] = string.Empty;
						}
						// An empty field never shows the red tint, although its stored value still
						// depends on whether the regex matched.
						if (editText.Text.Length == 0)
							editText.Background.SetColorFilter (null);
					} 
					else
					{
						app.FormValues [nodeTextBox.ID] = editText.Text;
					}
				}

                if (isAutoComplete)
                {
                    editText.SetSingleLine(true);
                    // The fetch is scheduled only when the text differs from the last value
                    // recorded in the shared static.
                    if (inputtedValue != editText.Text)
                        timerAutoComplete.Start();
                }
                // This is recorded whether or not the field had focus.
                inputtedValue = editText.Text;
            };
            }
            catch
            {
            }

            return view;
		}

		public override void OnResume()
		{
			base.OnResume ();

			// Restores text kept in FormValues while the fragment was paused.
			PopulateEditTextOnResume ();
		}

        public void SetUpView()
        {
            // Converts dp to pixels; at density 2.0, these are 112, 440 and 80 px.
            var dpIconSize = (int)(56 * Activity.Resources.DisplayMetrics.Density + 0.5f);
            var dpEditTextWidth = (int)(220 * Activity.Resources.DisplayMetrics.Density + 0.5f);
            var dpProgressBarSize = (int)(40 * Activity.Resources.DisplayMetrics.Density + 0.5f);

            RelativeLayout.LayoutParams paramsProgressParentLayout = new RelativeLayout.LayoutParams(dpIconSize, dpIconSize);
            paramsProgressParentLayout.AddRule(LayoutRules.CenterVertical);
            paramsProgressParentLayout.AddRule(LayoutRules.AlignParentRight);
            layoutProgressBar.SetGravity(GravityFlags.CenterVertical);
            layoutProgressBar.LayoutParameters = paramsProgressParentLayout;
            layoutProgressBar.SetPadding(0, 0, 0, 0);
            LinearLayout.LayoutParams paramsProgress = new LinearLayout.LayoutParams(dpProgressBarSize, dpProgressBarSize);
            progressBar.LayoutParameters = paramsProgress;
            progressBar.SetPadding(0, 0, (int)(10 * Activity.Resources.DisplayMetrics.Density + 0.5f), 0);
            // Invisible rather than Gone, so the spinner keeps its space and the edit box does not
            // shift when it appears.
            progressBar.Visibility = ViewStates.Invisible;

            // The edit box is a fixed 220 dp wide and as tall as the 56 dp icon slot.
            RelativeLayout.LayoutParams paramsParentLayout = new RelativeLayout.LayoutParams(dpEditTextWidth, dpIconSize);
            paramsParentLayout.AddRule(LayoutRules.CenterVertical);
            layoutEditText.SetGravity(GravityFlags.CenterVertical);
            layoutEditText.LayoutParameters = paramsParentLayout;
            editText.SetTextSize(ComplexUnitType.Sp, 15);
            editText.Hint = node.Name;

            if (node.HasTags())
            {
                if (node.Tags.ContainsKey("Style.Cell.CenterVertically"))
                {
                    layoutInner.SetVerticalGravity(GravityFlags.CenterVertical);
                }

                if (node.Tags.ContainsKey("Style.Cell.ForegroundColor"))
                {
                    // This colour is parsed with Utilities.GetColorFromHexString, not
                    // Color.ParseColor as elsewhere.
                    Android.Graphics.Color textColour = Utilities.GetColorFromHexString(node.Tags["Style.Cell.ForegroundColor"]);
                    editText.SetTextColor(textColour);
                }
                if (node.Tags.ContainsKey("Style.Cell.FontSize"))
                {
                    editText.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.FontSize"]));
                }
                if (node.Tags.ContainsKey("Style.Cell.FontName"))
                {
                    try
                    {
                        // This local app hides the inherited field and is cast from the activity's
                        // Application.
                        var app = (CoreApplication)this.Activity.Application;
                        Typeface tf = app.GetTypeFace(this.Activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                        if (tf != null) editText.SetTypeface(tf, TypefaceStyle.Normal);
                    }
                    catch
                    {
                        
                    }
                }
            }
            if (nodeTextBox.ReadOnly)
            {
                editText.Enabled = false;
            }
            else
            {
                editText.Enabled = true;
            }

            if (nodeTextBox.Lines > 1)
            {
                // Only values above 1 switch to multi-line; otherwise the default line settings
                // stay.
                editText.SetLines(nodeTextBox.Lines);
                editText.SetSingleLine(false);
            }
            if (nodeTextBox.StringType != null)
            {
                // An unrecognised StringType leaves the EditText's existing input type unchanged.
                switch (nodeTextBox.StringType)
                {
                    case "Text":
                        editText.InputType = InputTypes.ClassText;
                        break;
                    case "Numeric":
                        editText.InputType = InputTypes.ClassNumber;
                        break;
                    case "Email":
                        // The variation is combined with ClassText so the email keyboard applies.
                        editText.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress | InputTypes.TextFlagNoSuggestions;
                        break;
                    case "Uppercase":
                        // Uppercases only the text present now. PopulateEditText runs later, so
                        // the value it fills in is not converted; CapCharacters only affects the
                        // keyboard.
                        editText.Text = editText.Text.ToUpper();
                        editText.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
                        break;
                }
            }
            else
            {
                editText.InputType = InputTypes.ClassText;
            }

            // Runs after the StringType switch, so the password input type replaces whatever the
            // switch set.
            if (nodeTextBox.Password)
            {
                editText.TransformationMethod = PasswordTransformationMethod.Instance;
                editText.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword | InputTypes.TextFlagNoSuggestions;
            }
            else
            {
                editText.TransformationMethod = null;
            }

            int position = editText.Text.Length;
            // Places the caret at the end of the current text.
            editText.SetSelection(position, position);

            // Fills the field only after the input type is set.
            PopulateEditText ();

            if (isInToolbar)
            {
                // In toolbar mode the inner layout spans the full width at the icon height, with
                // no padding.
                RelativeLayout.LayoutParams paramsInnerLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, dpIconSize);
                paramsInnerLayoutParams.SetMargins(0, 0, 0, 0);
                layoutInner.LayoutParameters = paramsInnerLayoutParams;
                layoutInner.SetPadding(0, 0, 0, 0);
                layoutInner.SetVerticalGravity(GravityFlags.CenterVertical);

                if (baseActivity != null && baseActivity.GetType() == typeof(CycleHireActivity))
                {
                    var cycleHireActivity = (CycleHireActivity)baseActivity;
                    if (cycleHireActivity.toolbarBackgroundColour != null)
                    {
                        // The toolbar colour from a CycleHireActivity host becomes the background,
                        // and the text, hint and underline are switched to light colours to
                        // contrast with it.
                        layoutInner.SetBackgroundColor(Android.Graphics.Color.ParseColor(cycleHireActivity.toolbarBackgroundColour));
                        editText.SetHintTextColor(Android.Graphics.Color.LightGray);
                        editText.SetTextColor(Android.Graphics.Color.White);
                        editText.Background.SetColorFilter(Android.Graphics.Color.White, PorterDuff.Mode.SrcIn);
                    }
                }
            }
        }

        /// <summary>
        /// A non-blank value in FormValues wins, otherwise the node's default Value is used. Any
        /// non-blank result is written back, so with no stored value and a Value of "London", both
        /// the field and FormValues[ID] become "London". A whitespace-only stored value counts as
        /// absent.
        /// </summary>
        public void PopulateEditText()
        {
            string formValue = app.FormValues.ContainsKey(nodeTextBox.ID) ? app.FormValues[nodeTextBox.ID] : string.Empty;

            if (!string.IsNullOrWhiteSpace(formValue))
            {
                editText.Text = formValue;
            }
            else if (!String.IsNullOrEmpty(nodeTextBox.Value))
            {
                editText.Text = nodeTextBox.Value;
            }
            if (!string.IsNullOrWhiteSpace(editText.Text))
            {
                app.FormValues[nodeTextBox.ID] = editText.Text;
            }
        }

        /// <summary>
        /// Unlike PopulateEditText, this never falls back to the node's Value. It writes back only
        /// when the ID is already a key in FormValues.
        /// </summary>
        public void PopulateEditTextOnResume()
        {
            string formValue = app.FormValues.ContainsKey(nodeTextBox.ID) ? app.FormValues[nodeTextBox.ID] : string.Empty;

            if (!string.IsNullOrWhiteSpace(formValue))
            {
                editText.Text = formValue;
            }

            if (app.FormValues.ContainsKey(nodeTextBox.ID))
            {
                if (!string.IsNullOrWhiteSpace(editText.Text))
                {
                    app.FormValues[nodeTextBox.ID] = editText.Text;
                }
            }
        }
	}
}
