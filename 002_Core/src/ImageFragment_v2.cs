/*
 * Shows a node's image inside the base fragment layout, sized to the fragment's pixel width while
 * keeping the image's own aspect ratio. The newInstance factory stores the node and width inputs,
 * OnCreateView computes the pixel size and adds the ImageView, and SetUpView starts a background
 * load of the image at that size. A Style.Cell.CenterVertically tag centres the image vertically,
 * and a non-empty link URI gives the cell the theme's selectable background.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Graphics;
using System.Threading.Tasks;
using static Android.Views.View;
using Xamarin.Auth;
using Java.Net;
using Java.IO;

using Android.Content.Res;

namespace Core
{
	public class ImageFragment_v2 : BaseFragment_v2
	{
		public Node.Media.Image nodeImage;
		ImageView imgView;
		int imageViewWidthPx;
		int imageViewHeightPx;

		/// <summary>
		/// Stores the node, the row width and the percentage width on fields inherited from
		/// BaseFragment_v2.
		/// </summary>
		public static ImageFragment_v2 newInstance(INode node, float parentRowWidth, int nodePercentageWidth)
		{
			ImageFragment_v2 fragment = new ImageFragment_v2();
			fragment.node = node;
			fragment.rowWidth = parentRowWidth;
			fragment.nodePercentageWidth = nodePercentageWidth;
			return fragment;
		}

		public override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			// Saves the computed size; a recreated fragment computes it again from the node.
			savedInstanceState.PutInt ("imageViewWidthPx", imageViewWidthPx);
			savedInstanceState.PutInt ("imageViewHeightPx", imageViewHeightPx);
			base.OnSaveInstanceState (savedInstanceState);
		}

		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach (context);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            View view = InitialiseBaseLayout(inflater, container, savedInstanceState);

            try{
			// If the node is not a Node.Media.Image, nodeImage is null and the first member access
			// below throws into the empty catch, so the base view comes back with no size and no
			// click handler.
			nodeImage = node as Node.Media.Image;
			imgView = new ImageView (this.Context);
			imgView.Id = View.GenerateViewId ();
			layoutInner.AddView (imgView);

			//gathering height information; a restored fragment computes it again for the current width
			float h = (float)nodeImage.SizeY / (float)nodeImage.SizeX;
			// Height follows the aspect ratio, for example SizeX 800, SizeY 600 and width 360 px
			// give h 0.75 and a 360 by 270 px view. A SizeX of 0 gives a non-finite h, so
			// Convert.ToInt32 throws into the catch.
			imageViewWidthPx = Convert.ToInt32(fragIntWidthPx);
			imageViewHeightPx = Convert.ToInt32(h*imageViewWidthPx);
			// LayoutParameters is non-null here only because AddView above gave the ImageView
			// layoutInner's default params.
			imgView.LayoutParameters.Width = imageViewWidthPx;
			imgView.LayoutParameters.Height = imageViewHeightPx;

			if (node.HasTags ()) 
			{
				if (node.Tags.ContainsKey ("Style.Cell.CenterVertically")) {
					layoutInner.SetVerticalGravity (GravityFlags.CenterVertical);
				} 
			}

				SetUpView(imgView, imageViewWidthPx, imageViewHeightPx);

			// The click goes on the whole root view, and the background set below only adds touch
			// feedback when a link exists.
			view.Click += Navigate_Click;
			if (!string.IsNullOrEmpty (nodeImage.LinkUri))
			{
				TypedValue outValue = new TypedValue ();
				Context.Theme.ResolveAttribute (Resource.Attribute.selectableItemBackground, outValue, true);
				layoutInner.SetBackgroundResource (outValue.ResourceId);
			}
            }
            catch
            {
            }
			return view;
		}

		public override void OnResume()
		{
			base.OnResume ();
		}


		/// <summary>
		/// The async lambda is wrapped as an Action, so the Task ends at its first await and
		/// nothing here waits for the load or sees its exceptions.
		/// </summary>
		public void SetUpView(ImageView imgView, int imageViewWidthPx, int imageViewHeightPx)
		{
			var tskImage = new Task(async() =>
				{
					await BrowserViewHelper.GetImageViewImage(baseActivity, imgView, nodeImage.Uri, imageViewWidthPx, imageViewHeightPx, true);
				});
			tskImage.Start();
		}
	}
}
