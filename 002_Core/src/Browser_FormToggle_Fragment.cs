/*
 * Shows a form toggle node as a labelled switch and keeps the application-wide FormValues map,
 * keyed by node ID, in step with it. OnCreateView inflates the layout, finds the title, icon and
 * switch, styles them through SetUpView and attaches a CheckedChange handler. OnResume then calls
 * SetToggleValue, which sets the switch from a value already in FormValues or, failing that, from
 * the node's state. Each change of the switch writes the node's OnValue or OffValue string into
 * FormValues. UpdateContent swaps in a new node and restyles on the UI thread without moving the
 * switch.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using Java.Net;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using Java.Lang;
using Exception = System.Exception;
using Uri = Android.Net.Uri;
using System.Threading.Tasks;

namespace Core
{
    public class Browser_FormToggle_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        public Node.FormControls.Toggle nodeToggle;
        public Switch toggleButton;
        public ImageView icon;
        public TextView textTitle;
        /// <summary>
        /// Set to true when the node carries the Style.FormControl.UpdateContentOnChange tag; only
        /// the key's presence counts, its value is never read.
        /// </summary>
        public bool updateContentOnChange = false;
        /// <summary>
        /// Parent width in pixels passed on to SetContainerStyles; stays 0 when newInstance is
        /// called without it.
        /// </summary>
        private float parentWidthPx;
        /// <summary>
        /// Kept after SetUpView so the CheckedChange handler can reapply it; set to empty when the
        /// node has no Style.Accessibility.Label tag.
        /// </summary>
        public string styleAccessibilityLabel;

        /// <summary>
        /// Only stores the node, tag name and parent width; no view exists until OnCreateView runs.
        /// </summary>
        public static Browser_FormToggle_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            Browser_FormToggle_Fragment fragment = new Browser_FormToggle_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;
            fragment.parentWidthPx = _parentWidthPx;

            return fragment;
        }
        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication) Activity.Application;

            fragmentView = inflater.Inflate(Resource.Layout.Fragment_FormToggle, container, false);
            // Runs before the node check, so anything it restores is seen by the code below.
            RestoreStateFromBundle(bundle, app);
            if (node != null)
            {
                icon = fragmentView.FindViewById(Resource.Id.m_imageView_iconImage) as ImageView;
                textTitle = fragmentView.FindViewById(Resource.Id.m_textView_textTitle) as TextView;
                toggleButton = fragmentView.FindViewById(Resource.Id.m_toggle_Switch) as Switch;

                // The node must be a Toggle, because SetUpView, the change handler and
                // SetToggleValue all read nodeToggle.
                nodeToggle = node as Node.FormControls.Toggle;
                // A styling failure is swallowed so the switch handler below is still attached.
                try
                {
                    SetUpView();
                }
                catch (Exception ex)
                {
                }

            
                if (node.Tags != null && node.Tags.ContainsKey("Style.FormControl.UpdateContentOnChange"))
                {
                    updateContentOnChange = true;
                }
                
                // On each change the matching string becomes this node's form value. For example,
                // if OnValue is "1", checking the switch stores "1" and unchecking it stores
                // OffValue.
                toggleButton.CheckedChange += (sender, e) => {

                    app.FormValues[nodeToggle.ID] = e.IsChecked ? nodeToggle.OnValue : nodeToggle.OffValue;

                    if(updateContentOnChange){
                        ReevaluateJavascriptContentOnChange();
                    }

                    // The label is written again after every change, so the switch's content
                    // description keeps the styled text.
                    if (!string.IsNullOrEmpty(styleAccessibilityLabel)) toggleButton.ContentDescription = styleAccessibilityLabel;
                };

                CheckPinning();

                // The node and tag name are wrapped because View.Tag only accepts a Java object.
                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

            }

            return fragmentView;
        }

        public void SetUpView()
        {
            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);


            // The cell's own colour takes precedence over the activity body colour; with neither
            // set, the title keeps the colour from its layout.
            string cellForegroundColor = string.Empty;
            if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor))
                cellForegroundColor = activity.styleBodyForegroundColor;
            if (!string.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor))
                cellForegroundColor = cellStyles.strStyleCellForegroundColor;

            // Only the exact value "1" hides the title; any other value leaves it visible.
            if (!string.IsNullOrEmpty(cellStyles.strStyleCellHideLabel))
            {
                if (cellStyles.strStyleCellHideLabel == "1")
                {
                    textTitle.Visibility = ViewStates.Gone;
                }
            }

            if (!string.IsNullOrEmpty(cellForegroundColor))
            {
                Android.Graphics.Color color = cellForegroundColor.GetColorFromHexString();
                textTitle.SetTextColor(color);
            }

            // A missing or failing font is ignored. The tag holds a bare font name, to which
            // ".ttf" is appended.
            try
            {
                if (node.Tags.ContainsKey("Style.Cell.FontName"))
                {
                    var tf = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                    if (tf != null)
                        textTitle.SetTypeface(tf, TypefaceStyle.Normal);
                }
            }
            catch (Exception ex)
            {

            }

            if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
            {
                textTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
            }

            textTitle.Text = nodeToggle.Name;
            

            // When the key is present but its value is empty, the icon keeps the visibility it was
            // inflated with.
            if (node.Tags.ContainsKey("Style.Icon"))
            {
                string strStyleIcon = node.Tags["Style.Icon"];
                if (!string.IsNullOrEmpty(strStyleIcon))
                {
                    // The icon is requested 60 density-independent pixels wide, for example 120 px
                    // on a screen with density 2.0.
                    int imgViewWidthPx = (int)(60 * Resources.DisplayMetrics.Density);
                    // Start returns at once, and GetImageViewImage puts the icon into the view
                    // when it arrives.
                    Task downloadImageTask = new Task(async () =>
                    {
                        await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, 0, true);
                    });
                    downloadImageTask.Start();

                    icon.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                icon.Visibility = ViewStates.Gone;
            }
         


            if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.OnText"))
            {
                toggleButton.TextOn = node.Tags["Style.Cell.OnText"];
            }
            if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.OffText"))
            {
                toggleButton.TextOff = node.Tags["Style.Cell.OffText"];
            }
            // HideText is checked last, so it blanks the on and off labels even when OnText or
            // OffText were set above.
            if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.HideText"))
            {
                toggleButton.TextOff = "";
                toggleButton.TextOn = "";
                toggleButton.Text = "";
            }

            if (node.HasTag("Style.Accessibility.Label"))
            {
                styleAccessibilityLabel = node.Tags["Style.Accessibility.Label"];
                textTitle.ContentDescription = styleAccessibilityLabel;
                toggleButton.ContentDescription = styleAccessibilityLabel;
            }
            else styleAccessibilityLabel = string.Empty;
        }

         /// <summary>
         /// Only the node, the view tag and the styling are refreshed. The switch position and
         /// FormValues stay as they are until SetToggleValue runs again on the next resume.
         /// </summary>
         public override void UpdateContent(INode _node)
        {

            try
            {

                node = _node;
                nodeToggle = node as Node.FormControls.Toggle;

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();
                });
            }
            catch (Exception ex)
            {

            }

        }

        public override void OnResume()
        {
            base.OnResume();

            SetToggleValue();
        }

        /// <summary>
        /// A non-empty stored value takes priority and checks the switch only when it equals
        /// OnValue: with OnValue "1", a stored "1" checks it and any other string unchecks it. With
        /// no stored value, the value is derived from toggleState. In both cases it is written
        /// back, so FormValues always holds an entry for this ID afterwards.
        /// </summary>
        public void SetToggleValue()
        {
            bool toggleState = !nodeToggle.State;
            string strValue = app.FormValues.ContainsKey(nodeToggle.ID) ? app.FormValues[nodeToggle.ID] : string.Empty;

            //show toggle based on pre-existing formValues first
            if (!string.IsNullOrEmpty(strValue))
            { 

                toggleState = nodeToggle.OnValue == strValue;
            }
            else
            { //otherwise, set up initial state based on the toggle node state attribute

                strValue = toggleState ? nodeToggle.OnValue : nodeToggle.OffValue;
            }

            app.FormValues[nodeToggle.ID] = strValue; //save the current toggle state value
            // Setting Checked fires CheckedChange only when the position actually changes; the
            // handler then stores the same value again and may run the JavaScript update.
            toggleButton.Checked = toggleState;
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);

        }

        public override void OnDestroyView()
        {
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




    }
}
