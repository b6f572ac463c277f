/*
 * A fragment that occupies vertical space in a browser layout. newInstance stores the node, tag
 * name, height and height metric in fields. OnCreateView inflates the spacer layout, finds
 * layout_parent and tags the view with the node. UpdateContent does nothing, so the spacer does
 * not change after creation.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Support.V4.App;

using static Core.Utilities;


namespace Core
{
	public class Browser_VerticalSpacer_Fragment : Browser_Base_Fragment
	{ 
		public CoreApplication app;
		private LinearLayout layoutParent;
		/// <summary>
		/// Stored from newInstance together with heightMetric.
		/// </summary>
		private int verticalHeight;
		private string heightMetric;
		private float parentWidthPx;
		private LinearLayout layoutContent;
		private TextView txtBrowserLabel;
		public string text;

		public static Browser_VerticalSpacer_Fragment newInstance(INode _node, string _tagName, int _verticalHeight, string _heightMetric, float _parentWidthPx = 0)
		{
			var fragment = new Browser_VerticalSpacer_Fragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			fragment.parentWidthPx = _parentWidthPx;
			fragment.verticalHeight = _verticalHeight;
			fragment.heightMetric = _heightMetric;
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
			this.fragmentView = inflater.Inflate(Resource.Layout.fragment_verticalspacer, container, false);
			RestoreStateFromBundle(bundle, app);

			if (node != null)
			{
				this.layoutParent = this.fragmentView.FindViewById(Resource.Id.layout_parent) as LinearLayout;
				FragmentViewTag viewTag = new FragmentViewTag(node, this.tagName);
				this.fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(viewTag);

			}

			return fragmentView;
		}

		/// <summary>
		/// Left empty, so node updates have no effect on this spacer.
		/// </summary>
		public override void UpdateContent(INode _node)
		{      

		}

		public override void OnActivityCreated(Bundle p0)
		{
			base.OnActivityCreated(p0);
		}
	}
}
