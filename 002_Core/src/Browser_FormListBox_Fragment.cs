/*
 * Shows a single-choice form field whose options are the list box node's child nodes, ordered by
 * SortOrder. SetUpView loads the options and styles the label and a non-focusable text box.
 * Tapping the box opens a dialog from ShowOptions. A pick writes the option's value into
 * app.FormValues under the list box ID, and ShowSelection then redraws the box; the clear icon
 * removes that entry. When the node has the UpdateContentOnChange tag, both a pick and a clear ask
 * for the page's JavaScript content to be evaluated again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// A form field that picks one of the list box's options (its child nodes: the name is
    /// shown, the "Value" is stored) from a dialog. The value is kept in app.FormValues under the
    /// list box's ID, starting from the node's own Value.
    /// </summary>
    public class Browser_FormListBox_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        /// <summary>
        /// The same object as node, cast to a ListBox; it is null if the node is of another type.
        /// </summary>
        public Node.FormControls.ListBox nodeListBox;
        /// <summary>
        /// Options in SortOrder order. Indices into this list match the dialog's row indices.
        /// </summary>
        public List<INode> listOptions = new List<INode>();

        public TextView title;
        public EditText editTextSelection;
        public ImageView imgClearSelection;
        /// <summary>
        /// Set from the node's Style.FormControl.UpdateContentOnChange tag.
        /// </summary>
        public bool updateContentOnChange = false;
        private float parentWidthPx;

        public static Browser_FormListBox_Fragment newInstance(INode node, string tag, float width = 0)
        {
            Browser_FormListBox_Fragment fragment = new Browser_FormListBox_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            fragment.parentWidthPx = width;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)Activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.Browser_TimePicker, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                title = fragmentView.FindViewById<TextView>(Resource.Id.txtProperty);
                editTextSelection = fragmentView.FindViewById<EditText>(Resource.Id.editTextTimeDialog);
                imgClearSelection = fragmentView.FindViewById<ImageView>(Resource.Id.imgClearTime);
                updateContentOnChange = node.HasTag("Style.FormControl.UpdateContentOnChange");

                try
                {
                    SetUpView();
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

                // The box is not focusable, so a tap raises Click and opens the dialog instead of
                // the keyboard.
                editTextSelection.Focusable = false;
                editTextSelection.Click += (sender, e) => ShowOptions();
                imgClearSelection.Click += (sender, e) =>
                {
                    // After removal, ShowSelection falls back to the node's own Value, and stores
                    // that Value again when it is non-empty.
                    app.FormValues.Remove(nodeListBox.ID);
                    ShowSelection();
                    if (updateContentOnChange) ReevaluateJavascriptContentOnChange();
                };

                CheckPinning();

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            nodeListBox = node as Node.FormControls.ListBox;
            // Children are read from the node store each time the view is set up, so a refreshed
            // node picks up added or reordered options.
            listOptions = app.NodeStore.Children(node.ID).OrderBy(n => n.SortOrder).ToList();

            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

            title.Text = node.Name;
            if (cellStyles.strStyleCellHideLabel == "1") title.Visibility = ViewStates.Gone;

            BrowserViewHelper.SetForegroundColour(activity, cellStyles, title, editTextSelection);
            BrowserViewHelper.SetFontSize(cellStyles.strStyleCellFontSize, title, editTextSelection);
            BrowserViewHelper.SetTypeface(activity, node, "Style.Cell.FontName", title, editTextSelection);

            if (node.HasTag("Style.Accessibility.Label"))
            {
                editTextSelection.ContentDescription = node.Tags["Style.Accessibility.Label"];
            }
            // LabelFor ties the title to the text box for accessibility services.
            title.LabelFor = editTextSelection.Id;
        }

        static string OptionValue(INode option)
        {
            // An option without a Value falls back to its node ID. Example: Value "" and ID "n7"
            // gives "n7".
            string value = option["Value"];
            return string.IsNullOrEmpty(value) ? option.ID : value;
        }

        /// <summary>The chosen option's name; the node's Value counts as chosen until the user picks.</summary>
        public void ShowSelection()
        {
            string value;
            if (!app.FormValues.TryGetValue(nodeListBox.ID, out value))
            {
                value = nodeListBox.Value;
                if (!string.IsNullOrEmpty(value)) app.FormValues[nodeListBox.ID] = value;
            }

            // Matching is by stored value, not by name; if two options share a value, the first
            // one wins.
            INode selected = listOptions.FirstOrDefault(o => OptionValue(o) == value);
            if (selected != null)
            {
                editTextSelection.Text = selected.Name;
                imgClearSelection.Visibility = ViewStates.Visible;
            }
            else
            {
                // A value that matches no option is shown as raw text, with the clear icon. An
                // empty value leaves the box blank, with the ClickHere hint.
                editTextSelection.Text = string.IsNullOrEmpty(value) ? "" : value;
                editTextSelection.Hint = app.Localisation.GetStringWithKey("ClickHere").ToLowerInvariant();
                imgClearSelection.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        void ShowOptions()
        {
            // With no options, no dialog is shown.
            if (listOptions.Count == 0) return;

            string current;
            app.FormValues.TryGetValue(nodeListBox.ID, out current);
            // FindIndex gives -1 when nothing matches, and the dialog then opens with no row
            // checked.
            int checkedItem = listOptions.FindIndex(o => OptionValue(o) == current);

            var builder = new Android.Support.V7.App.AlertDialog.Builder(activity);
            builder.SetTitle(node.Name);
            builder.SetSingleChoiceItems(listOptions.Select(o => o.Name).ToArray(), checkedItem, (sender, e) =>
            {
                // e.Which is the tapped row. It indexes listOptions because the names array was
                // built from that list in the same order.
                app.FormValues[nodeListBox.ID] = OptionValue(listOptions[e.Which]);
                ((Dialog)sender).Dismiss();
                ShowSelection();
                if (updateContentOnChange) ReevaluateJavascriptContentOnChange();
            });
            builder.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (sender, e) => ((Dialog)sender).Dismiss());
            builder.Show();
        }

        public override void UpdateContent(INode _node)
        {
            ShowRefreshedNode(_node, () =>
            {
                SetUpView();
                // ShowSelection runs after SetUpView so that it matches against the reloaded
                // options.
                ShowSelection();
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            // Redraws on return, picking up any change made to app.FormValues while the fragment
            // was paused.
            ShowSelection();
        }
    }
}
