/*
 * Backs a voucher's "activate" button and styles the fragment's container from its node. The node
 * comes from newInstance or RestoreStateFromBundle, and OnAttach must run first because
 * OnCreateView and OnActivityCreated read the activity it stores. OnActivityCreated finds the
 * parent voucher in the app's NodeStore and wires the button only for a voucher with a positive
 * Lifetime; any failure there shows a dialog instead. UpdateContent swaps in a new node and
 * restyles the view on the UI thread.
 */
using System;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.App;
using Android.Content;

namespace Core
{
	public class NodeVoucherActivatorFragment : Browser_Base_Fragment
	{
		public CoreApplication app;
		public Node.Voucher voucherNode;
		public Button btnActivateTicket;

		/// <summary>
		/// Sets node and tagName straight on the instance rather than through an arguments bundle;
		/// after a re-creation the node has to come back through RestoreStateFromBundle in
		/// OnCreateView.
		/// </summary>
		public static NodeVoucherActivatorFragment newInstance(INode _node, string _tagName)
		{
			NodeVoucherActivatorFragment fragmentNodeVoucherActivator = new NodeVoucherActivatorFragment();

			fragmentNodeVoucherActivator.node = _node;
			fragmentNodeVoucherActivator.tagName = _tagName;

			return fragmentNodeVoucherActivator;
		}

		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);
			// The as cast gives null for an activity of any other type, and later calls such as
			// activity.Application would then throw.
			activity = _activity as ABS_Browser_Activity;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			// Relies on OnAttach having already set activity, which the fragment lifecycle orders
			// before OnCreateView.
			app = (CoreApplication)activity.Application;

			fragmentView = inflater.Inflate(Resource.Layout.content_br_node_voucher_activator, container, false);
			RestoreStateFromBundle(bundle, app);
			if (this.node != null)
			{
				SetUpView();
				FragmentViewTag fragmentTag = new FragmentViewTag(node, tagName);
				// View.Tag only accepts a Java object, so the managed FragmentViewTag (node plus
				// tagName) is wrapped before it is attached.
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentTag);
			}
			return fragmentView;
		}

		public override void OnActivityCreated(Bundle p0)
		{
			base.OnActivityCreated(p0);
			try
			{
				// The voucher is the parent of this fragment's node, looked up by ParentID; a
				// parent of another type gives null, and then no button is wired.
				voucherNode = (activity.Application as CoreApplication).NodeStore.NodeWithID(this.node.ParentID) as Node.Voucher;

				if ((voucherNode != null) && (voucherNode.Lifetime > 0))
				{
					// Looked up in the whole activity rather than in fragmentView, so the button
					// id must exist in the activity's view hierarchy; if several are found, the
					// first one is used.
					btnActivateTicket = activity.FindViewById<Button>(Resource.Id.btnActivateTicket);
					btnActivateTicket.Text = app.Localisation.GetStringWithKey("ActivateNow");
					btnActivateTicket.Click += (sender, e) => {
						activity.ActivateVoucher(voucherNode, app, activity);
					};
				}
			}
			catch (Exception exception)
			{
				Utilities.ConsoleLog(exception.ToString());

				Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(activity);

				alert.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
				alert.SetMessage(app.Localisation.GetStringWithKey("VoucherActivatorError"));
				alert.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (objbtn, deevent) =>
				{
					// Flags the app to reload tickets when it next resumes, then closes the
					// activity so the user goes back to the previous screen.
					app.ResetTicketsOnResume = true;
					activity.Finish();
				});

				alert.SetNegativeButton(app.Localisation.GetStringWithKey("Close"), (objbtn, deevent) =>
				{
					((AlertDialog)objbtn).Dismiss();
				});

				alert.Show();
			}
		}



		public void SetUpView()
		{
			BrowserViewHelper.CellStyle cellStyle = new BrowserViewHelper.CellStyle(this.node);
			BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, this.node.ID);
		}

		public override void UpdateContent(INode _node)
		{			
			try
			{
				// Errors here are swallowed, so a failed lookup leaves the old view in place with
				// no message; only the styling runs on the UI thread.
				node = _node;
				voucherNode = (activity.Application as CoreApplication).NodeStore.NodeWithID(this.node.ParentID) as Node.Voucher;

				FragmentViewTag fragmentTag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentTag);

				activity.RunOnUiThread(() =>
				{
					SetUpView();
				});
			}
			catch { }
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
