/*
 * Builds a list of choices for one orderable option node. It shows a header with the option name
 * and a rule description, then one checkbox row for each orderable child. GetOptionChoiceType
 * turns the node's minimum and maximum choice counts into one of four choice types, and that type
 * decides both which rows start checked and how each tap is handled. The group container's tag
 * holds the limits, and each checkbox's tag holds its own checked flag and a
 * milliseconds-since-midnight stamp; the two SetCheckBoxOptionItem helpers are the only code here
 * that write those tags, so the tag and the widget stay in step only when every change goes
 * through them. On each tap the handler recounts checked rows from the tags, then sets the final
 * state of the tapped box and, for some types, of its peers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Net.Http;
using System.Web;
using System.Globalization;
using System.Net.Http.Headers;
using Android.Graphics;
using Android.Runtime;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Views.InputMethods;
using static Core.Node;
using Java.Util;
using Android.Util;
using Android.Text;
using static Core.OrderableOptions;

namespace Core
{
    public class Browser_OrderableOption_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;

        /// <summary>
        /// Factory that stores the node and tagName on the instance; OnCreateView later builds no
        /// rows when node is null.
        /// </summary>
        public static Browser_OrderableOption_Fragment newInstance(INode _node, string _tagName)
        {
            Browser_OrderableOption_Fragment f = new Browser_OrderableOption_Fragment();
            f.node = _node;
            f.tagName = _tagName;
            return f;
        }

        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            // The cast requires the host to be an ABS_Browser_Activity; OnCreateView reads its
            // Application, styleBodyForegroundColor and activityPrice.
            activity = (ABS_Browser_Activity)_activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.Browser_Orderable_Option, container, false);
            RestoreStateFromBundle(bundle, app);

            Object[] oTypeAndDesc;
            string sOptionChoiceDesc;

            if (node != null)
            {
                //get header data
                //add checkboxes
                LinearLayout layoutBrowserOrderableOption = fragmentView.FindViewById(Resource.Id.layoutBrowserOrderableOption) as LinearLayout;
                // The node must be an Orderable.Option; any other node type makes this cast yield
                // null and the property reads below throw.
                var nodeOption = node as Node.Orderable.Option;
                // Element 0 is the OptionChoiceType and element 1 the bracketed description; for
                // example minimum 1 and maximum 1 give mand_one_only and " (only one option)".
                oTypeAndDesc = GetOptionChoiceType(nodeOption.MinimumChoices, nodeOption.MaximumChoices);

                OptionChoiceType choiceType = (OptionChoiceType)oTypeAndDesc[0];
                sOptionChoiceDesc = oTypeAndDesc[1].ToString();

                var chkOptionGroupTag = new ChkOptionGroupTag();
                chkOptionGroupTag.node = nodeOption;
                chkOptionGroupTag.choiceType = choiceType;
                chkOptionGroupTag.minChoices = nodeOption.MinimumChoices;
                chkOptionGroupTag.maxChoices = nodeOption.MaximumChoices;
                // The limits are stored on the container so the click handler can read them back;
                // the handler also reaches the same object through the captured chkOptionGroupTag.
                layoutBrowserOrderableOption.Tag = new Utilities.JavaLangObjectWrapper<ChkOptionGroupTag>(chkOptionGroupTag);

                var layout = inflater.Inflate(Resource.Layout.Browser_SectionHeader, null) as LinearLayout;
                // The string tag "header" keeps this row out of the checkbox rows that the click
                // handler collects by tag.
                layout.Tag = (Java.Lang.Object)"header";


                var txtSectionName = layout.FindViewById(Resource.Id.txtSectionName) as TextView;
                txtSectionName.Text = nodeOption.Name + " - " + sOptionChoiceDesc;
                layoutBrowserOrderableOption.AddView(layout);
   

                // A missing or failing font leaves the default typeface, because the exception is
                // swallowed.
                try
                { 
                //Font name setting gets picked up
                if (nodeOption.Tags.ContainsKey("Style.Cell.FontName"))
                {

                    var typeFace = app.GetTypeFace(activity, nodeOption.Tags["Style.Cell.FontName"] + ".ttf");
                        if (typeFace != null)
                            txtSectionName.SetTypeface(typeFace, TypefaceStyle.Normal);
                }
                }
                catch (Exception exTypeface)
                {
                }

                // Only Orderable children become rows, sorted by SortOrder and then Name; rowIndex
                // counts in this order, so the order decides which rows start checked.
                List<INode> lstNodeOptions = app.NodeStore.Children(nodeOption.ID).Where(node => node is Orderable).OrderBy(node => node.SortOrder).ThenBy(node => node.Name).ToList();
                // rowIndex is captured by the lambda and incremented at the end of each item, so
                // inside the body it equals the item's position in lstNodeOptions.
                int rowIndex = 0;
                lstNodeOptions.ForEach(nodeOptionItem =>
                {


                    var nodeOptionMenuItem = nodeOptionItem as Orderable;



                    var _checkboxOrderableOption = inflater.Inflate(Resource.Layout.Browser_Orderable_OptionItem_Checkbox, null) as LinearLayout;

                    var _cellStyle = new BrowserViewHelper.CellStyle(nodeOptionMenuItem);

                    BrowserViewHelper.SetContainerStyles(activity, _cellStyle, _checkboxOrderableOption, nodeOptionMenuItem.ID, 0);

                    // The "checkboxrow" tag is how the click handler tells these rows apart from
                    // the header among the container's children.
                    _checkboxOrderableOption.Tag = (Java.Lang.Object)"checkboxrow";
                    var txtOptionName = _checkboxOrderableOption.FindViewById(Resource.Id.txtOptionName) as TextView;
                    var chkOptionChoice = _checkboxOrderableOption.FindViewById(Resource.Id.chkOptionChoice) as CheckBox;

                    // Text colour precedence: the cell's own foreground colour wins over the
                    // activity's body colour, and with neither set the layout's default colour
                    // stays.
                    string fgColour = String.Empty;
                    if (!String.IsNullOrEmpty(activity.styleBodyForegroundColor)) fgColour = activity.styleBodyForegroundColor;
                    if (!String.IsNullOrEmpty(_cellStyle.strStyleCellForegroundColor)) fgColour = _cellStyle.strStyleCellForegroundColor;

                    if (!String.IsNullOrEmpty(fgColour))
                    {
                        var fgColourParsed = Utilities.GetColorFromHexString(fgColour);
                        txtOptionName.SetTextColor(fgColourParsed);
                    }



                    txtOptionName.Text = nodeOptionItem.Name;

                    if (nodeOptionItem is Orderable.Purchaseable)
                    {
                        Orderable.Purchaseable p = nodeOptionItem as Orderable.Purchaseable;
                        var price = p.Price;
                        // With SuppressRelativePriceDisplay on, the shown price is the item price
                        // plus activityPrice; for example an item price of 1.00 with activityPrice
                        // 4.50 shows 5.50.
                        if (app.SuppressRelativePriceDisplay)
                        {
                            //due to the way that the activity price has been used in these cases (designs )
                            //it is more sensible to supress
                            price = p.Price + activity.activityPrice;
                        }

                        // The sign goes before the currency prefix and the magnitude is formatted
                        // separately, so -1.5 becomes "-" + prefix + "1.50" rather than the prefix
                        // followed by "-1.50".
                        string priceString = price < 0 ? "-" : "";
                        if (price < 0)
                            price *= -1;

                        try
                        {
                            // F2 with the invariant culture always gives two decimals and a dot
                            // separator, whatever the device locale.
                            priceString += app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + price.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            // Fallback when the localisation lookup throws: the default ToString
                            // of the magnitude, with no fixed decimals and in the current culture,
                            // followed by " GBP".
                            priceString += price.ToString() + " GBP";
                        }

                        txtOptionName.Text = txtOptionName.Text + " (" + priceString + ")";
                    }

                    //Font name setting gets picked up
                    try { 
                    // Same optional font lookup as for the header, but keyed on the item's own
                    // tags.
                    if (nodeOptionItem.Tags.ContainsKey("Style.Cell.FontName"))
                    {
                        var typeFace = app.GetTypeFace(activity, nodeOptionItem.Tags["Style.Cell.FontName"] + ".ttf");
                        if (typeFace != null)
                            txtOptionName.SetTypeface(typeFace, TypefaceStyle.Normal);
                    }
                    }
                    catch (Exception exTypeface)
                    {
                        //typeface assignment not essential
                    }

                    // The item tag must be attached before the initial-state switch below, because
                    // both helpers cast chkOptionChoice.Tag to this wrapper type and would throw
                    // on a missing tag.
                    var chkOptionItemTag = new ChkOptionItemTag();
                    chkOptionItemTag.node = nodeOptionMenuItem;
                    chkOptionChoice.Tag = new Utilities.JavaLangObjectWrapper<ChkOptionItemTag>(chkOptionItemTag);

                    // Sets the initial selection for each rule. Each helper call also stamps
                    // msSinceMidnight, so rows checked here get stamps in row order, and the
                    // mand_singlevalue eviction later compares those stamps.
                    switch (choiceType)
                    {
                        // Only the row at index 0 starts checked, so a group with any rows opens
                        // with exactly one choice.
                        case OptionChoiceType.mand_one_only:
                            //force the first one

                            if (rowIndex == 0)
                            {
                                SetCheckBoxOptionItem_ToChecked(chkOptionChoice);
                            }
                            else
                            {
                                SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice);
                            }
                            break;
                        case OptionChoiceType.opt_to_max:
                            //leave them all unchecked

                            SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice);
                            break;
                        // The first MinimumChoices rows start checked; for example minimum 2 and
                        // maximum 4 checks rows 0 and 1. With fewer rows than the minimum, every
                        // row starts checked.
                        case OptionChoiceType.mand_min_to_max:
                            //check the first range - up until the mins

                            if (rowIndex < nodeOption.MinimumChoices)
                            {
                                SetCheckBoxOptionItem_ToChecked(chkOptionChoice);
                            }
                            else
                            {
                                SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice);
                            }
                            break;
                        // Same start as mand_min_to_max: with minimum and maximum both 3, rows 0
                        // to 2 start checked, which already meets the required count.
                        case OptionChoiceType.mand_singlevalue:
                            //check the first range - up until the mins


                            if (rowIndex < nodeOption.MinimumChoices)
                            {
                                SetCheckBoxOptionItem_ToChecked(chkOptionChoice);
                            }
                            else
                            {
                                SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice);
                            }
                            break;
                    }


                    layoutBrowserOrderableOption.AddView(_checkboxOrderableOption);

                    // Only the two helpers write the tag's isChecked, so in this handler it still
                    // holds the state from before this tap, while the CheckBox widget has already
                    // toggled itself. Every branch below sets the final state explicitly through a
                    // helper.
                    chkOptionChoice.Click += (object sender, EventArgs e) =>
                    {
                        CheckBox chkOptionChoice_clicked = (CheckBox)sender;
                        //identify the option rows


                        var chkOptionItemTag_clicked = ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)chkOptionChoice_clicked.Tag).Value;

                        //the parent view

                        LinearLayout layoutBrowserOrderableOption_parent = layoutBrowserOrderableOption;
                        var chkOptionGroupTag_parent = ((Utilities.JavaLangObjectWrapper<ChkOptionGroupTag>)layoutBrowserOrderableOption_parent.Tag).Value;

                        //when clicked, count current selections
                        List<LinearLayout> childLayouts_filtered = new List<LinearLayout>();



                        //for a given group (all children of the layoutBrowserOrderableOption () , count the ones that have been checked

                        for (int i = 0; i < layoutBrowserOrderableOption.ChildCount; i++)
                        {
                            // Every child is cast to LinearLayout; the header and the checkbox
                            // rows are both inflated as LinearLayouts, and only rows tagged
                            // "checkboxrow" are kept.
                            LinearLayout childLayout = (LinearLayout)layoutBrowserOrderableOption.GetChildAt(i);
                            if (childLayout.Tag.ToString() == "checkboxrow")
                            {
                                childLayouts_filtered.Add(childLayout);
                            }

                        }


                        // Counts rows whose tag says checked, including the tapped box in its
                        // pre-tap state; a row whose tag cannot be read is skipped by the empty
                        // catch and not counted.
                        int currentCheckedOptionsCount = 0;
                        foreach (var childLayoutFiltered in childLayouts_filtered)
                        {
                            try
                            {
                                var _checkboxOrderableOption_filtered = childLayoutFiltered.FindViewById(Resource.Id.chkOptionChoice) as CheckBox;
                                var optiontag = ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption_filtered.Tag).Value;
                                if (optiontag.isChecked) currentCheckedOptionsCount++;

                                Utilities.ConsoleLog(_checkboxOrderableOption_filtered.GetType());
                            }
                            catch (Exception ex)
                            {

                            }
                        }



                        switch (chkOptionGroupTag.choiceType)
                        {
                            // Peers are unchecked and the tapped box is re-checked on every pass,
                            // so the loop ends with only the tapped box checked. Tapping the box
                            // that is already checked leaves it checked, so the group cannot be
                            // emptied.
                            case OptionChoiceType.mand_one_only:
                                //uncheck all peers, then check the clicked item

                                try
                                {
                                    foreach (var childLayoutFiltered in childLayouts_filtered)
                                    {
                                        var _checkboxOrderableOption_filtered = childLayoutFiltered.FindViewById(Resource.Id.chkOptionChoice) as CheckBox;

                                        SetCheckBoxOptionItem_ToUnchecked(_checkboxOrderableOption_filtered);
                                        SetCheckBoxOptionItem_ToChecked(chkOptionChoice_clicked);
                                    }
                                }
                                catch (Exception exGroupCheck)
                                {

                                }

                                break;
                            // maxChoices 0 means no upper limit (minimum 0 and maximum 0 map to
                            // this type), so the tap is a plain toggle. Otherwise a new check is
                            // refused when it would pass the maximum: with maximum 2 and two rows
                            // checked, 2 + 1 > 2, so a third box goes back to unchecked.
                            // Unchecking is always allowed.
                            case OptionChoiceType.opt_to_max:
                                //if adding 1 more to the current count will be over the maximum, we need to deny the change

                                if (chkOptionGroupTag.maxChoices == 0)
                                {
                                    //no logic required
                                    if (chkOptionItemTag_clicked.isChecked)
                                    {
                                        SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice_clicked);
                                    }
                                    else
                                    {
                                        SetCheckBoxOptionItem_ToChecked(chkOptionChoice_clicked);
                                    }



                                }
                                else
                                {
                                    //we need to deny a check if we are checking the box AND
                                    if (!chkOptionItemTag_clicked.isChecked)
                                    {


                                        //if the current checked count + 1 (by this checkbox) will be more than the maximum, we need to deny the check
                                        if (currentCheckedOptionsCount + 1 > chkOptionGroupTag.maxChoices)
                                        {
                                            //set the box back to unchecked
                                            SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice_clicked);
                                        }
                                        else
                                        {
                                            //no checkboxes are taken, we can go ahead and check this one
                                            SetCheckBoxOptionItem_ToChecked(chkOptionChoice_clicked);
                                        }



                                    }
                                    else
                                    {
                                        //running to schedule
                                        SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice_clicked);
                                    }
                                }

                                break;
                            // Checking follows the same maximum rule as opt_to_max, and unchecking
                            // is refused when it would drop below minChoices. For example, with
                            // minimum 1 and one row checked, 1 - 1 < 1, so the tapped box is set
                            // back to checked.
                            case OptionChoiceType.mand_min_to_max:
                                //same as opt to max, except when unchecking you need to handle if there is already nothing checked AND the option will be above 

                                if (!chkOptionItemTag_clicked.isChecked)
                                {
                                    //we need to deny a check if we are checking the box AND


                                    //if the current checked count + 1 (by this checkbox) will be more than the maximum, we need to deny the check
                                    if (currentCheckedOptionsCount + 1 > chkOptionGroupTag.maxChoices)
                                    {
                                        //set the box back to unchecked
                                        SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice_clicked);
                                    }
                                    else
                                    {
                                        //no checkboxes are taken, we can go ahead and check this one
                                        SetCheckBoxOptionItem_ToChecked(chkOptionChoice_clicked);
                                    }
                                }
                                else
                                {
                                    //we will prevent an uncheck if its all the way back to 0
                                    if (currentCheckedOptionsCount - 1 < chkOptionGroupTag.minChoices)
                                    {
                                        //minimum will be violated, so re-check this box
                                        SetCheckBoxOptionItem_ToChecked(chkOptionChoice_clicked);
                                    }
                                    else
                                    {
                                        //running to schedule
                                        SetCheckBoxOptionItem_ToUnchecked(chkOptionChoice_clicked);
                                    }
                                }

                                break;
                            // Minimum equals maximum here. Tapping an unchecked box unchecks the
                            // checked box with the smallest msSinceMidnight stamp and then checks
                            // the tapped one, so N checked rows stay N. Tapping a checked box just
                            // re-checks it, which refreshes its stamp and makes it the newest.
                            case OptionChoiceType.mand_singlevalue:
                                //this should only trigger if there exactly the same number of max and min selections

                                //prioritisation of multiple clicked items not supported, so we need to remove the earliest clicked one (by timespan)


                                if (!chkOptionItemTag_clicked.isChecked)
                                {
                                    // singlevalue options have to be tapped to change

                                    //uncheck the stuff before checking this one anyway (would get too compiicated to make too many decisions)
                                    {

                                        // Starting from the current time means any stamp written
                                        // earlier today is smaller and can win the search.
                                        TimeSpan timeSpan = (DateTime.Now - DateTime.Today);
                                        var earliestTimestamp = timeSpan.TotalMilliseconds;
                                        // This index counts only checked rows, not all rows; the
                                        // second loop counts the same way, so the two indices
                                        // match. With no checked rows it stays 0 and the second
                                        // loop unchecks nothing.
                                        var earliestTimestampIndex = 0;

                                        int iTimestampIndex = 0;
                                        foreach (var childLayoutFiltered in childLayouts_filtered)
                                        {
                                            var _checkboxOrderableOption_filtered = childLayoutFiltered.FindViewById(Resource.Id.chkOptionChoice) as CheckBox;

                                            var optiontag = ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption_filtered.Tag).Value;
                                            if (optiontag.isChecked)
                                            {
                                                // Strict less-than keeps the first of equal stamps.
                                                // Example: A and B start checked, with A's stamp no
                                                // later than B's; tapping C unchecks A, leaving B
                                                // and C.
                                                if (optiontag.msSinceMidnight < earliestTimestamp)
                                                {
                                                    earliestTimestamp = optiontag.msSinceMidnight;
                                                    earliestTimestampIndex = iTimestampIndex;
                                                }
                                                iTimestampIndex++;
                                            }
                                        }

                                        var count = 0;
                                        foreach (var childLayoutFiltered in childLayouts_filtered)
                                        {
                                            var _checkboxOrderableOption_filtered = childLayoutFiltered.FindViewById(Resource.Id.chkOptionChoice) as CheckBox;

                                            var optiontag = ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption_filtered.Tag).Value;
                                            if (optiontag.isChecked)
                                            {
                                                if (earliestTimestampIndex == count)
                                                {
                                                    SetCheckBoxOptionItem_ToUnchecked(_checkboxOrderableOption_filtered);
                                                }
                                                count++;
                                            }
                                        }


                                    }


                                }


                                // Runs whether the box was checked or not, so under this rule the
                                // tapped box always ends checked.
                                SetCheckBoxOptionItem_ToChecked(chkOptionChoice_clicked);

                                break;
                        }

                    };


                    rowIndex++;

                });

            }

            return fragmentView;
        }




        /// <summary>
        /// Sets the widget, the tag's isChecked and the tag's msSinceMidnight together; the tag
        /// must already hold a ChkOptionItemTag wrapper or the cast throws.
        /// </summary>
        private static void SetCheckBoxOptionItem_ToChecked(CheckBox _checkboxOrderableOption)
        {
            _checkboxOrderableOption.Checked = true;


            ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption.Tag).Value.isChecked = true;
            // Milliseconds elapsed since local midnight; for example 13:00:00.250 gives 46800250.
            // This is the value the mand_singlevalue eviction compares.
            TimeSpan timeSpan = (DateTime.Now - DateTime.Today);
            var msSinceMidnight = timeSpan.TotalMilliseconds;
            ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption.Tag).Value.msSinceMidnight = msSinceMidnight;
        }

        /// <summary>
        /// Mirror of the checked helper; unchecking also refreshes msSinceMidnight, but the
        /// eviction search only reads the stamps of checked rows.
        /// </summary>
        private static void SetCheckBoxOptionItem_ToUnchecked(CheckBox _checkboxOrderableOption)
        {

            _checkboxOrderableOption.Checked = false;
            ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption.Tag).Value.isChecked = false;
            TimeSpan timeSpan = (DateTime.Now - DateTime.Today);
            var msSinceMidnight = timeSpan.TotalMilliseconds;
            ((Utilities.JavaLangObjectWrapper<ChkOptionItemTag>)_checkboxOrderableOption.Tag).Value.msSinceMidnight = msSinceMidnight;
        }

        /// <summary>
        /// Tests the limits in order and returns the rule with its header suffix; (1,1) matches the
        /// first branch before the equal-limits branch. Examples: (0,0) gives opt_to_max "
        /// (optional)", (0,3) opt_to_max " (up to 3)", (2,4) mand_min_to_max " (2 to 4)", (2,2)
        /// mand_singlevalue " (you must select 2)".
        /// </summary>
        public static Object[] GetOptionChoiceType(int _minChoices, int _maxChoices)
        {
            string optionChoiceDesc = String.Empty;
            // Returned when no branch matches, such as a minimum above the maximum: the result is
            // then the enum's default value with an empty description.
            OptionChoiceType optionChoiceType = default(OptionChoiceType);


            if (_minChoices == 1 && _maxChoices == 1)
            {
                optionChoiceDesc = " (only one option)";
                optionChoiceType = OptionChoiceType.mand_one_only;

            }
            else if (_minChoices == 0 && _maxChoices == 0)
            {
                optionChoiceDesc = " (optional)";
                optionChoiceType = OptionChoiceType.opt_to_max;
            }
            else if (_minChoices == 0)
            {
                optionChoiceDesc = " (up to " + _maxChoices.ToString() + ")";
                optionChoiceType = OptionChoiceType.opt_to_max;
            }
            else if (_minChoices > 0 && _minChoices < _maxChoices)
            {
                optionChoiceDesc = " (" + _minChoices.ToString() + " to " + _maxChoices.ToString() + ")";
                optionChoiceType = OptionChoiceType.mand_min_to_max;
            }
            else if (_minChoices > 0 && _minChoices == _maxChoices)
            {
                optionChoiceDesc = " (you must select " + _minChoices + ")";
                optionChoiceType = OptionChoiceType.mand_singlevalue;
            }


            return new Object[] { optionChoiceType, optionChoiceDesc };
        }

        /// <summary>
        /// Empty: rows are built only in OnCreateView and are not rebuilt for a new node.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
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

        public override void OnResume()
        {
            base.OnResume();
        }
    }
}
