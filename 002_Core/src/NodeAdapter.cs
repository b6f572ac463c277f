using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.OS;
using Android.Content;
using System.Collections;

namespace Core
{
	public class NodeAdapter : BaseAdapter<INode>
	{
		const int ROW = 0;
		const int HEADER = 1;

		/// <summary>
		/// Android needs view types in the range 0 to ViewTypeCount - 1, so ROW 0 and HEADER 1 give
		/// a count of 2.
		/// </summary>
		const int TYPE_MAX_COUNT = HEADER + 1;

		/// <summary>
		/// Keep track of what type is which position. 
		/// </summary>

		private List<int> listTypeTracker = new List<int>();

		/// <summary>
		/// This is what is displayed as a list using Custom Adapter
		/// </summary>
		private IEnumerable<Core.INode> items;

		private Activity context;
		private const String TAG = "NodeAdapter";

		//---------------------------------------------------------------------------
		// Custom Adapter --------------------------------------------------------

		public NodeAdapter( Activity context, IEnumerable<Core.INode> items ) : base(  )
		{
			this.context = context;
			this.items = items;

			// Every item must be a Node, because the loop casts each one; the tracker gets one
			// type per item, in the order ElementAt later uses.
			foreach( Node item in items ) {
				AddTypeToTypeTracker( item );
			}
		}

		//---------------------------------------------------------------------------
		// GetItemViewType ------------------------------------------------------ x

		public override int GetItemViewType( int position )
		{
			// The position must be below the number of items seen by the constructor.
			int type = listTypeTracker[position];
			return type;
		}

		//---------------------------------------------------------------------------

		public override int ViewTypeCount {
			get {
				return TYPE_MAX_COUNT;
			}
		}

		//---------------------------------------------------------------------------
		// GetId ------------------------------------------------------ x

		public override long GetItemId( int position )
		{
			return position;
		}

		//---------------------------------------------------------------------------

		public override INode this[int position] {
			get {
				return this.items.ElementAt(position);
			}
		}

		//---------------------------------------------------------------------------

		public override int Count {
			get {
				return this.items.Count();
			}
		}

		//---------------------------------------------------------------------------
		// Set Type
		//---------------------------------------------------------------------------

		public void AddTypeToTypeTracker( Node _node )
		{
			// Only an exact, case-sensitive "Node" gives a two-line row; any other value, null
			// included, gives a header.
			if( _node.Type == "Node" )
				listTypeTracker.Add( ROW );
			else
				listTypeTracker.Add( HEADER );
		}

		//---------------------------------------------------------------------------

		//---------------------------------------------------------------------------
		// GetView ------------------------------------------------------ x

		public override View GetView( int position, View convertView, ViewGroup parent )
		{
			//view - that is passed in here is a recycled view that you should re-populate with new data 
			//rather than inflating something new. 

			/*
			 * Here we test the ItemViewType and if we have a null convert view 
			 * we create a different view cases using views from Android - SimpleListItem2, SimpleListItem1
			 */
			int type = this.GetItemViewType(position);
			Utilities.ConsoleLog(type);
			INode item = items.ElementAt(position);

			if( convertView == null ) { //no view to re-use, create new

				// The list recycles a view only into a row of the same view type, so a reused view
				// already has the right layout.
				if( type == ROW ) {
					convertView = context.LayoutInflater.Inflate( Android.Resource.Layout.SimpleListItem2, null );
				} else {
					convertView = context.LayoutInflater.Inflate( Android.Resource.Layout.SimpleListItem1, null );
				}
			}

			if( convertView != null ) {
				if( type == ROW ) {
					TextView textView1 = convertView.FindViewById( Android.Resource.Id.Text1 ) as TextView;
					TextView textView2 = convertView.FindViewById( Android.Resource.Id.Text2 ) as TextView;

					// The row kind is appended, so a plain item named "Apple" shows as "Apple 0".
					textView1.SetText( item.Name + " " + type.ToString(), TextView.BufferType.Normal );
					textView2.SetText( item.Subtitle + " " + type.ToString(), TextView.BufferType.Normal );
				} else {
					TextView textView1 = convertView.FindViewById( Android.Resource.Id.Text1 ) as TextView;

					textView1.SetText( item.Name + " " + type.ToString(), TextView.BufferType.Normal );
				}

			}

			return convertView;
		}


	}
}
