using Core;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Timers;
using static Core.Utilities;
using Android.App;

namespace Core
{
	public class Slim_NewNode_Fragment : Browser_Base_Fragment
    {
		// Local variables

		public CoreApplication app;
		public int fragInnerHorizMargin = 0, fragInnerHorizPadding = 0;

		// Inner layout
		private LinearLayout layoutTextHolder;
		private ImageView leftIcon;
		private ImageView rightIcon;

		private TextView txtTitle;
		private TextView txtSubtitleOne;

		private bool disableOnClick = false;

		private bool buttonIsDisabled = false;
		private BrowserViewHelper.CellStyle cellStyles;
		public RelativeLayout layoutRoot;
		public RelativeLayout layoutInner;
		public float rowWidth;
		public int nodePercentageWidth;
		public int fragIntWidthPx;
		public SlimFragmentViewHelper.BaseLayoutObject baseLayoutObject;

		Android.App.AlertDialog.Builder dialog;

		public System.Timers.Timer timerSlowRequestMessage;

		private string strConfirmationTitle = string.Empty;
		private string strConfirmationMessage = string.Empty;
		private string strSlowRequestMessage = string.Empty;

		private bool isBucketRemovableItem = false;
		private bool isCollapseTrigger = false;
		private string bucketRemovableItemBucketID = string.Empty;
		private string strStyleIcon, strStyleIconWidth, strStyleIconHeight;
		public System.Timers.Timer timerInternalUpdate;

		public static Slim_NewNode_Fragment newInstance(INode _node, string _tagName, float parentRowWidth)
        {
			Slim_NewNode_Fragment fragment = new Slim_NewNode_Fragment
            {
                // Fragment Data init
				node = _node,

				// Fragment config init
				tagName = _tagName,
				rowWidth = parentRowWidth,
				nodePercentageWidth = 100,
			};

			if(_node.Tags != null)
            {
				if (_node.Tags.ContainsKey("Style.Cell.Width"))
				{
					// We set the width of the control to be either it's own value somn% of the parent
					// or the set percentage of the row
					string cellPercentage = _node.Tags["Style.Cell.Width"];
					// The tag is expected to end in one character (such as "%") which is dropped
					// before parsing, so "40%" gives 40. An unparsable value leaves
					// nodePercentageWidth at 0, not at the default of 100, because TryParse writes
					// 0 on failure. An empty tag value makes Remove throw.
					int.TryParse(cellPercentage.Remove(cellPercentage.Length - 1), out fragment.nodePercentageWidth);
				}
            }

			return fragment;
		}

		public override void OnAttach(Android.App.Activity _activity)
        {
			base.OnAttach(_activity);

			activity = (ABS_Browser_Activity)_activity;
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			// Setup Application
			app = (CoreApplication)activity.Application;

			// Restore State from Bundle (State is left over from a rotation or similar event)
			RestoreStateFromBundle(bundle, app);

			// Variable Setup
			if (node != null)
			{
                try
                {
                    if (node.Tags != null
                            && node.Tags.ContainsKey("Node.HasJavascript")
                            && node.Tags["Node.HasJavascript"] == "1"
                            )
                    {
                        INode parentNode = app.NodeStore.NodeWithID(node.ParentID);
                        // The node is replaced by its evaluated copy, so every later step reads
                        // the evaluated tags and name. The flag lets UpdateContent re-run the
                        // evaluation on each refresh.
                        node = Utilities.EvaluateNodeJavascript(app, node, parentNode, activity.orderableToAddCount);
                        hasEvaluatedJavascript = true;
                    }
                }
                catch
                {
                    // dodgy javascript can lead to NPE
                }

                // Get root layout view, inflate it
                layoutRoot = (RelativeLayout)inflater.Inflate(Resource.Layout.fragment_slim_layer_base, container, false);

				// Setup base layout and inherit view
				// This is key to maintain the row layout heights set in the BrowserActivity
				// Problem: row views are RelativeLayouts while this fragment's base view is LinearLayout
				// Cannot cast to Relative Layout as xml ol stored as LinearLayout
				// We cannot store Relative Layout in an XML as they are extremely memory intensive 
				// We do not want multiple nested Relative Layouts in one row as it causes memory problems
				// We cannot use multiple nested Linear Layouts as we need to overlay
				// multiple elements on top of one another
				fragmentView = SetUpBaseLayout(inflater, container, bundle);

				// Tags must be read before SetUpCustomView and SetUpInteractions, which depend on
				// strStyleIcon, isCollapseTrigger and isBucketRemovableItem. This call also starts
				// the refresh timer when a RefreshInterval tag exists.
				SetVariablesFromTags();

				SetUpCustomView();

                SetUpInteractions();

				// Check if the bucket is empty
				// If so update the pin badge count to show there are no items
				CheckPinning();

				// Tagged Item

				FragmentViewTag tag = new FragmentViewTag(node, tagName);
				// The tag carries the node and tagName so code outside this fragment can identify
				// the row from its view. UpdateContent rebuilds it whenever the node changes.
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(tag);
			}

			return fragmentView;
		}

		private void SetUpInteractions()
        {
            // Only one tap behaviour is wired per row, chosen in this order. A removable basket
            // item takes the close icon even if it is also a leaf or a form button.
            if (isBucketRemovableItem)
            {
				rightIcon.Visibility = ViewStates.Visible;
				rightIcon.SetImageResource(Resource.Drawable.icon_close_black_18dp);
				rightIcon.ContentDescription = app.Localisation.GetStringWithKey("RemoveItemFromBasket");
				rightIcon.Click += btnRemoveBasketItem_Click;
            }
            else if (node.Type == "Node" && node.TreeMode.ToLower() == "leaf")
            {
				if (isCollapseTrigger)
				{
					fragmentView.Click += btnCollapse_Click;
				}
				rightIcon.Visibility = ViewStates.Gone;
			}
			else if (node.Type == "Node.FormControls.Button")
			{
				fragmentView.Click += btnFormControlButton_Click;
			}
			else
			{
				fragmentView.Click += btnNavigate_Click;
			}
        }

		private void SetVariablesFromTags()
        {
			if (node.HasTags())
            {
                if (node.Tags.ContainsKey("Style.Icon"))
                {
					this.strStyleIcon = node.Tags["Style.Icon"];
				}
                if (node.Tags.ContainsKey("Style.Icon.W"))
                {
					this.strStyleIconWidth = node.Tags["Style.Icon.W"];
				}
				if (node.Tags.ContainsKey("Style.Icon.H"))
				{
					this.strStyleIconHeight = node.Tags["Style.Icon.H"];
				}
				if (node.Tags.ContainsKey("ConfirmationTitle"))
				{
					strConfirmationTitle = node.Tags["ConfirmationTitle"];
				}
				if (node.Tags.ContainsKey("ConfirmationMessage"))
				{
					strConfirmationMessage = node.Tags["ConfirmationMessage"];
				}
				if (node.Tags.ContainsKey("SlowRequestMessage"))
				{
					strSlowRequestMessage = node.Tags["SlowRequestMessage"];
				}

				// Only the "parent" and "hybrid" collapse types make the row react to taps, and a
				// SetID is required because btnCollapse_Click passes it on.
				if (node.HasTag("Style.Cell.Collapse.SetID")
					&& node.HasTag("Style.Cell.Collapse.Type")
                    && (node.GetTag("Style.Cell.Collapse.Type") == "parent" || node.GetTag("Style.Cell.Collapse.Type") == "hybrid")
                    )
                {
					isCollapseTrigger = true;
                }

				if (node.Tags.ContainsKey("Bucket.RemovableItem")) // determines whether this control gets remover icon
				{
					// Any non-empty value enables the remove icon. An empty value is treated as
					// absent.
					if (!string.IsNullOrEmpty(node.Tags["Bucket.RemovableItem"]))
					{
						isBucketRemovableItem = true;
					}
				}

				if (node.Tags.ContainsKey("Bucket.RemovableItem.BucketID")) // to remove the item from the correct basket
				{
                    if (!string.IsNullOrEmpty(node.Tags["Bucket.RemovableItem.BucketID"]))
                    {
						bucketRemovableItemBucketID = node.Tags["Bucket.RemovableItem.BucketID"];
                    }
				}

				// Setup repeating updates
				if (node.HasTag("RefreshInterval"))
				{
					// When parsing fails, TryParse sets interval to 0, so the 1000 ms starting
					// value is never kept. Timer.Interval must be greater than zero, so a 0 or
					// negative value throws inside AddUpdateTimer, and the empty catch there means
					// no refresh timer is created.
					int interval = 1000;
					if (int.TryParse(node.Tags["RefreshInterval"], out interval))
					{
						// Do nothing
					}

					AddUpdateTimer(interval);
				}
			}
		}

		public View SetUpBaseLayout(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
			// Note
			// This is called upon fragment creation (non-recreation)
			// The view is empty here
			// Code here sets up Base layout in a SIMILAR manner
			// i.e. it sets the array variables
			app = (CoreApplication)Activity.Application;

			// Restore node data
			if (bundle != null)
			{
				// On recreation, unless JavaScript has already been evaluated, the node is looked up
				// again by the ID saved in the bundle, because the field set in newInstance is not
				// restored.
				if (!hasEvaluatedJavascript) node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));
			}

			// Setup inner relative layout
			layoutInner = layoutRoot.FindViewById<RelativeLayout>(Resource.Id.layoutInner);
			baseLayoutObject = new SlimFragmentViewHelper.BaseLayoutObject(layoutRoot, fragIntWidthPx, fragInnerHorizMargin, fragInnerHorizPadding).SetUpBaseLayoutObject(activity, fragIntWidthPx, rowWidth, nodePercentageWidth, layoutRoot, layoutInner, node, fragInnerHorizMargin, fragInnerHorizPadding);
			return baseLayoutObject.baseView;
		}

        public void SetUpCustomView()
        {
			leftIcon = fragmentView.FindViewById(Resource.Id.leftIcon) as ImageView;
			rightIcon = fragmentView.FindViewById(Resource.Id.rightIcon) as ImageView;

			// Setup inner text
			txtTitle = fragmentView.FindViewById(Resource.Id.txtTitle) as TextView;
			txtSubtitleOne = fragmentView.FindViewById(Resource.Id.txtSubtitleOne) as TextView;
		    txtTitle.Text = node.Name;
			// set up left icon
			if (!string.IsNullOrEmpty(strStyleIcon))
			{
				// The default icon size is 50 dp in each direction, converted to pixels by screen
				// density. For example, 50 dp at density 3.0 is 150 px.
				int imgViewWidthPx = (int)((50) * activity.Resources.DisplayMetrics.Density);
				int imgViewHeightPx = (int)((50) * activity.Resources.DisplayMetrics.Density);
				// A custom size applies only when both W and H are present. Rounding is done by
				// adding 0.5 before truncating, so 24 dp at density 2.625 is 63.5, which becomes
				// 63 px. A non-numeric value makes Convert.ToInt32 throw.
				if (node.Tags.ContainsKey("Style.Icon.W")
					&& node.Tags.ContainsKey("Style.Icon.H")
					)
				{
					int imgViewWidthDP = System.Convert.ToInt32(node.Tags["Style.Icon.W"]);
					imgViewWidthPx = (int)((imgViewWidthDP) * (activity.Resources.DisplayMetrics.Density) + 0.5f);

					leftIcon.LayoutParameters.Width = imgViewWidthPx;

                    int imgViewHeightDP = System.Convert.ToInt32(node.Tags["Style.Icon.H"]);
					imgViewHeightPx = (int) (imgViewHeightDP * (activity.Resources.DisplayMetrics.Density) + 0.5f);

					leftIcon.LayoutParameters.Height = imgViewHeightPx;
				}

			    // The image is loaded on a background task so the UI thread is not blocked.
			    // GetImageViewImage receives the target pixel size and the ImageView.
			    var task = new Task(async () =>
                {
					await BrowserViewHelper.GetImageViewImage(activity, leftIcon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, true);
				});
				task.Start();

				leftIcon.Visibility = ViewStates.Visible;
            }
			else
			{
				leftIcon.Visibility = ViewStates.Gone;
			}
		}

        /// <summary>
        /// This is called from the refresh timer on a thread-pool thread. The view is only touched
        /// inside RunOnUiThread below.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
            // Task running to update cell dynamically - this should be run off thread
            // Note - please ensure all actions interacting with UI are marshalled FIRST to main thread
            try
            {
                node = _node;
                // Re-evaluation only happens for nodes that were evaluated in OnCreateView. The
                // fresh copy is taken from NodeStore instead of the already-evaluated node, so the
                // javascript runs on the stored data.
                if (hasEvaluatedJavascript)
                {
                    // We have to only run this if this fragment is active
                    // Otherwise the background frag will also update and this
                    // could potentially overwrite state incorrectly
                    if (fragmentIsActive)
                    {
                        INode bufferNode = app.NodeStore.NodeWithID(node.ID);
                        INode parentNode = app.NodeStore.NodeWithID(node.ParentID);
                        // The pending add count is passed only when the parent is an Orderable.
                        // Otherwise the evaluation gets no parent and a count of 0.
                        if (parentNode is Node.Orderable)
                        {
                            Node.Orderable nodeAsOrderable = (Node.Orderable)parentNode;
                            node = Utilities.EvaluateNodeJavascript(app, bufferNode, nodeAsOrderable, activity.orderableToAddCount);
                            hasEvaluatedJavascript = true;
                        }
                        else
                        {
                            node = Utilities.EvaluateNodeJavascript(app, bufferNode, null, 0);
                            hasEvaluatedJavascript = true;
                        }
                    }
                }

                FragmentViewTag tag = new FragmentViewTag(node, tagName);
                // This assignment happens on the timer thread, before the switch to the UI thread.
                // Any exception is swallowed, so a failed refresh leaves the row unchanged until
                // the next tick.
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(tag);

                // Update the view by sending the fragment back to the main thread
                activity.RunOnUiThread(() => {
                    SetUpCustomView();
                });
            }
            catch
            {
            }
        }

        public void AddUpdateTimer(int interval)
        {
            try
            {
                // start periodic refresh
                timerInternalUpdate = new System.Timers.Timer();
                timerInternalUpdate.Interval = interval;
                timerInternalUpdate.Enabled = true;
                timerInternalUpdate.Start();

                // The handler runs on a thread-pool thread every interval until the timer is
                // stopped. It passes the current node field, so each tick builds on the result of
                // the previous update.
                timerInternalUpdate.Elapsed += (tsender, te) =>
                {
                    this.UpdateContent(this.node);
                };
            }
            catch
            {
            }
        }

        // Button Event Callbacks:

        private void btnRemoveBasketItem_Click(object sender, EventArgs e)
        {
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(activity);
			dialog.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
			dialog.SetMessage(app.Localisation.GetStringWithKey("ConfirmBucketItemDelete"));

			// adding button click event
			dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, ev) =>
			{
				// An empty bucket ID matches no basket, so confirming does nothing.
				var basket = app.Buckets.FirstOrDefault(b => b.ID == this.bucketRemovableItemBucketID);
				if (basket != null)
				{
					basket.removeItem(this.node.ID);

					// The node is removed from the store after it is removed from the basket,
					// which refreshes the list fragment.
					app.NodeStore.Remove(this.node.ID); // Refreshes the list fragment

					// Emptying the basket clears the saved form values and closes the screen. This
					// takes precedence over the checkout refresh.
					if (basket.Items.Count == 0)
					{
						// Clears out formValues so it allows the user to add another item to an empty basket without retyping in the name etc
						ClearFormValuesOnBucketEmpty();
						activity.Finish();
					}
					else
					{
						if (this.node.Tags.ContainsKey("Bucket.RemovableItem.RefreshCheckout")) // so basket checkout price refreshes
						{
							if (Utilities.DeviceIsConnected(activity) == DeviceConnectionStatus.Connected)
							{
								var initDict = new Dictionary<string, string>()
								{
									{ "InitType", "SubmitBucket" },
									{ "BucketID",  this.node.Tags["Bucket.RemovableItem.BucketID"] }
								};
								// Checkout is rebuilt by opening a new browser activity for the
								// submitted bucket. The current root is then marked for removal
								// from the back stack, so going back does not show a stale price.
								NavigationProcessor.GetNodeIDForNavAction(initDict, activity, (strNodeID) =>
								{
									// handle nodeID
									var intent = new Intent();
									intent.SetClass(this.Context, typeof(ABS_Browser_Activity));
									intent.PutExtra("NodeID", strNodeID);
									intent.AddFlags(ActivityFlags.NewTask);
									this.StartActivity(intent);

									if (app != null && app.ActivityBrowserIDsToRemoveFromBackStack != null)
										app.ActivityBrowserIDsToRemoveFromBackStack.Add(activity.nodeRoot.ID);
								});
							}
							else if (Utilities.DeviceIsConnected(activity) == DeviceConnectionStatus.Connecting)
							{
								Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
							}
							else
							{
								Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
							}
						}
						else
						{
                            activity.ReplaceCoreListFragment();
						}
					}
				}
			});

			// The Cancel label is a fixed string, not a localised one.
			dialog.SetNegativeButton("Cancel", (btn, ev) =>
			{
				((Android.App.AlertDialog)btn).Dismiss();
			});

			// show it
			dialog.Show();

		}

		private void btnCollapse_Click(object sender, EventArgs e)
		{
			AddCollapseTrigger(node.GetTag("Style.Cell.Collapse.SetID"));
		}

		private void btnNavigate_Click(object sender, EventArgs e)
        {
            if (node is Node.Link)
			{
                Node.Link nodeAsLink = (Node.Link)node;

                // if the URI is empty return 
                if (string.IsNullOrEmpty(nodeAsLink.Uri))
                    return;
				else if (nodeAsLink.Uri.StartsWith("internal://"))
				{
					switch (nodeAsLink.Uri)
					{
						case "internal://bucketaction/add":
							{
								// There is no activity to handle this event
								// We dont want this link to activate in a body style element
								if (string.IsNullOrEmpty(app.DisableBucketSubmission))
                                {
									INode parentNode = app.NodeStore.NodeWithID(node.ParentID);
									if (parentNode is Node.Orderable)
									{
										CoreListFragment parentFragment;
										try
										{
											// First try catch handles the bucket page (activity frag)
											// Note the second handles the order page (layer mask overlay frag)
											parentFragment = (CoreListFragment)this.ParentFragment;
										}
										catch
										{
											// If the direct parent is not a CoreListFragment, the
											// cast throws and the grandparent is used instead. A
											// failure there is not caught.
											parentFragment = (CoreListFragment)this.ParentFragment.ParentFragment;
										}

										if (parentFragment != null)
										{
											// A MaximumBucketItems value of 0 means there is no
											// limit.
											if (app.MaximumBucketItems != 0)
											{
												//check how many items are already in the bucket
												IBucket basket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
												int basketSize = basket.Count();

												// The add is refused when the result would exceed
												// the limit. For example, with a limit of 10, 8
												// items already in the basket and 3 to add, it is
												// refused; with 2 to add, it goes through.
												if (basketSize + activity.orderableToAddCount > app.MaximumBucketItems)
												{
													Android.Support.Design.Widget.Snackbar.Make(
													base.fragmentView,
													string.Format(app.Localisation.GetStringWithKey("MaxBucketItems"), app.MaximumBucketItems),
													Android.Support.Design.Widget.Snackbar.LengthIndefinite)
														.SetAction(
															app.Localisation.GetStringWithKey("OK"),
															(view) =>
															{
															}
														).Show();
												}
												else
												{
                                                    Bucket.AddOrderableToBasket((Node.Orderable)parentNode, parentFragment, app, activity, activity.orderableToAddCount);
												}

											}
											else
											{
                                                Bucket.AddOrderableToBasket((Node.Orderable)parentNode, parentFragment, app, activity, activity.orderableToAddCount);
											}

										}
										return;
									}
								}
                                else
                                {
									return;
                                }
								break;
							}
						case "internal://bucketaction/count/increment":
							{
								INode parentNode = app.NodeStore.NodeWithID(node.ParentID);
								if (parentNode is Node.Orderable)
								{
									CoreListFragment parentFragment;
                                    try
                                    {
                                        // First try catch handles the bucket page (activity frag)
                                        // Note the second handles the order page (layer mask overlay frag)
                                        parentFragment = (CoreListFragment)this.ParentFragment;
                                    }
                                    catch
                                    {
                                        parentFragment = (CoreListFragment)this.ParentFragment.ParentFragment;
                                    }

                                    if (parentFragment != null)
									{
										if (app.MaximumBucketItems != 0)
										{
											//check how many items are already in the bucket
											IBucket basket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
											int basketSize = basket.Count();

											// This uses strict less-than, so the pending count can
											// reach but never exceed the limit. For example, with
											// a limit of 10 and 8 items in the basket, the count
											// can go from 1 to 2 but not from 2 to 3.
											if (basketSize + activity.orderableToAddCount < app.MaximumBucketItems)
											{
												 Bucket.IncrementOrderableToAdd((Node.Orderable)parentNode, parentFragment, app, activity);
											}
										}
										else
                                        {
                                            Bucket.IncrementOrderableToAdd((Node.Orderable)parentNode, parentFragment, app, activity);
										}
									}
									return;
								}
								break;
							}
						case "internal://bucketaction/count/decrement":
							{
								INode parentNode = app.NodeStore.NodeWithID(node.ParentID);
								if (parentNode is Node.Orderable)
								{
									CoreListFragment parentFragment;
									try
                                    {
										// First try catch handles the bucket page (activity frag)
										// Note the second handles the order page (layer mask overlay frag)
										parentFragment = (CoreListFragment)this.ParentFragment;
									}
                                    catch
                                    {
										parentFragment = (CoreListFragment)this.ParentFragment.ParentFragment;
									}

									if (parentFragment != null)
									{
                                        // Decrement has no limit check.
                                        Bucket.DecrementOrderableToAdd((Node.Orderable)parentNode, parentFragment, app, activity);
									}
									return;
								}
								break;
							}
						case "internal://back":
							{
								// Back Navigation
								activity.Finish();
								return;
							}
						case "internal://home":
							{
								// Return to root of node tree
								app.ReturnToRoot = true;
								activity.Finish();
								return;
							}
						case "internal://refresh":
							{
								activity.RefreshView();
								return;
							}
						case "internal://languages":
							{
								activity.ShowLanguagePicker();
								return;
							}
					}
				}
			}
			else if (node is Node.Voucher.Activator)
            {
                // The as-cast gives null if the parent node is not a Voucher.
                var voucher = app.NodeStore.NodeWithID(node.ParentID) as Node.Voucher;
				// Activator associated with a voucher
				activity.ActivateVoucher(voucher, app, activity);

				return;
            }

			if (!string.IsNullOrEmpty(strConfirmationMessage))
			{
				dialog = new Android.App.AlertDialog.Builder(base.Activity);
                string strDialogTitle = !string.IsNullOrEmpty(strConfirmationTitle) ? strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure");
				dialog.SetTitle(strDialogTitle);
				dialog.SetMessage(strConfirmationMessage);
                dialog.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), (btnConfirm, de) =>
				{
					NavigationProcessor.StartNavigationIntent(node, activity);
                });
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) =>
				{
					((Android.App.AlertDialog)btn).Dismiss();
				});

				// show it
				dialog.Show();
			}
			else
			{
				NavigationProcessor.StartNavigationIntent(node, activity);
			}
		}

		private void btnFormControlButton_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(strConfirmationMessage))
			{
				dialog = new Android.App.AlertDialog.Builder(base.Activity);
				string strDialogTitle = !string.IsNullOrEmpty(strConfirmationTitle) ? strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure");
				dialog.SetTitle(strDialogTitle);
				dialog.SetMessage(strConfirmationMessage);
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), (btnConfirm, de) =>
				{
					Submit();
				});
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) =>
				{
					((Android.App.AlertDialog)btn).Dismiss();
				});

				// show it
				dialog.Show();
			}
			else
			{
				Submit();
			}
		}

		public void Submit()
        {
			// Connection status is checked again in each branch, so it can change between the
			// checks.
			if (Utilities.DeviceIsConnected(activity) == DeviceConnectionStatus.Connected)
			{
				// start timer here for slow requests
				if (!string.IsNullOrEmpty(strSlowRequestMessage) && !buttonIsDisabled)
				{
					// start order timer (to display message if request is slow)
					// A timer left from an earlier tap stops, so its message does not show later.
					timerSlowRequestMessage?.Stop();
					timerSlowRequestMessage = new System.Timers.Timer();
					// The progress message appears only if 3 seconds pass. The timer stops itself
					// after firing once, and it is stopped when the request finishes sooner.
					timerSlowRequestMessage.Interval = 3000; // 3 seconds
					timerSlowRequestMessage.Enabled = true;
					timerSlowRequestMessage.Start();
					// Hook up the Elapsed event for the timer. 
					timerSlowRequestMessage.Elapsed += (tsender, te) =>
					{
						if (activity != null)
						{
							activity.RunOnUiThread(delegate ()
							{
								activity.ShowProgress(strSlowRequestMessage);
							});
						}
						timerSlowRequestMessage.Stop();
					};
				}

				// if the button is disabled, we dont need to process a form request
				if (!this.buttonIsDisabled)
				{
                    // With disableOnClick set, only the first press sends a request and later
                    // presses are ignored.
                    if (this.disableOnClick)
                        this.buttonIsDisabled = true;

					var initDict = new Dictionary<string, string>()
					{
						{ "InitType", "HandleControlClickEvent" },
						{ "ControlNodeID",  this.node.ID }
					};
					NavigationProcessor.GetNodeForNavAction(initDict, activity, (node) =>
					{
						// handle node
						if (timerSlowRequestMessage != null)
							timerSlowRequestMessage.Stop();
						if (node != null)
						{
							activity.RunOnUiThread(delegate ()
							{
								// When the server returns a link, navigation goes from the
								// returned link.
								if (node is Node.Link)
								{
									NavigationProcessor.StartNavigationIntent(node, activity);
								}
                                else
                                {
									var intent = new Intent();
									intent.SetClass(this.activity, typeof(ABS_Browser_Activity));
									intent.PutExtra("NodeID", node.ID);
									this.activity.StartActivity(intent);
								}

							});
						}
					});
				}
			}
			else if (Utilities.DeviceIsConnected(activity) == DeviceConnectionStatus.Connecting)
			{
				activity.RunOnUiThread(delegate ()
				{
					Toast.MakeText(this.activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
				});
			}
			else
			{
				activity.RunOnUiThread(delegate ()
				{
					Toast.MakeText(this.activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
				});
			}
		}

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (timerInternalUpdate != null)
            {
                timerInternalUpdate.Stop();
                timerInternalUpdate.Dispose();
                timerInternalUpdate = null;
            }

            // Do NOT try to save state here, because current instance is detached from activity. 
            //   Save it on OnPause!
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
			// This marks the fragment as active for UpdateContent, which skips javascript
			// re-evaluation while it is not active.
			this.fragmentIsActive = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
