/*
 * Builds a list cell for a generic node: an optional left icon, then either a single title
 * TextView or a vertical title-and-subtitle stack, styled from the node's Tags. A node tagged
 * Node.HasJavascript is first replaced by the result of Utilities.EvaluateNodeJavascript, so every
 * later read of Tags, Name and Subtitle uses the evaluated node. Style tags are copied into local
 * strings once and then applied to whichever layout the subtitle selects. The icon loads on a
 * background task through BrowserViewHelper. The title text is set last, from Markdown rendered to
 * HTML or from cleaned plain text.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Graphics;
using Android.Widget;
using System.Threading.Tasks;
using static Android.Views.View;

namespace Core
{
	public class NodeFragment_v2 : BaseFragment_v2
	{
		/// <summary>
		/// Stores the node, the row width and the percentage width on fields inherited from
		/// BaseFragment_v2.
		/// </summary>
		public static NodeFragment_v2 newInstance(INode node, float parentRowWidth, int nodePercentageWidth)
		{
			NodeFragment_v2 fragment = new NodeFragment_v2();
			fragment.node = node;
			fragment.rowWidth = parentRowWidth;
			fragment.nodePercentageWidth = nodePercentageWidth;
			return fragment;
		}

		public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
		}

        public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach (context);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
            // Everything below is inside one catch-all, so any failure leaves the base layout
            // shown with only the click handler attached.
            View view = InitialiseBaseLayout(inflater, container, bundle);
            try{
			bool hasIcon = false;
			string textAlignment = "";
			string textColour = "";
			string textSize = "";
			string subtitleTextSize = "";
			string subtitleTextColour = "";
			int imgViewWidthPx = 0;
			int imgViewHeightPx = 0;
			int imgLeftId = 0;

			// The icon view is always added so that its Id can anchor RightOf rules. When the node
			// has tags but no Style.Icon it is set to Gone below, and without tags it stays in
			// place with default params.
			ImageView imgLeft = new ImageView (this.Context);
			imgLeft.Id = View.GenerateViewId ();

			imgLeft.Id = View.GenerateViewId ();
			imgLeftId = imgLeft.Id;

			imgLeft.SetScaleType (ImageView.ScaleType.FitCenter);

			layoutInner.AddView (imgLeft);

			if (node.HasTags()) 
			{
                try
                {
                    // A failed evaluation is swallowed and the unevaluated node is kept.
                    if (node.Tags != null && node.Tags.ContainsKey("Node.HasJavascript") && node.Tags["Node.HasJavascript"] == "1")
                    {
                        var parentNode = app.NodeStore.NodeWithID(node.ParentID);
                        // The cast assumes a browser activity host; any other host throws
                        // InvalidCastException into the empty catch, which skips the evaluation.
                        var browserActivity = (ABS_Browser_Activity)baseActivity;
                        node = Utilities.EvaluateNodeJavascript(app, node, parentNode, browserActivity.orderableToAddCount);
                        hasEvaluatedJavascript = true;
                    }
                }
                catch
                {
                }

                if (node.Tags.ContainsKey ("Style.Icon")) 
				{
					hasIcon = true;
					if (node.Tags.ContainsKey ("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H")) 
					{
						int widthDp = Convert.ToInt32 (node.Tags ["Style.Icon.W"]);
						// Converts dp to pixels with rounding, for example 40 dp at density 2.75
						// gives 110 + 0.5, which truncates to 110 px.
						imgViewWidthPx = (int)(widthDp * this.Context.Resources.DisplayMetrics.Density + 0.5f);
						int heightDp = Convert.ToInt32 (node.Tags ["Style.Icon.H"]);
						imgViewHeightPx = (int)(heightDp * this.Context.Resources.DisplayMetrics.Density + 0.5f);

					} 
					else 
					{
						// With no explicit size the icon is a 50 dp square.
						imgViewWidthPx = (int)(50 * Context.Resources.DisplayMetrics.Density + 0.5f);
						imgViewHeightPx = imgViewWidthPx; 
					}


					int topMargin = 0;
					try 
					{
						if (node.Tags.ContainsKey ("Style.Icon.TopMargin")) 
						{
							// Density is truncated to an int before the multiplication, so at
							// density 2.75 a margin of 8 gives 2 * 8 = 16 px. Non-numeric text
							// makes int.Parse throw, and the margin stays 0.
							topMargin = (int)Resources.DisplayMetrics.Density * int.Parse (node.Tags ["Style.Icon.TopMargin"]);
						}
					} 
					catch 
				    {
					}
					imgLeft.LayoutParameters.Width = imgViewWidthPx;
					imgLeft.LayoutParameters.Height = imgViewHeightPx;
					int rightMargin = (int)(Resources.DisplayMetrics.Density * 10);
					// The cast holds because layoutInner, when it added imgLeft, gave it
					// RelativeLayout params.
					RelativeLayout.LayoutParams lp = (RelativeLayout.LayoutParams) imgLeft.LayoutParameters;
                    lp.SetMargins(0, topMargin, rightMargin, 0);

						// The Style.Icon tag value is passed as the image URI. The lambda reads
						// node when the task runs, not when it is created.
						var tskImage = new Task(async() =>
						{
							await BrowserViewHelper.GetImageViewImage (
								baseActivity, 
								imgLeft, 
								node.Tags["Style.Icon"], 
								imgViewWidthPx,
								imgViewHeightPx, 
								true);
						});
						tskImage.Start();
				} 
				else 
				{
					imgLeft.Visibility = ViewStates.Gone;
				}

            // These reads happen only when the node has tags; otherwise every style string stays
            // empty and platform defaults apply.
            if (node.Tags.ContainsKey ("Style.Cell.TextAlign")) 
				textAlignment = node.Tags ["Style.Cell.TextAlign"];
			if (node.Tags.ContainsKey ("Style.Cell.ForegroundColor")) 
				textColour = node.Tags ["Style.Cell.ForegroundColor"];
			if (node.Tags.ContainsKey ("Style.Cell.FontSize")) 
				textSize = node.Tags ["Style.Cell.FontSize"];

			if (node.Tags.ContainsKey ("Style.Cell.Subtitle.FontSize")) 
				subtitleTextSize = node.Tags  ["Style.Cell.Subtitle.FontSize"];
			if (node.Tags.ContainsKey ("Style.Cell.Subtitle.ForegroundColor")) 
				subtitleTextColour = node.Tags  ["Style.Cell.Subtitle.ForegroundColor"];

		}

		TextView tv1 = null;
		// The presence of a subtitle selects between the single-TextView layout and the stacked
		// layout.
		bool hasSubtitle = !String.IsNullOrEmpty(node.Subtitle);
		if (!hasSubtitle)
		{
			TextView tv = new TextView (this.Context);
			tv1 = tv;
			tv.Text =  node.Name;
			RelativeLayout.LayoutParams tvlp = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);

				// CenterVertical is only the default: "right" and "center" replace the gravity
				// outright rather than adding to it.
				tv.Gravity = GravityFlags.CenterVertical; 
				if (textAlignment == "right") 
				{
					tv.Gravity = GravityFlags.Right;
					tvlp.AddRule (LayoutRules.AlignParentRight);
				}
				if (textAlignment == "center")
				{
					tv.Gravity = GravityFlags.Center;
					tvlp.AddRule (LayoutRules.CenterInParent);
				}
			if (hasIcon) 
			{
				// Keeps the text to the right of the icon instead of overlapping it.
				tvlp.AddRule (LayoutRules.RightOf, imgLeft.Id);
			}

			tv.LayoutParameters = tvlp;

			if (!String.IsNullOrEmpty (textColour)) 
			{
					// A colour string that Color.ParseColor cannot read throws into the outer
					// catch, which abandons the remaining setup but still attaches the click
					// handler.
					tv.SetTextColor (Color.ParseColor (textColour));
			}
			if (!String.IsNullOrEmpty (textSize)) 
			{
					tv.SetTextSize (ComplexUnitType.Sp, SetFontSizeInSp (textSize));
			}

			layoutInner.AddView (tv);
			if (node.HasTags () && node.Tags.ContainsKey ("Style.Cell.FontName")) 
			{
				try 
				{
					// The tag holds the font name without its extension, so ".ttf" is appended
					// before the lookup.
					Typeface tf = app.GetTypeFace (this.Activity, node.Tags ["Style.Cell.FontName"] + ".ttf");
					if (tf != null) 
					{
						tv.SetTypeface (tf, TypefaceStyle.Normal);
					}
				} 
				catch 
				{
				}
			}


		} else {
			// With a subtitle, a vertical LinearLayout holds the title and subtitle. It is centred
			// vertically in layoutInner and placed right of the icon when one exists.
			LinearLayout layoutCell = new LinearLayout (this.Context);
			layoutCell.Orientation = Orientation.Vertical;
			RelativeLayout.LayoutParams layoutCellParams = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				layoutCellParams.AddRule(LayoutRules.CenterVertical);
				if (hasIcon) 
				{
					layoutCellParams.AddRule (LayoutRules.RightOf, imgLeft.Id);
				}

			layoutCell.LayoutParameters = layoutCellParams;
			this.layoutInner.AddView(layoutCell);

			tv1 = new TextView (this.Context);
			tv1.Text = node.Name;
			TextView tv2 = new TextView (this.Context);
			tv2.Text = node.Subtitle;

			if (!String.IsNullOrEmpty (textAlignment)) 
			{
				if (textAlignment == "right") 
				{
					// In this layout "right" moves the whole text block, and "center" sets
					// horizontal gravity on each TextView.
					layoutCellParams.AddRule (LayoutRules.AlignParentRight);
				}
				if (textAlignment == "center")
				{
					tv1.Gravity = GravityFlags.CenterHorizontal; 
					tv2.Gravity = GravityFlags.CenterHorizontal;
				}
			}

			if (!String.IsNullOrEmpty (textColour)) 
			{
				// The title colour is applied to both lines first, so the subtitle colour below
				// can override it on tv2 only.
				tv1.SetTextColor (Color.ParseColor (textColour));
				tv2.SetTextColor (Color.ParseColor (textColour));
			}

			if (!String.IsNullOrEmpty (subtitleTextColour)) 
			{
				tv2.SetTextColor (Color.ParseColor (subtitleTextColour));
			}

			if (!String.IsNullOrEmpty (textSize)) 
			{
				tv1.SetTextSize (ComplexUnitType.Sp, SetFontSizeInSp (textSize));
			}
			if (!String.IsNullOrEmpty (subtitleTextSize)) 
			{
				tv2.SetTextSize (ComplexUnitType.Sp, SetFontSizeInSp (subtitleTextSize));
			}
			else 
			{
				// The subtitle falls back to 12 sp when no size tag is given.
				tv2.SetTextSize (ComplexUnitType.Sp, 12);
			}

			layoutCell.AddView(tv1);
			layoutCell.AddView(tv2);


			if (node.Tags != null && node.Tags.ContainsKey ("Style.Cell.Subtitle.MarginTop"))
			{
				int marginTop = 0;
				// The margin is in dp. A value that fails to parse leaves marginTop at 0, and the
				// block below is skipped.
				if (int.TryParse(node.Tags["Style.Cell.Subtitle.MarginTop"], out marginTop))
				{

				}
				if(marginTop != 0)
				{
					float scale = Resources.DisplayMetrics.Density;
					// For example, a margin of 4 at density 3.0 gives 12 px.
					int paddingPixel5 = (int)(marginTop * scale);
					// The cast holds because tv2 was already added to layoutCell, which gave it
					// LinearLayout params.
					LinearLayout.LayoutParams layoutParamsHas = (LinearLayout.LayoutParams)tv2.LayoutParameters;
					layoutParamsHas.SetMargins(0, paddingPixel5, 0, 0);

					tv2.LayoutParameters = layoutParamsHas;
				}
			}

			if (node.HasTags () && node.Tags.ContainsKey ("Style.Cell.FontName")) 
			{
				try 
				{
					Typeface tf = app.GetTypeFace (this.Activity, node.Tags ["Style.Cell.FontName"] + ".ttf");
					if (tf != null) 
					{
						tv1.SetTypeface (tf, TypefaceStyle.Normal);
						tv2.SetTypeface (tf, TypefaceStyle.Normal);
					}

					// If Style.Cell.Subtitle.FontName is absent, the indexer throws
					// KeyNotFoundException into the catch, after the main font has already been
					// set on both lines.
					Typeface tf2 = app.GetTypeFace (this.Activity, node.Tags ["Style.Cell.Subtitle.FontName"] + ".ttf");
					if (tf2 != null) 
					{
						tv2.SetTypeface (tf2, TypefaceStyle.Normal);
					}
				} 
				catch 
				{
				}
			}
		}

            if (tv1 != null)
            {
                // Runs for both layouts and replaces the plain Name assigned earlier, so this is
                // the title text that is finally shown.
                if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.TextFormatting") && node.Tags["Style.Cell.TextFormatting"] == "Markdown")
                {
                    string htmlString = CommonMark.CommonMarkConverter.Convert(node.Name);
                    //Android has special handling of paragraphs which give extra vertical white space
                    if (htmlString.StartsWith("<p>"))
                        htmlString = htmlString.Remove(0, 3);
                    // Each wrapper is removed only when it matches exactly: 3 characters at the
                    // start and 6 at the end.
                    if (htmlString.EndsWith("</p>\n\n"))
                        htmlString = htmlString.Remove(htmlString.Length - 6, 6);
                    tv1.TextFormatted = Android.Text.Html.FromHtml(htmlString);
                }
                else
                {
                    // Without Markdown, the name passes through Utilities.CleanText and then
                    // Utilities.StripTagsCharArray before display.
                    tv1.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));
                }
            }

			// The click handler is attached here, or in the catch below if a step above failed.
			view.Click += Navigate_Click;
            }
            catch
            {
                // Attaching the handler in the catch as well means a styling failure still leaves
                // the cell tappable.
                view.Click += Navigate_Click;
            }
			return view;
		}
	}
}
