/*
 * Renders one row for a node and wires up what tapping it does. The view is inflated and styled
 * from the node's tags: icon, colours, fonts, alignment and a price subtitle. A tap then does one
 * of these: deletes a bucket item after a confirmation, submits a form-control click to the server
 * through NavigationProcessor, or starts navigation to the node. The node and tagName set by
 * newInstance are saved in OnSaveInstanceState and rebuilt in OnCreateView. SetUpView needs the
 * inflated view and cellStyles first, and it sets the bucket flags that OnCreateView reads
 * afterwards. Submit may disable the row, and OnResume re-enables it only when the application
 * lists the node's ID.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.App;
using Android.Content;
using Android.Util;
namespace Core
{

	public class RowInnerFragment : Browser_Base_Fragment
	{
		/// <summary>
		/// Set by SetUpView whenever the node has a "Style.Icon" tag, even an empty one. It decides
		/// whether the icon is hidden and whether left alignment reserves an icon-wide left margin.
		/// </summary>
		bool renderIcon = false;
		/// <summary>
		/// Set only by SetUpView from the "Bucket.RemovableItem" tags and never reset. OnCreateView
		/// reads it after SetUpView to choose the delete-icon behaviour over the normal tap
		/// handling.
		/// </summary>
		bool isBucketRemovableItem = false;
		string bucketRemovableItemBucketID = String.Empty;
		/// <summary>
		/// Colour for both text views: the activity body colour, replaced by the cell's own colour
		/// when the cell sets one.
		/// </summary>
		string foregroundColour = string.Empty;
		public CoreApplication app;
		/// <summary>
		/// These three are copied from node tags in OnCreateView. An empty message string means
		/// that feature is off.
		/// </summary>
		bool disableOnClick = false;
		string strConfirmationMessage = string.Empty;
		string strSlowRequestMessage = string.Empty;
		LinearLayout layoutTextHolder;
		ImageView icon;
		ImageView rightIcon;
		TextView txtTitle;
		TextView txtSubtitleOne;
		BrowserViewHelper.CellStyle cellStyles;
		/// <summary>
		/// Passed to SetContainerStyles. Callers pass 0 when the row is not in a grid.
		/// </summary>
		public float parentWidthPx;
		AlertDialog.Builder dialog;
		/// <summary>
		/// Holds the timer from the latest Submit call. OnDestroy stops and disposes it for button
		/// rows.
		/// </summary>
		public Timer timerSlowRequestMessage;
		ActivityRowFragments activity;



		/// <summary>
		/// Fields are set directly on the instance rather than in an arguments bundle, so they are
		/// lost when the system recreates the fragment. OnSaveInstanceState and OnCreateView cover
		/// that case.
		/// </summary>
		public static RowInnerFragment newInstance(INode _node, //Core.Node.Link item
												   string _tagName,       //Core.Tag item
												   float _parentWidthPx = 0,
		                                           bool actAsButton = false)
		{ //pass 0 if not a GridView
			RowInnerFragment fragment = new RowInnerFragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			fragment.parentWidthPx = _parentWidthPx;
			return fragment;
		}

		public override void OnAttach(Android.App.Activity _activity)
		{
			base.OnAttach(_activity);
			// The host must be an ActivityRowFragments, or this cast throws. Later code reads its
			// list children, flags, density and progress dialog.
			this.activity = (ActivityRowFragments)_activity;
		}

		public override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			// The saved ID lets OnCreateView find the node in the store again. The "nodeJSON" tag
			// is saved as a fallback in case the store no longer holds it.
			if (node != null) savedInstanceState.PutString("nodeID", node.ID);
			savedInstanceState.PutString("tagName", tagName);
			//Bundle is limited to 1Mb, probably will only happen in FormContainers. 
			if (node != null && node.HasTags() && node.Tags.ContainsKey("nodeJSON"))
			{
				savedInstanceState.PutString("nodeJSON", node.Tags["nodeJSON"]);
			}
			base.OnSaveInstanceState(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			// Needs the activity set in OnAttach. The app field is also used by SetUpView, Submit
			// and the dialogs.
			app = (CoreApplication)activity.Application;
			if (this.node == null)
			{
				// After a restore the fields set by newInstance are gone, so the node is looked up
				// in the store by its saved ID first and rebuilt from the saved JSON only if the
				// store no longer has it. If parsing fails, node stays null and the bare view is
				// shown.
				this.node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));
				if (this.node == null)
				{
					string nodeJSON = bundle.GetString("nodeJSON");
					try
					{
						var obj = Newtonsoft.Json.Linq.JObject.Parse(nodeJSON);
						this.node = NodeFactory.GetNode(obj);
					}
					catch { }
				}
			}

			// Only filled from the bundle when newInstance did not set it, that is after a
			// restore.
			if (tagName == null)
			{
				tagName = bundle.GetString("tagName");
			}

			// The view is inflated before the null check, so a node that could not be rebuilt
			// still yields an empty row with no styles and no tap handling.
			fragmentView = inflater.Inflate(Resource.Layout.sb_cellbutton, container, false);
			if (node == null) return fragmentView;

			// cellStyles must exist before SetUpView reads its style strings. SetUpView must run
			// before the bucket check below, because it sets isBucketRemovableItem and the bucket
			// ID.
			cellStyles = new BrowserViewHelper.CellStyle(node);
			BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);
			SetUpView();

			if (node.Tags != null)
			{
				// Only the key's presence matters; its value is ignored.
				if (node.Tags.ContainsKey("DisableOnClick"))
				{
					this.disableOnClick = true;
				}
			}

			if (node.Tags != null)
			{
				if (node.Tags.ContainsKey("ConfirmationMessage"))
				{
					this.strConfirmationMessage = node.Tags["ConfirmationMessage"];
				}
			}

			if (node.Tags != null)
			{
				if (node.Tags.ContainsKey("SlowRequestMessage"))
				{
					this.strSlowRequestMessage = node.Tags["SlowRequestMessage"];
				}
			}
			// Removable bucket items get the delete icon on the right and no row tap handler. Only
			// the icon responds to taps.
			if (isBucketRemovableItem)
			{
				rightIcon.Visibility = ViewStates.Visible;
				rightIcon.SetImageResource(Resource.Drawable.browser_icon_delete);
				rightIcon.Click += (sender, args) =>
				{
					AlertDialog.Builder builder = new AlertDialog.Builder(activity);
					builder.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
					builder.SetMessage(app.Localisation.GetStringWithKey("ConfirmBucketItemDelete"));
					builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, e) =>
					{   
						// The bucket is matched by the ID taken from the node's tag. If no bucket
						// matches, pressing OK changes nothing.
						IBucket bucket = app.Buckets.FirstOrDefault(b => b.ID == bucketRemovableItemBucketID);
						if (bucket != null)
						{							
							// The item leaves the bucket and the node leaves the store, so neither
							// can be shown again.
							bucket.removeItem(node.ID);
							((CoreApplication)activity.Application).NodeStore.Remove(node.ID);
                            // Once the bucket is empty, form values are cleared on the flagged
                            // nodes and the activity is closed. Errors during clearing are
                            // swallowed so Finish still runs. The code below still runs after
                            // Finish.
                            if (bucket.Items.Count == 0)
                            {
                                try
                                {
                                    // Flagged nodes are gathered from the activity's list children
                                    // and from each one's direct children in the store. For
                                    // example, children A (flagged) and B, where B has store
                                    // children C (flagged) and D, give the list [A, C].
                                    var listNodesToClearFormValueOnBucketEmpty = activity.listChildren.Where(n => n.HasTags() && n.Tags.ContainsKey("ClientAction.ClearFormValueOnBucketEmpty")).ToList();
                                    activity.listChildren.ForEach(node =>
                                    {
                                       var listNodes = app.NodeStore.Children(node.ID).Where(n => n.HasTags() && n.Tags.ContainsKey("ClientAction.ClearFormValueOnBucketEmpty")).ToList();
                                        if (listNodes.Count > 0)
                                        {
                                            listNodesToClearFormValueOnBucketEmpty.AddRange(listNodes);
                                        }
                                    });

                                    //clear form values on given nodes as bucket is now empty
                                    listNodesToClearFormValueOnBucketEmpty.ForEach(node => {
                                        app.FormValues.Remove(node.ID);
                                    });
                                }
                                catch { }

                                activity.Finish();
                            }

							// This fragment must be a child of a CoreListFragment, which is either
							// refreshed or has this row removed from it.
							var parentListFragment = (CoreListFragment)this.ParentFragment;
							// In refresh-checkout mode the server is asked for a RefreshCheckout
							// of this bucket, but only when connected and items remain. The
							// callback hides the progress display and reloads the parent list.
							// Otherwise the row fragment is removed with a fade.
							if (activity.activityRemovableItemRefreshCheckout)
							{
								if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connected)
								{
									if (bucket.Items.Count > 0)
									{
										Dictionary<string, string> initQueryDict = new Dictionary<string, string>
										{
											{"InitType", "RefreshCheckout"},
											{"BucketID", bucket.ID}
										};
										NavigationProcessor.GetNodeIDForNavAction(initQueryDict, activity, (strNodeID) =>
										{
											activity.HideProgress();
											parentListFragment.UpdateViewData();
										});
									}
								}
								else if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connecting)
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
								Android.Support.V4.App.FragmentTransaction ft = parentListFragment.ChildFragmentManager.BeginTransaction();
								ft.SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
								ft.Remove(this);
								ft.Commit();
							}
						}
					});

					builder.SetNegativeButton("Cancel", (btn, e) =>
					{
						((AlertDialog)btn).Dismiss();
					});
					builder.Show();
				};
			}
			else
			{
				// Plain leaf nodes get no tap handler and lose the arrow. Button controls go
				// through confirmation and Submit. Every other node navigates on tap.
				if (node.Type == "Node" && node.TreeMode.ToLower() == "leaf")
				{
					rightIcon.Visibility = ViewStates.Gone;
				}
				else if (node.Type == "Node.FormControls.Button")
				{
					fragmentView.Click += btnFormControlButton_Click;
				}
				else
				{
					fragmentView.Click += (sender, e) =>
					{
						NavigationProcessor.StartNavigationIntent(node, activity);
					};
				}
            }

            // The view tag wraps the node and tagName in a Java object so code holding only the
            // view can recover them. UpdateContent replaces it.
            FragmentViewTag fg = new FragmentViewTag(node, this.tagName);
			fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fg);
            View v = fragmentView;
            return v;
		}

		/// <summary>
		/// A named method rather than a lambda, so Submit and OnDestroy can detach it and OnResume
		/// can attach it again.
		/// </summary>
		void btnFormControlButton_Click(object sender, EventArgs e)
		{
			// With a confirmation message, Submit runs only after OK is pressed. Without one, it
			// runs at once.
			if (!String.IsNullOrEmpty(strConfirmationMessage))
			{
				//show dialog and make ajax call when ok is pressed
				dialog = new AlertDialog.Builder(this.Activity);
				dialog.SetTitle(app.Localisation.GetStringWithKey("AreYouSure"));
				dialog.SetMessage(strConfirmationMessage);
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btnConfirm, de) =>
				{
					this.Submit();
				});
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, de) =>
				{
					((AlertDialog)btn).Dismiss();
				});
				dialog.Show();
			}
			else
			{
				this.Submit();
			}
		}

		/// <summary>
		/// Sends the control's click to the server and acts on the node returned. It sends only
		/// when the state is Connected; Connecting and any other state just show a toast.
		/// </summary>
		public void Submit()
		{
			if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connected)
			{
				// Disabling the view and detaching the handler stops repeat taps from sending
				// again. OnResume undoes this only when the application lists this node's ID.
				if (disableOnClick)
				{
					fragmentView.Enabled = false;
					fragmentView.Click -= btnFormControlButton_Click; //remove the OnClick event
				}

				Timer requestTimer = null;
				// The timer fires once, after 3000 ms, because its Elapsed handler stops it.
				// Elapsed runs off the UI thread, so the dialog update is marshalled with
				// RunOnUiThread. The handler is added after Start, which is fine because the first
				// tick is 3 s away.
				if (!String.IsNullOrEmpty(strSlowRequestMessage))
				{
					//contains a message that indicates the app is awaiting a response from the server
					requestTimer = timerSlowRequestMessage = new Timer();
					timerSlowRequestMessage.Interval = 3000;
					timerSlowRequestMessage.Enabled = true;
					timerSlowRequestMessage.Start();
					timerSlowRequestMessage.Elapsed += (tsender, te) =>
					{
						if (activity != null)
						{
							activity.RunOnUiThread(() =>
							{
								((AlertDialog)activity.pd).SetMessage(strSlowRequestMessage);
								if (!activity.pd.IsShowing) activity.pd.Show();
							});
						}

						requestTimer.Stop();
					};
                }

				Dictionary<string, string> initQueryDict = new Dictionary<string, string>
				{
					{"InitType", "HandleControlClickEvent"},
					{"ControlNodeID", this.node.ID}
				};
				// Inside this callback, node is the server's answer, not the field. Stopping the
				// timer first means a reply within 3 s never shows the slow message. A null answer
				// does nothing more, so a disabled button stays disabled until OnResume re-enables
				// it.
				NavigationProcessor.GetNodeForNavAction(initQueryDict, activity, (node) =>
				{
					if (requestTimer != null) requestTimer.Stop();
					if (node != null)
					{
						// Navigation or starting an activity happens on the UI thread.
						activity.RunOnUiThread(() =>
						{
							// When the answer is a link, navigation starts from that link. Any
							// other node opens a new browser activity by its ID.
							if (node is Core.Node.Link)
							{
								NavigationProcessor.StartNavigationIntent(node, activity);
							}
							else
							{
								var intent = new Intent();
								intent.SetClass(activity, typeof(ABS_Browser_Activity));
								intent.PutExtra("NodeID", node.ID);
								activity.StartActivity(intent);
                            }
                        });
					}
				});
			}
            else if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connecting)
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Finds the child views and applies the node's tags and cellStyles to them. It is called
        /// from OnCreateView and, through UpdateContent, on the UI thread. The whole body is
        /// wrapped in a try, so an exception leaves the row partly styled and skips every later
        /// step.
        /// </summary>
        public void SetUpView()
		{
			try
			{
                layoutTextHolder = fragmentView.FindViewById<LinearLayout>(Resource.Id.TextHolder);
				icon = fragmentView.FindViewById<ImageView>(Resource.Id.TitleIcon);
				rightIcon = fragmentView.FindViewById<ImageView>(Resource.Id.BrowserRightIcon);

				txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_title_text_view);
				txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_subtitle_text_view);

				// Below API 21, the bordered cell background is used only when no margin
				// background colour is set.
				if ((int)Android.OS.Build.VERSION.SdkInt < 21) //for android <L, to imitate compatibility borders                
				{
					if (string.IsNullOrEmpty(cellStyles.strStyleCellMarginBackgroundColor))
					{
                        fragmentView.SetBackgroundResource(Resource.Drawable.cell_layout);
					}
				}

				// The default icon is 50 dp. For example, density 2.0 gives 100 px.
				int imgViewWidthPx = (int)(50 * this.Activity.Resources.DisplayMetrics.Density); //set default icon size
				int imgViewHeightPx = (int)(50 * this.Activity.Resources.DisplayMetrics.Density);

                if (node.Tags != null && node.Tags.ContainsKey("Style.Icon"))
				{
					string strStyleIcon = node.Tags["Style.Icon"];

					if (!string.IsNullOrEmpty(strStyleIcon))
					{
						// Both width and height are needed to resize the icon. For example, W=40
						// at density 1.5 gives 40*1.5+0.5 = 60.5, truncated to 60 px. Non-numeric
						// values make Convert.ToInt32 throw, which ends the setup.
						if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H"))
						{
							int iconW = Convert.ToInt32(node.Tags["Style.Icon.W"]);
							imgViewWidthPx = (int)(iconW * this.Activity.Resources.DisplayMetrics.Density + 0.5f);
							icon.LayoutParameters.Width = imgViewWidthPx;

							int iconH = Convert.ToInt32(node.Tags["Style.Icon.H"]);
							imgViewHeightPx = (int)(iconH * this.Activity.Resources.DisplayMetrics.Density + 0.5f);
							icon.LayoutParameters.Height = imgViewHeightPx;
						}

						// The image load starts without being awaited. The icon is made visible at
						// once, and the helper gets hideImage: true.
						Task t = new Task(async () =>
						{
							await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, hideImage: true);
						});
						t.Start();
						icon.Visibility = ViewStates.Visible;

						//set text view padding related to size of icon
						float scale = this.Activity.Resources.DisplayMetrics.Density;
						int padding = (int)(5 * scale + 0.5f);
						layoutTextHolder.SetPadding(0, padding, 0, padding);
					}
					// This is set even when the tag's value is empty. In that case the icon is
					// neither shown here nor hidden below, so it keeps its layout visibility.
					renderIcon = true;
				}

				if (!String.IsNullOrEmpty(activity.styleBodyForegroundColor))
					foregroundColour = activity.styleBodyForegroundColor;
				if (!String.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor))
					foregroundColour = cellStyles.strStyleCellForegroundColor;

				if (!String.IsNullOrEmpty(cellStyles.strStyleCellHideAccessory))
				{
					// Only the value "1" hides the arrow.
					if (cellStyles.strStyleCellHideAccessory == "1")
						rightIcon.Visibility = ViewStates.Gone;
				}

                // This also applies to an arrow made Gone earlier, such as a leaf row's arrow when
                // UpdateContent runs this method again.
                if (rightIcon.Visibility == ViewStates.Gone)
				{
					// remove the right margin because the arrow image is gone.
					RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					layoutParams.SetMargins(
						layoutParams.LeftMargin,
						layoutParams.TopMargin,
						0,
						layoutParams.BottomMargin
					);
					layoutTextHolder.LayoutParameters = layoutParams;
				}

				if (!String.IsNullOrEmpty(cellStyles.strStyleCellHideLabel))
				{
					if (cellStyles.strStyleCellHideLabel == "1")
					{
						txtTitle.Visibility = ViewStates.Gone;
						txtSubtitleOne.Visibility = ViewStates.Gone;
					}
				}

				if (!String.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
				{
					txtTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
				}

				// Without its own size, the subtitle is three less than the value SetFontSizeInSp
				// gives for the cell size. For example, 16 gives 13 sp.
				if (!String.IsNullOrEmpty(cellStyles.strStyleCellSubtitleFontSize))
				{
					txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellSubtitleFontSize));
				}
				else //or set it to default
				{
					if (!String.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
					{
						txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 3);
					}
				}

				// Any non-empty value marks the row removable. OnCreateView reads this flag
				// afterwards.
				if (node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem"))
				{
					if (!String.IsNullOrEmpty(node.Tags["Bucket.RemovableItem"]))
					{
						isBucketRemovableItem = true;
					}
				}

				//see if there us a bucketRemovableItem ref
				if (node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem.BucketID"))
				{
					if (!String.IsNullOrEmpty(node.Tags["Bucket.RemovableItem.BucketID"]))
					{
						bucketRemovableItemBucketID = node.Tags["Bucket.RemovableItem.BucketID"];
					}
				}

				if (!renderIcon)
				{
					icon.Visibility = ViewStates.Gone;
                }
                         

				// The name is cleaned and stripped of tags before it is shown as the title.
				txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));
				if (!String.IsNullOrEmpty(foregroundColour))
				{
					Color foreColor = Utilities.GetColorFromHexString(foregroundColour);
					txtSubtitleOne.SetTextColor(foreColor);
					txtTitle.SetTextColor(foreColor);
				}
				if (!String.IsNullOrEmpty(node.Subtitle))
				{
					txtSubtitleOne.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));
				}
				else
				{
					// The subtitle is hidden when empty, but the price block below may show it
					// again with price text.
					txtSubtitleOne.Visibility = ViewStates.Gone;
				}

				//set the custom font
				try
				{
                    // ".ttf" is added to each font name. The main font applies to both lines, then
                    // the subtitle font, if found, replaces it on the subtitle. Its own try keeps
                    // a font failure from stopping the rest of the setup.
                    if (node.Tags != null)
					{
						if (node.Tags.ContainsKey("Style.Cell.FontName"))
						{
							Typeface typefaceMain = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
							if (typefaceMain != null)
							{
								txtTitle.SetTypeface(typefaceMain, TypefaceStyle.Normal);
								txtSubtitleOne.SetTypeface(typefaceMain, TypefaceStyle.Normal);
							}
						}
						if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
						{
							Typeface typefaceSubtitle = app.GetTypeFace(activity, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
							if (typefaceSubtitle != null)
								txtSubtitleOne.SetTypeface(typefaceSubtitle, TypefaceStyle.Normal);
						}
					}
				}
				catch { }

                // For purchasable nodes, the subtitle is replaced with price text. If any
                // purchasable descendant has a non-zero price and relative prices are suppressed,
                // it shows "TapForPrices". Otherwise a positive own price is shown with the
                // currency prefix, and "From" is added when descendants are priced. A price of
                // zero or less hides the subtitle.
                if (node is Node.Orderable.Purchaseable)
				{
					var listPurchaseableChildren = app.NodeStore.Descendants(node.ID, "Node.Orderable.Purchaseable");
					var containsPriceListing = listPurchaseableChildren.Any(n => (((Node.Orderable.Purchaseable)n).Price != 0.0));
					if (containsPriceListing && app.SuppressRelativePriceDisplay)
					{
						txtSubtitleOne.Text = app.Localisation.GetStringWithKey("TapForPrices");
						txtSubtitleOne.Visibility = ViewStates.Visible;
					}
					
					else
					{
						try
						{
							if (((Node.Orderable.Purchaseable)node).Price > 0)
							{
								if (!app.SuppressRelativePriceDisplay && containsPriceListing)
								{
									// "N2" with invariant culture gives two decimals and comma
									// grouping. For example, 4.5 becomes "4.50" and 1234.5 becomes
									// "1,234.50".
									txtSubtitleOne.Text = app.Localisation.GetStringWithKey("From") + " " + app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + "" + ((Node.Orderable.Purchaseable)node).Price.ToString("N2", CultureInfo.InvariantCulture);
								}
								else
								{
									txtSubtitleOne.Text = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + "" + ((Node.Orderable.Purchaseable)node).Price.ToString("N2", CultureInfo.InvariantCulture);
								}
								txtSubtitleOne.Visibility = ViewStates.Visible;
							}
							else
							{
								txtSubtitleOne.Visibility = ViewStates.Gone;
							}
						}
						catch (Exception)
						{
							// If building the text throws, the raw price is shown followed by "
							// GBP".
							txtSubtitleOne.Text = ((Node.Orderable.Purchaseable)node).Price.ToString() + " GBP";
							txtSubtitleOne.Visibility = ViewStates.Visible;
						}
					}
				}
				if (activity.activityHideDividers)
				{
					LinearLayout layoutRowDividers = fragmentView.FindViewById<LinearLayout>(Resource.Id.BrowserOuterCellRowDividers);
					layoutRowDividers.Visibility = ViewStates.Gone;
				}

				// A null or unknown alignment value leaves the layout's own gravity and rules.
				switch (cellStyles.strStyleCellTextAlign)
				{
					case "left":
						txtTitle.Gravity = Android.Views.GravityFlags.Left;
						txtSubtitleOne.Gravity = Android.Views.GravityFlags.Left;

						txtTitle.Gravity = Android.Views.GravityFlags.CenterVertical;
						txtSubtitleOne.Gravity = Android.Views.GravityFlags.CenterVertical;
						RelativeLayout.LayoutParams layoutTextHolderParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
						layoutTextHolderParams.AddRule(LayoutRules.AlignParentLeft);
						layoutTextHolder.LayoutParameters = layoutTextHolderParams;
						// In left alignment with an icon, the text gets a 50 dp left margin to
						// clear it, using the activity's density. For example, density 3 gives 150
						// px.
						if (renderIcon)
						{
							int iconSize = 50;
							float scale = activity.activityDensity;
							int iconSizePx = (int)(iconSize * scale);
							RelativeLayout.LayoutParams icolayoutParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
							icolayoutParams.SetMargins(iconSizePx, icolayoutParams.TopMargin, icolayoutParams.RightMargin, icolayoutParams.BottomMargin);
							layoutTextHolder.LayoutParameters = icolayoutParams;
						}

						break;
					case "center":
						txtTitle.Gravity = Android.Views.GravityFlags.Center;
						txtSubtitleOne.Gravity = Android.Views.GravityFlags.Center;

						RelativeLayout.LayoutParams textHolderParamsCenter = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
						textHolderParamsCenter.AddRule(LayoutRules.CenterInParent);
						layoutTextHolder.LayoutParameters = textHolderParamsCenter;
						break;
					case "right":
						txtTitle.Gravity = Android.Views.GravityFlags.Right;
						txtSubtitleOne.Gravity = Android.Views.GravityFlags.Right;

						txtTitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
						txtSubtitleOne.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
						RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
						layoutParams.AddRule(LayoutRules.AlignParentRight);
						layoutTextHolder.LayoutParameters = layoutParams;
						break;
                }
			}
			catch { }
		}

		/// <summary>
		/// Swaps in a new node and reruns SetUpView on the UI thread. cellStyles, the click wiring
		/// and the message tags read in OnCreateView are not rebuilt, so they still reflect the
		/// first node. Errors are swallowed.
		/// </summary>
		public override void UpdateContent(INode _node)
		{
			try
			{
				node = _node;
				FragmentViewTag fg = new FragmentViewTag(node, this.tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fg);

				activity.RunOnUiThread(() =>
				{
					SetUpView();
				});
			}
			catch { }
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

		/// <summary>
		/// The button is re-enabled only when the application lists this node's ID. Removing the ID
		/// afterwards means one listing allows one re-enable.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			try
			{
                if (node.Type == "Node.FormControls.Button")
				{
					//re - enable the button for further submission
					if (disableOnClick)
					{
						//check that the tagname of this fragment is in control store, and if it is, reenable the button, otherwise leave it disabled and set listener to null.
						CoreApplication app = (CoreApplication)this.Activity.Application;
						if (app.ControlsToReEnableByClientAction.Contains(node.ID))
						{
							fragmentView.Enabled = true;
							fragmentView.Click += btnFormControlButton_Click; //add back on OnClick event
							app.ControlsToReEnableByClientAction.Remove(node.ID);
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Only for button rows: the click handler is detached, and any slow-request timer is
		/// stopped and disposed, so it cannot fire after the fragment is gone. Errors are
		/// swallowed.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			try
			{
				//remove events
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
				}
			}
			catch { }
		}
	}
}
