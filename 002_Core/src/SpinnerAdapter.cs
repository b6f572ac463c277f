using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Core
{
	/// <summary>
	/// Spinner adapter.
	/// </summary>
	public class SpinnerAdapter<T> : ArrayAdapter
	{
		/// <summary>
		/// Private copy of the caller's list, so later changes to the caller's list do not reach
		/// the positions this adapter reports.
		/// </summary>
		List<string> items;
		Context context;
		int resourceId;

		/// <summary>
		/// Initializes a new instance of the <see cref="Core.SpinnerAdapter"/> class.
		/// </summary>
		/// <param name="items">Items.</param>
		/// <param name="context">Context.</param>
		/// <param name="resourceId">Resource identifier.</param>
		public SpinnerAdapter(List<string> items, Context context, int resourceId) : base(context,resourceId,items)
		{
			// instantiate the member variables with the passed in values
			this.items = new List<string>();

			// A null entry in the passed list throws here, because ToString is called on each
			// element.
			foreach (string s in items)
			{
				this.items.Add(s.ToString ());
			}

			this.context = context;
			this.resourceId = resourceId;
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="position">Position.</param>
		public override Java.Lang.Object GetItem(int position)
		{
			// The string is wrapped as a Java object on return. An index outside the list throws.
			return items [position];
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public override int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Gets the item identifier.
		/// </summary>
		/// <returns>The item identifier.</returns>
		/// <param name="position">Position.</param>
		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Gets or sets the color of the text.
		/// </summary>
		/// <value>The color of the text.</value>
		public Android.Graphics.Color TextColor
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the color of the hint.
		/// </summary>
		/// <value>The color of the hint.</value>
		public Android.Graphics.Color HintColor
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the font.
		/// </summary>
		/// <value>The name of the font.</value>
		public string FontName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the size of the text.
		/// </summary>
		/// <value>The size of the text.</value>
		public string TextSize
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the background.
		/// </summary>
		/// <value>The background.</value>
		public Android.Graphics.Color Background
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="position">Position.</param>
		/// <param name="convertView">Convert view.</param>
		/// <param name="parent">Parent.</param>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView;
			if (view == null)
			{
				// Rows are inflated with no parent only when the spinner hands over no recycled
				// view.
				var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
				view = inflater.Inflate(resourceId, null);
			}
			// ElementAtOrDefault gives null past the end, so an out-of-range position returns the
			// bare view instead of throwing.
			string item = items.ElementAtOrDefault(position);
			if(item == null)
			{
				return view;
			}
			var label = view.FindViewById<TextView>(Resource.Id.generic_spinner_text);
			label.Text = item;
			label.SetTextColor(TextColor);
			label.SetBackgroundColor(Background);
			if (!string.IsNullOrEmpty(TextSize))
			{
				// TextSize is kept as text and converted to an sp size only when set; an empty
				// value keeps the layout's size.
				label.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(this.TextSize));
			}
			if (!string.IsNullOrEmpty(this.FontName))
			{
				// Any failure while loading the font is swallowed, and the label keeps its current
				// typeface.
				try
				{
					CoreApplication baseapp = (CoreApplication)context.ApplicationContext;
					Android.Graphics.Typeface tf = baseapp.GetTypeFace(context, this.FontName);
					if (tf != null)
						label.SetTypeface(tf, TypefaceStyle.Normal);
				}
				catch
				{
					
				}

			}
			// Position 0 is drawn as the hint, so it overrides the text colour set above. Callers
			// are expected to put the prompt first.
			if (position == 0) {
				label.SetTextColor (HintColor);
			} else {
				label.SetTextColor (TextColor);
			}
			return view;
		}
		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			// The base inflates the drop-down row, so that layout's root must be a TextView or
			// this cast throws.
			TextView textView = (TextView)base.GetDropDownView(position, convertView,parent);
			textView.SetTextColor(TextColor);
			textView.SetBackgroundColor(Background);
			if (!string.IsNullOrEmpty(TextSize))
			{
				textView.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(this.TextSize));
			}
			// Unlike GetView this runs even when FontName is empty. A null typeface is skipped,
			// and exceptions are swallowed.
			try
			{
				CoreApplication baseapp = (CoreApplication)context.ApplicationContext;
				Android.Graphics.Typeface tf = baseapp.GetTypeFace(context, this.FontName);
				if (tf != null)
					textView.SetTypeface(tf, TypefaceStyle.Normal);
			}
			catch
			{
				
			}
			// Every drop-down row, row 0 included, uses TextColor; only the closed spinner shows
			// the hint colour.
			textView.SetTextColor(TextColor);
			return textView;
		}

		/// <summary>
		/// Dispose the specified disposing.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> disposing.</param>
		protected override void Dispose(bool disposing)
		{
			// The context reference is dropped before base disposal. After disposal GetView and
			// GetDropDownView cannot inflate or load fonts.
			context = null;

			base.Dispose(disposing);
		}
	}
}
