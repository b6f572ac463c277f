/*
 * Shows a geotag node as a static map image with a button that opens directions to the tagged
 * point. OnCreateView has to call SetUpView before wiring the button, because SetUpView looks up
 * the image view and the button and starts a map download sized to the container. The click
 * handler reads the device's last known location. With a location it opens a maps directions URL
 * through ACTION_VIEW; without one it shows a dialog that can open the system location settings.
 * UpdateContent swaps the node and reruns SetUpView, and the handler reads nodeGeoTag at click
 * time, so it follows the new coordinates.
 */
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
using Java.Lang;
using Exception = System.Exception;
using Uri = Android.Net.Uri;
using System.Threading.Tasks;

namespace Core
{
    public class Browser_GeoTagImage_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        public Node.GeoTag nodeGeoTag;
        public ImageView imgView;
        public Button btnNavigate;
        /// <summary>
        /// Parent width in pixels for SetContainerStyles; 0 unless newInstance is given one.
        /// </summary>
        private float parentWidthPx;

        public static Browser_GeoTagImage_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            Browser_GeoTagImage_Fragment fragment = new Browser_GeoTagImage_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;
            fragment.parentWidthPx = _parentWidthPx;

            return fragment;
        }
        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication) Activity.Application;

            fragmentView = inflater.Inflate(Resource.Layout.Fragment_GeoTagImage, container, false);
            RestoreStateFromBundle(bundle, app);
            if (node != null)
            {

                // The node must be a GeoTag, because SetUpView and the click handler read Lat,
                // Long and Name from nodeGeoTag.
                nodeGeoTag = node as Node.GeoTag;

                // Must run before the Click subscription below, because this call is what assigns
                // btnNavigate.
                SetUpView();

                btnNavigate.Click += (object sender, EventArgs e) =>
                {
             
                    // Exceptions from the location lookup, from starting an activity or from
                    // building the dialog are swallowed by the empty catch below.
                    try
                    {



                        // A null result leads to the dialog branch instead of directions.
                        Android.Locations.Location location = Core.GeoLocation.GeoLocationListener.GetLastKnownLocation();

                        if (location != null)
                        {
                            // The coordinates are written with a dot in every culture, and the
                            // string is passed to ACTION_VIEW as a maps URL.
                            var urlString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://maps.google.com/maps?saddr={0},{1}&daddr={2},{3}", location.Latitude, location.Longitude, nodeGeoTag.Lat, nodeGeoTag.Long);
                            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(urlString));


                            StartActivity(intent);
                        }
                        else
                        {
                            var dialog = new Android.App.AlertDialog.Builder(activity);
                            dialog.SetTitle(app.Localisation.GetStringWithKey("Information"));
                            dialog.SetMessage(app.Localisation.GetStringWithKey("LocationCannotBeEstablished"));
                            // The positive button opens the system location settings screen and
                            // then dismisses the dialog.
                            dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OpenSettings"), (s, ea) =>
                            {

                                Intent intentLocation = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                                StartActivity(intentLocation);

                                ((Android.App.AlertDialog)s).Dismiss();

                            });
                            dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (s, ea) =>
                            {

                                ((Android.App.AlertDialog)s).Dismiss();

                            });
                            dialog.Show();

                        }
                    }
                    catch (System.Exception)
                    {
                    }

                };

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            // The returned inner width sets both the image size and the width passed to the map
            // download.
            int innerWidthPx = BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

            imgView = fragmentView.FindViewById(Resource.Id.m_imageView_geoTagImage) as ImageView;
            btnNavigate = fragmentView.FindViewById(Resource.Id.m_button_close) as Button;

            // The marker label is the first character of Name, so Name must be non-empty. The map
            // centre and the marker both use the node's coordinates at zoom 16.
            string strUri = CoreApplication.HostOr(@"http://maps.google.com/") + "maps/api/staticmap?center=" + nodeGeoTag.Lat + "," + nodeGeoTag.Long + "&zoom=16&size=320x160&maptype=roadmap&mobile=true&markers=color:green|label:" + nodeGeoTag.Name.Substring(0,1) + "|" + nodeGeoTag.Lat + "," + nodeGeoTag.Long + "&sensor=false&shadow=false";

            imgView.LayoutParameters.Width = innerWidthPx;
            // The height is half the width, matching the 2:1 shape of the 320x160 map requested;
            // for example, 640 px wide gives 320 px high.
            imgView.LayoutParameters.Height = innerWidthPx / 2;

            // Start returns at once, and GetImageViewImage fills the view when the map arrives.
            Task downloadImageTask = new Task(async () =>
           {
               await BrowserViewHelper.GetImageViewImage(activity, imgView, strUri, innerWidthPx, 0, false);
           });
            downloadImageTask.Start();

        }

        /// <summary>
        /// The tag is refreshed before the restyle so that it carries the new node; exceptions
        /// raised while the new node is being set are swallowed.
        /// </summary>
        public override void UpdateContent(INode _node)
        {

            try
            {

                node = _node;
                nodeGeoTag = node as Node.GeoTag;

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();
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

        public override void OnResume()
        {
            base.OnResume();
        }




    }
}
