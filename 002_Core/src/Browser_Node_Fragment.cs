using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
	/// <summary>
	/// The default cell of a browser screen: icon, title, subtitle (or price) and a right-hand
	/// accessory. A tap opens the node (a voucher iterator's cell, its voucher); a button (drawn as a cell when native widgets are hidden)
	/// posts its click to the server, a voucher activator activates its voucher, a basket link
	/// adds its orderable, a basket item offers its removal, and a collapse trigger shows or hides
	/// its set.
	/// </summary>
	public class Browser_Node_Fragment : Browser_Base_Fragment
	{
		public CoreApplication app;

		private ImageView icon;
		private ImageView rightIcon;
		private TextView txtTitle;
		private TextView txtSubtitleOne;

		public float parentWidthPx = 0;
		public bool isWide = false;

		/// <summary>
		/// isWide: the node is a control drawn as a full-width cell (a button), so it shows no
		/// navigation accessory.
		/// </summary>
		public static Browser_Node_Fragment newInstance(INode node, string tag, float width = 0, bool isWide = false)
		{
			Browser_Node_Fragment fragment = new Browser_Node_Fragment();
			fragment.node = node;
			fragment.tagName = tag;
			fragment.parentWidthPx = width;
			fragment.isWide = isWide;
			return fragment;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			app = (CoreApplication)Activity.Application;
			fragmentView = inflater.Inflate(Resource.Layout.layout_node_fragment, container, false);
			RestoreStateFromBundle(bundle, app);

			if (node != null)
			{
				// The evaluated copy replaces the node before anything reads its tags.
				if (node.HasTag("Node.HasJavascript") && node.GetTag("Node.HasJavascript") == "1")
				{
					node = Utilities.EvaluateNodeJavascript(app, node, app.NodeStore.NodeWithID(node.ParentID), activity.orderableToAddCount);
					hasEvaluatedJavascript = true;
				}

				try
				{
					SetUpView();
				}
				catch (Exception ex)
				{
					Utilities.ConsoleLog(ex);
				}

				fragmentView.Click += fragmentView_Click;

				CheckPinning();

				TagView();
			}

			return fragmentView;
		}

		bool IsCollapseTrigger
		{
			get { return node.HasTag("Style.Cell.Collapse.SetID") && (node.GetTag("Style.Cell.Collapse.Type") == "parent" || node.GetTag("Style.Cell.Collapse.Type") == "hybrid"); }
		}

		bool IsBucketRemovableItem
		{
			get { return node.HasTag("Bucket.RemovableItem") && !string.IsNullOrEmpty(node.GetTag("Bucket.RemovableItem")); }
		}

		public void SetUpView()
		{
			var cellStyles = new BrowserViewHelper.CellStyle(node);
			BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

			icon = fragmentView.FindViewById<ImageView>(Resource.Id.icon);
			rightIcon = fragmentView.FindViewById<ImageView>(Resource.Id.rightIcon);
			txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.title);
			txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.subtitle_one);

			// Icon: 50 dp square unless Style.Icon.W and .H say otherwise; loaded off the UI thread.
			bool renderIcon = false;
			string strStyleIcon = node.GetTag("Style.Icon");
			if (!string.IsNullOrEmpty(strStyleIcon))
			{
				float density = activity.Resources.DisplayMetrics.Density;
				int imgViewWidthPx = (int)(50 * density);
				int imgViewHeightPx = (int)(50 * density);
				int w, h;
				if (int.TryParse(node.GetTag("Style.Icon.W"), out w) && int.TryParse(node.GetTag("Style.Icon.H"), out h))
				{
					imgViewWidthPx = (int)(w * density + 0.5f);
					imgViewHeightPx = (int)(h * density + 0.5f);
					if (icon.LayoutParameters != null)
					{
						icon.LayoutParameters.Width = imgViewWidthPx;
						icon.LayoutParameters.Height = imgViewHeightPx;
					}
				}
				Task task = new Task(async () =>
				{
					await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, true);
				});
				task.Start();
				renderIcon = true;
			}
			icon.Visibility = renderIcon ? ViewStates.Visible : ViewStates.Gone;

			// A leaf, a control drawn as a cell, or a cell that asks for it has no accessory.
			bool hideAccessory = isWide || cellStyles.strStyleCellHideAccessory == "1" || (node.TreeMode != null && node.TreeMode.ToLowerInvariant() == "leaf");
			rightIcon.Visibility = hideAccessory ? ViewStates.Gone : ViewStates.Visible;
			if (IsBucketRemovableItem)
			{
				rightIcon.SetImageResource(Resource.Drawable.browser_icon_delete);
				rightIcon.Visibility = ViewStates.Visible;
			}

			ShowNameAndSubtitle(txtTitle, txtSubtitleOne);

			if (cellStyles.strStyleCellHideLabel == "1")
			{
				txtTitle.Visibility = ViewStates.Gone;
				txtSubtitleOne.Visibility = ViewStates.Gone;
			}

			if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
			{
				txtTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
				if (string.IsNullOrEmpty(cellStyles.strStyleCellSubtitleFontSize))
					txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 3f);
			}
			if (!string.IsNullOrEmpty(cellStyles.strStyleCellSubtitleFontSize))
			{
				txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellSubtitleFontSize));
			}

			BrowserViewHelper.SetForegroundColour(activity, cellStyles, txtTitle, txtSubtitleOne);
			if (node.HasTag("Style.Cell.Subtitle.ForegroundColor"))
			{
				txtSubtitleOne.SetTextColor(Utilities.GetColorFromHexString(node.GetTag("Style.Cell.Subtitle.ForegroundColor")));
			}

			BrowserViewHelper.SetTypeface(activity, node, "Style.Cell.FontName", txtTitle, txtSubtitleOne);
			BrowserViewHelper.SetTypeface(activity, node, "Style.Cell.Subtitle.FontName", txtSubtitleOne);

			// An orderable shows its price ("From" when cheaper and dearer items lie below it).
			if (node is Node.Orderable.Purchaseable)
			{
				double price = ((Node.Orderable.Purchaseable)node).Price;
				bool nonZeroPriceBelow = app.NodeStore.Descendants(node.ID, "Node.Orderable.Purchaseable").Any(n => (n as Node.Orderable.Purchaseable).Price != 0);
				if (nonZeroPriceBelow && app.SuppressRelativePriceDisplay)
				{
					txtSubtitleOne.Text = app.Localisation.GetStringWithKey("TapForPrices");
					txtSubtitleOne.Visibility = ViewStates.Visible;
				}
				else if (price > 0)
				{
					string strPrice = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + price.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					txtSubtitleOne.Text = nonZeroPriceBelow ? app.Localisation.GetStringWithKey("From") + " " + strPrice : strPrice;
					txtSubtitleOne.Visibility = ViewStates.Visible;
				}
			}

			GravityFlags? textGravity = BrowserViewHelper.TextAlignGravity(cellStyles.strStyleCellTextAlign);
			if (textGravity != null)
			{
				txtTitle.Gravity = textGravity.Value;
				txtSubtitleOne.Gravity = textGravity.Value;
			}

			if (node.HasTag("Style.Accessibility.Label"))
			{
				fragmentView.ContentDescription = node.GetTag("Style.Accessibility.Label");
			}
		}

		void fragmentView_Click(object sender, EventArgs e)
		{
			if (node == null) return;

			if (IsBucketRemovableItem)
			{
				ConfirmRemoveBasketItem();
				return;
			}

			if (IsCollapseTrigger)
			{
				AddCollapseTrigger(node.GetTag("Style.Cell.Collapse.SetID"));
				return;
			}

			if (node is Node.Voucher.Activator)
			{
				// The activator's voucher is its parent.
				activity.ActivateVoucher(app.NodeStore.NodeWithID(node.ParentID) as Node.Voucher, app, activity);
				return;
			}

			ConfirmIfAsked("Yes", "No", Open);
		}

		/// <summary>
		/// A button posts its click to the server and opens the answer; any other node opens what
		/// it leads to.
		/// </summary>
		void Open()
		{
			activity.ProcessAnalyticsNode(node);

			if (HandleBucketAction()) return;

			// A cell made by a voucher iterator carries its voucher (nodeJSON): it opens the voucher.
			if (!(node is Node.Link) && string.IsNullOrEmpty(node.AliasUri) && string.IsNullOrEmpty(node["TargetUri"]) && node.HasTag("nodeJSON"))
			{
				try
				{
					INode voucher = NodeFactory.GetNode(Newtonsoft.Json.Linq.JObject.Parse(node.GetTag("nodeJSON")));
					if (voucher is Node.Voucher)
					{
						NavigationProcessor.OpenNode(activity, voucher.ID);
						return;
					}
				}
				catch (Exception ex)
				{
					Utilities.ConsoleLog(ex);
				}
			}

			if (node is Node.FormControls.Button)
				PostControlClick(fragmentView_Click);
			else
				NavigationProcessor.StartNavigationIntent(node, activity);
		}

		/// <summary>
		/// A link to "internal://bucketaction/add" (or "/count/increment", "/count/decrement")
		/// under an orderable adds that orderable to its basket (or changes how many are added),
		/// within the basket's maximum.
		/// </summary>
		bool HandleBucketAction()
		{
			var link = node as Node.Link;
			if (link == null || string.IsNullOrEmpty(link.Uri) || !link.Uri.StartsWith("internal://bucketaction/")) return false;

			var orderable = app.NodeStore.NodeWithID(node.ParentID) as Node.Orderable;
			CoreListFragment list = HostListFragment;
			if (orderable == null || list == null) return false;

			switch (link.Uri)
			{
				case "internal://bucketaction/add":
					if (string.IsNullOrEmpty(app.DisableBucketSubmission) && FitsInBasket(orderable))
						Bucket.AddOrderableToBasket(orderable, list, app, activity, activity.orderableToAddCount);
					return true;
				case "internal://bucketaction/count/increment":
					if (app.MaximumBucketItems == 0 || PendingBasketItems(orderable) + activity.orderableToAddCount < app.MaximumBucketItems)
						Bucket.IncrementOrderableToAdd(orderable, list, app, activity);
					return true;
				case "internal://bucketaction/count/decrement":
					Bucket.DecrementOrderableToAdd(orderable, list, app, activity);
					return true;
			}
			return false;
		}

		void ConfirmRemoveBasketItem()
		{
			string bucketID = node.HasTag("Bucket.RemovableItem.BucketID") ? node.GetTag("Bucket.RemovableItem.BucketID") : string.Empty;
			var dialog = new AlertDialog.Builder(Activity);
			dialog.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
			dialog.SetMessage(app.Localisation.GetStringWithKey("ConfirmBucketItemDelete"));
			dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, ev) =>
			{
				IBucket bucket = app.Buckets.FirstOrDefault(b => b.ID == bucketID);
				if (bucket == null) return;
				bucket.removeItem(node.ID);
				app.NodeStore.Remove(node.ID);
				if (bucket.Items.Count == 0)
				{
					// Nothing left to check out: the form values go and the screen closes.
					ClearFormValuesOnBucketEmpty();
					activity.Finish();
				}
				else
				{
					activity.ReplaceCoreListFragment();
				}
			});
			dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, ev) => { ((AlertDialog)btn).Dismiss(); });
			dialog.Show();
		}

		public override void UpdateContent(INode _node)
		{
			try
			{
				if (_node == null) return;
				node = _node;
				if (hasEvaluatedJavascript && fragmentIsActive)
				{
					node = Utilities.EvaluateNodeJavascript(app, node, app.NodeStore.NodeWithID(node.ParentID), activity.orderableToAddCount);
				}
				TagView();

				activity.RunOnUiThread(() =>
				{
					SetUpView();
					ReEnableIfAsked(fragmentView_Click);
				});
			}
			catch (Exception ex)
			{
				Utilities.ConsoleLog(ex);
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			ReEnableIfAsked(fragmentView_Click);
			fragmentIsActive = true;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (fragmentView != null) fragmentView.Click -= fragmentView_Click;
		}
	}
}
