/*
 * Shows an option picker as a flow of 50 dp image tiles, one per image child of the node, where
 * tapping a tile selects or deselects that option. PopulateOptionPicker builds the tiles and
 * starts two background loads per tile, one for the "off" image (Uri) and one for the "on" image
 * (AlternateUri). Each load goes through a disk cache and the application's BitmapCache, then
 * stores the bitmap in the tile's ChildImageViewTag. When every load has finished, SetDefaultValue
 * re-applies the stored active position. Selection state lives both in each tag's isSelected and
 * in childActivePosition, and SetOptionValue mirrors it into app.FormValues.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V4.App;
using Android.Content.Res;
using Android.Runtime;
using static Core.Utilities;
using Android.Webkit;


namespace Core
{
	public class Browser_FormOptionPicker_Fragment : Browser_Base_Fragment
	{ 
		public CoreApplication app;
		public Node.FormControls.OptionPicker nodeOptionPicker;
		private float parentWidthPx;
		public FlowLayout flowLayoutView;
		/// <summary>
		/// Image children in display order; an index into this list is the option position used by
		/// SetOptionValue and ChildImageViewTag.position.
		/// </summary>
		public List<INode> listChildImageNodes;
		/// <summary>
		/// Parallel to listChildImageNodes: the view at index i shows the node at index i.
		/// </summary>
		public List<ImageView> listChildImageViews;
		/// <summary>
		/// Index of the selected option, or -1 for none.
		/// </summary>
		public int childActivePosition = -1;
		/// <summary>
		/// Counts finished image loads across all tiles; SetDefaultValue acts only when it reaches
		/// twice the tile count.
		/// </summary>
		public int imageDownloadCount = 0;

		/// <summary>
		/// Per-tile state carried on the ImageView's Tag, holding both bitmaps so a tap can swap
		/// them without reloading.
		/// </summary>
		public class ChildImageViewTag {
			public Node.Media.Image node { get; set; }
			public bool isSelected { get; set; }
			public int width  { get; set; }
			public int height  { get; set; }
			public Bitmap offBmp  { get; set; }
			public Bitmap onBmp  { get; set; }
			public int position  { get; set; }
		}

		public static Browser_FormOptionPicker_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
		{
			var fragment = new Browser_FormOptionPicker_Fragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			fragment.parentWidthPx = _parentWidthPx;
			return fragment;
		}  

		public override void OnAttach(Android.App.Activity _activity)
		{
			base.OnAttach(_activity);
			this.activity = (ABS_Browser_Activity)_activity;        
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{ 
			app = (CoreApplication)activity.Application;
			this.fragmentView = inflater.Inflate(Resource.Layout.fragment_formOptionPicker, container, false);
			flowLayoutView = fragmentView.FindViewById<FlowLayout>(Resource.Id.flowLayout);

			RestoreStateFromBundle(bundle, app);

			if (node != null)
			{
				nodeOptionPicker = this.node as Node.FormControls.OptionPicker;

				// int.TryParse writes 0 when parsing fails, so a non-numeric tag value selects the
				// first option rather than none.
				if (this.node.HasTag("Node.FormControls.ActivePosition"))
				{
					string valActivePosition = this.node.GetTag("Node.FormControls.ActivePosition");
					int.TryParse(valActivePosition, out this.childActivePosition);
				}

				SetUpView();

				CheckPinning();

				FragmentViewTag viewTag = new FragmentViewTag(node, this.tagName);
				this.fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(viewTag);
			}
			return fragmentView;
		}

		public void SetUpView()
		{
			var cellStyle = new BrowserViewHelper.CellStyle(node);
			BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, parentWidthPx);
			PopulateOptionPicker();
		}

		public void PopulateOptionPicker()
		{
			imageDownloadCount = 0;
			listChildImageViews = new List<ImageView>();
			flowLayoutView.RemoveAllViews();

			// Only Media.Image children become options, ordered by SortOrder, with Name breaking
			// ties.
			listChildImageNodes = app.NodeStore.Children(this.node.ID)
	                                         .Where(node => node is Node.Media.Image)
	                                         .OrderBy(node => node.SortOrder)
	                                         .ThenBy(node => node.Name).ToList();
			int pos = 0;
			listChildImageNodes.ForEach((childNode) =>
		  	{
			  	var childLinearLayout = new LinearLayout(activity);
				var childImageView = new ImageView(activity);

			  	// Converts 50 dp to pixels with rounding: density 2.0 gives (int)100.5 = 100 px,
			  	// density 1.5 gives (int)75.5 = 75 px.
			  	int imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density + 0.5f);
			  	int imgViewHeightPx = (int)(50 * activity.Resources.DisplayMetrics.Density + 0.5f);

				var childImageViewTag = new ChildImageViewTag();
				childImageViewTag.node = (Node.Media.Image)childNode;
				childImageViewTag.isSelected = false;
				childImageViewTag.width = imgViewWidthPx;
				childImageViewTag.height = imgViewHeightPx;
				childImageViewTag.position = pos;
			    childImageView.Tag = new JavaLangObjectWrapper<ChildImageViewTag>(childImageViewTag);

				// Both loads share this tag and view and run concurrently; each finished load adds
				// one to imageDownloadCount.
				var offTask = new Task(async () =>
				{
					await GetOptionPickerImageViewImages(childImageViewTag, "off",
					                                     activity, childImageView, imgViewWidthPx, imgViewHeightPx, true);
				});
				offTask.Start();

				var onTask = new Task(async () =>
				{
					await GetOptionPickerImageViewImages(childImageViewTag, "on",
													     activity, childImageView, imgViewWidthPx, imgViewHeightPx, true);
				});
				onTask.Start();

				var layoutParams = new LinearLayout.LayoutParams(imgViewWidthPx, imgViewHeightPx);

				childImageView.LayoutParameters = layoutParams;
				childLinearLayout.LayoutParameters = layoutParams;
				childLinearLayout.AddView(childImageView);

				flowLayoutView.AddView(childLinearLayout);

				this.listChildImageViews.Add(childImageView);   
				pos++;     
		    });

			// Click handlers are attached only after every tile exists, so SelectOption always
			// sees the full listChildImageViews.
			listChildImageViews.ForEach((_childImageView) =>
            {
                _childImageView.Click += (sender, e) =>
                {
                  	SelectOption((ImageView)sender);
                };
            });
		}

		/// <summary>
		/// Toggles the tapped tile. Called from a click handler on the UI thread, so RunOnUiThread
		/// runs the reset loop at once: every tile shows its off bitmap and every other tile is
		/// deselected. The tapped tile is then switched on (storing its position) or off (clearing
		/// the form values). If the needed bitmap has not loaded yet, isSelected still flips but
		/// the form value is left unchanged.
		/// </summary>
		public void SelectOption(ImageView childImageView)
		{
			activity.RunOnUiThread(() =>
			{
				listChildImageViews.ForEach((_childImageView) =>
				{
					var childImageViewTag = ((JavaLangObjectWrapper<ChildImageViewTag>)_childImageView.Tag).Value;
					if (_childImageView != childImageView)
					{
						childImageViewTag.isSelected = false;
					}
				    if (childImageViewTag.offBmp != null) 
                    {
                        _childImageView.SetImageBitmap(childImageViewTag.offBmp);
					}
					_childImageView.Invalidate();
                });

				this.flowLayoutView.Invalidate();
            });

			var childImageViewTag = ((JavaLangObjectWrapper<ChildImageViewTag>)childImageView.Tag).Value;
            // isSelected still holds the state before this tap; it is inverted only after the
            // bitmap and form value are updated.
            if (!childImageViewTag.isSelected)
            {
				if (childImageViewTag.onBmp != null) 
                {
					childImageView.SetImageBitmap(childImageViewTag.onBmp);
                    SetOptionValue(childImageViewTag.position);
				}
            }
            else
            {
				if (childImageViewTag.offBmp != null)
                {
                    childImageView.SetImageBitmap(childImageViewTag.offBmp);
                    SetOptionValue(-1);
				}
            }

			childImageView.Invalidate();

			childImageViewTag.isSelected = !childImageViewTag.isSelected;
			childImageView.Tag = new JavaLangObjectWrapper<ChildImageViewTag>(childImageViewTag);
		}

        /// <summary>
        /// Runs after each image load and acts only once all of them are done. For example, 3 tiles
        /// need 6 loads. It then shows the on bitmap for the tile at childActivePosition and marks
        /// it selected; with -1 nothing is selected.
        /// </summary>
        public void SetDefaultValue(int _imageDownloadCount)
        {
			if (_imageDownloadCount == listChildImageNodes.Count * 2) 
			{
				activity.RunOnUiThread(() =>
				{
					int activePos = 0;
					listChildImageViews.ForEach((_childImageView) =>
                    {
						var childImageViewTag = ((JavaLangObjectWrapper<ChildImageViewTag>)_childImageView.Tag).Value;
                        if (this.childActivePosition != -1)
                        {
                            if (this.childActivePosition == activePos)
                            {
                                _childImageView.SetImageBitmap(childImageViewTag.onBmp);
								// Both form keys are written through SetOptionValue.
								SetOptionValue(this.childActivePosition);
								childImageViewTag.isSelected = true;
                                _childImageView.Invalidate();
                                flowLayoutView.RequestLayout();
                            }
                        }
						activePos++;
                    });
				});
			}
        }

		/// <summary>
		/// Writes or clears the two form entries for this picker. For example, with ID "q1" and
		/// position 2, FormValues["q1"] becomes the third image's Uri and
		/// FormValues["q1ActivePosition"] becomes "2"; position -1 removes both keys.
		/// </summary>
		public void SetOptionValue(int position)
		{
			this.childActivePosition = position;
			if (position != -1)
			{
				var node = this.listChildImageNodes[position] as Node.Media.Image;
				app.FormValues[nodeOptionPicker.ID] = node.Uri;
				app.FormValues[nodeOptionPicker.ID + "ActivePosition"] = position.ToString();
			}
			else
			{
				app.FormValues.Remove(nodeOptionPicker.ID);
				app.FormValues.Remove(nodeOptionPicker.ID + "ActivePosition");
			}
		}

		/// <summary>
		/// Resolves the image for one state ("off" uses Uri, any other value uses AlternateUri) to
		/// a local file, downloading it on first use. The file name is the MD5 of the escaped URI
		/// plus ".png" in the Personal folder, so the same URI maps to the same file on later runs.
		/// A failed download returns before SetOptionPickerImageViewImages, so it does not add to
		/// imageDownloadCount; other exceptions are swallowed by the outer catch.
		/// </summary>
		public async Task GetOptionPickerImageViewImages(ChildImageViewTag childImageViewTag, string state, ICoreActivity _activity, ImageView imgView, int _imgViewWidthPx, int _imgViewHeightPx = 0, bool _optimiseImage = false)
		{ 
			try
			{
				string imgUri;

				if (state == "off")
				{
					imgUri = System.Uri.EscapeUriString(childImageViewTag.node.Uri);
				}
				else
				{
					imgUri = System.Uri.EscapeUriString(childImageViewTag.node.AlternateUri);
				}

				var baseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				var hashedFilename = Utilities.Security.GenerateMD5(imgUri) + ".png";
				var strCachedFilePath = System.IO.Path.Combine(baseDir, hashedFilename);
				var imgFile = new System.IO.FileInfo(strCachedFilePath);

				if (false == imgFile.Exists)
				{
					//load image from webservice
					var webClient = new WebClient();
					var url = new System.Uri(imgUri);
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
					catch (System.Exception ex)
					{
						Utilities.ConsoleLog(ex.ToString());
						return;
					}

					// The bytes are written to disk before decoding, so the decode step always
					// reads from the cached file.
					var fs = new System.IO.FileStream(strCachedFilePath, System.IO.FileMode.Create);
					await fs.WriteAsync(bytes, 0, bytes.Length);
					fs.Close();

					await SetOptionPickerImageViewImages(childImageViewTag, state, _activity, imgView, strCachedFilePath, hashedFilename, _imgViewWidthPx, _imgViewHeightPx, _optimiseImage); 
				}
				else
				{
					await SetOptionPickerImageViewImages(childImageViewTag, state, _activity, imgView, strCachedFilePath, hashedFilename, _imgViewWidthPx, _imgViewHeightPx, _optimiseImage);
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Gets the bitmap from app.BitmapCache (keyed by file path) or decodes the file and caches
		/// it, then stores it in the tag for the given state. Only the off bitmap is put on screen
		/// here, on the UI thread. SetDefaultValue is called even if decoding threw, with the count
		/// not incremented.
		/// </summary>
		public async Task SetOptionPickerImageViewImages(ChildImageViewTag childImageViewTag, string state, ICoreActivity _activity, ImageView _imgView, string _strCachedFilePath, string hashedFilename, int _imgViewWidthPx, int _imgViewHeightPx, bool _optimiseImage)
		{
			app = (CoreApplication)((Android.App.Activity)_activity).Application;
			try
			{
				Bitmap bitmap = null;
				if (app != null && app.BitmapCache.ContainsKey(_strCachedFilePath))
				{
					bitmap = app.BitmapCache[_strCachedFilePath];
				}

				if (bitmap == null)
				{
					if (_optimiseImage)
					{
						//decode image file path
						var options = new BitmapFactory.Options();
						// The first decode reads only the image dimensions, so the full bitmap is
						// not loaded just to size it.
						options.InJustDecodeBounds = true;

						await BitmapFactory.DecodeFileAsync(_strCachedFilePath, options);

						//resize the image
						var resizeRatio = (float)options.OutWidth / (float)_imgViewWidthPx;
						var imageViewHeight = System.Convert.ToInt32((float)(options.OutHeight) / resizeRatio);

						options.InSampleSize = BrowserViewHelper.CalculateInSampleSize(options, _imgViewWidthPx, imageViewHeight);
						options.InJustDecodeBounds = false;

						bitmap = await BitmapFactory.DecodeFileAsync(_strCachedFilePath, options);
					}
					else
					{
						bitmap = await BitmapFactory.DecodeFileAsync(_strCachedFilePath);
					}

					if (app != null)
						app.BitmapCache[_strCachedFilePath] = bitmap;
				}

				if (state == "off")
				{
					childImageViewTag.offBmp = bitmap;
				}
				else
				{
					childImageViewTag.onBmp = bitmap;
				}

				if (state == "off")
				{
					activity.RunOnUiThread(delegate
					{
						_imgView.SetImageBitmap(bitmap);
					});
				}

				imageDownloadCount++;
			}
			catch (System.Exception)
			{
			}

			SetDefaultValue(imageDownloadCount);
		}

		/// <summary>
		/// Replaces the node and rebuilds the tiles on the UI thread, which resets
		/// childActivePosition only through later selections; any exception is swallowed.
		/// </summary>
		public override void UpdateContent(INode _node)
		{
			try
			{
				this.node = _node;
				this.nodeOptionPicker = this.node as Node.FormControls.OptionPicker;

				FragmentViewTag viewTag = new FragmentViewTag(node, this.tagName);
				this.fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(viewTag);

				activity.RunOnUiThread(() =>
				{
					SetUpView();
				});
			}
			catch { }
		}

		public override void OnResume()
		{
			base.OnResume();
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
	}
}
