/*
 * Row view for one node: it inflates the NodeView layout into itself, applies container styles
 * through BrowserViewHelper, then sets icon, title, subtitle, colours, fonts and alignment from
 * the node's tags and its CellStyle. The three constructors differ only in the base LinearLayout
 * constructor they call, and each stores the node, width and body colour before Init, which reads
 * them. Init calls SetUpView last, and any exception there stops styling at that step, leaving the
 * rest of the row as inflated.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core {
  public class NodeView : LinearLayout {
    CoreApplication app;
    Context context;
    INode node;
	float activityWidthPx;
	string styleBodyForegroundColor;
	/// <summary>
	/// Built once in Init from the node and read throughout SetUpView for colours, sizes,
	/// visibility and alignment.
	/// </summary>
	BrowserViewHelper.CellStyle cellStyles;

    public NodeView (Context _context, INode _node, float _activityWidthPx, string _styleBodyForegroundColor) : base (_context) {
      context = _context;
      node = _node;
	  activityWidthPx = _activityWidthPx;
	  styleBodyForegroundColor = _styleBodyForegroundColor;
      Init ();
    }
    public NodeView (Context _context, INode _node, float _activityWidthPx, string _styleBodyForegroundColor, IAttributeSet _attrs) : base (_context, _attrs) {
      context = _context;
      node = _node;
	  activityWidthPx = _activityWidthPx;
	  styleBodyForegroundColor = _styleBodyForegroundColor;
      Init ();
    }
    public NodeView (Context _context, INode _node, float _activityWidthPx, string _styleBodyForegroundColor, IAttributeSet _attrs, int _defStyle) : base (_context, _attrs, _defStyle) {
      context = _context;
      node = _node;
	  activityWidthPx = _activityWidthPx;
	  styleBodyForegroundColor = _styleBodyForegroundColor;
      Init ();
    }

    protected override void OnDraw (Canvas canvas) {
    }
		
    View layoutParent;
    TextView title;

    private void Init () {
      // The application object is needed later for GetTypeFace when a font tag is present.
      app = context.ApplicationContext as CoreApplication;
      Inflate (context, Resource.Layout.NodeView, this);
      layoutParent = FindViewById<LinearLayout> (Resource.Id.layoutParent);
      title = FindViewById<TextView> (Resource.Id.title);
      // Shows the raw name at once; SetUpView then replaces it with the cleaned, tag-stripped
      // name.
      title.Text = node.Name;
		
	  cellStyles = new BrowserViewHelper.CellStyle (node);
		
      // The context is cast to ICoreActivity here, so a NodeView only works inside an activity
      // that implements it.
      BrowserViewHelper.SetContainerStyles((ICoreActivity)context, cellStyles, layoutParent, node.ID, activityWidthPx);

      SetUpView ();
    }

	public void SetUpView() {
      try {
      	// The context must be an ActivityNodeView; otherwise the cast throws and the outer catch
      	// skips all of the styling below.
      	ActivityNodeView activity = (ActivityNodeView)context;
      	var blIconSet = false;
			
      	LinearLayout layoutTitles = layoutParent.FindViewById(Resource.Id.layoutTitles) as LinearLayout;
      	var icon = layoutParent.FindViewById(Resource.Id.icon) as ImageView;
      	var imgViewIconRight = layoutParent.FindViewById(Resource.Id.imgViewIconRight) as ImageView;
      	var title = layoutParent.FindViewById(Resource.Id.title) as TextView;
      	var subtitle = layoutParent.FindViewById(Resource.Id.subtitle) as TextView;

      	var imgViewWidth = 50;
      	// Default icon box is 50 dp square in pixels, e.g. 100 px at density 2, used when the node
      	// gives no W and H tags.
      	int imgViewWidthPx = (int)(imgViewWidth*Resources.DisplayMetrics.Density);
        int imgViewHeightPx = (int)(imgViewWidth*Resources.DisplayMetrics.Density);

      	// blIconSet is set whenever the Style.Icon key exists, even with an empty value, which
      	// later makes left alignment indent by 50 dp.
      	if(node.Tags != null && node.Tags.ContainsKey("Style.Icon")) {
			// Set Tags
			
					var strStyleIcon = node.Tags["Style.Icon"];
			
			    	if(!string.IsNullOrEmpty(strStyleIcon)) {
			      		// Both W and H must be present to resize; the 0.5 rounds to the nearest
			      		// pixel, e.g. W 32 at density 3 gives 96.5, stored as 96.
			      		if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H")) {
			        	int wIcon = Convert.ToInt32(node.Tags["Style.Icon.W"]);
			        	imgViewWidthPx =(int)(wIcon*Resources.DisplayMetrics.Density + 0.5f);
			        	icon.LayoutParameters.Width = imgViewWidthPx;
			
			        	int hIcon = Convert.ToInt32(node.Tags["Style.Icon.H"]);
			        	imgViewHeightPx =(int)(hIcon*Resources.DisplayMetrics.Density + 0.5f);
			        	icon.LayoutParameters.Height = imgViewHeightPx;
						
			      	}
					
			      	// Task so that we don't block the UI
			      	var t = new Task(async () => {
			        	await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, true);
			      	});
			      	// Started without waiting, so the image arrives after the row is built, sized
			      	// to the pixel box computed above.
			      	t.Start();
			
			      	icon.Visibility = ViewStates.Visible;
			
			      	float density = activity.Resources.DisplayMetrics.Density;
			
			      	// Five dp of top and bottom padding around the titles, e.g. 10 px at density
			      	// 2, only when an icon is shown.
			      	int padding = (int) (5 * density + 0.5f);
			      	layoutTitles.SetPadding(0, padding, 0, padding);
			      }
			      blIconSet = true;
			    }
      	// Style Cell Foreground Color - Must set prior to FontSize
      	var strStyleCellForegroundColor = string.Empty;
		// The cell's own foreground colour overrides the body colour passed in from the activity;
		// with neither set the layout's colour stays.
		if(!string.IsNullOrEmpty(styleBodyForegroundColor)) strStyleCellForegroundColor = styleBodyForegroundColor;
		if(!string.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor)) strStyleCellForegroundColor = cellStyles.strStyleCellForegroundColor;
		
      	if(!string.IsNullOrEmpty (cellStyles.strStyleCellHideAccessory)) {
      		// Only the value "1" hides the accessory; any other non-empty value leaves it as
      		// inflated.
      		if(cellStyles.strStyleCellHideAccessory == "1") imgViewIconRight.Visibility = ViewStates.Gone;
      	}
			
      	// With no accessory, the titles' right margin is dropped to zero so they can use that
      	// space; layoutTitles must sit in a RelativeLayout for this cast.
      	if(imgViewIconRight.Visibility == ViewStates.Gone) {
      		RelativeLayout.LayoutParams relParams = (RelativeLayout.LayoutParams) layoutTitles.LayoutParameters;
      		relParams.SetMargins(relParams.LeftMargin, relParams.TopMargin, 0, relParams.BottomMargin);
      		layoutTitles.LayoutParameters = relParams;
      	}
			
      	// Only "1" hides both the title and subtitle.
      	if(!string.IsNullOrEmpty (cellStyles.strStyleCellHideLabel)) {
      		if(cellStyles.strStyleCellHideLabel == "1") {
      			title.Visibility = ViewStates.Gone;
      			subtitle.Visibility = ViewStates.Gone;
      		}
      	}
      	if(!string.IsNullOrEmpty (cellStyles.strStyleCellFontSize)) {
      		title.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
      	}
      	if(!string.IsNullOrEmpty (cellStyles.strStyleCellSubtitleFontSize)) {
      		subtitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellSubtitleFontSize));
      	} else {
      		if(!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize)) {
      			subtitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize)-3);
      		}
      	}
			
      	title.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));
			
      	if(!string.IsNullOrEmpty (strStyleCellForegroundColor)) {
      		Android.Graphics.Color cTitle = Utilities.GetColorFromHexString(strStyleCellForegroundColor);
      		
      		subtitle.SetTextColor(cTitle);
      		title.SetTextColor(cTitle);
      	}
			
      	// An empty or missing subtitle collapses its view so it takes no space.
      	if(!string.IsNullOrEmpty(node.Subtitle)) {
      		subtitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));
      	}else {
      		subtitle.Visibility = ViewStates.Gone;
      	}

      		// Font lookups are wrapped separately so a missing font file does not stop the
      		// alignment step below.
      		try {
				if(node.Tags != null) {
					if (node.Tags.ContainsKey("Style.Cell.FontName")) {
					  Typeface font = app.GetTypeFace (activity, node.Tags["Style.Cell.FontName"] + ".ttf");
			
					  if(font != null) {
						title.SetTypeface (font, TypefaceStyle.Normal);
						subtitle.SetTypeface (font, TypefaceStyle.Normal);
					  }
					}
					// Runs after the cell font, so a subtitle font tag overrides the cell font for
					// the subtitle only.
					if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName")) {
					  Typeface font = app.GetTypeFace (activity, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
					  if(font != null) subtitle.SetTypeface (font, TypefaceStyle.Normal);
					}
				}
      	} catch{}
		
						
      	// Only "left", "center" and "right" change anything; any other value, null included, keeps
      	// the inflated alignment.
      	switch (cellStyles.strStyleCellTextAlign) {
      	case "left":
      		title.Gravity = GravityFlags.Left;
      		subtitle.Gravity = GravityFlags.Left;
			
      		title.Gravity = GravityFlags.CenterVertical;
      		subtitle.Gravity = GravityFlags.CenterVertical;
			
      		RelativeLayout.LayoutParams relParamsLeft = (RelativeLayout.LayoutParams) layoutTitles.LayoutParameters;
      		// Pins the titles to the left edge of their RelativeLayout parent.
      		relParamsLeft.AddRule(LayoutRules.AlignParentLeft);
      		layoutTitles.LayoutParameters = relParamsLeft;
      		// Push it in if it has an icon and a left alignment
      		if(blIconSet ) {
      			// Indents the titles 50 dp past the icon, e.g. 150 px at an activity density of 3.
      			int px = 50;
      			float scale = activity.activityDensity;
      			int marginLeftPx = (int) (px * scale);
      			RelativeLayout.LayoutParams relParamsMargins = (RelativeLayout.LayoutParams) layoutTitles.LayoutParameters;
      			relParamsMargins.SetMargins(marginLeftPx, relParamsMargins.TopMargin, relParamsMargins.RightMargin, relParamsMargins.BottomMargin);
      			layoutTitles.LayoutParameters = relParamsMargins;
      		}
      		break;
      	case "center":
      		title.Gravity = GravityFlags.Center;
      		subtitle.Gravity = GravityFlags.Center;
			
      		RelativeLayout.LayoutParams relParamsCenter = (RelativeLayout.LayoutParams) layoutTitles.LayoutParameters;
      		// Centres the titles block both ways within its parent.
      		relParamsCenter.AddRule(LayoutRules.CenterInParent);
      		layoutTitles.LayoutParameters = relParamsCenter;
      		break;
      	case "right":
      		title.Gravity = GravityFlags.Right;
      		subtitle.Gravity = GravityFlags.Right;
			
      		// The combined flags keep the text right-aligned while centring it vertically.
      		title.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
      		subtitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;			
			
      		RelativeLayout.LayoutParams relParamsRight = (RelativeLayout.LayoutParams) layoutTitles.LayoutParameters;
      		relParamsRight.AddRule(LayoutRules.AlignParentRight);
      		layoutTitles.LayoutParameters = relParamsRight;
      		break;
      	}
      } catch {}
	}
  }
}
