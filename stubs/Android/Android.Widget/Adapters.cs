// Stand-in for Android's adapters and adapter views. An adapter gives a count of items and a view for
// each; an AdapterView (ListView) puts the item views in as its children when the adapter is set or
// notified of a change, so the device sees them, and a tap on one raises ItemClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem (int position);
		long GetItemId (int position);
		View GetView (int position, View convertView, ViewGroup parent);
		int ViewTypeCount { get; }
		int GetItemViewType (int position);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView (int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		protected BaseAdapter () { }
		protected BaseAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem (int position);
		public abstract long GetItemId (int position);
		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public virtual int ViewTypeCount => 1;
		public virtual int GetItemViewType (int position) => 0;
		public virtual bool HasStableIds => false;
		public virtual bool IsEmpty => Count == 0;
		public virtual View GetDropDownView (int position, View convertView, ViewGroup parent) => GetView (position, convertView, parent);

		/// <summary>Called when the data changed (the adapter views showing this adapter rebuild their items).</summary>
		internal event Action Changed;

		public virtual void NotifyDataSetChanged () => Changed?.Invoke ();
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter () { }
		protected BaseAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public abstract T this[int position] { get; }

		/// <summary>The item at this position, as a Java object.</summary>
		public override Java.Lang.Object GetItem (int position) => ArrayAdapter.Wrap (this[position]);
	}

	/// <summary>Shows each item's ToString() in the TextView of an item layout.</summary>
	public class ArrayAdapter : BaseAdapter
	{
		readonly Context context;
		readonly int resource;
		readonly int fieldId;
		protected readonly List<object> objects;

		public ArrayAdapter (Context context, int resource) : this (context, resource, 0, new List<object> ()) { }
		public ArrayAdapter (Context context, int resource, IList objects) : this (context, resource, 0, objects) { }
		public ArrayAdapter (Context context, int resource, int textViewResourceId, IList objects)
		{
			this.context = context;
			this.resource = resource;
			fieldId = textViewResourceId;
			this.objects = objects == null ? new List<object> () : objects.Cast<object> ().ToList ();
		}
		protected ArrayAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { objects = new List<object> (); }

		public Context Context => context;

		public override int Count => objects.Count;
		public override Java.Lang.Object GetItem (int position) => Wrap (objects[position]);
		public override long GetItemId (int position) => position;

		internal static Java.Lang.Object Wrap (object o) => o switch {
			null => null,
			Java.Lang.Object j => j,
			string s => s,
			int i => i,
			long l => l,
			bool b => b,
			double d => d,
			_ => new Java.Lang.Object (o),
		};

		public override View GetView (int position, View convertView, ViewGroup parent) => CreateView (position, convertView, parent, resource);
		public override View GetDropDownView (int position, View convertView, ViewGroup parent) => CreateView (position, convertView, parent, resource);

		View CreateView (int position, View convertView, ViewGroup parent, int layout)
		{
			var view = convertView ?? LayoutInflater.From (context).Inflate (layout, parent, false);
			var text = fieldId == 0 ? view as TextView : view.FindViewById<TextView> (fieldId);
			if (text == null)
				throw new Java.Lang.IllegalStateException ("ArrayAdapter requires the resource ID to be a TextView");
			text.Text = objects[position]?.ToString () ?? "null";
			return view;
		}

		protected void AddObject (object o) { objects.Add (o); NotifyDataSetChanged (); }
		public void Clear () { objects.Clear (); NotifyDataSetChanged (); }
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter (Context context, int resource) : base (context, resource) { }
		public ArrayAdapter (Context context, int resource, IList<T> objects) : base (context, resource, 0, objects?.ToList ()) { }
		public ArrayAdapter (Context context, int resource, T[] objects) : base (context, resource, 0, objects) { }
		public ArrayAdapter (Context context, int resource, int textViewResourceId, IList<T> objects) : base (context, resource, textViewResourceId, objects?.ToList ()) { }

		public new T GetItem (int position) => (T) objects[position];
		public void Add (T item) => AddObject (item);
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView (Context context) : base (context) { }
		protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public interface IOnItemClickListener : IJavaObject
		{
			void OnItemClick (AdapterView parent, View view, int position, long id);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs (AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		sealed class ItemClickImplementor : Java.Lang.Object, IOnItemClickListener
		{
			public EventHandler<ItemClickEventArgs> Handler;
			public void OnItemClick (AdapterView parent, View view, int position, long id) => Handler?.Invoke (parent, new ItemClickEventArgs (parent, view, position, id));
		}

		IOnItemClickListener itemClickListener;

		public event EventHandler<ItemClickEventArgs> ItemClick {
			add {
				if (!(itemClickListener is ItemClickImplementor impl))
					itemClickListener = impl = new ItemClickImplementor ();
				impl.Handler += value;
			}
			remove {
				if (itemClickListener is ItemClickImplementor impl)
					impl.Handler -= value;
			}
		}

		/// <summary>What a tap on an item does: calls the item-click listener / ItemClick handlers.</summary>
		public virtual bool PerformItemClick (View view, int position, long id)
		{
			var l = itemClickListener;
			if (l == null)
				return false;
			l.OnItemClick (this, view, position, id);
			return true;
		}

		/// <summary>Taps the item view at this position.</summary>
		public bool PerformItemClick (int position) =>
			PerformItemClick (GetChildAt (position), position, RawAdapter?.GetItemId (position) ?? position);

		internal abstract IAdapter RawAdapter { get; }

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom) { }

		public int Count => RawAdapter?.Count ?? 0;

		// The item views are the children: made from the adapter when it is set or notified.
		internal void Rebuild ()
		{
			var adapter = RawAdapter;
			while (ChildCount > 0)
				base.RemoveViewAt (ChildCount - 1);
			if (adapter == null)
				return;
			for (int i = 0; i < adapter.Count; i++) {
				var item = adapter.GetView (i, null, this);
				if (item == null)
					continue;
				if (item.Parent is ViewGroup old)
					old.RemoveView (item);
				base.AddView (item, -1, item.LayoutParameters ?? GenerateDefaultLayoutParams ());
				var position = i;
				if (!item.HasOnClickListeners)
					item.Click += (s, e) => PerformItemClick (item, position, adapter.GetItemId (position));
			}
		}

		public override void AddView (View child, int index, LayoutParams @params) =>
			throw new Java.Lang.UnsupportedOperationException ("addView(View, int, LayoutParams) is not supported in AdapterView");
		public override void RemoveView (View child) =>
			throw new Java.Lang.UnsupportedOperationException ("removeView(View) is not supported in AdapterView");
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		T adapter;

		protected AdapterView (Context context) : base (context) { }
		protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public virtual T Adapter {
			get => adapter;
			set {
				if (adapter is BaseAdapter oldBase)
					oldBase.Changed -= Rebuild;
				adapter = value;
				if (adapter is BaseAdapter newBase)
					newBase.Changed += Rebuild;
				Rebuild ();
			}
		}

		internal override IAdapter RawAdapter => adapter;
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		protected AbsListView (Context context) : base (context) { }
		protected AbsListView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected AbsListView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	public class ListView : AbsListView
	{
		public ListView (Context context) : base (context) { }
		public ListView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected ListView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
