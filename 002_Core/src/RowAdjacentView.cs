using System;

namespace Core
{
	/// <summary>
	/// Record tying a view to the node it shows, its row and its place within that row.
	/// Serializable is declared on the type, yet View is a live Android object held by reference.
	/// </summary>
	[Serializable]
	public class RowAdjacentView
	{
		/// <summary>
		/// Gets or sets the node identifier.
		/// </summary>
		/// <value>The node ID.</value>
		public string NodeID {get; set; }

		/// <summary>
		/// Gets or sets the view.
		/// </summary>
		/// <value>The view.</value>
		public Android.Views.View View {get; set; }

		/// <summary>
		/// Gets or sets the row number.
		/// </summary>
		/// <value>The row number.</value>
		public int RowNumber {get; set; }

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The sort order.</value>
		public int SortOrder {get; set; }

		public string ParentNodeID{get;set;}

		/// <summary>
		/// Parameterless constructor leaves every property at its default: null strings and view,
		/// zero row and order.
		/// </summary>
		public RowAdjacentView()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Core.RowAdjacentView"/> class.
		/// </summary>
		/// <param name="nodeID">Node ID.</param>
		/// <param name="view">View.</param>
		/// <param name="rowNumber">Row number.</param>
		/// <param name="sortOrder">Sort order.</param>
		/// <param name="parentNodeID">Parent node ID.</param>
		public RowAdjacentView(string nodeID, Android.Views.View view, int rowNumber, int sortOrder, string parentNodeID)
		{
			NodeID = nodeID;
			View = view;
			RowNumber = rowNumber;
			SortOrder = sortOrder;
			ParentNodeID = parentNodeID;
		}
	}
}
