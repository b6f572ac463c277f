// Stand-in for the Android Support library's RecyclerView (v7) with its Adapter, ViewHolder,
// LayoutManager, LinearLayoutManager, ItemDecoration and DividerItemDecoration. Nothing scrolls off a
// screen here, so the RecyclerView makes a view holder for every item of its adapter and keeps their
// views as its children, in order; it does so again when an adapter is set or the adapter notifies a
// change.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	public class RecyclerView : ViewGroup
	{
		public const int NoPosition = -1;
		public const long NoId = -1;

		Adapter adapter;
		LayoutManager layoutManager;
		readonly List<ViewHolder> holders = new List<ViewHolder> ();

		public RecyclerView (Context context) : base (context) { }
		public RecyclerView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		public virtual void SetAdapter (Adapter adapter)
		{
			if (this.adapter != null)
				this.adapter.recyclerViews.Remove (this);
			this.adapter = adapter;
			if (adapter != null && !adapter.recyclerViews.Contains (this))
				adapter.recyclerViews.Add (this);
			Rebuild ();
		}

		public virtual void SetLayoutManager (LayoutManager layout)
		{
			layoutManager = layout;
			if (layout != null)
				layout.recyclerView = this;
		}

		/// <summary>Makes and binds a view holder for every item (the children are their views).</summary>
		internal void Rebuild ()
		{
			foreach (var h in holders)
				h.position = NoPosition;
			holders.Clear ();
			RemoveAllViews ();
			if (adapter == null)
				return;
			int count = adapter.ItemCount;
			for (int i = 0; i < count; i++) {
				var holder = adapter.OnCreateViewHolder (this, adapter.GetItemViewType (i));
				holder.itemViewType = adapter.GetItemViewType (i);
				Bind (holder, i);
				holders.Add (holder);
				if (holder.ItemView.Parent is ViewGroup old)
					old.RemoveView (holder.ItemView);
				AddView (holder.ItemView);
			}
		}

		void Bind (ViewHolder holder, int position)
		{
			holder.position = position;
			holder.owner = this;
			if (adapter.HasStableIds)
				holder.ItemId = adapter.GetItemId (position);
			adapter.OnBindViewHolder (holder, position);
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal readonly List<RecyclerView> recyclerViews = new List<RecyclerView> ();

			protected Adapter () { }

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder (ViewHolder holder, int position);
			public virtual int GetItemViewType (int position) => 0;
			public virtual long GetItemId (int position) => NoId;

			public bool HasStableIds { get; set; }

		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			internal int position = NoPosition;
			internal int itemViewType;
			internal RecyclerView owner;

			protected ViewHolder (View itemView)
			{
				ItemView = itemView ?? throw new ArgumentException ("itemView may not be null");
			}

			public View ItemView { get; }
			public long ItemId { get; internal set; } = NoId;
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			internal RecyclerView recyclerView;

			protected LayoutManager () { }

		}

		public abstract class ItemDecoration : Java.Lang.Object
		{
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Vertical = 1;

		public LinearLayoutManager (Context context) : this (context, Vertical, false) { }
		public LinearLayoutManager (Context context, int orientation, bool reverseLayout)
		{
			Orientation = orientation;
			ReverseLayout = reverseLayout;
		}

		public int Orientation { get; set; }
		public bool ReverseLayout { get; set; }

	}

	public class DividerItemDecoration : RecyclerView.ItemDecoration
	{
	}
}
