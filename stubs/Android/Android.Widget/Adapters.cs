// Stand-in for Android's adapters and adapter views. An adapter gives a count of items and a view for
// each; an AdapterView (ListView) puts the item views in as its children when the adapter is set or
// notified of a change, so the device sees them, and a tap on one raises ItemClick.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem (int position);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter
	{
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		protected BaseAdapter () { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem (int position);
		public abstract long GetItemId (int position);
		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public virtual int ViewTypeCount => 1;
		public virtual int GetItemViewType (int position) => 0;
		public virtual View GetDropDownView (int position, View convertView, ViewGroup parent) => GetView (position, convertView, parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter () { }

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
		public ArrayAdapter (Context context, int resource, IList objects) : this (context, resource, 0, objects) { }
		public ArrayAdapter (Context context, int resource, int textViewResourceId, IList objects)
		{
			this.context = context;
			this.resource = resource;
			fieldId = textViewResourceId;
			// The items are copied into a new list, so later changes to the caller's list never
			// show here, whereas Android's ArrayAdapter keeps and reads the list it was given.
			this.objects = objects == null ? new List<object> () : objects.Cast<object> ().ToList ();
		}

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
			// If the item layout has no view with fieldId, this stub throws this
			// IllegalStateException, while Android's ArrayAdapter throws a RuntimeException saying
			// that the view ID was not found in the item layout.
			if (text == null)
				throw new Java.Lang.IllegalStateException ("ArrayAdapter requires the resource ID to be a TextView");
			// A null item shows as the text "null" here, while Android's ArrayAdapter calls
			// toString on it and fails.
			text.Text = objects[position]?.ToString () ?? "null";
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter (Context context, int resource, T[] objects) : base (context, resource, 0, objects) { }
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView (Context context) : base (context) { }

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom) { }

		public override void AddView (View child, int index, LayoutParams @params) =>
			throw new Java.Lang.UnsupportedOperationException ("addView(View, int, LayoutParams) is not supported in AdapterView");
		public override void RemoveView (View child) =>
			throw new Java.Lang.UnsupportedOperationException ("removeView(View) is not supported in AdapterView");
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView (Context context) : base (context) { }
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		protected AbsListView (Context context) : base (context) { }
	}
}
