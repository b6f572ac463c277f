// Stand-in for the Android Support library's RecyclerView (v7) with its Adapter, ViewHolder,
// LayoutManager, LinearLayoutManager, ItemDecoration and DividerItemDecoration. Nothing scrolls off a
// screen here, so when an adapter is set the RecyclerView makes a view holder for every item and keeps
// their views as its children, in order.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	public class RecyclerView : ViewGroup
	{
		public RecyclerView (Context context) : base (context) { }
		public RecyclerView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		/// <summary>Makes and binds a view holder for every item (the children are their views).</summary>
		public virtual void SetAdapter (Adapter adapter)
		{
			RemoveAllViews ();
			if (adapter == null)
				return;
			for (int i = 0; i < adapter.ItemCount; i++) {
				var holder = adapter.OnCreateViewHolder (this, adapter.GetItemViewType (i));
				adapter.OnBindViewHolder (holder, i);
				if (holder.ItemView.Parent is ViewGroup old)
					old.RemoveView (holder.ItemView);
				AddView (holder.ItemView);
			}
		}

		// Every item is laid out as a child, so the layout manager has nothing to do.
		public virtual void SetLayoutManager (LayoutManager layout) { }

		public abstract class Adapter : Java.Lang.Object
		{
			protected Adapter () { }

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder (ViewHolder holder, int position);
			public virtual int GetItemViewType (int position) => 0;
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder (View itemView)
			{
				ItemView = itemView ?? throw new ArgumentException ("itemView may not be null");
			}

			public View ItemView { get; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			protected LayoutManager () { }
		}

		public abstract class ItemDecoration : Java.Lang.Object
		{
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager (Context context) { }
	}

	public class DividerItemDecoration : RecyclerView.ItemDecoration
	{
	}
}
