// Stand-in for Android.Text: editable text and text watchers, the text-change event arguments,
// input types and filters, spanned text and Html.FromHtml (which turns HTML into its plain text).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	public interface IEditable : ICharSequence
	{
	}

	public interface ITextWatcher : IJavaObject
	{
		void AfterTextChanged (IEditable s);
		void BeforeTextChanged (ICharSequence s, int start, int count, int after);
		void OnTextChanged (ICharSequence s, int start, int before, int count);
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs (ICharSequence text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs (IEditable editable) { Editable = editable; }
		public IEditable Editable { get; }
	}

	[Flags]
	public enum InputTypes
	{
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		TextFlagCapCharacters = 4096,
		TextFlagNoSuggestions = 524288,
	}

	public interface IInputFilter : IJavaObject
	{
		ICharSequence FilterFormatted (ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	/// <summary>Keeps a text to at most Max characters.</summary>
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter (int max) { Max = max; }

		public int Max { get; }

		public ICharSequence FilterFormatted (ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = Max - (dest.Length () - (dend - dstart));
			if (keep <= 0)
				return new Java.Lang.String ("");
			if (keep >= end - start)
				return null;
			// Unlike Android's LengthFilter, this one never steps back when the cut falls just
			// after a high surrogate, so a surrogate pair can be split.
			return source.SubSequenceFormatted (start, start + keep);
		}
	}

	public interface ISpanned : ICharSequence { }

	[Flags]
	public enum SpanTypes
	{
		ExclusiveExclusive = 33,
	}

	/// <summary>A text and the spans (styles, images) set on parts of it.</summary>
	public class SpannableString : Java.Lang.Object, ISpanned
	{
		readonly string text;
		readonly List<(Java.Lang.Object what, int start, int end)> spans = new List<(Java.Lang.Object, int, int)> ();

		public SpannableString (string source) { text = source ?? ""; }

		/// <summary>
		/// The flags are ignored and the range is not checked, where Android throws for a span
		/// outside the text.
		/// </summary>
		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add ((what, start, end));
		public int Length () => text.Length;
		public ICharSequence SubSequenceFormatted (int start, int end) => new SpannableString (text.Substring (start, end - start));
		public override string ToString () => text;
		public IEnumerator<char> GetEnumerator () => text.GetEnumerator ();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	/// <summary>HTML turned into spanned text: the tags go, block ends and &lt;br&gt; become line breaks, entities are decoded.</summary>
	public static class Html
	{
		public static ISpanned FromHtml (string source)
		{
			string s = source ?? "";
			s = Regex.Replace (s, @"\s+", " ");
			s = Regex.Replace (s, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"<\s*/\s*(p|div|h[1-6]|li|ul|ol|blockquote)\s*>", "\n\n", RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"<\s*li[^>]*>", "• ", RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"<[^>]*>", "");
			s = WebUtility.HtmlDecode (s);
			s = Regex.Replace (s, @" *\n *", "\n");
			s = Regex.Replace (s, @"\n{3,}", "\n\n");
			// Only plain text comes out, with no spans set; Android's fromHtml also sets spans for
			// tags such as <b>, <i> and <a>.
			return new SpannableString (s.Trim (' ').TrimEnd ('\n'));
		}
	}
}
