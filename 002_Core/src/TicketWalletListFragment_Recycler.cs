/*
 * Lists the vouchers for one wallet tab in a RecyclerView and opens the matching content item in
 * ABS_Browser_Activity when a row is tapped. newInstance records the tab tag, and OnCreateView
 * inflates the layout. setupRecyclerView then picks and sorts the app's voucher list for that tag
 * and hands it to NodeRecyclerViewAdapter. The adapter binds each row by looking up the voucher's
 * ID in the app's NodeStore. On a tap it resolves a node ID through NavigationProcessor and starts
 * the browser activity on the UI thread. listVouchers is static, so every instance of this
 * fragment shares it, and the last one to build its view overwrites it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Util;
using System.Globalization;
using Android.Views.Animations;

namespace Core
{
	/// <summary>
	/// This is the listing of vouchers which are then turned into links to 
	/// go through to the ABS_Browser_Activity.
	/// </summary>
	public class TicketWalletListFragment_Recycler : Android.Support.V4.App.Fragment
	{
	    CoreApplication app;

	    /// <summary>
	    /// Chooses the list shown: "active", "available" or "expired". Any other value leaves the
	    /// empty list set in OnCreateView, so no rows appear.
	    /// </summary>
	    public string tabTag;

		RecyclerView recyclerView;

        /// <summary>
        /// Each adapter keeps its own reference to the list it was given, so reassigning this field
        /// later does not change rows already shown.
        /// </summary>
        public static List<Node.Voucher> listVouchers;

		/// <summary>
		/// tabTag is set on the fresh fragment before it is attached, so setupRecyclerView can read
		/// it when OnCreateView runs.
		/// </summary>
		public static TicketWalletListFragment_Recycler newInstance(string _tabTag)
		{		    
            TicketWalletListFragment_Recycler fragment = new TicketWalletListFragment_Recycler();
		    fragment.tabTag = _tabTag;
			
			return fragment;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
		    app = (CoreApplication) Activity.Application;

            // Reset on every view creation; this empty list is what remains when tabTag matches
            // none of the known tags.
            listVouchers = new List<Node.Voucher>();

			View view = inflater.Inflate(Resource.Layout.fragment_ticketwalletlist_recycler, container, false);
			// The inflated root is cast and returned as the fragment's view, so the layout's root
			// element is expected to be the RecyclerView itself.
			recyclerView = view.JavaCast<RecyclerView>();
			setupRecyclerView(recyclerView);

			return recyclerView;
		}

		private void setupRecyclerView(RecyclerView recyclerView)
		{
            // ToList gives a sorted copy, so the app's own lists keep their order. Active shows
            // the latest expiry first, available sorts names Z to A, and expired shows the
            // earliest expiry first. For expiries A before B, active lists B then A, and expired
            // lists A then B.
            if (tabTag == "active")
            {
                listVouchers = app.ListActiveVouchers.OrderByDescending(v => v.Expiry).ToList();
            }
            if (tabTag == "available")
            {
                listVouchers = app.ListAvailableVouchers.OrderByDescending(v => v.Name).ToList();
            }
            if (tabTag == "expired")
            {
                listVouchers = app.ListExpiredVouchers.OrderBy(v => v.Expiry).ToList();
            }

		    recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context));
			// The Activity is passed on as the parent used for navigation, and it is cast to
			// ICoreActivity when a row is tapped.
			recyclerView.SetAdapter(new NodeRecyclerViewAdapter(Activity, listVouchers));
		}

		public class NodeRecyclerViewAdapter : RecyclerView.Adapter
		{
			/// <summary>
			/// Resource ID of the theme's selectableItemBackground, resolved once in the
			/// constructor and applied to every new row.
			/// </summary>
			private int background;
            private List<Node.Voucher> tickets;
            private Activity parent;
            CoreApplication app;

		    /// <summary>
		    /// Plain list indexing, so a position outside 0 to Count-1 throws
		    /// ArgumentOutOfRangeException.
		    /// </summary>
		    public Node.Voucher GetValueAt(int position)
		    {
		        return tickets[position];
		    }

            Android.Util.TypedValue typedValue = new Android.Util.TypedValue();

            public NodeRecyclerViewAdapter(Activity context, List<Node.Voucher> items)
            {
                app = (CoreApplication) context.Application;

                parent = context;
				// Passing true follows attribute references, so typedValue ends up holding a final
				// drawable resource ID.
				context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, typedValue, true);
				background = typedValue.ResourceId;
                tickets = items;
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.card_view_ticketwallet, parent, false);
                view.SetBackgroundResource(background);
				// ViewHolder finds the card's child views once, so binding does not repeat those
				// lookups.
				return new ViewHolder(view);
			}

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				// Only ViewHolder instances are created in OnCreateViewHolder, so this cast is
				// expected to succeed.
				ViewHolder h = holder as ViewHolder;
                // The row's voucher is matched to its content item by ID. If no item is found, the
                // title is cleared.
                h.node = app.NodeStore.NodeWithID(tickets[position].ID);

                if (h.node != null) {

                    h.txtTitle.Text = h.node.Name;
                }
                else
                {
                    h.txtTitle.Text = string.Empty;
                }

                // Holders are recycled across positions, so the previous handler must be detached.
                // Otherwise each rebind adds another handler, and one tap would start the browser
                // several times.
                if (h.ClickHandler != null)
                    h.View.Click -= h.ClickHandler;

                // The handler reads h.node when tapped, not at bind time, so it follows the latest
                // binding of this holder. A null node makes the tap do nothing.
                h.ClickHandler = (sender, e) =>
                {
                    var node = h.node;
                    if (node == null)
                        return;

                    var c = h.View.Context;

                    // The query selects the node by its ID; for ID 42 it reads //@ID='42'.
                    var details = new Dictionary<string, string>
                    {
                        { "InitType", "Query" },
                        { "Query", "//@ID='" + node.ID + "'" }
                    };

                    // The resolved ID is delivered through a callback, and the activity is started
                    // inside RunOnUiThread so it runs on the UI thread.
                    NavigationProcessor.GetNodeIDForNavAction(details, (ICoreActivity)parent, strNodeID =>
                    {
                        parent.RunOnUiThread(() =>
                        {
                            Intent i = new Intent();
                            i.SetClass(parent, typeof(ABS_Browser_Activity));
                            // The browser activity receives the resolved node ID and a fixed
                            // portrait orientation.
                            i.PutExtra("NodeID", strNodeID);
                            i.PutExtra("Orientation", "portrait");
                            parent.StartActivity(i);
                        });
                    });
                };

                h.View.Click += h.ClickHandler;
            }

            public override int ItemCount => tickets.Count;

		    /// <summary>
		    /// Styles one row from the node's tags and cell style. _activity must be a
		    /// TicketWalletActivity, and parent must implement ICoreActivity, or the casts throw.
		    /// </summary>
		    public void ApplyStyling(Activity _activity, View view, INode node, ImageView icon, LinearLayout layoutTextHolder,
			    TextView txtTitle, TextView txtSubtitleOne, TextView txtSubtitleTwo)
		    {
                TicketWalletActivity activity = (TicketWalletActivity)_activity;
                string strDefaultColour = string.Empty;

			    var cellStyle = new BrowserViewHelper.CellStyle(node);
			    BrowserViewHelper.SetContainerStyles((ICoreActivity)parent, cellStyle, view, node.ID, 0);

                // Default icon size is 50dp in pixels; at density 2.0 that is 100 px.
                var imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
                var imgViewHeightPx = (int)(50 * activity.Resources.DisplayMetrics.Density);

                if (node.Tags != null && node.Tags.ContainsKey("Style.Icon"))
			    {
				    var strStyleIcon = node.Tags["Style.Icon"];

				    if (!string.IsNullOrEmpty(strStyleIcon))
				    {
                        // Load icon image dimensions if they are specified
                        if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H")) {

                            var intImgViewWidthPx = Convert.ToInt32(node.Tags["Style.Icon.W"]);
                            // Adding 0.5 rounds to the nearest pixel: a width of 40 at density 1.5
                            // gives 60.5, which becomes 60. Convert.ToInt32 throws FormatException
                            // on a non-numeric tag.
                            imgViewWidthPx = (int) (intImgViewWidthPx*activity.Resources.DisplayMetrics.Density + 0.5f);
                            icon.LayoutParameters.Width = imgViewWidthPx;

                            var intImgViewHeightPx = Convert.ToInt32(node.Tags["Style.Icon.H"]);
                            imgViewHeightPx = (int) (intImgViewHeightPx*activity.Resources.DisplayMetrics.Density + 0.5f);
                            icon.LayoutParameters.Height = imgViewHeightPx;
                        }

                        // The task is started and not awaited, so the image loads in the
                        // background while the rest of the styling runs.
                        Task tskImg = new Task(async delegate
					    {
                            await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, true);
					    });

					    tskImg.Start();

					    // The icon is shown and the text padded only when Style.Icon has a value.
					    // If the tag exists but is empty, visibility and padding are left
					    // unchanged.
					    icon.Visibility = ViewStates.Visible;

                        var scale = activity.Resources.DisplayMetrics.Density;
                        var padding_5dp = (int)(5 * scale + 0.5f);

					    layoutTextHolder.SetPadding(0, padding_5dp, 0, padding_5dp);
                    }
			    }
			    else
			    {
				    icon.Visibility = ViewStates.Gone;
			    }

				// API levels below 21 have no RippleDrawable.
				if ((int)Build.VERSION.SdkInt < 21)
				{
					// If 'E1.CellMarginBackgroundColor' is not set, then we should set this cell's background to a faux 'RippleDrawable'
					if (string.IsNullOrEmpty(cellStyle.strStyleCellMarginBackgroundColor))
					{
						view.SetBackgroundResource(Resource.Drawable.list_selector_holo_light);
                    }
				}

			    // A cell foreground colour overrides the body colour. If neither is set, the text
			    // colours stay as the layout defines them.
			    if (!string.IsNullOrEmpty(app.rootActivityStyles.styleBodyForegroundColor))
				    strDefaultColour = app.rootActivityStyles.styleBodyForegroundColor;

                if (!string.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor))
				    strDefaultColour = cellStyle.strStyleCellForegroundColor;

			    if (!string.IsNullOrEmpty(strDefaultColour))
			    {
				    Android.Graphics.Color temp = Utilities.GetColorFromHexString(strDefaultColour);
				    txtTitle.SetTextColor(temp);
				    txtSubtitleOne.SetTextColor(temp);
				    txtSubtitleTwo.SetTextColor(temp);
                }

                if (!string.IsNullOrEmpty(cellStyle.strStyleCellFontSize))
				{
					txtTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize));
					// The subtitle is 6sp smaller than the title: if SetFontSizeInSp returns 18,
					// the subtitle gets 12.
					txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize) - 6);
				}

                txtTitle.Text = node.Name;
                Utilities.ConsoleLog(CultureInfo.CurrentCulture);

			    if (!string.IsNullOrEmpty(node["TimeStamp"]))
			    {
                    DateTime UTCTime;
			        // If parsing fails, the subtitle's text and visibility are left as they were.
			        // ToLocalTime treats a parsed value with no zone as UTC.
			        if (DateTime.TryParse(node["TimeStamp"], out UTCTime))
			        {
			            DateTime LocalTime = UTCTime.ToLocalTime();

                        // Builds the localised word for "Purchased", then a weekday, day, month
                        // and year date, then the localised "At", then a 24-hour time.
                        txtSubtitleOne.Text = app.Localisation.GetStringWithKey("Purchased") + " " + 
                                              LocalTime.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " " + 
                                              app.Localisation.GetStringWithKey("At") + " " + 
                                              LocalTime.ToString("HH:mm", CultureInfo.CurrentCulture);

				        txtSubtitleOne.Visibility = ViewStates.Visible;
				 	}
                }
				else
				{
					// Description (txtSubtitleOne)
					txtSubtitleOne.Visibility = ViewStates.Gone;
                }

			    // Any exception in the font lookup, including one from a null Tags, is swallowed,
			    // and the default typefaces remain.
			    try
			    {
			        if (node.Tags.ContainsKey("Style.Cell.FontName"))
			        {
			            var face = app.GetTypeFace(app, node.Tags["Style.Cell.FontName"] + ".ttf");
			            if (face != null)
			            {
			                txtTitle.SetTypeface(face, TypefaceStyle.Normal);
			                txtSubtitleOne.SetTypeface(face, TypefaceStyle.Normal);
			            }
			        }
			        // Applied after the cell font, so a subtitle font overrides it for
			        // txtSubtitleOne only.
			        if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
			        {
			            var face = app.GetTypeFace(app, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
			            if (face != null) txtSubtitleOne.SetTypeface(face, TypefaceStyle.Normal);
			        }
			    }
			    catch { }
		    }

            #region Nested type: ViewHolder

            /// <summary>
            /// Holds the card's child views, the node last bound, and the click handler attached to
            /// the row.
            /// </summary>
            public class ViewHolder : RecyclerView.ViewHolder
            {
                public INode node { get; set; }
                public View View { get; set; }
                public LinearLayout layoutTextHolder { get; set; }
                public ImageView icon { get; set; }
                public TextView txtTitle { get; set; }
                public TextView txtSubtitleOne { get; set; }
                public TextView txtSubtitleTwo { get; set; }
                /// <summary>
                /// Kept so OnBindViewHolder can detach the previous handler before attaching a new
                /// one.
                /// </summary>
                public EventHandler ClickHandler { get; set; }

                public ViewHolder(View view) : base(view)
                {
                    View = view;

                    layoutTextHolder = view.FindViewById<LinearLayout>(Resource.Id.TextHolder);

                    icon = view.FindViewById<ImageView>(Resource.Id.Icon);
                    txtTitle = view.FindViewById<TextView>(Resource.Id.Title);
                    txtSubtitleOne = view.FindViewById<TextView>(Resource.Id.SubtitleOne);
                    txtSubtitleTwo = view.FindViewById<TextView>(Resource.Id.SubtitleTwo);
                }
                public override string ToString()
                {
                    return base.ToString() + " '" + this.txtTitle.Text;
                }
            }
            #endregion
		}
	}
}
