/*
 * Shows a two-image on/off toggle in a form row and keeps its value in the application's form
 * values under the node's ID. OnCreateView sizes both image views from the fragment width and the
 * node's aspect ratio and loads their images in background tasks. It then settles the starting
 * state and shows exactly one image. Tapping the visible image flips the state, writes the
 * matching value and swaps the views. PostBackToServer fetches nodes for a query and then either
 * shows a toast or replaces the browser activity's root and children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using static Core.Node.Internal;
using static Core.Node.FormControls;

namespace Core
{
    public class ImageToggleFragment_v2 : BaseFragment_v2
    {
        public ImageToggle nodeImageToggle;
        /// <summary>
        /// False until the first OnResume, so the form-value refill there only runs on later
        /// resumes.
        /// </summary>
        public bool fragmentIsActive = false;
        /// <summary>
        /// True means the On image is visible. SetUpToggleValue sets it and each click flips it.
        /// </summary>
        private bool boolState = false;
        private ImageView imgViewOff, imgViewOn;

        private int imageViewWidthPx, imageViewHeightPx;

        public ImageToggleFragment_v2()
        {
        }

        /// <summary>
        /// Copies the node and the row sizing onto a new fragment before it is attached.
        /// </summary>
        public static ImageToggleFragment_v2 newInstance(INode node, float parentRowWidth, int nodePercentageWidth)
        {
            ImageToggleFragment_v2 fragment = new ImageToggleFragment_v2();
            fragment.node = node;
            fragment.rowWidth = parentRowWidth;
            fragment.nodePercentageWidth = nodePercentageWidth;
            return fragment;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutInt("imageViewWidthPx", imageViewWidthPx);
            savedInstanceState.PutInt("imageViewHeightPx", imageViewHeightPx);
            base.OnSaveInstanceState(savedInstanceState);
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must run first, because the code below adds views to layoutInner and reads
            // fragIntWidthPx.
            View baseView = InitialiseBaseLayout(inflater, container, savedInstanceState);
            try
            {
                // If the node is not an ImageToggle, its first use below throws and the catch logs
                // it. The base view is then returned without images.
                nodeImageToggle = node as ImageToggle;

                imgViewOff = new ImageView(Context);
                imgViewOff.Id = View.GenerateViewId();
                layoutInner.AddView(imgViewOff);

                imgViewOn = new ImageView(Context);
                imgViewOn.Id = View.GenerateViewId();
                layoutInner.AddView(imgViewOn);

                // A restored fragment computes the size again for the current width.
                float ratio = (float)nodeImageToggle.SizeY / (float)nodeImageToggle.SizeX;
                // With SizeX 200 and SizeY 100 the ratio is 0.5, so a 300 px wide fragment gets
                // 300 by 150 px images.
                imageViewWidthPx = Convert.ToInt32(fragIntWidthPx);
                imageViewHeightPx = Convert.ToInt32(ratio * imageViewWidthPx);

                // AddView above gave each view default layout parameters, so LayoutParameters is
                // not null here.
                imgViewOff.LayoutParameters.Width = imageViewWidthPx;
                imgViewOff.LayoutParameters.Height = imageViewHeightPx;

                imgViewOn.LayoutParameters.Width = imageViewWidthPx;
                imgViewOn.LayoutParameters.Height = imageViewHeightPx;

                if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.CenterVertically"))
                {
                    this.layoutInner.SetVerticalGravity(GravityFlags.CenterVertical);
                }

                if (node.HasTags() && node.Tags.ContainsKey("Style.Accessibility.Label.On"))
                {
                    imgViewOn.ContentDescription = node.Tags["Style.Accessibility.Label.On"];
                }

                if (node.HasTags() && node.Tags.ContainsKey("Style.Accessibility.Label.Off"))
                {
                    imgViewOff.ContentDescription = node.Tags["Style.Accessibility.Label.Off"];
                }

                SetUpView(imgViewOff, imgViewOn, imageViewWidthPx, imageViewHeightPx);
                // The value is resolved before ToggleImageViews, which reads boolState.
                SetUpToggleValue();
                ToggleImageViews();

                // The Off image is visible only while boolState is false, so clicking it always
                // turns the toggle on and stores OnValue; the On image below does the opposite.
                imgViewOff.Click += (sender, e) =>
                {
                    this.boolState = !this.boolState;
                    app.FormValues[nodeImageToggle.ID] = nodeImageToggle.OnValue;

                    ToggleImageViews();
                };

                imgViewOn.Click += (sender, e) =>
                {
                    this.boolState = !this.boolState;   
                    app.FormValues[nodeImageToggle.ID] = nodeImageToggle.OffValue;

                    ToggleImageViews();
                };
            }
            catch (Exception ex)
            {
                Log.Error("ImageToggleFragment_v2", ex.ToString());
            }

            return baseView;
        }


        public void SetUpToggleValue()
        {
            // The default is the negation of the node's State. A non-empty saved value overrides
            // it, and any value other than OnValue reads as off.
            this.boolState = !nodeImageToggle.State;

            string val = app.FormValues.ContainsKey(nodeImageToggle.ID) ? app.FormValues[nodeImageToggle.ID] : string.Empty;
            if (!string.IsNullOrEmpty(val))
            {
                boolState = nodeImageToggle.OnValue == val;
            }
            else
            {
                val = boolState ? nodeImageToggle.OnValue : nodeImageToggle.OffValue;
            }

            // Writing back gives the form a value for this node even when none was saved.
            app.FormValues[nodeImageToggle.ID] = val;
        }

        public void ToggleImageViews()
        {
            baseActivity.RunOnUiThread(() => {
                imgViewOff.Visibility = this.boolState ? ViewStates.Gone : ViewStates.Visible;
                imgViewOn.Visibility = !this.boolState ? ViewStates.Gone : ViewStates.Visible;
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            // On a resume after the first one, if the form value has been removed, it is restored
            // from the current state.
            if (fragmentIsActive && app.FormValues != null)
            {
                if (!app.FormValues.ContainsKey(nodeImageToggle.ID))
                {
                    if (boolState)
                        app.FormValues[nodeImageToggle.ID] = nodeImageToggle.OnValue;
                    else
                        app.FormValues[nodeImageToggle.ID] = nodeImageToggle.OffValue;
                }
            }
            fragmentIsActive = true;
        }

        public void SetUpView(ImageView imgViewOff, ImageView imgViewOn, int imageViewWidthPx, int imageViewHeightPx)
        {
            // Both images load on separately started tasks, and this method returns before either
            // load finishes.
            var nativeTask = new Task(async () =>
            {
                await BrowserViewHelper.GetImageViewImage(baseActivity, imgViewOff, nodeImageToggle.OffImageUri, imageViewWidthPx, imageViewHeightPx, true);
                
            });
            nativeTask.Start();

            var nativeTask2 = new Task(async () =>
            {
                await BrowserViewHelper.GetImageViewImage(baseActivity, imgViewOn, nodeImageToggle.OnImageUri, imageViewWidthPx, imageViewHeightPx, true);

            });
            nativeTask2.Start();
        }

        public void PostBackToServer(string strQuery)
        {
            var activity = (ABS_Browser_Activity)baseActivity;

            // The first result decides the branch: a SimpleResponse or an Error is shown by its
            // Name. Any other result set is treated as a tree and loaded into the activity.
            NodeFactory.FetchNodesWithPartUri(activity, strQuery, async (IEnumerable<INode> results) =>
            {
                if (results != null && results.Count() > 0)
                {
                    if (results.FirstOrDefault() is SimpleResponse)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            Android.Widget.Toast.MakeText(activity, results.FirstOrDefault().Name.ToString(), ToastLength.Short).Show();
                        });
                    }
                    else if (results.FirstOrDefault() is Node.Internal.Error)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            Android.Widget.Toast.MakeText(activity, results.FirstOrDefault().Name, ToastLength.Long).Show();
                        });
                    }
                    else
                    {
                        // Single throws unless exactly one node has an empty ParentID.
                        activity.nodeRoot = results.Single(n => String.IsNullOrWhiteSpace(n.ParentID));
                        // Takes the direct children of the root, sorted by SortOrder then Name,
                        // and keeps the first node for each duplicate ID.
                        activity.listChildren = results.Where(n => n.ParentID == activity.nodeRoot.ID).OrderBy(n => n.SortOrder).ThenBy(n => n.Name).ToList().DistinctBy(n => (n.ID));

                        // The store is updated before the activity and its list fragment are
                        // refreshed on the UI thread.
                        await app.NodeStore.Add(results, true, false, false, true);

                        activity.RunOnUiThread(() => {
                            activity.SetActivityProperties(activity.nodeRoot);

                            // Looked up by the "list" tag; if no such fragment is attached, only
                            // the activity properties change.
                            CoreListFragment mList = (CoreListFragment)activity.SupportFragmentManager.FindFragmentByTag("list");
                            if (mList != null)
                            {
                                mList.UpdateViewData();
                            }
                        });
                    }
                }
            }, (ex) =>
            {
            });
        }

    }
}
