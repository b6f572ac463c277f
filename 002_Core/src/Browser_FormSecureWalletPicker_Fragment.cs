/*
 * Shows a form field whose value is one item of the on-device secure wallet, filtered by the
 * picker node's ItemType. ShowSelection reloads the items every time it runs and keeps
 * app.FormValues in step with them, so SetUpView, OnResume and ShowWalletItems all call it before
 * reading the list. A tap opens a single-choice dialog of item names plus a final "+" row. Picking
 * an item stores its JSON under the node ID. The extra row runs OpenWalletAdditionForm, which
 * fetches a form from the server on a background task, adds its nodes to the node store and opens
 * the first of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// A form field that picks one of the items of the secure wallet (cards kept on the device,
    /// of the node's ItemType). The chosen item's JSON goes into app.FormValues under the node ID.
    /// The last choice of the list asks the server for the form that adds a new item.
    /// </summary>
    public class Browser_FormSecureWalletPicker_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        public Node.FormControls.SecureWalletPicker nodeWalletPicker;
        /// <summary>
        /// Rebuilt by ShowSelection. Dialog rows below its Count map to these items by index.
        /// </summary>
        public List<SecureWalletItem> listWalletItems = new List<SecureWalletItem>();

        private ImageView icon;
        private TextView txtTitle;
        private TextView txtSubtitleOne;
        private float parentWidthPx;

        public static Browser_FormSecureWalletPicker_Fragment newInstance(INode node, string tag, float width = 0)
        {
            Browser_FormSecureWalletPicker_Fragment fragment = new Browser_FormSecureWalletPicker_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            fragment.parentWidthPx = width;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.BrowserFormImagePicker, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                try
                {
                    SetUpView();
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

                fragmentView.Click += (sender, e) => ShowWalletItems();

                CheckPinning();

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            nodeWalletPicker = node as Node.FormControls.SecureWalletPicker;
            icon = fragmentView.FindViewById<ImageView>(Resource.Id.icon);
            txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.txtTitle);
            txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.txtSubtitleOne);

            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

            txtTitle.Text = node.Name;
            // This field shows no icon.
            icon.Visibility = ViewStates.Gone;

            BrowserViewHelper.SetForegroundColour(activity, cellStyles, txtTitle, txtSubtitleOne);
            BrowserViewHelper.SetFontSize(cellStyles.strStyleCellFontSize, txtTitle);

            if (cellStyles.strStyleCellHideLabel == "1")
            {
                txtTitle.Visibility = ViewStates.Gone;
            }

            ShowSelection();
        }

        /// <summary>
        /// The items of the wallet (each distinct JSON once). A stored choice that is no longer in
        /// the wallet is dropped; with a single item and no choice, that item is taken.
        /// </summary>
        public void ShowSelection()
        {
            // Items with identical JSON collapse to the first of each group, so no row is
            // duplicated. The JSON string is both the stored value and the key used for matching.
            listWalletItems = app.SecureWalletItemRepository.GetAllWalletItems(nodeWalletPicker.ItemType)
                .GroupBy(x => x.JSON)
                .Select(x => x.First())
                .ToList();

            string stored;
            app.FormValues.TryGetValue(node.ID, out stored);
            SecureWalletItem selected = listWalletItems.FirstOrDefault(i => i.JSON == stored);
            // A stored value that matches no current item is removed, so app.FormValues does not
            // keep an item that is gone from the wallet.
            if (selected == null && !string.IsNullOrEmpty(stored)) app.FormValues.Remove(node.ID);
            // Example: with one wallet item and nothing stored, that item is stored and shown
            // without the user opening the dialog. With two or more items, nothing is chosen
            // automatically.
            if (selected == null && listWalletItems.Count == 1)
            {
                selected = listWalletItems[0];
                app.FormValues[node.ID] = selected.JSON;
            }

            if (selected != null)
                txtSubtitleOne.Text = selected.Name;
            else if (!string.IsNullOrEmpty(node.Subtitle))
                txtSubtitleOne.Text = node.Subtitle;
            else
                txtSubtitleOne.Text = app.Localisation.GetStringWithKey("ClickHere");
            txtSubtitleOne.Visibility = ViewStates.Visible;
        }

        void ShowWalletItems()
        {
            // Reloads the items first, so the dialog and the index mapping below use the current
            // wallet.
            ShowSelection();
            List<string> choices = listWalletItems.Select(i => i.Name).ToList();
            // The extra row's index equals listWalletItems.Count. Example: with two items, rows 0
            // and 1 are items and row 2 opens the addition form.
            choices.Add("+ " + node.Name);

            string stored;
            app.FormValues.TryGetValue(node.ID, out stored);
            // -1 when nothing is stored or no JSON matches, which opens the dialog with no row
            // checked.
            int checkedItem = listWalletItems.FindIndex(i => i.JSON == stored);

            var builder = new Android.Support.V7.App.AlertDialog.Builder(activity);
            builder.SetTitle(node.Name);
            builder.SetSingleChoiceItems(choices.ToArray(), checkedItem, (sender, e) =>
            {
                ((Dialog)sender).Dismiss();
                // The dialog is dismissed before either branch runs. Indices below Count are
                // wallet items; the only other index is the addition row.
                if (e.Which < listWalletItems.Count)
                {
                    app.FormValues[node.ID] = listWalletItems[e.Which].JSON;
                    ShowSelection();
                }
                else
                {
                    OpenWalletAdditionForm();
                }
            });
            builder.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (sender, e) => ((Dialog)sender).Dismiss());
            builder.Show();
        }

        /// <summary>The server's form for a new wallet item opens as the next screen.</summary>
        void OpenWalletAdditionForm()
        {
            // Without a connection, a toast is shown and nothing is requested.
            if (Utilities.DeviceIsConnected(activity) != Utilities.DeviceConnectionStatus.Connected)
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
                return;
            }

            activity.ShowProgress(app.Localisation.GetStringWithKey("PleaseWait"));
            // The request runs on a thread-pool task, so the UI thread is not blocked while the
            // progress indicator shows.
            Task.Run(async () =>
            {
                try
                {
                    // ToList reads the result once, so Count and First below see the same nodes.
                    List<INode> nodes = Communications.GetWalletAdditionForm(activity, nodeWalletPicker.ItemType).ToList();
                    activity.HideProgress();
                    // An empty result is reported as the server being unreachable.
                    if (nodes.Count == 0)
                    {
                        activity.ShowToast(app.Localisation.GetStringWithKey("UnableToContactServer"));
                        return;
                    }
                    // An Error node first in the result carries, as its Name, the message shown in
                    // the dialog.
                    if (nodes.First() is Node.Internal.Error)
                    {
                        activity.ShowDialog(app.Localisation.GetStringWithKey("Sorry"), nodes.First().Name);
                        return;
                    }
                    await app.NodeStore.Add(nodes, true, false, false, true);
                    // Navigation is posted to the UI thread only after the nodes are in the store,
                    // so the opened screen can find the first node by its ID.
                    activity.RunOnUiThread(() => activity.OpenBrowserActivity(nodes.First().ID));
                }
                catch (Exception ex)
                {
                    // Any failure is logged and the progress indicator hidden, so it does not stay
                    // on screen.
                    Utilities.ConsoleLog(ex);
                    activity.HideProgress();
                }
            });
        }

        public override void UpdateContent(INode _node)
        {
            ShowRefreshedNode(_node, SetUpView);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Skips the redraw when SetUpView never completed, since ShowSelection needs both the
            // cast node and the subtitle view.
            if (nodeWalletPicker != null && txtSubtitleOne != null) ShowSelection();
        }
    }
}
