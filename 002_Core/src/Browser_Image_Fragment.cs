using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using Java.Net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Java.Lang;
using Exception = System.Exception;
using Uri = Android.Net.Uri;
using System.Threading.Tasks;

namespace Core
{
    public class Browser_Image_Fragment : Browser_Base_Fragment
    {
        /// <summary>
        /// Filled from the ConfirmationMessage tag. While it is empty, a tap goes straight to
        /// Submit without a dialog.
        /// </summary>
        string strConfirmationMessage = string.Empty;
        public CoreApplication app;
        public Node.Media.Image nodeImage;
        public ImageView imgView;
        /// <summary>
        /// Set by the collapse condition in OnCreateView; it only takes effect when LinkUri is
        /// empty.
        /// </summary>
        bool isCollapseTrigger = false;

        private float parentWidthPx;
      
        

        /// <summary>
        /// Kept from OnCreateView so that SetUpView(true) can inflate a replacement layout against
        /// the same parent.
        /// </summary>
        public ViewGroup fragContainer;
        private LinearLayout layoutWidth;
        private Android.App.AlertDialog.Builder dialog;
        private BrowserViewHelper.CellStyle cellStyles;
        /// <summary>
        /// Width in pixels left inside the container styling; SetUpView uses it as the image width.
        /// </summary>
        public int innerWidthPx;
        

        public static Browser_Image_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            Browser_Image_Fragment fragment = new Browser_Image_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;
            fragment.parentWidthPx = _parentWidthPx;

            return fragment;
        }



        public override void OnAttach(Android.App.Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)Activity.Application;

            fragmentView = inflater.Inflate(Resource.Layout.Fragment_Image, container, false);
            RestoreStateFromBundle(bundle, app);
            // Only Image nodes are set up; for any other node the inflated layout is returned with
            // nothing wired.
            if (node != null && node as Node.Media.Image != null)
            {

                //check for javascript property
                if (node.Tags != null && node.Tags.ContainsKey("Node.HasJavascript") && node.Tags["Node.HasJavascript"] == "1")
                {
                    // The evaluated node replaces the current one for everything below, and the
                    // flag tells OnResume to evaluate it again later.
                    node = Utilities.EvaluateNodeJavascript(app, node, null, 0);
                    hasEvaluatedJavascript = true;
                }

                // Because && binds tighter than ||, this is true when the node has tags, a SetID
                // and the type "parent", or whenever the type is "hybrid" on its own.
                if (node.HasTags() && node.HasTag("Style.Cell.Collapse.SetID") && node.HasTag("Style.Cell.Collapse.Type") && node.GetTag("Style.Cell.Collapse.Type") == "parent" || node.GetTag("Style.Cell.Collapse.Type") == "hybrid")
                {
                    isCollapseTrigger = true;
                }

                layoutWidth = fragmentView.FindViewById<LinearLayout>(Resource.Id.m_layout_width);
                nodeImage = node as Node.Media.Image;
                fragContainer = container;
                cellStyles = new BrowserViewHelper.CellStyle(node);
                // Must run before SetUpView, which reads innerWidthPx, and before
                // CalculateFragmentHeight, which reads cellStyles.
                innerWidthPx = BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

                SetUpView(false);

                //for confirmation prompt
                if (node.HasTag("ConfirmationMessage"))
                {
                    strConfirmationMessage = node.GetTag("ConfirmationMessage");
                }
                // A link takes priority, so a node with both a LinkUri and a collapse type only
                // navigates. OnDestroy repeats this same test when unsubscribing.
                if (!string.IsNullOrEmpty(nodeImage.LinkUri))
                {
                    imgView.Click += imgView_Navigate;
                }
                else if (isCollapseTrigger)
                {
                    imgView.Click += imgView_Collapse;
                }
                if (node.HasTag("Style.Accessibility.Label"))
                {
                    imgView.ContentDescription = node.Tags["Style.Accessibility.Label"];
                }

                CheckPinning();


                // Replaces the dictionary tag that SetUpView has just put on the view.
                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

            }

            return fragmentView;
        }

        /// <summary>
        /// With a confirmation message, OK runs Submit and Cancel only dismisses the dialog;
        /// without a message, Submit runs straight away.
        /// </summary>
        void imgView_Navigate(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(strConfirmationMessage))
            {
                dialog = new Android.App.AlertDialog.Builder(this.Activity);
                dialog.SetTitle(app.Localisation.GetStringWithKey("AreYouSure"));
                dialog.SetMessage(strConfirmationMessage);

                dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btnConfirm, de) =>
                {

                    Submit();

                });

                dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, de) =>
                {

                    ((Android.App.AlertDialog)btn).Dismiss();

                });

                dialog.Show();

            }
            else
            {
                Submit();
            }

        }

        void Submit() {

            if (!string.IsNullOrEmpty(nodeImage.LinkUri) && nodeImage.LinkUri.StartsWith("internal://"))
            {

                 INode nodeOrderable;
                    CoreListFragment bucketFragment = null;
                    INode nodeOrderableIncrement;
                    CoreListFragment bucketFragmentIncrement;
                    INode nodeOrderableDecrement;
                    CoreListFragment bucketFragmentDecrement;


                switch (nodeImage.LinkUri)
                {

                    //-------------------------BUCKET ACTIONS----/ /
                    case "internal://bucketaction/add":



                        // While DisableBucketSubmission holds any text, adding is skipped
                        // entirely.
                        if (string.IsNullOrEmpty(app.DisableBucketSubmission))
                        {

                            nodeOrderable = app.NodeStore.NodeWithID(node.ParentID);

                            if (nodeOrderable as Node.Orderable != null)
                            {
                                try
                                {
                                    // The list fragment is the direct parent when that cast
                                    // succeeds; if the cast throws, the grandparent is tried
                                    // instead.
                                    bucketFragment = (CoreListFragment)ParentFragment;
                                }
                                catch
                                {
                                    bucketFragment = (CoreListFragment)ParentFragment.ParentFragment;
                                }
                         

                                if (bucketFragment != null)
                                {
                                    // A MaximumBucketItems of 0 means there is no limit. Otherwise
                                    // an add is allowed while pending plus the count to add is at
                                    // most the limit: with a limit of 10 and 7 pending, adding 3
                                    // gives 10 and goes ahead, while adding 4 gives 11 and shows
                                    // the snackbar.
                                    if(app.MaximumBucketItems != 0){

                                        // The bucket used is the one whose ID matches the root
                                        // node's Bucket.ID tag.
                                        IBucket nodeBucket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);
                                        int pendingBucketItems = nodeBucket.Count();


                                        if(pendingBucketItems + activity.orderableToAddCount <= app.MaximumBucketItems){                                           
                                            Bucket.AddOrderableToBasket((Node.Orderable)nodeOrderable, bucketFragment, app, activity, activity.orderableToAddCount);
                                        } else {
                                            // The snackbar stays up until OK is tapped; its action
                                            // has an empty body, so tapping it only dismisses the
                                            // snackbar.
                                            Android.Support.Design.Widget.Snackbar.Make(fragmentView, string.Format(app.Localisation.GetStringWithKey("MaxBucketItems"), app.MaximumBucketItems), Android.Support.Design.Widget.Snackbar.LengthIndefinite)
                                            .SetAction(app.Localisation.GetStringWithKey("OK"), (Android.Views.View view) => {})
                                            .Show();   
                                        }


                                    } else {
                                        Bucket.AddOrderableToBasket((Node.Orderable)nodeOrderable, bucketFragment, app, activity, activity.orderableToAddCount);
                                    }

                         
                                }

                            }

                        }

 
                        break;

 
                    case "internal://bucketaction/count/increment":


                        nodeOrderableIncrement = app.NodeStore.NodeWithID(node.ParentID);

                        if (nodeOrderableIncrement as Node.Orderable != null)
                        {
                            try
                            {
                                bucketFragmentIncrement = (CoreListFragment)ParentFragment;
                            }
                            catch
                            {
                                bucketFragmentIncrement = (CoreListFragment)ParentFragment.ParentFragment;
                            }

                            if (bucketFragmentIncrement != null)
                            {

                                // This uses a strict less-than, so the count only rises while
                                // there is room. With a limit of 10 and 7 pending, a count of 2
                                // gives 9, which is below 10, so it goes up to 3; at 3 the sum is
                                // 10 and nothing happens.
                                if (app.MaximumBucketItems != 0)
                                {

                                    IBucket nodeBucket = app.Buckets.FirstOrDefault(b => b.ID == activity.nodeRoot.Tags["Bucket.ID"]);

                                    int pendingBucketItems = nodeBucket.Count();

                                    if (pendingBucketItems + activity.orderableToAddCount < app.MaximumBucketItems)
                                    {
                                        Bucket.IncrementOrderableToAdd((Node.Orderable)nodeOrderableIncrement, bucketFragmentIncrement, app, activity);
                                    }
                                } else {
                                    Bucket.IncrementOrderableToAdd((Node.Orderable)nodeOrderableIncrement, bucketFragmentIncrement, app, activity);
                                }

                            }
                        }

                        break;


                    // Decrementing has no limit check.
                    case "internal://bucketaction/count/decrement":

                        nodeOrderableDecrement = app.NodeStore.NodeWithID(node.ParentID);

                        if (nodeOrderableDecrement as Node.Orderable != null)
                        {
                            try
                            {
                                bucketFragmentDecrement = (CoreListFragment)ParentFragment;
                            }
                            catch
                            {
                                bucketFragmentDecrement = (CoreListFragment)ParentFragment.ParentFragment;
                            }

                            if (bucketFragmentDecrement != null)
                            {

                                Bucket.DecrementOrderableToAdd((Node.Orderable)nodeOrderableDecrement, bucketFragmentDecrement, app, activity);

                            }
                        }


                        break;

                    case "internal://back":
                        Activity.Finish();
                        break;

                    case "internal://home":
                        // Sets ReturnToRoot before finishing; the back case only finishes the
                        // activity.
                        app.ReturnToRoot = true;
                        Activity.Finish();
                        break;

                    default:

                        NavigationProcessor.StartNavigationIntent(nodeImage, activity);
                        break;


                }
  

            }
            else
            {
                NavigationProcessor.StartNavigationIntent(nodeImage, activity);
            }

        }
        /// <summary>
        /// The collapse set is named by the node's Style.Cell.Collapse.SetID tag.
        /// </summary>
        void imgView_Collapse(object sender, System.EventArgs e)
        {
            AddCollapseTrigger(node.GetTag("Style.Cell.Collapse.SetID"));
        }
        /// <summary>
        /// The whole body sits in one try, so a failure at any step silently skips every step after
        /// it.
        /// </summary>
        public void SetUpView(bool reinflateView = false)
        {


            try
            {

                if (nodeImage == null && node != null) nodeImage = node as Node.Media.Image;
                
                Dictionary<string, Node.Media.Image> viewTag;


                // The new layout is inflated against fragContainer but not attached to it, because
                // attachToRoot is false.
                if (reinflateView)
                {
                    LayoutInflater inflater = (LayoutInflater)fragmentView.Context.GetSystemService(Context.LayoutInflaterService);
                    fragmentView = inflater.Inflate(Resource.Layout.Fragment_Image, fragContainer, false);
                }

                // In OnCreateView this dictionary tag is overwritten afterwards by a
                // FragmentViewTag. In UpdateContent this assignment comes after the
                // FragmentViewTag one, so the dictionary is the tag that remains.
                viewTag = new Dictionary<string, Node.Media.Image>(){ 
                        {"node.media.image", nodeImage}
                    };


                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<Dictionary<string, Node.Media.Image>>(viewTag);

                imgView = fragmentView.FindViewById(Resource.Id.m_imageView_image) as ImageView;


                // The height follows the image's aspect ratio: an 800x600 image in a 400 px
                // container gives a ratio of 0.75 and a height of 300 px. If SizeX is 0, the ratio
                // is infinite or NaN, Convert.ToInt32 throws, and the catch ends setup without an
                // image.
                float ratio = (float)nodeImage.SizeY / (float)nodeImage.SizeX;
                int imageViewWidthPx = Convert.ToInt32(innerWidthPx);

                int imageViewHeightPx = Convert.ToInt32((ratio * imageViewWidthPx));

                imgView.LayoutParameters.Width = imageViewWidthPx;
                imgView.LayoutParameters.Height = imageViewHeightPx;
                imgView.RequestLayout();


                string imgUri = nodeImage.Uri;

                //<-- custom styling for main cell fragment containers
                if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.ImageView.BackgroundColor"))
                {
                    imgView.SetBackgroundColor(Android.Graphics.Color.ParseColor(node.Tags["Style.Cell.ImageView.BackgroundColor"]));
                }
                //-->


                //---> resize the containing row height (if multiple children present in row) based on the height of this image fragment on launch
                if (ParentFragment.GetType() == typeof(Browser_Row_Fragment))
                {

                    // Reached only when the parent is exactly a Browser_Row_Fragment; a null
                    // ParentFragment throws at that type check and ends setup through the catch.
                    Browser_Row_Fragment row = (Browser_Row_Fragment)ParentFragment;

                    // When the row has more than one child, its minimum height is raised to the
                    // image height plus the vertical margin and padding, but only if that total
                    // exceeds RowMinimumHeight. It is never lowered here.
                    if (row.ChildFragmentCount > 1)
                    {
                        int heightTotal = (imageViewHeightPx + CalculateFragmentHeight(cellStyles));

                        if (heightTotal > row.RowMinimumHeight)
                        {

                            View rowView = row.fragmentView;
                            rowView.SetMinimumHeight(heightTotal);

                        }
                    }
                }




                if (imgUri.StartsWith("base64://", StringComparison.InvariantCulture))
                {

                     try {

                        string base64Jpg = imgUri.Split(new[] { "base64://" }, StringSplitOptions.None)[1];
                        Android.Graphics.Bitmap bitmapFromBase64 = Utilities.DecodeBase64JpgToBitmap(base64Jpg);


                        if(bitmapFromBase64 != null){
                            // The bitmap is applied through RunOnUiThread so that the view is only
                            // changed on the UI thread.
                            activity.RunOnUiThread(() => {
                                imgView.SetImageBitmap(bitmapFromBase64);
                                imgView.Invalidate();
                                imgView.RequestLayout();
                            });

                        }
                       


                    } catch {

                    }

                } else {
                    // Unlike the base64 path, the download passes both the computed width and the
                    // computed height.
                    Task downloadImageTask = new Task(async () =>
               {
                   await BrowserViewHelper.GetImageViewImage(activity, imgView, imgUri, imageViewWidthPx, imageViewHeightPx, true);
               });
                    downloadImageTask.Start();
                }


                // While the tag is present, each setup loads the AlphaAlways animation and starts
                // it on the image.
                if (nodeImage.HasTags() && nodeImage.HasTag("Style.Cell.MakePulse"))
                {

                    Android.Views.Animations.Animation animation = Android.Views.Animations.AnimationUtils.LoadAnimation(activity, Resource.Animation.AlphaAlways);
                    imgView.StartAnimation(animation);


                }

            }
            catch (Exception ex)
            {
            }


        }

        /// <summary>
        /// Adds the second and fourth entries of the margin and padding tuples, with a null tuple
        /// counting as 0. For example, margin (0,8,0,8) and padding (0,4,0,4) give 24.
        /// </summary>
        public int CalculateFragmentHeight(BrowserViewHelper.CellStyle cellStyles)
        {
            Tuple<int, int, int, int> tupleMargin = BrowserViewHelper.HandsetSpacingSet(activity.activityWidthPx, cellStyles.strStyleCellMargin);
            Tuple<int, int, int, int> tuplePadding = BrowserViewHelper.HandsetSpacingSet(activity.activityWidthPx, cellStyles.strStyleCellPadding);

            int yMargin = 0;
            int yPadding = 0;

            if (tupleMargin != null) yMargin = tupleMargin.Item2 + tupleMargin.Item4;
            if (tuplePadding != null) yPadding = tuplePadding.Item2 + tuplePadding.Item4;

            return (yMargin + yPadding);

        }

        /// <summary>
        /// Does not reinflate the view: nodeImage is replaced here, and SetUpView resizes and
        /// reloads the existing image view on the UI thread.
        /// </summary>
        public override void UpdateContent(INode _node)
        {

            try
            {

                node = _node;
                nodeImage = node as Node.Media.Image;

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                activity.RunOnUiThread(() =>
                {
                    // Passes false so the view already on screen is restyled in place.
                    SetUpView(false);
                });
            }
            catch (Exception ex)
            {

            }

        }


        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);

        }

        /// <summary>
        /// Unsubscribes using the same LinkUri-then-collapse test as the subscription, so the
        /// handler removed is the one that was added; any failure is ignored.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            try
            {
                if (!string.IsNullOrEmpty(nodeImage.LinkUri))
                {
                    imgView.Click -= imgView_Navigate;
                }
                else if (isCollapseTrigger)
                {
                    imgView.Click -= imgView_Collapse;
                }

            }
            catch { }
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

            try
            {
                // fragmentIsActive is still false on the first resume after creation, so this only
                // runs when the fragment comes back later. The node is then reloaded from
                // NodeStore by ID and evaluated again before UpdateContent redraws it.
                if (hasEvaluatedJavascript)
                {
                    if (fragmentIsActive)
                    {
                        INode storedNode = app.NodeStore.NodeWithID(node.ID);
                        node = Utilities.EvaluateNodeJavascript(app, storedNode, null, 0);
                        UpdateContent(node);
                    }
                }
            }
            catch { }

            // Set after the check, which is why the first resume never evaluates the node again.
            fragmentIsActive = true;
        }


    }
}
