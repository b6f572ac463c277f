/*
 * Builds one compact row for a node and styles it from the node's string tags. It also attaches
 * one click action chosen by the node's type. OnCreateView works in a fixed order: it may evaluate
 * the node's JavaScript, inflates the root layout, sizes it through SetUpBaseLayout, then styles
 * it through SetUpCustomView. Clicks toggle a collapse set, run bucket or back actions for
 * internal links, activate a voucher, navigate, or submit a form button, each with an optional
 * confirmation dialog. A refresh timer and OnResume call UpdateContent, which rebuilds the row on
 * the UI thread. OnDestroy stops the timers and detaches the click handlers.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.Design.Widget;

using Java.Lang;
using Java.Util;
using Timer = System.Timers.Timer;

namespace Core
{
	/// <summary>
	/// newInstance sets the node and sizing fields before Android calls OnAttach and then
	/// OnCreateView, and those callbacks depend on them.
	/// </summary>
	public class Slim_Node_Fragment : Browser_Base_Fragment
	{
		#region Declarations

		//fragmentView properties
		private bool renderIcon = false;

		private bool isBucketRemovableItem = false;
		/// <summary>
		/// True when the node's collapse tags make this row toggle a collapse set; OnDestroy also
		/// uses it to pick which click handler to detach.
		/// </summary>
		private bool isCollapseTrigger = false;
		private string bucketRemovableItemBucketID = string.Empty;
		private string foregroundColour = string.Empty;
		private int innerWidthPx = 0;
		private bool hasRightIconStyle = false;
		/// <summary>
		/// Set from the presence of a DisableOnClick tag. Submit then disables the row and unhooks
		/// its handler until ReenableControl finds this node's ID in the application's re-enable
		/// list.
		/// </summary>
		private bool disableOnClick = false;
		/// <summary>
		/// A non-empty confirmation message puts a Yes/No dialog in front of navigation or submit;
		/// an empty title falls back to the localised "AreYouSure" string.
		/// </summary>
		private string strConfirmationTitle = string.Empty;
		private string strConfirmationMessage = string.Empty;
		/// <summary>
		/// Text that Submit passes to activity.ShowProgress when no answer has arrived after three
		/// seconds; if it is empty, no timer is created.
		/// </summary>
		private string strSlowRequestMessage = string.Empty;

		//general
		public CoreApplication app;

		private LinearLayout layoutTextHolder;

		//fragmentView for displaying as list
		private ImageView leftImage;

		private ImageView rightImage;
		private TextView txtTitle;
		private TextView txtSubtitleOne;
		private BrowserViewHelper.CellStyle cellStyles;

		//row dimensions
		public float parentWidthPx;

		//display row
		private Android.App.AlertDialog.Builder dialog;
		/// <summary>
		/// Submit replaces this timer on each call. Its Elapsed handler runs on a thread-pool
		/// thread, so UI work inside that handler goes through RunOnUiThread.
		/// </summary>
		public Timer timerSlowRequestMessage;

		#endregion Declarations

		#region New methods

		/// <summary>
		/// Copies the node, tag name and parent row width into a new fragment. The width percentage
		/// starts at 100 and is replaced when the node has a Style.Cell.Width tag.
		/// </summary>
		public static Slim_Node_Fragment newInstance(INode _node, string _tagName, float parentRowWidth, bool actAsButton = false)
		{
			Slim_Node_Fragment nodeRowFragment = new Slim_Node_Fragment();
			nodeRowFragment.node = _node;
			nodeRowFragment.tagName = _tagName;
			nodeRowFragment.rowWidth = parentRowWidth;
			nodeRowFragment.nodePercentageWidth = 100;
			if (_node.Tags != null && _node.Tags.ContainsKey("Style.Cell.Width"))
			{
				string str = _node.Tags["Style.Cell.Width"];
				// The last character is dropped before parsing, so "50%" gives 50. When parsing
				// fails, TryParse writes 0 into nodePercentageWidth, so a value such as "abc%"
				// leaves a width of 0, not 100.
				if (int.TryParse(str.Remove(str.Length - 1), out nodeRowFragment.nodePercentageWidth) == true)
				{
				}
			}
			return nodeRowFragment;
		}

		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);
			// The host must be an ABS_Browser_Activity, or this cast throws InvalidCastException.
			// Later code reads the pending orderable count, styles, progress display and
			// navigation from this activity.
			activity = (ABS_Browser_Activity)_activity;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			app = (CoreApplication)activity.Application;

			//resore state
			RestoreStateFromBundle(bundle, app);

			// Script evaluation, layout inflation and click wiring happen only when a node has
			// been supplied.
			if (this.node != null)
			{
				#region "parse_js"

				// With Node.HasJavascript set to "1", the node is replaced by the result of
				// evaluating its script against its parent and the activity's pending orderable
				// count. If evaluation throws, the original node stays. hasEvaluatedJavascript
				// keeps SetUpBaseLayout from reloading the node and allows later re-evaluation.
				try
				{
					//if node has.Tag javascript
					if (this.node.Tags != null && this.node.Tags.ContainsKey("Node.HasJavascript"))
					{
						if (this.node.Tags["Node.HasJavascript"] == "1")
						{
							//process javascript
							var selectedNode = this.app.NodeStore.NodeWithID(node.ParentID);
							this.node = Utilities.EvaluateNodeJavascript(this.app, this.node, selectedNode, activity.orderableToAddCount);
							hasEvaluatedJavascript = true;
						}
					}
				}
				catch (System.Exception)
				{
				}

				#endregion "parse_js"

				// layoutRoot must exist before SetUpBaseLayout, which finds the inner layout
				// inside it. fragmentView must be set by SetUpBaseLayout before SetUpCustomView
				// searches it for the image and text views.
				layoutRoot = (RelativeLayout)inflater.Inflate(Resource.Layout.SlimNodeItem, container, false);
				fragmentView = SetUpBaseLayout(inflater, container, bundle);
				SetUpCustomView();

				if (this.node.Tags != null)
				{
					// Only the presence of DisableOnClick matters; its value is never read.
					if (this.node.Tags.ContainsKey("DisableOnClick"))
					{
						disableOnClick = true;
					}
				}

				if (this.node.Tags != null)
				{
					if (this.node.Tags.ContainsKey("ConfirmationTitle"))
					{
						strConfirmationTitle = this.node.Tags["ConfirmationTitle"];
					}
				}

				if (this.node.Tags != null)
				{
					if (this.node.Tags.ContainsKey("ConfirmationMessage"))
					{
						strConfirmationMessage = this.node.Tags["ConfirmationMessage"];
					}
				}

				if (this.node.Tags != null)
				{
					if (this.node.Tags.ContainsKey("SlowRequestMessage"))
					{
						strSlowRequestMessage = this.node.Tags["SlowRequestMessage"];
					}
				}

				#region "link/leaf trigger"

				// The row becomes a collapse trigger when it has a collapse SetID and the type
				// "parent", or whenever the type is "hybrid"; the hybrid case does not require a
				// SetID tag.
				if ((this.node.HasTags() && this.node.HasTag("Style.Cell.Collapse.SetID") && this.node.HasTag("Style.Cell.Collapse.Type") && this.node.GetTag("Style.Cell.Collapse.Type") == "parent") || this.node.GetTag("Style.Cell.Collapse.Type") == "hybrid")
				{
					this.isCollapseTrigger = true;
				}

				// At most one handler is attached. A leaf node gets the collapse handler only if
				// it is a trigger, and otherwise no handler. A form button gets submit handling.
				// Every other node, links included, gets btnNavigate_Click.
				if (node.Type == "Node" && node.TreeMode.ToLower() == "leaf")
				{
					if (this.isCollapseTrigger == true)
					{
						fragmentView.Click += btnCollapse_Click;
					}
				}
				else if (node.Type == "Node.FormControls.Button")
				{
					fragmentView.Click += btnFormControlButton_Click;
				}
				else
				{
					fragmentView.Click += btnNavigate_Click;
				}

				#endregion "link/leaf trigger"
			}

			if (this.node.HasTags())
			{
				if (node.HasTag("RefreshInterval"))
				{
					// If the tag is not a whole number, TryParse sets interval to 0 rather than
					// keeping 1000. A System.Timers.Timer rejects an interval of 0, and
					// AddUpdateTimer swallows the exception, so no refresh runs. "5000" refreshes
					// every five seconds.
					int interval = 1000;

					if (Int32.TryParse(node.Tags["RefreshInterval"], out interval) == true)
					{
					}

					AddUpdateTimer(interval);
				}
			}
			CheckPinning();
			//add tag so UI can integrated with javascript
			var viewInfo = new FragmentViewTag(node, tagName);
			// The view's Tag carries the node and tag name so code that looks views up by tag can
			// reach this row. It is wrapped because an Android view tag must be a Java object.
			// UpdateContent replaces it after each re-evaluation.
			fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewInfo);
			//return fragmentView
			return fragmentView;
		}

		///<summary>
		///Sets up the base components of the layout that are shared between collections and rows
		///</summary>
		public View SetUpBaseLayout(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			app = (CoreApplication)Activity.Application;

			// A non-null bundle means the fragment is being recreated, so the node is looked up
			// again by the bundle's nodeID string. This is skipped after JavaScript evaluation so
			// that the evaluated node survives.
			if (bundle != null)
			{
				//restore state (unless JavaScript has already been evaluated)
				if (!hasEvaluatedJavascript) node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));
			}

			//setup layouts
			layoutInner = (RelativeLayout)layoutRoot.FindViewById(Resource.Id.ListRow_RelativeLayout_Inner);

			//set up base layout (sets row dimensions and other shared properties)
			baseLayoutObject = new SlimFragmentViewHelper.BaseLayoutObject(layoutRoot, fragIntWidthPx, fragInnerHorizMargin, fragInnerHorizPadding).SetUpBaseLayoutObject(activity, fragIntWidthPx, rowWidth, nodePercentageWidth, layoutRoot, layoutInner, node, fragInnerHorizMargin, fragInnerHorizPadding);

			// The helper's base view becomes fragmentView, the view the fragment returns and that
			// later lookups and click wiring use.
			return baseLayoutObject.baseView;
		}

		/// <summary>
		/// Each tick calls UpdateContent with the current node on a thread-pool thread. The timer
		/// keeps running until OnDestroy stops and disposes it.
		/// </summary>
		public void AddUpdateTimer(int interval)
		{
			try
			{
				//timer
				timerInternalUpdate = new Timer();
				timerInternalUpdate.Interval = interval; //default is 1 seconds
				timerInternalUpdate.Enabled = true;
				timerInternalUpdate.Start();
				// The first tick comes one full interval after Start, so the handler attached here
				// receives it.
				timerInternalUpdate.Elapsed += (tsender, te) =>
				{
					UpdateContent(node);
				};
			}
			catch
			{
			}
		}

		//Reenable click event for UI
		public void ReenableControl()
		{
			// Only a form button with DisableOnClick is affected. When the application's re-enable
			// list holds this node's ID, the row is enabled and its submit handler re-attached.
			// The ID is then removed, so a later call cannot attach the handler a second time.
			if (node.Type == "Node.FormControls.Button")
			{
				if (disableOnClick == true)
				{
					var app = (CoreApplication)Activity.Application;
					if (app.ControlsToReEnableByClientAction.Contains(node.ID))
					{
						fragmentView.Enabled = true;
						fragmentView.Click += btnFormControlButton_Click;
						app.ControlsToReEnableByClientAction.Remove(node.ID);
					}
				}
			}
		}

		#endregion New methods

		#region Event handlers

		/// <summary>
		/// Attached only to leaf rows flagged as collapse triggers; the set ID comes from the
		/// node's tags at click time.
		/// </summary>
		private void btnCollapse_Click(object sender, EventArgs e)
		{
			AddCollapseTrigger(node.GetTag("Style.Cell.Collapse.SetID"));
		}

		/// <summary>
		/// Internal link URIs for bucket actions and back are handled here and return. Other URIs,
		/// unmatched internal URIs, and bucket URIs whose parent is not an Orderable fall through
		/// to the confirmation-and-navigate step at the end. A link with an empty URI does nothing.
		/// </summary>
		private void btnNavigate_Click(object sender, EventArgs e)
		{
			//handle bucket nodes
			if (node is Node.Link)
			{
				var app = (CoreApplication)(this.activity.Application);
				Node.Link curLink = (Node.Link)node;

				if (string.IsNullOrEmpty(curLink.Uri) == true) return;

				if (curLink.Uri.StartsWith("internal://") == true)
				{
					switch (curLink.Uri)
					{
						case "internal://bucketaction/add":
							// Any non-empty DisableBucketSubmission value blocks adding to the
							// bucket.
							if (string.IsNullOrEmpty(((CoreApplication)this.activity.Application).DisableBucketSubmission) == false)
							{
								return;
							}

							INode parentNode = ((CoreApplication)this.activity.Application).NodeStore.NodeWithID(node.ParentID);

							// The orderable that gets added is the link's parent node.
							if (parentNode is Node.Orderable == true)
							{
								//check for parent fragment. When the fragment is displayed on nodelist it nests one level deeper
								CoreListFragment frag;
								// If casting ParentFragment throws InvalidCastException, the row
								// is nested one level deeper and the grandparent is used instead.
								// A null parent casts to null, and the add is then skipped.
								try
								{
									//display in list
									frag = (CoreListFragment)ParentFragment;
								}
								catch
								{
									//display in slimnode
									frag = (CoreListFragment)ParentFragment.ParentFragment;
								}

								//add orderable
								if (frag != null)
								{
									//check for max bucket items
									if (app.MaximumBucketItems != 0)
									{
										//get current orderable items count in bucket
										var currentBucket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
										// The limit compares the bucket matching the root node's
										// Bucket.ID tag plus the pending count. With a maximum of
										// 10 and 7 in the bucket, 3 pending gives 10 <= 10 and
										// adds, while 4 pending shows the snackbar. A maximum of 0
										// means no limit.
										var currentBucketTotal = currentBucket.Count();

										//check number of items in orderable/bucket is less than MaxBucketItems
										if ((currentBucketTotal + activity.orderableToAddCount) <= app.MaximumBucketItems)
										{
											//add to bucket
											Bucket.AddOrderableToBasket((Node.Orderable)parentNode, frag, app, activity, activity.orderableToAddCount);
										}
										else
										{
											// The snackbar stays until its OK action is tapped;
											// the action has no body and only dismisses it.
											Android.Support.Design.Widget.Snackbar
												.Make(fragmentView, string.Format(app.Localisation.GetStringWithKey("MaxBucketItems"), app.MaximumBucketItems), Snackbar.LengthIndefinite)
												.SetAction(app.Localisation.GetStringWithKey("OK"), (view) =>
												{
												})
												.Show();
										}
									}
									else
									{
										//add to bucket
										Bucket.AddOrderableToBasket((Node.Orderable)parentNode, frag, app, activity, activity.orderableToAddCount);
									}
								}
								// Once the parent is an Orderable, the click ends here even if no
								// list fragment was found, so no navigation follows.
								return;
							}
							break;

						case "internal://bucketaction/count/increment":
							INode potentialBucketOrderable = ((CoreApplication)this.activity.Application).NodeStore.NodeWithID(node.ParentID);

							if (potentialBucketOrderable is Node.Orderable == true)
							{
								//check for parent fragment. When the fragment is displayed on nodelist it nests one level deeper
								CoreListFragment frag;
								try
								{
									frag = (CoreListFragment)this.ParentFragment;
								}
								catch
								{
									frag = (CoreListFragment)this.ParentFragment.ParentFragment;
								}

								if (frag != null)
								{
									//check for max bucket items
									if (app.MaximumBucketItems != 0)
									{
										//get current orderable items count in bucket
										var currentBucket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
										// Increment uses a strict comparison, unlike add. With a
										// maximum of 10 and 7 in the bucket, 2 pending gives 9 <
										// 10 and increments to 3, but at 3 pending 10 < 10 blocks.
										// The pending count can therefore fill the remaining room
										// but never pass it, and nothing is shown when blocked.
										var currentBucketTotal = currentBucket.Count();

										//check number of items in orderable/bucket is less than MaxBucketItems
										if ((currentBucketTotal + activity.orderableToAddCount) < app.MaximumBucketItems)
										{
											//add to bucket
											Bucket.IncrementOrderableToAdd((Node.Orderable)potentialBucketOrderable, frag, app, activity);
										}
									}
									else
									{
										//add to bucket
										Bucket.IncrementOrderableToAdd((Node.Orderable)potentialBucketOrderable, frag, app, activity);
									}
								}
								return;
							}
							break;

						case "internal://bucketaction/count/decrement":
							INode potentialBucketOrderableDesc = ((CoreApplication)this.activity.Application).NodeStore.NodeWithID(node.ParentID);

							if (potentialBucketOrderableDesc is Node.Orderable == true)
							{
								//check for parent fragment. When the fragment is displayed on nodelist it nests one level deeper
								CoreListFragment frag;
								try
								{
									frag = (CoreListFragment)this.ParentFragment;
								}
								catch
								{
									frag = (CoreListFragment)this.ParentFragment.ParentFragment;
								}

								if (frag != null)
								{
									//add to bucket
									Bucket.DecrementOrderableToAdd((Node.Orderable)potentialBucketOrderableDesc, frag, app, activity);
								}
								return;
							}
							break;

						// Finishes the hosting activity, returning to the previous screen.
						case "internal://back":
							((Android.App.Activity)activity).Finish();
							return;

						default:
							break;
					}
				}
			}
			else if (node is Node.Voucher.Activator)
			{
				//get voucher
				var voucher = ((CoreApplication)this.activity.Application).NodeStore.NodeWithID(node.ParentID) as Node.Voucher;
				// The voucher is the activator's parent node; the `as` cast yields null when that
				// parent is not a Voucher, and that value is what ActivateVoucher receives.
				activity.ActivateVoucher(voucher, app, activity);
				return;
			}

			// Links that reached this point and all other node types share this step: Yes starts
			// navigation, and No only dismisses the dialog.
			if (string.IsNullOrEmpty(strConfirmationMessage) == false)
			{
				//show alert
				dialog = new Android.App.AlertDialog.Builder(this.Activity);

				//title
				string dialogTitle = (string.IsNullOrEmpty(strConfirmationTitle) == false) ? strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure");
				dialog.SetTitle(dialogTitle);
				//message
				dialog.SetMessage(strConfirmationMessage);

				//specify ocnfirm
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), (btnConfirm, de) =>
				{
					//continue with nav
					NavigationProcessor.StartNavigationIntent(node, activity);
				});

				//specify negate
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) =>
				{
					((Android.App.Dialog)btn).Dismiss();
				});

				//show
				dialog.Show();
			}
			else
			{
				NavigationProcessor.StartNavigationIntent(node, activity);
			}
		}

		/// <summary>
		/// Same confirmation flow as navigation, but Yes runs Submit, and Submit runs directly when
		/// no message is set.
		/// </summary>
		private void btnFormControlButton_Click(object sender, EventArgs e)
		{
			//process form stuff
			if (string.IsNullOrEmpty(strConfirmationMessage) == false)
			{
				//show alert
				dialog = new Android.App.AlertDialog.Builder(this.Activity);

				//title
				string dialogTitle = (string.IsNullOrEmpty(strConfirmationTitle) == false) ? strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure");
				dialog.SetTitle(dialogTitle);
				//message
				dialog.SetMessage(strConfirmationMessage);

				//specify confirm
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), (btnConfirm, de) =>
				{
					//continue with submit
					Submit();
				});

				//specify negate
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) =>
				{
					((Android.App.Dialog)btn).Dismiss();
				});

				//show
				dialog.Show();
			}
			else
			{
				Submit();
			}
		}

		public void Submit()
		{
			// Nothing is sent unless the device reports Connected; the Connecting and
			// not-connected states only show a short localised toast.
			if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
			{
				if (disableOnClick == true)
				{
					// Disabling the row and removing its handler before the request prevents a
					// second submission while one is in flight; ReenableControl restores both.
					fragmentView.Enabled = false;
					fragmentView.Click -= btnFormControlButton_Click;
				}
				//show message after predefined amount of time if message has been specified
				if (string.IsNullOrEmpty(strSlowRequestMessage) == false)
				{
					// A timer left from an earlier tap stops, so its message does not show later.
					timerSlowRequestMessage?.Stop();
					timerSlowRequestMessage = new System.Timers.Timer();
					// The slow-request message appears only if the callback has not stopped this
					// timer within three seconds. The handler stops the timer after its first
					// tick, so the message shows at most once.
					timerSlowRequestMessage.Interval = 3000; //default is 3 seconds
					timerSlowRequestMessage.Enabled = true;
					timerSlowRequestMessage.Start();
					timerSlowRequestMessage.Elapsed += (tsender, te) =>
					{
						//check that user has not navigated away from current screen
						if (activity != null)
						{
							((Android.App.Activity)activity).RunOnUiThread(() =>
							{
								activity.ShowProgress(strSlowRequestMessage);
							});
						}
						timerSlowRequestMessage.Stop();
					};
				}

				// Asks NavigationProcessor for the node that results from clicking this control,
				// identified by the HandleControlClickEvent init type and the button's node ID;
				// the callback receives that node.
				NavigationProcessor.GetNodeForNavAction(new Dictionary<string, string>
				{
					{ "InitType", "HandleControlClickEvent" },
					{ "ControlNodeID", node.ID }
				}, activity, node =>
				{
					// Stopping the timer first keeps the slow-request message from appearing after
					// the answer has arrived. A null result does nothing further.
					if (timerSlowRequestMessage != null)
					{
						timerSlowRequestMessage.Stop();
					}
					// The lambda parameter hides the node field: the returned node decides the
					// target, and a returned Link navigates using that returned node.
					if (node != null)
					{
						((Android.App.Activity)activity).RunOnUiThread(() =>
						{
							//start new intent
							if (node is Node.Link)
							{
								NavigationProcessor.StartNavigationIntent(node, activity);
							}
							else
							{
								// Any returned node other than a link opens a new
								// ABS_Browser_Activity with the node's ID as the NodeID extra.
								Intent intent = new Intent();
								intent.SetClass(activity, typeof(ABS_Browser_Activity));

								intent.PutExtra("NodeID", node.ID);

								activity.StartActivity(intent);
							}
						});
					}
				});

			}
			else if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connecting)
			{
				Toast toast = Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short);
				toast.Show();
			}
			else
			{
				Toast toast = Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short);
				toast.Show();
			}
		}

		#endregion Event handlers

		#region Helper methods

		/// <summary>
		/// Runs on first creation and again on the UI thread from UpdateContent. It finds the row's
		/// views again on each run, shows or hides the two icons, and sets text margins so the text
		/// starts after the left icon and ends before the right one.
		/// </summary>
		public void SetUpCustomView()
		{
			leftImage = fragmentView.FindViewById(Resource.Id.ListRow_ImageView_Left) as Android.Widget.ImageView;
			rightImage = fragmentView.FindViewById(Resource.Id.ListRow_ImageView_Right) as Android.Widget.ImageView;
			txtTitle = fragmentView.FindViewById(Resource.Id.ListRow_TextView_Title) as Android.Widget.TextView;
			txtSubtitleOne = fragmentView.FindViewById(Resource.Id.ListRow_TextView_SubtitleOne) as Android.Widget.TextView;

			string textAlign = "left";
			string fontSize = string.Empty;
			string subtitleFontSize = string.Empty;
			int imageViewX = 0;
			int imageViewY = 0;

			//SET UP UI FROM STYLE TAGS

			if (node.Tags != null && node.HasTags() == true)
			{
				//image on left
				if (node.Tags.ContainsKey("Style.Icon") == true)
				{
					//set up
					int imgViewWidthPx = 0;
					int imgViewHeightPx = 0;

					leftImage.Id = View.GenerateViewId();
					leftImage.SetScaleType(ImageView.ScaleType.FitCenter);

					//check for style.icon.w and style.icon.h
					if (node.Tags.ContainsKey("Style.Icon.W") == true && node.Tags.ContainsKey("Style.Icon.H") == true)
					{
						var w = Convert.ToInt32(node.Tags["Style.Icon.W"]);
						// Icon sizes in tags are in dp and are converted to pixels with rounding:
						// 41 at density 1.5 gives 61.5 + 0.5 = 62 px, and 40 at density 2.0 gives
						// 80.5, truncated to 80.
						imgViewWidthPx = (int)(w * Context.Resources.DisplayMetrics.Density + 0.5f);

						var h = Convert.ToInt32(node.Tags["Style.Icon.H"]);
						imgViewHeightPx = (int)(h * Context.Resources.DisplayMetrics.Density + 0.5f);
					}
					else
					{
						//default icon dimensions
						imgViewWidthPx = (int)(50 * Context.Resources.DisplayMetrics.Density + 0.5f);
						imgViewHeightPx = imgViewWidthPx;
					}

					leftImage.LayoutParameters.Width = imgViewWidthPx;
					leftImage.LayoutParameters.Height = imgViewHeightPx;
					// The left icon's width becomes the left margin of the title and subtitle
					// below.
					imageViewX = imgViewWidthPx;

					// The image loads in a separately started task, so the row is set up without
					// waiting for it and the image view is filled in later.
					var t = new Task(async () =>
					{
						await BrowserViewHelper.GetImageViewImage(activity, leftImage, node.Tags["Style.Icon"], imgViewWidthPx, imgViewHeightPx, true);
					});
					t.Start();
				}
				else
				{
					leftImage.Visibility = ViewStates.Gone;
				}

				//image on right
				if (node.Tags.ContainsKey("Style.Icon.Right") == true)
				{
					//set up
					int imgViewWidthPx = 0;
					int imgViewHeightPx = 0;

					rightImage.Id = View.GenerateViewId();
					rightImage.SetScaleType(ImageView.ScaleType.FitCenter);

					//check for style.icon.w and style.icon.h
					if (node.Tags.ContainsKey("Style.Icon.Right.W") == true && node.Tags.ContainsKey("Style.Icon.Right.H") == true)
					{
						var w = Convert.ToInt32(node.Tags["Style.Icon.Right.W"]);
						imgViewWidthPx = (int)(w * Context.Resources.DisplayMetrics.Density + 0.5f);

						var h = Convert.ToInt32(node.Tags["Style.Icon.Right.H"]);
						imgViewHeightPx = (int)(h * Context.Resources.DisplayMetrics.Density + 0.5f);
					}
					else
					{
						//default icon dimensions
						imgViewWidthPx = (int)(50 * Context.Resources.DisplayMetrics.Density + 0.5f);
						imgViewHeightPx = imgViewWidthPx;
					}

					rightImage.LayoutParameters.Width = imgViewWidthPx;
					rightImage.LayoutParameters.Height = imgViewHeightPx;
					// The right icon's width, not its height, becomes the right margin of the
					// text.
					imageViewY = imgViewWidthPx;

					var t = new Task(async () =>
					{
						await BrowserViewHelper.GetImageViewImage(activity, rightImage, node.Tags["Style.Icon.Right"], imgViewWidthPx, imgViewHeightPx, true);
					});
					t.Start();
				}
				else
				{
					rightImage.Visibility = ViewStates.Gone;
				}

				//composite cell properties

				if (node.Tags.ContainsKey("Style.Cell.HideLabel") == true)
				{
					// Hiding depends only on the presence of Style.Cell.HideLabel, and it hides
					// both the title and the subtitle.
					txtTitle.Visibility = ViewStates.Gone;
					txtSubtitleOne.Visibility = ViewStates.Gone;
				}

				// The node's Style.Cell.ForegroundColor overrides the activity body colour.
				// foregroundColour is a field, so a colour set on an earlier call remains when a
				// later node supplies neither.
				if (string.IsNullOrEmpty(activity.styleBodyForegroundColor) == false) foregroundColour = activity.styleBodyForegroundColor;
				if (node.Tags.ContainsKey("Style.Cell.ForegroundColor") == true) foregroundColour = node.Tags["Style.Cell.ForegroundColor"];

				if (node.Tags.ContainsKey("Style.Cell.TextAlign") == true)
				{
					textAlign = node.Tags["Style.Cell.TextAlign"];
				}

				if (node.Tags.ContainsKey("Style.Cell.FontSize") == true)
				{
					fontSize = node.Tags["Style.Cell.FontSize"];
				}
				if (node.Tags.ContainsKey("Style.Cell.SubtitleFontSize") == true)
				{
					subtitleFontSize = node.Tags["Style.Cell.SubtitleFontSize"];
				}
			}

			//overwrite margins to fit inner view space
			int pad = imageViewX;
			int rightMarginPx = imageViewY;
			//title textview
			var txtTitleLayoutParams = (RelativeLayout.LayoutParams)txtTitle.LayoutParameters;
			txtTitleLayoutParams.SetMargins(pad, txtTitleLayoutParams.TopMargin, rightMarginPx, txtTitleLayoutParams.BottomMargin);
			txtTitle.LayoutParameters = txtTitleLayoutParams;

			//subtitle textview
			var txtSubtitleOneLayoutParams = (RelativeLayout.LayoutParams)txtSubtitleOne.LayoutParameters;
			txtSubtitleOneLayoutParams.SetMargins(pad, txtSubtitleOneLayoutParams.TopMargin, rightMarginPx, txtSubtitleOneLayoutParams.BottomMargin);
			txtTitle.LayoutParameters = txtTitleLayoutParams;

			if (string.IsNullOrEmpty(foregroundColour) == false)
			{
				// Color.ParseColor accepts forms such as "#RRGGBB", "#AARRGGBB" and named colours;
				// any other string throws.
				txtTitle.SetTextColor(Color.ParseColor(foregroundColour));
				txtSubtitleOne.SetTextColor(Color.ParseColor(foregroundColour));
			}
		}

		/// <summary>
		/// Called from the refresh timer's thread and from OnResume. It lets a disabled button
		/// recover, takes the supplied node, and re-evaluates script only for an active fragment
		/// whose node was evaluated before. It then refreshes the view tag and rebuilds the row on
		/// the UI thread, and any exception ends the update silently.
		/// </summary>
		public override void UpdateContent(INode _node)
		{
			try
			{
				//reenable control from javascript
				ReenableControl();

				node = _node;

				//if node has.Tag javascript
				if (this.hasEvaluatedJavascript == true)
				{
					if (this.fragmentIsActive == true)
					{
						//re-evaluate selectednode
						var selectedNode = this.app.NodeStore.NodeWithID(node.ID);

						//get parent
						var parentNode = this.app.NodeStore.NodeWithID(node.ParentID);

						// When the parent is an Orderable, it and the activity's pending count
						// feed the script; otherwise null and 0 are passed.
						if (parentNode is Node.Orderable)
						{
							//parse javascript
							var selectedOrderable = ((Node.Orderable)parentNode);
							this.node = Utilities.EvaluateNodeJavascript(this.app, selectedNode, selectedOrderable, activity.orderableToAddCount);
							this.hasEvaluatedJavascript = true;
						}
						else
						{
							//parse javascript
							this.node = Utilities.EvaluateNodeJavascript(this.app, selectedNode, null, 0);
							this.hasEvaluatedJavascript = true;
						}
					}
				}

				//add tag so UI can integrated with javascript
				var viewInfo = new FragmentViewTag(this.node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewInfo);

				// SetUpCustomView changes views, so it is posted to the UI thread; when called
				// from the timer, this method itself runs on a worker thread.
				this.activity.RunOnUiThread(() =>
				{
					//initialise UI
					SetUpCustomView();
				});
			}
			catch
			{
			}
		}

		#endregion Helper methods

		#region Fragment methods

		/// <summary>
		/// Margin, padding and fragIntWidthPx are passed into the base layout helper by
		/// SetUpBaseLayout.
		/// </summary>
		public int fragInnerHorizMargin = 0;
		public int fragInnerHorizPadding = 0;

		public RelativeLayout layoutRoot;
		public RelativeLayout layoutInner;

		public float rowWidth;

		/// <summary>
		/// Percentage of the row width this cell takes; it is 100 unless a valid Style.Cell.Width
		/// tag replaces it.
		/// </summary>
		public int nodePercentageWidth;

		public int fragIntWidthPx = 0;

		//layout objects
		public SlimFragmentViewHelper.BaseLayoutObject baseLayoutObject;

		/// <summary>
		/// Refresh timer created by AddUpdateTimer when the node has a RefreshInterval tag;
		/// OnDestroy stops and disposes it.
		/// </summary>
		public Timer timerInternalUpdate;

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

			// fragmentIsActive is set only after this check, so a resume re-evaluates only if the
			// flag was already true before it.
			try
			{
				//refresh evaluated javascript when returning to the fragment
				if (this.hasEvaluatedJavascript == true)
				{
					if (this.fragmentIsActive == true)
					{
						UpdateContent(node);
					}
				}
			}
			catch
			{
			}

			fragmentIsActive = true;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			// The refresh timer is stopped and disposed first, so no further UpdateContent calls
			// arrive after destruction.
			if (timerInternalUpdate != null)
			{
				timerInternalUpdate.Stop();
				timerInternalUpdate.Dispose();
			}

			// The handler removed matches the node's type and collapse flag. Form buttons also
			// stop and dispose the slow-request timer, and exceptions during this cleanup are
			// ignored.
			try
			{
				//detach click handlers
				if (node != null)
				{
					if (node.Type == "Node.FormControls.Button")
					{
						if (fragmentView != null)
						{
							fragmentView.Click -= btnFormControlButton_Click;
						}

						if (timerSlowRequestMessage != null)
						{
							timerSlowRequestMessage.Stop();
							timerSlowRequestMessage.Dispose();
						}
					}
					else if (isCollapseTrigger == true)
					{
						fragmentView.Click -= btnCollapse_Click;
					}
					else
					{
						if (fragmentView != null)
						{
							fragmentView.Click -= btnNavigate_Click;
						}
					}
				}
			}
			catch
			{
			}
		}

		#endregion Fragment methods

		/// <summary>
		/// Android needs this parameterless constructor to recreate the fragment. In that case the
		/// node comes back through the bundle handling in SetUpBaseLayout rather than through
		/// newInstance.
		/// </summary>
		public Slim_Node_Fragment()
		{
		} //required for newInstance() usage
	}
}
