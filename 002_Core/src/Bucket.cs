using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using static Core.OrderableOptions;
using static Core.Utilities;

using static Core.ExtensionMethods;

namespace Core
{
	/// <summary>
	/// Holds the item trees added to one named basket; TotalValue sums the "Price" of every node in
	/// those trees.
	/// </summary>
	public class Bucket : IBucket
	{
		public string Name { get; set; }
		public string ID { get; set; }
		public List<INode> Items { get; set; }

		public Bucket(string Name, string ID)
		{
			this.Name = Name;
			this.ID = ID;
			Items = new List<INode>();
		}

		public string ToXml()
		{
			IEnumerable<string> xmlItems = this.Items.Select(n => n.ToXml());
			// Index 2 receives the item XML joined by newlines; ID and Name are inserted without
			// escaping.
			string xml = "<Node ID=\"{0}\" Type=\"Node\">\n<Name>{1}</Name><Children>\n{2}\n</Children>\n</Node>";

			return string.Format(xml, this.ID, this.Name, string.Join("\n", xmlItems));
			
		}

		/// <summary>
		/// Renames the whole subtree: each node gets a fresh Guid, keeps its old one in OriginalID,
		/// and each child's ParentID points at the parent's new ID.
		/// </summary>
		private void ReassignNodeIDs(ref INode node)
        {
			node.OriginalID = node.ID;
			node.ID = Guid.NewGuid().ToString();
			if (node.Children != null)
			{
				// Captured before the children are visited so every child gets this node's new ID
				// as its ParentID.
				string strNodeID = node.ID;

				node.Children.ForEach(n =>
				{
					n.ParentID = strNodeID;
					this.ReassignNodeIDs(ref n);
				});
			}
		}
		public void AddItem(INode item)
		{
			// Runs before the add so two copies of the same item in one basket never share an ID,
			// and removeItem by ID removes only one of them.
			this.ReassignNodeIDs(ref item);
			this.Items.Add(item);

		}

		public void removeItem(string ID)
		{
			// Matches only top-level items; an ID that belongs to a nested option node removes
			// nothing.
			this.Items.RemoveAll(n => n.ID == ID);
		}

		/// <summary>
		/// Adds this node's price to all of its descendants' prices. For example, a node priced
		/// 5.00 with two options priced 0.50 each totals 6.00. An empty or whitespace price counts
		/// as zero, and any other text that is not an invariant-culture number throws.
		/// </summary>
		public float TotalValue(INode node)
		{

			float fltTotal = 0.00f;

			// get node's value
			if (!string.IsNullOrWhiteSpace(node["Price"]))
			{
				// Parsed with the invariant culture, so "1.50" means one and a half whatever the
				// device locale.
				float nodePriceValue = float.Parse(node["Price"], System.Globalization.CultureInfo.InvariantCulture);
				fltTotal += nodePriceValue;
			}

			// sum children values
			if (node.Children != null)
			{
				node.Children.ForEach(n => fltTotal += this.TotalValue(n));
			}

			return fltTotal;
		}

		public float TotalValue()
		{
			float fltTotal = 0.00f;
			this.Items.ForEach(n => fltTotal += this.TotalValue(n));
			return fltTotal;
		}

		public int Count()
		{
			return this.Items.Count;
		}

		/// <summary>
		/// The item's own tags name the target basket. A copy of the item, holding only the ticked
		/// option groups, is added quantitySelected times; each pass reads the option views again
		/// and makes fresh copies.
		/// </summary>
		internal static void AddOrderableToBasket(Node.Orderable parentNode, CoreListFragment ParentFragment, CoreApplication app, ABS_Browser_Activity activity, int quantitySelected)
		{
			string itemBucketID = string.Empty, itemBucketName = string.Empty, itemBucketAccepted = string.Empty;

			foreach (KeyValuePair<string, string> keyValue in parentNode.GetAllTags())
			{
				if (keyValue.Key.Contains("Bucket.ID")) { itemBucketID = keyValue.Value; }
				if (keyValue.Key.Contains("Bucket.Name")) { itemBucketName = keyValue.Value; }
				if (keyValue.Key.Contains("Bucket.Accepted")) { itemBucketAccepted = keyValue.Value; }
			}

			// When no Bucket.Accepted tag is present, the value stays empty, every type matches,
			// and the item is added.
			if (parentNode.Type.StartsWith(itemBucketAccepted))
			{
				for (int i = 0; i < quantitySelected; i++)
				{
					// first get a copy of parent node
					Node parentNodeShallowCopy = (Node)parentNode.JSONCopy();

					// now create List<INode> object to hold selected options nodes which will in turn be added to parent node's children
					List<INode> listOptionClonedNodes = new List<INode>();

					// next create list to hold option group Views whose Id is equal to "Resource.Id.layoutBrowserOrderableOption" 
					List<ViewGroup> listOptionLayoutViews = new List<ViewGroup>();

					// now do a child fragment search for "Browser_OrderableOption_Fragment"
					CoreListFragment fragmentInstance = ParentFragment;
					Android.Support.V4.App.Fragment fragmentOrderableOptions = fragmentInstance.ChildFragmentManager.FindFragmentByTag("Browser_OrderableOption_Fragment");

					// Without the option fragment the copy keeps whatever children JSONCopy gave
					// it; with the fragment, its children are replaced by the ticked groups only.
					if (fragmentOrderableOptions != null)
					{
						// get parent view for the fragmentOrderableOptions...
						Android.Views.View viewParent = (Android.Views.View)fragmentOrderableOptions.View.Parent;

						// now cast this as a ViewGroup object so we can iterate thru it
						ViewGroup viewGroupParent = (ViewGroup)viewParent;

						// now iterate thru viewGroupParent to find any objects with Id = Resource.Id.layoutBrowserOrderableOption
						for (int v = 0; v < viewGroupParent.ChildCount; v++)
						{
							// cast child as a ViewGroup
							ViewGroup viewGroup = (ViewGroup)viewGroupParent.GetChildAt(v);

							// see if viewGroup Id is Resource.Id.layoutBrowserOrderableOption
							if (viewGroup.Id == (Resource.Id.layoutBrowserOrderableOption))
							{
								// add viewGroup to our list of orderable option views
								listOptionLayoutViews.Add(viewGroup);
							}
						}

						// now we have a list of orderable option views for the parent node
						// we next want to loop thru this to find out which items have been selected (checkbox is checked == true)
						// and hence get these items and clone them for addition to our bucket
						listOptionLayoutViews.ForEach(layoutBrowserOrderableOption =>
						{
							// first we need to retrieve the node from the current option layout by retrieving its tag and hence cloning 
							// it to a new node. this will form a base clone that we will add our children to
							ChkOptionGroupTag chkOptionsGroupTag = ((JavaLangObjectWrapper<ChkOptionGroupTag>)layoutBrowserOrderableOption.Tag).Value;
							// Each option group becomes a copy of its group node whose children
							// are only the ticked options.
							Node parentNodeOptionShallowCopy = (Node)chkOptionsGroupTag.node.JSONCopy();

							// next we need to get the selected options so we can clone them to add them to our parent node option (our base clone)
							// for this we create a generic list to store our selected options in
							List<INode> listOptionNodesWrapper = new List<INode>();

							// check each option item layout and see if the checkbox inside is checked (i.e. option selected)

							for (int j = 0; j < (layoutBrowserOrderableOption).ChildCount; j++)
							{
								// cast child to a ViewGroup
								ViewGroup layoutBrowserOrderableOptionItem = (ViewGroup)layoutBrowserOrderableOption.GetChildAt(j);

								// next look for option item layouts
								if (layoutBrowserOrderableOptionItem.Id == (Resource.Id.layoutBrowserOrderableOptionItem))
								{
									// Any row whose layout does not match the expected label and
									// checkbox structure is skipped silently.
									try
									{
										// cast layout as a linear layout to find our checkbox component
										LinearLayout navigationRowItemLayout = layoutBrowserOrderableOptionItem.FindViewById(Resource.Id.layoutNavigationItemLabel) as LinearLayout;

										RelativeLayout navigationRowItemRelativeLayout = (RelativeLayout)navigationRowItemLayout.GetChildAt(0);

										// get child 0 (TextView) and child 1 (CheckBox)
										TextView txtLabel = (TextView)navigationRowItemRelativeLayout.GetChildAt(0);
										CheckBox chkLabel = (CheckBox)navigationRowItemRelativeLayout.GetChildAt(1);
										ConsoleLog(txtLabel.Text + " - " + chkLabel.Checked);

										// now we are only interested if our checkbox is checked (value == true) since this indicates a selected option
										if (chkLabel.Checked == true)
										{
											// get the tag for the checkbox as it will contain our option node
											ChkOptionItemTag chkOptionItemTag = ((JavaLangObjectWrapper<ChkOptionItemTag>)chkLabel.Tag).Value;
											listOptionNodesWrapper.Add((Node)(chkOptionItemTag.node as Node.Orderable).JSONCopy());
										}
									}
									catch (Exception)
									{
									}
								}
							}

							// if we have selected any options, then add these to our node and add to the list of cloned option nodes
							if (listOptionNodesWrapper.Count > 0)
							{
								// A group with nothing ticked is left out completely, not added as
								// an empty group.
								parentNodeOptionShallowCopy.Children = listOptionNodesWrapper;
								listOptionClonedNodes.Add(parentNodeOptionShallowCopy);
							}
						});

						// once we have mapped selected options to our node, then we want to set our parent node with the list of selected items in the option list
						parentNodeShallowCopy.Children = listOptionClonedNodes;
					}

					// see if bucket exists already (could have no total price or tag attributes so would be hidden/unvisiable!)
					IBucket bucket = app.Buckets.FirstOrDefault(b => b.ID == itemBucketID);

					// The basket is created the first time one of its items arrives; later passes
					// of the loop reuse it, so every copy goes into the same basket.
					if (bucket == null)
					{
						// no? ok, create a new one an add to our buckets array...
						string bucketName = itemBucketName;
						string bucketID = itemBucketID;
						Bucket newBucket = new Bucket(bucketName, bucketID);
						app.Buckets.Add(newBucket);

						bucket = newBucket;
					}

					// add item to basket
					bucket.AddItem(parentNodeShallowCopy);
				}

				// The plural message is chosen only when more than one item was added.
				string toastMessage = quantitySelected > 1 ? app.Localisation.GetStringWithKey("YourItemsHaveBeenAddedToYourBasket") : app.Localisation.GetStringWithKey("YourItemHasBeenAddedToYourBasket");
				Android.Widget.Toast.MakeText(activity, toastMessage, Android.Widget.ToastLength.Long).Show();

				// Closing the activity takes priority; the basket bar and the list refresh only
				// run when the screen stays open.
				if (app.AddToBasketNavigateBack)
				{
					//  quit our option editor, allowing user to re-order (typically another item) again via browser selection form...
					activity.Finish();
				}
				else
				{
					if (!app.HideBuiltInBucketBar)
					{
						CoreListFragment fragmentInstance = ParentFragment;
						fragmentInstance.ShowBucketBar();
						fragmentInstance.RefreshBucketBar();
					}
					else
					{
						activity.RunOnUiThread(() =>
						{
							// refresh ABS_Browser_Activity listview with our updated node data...
							ParentFragment.UpdateViewData();
						});
					}
				}

				if (app.AddToBasketVibrate)
				{
					// vibrate to acknowledge addition to bucket...
					Vibrator v = (Vibrator)activity.GetSystemService(Android.Content.Context.VibratorService);
					// The int overload of Vibrate is deprecated from Android 8.0 but still
					// vibrates.
					v.Vibrate(100); // vibrate for 100 milliseconds
				}

			}
		}

		internal static void IncrementOrderableToAdd(Node.Orderable parentNode, CoreListFragment ParentFragment, CoreApplication app, ABS_Browser_Activity activity)
		{
			activity.orderableToAddCount++;
			ParentFragment.UpdateViewData();
		}

		internal static void DecrementOrderableToAdd(Node.Orderable parentNode, CoreListFragment ParentFragment, CoreApplication app, ABS_Browser_Activity activity)
		{
			// Keeps the count at one or more, so the quantity shown can never drop below one.
			if (activity.orderableToAddCount > 1)
			{
				activity.orderableToAddCount--;
				ParentFragment.UpdateViewData();
			}
		}

		/// <summary>
		/// Flat nodes become trees. Every Orderable or Purchaseable node with no Orderable above it
		/// in the list gets as children all list nodes whose AncestorIDs contain its ID, not only
		/// its direct children. Any exception stops filling silently, so items added before the
		/// error stay in the basket.
		/// </summary>
		internal static void PopulateBucket(CoreApplication app, string bucketID, List<INode> listNodes)
		{
			try
			{
				IBucket bucket = app.Buckets.FirstOrDefault(b => b.ID == bucketID);

				if (bucket == null)
				{
					// no? ok, create a new one an add to our buckets array...
					string bucketName = "populated";
					Bucket newBucket = new Bucket(bucketName, bucketID);
					app.Buckets.Add(newBucket);

					bucket = newBucket;
				}

				// we want to group our list by parent so we can add our parents (which are type "orderable") and any children (which should be "purchaseable")
				// to our bucket as these node types have price value attributes which are processed by the basket
				List<INode> listNodesCopy = listNodes.ToList();
				// A Purchaseable is an Orderable too: the options below an item are its children, not items.
				List<string> listOrderableIDs = listNodes.Where(n => n is Node.Orderable).Select(n => n.ID).ToList();

				foreach (INode node in listNodes)
				{
					if (((node is Node.Orderable) || (node is Node.Orderable.Purchaseable)) && !node.AncestorIDs.Any(listOrderableIDs.Contains))
					{
						// process children first...
						List<INode> listChildren = listNodesCopy.Where(c => c.AncestorIDs.Contains(node.ID)).ToList();

						// When a node has no descendants in the list, its existing Children are
						// kept.
						if (listChildren.Count > 0) { node.Children = listChildren; }

						// now add to bucket
						bucket.AddItem(node);
					}
				}
			}
			catch { }
		}
	}
}
