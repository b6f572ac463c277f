using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Core
{
	/// <summary>
	/// Layout helpers shared by the Slim_* fragments: the cell's outer width from its row width and
	/// Style.Cell.Width percentage, its margin, padding and background colours, and font sizes.
	/// </summary>
	public static class SlimFragmentViewHelper
	{
		/// <summary>
		/// The sized and styled root of a slim cell. layoutRoot carries the width, the margin (as
		/// padding, so Style.Cell.Margin.BackgroundColor shows through it) and the margin colour;
		/// layoutInner carries the padding and Style.Cell.BackgroundColor.
		/// </summary>
		public class BaseLayoutObject
		{
			/// <summary>The cell's root (layoutRoot).</summary>
			public View baseView;

			/// <summary>Width of the content inside the margin and padding.</summary>
			public int innerWidthPx;

			/// <summary>The sizes are worked out by SetUpBaseLayoutObject, which is given them again.</summary>
			public BaseLayoutObject(RelativeLayout _layoutRoot, int _fragIntWidthPx, int _fragInnerHorizMargin, int _fragInnerHorizPadding)
			{
				baseView = _layoutRoot;
			}

			/// <summary>
			/// Sizes the cell to nodePercentageWidth of the row (the screen when rowWidth is 0; a
			/// percentage of 0 or less counts as 100) unless _fragIntWidthPx gives its width, and
			/// applies the node's cell styles. Returns this object with innerWidthPx set: that width
			/// less the given and the styled horizontal margins and paddings.
			/// </summary>
			public BaseLayoutObject SetUpBaseLayoutObject(ICoreActivity activity, int _fragIntWidthPx, float rowWidth, int nodePercentageWidth, RelativeLayout layoutRoot, RelativeLayout layoutInner, INode node, int _fragInnerHorizMargin, int _fragInnerHorizPadding)
			{
				baseView = layoutRoot;

				float parentWidthPx = rowWidth > 0 ? rowWidth : (activity != null ? activity.activityWidthPx : 0);
				int percentage = nodePercentageWidth > 0 ? nodePercentageWidth : 100;
				int fragIntWidthPx = _fragIntWidthPx > 0 ? _fragIntWidthPx : (int)Math.Round(parentWidthPx * percentage / 100f);

				if (layoutRoot.LayoutParameters != null)
					layoutRoot.LayoutParameters.Width = fragIntWidthPx;
				else
					layoutRoot.LayoutParameters = new ViewGroup.LayoutParams(fragIntWidthPx, ViewGroup.LayoutParams.WrapContent);

				var margin = Tuple.Create(0, 0, 0, 0);
				var padding = Tuple.Create(0, 0, 0, 0);
				if (node != null && node.HasTags())
				{
					try
					{
						if (node.HasTag("Style.Cell.Margin"))
							margin = CalculateSpacing(node.GetTag("Style.Cell.Margin"), parentWidthPx);
						if (node.HasTag("Style.Cell.Padding"))
							padding = CalculateSpacing(node.GetTag("Style.Cell.Padding"), parentWidthPx);
						if (node.HasTag("Style.Cell.Margin.BackgroundColor"))
							layoutRoot.SetBackgroundColor(Color.ParseColor(node.GetTag("Style.Cell.Margin.BackgroundColor")));
						if (layoutInner != null && node.HasTag("Style.Cell.BackgroundColor"))
							layoutInner.SetBackgroundColor(Color.ParseColor(node.GetTag("Style.Cell.BackgroundColor")));
					}
					catch
					{
						// an unreadable colour leaves the default background
					}
				}

				layoutRoot.SetPadding(margin.Item1, margin.Item2, margin.Item3, margin.Item4);
				if (layoutInner != null)
					layoutInner.SetPadding(padding.Item1, padding.Item2, padding.Item3, padding.Item4);

				int horizMargin = _fragInnerHorizMargin + margin.Item1 + margin.Item3;
				int horizPadding = _fragInnerHorizPadding + padding.Item1 + padding.Item3;
				innerWidthPx = Math.Max(0, fragIntWidthPx - horizMargin - horizPadding);

				return this;
			}
		}

		public static float SetFontSizeInSp(string fontSize)
		{
			return BrowserViewHelper.SetFontSizeInSp(fontSize);
		}

		/// <summary>
		/// A spacing text ("20", "20, 15", "20, 15, 40", "20, 15, 40, 40") as (left, top, right,
		/// bottom) pixels for a container widthPx wide; unreadable text gives no spacing.
		/// </summary>
		public static Tuple<int, int, int, int> CalculateSpacing(string spacing, float widthPx)
		{
			return BrowserViewHelper.HandsetSpacingSet(widthPx, spacing) ?? Tuple.Create(0, 0, 0, 0);
		}
	}
}
