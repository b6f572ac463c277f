/*
 * Builds a fragment's view from the "Style.Cell.*" tags of a node, and gives subclasses hooks for
 * their own properties and content. OnCreateView resolves the node in one of three ways: it is
 * passed in, looked up by a saved ID, or parsed from saved JSON. It then runs the common and
 * custom property and view steps in a fixed order. SetUpCommonView nests an outer vertical
 * LinearLayout, an optional margin/background RelativeLayout, a padded content RelativeLayout and
 * an optional divider. The static helpers turn style strings into a GradientDrawable, and fetch,
 * cache and show background images on a background task, posting view changes back through
 * RunOnUiThread.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

using Newtonsoft.Json.Linq;
using Android.Support.V4.App;
using Context = Android.Content.Context;

namespace Core
{
	/// <summary>
	/// Subclasses implement the three abstract members. OnCreateView calls SetUpCustomProperties
	/// and SetUpCustomView, each right after its common counterpart.
	/// </summary>
	public abstract class Base_Dynamic_Fragment : Fragment
	{
		public CoreApplication app = null;

		/// <summary>
		/// Set in OnAttach by casting the host activity, so the host must be a
		/// Base_Dynamic_Activity or the cast throws.
		/// </summary>
		public Base_Dynamic_Activity activity;

		/// <summary>
		/// The node whose tags drive every style lookup. It may be assigned before the fragment is
		/// shown; otherwise OnCreateView restores it from the saved state.
		/// </summary>
		public INode node = null;

		public string tagName = null;
		public string foregroundColour = string.Empty;

		/// <summary>
		/// Width in pixels the fragment is laid out against. Percentage widths, spacing and the
		/// default outer width all derive from it, so it must be set before OnCreateView runs.
		/// </summary>
		public float parentWidthPx = 0;
		/// <summary>
		/// Outer width in pixels after any "Style.Cell.Width" percentage is applied. It sizes the
		/// divider and is the basis for the background image width and the corner radius cap.
		/// </summary>
		public int viewOuterWidthPx = 0;

        /// <summary>
        /// Padded inner container created in SetUpCommonView. It is the last layer added inside the
        /// styled wrapper.
        /// </summary>
        public RelativeLayout layoutContent;

		LinearLayout _fragmentView;
		public LinearLayout fragmentView
		{
			get
			{
				return _fragmentView;
			}
			// Every assignment re-tags the view with the node and tagName held at that moment. The
			// tag is wrapped in Utilities.JavaLangObjectWrapper so it can be stored on the view.
			set
			{
				_fragmentView = value;

				var fragmentViewTag = new FragmentViewTag(node, tagName);
				_fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override void OnAttach(Android.App.Activity _activity)
		{
			base.OnAttach(_activity);
			activity = (Base_Dynamic_Activity)_activity;
		}

		public override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			// OnCreateView reads these three keys back to rebuild the fragment after re-creation.
			// nodeJSON is saved only when the node carries it as a tag.
			if (node != null) savedInstanceState.PutString("nodeID", node.ID);
			savedInstanceState.PutString("tagName", tagName);

			if (node != null && node.HasTags() && node.Tags.ContainsKey("nodeJSON"))
			{
				savedInstanceState.PutString("nodeJSON", node.Tags["nodeJSON"]);
			}

			base.OnSaveInstanceState(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			this.app = (CoreApplication)activity.Application;

			if (node == null)
			{
				// Restore order is the node store by saved ID first, then parsing the saved JSON.
				// A parse failure is ignored and leaves node null, in which case no view is built
				// and OnCreateView returns null.
				node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));
				if (node == null)
				{
					var nodeJson = bundle.GetString("nodeJSON");
					try
					{
						var json = JObject.Parse(nodeJson);
						node = NodeFactory.GetNode(json);
					}
					catch
					{
					}
				}
			}

			if (tagName == null)
			{
				tagName = bundle.GetString("tagName");
			}

			// Properties are set before views, and each common step runs before its custom one.
			// This lets SetUpCustomView use foregroundColour, fragmentView and layoutContent.
			if (node != null)
			{
				this.SetUpCommonProperties();
				this.SetUpCustomProperties();
				this.SetUpCommonView();
				this.SetUpCustomView();
			}

			if (fragmentView != null)
			{
				var fragmentViewTag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);
			}

			return fragmentView;
		}

		public void SetUpCommonProperties()
		{
			if (node != null)
			{
				// The activity's body colour is the default, and the node's own
				// "Style.Cell.ForegroundColor" overrides it. With neither, foregroundColour stays
				// empty.
				if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor))
					this.foregroundColour = activity.styleBodyForegroundColor;

				if (node.Tags.ContainsKey("Style.Cell.ForegroundColor"))
					this.foregroundColour = node.Tags["Style.Cell.ForegroundColor"];
			}
		}

		public abstract void SetUpCustomProperties();
		public abstract void SetUpCustomView();
		public abstract void UpdateContent(INode node);

		public void SetUpCommonView()
		{
			// Assigning through the property also tags the new layout. viewOuterWidthPx starts at
			// the parent width and is replaced by the percentage width when "Style.Cell.Width" is
			// set.
			this.fragmentView = new LinearLayout(this.Activity);
			this.fragmentView.Orientation = Android.Widget.Orientation.Vertical;

			this.viewOuterWidthPx = (int)parentWidthPx;

			// viewGroup keeps a reference to the outer layout. ApplyLayoutWidthStyle returns the
			// same instance, so later layers still nest inside it.
			ViewGroup viewGroup = this.fragmentView;

			if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.Width"))
			{
				this.fragmentView = this.ApplyLayoutWidthStyle(this.fragmentView, node.Tags["Style.Cell.Width"]);
			}
			else
			{
				// Without a width style, the outer layout takes the rounded parent width and fills
				// its parent's height.
				this.viewOuterWidthPx = (int)Math.Round(this.parentWidthPx, 0);

				LinearLayout.LayoutParams matchParentWithDividerLayoutParams = new LinearLayout.LayoutParams(this.viewOuterWidthPx, ViewGroup.LayoutParams.MatchParent);
				fragmentView.LayoutParameters = matchParentWithDividerLayoutParams;
			}

			// viewGroup becomes the margin/background layer if one was created, and otherwise
			// stays the outer layout. The content layout is added into whichever is innermost.
			viewGroup = ApplyContainerStyles(viewGroup);

			this.layoutContent = new RelativeLayout(this.activity)
            {
                LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };

			// Padding defaults to "15" when the node gives none.
			if (node.Tags.ContainsKey("Style.Cell.Padding"))
			{
				this.layoutContent = this.ApplyLayoutPaddingStyle(layoutContent, node.Tags["Style.Cell.Padding"]);
			}
			else
			{
				this.layoutContent = (this.layoutContent = this.ApplyLayoutPaddingStyle(layoutContent, "15"));
			}

			viewGroup.AddView(layoutContent);

			// The divider is added to the outer layout after the content, so it sits below it. Its
			// height is 1 dp rounded to whole pixels: at density 2.75, 2.75 + 0.5 = 3.25, which
			// truncates to 3 px.
			if (activity.activityHideDividers == false)
			{
				var viewDivider = new LinearLayout(this.Activity);
				int dividerHeight = (int)(1 * Resources.DisplayMetrics.Density + 0.5f);

				var params1 = new LinearLayout.LayoutParams(viewOuterWidthPx, dividerHeight);
				viewDivider.LayoutParameters = params1;

				viewDivider.SetBackgroundColor(Android.Graphics.Color.ParseColor("#CCCCCC"));
				fragmentView.AddView(viewDivider);
			}
		}

		/// <summary>
		/// Returns the container that later children go into. It is the input itself when the node
		/// has neither "Style.Cell.Margin" nor "Style.Cell.BackgroundColor", and otherwise a new
		/// RelativeLayout added into it. "Style.Cell.Margin.BackgroundColor" colours the outer
		/// fragmentView, so it shows around the margin. A border colour alone does not create the
		/// extra layer.
		/// </summary>
		public ViewGroup ApplyContainerStyles(ViewGroup innermostViewGroup)
		{
			if (node.Tags != null)
			{
				if (node.Tags.ContainsKey("Style.Cell.Margin.BackgroundColor"))
				{
					fragmentView.SetBackgroundColor(Android.Graphics.Color.ParseColor(node.Tags["Style.Cell.Margin.BackgroundColor"]));
				}

				if (node.Tags.ContainsKey("Style.Cell.Margin") || node.Tags.ContainsKey("Style.Cell.BackgroundColor"))
				{
					RelativeLayout layoutMarginAndBackground = new RelativeLayout(this.Activity);
					innermostViewGroup.AddView(layoutMarginAndBackground);
					innermostViewGroup = layoutMarginAndBackground;

					// LinearLayout params are set here because ApplyLayoutMarginStyle casts the
					// current LayoutParameters to that type. With any other type, its cast throws,
					// the exception is caught, and no margin is applied.
					LinearLayout.LayoutParams tieredMarginParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
					layoutMarginAndBackground.LayoutParameters = tieredMarginParams;

					if (node.Tags.ContainsKey("Style.Cell.Margin"))
					{
						layoutMarginAndBackground = this.ApplyLayoutMarginStyle(layoutMarginAndBackground, node.Tags["Style.Cell.Margin"]);
					}

					// Background and border colour go into one GradientDrawable. An empty string
					// for either is handled inside GetBackgroundGradientDrawable.
					if (node.Tags.ContainsKey("Style.Cell.BackgroundColor") || node.Tags.ContainsKey("Style.Cell.BorderColor"))
					{
						string strStyleBackgroundColor = string.Empty;
						string strStyleBorderColor = string.Empty;
						if (node.Tags.ContainsKey("Style.Cell.BackgroundColor")) strStyleBackgroundColor = node.Tags["Style.Cell.BackgroundColor"];
						if (node.Tags.ContainsKey("Style.Cell.BorderColor")) strStyleBorderColor = node.Tags["Style.Cell.BorderColor"];

						layoutMarginAndBackground = this.ApplyLayoutBackgroundColorStyle(layoutMarginAndBackground, strStyleBackgroundColor, strStyleBorderColor);
					}

					if (node.Tags.ContainsKey("Style.Cell.BackgroundImage"))
					{
						// we want to download background image AFTER we had applied styles
						// otherwise we aren't able to know the REAL width of the container
						int imageWidthPx = this.viewOuterWidthPx;

						// The image width is the outer width minus the left and right margins. For
						// example, an outer width of 1080 px with margins of 40 and 40 gives 1000
						// px. A SizeX tag overrides this inside GetViewBackgroundImage.
						int cellPaddingOrMarginHorizontal = 0;
						if (node.Tags.ContainsKey("Style.Cell.Margin"))
						{
							Tuple<int, int, int, int> spacingSet = BrowserViewHelper.HandsetSpacingSet(parentWidthPx, node.Tags["Style.Cell.Margin"]);
							cellPaddingOrMarginHorizontal = spacingSet.Item1 + spacingSet.Item3;
						}
						imageWidthPx -= cellPaddingOrMarginHorizontal;

						string strStyleCellBackgroundImageSizeX = string.Empty;
						if (node.Tags.ContainsKey("Style.Cell.BackgroundImage.SizeX"))
						{
							strStyleCellBackgroundImageSizeX = node.Tags["Style.Cell.BackgroundImage.SizeX"];
						}

						// Download and decoding run on a separate task, and the helpers post view
						// changes back to the UI thread. The task is not awaited, so the view is
						// returned before the image arrives.
						Task backgroundImageTask = new Task(async () => {

							await Core.Base_Dynamic_Fragment.GetViewBackgroundImage((ICoreActivity)activity, layoutMarginAndBackground, node.Tags["Style.Cell.BackgroundImage"], imageWidthPx, strStyleCellBackgroundImageSizeX);

						});
						backgroundImageTask.Start();
					}

					// Setting the dialog frame resource replaces the GradientDrawable set above. A
					// drop shadow therefore overrides the background and border colours.
					if (node.Tags.ContainsKey("Style.Cell.DropShadow"))
					{
						layoutMarginAndBackground.SetBackgroundResource(Android.Resource.Drawable.DialogHoloLightFrame);
					}
				}
			}

			return innermostViewGroup;
		}

		/// <summary>
		/// Drops the last character (the "%") and treats the rest as a percentage of parentWidthPx.
		/// For example, "85%" on a 1080 px parent gives 85 * 10.8 = 918 px, which is also stored in
		/// viewOuterWidthPx.
		/// </summary>
		public LinearLayout ApplyLayoutWidthStyle(LinearLayout viewGroup, string strStyleWidth)
		{
			// width: 100% = 1/1 * screenWidth
			// width: 85% = 85/100 * screenWidth
			// width: 10% = 10/100 * screenWidth

			float viewOuterWidth = this.parentWidthPx;
			viewOuterWidthPx = (int)Math.Round(viewOuterWidth, 0);
			float intStyleWidthPercent = 100f;

			if (float.TryParse(strStyleWidth.Remove(strStyleWidth.Length - 1), out intStyleWidthPercent))
			{
			}

			viewOuterWidth = intStyleWidthPercent * (this.parentWidthPx / 100f);
			viewOuterWidthPx = (int)Math.Round(viewOuterWidth, 0);
			LinearLayout.LayoutParams paramsWidthOuterWithPercentage = new LinearLayout.LayoutParams(viewOuterWidthPx, ViewGroup.LayoutParams.MatchParent);
			viewGroup.LayoutParameters = paramsWidthOuterWithPercentage;

			return viewGroup;
		}

		public RelativeLayout ApplyLayoutMarginStyle(RelativeLayout viewGroup, string strStyleCellMargin)
		{
			// margin: 20 // top 20, bottom 20, left 20, right 20
			// margin: 20, 0 // top 20, bottom 20, left 0, right 0
			// margin: 20, 15, 40 // top 20, bottom 40, left 15, right 15
			// margin: 20, 15, 40, 40 // top 20, bottom 40, left 15, right 40
			try
			{
				// Items 1 to 4 of the returned tuple are used as left, top, right and bottom, the
				// same order ApplyContainerStyles relies on when it sums Item1 and Item3. Any
				// exception leaves the margins unchanged.
				var intArrayMargins = BrowserViewHelper.HandsetSpacingSet(parentWidthPx, strStyleCellMargin);
				if (intArrayMargins != null)
				{
					var params1 = (LinearLayout.LayoutParams)viewGroup.LayoutParameters;
					params1.SetMargins(intArrayMargins.Item1, intArrayMargins.Item2, intArrayMargins.Item3, intArrayMargins.Item4);
					viewGroup.LayoutParameters = params1;
				}
			}
			catch
			{
				Console.WriteLine();
			}

			return viewGroup;
		}

		public RelativeLayout ApplyLayoutPaddingStyle(RelativeLayout viewGroup, string strStyleCellPadding)
		{
			// padding: 20 // top 20, bottom 20, left 20, right 20
			// padding: 20, 0 // top 20, bottom 20, left 0, right 0
			// padding: 20, 15, 40 // top 20, bottom 40, left 15, right 15
			// padding: 20, 15, 40, 40 // top 20, bottom 40, left 15, right 40
			try
			{
				// Items 1 to 4 become left, top, right and bottom padding. Any failure leaves the
				// existing padding untouched.
				var paddings = BrowserViewHelper.HandsetSpacingSet(parentWidthPx, strStyleCellPadding);
				viewGroup.SetPadding(paddings.Item1, paddings.Item2, paddings.Item3, paddings.Item4);
			}
			catch
			{
			}

			return viewGroup;
		}

		public RelativeLayout ApplyLayoutBackgroundColorStyle(RelativeLayout viewGroup, string strStyleCellBackgroundColor, string strStyleCellBorderColor)
		{
			string strStyleCellBackgroundOpacity = string.Empty;
			string strStyleCellBackgroundBorderRadius = string.Empty;
			string strStyleCellBackgroundBorderCorners = string.Empty;
			string strStyleCellBorderWidth = string.Empty;

			// Radius and corner tags are read only when there is a background colour, and border
			// width only when there is a border colour. Opacity is read in every case and applies
			// to both colours.
			if (!string.IsNullOrEmpty(strStyleCellBackgroundColor))
			{
				if (node.Tags.ContainsKey("Style.Cell.BackgroundBorderRadius"))
				{
					strStyleCellBackgroundBorderRadius = node.Tags["Style.Cell.BackgroundBorderRadius"];
				}

				if (node.Tags.ContainsKey("Style.Cell.BackgroundBorderCorners"))
				{
					strStyleCellBackgroundBorderCorners = node.Tags["Style.Cell.BackgroundBorderCorners"];
				}
			}

			if (!string.IsNullOrEmpty(strStyleCellBorderColor))
			{
				if (node.Tags.ContainsKey("Style.Cell.BorderWidth"))
				{
					strStyleCellBorderWidth = node.Tags["Style.Cell.BorderWidth"];
				}
			}

			if (node.Tags.ContainsKey("Style.Cell.BackgroundOpacity"))
			{
				strStyleCellBackgroundOpacity = node.Tags["Style.Cell.BackgroundOpacity"];
			}

			GradientDrawable shape = Core.Base_Dynamic_Fragment.GetBackgroundGradientDrawable((ICoreActivity)this.activity, viewGroup, viewOuterWidthPx, strStyleCellBackgroundColor, strStyleCellBorderColor, strStyleCellBackgroundOpacity, strStyleCellBackgroundBorderRadius, strStyleCellBackgroundBorderCorners, strStyleCellBorderWidth);

			viewGroup.SetBackgroundDrawable(shape);
			return viewGroup;
		}

		public static GradientDrawable GetBackgroundGradientDrawable(ICoreActivity activity, ViewGroup view, int intWidthPx,
																	string strStyleCellBackgroundColor, string strStyleCellBorderColor, string strStyleCellBackgroundOpacity,
																	string strStyleCellBackgroundBorderRadius, string strStyleCellBackgroundBorderCorners, string strStyleCellBorderWidth)
		{
			GradientDrawable shape = new GradientDrawable();

			// Opacity is written as a two-digit hex alpha inserted after the leading "#", so the
			// colour must start with "#". For example, "#FF0000" at 0.5 gives 255 * 0.5 = 127.5,
			// which rounds to 128 ("80") and yields "#80FF0000". An opacity that fails to parse
			// counts as 1.
			if (!string.IsNullOrEmpty(strStyleCellBackgroundColor))
			{
				string strTarget = string.Empty;
				if (!string.IsNullOrEmpty(strStyleCellBackgroundOpacity))
				{
					double floatStyleCellBackgroundOpacityDouble;
					if (!double.TryParse(strStyleCellBackgroundOpacity, out floatStyleCellBackgroundOpacityDouble))
					{
						floatStyleCellBackgroundOpacityDouble = 1;
					}

					int alpha = (int)Math.Round(255 * floatStyleCellBackgroundOpacityDouble);
					string opacityByte = String.Format("{0:x2} ", alpha);
					strTarget = strStyleCellBackgroundColor.Insert(1, opacityByte.Trim());
				}
				else
				{
					strTarget = strStyleCellBackgroundColor;
				}

				Android.Graphics.Color instance = Utilities.GetColorFromHexString(strTarget);
				shape.SetColor(instance);
			}
			else
			{
				shape.SetColor(Color.Transparent);
			}

			// A trailing "%" is stripped and the value is taken as a percentage of the activity
			// width, capped at this view's width. The width is cast to int and divided by 100 as
			// integers before multiplying, so 1080 px and "5%" give 10 * 5 = 50 px.
			if (!string.IsNullOrEmpty(strStyleCellBackgroundBorderRadius))
			{
				string strStyleCellBorderRadius = strStyleCellBackgroundBorderRadius;
				float intStyleCellBorderRadius = 100f;
				if (strStyleCellBorderRadius.Contains("%"))
				{
					strStyleCellBorderRadius = strStyleCellBorderRadius.Remove(strStyleCellBorderRadius.Length - 1);
				}
				if (float.TryParse(strStyleCellBorderRadius, out intStyleCellBorderRadius))
				{
				}

				float valueCalcInPx = (int)activity.activityWidthPx / 100 * intStyleCellBorderRadius;
				float valueRealWidth = intWidthPx;
				float cornerRadiusPx = valueCalcInPx > valueRealWidth ? valueRealWidth : valueCalcInPx;

				// With no corners tag, all four corners are rounded. Otherwise only the corners
				// named in the tag ("topleft", "topright", "bottomleft", "bottomright") are
				// rounded. SetCornerRadii takes x and y pairs for top-left, top-right,
				// bottom-right and bottom-left, in that order.
				if (string.IsNullOrEmpty(strStyleCellBackgroundBorderCorners))
				{
					shape.SetCornerRadius(cornerRadiusPx);
				}
				else
				{
					float topLeft = 0, topRight = 0, bottomLeft = 0, bottomRight = 0;

					if (strStyleCellBackgroundBorderCorners.Contains("topleft")) topLeft = cornerRadiusPx;
					if (strStyleCellBackgroundBorderCorners.Contains("topright")) topRight = cornerRadiusPx;
					if (strStyleCellBackgroundBorderCorners.Contains("bottomleft")) bottomLeft = cornerRadiusPx;
					if (strStyleCellBackgroundBorderCorners.Contains("bottomright")) bottomRight = cornerRadiusPx;

					shape.SetCornerRadii(new float[] { topLeft, topLeft, topRight, topRight, bottomRight, bottomRight, bottomLeft, bottomLeft});
				}
			}

			if (!string.IsNullOrEmpty(strStyleCellBorderColor))
			{
				shape = Core.Base_Dynamic_Fragment.AddViewBorder(shape, strStyleCellBorderColor, strStyleCellBorderWidth, strStyleCellBackgroundOpacity, activity.activityDensity);
			}

			return shape;
		}

		/// <summary>
		/// Colours the stroke using the same opacity rule as the background, then reads the width
		/// and unit from one string and marks the shape as a rectangle. The width defaults to 1 px
		/// when no width string is given.
		/// </summary>
		public static GradientDrawable AddViewBorder(GradientDrawable shape, string strStyleCellBorderColor, string strStyleCellBorderWidth, string strStyleCellBackgroundOpacity, float activityDensity)
		{
			string strTarget = string.Empty;
			if (!string.IsNullOrEmpty(strStyleCellBackgroundOpacity))
			{
				double floatStyleCellBackgroundOpacityDouble;
				if (!double.TryParse(strStyleCellBackgroundOpacity, out floatStyleCellBackgroundOpacityDouble))
				{
					floatStyleCellBackgroundOpacityDouble = 1;
				}

				int alpha = (int)Math.Round(255 * floatStyleCellBackgroundOpacityDouble);
				string opacityByte = String.Format("{0:x2} ", alpha);
				strTarget = strStyleCellBorderColor.Insert(1, opacityByte.Trim());
			}
			else
			{
				strTarget = strStyleCellBorderColor;
			}

			Android.Graphics.Color colourBorder = Utilities.GetColorFromHexString(strTarget);

			string strBorderWidthDimension = string.Empty;
			int borderStrokeWidthInt = 1;
			float borderStrokeWidthFloat = 1;

			if (!string.IsNullOrEmpty(strStyleCellBorderWidth))
			{
				// The number is kept as the width and every other character as the unit. For
				// example "2dp" gives 2 and "dp"; "1.5dp" gives 1.5 and "dp". A width with no
				// number, such as "dp", keeps the default width.
				string strBorderWidthValue = new string(strStyleCellBorderWidth.ToCharArray().Where(c => Char.IsDigit(c) || c == '.').ToArray());
				Utilities.ConsoleLog(strBorderWidthValue);
				strBorderWidthDimension = (new string(strStyleCellBorderWidth.ToCharArray().Where(c => !Char.IsDigit(c) && c != '.').ToArray())).ToLowerInvariant();
				Utilities.ConsoleLog(strBorderWidthDimension);
				if (float.TryParse(strBorderWidthValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float parsedBorderWidth))
				{
					borderStrokeWidthFloat = parsedBorderWidth;
				}
				borderStrokeWidthInt = (int)borderStrokeWidthFloat;
			}

			// Only "dp" is converted, by multiplying by the density and truncating: "1.5dp" at
			// density 2 gives 3 px. Any other unit, or none, uses the number directly as pixels,
			// truncated to an int.
			if (!string.IsNullOrEmpty(strBorderWidthDimension))
			{
				if (strBorderWidthDimension == "dp")
				{
					float borderWidthPx = borderStrokeWidthFloat * activityDensity;
					borderStrokeWidthInt = (int)borderWidthPx;
				}
			}

			shape.SetStroke(borderStrokeWidthInt, colourBorder);
			shape.SetShape(ShapeType.Rectangle);
			return shape;
		}

		/// <summary>
		/// Images are cached on disk under the MD5 of the full request URL, so the same source at a
		/// different width becomes a separate file. Any error is swallowed, and the view is left
		/// without an image.
		/// </summary>
		public static async System.Threading.Tasks.Task GetViewBackgroundImage(ICoreActivity activity,
																			   ViewGroup viewGroup, string styleCellBackgroundImage,
																			   int imageWidthPx, string styleCellBackgroundImageSizeX)
		{
            try
            {
                // SizeX is multiplied by the density and rounded to the nearest pixel. For example,
                // SizeX "100" at density 2 requests 100 * 2 = 200 px.
                var density = activity.activityDensity;
                if (!string.IsNullOrEmpty(styleCellBackgroundImageSizeX))
                {
                    imageWidthPx = int.Parse(styleCellBackgroundImageSizeX);
                    imageWidthPx = (int)((imageWidthPx * density) + 0.5f);
                }

    			// Asks the image service for a cropped thumbnail of the escaped source URL at
    			// imageWidthPx, using the host returned by CoreApplication.HostOr.
    			string imgUri = CoreApplication.HostOr("http://mediaprocessing.example/") + "cropthumb?u="
                          + Uri.EscapeUriString(styleCellBackgroundImage)
    					  + "&w=" + imageWidthPx + "&enp=true";

                string baseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                string hashedFilename = Utilities.Security.GenerateMD5(imgUri) + ".png";
                string strCachedFilePath = System.IO.Path.Combine(baseDir, hashedFilename);

                FileInfo imgFile = new FileInfo(strCachedFilePath);
                // A cached file skips the network. A cancelled or failed download returns without
                // writing or showing anything.
                if (!imgFile.Exists)
                {
                    WebClient webClient = new WebClient();
                    Uri url = new Uri(imgUri);
                    byte[] bytes;
                    try
                    {
                        bytes = await webClient.DownloadDataTaskAsync(url);
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        Utilities.ConsoleLog("Task Cancelled!");
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    // Create truncates any existing file before writing. The existence check above
                    // means this path is normally new.
                    System.IO.FileStream fs = new FileStream(strCachedFilePath, FileMode.Create);
                    // The file is written in full before SetViewBackgroundImage reads it back by
                    // path.
                    await fs.WriteAsync(bytes, 0, bytes.Length);
                    fs.Close();

                    Console.WriteLine();
                    await SetViewBackgroundImage(activity, viewGroup, styleCellBackgroundImage, imageWidthPx, strCachedFilePath, hashedFilename);
                }
                else
                {
                    Console.WriteLine();
                    await SetViewBackgroundImage(activity, viewGroup, styleCellBackgroundImage, imageWidthPx, strCachedFilePath, hashedFilename);
                }
            }
            catch
            {
            }
		}

        /// <summary>
        /// A ".png" source whose bytes form a nine-patch becomes a stretchable background drawable,
        /// set on the UI thread. Everything else is shown as an ImageView. A missing file does
        /// nothing.
        /// </summary>
        public static async System.Threading.Tasks.Task SetViewBackgroundImage(ICoreActivity activity, ViewGroup viewGroup,
                                                                               string styleCellBackgroundImage, int imageWidthPx,
                                                                               string strCachedFilePath, string hashedFilename)
        {
            try
            {
                FileInfo cachedFile = new FileInfo(strCachedFilePath);
                if (cachedFile != null && cachedFile.Exists)
                {
                    byte[] bitmapData = System.IO.File.ReadAllBytes(strCachedFilePath);
                    // The check looks at the source URL text, not the file contents. A PNG whose
                    // URL lacks ".png" is never treated as a nine-patch.
                    if (styleCellBackgroundImage.Contains(".png"))
                    {
                        NinePatchEditor editor = new NinePatchEditor(bitmapData);
                        if (editor.IsNinePatch)
                        {
                            Android.App.Activity act = (Android.App.Activity)activity;
                            act.RunOnUiThread(() =>
                            {
                                viewGroup.SetBackgroundDrawable(BrowserViewHelper.GetNinePatchDrawable(strCachedFilePath, hashedFilename, (Android.App.Activity)activity));
                            });
                        }
                        else
                        {
                            await SetBackgroundImageView(activity, viewGroup, strCachedFilePath);
                        }
                    }
                    else
                    {
                        await SetBackgroundImageView(activity, viewGroup, strCachedFilePath);
                    }
                }
            }
            catch
            {
            }
		}

        /// <summary>
        /// Decoded bitmaps are stored in the application's BitmapCache under the file path and
        /// reused on later calls for the same path.
        /// </summary>
        public static async Task SetBackgroundImageView(ICoreActivity activity, ViewGroup viewGroup, string strCachedFilePath)
		{
			Context context = (Context)activity;
			CoreApplication app = (CoreApplication)((Android.App.Activity)activity).Application;

			Bitmap bitmap = null;
			if (app != null && app.BitmapCache.ContainsKey(strCachedFilePath))
			{
				bitmap = app.BitmapCache[strCachedFilePath];
			}

			if (bitmap == null)
			{
				bitmap = await BitmapFactory.DecodeFileAsync(strCachedFilePath);
				if (activity != null)
					app.BitmapCache[strCachedFilePath] = bitmap;
			}

			Android.App.Activity act = (Android.App.Activity)activity;
			// View changes run on the UI thread because this method is reached from the background
			// task. The image is added as a child at its own size, aligned to the top and centred
			// horizontally, above the container's drawable background.
			act.RunOnUiThread(() =>
			{
				// Do work on UI thread here
				ImageView ivBackground = new ImageView(context);
				viewGroup.AddView(ivBackground);

				var imagrParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
				imagrParams.AddRule(LayoutRules.CenterHorizontal);
                imagrParams.AddRule(LayoutRules.AlignParentTop);
				ivBackground.LayoutParameters = imagrParams;
				ivBackground.SetImageBitmap(bitmap);

				ivBackground.RequestLayout();
				viewGroup.Invalidate();
			});
		}
	}
}
