// Stand-in for the Android Support library's SearchView (v7): a search searchField (an EditText child)
// whose text is the query; typing changes the query, submitting tells the query text listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
	[Register ("android/support/v7/widget/SearchView", DoNotGenerateAcw = true)]
	public class SearchView : LinearLayout
	{
		readonly EditText searchField;
		IOnQueryTextListener queryTextListener;

		public SearchView (Context context) : this (context, null) { }
		public SearchView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			searchField = new EditText (context) { InputType = Android.Text.InputTypes.ClassText };
			searchField.TextChanged += (s, e) => queryTextListener?.OnQueryTextChange (searchField.Text);
			searchField.KeyPress += (s, e) => {
				e.Handled = false;
				if (e.KeyCode == Keycode.Enter && e.Event?.Action == KeyEventActions.Up) {
					e.Handled = true;
					SubmitQuery ();
				}
			};
			AddView (searchField);
		}
		protected SearchView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		[Register ("android/support/v7/widget/SearchView$OnQueryTextListener", DoNotGenerateAcw = true)]
		public interface IOnQueryTextListener : IJavaObject
		{
			bool OnQueryTextChange (string newText);
			bool OnQueryTextSubmit (string query);
		}

		public void SetOnQueryTextListener (IOnQueryTextListener listener) => queryTextListener = listener;

		public string Query => searchField.Text;

		public void SetQuery (string query, bool submit)
		{
			searchField.Text = query;
			if (submit)
				SubmitQuery ();
		}

		void SubmitQuery ()
		{
			var q = searchField.Text;
			if (q != null && q.Length > 0)
				queryTextListener?.OnQueryTextSubmit (q);
		}
	}
}
