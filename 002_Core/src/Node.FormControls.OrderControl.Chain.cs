/*
 * Builds a vertical list of toggle rows for an order-group form node, one row per option named in
 * the node's tags, and keeps the on/off choices in the application's form values under the node's
 * ID. OnCreateView and UpdateContent both reach SetUpView, which styles the container and then
 * calls PopulateOrderOptions to clear and rebuild the rows. Each row from OrderOptionView holds
 * its current state in its title's Tag. A tap flips that state, restyles the row and rewrites the
 * whole saved string from dictOptions. PopulateOrderOptions reads that saved string back in
 * preference to the tag, so the choices survive a rebuild.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Gms.Wallet;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Org.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Exception = System.Exception;
using String = System.String;

namespace Core
{
    using static Utilities;

    public class Browser_FormOrderGroup_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        /// <summary>
        /// Set from node by OnCreateView and UpdateContent; PopulateOrderOptions reads all of its
        /// option and style tags through it.
        /// </summary>
        new public Node.FormControls.OrderGroup nodeOrderGroup;
        /// <summary>
        /// Passed to every SetContainerStyles call, for the container and for each row; newInstance
        /// defaults it to 0.
        /// </summary>
        private float parentWidthPx;
        public class OrderOption
        {
            public string name { get; set; }
        }
        public ViewGroup fragmentView;
        /// <summary>
        /// Maps each option name to "1" (on) or "0" (off). Every PopulateOrderOptions call replaces
        /// it, and row taps update it and write it out in full to app.FormValues.
        /// </summary>
        private Dictionary<string, string> dictOptions;

        /// <summary>
        /// Stores the node, tag name and width on the new fragment; the view itself is built later,
        /// in OnCreateView.
        /// </summary>
        public static Browser_FormOrderGroup_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            Browser_FormOrderGroup_Fragment fragment = new Browser_FormOrderGroup_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;
            fragment.parentWidthPx = _parentWidthPx;

            return fragment;
        }

        public override void OnAttach(Activity _context)
        {
            base.OnAttach(_context);
            // The cast requires the host to be an ABS_Browser_Activity; OnCreateView and the rows
            // read its Application and LayoutInflater.
            activity = (ABS_Browser_Activity)_context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;

            fragmentView = (ViewGroup)inflater.Inflate(Resource.Layout.FormOrderGroup, container, false);

            RestoreStateFromBundle(bundle, app);

            // Without a node, the inflated layout is returned empty and untagged.
            if (node != null)
            {
                nodeOrderGroup = node as Node.FormControls.OrderGroup;
                SetUpView();
                CheckPinning();

                FragmentViewTag tag = new FragmentViewTag(node, tagName);
                // The tag records the node and tagName on the root view; UpdateContent sets a
                // fresh one whenever the node changes.
                fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(tag);
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            // One CellStyle built from the node styles the container and is passed down to every
            // row as the on-state style.
            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(this.node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, this.node.ID, parentWidthPx);
            PopulateOrderOptions(cellStyles);
        }

        /// <summary>
        /// Reads the option list from the form value saved by a click, else from the
        /// Style.Page.OrderGroupOptions tag, in one of two forms.
        /// Plain form "A|B|" gives options A and B, both on. Saved form "A|B|^1|0|" gives A on and
        /// B off. Without the tag no rows are added.
        /// </summary>
        public void PopulateOrderOptions(BrowserViewHelper.CellStyle cellStyles)
        {
            // Starting from a new dictionary and no child views makes each call a full rebuild, so
            // repeated calls from UpdateContent do not duplicate rows.
            dictOptions = new Dictionary<string, string>();
            fragmentView.RemoveAllViews();
            // Missing icon or colour tags leave these as empty strings, which are passed on to the
            // rows unchanged.
            string strIconOnUri = String.Empty;
            string strIconOffUri = String.Empty;
            string strOffColor = String.Empty;
            string strOptions = String.Empty;
            
            if (nodeOrderGroup.HasTag("Style.Page.OrderGroupIconOn"))
            {
                strIconOnUri = nodeOrderGroup.Tags["Style.Page.OrderGroupIconOn"];
            }
            if (nodeOrderGroup.HasTag("Style.Page.OrderGroupIconOff"))
            {
                strIconOffUri = nodeOrderGroup.Tags["Style.Page.OrderGroupIconOff"];
            }
            if (nodeOrderGroup.HasTag("Style.Page.OrderGroupOffColor"))
            {
                strOffColor = nodeOrderGroup.Tags["Style.Page.OrderGroupOffColor"];
            }
            if (nodeOrderGroup.HasTag("Style.Page.OrderGroupOptions"))
            {
                // A value saved by an earlier tap wins over the tag, but only while the options
                // tag is present at all.
                strOptions = app.FormValues.ContainsKey(node.ID) ? app.FormValues[node.ID] : nodeOrderGroup.Tags["Style.Page.OrderGroupOptions"];

                //Test if first time loaded
                bool bFirstLoad = false;
                //Do first time load initialise
                if (strOptions.Contains("^"))
                    bFirstLoad = true;

                string[] OptionsArray;
                string[] OptionsStatusArray;

                // bFirstLoad is true for the saved form, because only the click handler writes
                // "^". For "A|B|^1|0|", splitting on '^' gives "A|B|" and "1|0|". Dropping each
                // last character removes the trailing '|', so the arrays become [A, B] and [1, 0].
                if (bFirstLoad)
                {
                    var packages = strOptions.Split('^');
                    ConsoleLog(packages.Length);
                    var package1 = packages[0].Substring(0, packages[0].Length - 1);
                    OptionsArray = package1.Split('|');
                    var package2 = packages[1].Substring(0, packages[1].Length - 1);
                    OptionsStatusArray = package2.Split('|');
                }
                else
                {
                    //The original OrderGroup Options as stypes within XML
                    strOptions = strOptions.Substring(0, strOptions.Length - 1);
                    // Drops the trailing '|' so that Split returns no empty last item: "A|B|"
                    // becomes "A|B", then [A, B].
                    OptionsArray = strOptions.Split('|');

                    //Default first class hotel options to on
                    OptionsStatusArray = Enumerable.Repeat("1", OptionsArray.Length).ToArray();
                }

                // Names and statuses are paired by index, so both arrays are expected to be the
                // same length.
                for (int i = 0; i < OptionsArray.Length; i++)
                {
                    dictOptions.Add(OptionsArray[i], OptionsStatusArray[i]);
                    // Only exactly "1" means on; any other status text shows the row as off.
                    bool bState = OptionsStatusArray[i] == "1" ? true : false;
                    View option = OrderOptionView(cellStyles, OptionsArray[i], strIconOnUri, strIconOffUri, strOffColor, bState);
                    fragmentView.AddView(option);
                }
            }
        }

        public View OrderOptionView(BrowserViewHelper.CellStyle cellStyles, string name, string strIconOnUri, string strIconOffUri, string strOffColor, bool state)
        {
            View view = activity.LayoutInflater.Inflate(Resource.Layout.OrderGroupItem, null);
            ImageView imageView = view.FindViewById(Resource.Id.ItemImage) as ImageView;
            ImageView rightIcon = view.FindViewById(Resource.Id.RightIcon) as ImageView;
            TextView txtTitle = view.FindViewById(Resource.Id.Title) as TextView;
            TextView subTextView = view.FindViewById(Resource.Id.SubTitle) as TextView;

            txtTitle.Text = name;
            txtTitle.Gravity = GravityFlags.CenterVertical;
            Color txtColor = Utilities.GetColorFromHexString(cellStyles.strStyleCellForegroundColor);
            txtTitle.SetTextColor(txtColor);

            if (this.node.Tags.ContainsKey("Style.Cell.FontName"))
            {
                Typeface textViewFont = app.GetTypeFace(activity, this.node.Tags["Style.Cell.FontName"] + ".ttf");
                if (textViewFont != null)
                    txtTitle.SetTypeface(textViewFont, TypefaceStyle.Normal);
            }

            subTextView.Visibility = ViewStates.Gone;
            LinearLayout subDetailView = view.FindViewById(Resource.Id.SubDetailView) as LinearLayout;
            subDetailView.Visibility = ViewStates.Gone;

            imageView.Visibility = ViewStates.Gone;
            rightIcon.Visibility = ViewStates.Visible;
            // Converts 50 dp to pixels, adding 0.5 so the int cast rounds instead of truncating.
            // At density 2.0 this gives 100 px; at 1.5 it gives 75 px.
            int imageViewWidthAndHeight = (int)(50 * Resources.DisplayMetrics.Density + 0.5f);

            // The icon loads in a started Task, so the row is returned without waiting for the
            // image.
            if (state)
            {
                var task = new Task(async () => { await BrowserViewHelper.GetImageViewImage(activity, rightIcon, strIconOnUri, imageViewWidthAndHeight, imageViewWidthAndHeight, true); });
                task.Start();
                BrowserViewHelper.SetContainerStyles(activity, cellStyles, view, node.ID, parentWidthPx);
            }
            else
            {
                var task = new Task(async () => { await BrowserViewHelper.GetImageViewImage(activity, rightIcon, strIconOffUri, imageViewWidthAndHeight, imageViewWidthAndHeight, true); });
                task.Start();
                // The off colour is set on the object from Copy() rather than on cellStyles, which
                // every row shares for its on state.
                BrowserViewHelper.CellStyle offCellStyles = cellStyles.Copy();
                offCellStyles.strStyleCellBackgroundColor = strOffColor;
                BrowserViewHelper.SetContainerStyles(activity, offCellStyles, view, node.ID, parentWidthPx);
            }

            // The row's state lives in the title's Tag rather than in a local, so each tap reads
            // the value left by the previous tap.
            txtTitle.Tag = new JavaLangObjectWrapper<bool>(state);
            // A tap from on applies the off style and icon, and a tap from off restores the on
            // style and icon. The new state is then saved both in the Tag and in dictOptions.
            view.Click += delegate (object sender, EventArgs e) {
                bool bStored = ((JavaLangObjectWrapper<bool>)txtTitle.Tag).Value;

                if (bStored)
                {
                    BrowserViewHelper.CellStyle offCellStyles = cellStyles.Copy();
                    offCellStyles.strStyleCellBackgroundColor = strOffColor;
                    BrowserViewHelper.SetContainerStyles(activity, offCellStyles, view, node.ID, parentWidthPx);

                    var task = new Task(async () => { await BrowserViewHelper.GetImageViewImage(activity, rightIcon, strIconOffUri, imageViewWidthAndHeight, imageViewWidthAndHeight, true); });

                    task.Start();
                }
                else
                {
                    BrowserViewHelper.SetContainerStyles(activity, cellStyles, view, node.ID, parentWidthPx);
                    var task = new Task(async () => { await BrowserViewHelper.GetImageViewImage(activity, rightIcon, strIconOnUri, imageViewWidthAndHeight, imageViewWidthAndHeight, true); });
                    task.Start();
                }
                txtTitle.Tag = new JavaLangObjectWrapper<bool>(!bStored);

                string item = !bStored ? "1" : "0";
                dictOptions[name] = item;

                // Rebuilds the saved form from every entry: all names, each followed by '|', then
                // '^', then all statuses, each followed by '|'. With A on and B just turned off
                // this gives "A|B|^1|0|", which PopulateOrderOptions parses back.
                string newOptions = string.Empty;

                foreach (KeyValuePair<string, string> option in dictOptions)
                {
                    newOptions += option.Key + "|";
                }
                newOptions += "^";
                foreach (KeyValuePair<string, string> option in dictOptions)
                {
                    newOptions += option.Value + "|";
                }
                // Stored under the node's ID, the key that PopulateOrderOptions checks first.
                app.FormValues[node.ID] = newOptions;
                ConsoleLog(newOptions);

            };
            
            return view;
        }
        
        /// <summary>
        /// Swaps in a new node, retags the view and posts a rebuild of the rows; exceptions thrown
        /// before the rebuild is posted are swallowed.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
            try
            {
                node = _node;
                nodeOrderGroup = node as Node.FormControls.OrderGroup;

                FragmentViewTag tag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(tag);

                // Views may only be changed on the UI thread, so the rebuild is posted there.
                activity.RunOnUiThread(() =>
                {
                    // SetUpView calls PopulateOrderOptions again, which rebuilds the rows.
                    SetUpView();
                });
            }
            catch
            {
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnCreateContextMenu(Android.Views.IContextMenu menu, Android.Views.View view, Android.Views.IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, view, menuInfo);
        }

        public override void OnPause()
        {
            base.OnPause();
        }
    }
}
