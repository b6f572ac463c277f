// Stand-in for the Android Support library's SearchView (v7): a search searchField (an EditText child)
// whose text is the query; typing changes the query, submitting tells the query text listener.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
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

		public interface IOnQueryTextListener : IJavaObject
		{
			bool OnQueryTextChange (string newText);
			bool OnQueryTextSubmit (string query);
		}

		void SubmitQuery ()
		{
			var q = searchField.Text;
			if (q != null && q.Length > 0)
				queryTextListener?.OnQueryTextSubmit (q);
		}
	}
}
