/*
 * Shows one node's name in a page layout and styles the container from the node's cell styles and
 * the parent width. newInstance sets fields directly, and OnCreateView falls back on
 * RestoreStateFromBundle and the saved "pagingCount" when the fragment is recreated. OnAttach must
 * run first, because OnCreateView reads the activity it stores. Tapping the view removes this
 * fragment, with a fade, through the child fragment manager of the fragment tagged "list".
 */
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V4.App;

using XmlNode = System.Xml.XmlNode;
using Org.Json;

namespace Core
{
	public class Pager_Fragment : Browser_Base_Fragment
	{
		public CoreApplication app;
		public float parentWidthPx = 0f;
		BrowserViewHelper.CellStyle cellStyles;

		public static Pager_Fragment newInstance(INode _node, string _tagName, int _pagingCount, float _parentWidthPx = 0f)
		{
			Pager_Fragment _fragment = new Pager_Fragment();
			_fragment.node = _node;
			_fragment.tagName = _tagName;
			_fragment.pagingCount = _pagingCount;
			_fragment.parentWidthPx = _parentWidthPx;
			return _fragment;
		}

		int pagingCount = 0;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			app = (CoreApplication)activity.Application;
			fragmentView = inflater.Inflate(Resource.Layout.page_fragment_layout, container, false);

			RestoreStateFromBundle(bundle, app);

			// With no node, the bare inflated layout is returned with no text, styles, click
			// handler or tag.
			if (node == null)
			{
				return fragmentView;
			}

			// A count passed to newInstance takes priority; the saved value is read only when the
			// count is still 0.
			if (pagingCount == 0 && bundle != null)
			{
				pagingCount = bundle.GetInt("pagingCount");
			}

			TextView _text = fragmentView.FindViewById<TextView>(Resource.Id.textPageCount);
			_text.Text = node.Name;

			cellStyles = new BrowserViewHelper.CellStyle(node);
			BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

			// Looked up once while the view is built and captured by the click handler. A fragment
			// under "list" that is not a CoreListFragment throws InvalidCastException here.
			CoreListFragment parentListFragment = (CoreListFragment)activity.SupportFragmentManager.FindFragmentByTag("list");

			fragmentView.Click += (sender, args) =>
			{
				FragmentTransaction ft = parentListFragment.ChildFragmentManager.BeginTransaction();
				ft.SetTransition(FragmentTransaction.TransitFragmentFade);
				ft.Remove(this);
				ft.Commit();
			};

			SetUpView();

			FragmentViewTag fragTag = new FragmentViewTag(node, tagName);
			// View.Tag takes a Java object, so the managed FragmentViewTag is wrapped before it is
			// stored.
			fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragTag);

			return fragmentView;
		}

		// Called from OnCreateView() method
		public void SetUpView()
		{
		}

		public override void UpdateContent(INode _node)
		{
		}

		public override void OnAttach(Android.App.Activity _activity)
		{
			base.OnAttach(_activity);
			activity = (ABS_Browser_Activity)_activity;
		}

		public override void OnActivityCreated(Bundle p0)
		{
			base.OnActivityCreated(p0);
		}
	}
}
