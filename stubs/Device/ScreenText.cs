// Stand-in for the phone's display: what is on screen, as plain text. The activity on top, its visible
// view tree (type, #id name, "text", [x] checked, hints, errors), its menu, the dialogs over it, and what
// else the phone shows: toasts and snackbars, notifications, requests the app made of other apps. Also
// finds a view the user names (by id name, text or description). Runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Device
{
	public static class ScreenText
	{
		const int MaxText = 100;

		public static string Render (IEnumerable<string> events)
		{
			var sb = new StringBuilder ();
			var stack = ActivityThread.Activities;
			var top = stack.LastOrDefault ();
			if (ActivityThread.ProcessKilled)
				sb.AppendLine ("== (the app is not running) ==");
			else if (top == null)
				sb.AppendLine ("== (no activity) ==");
			else {
				sb.Append ("== ").Append (top.GetType ().Name);
				if (stack.Count > 1)
					sb.Append (" (over ").Append (string.Join (" > ", stack.Take (stack.Count - 1).Select (a => a.GetType ().Name))).Append (')');
				sb.AppendLine (" ==");
				WalkRoot (top.ContentFrame, 0, sb);
				var menu = top.OptionsMenu?.Items.Where (i => i.IsVisible && !string.IsNullOrEmpty (i.Title)).Select (i => i.Title).ToList ();
				if (menu != null && menu.Count > 0)
					sb.AppendLine ("menu: " + string.Join (" | ", menu));
			}
			foreach (var d in ActivityThread.Dialogs) {
				sb.Append ("-- dialog");
				if (!string.IsNullOrEmpty (d.Title))
					sb.Append (" \"").Append (Clip (d.Title)).Append ('"');
				sb.AppendLine (" --");
				WalkRoot (d.ContentFrame, 1, sb);
			}
			foreach (var r in ActivityThread.ExternalRequests)
				sb.AppendLine ("request to another app: " + r.Intent);
			foreach (var kv in ActivityThread.Notifications)
				sb.AppendLine ("notification " + kv.Key + ": " + Clip (kv.Value.ContentTitle) + (string.IsNullOrEmpty (kv.Value.ContentText) ? "" : " - " + Clip (kv.Value.ContentText)));
			foreach (var kv in Android.Appwidget.AppWidgetManager.Widgets)
				sb.AppendLine ("widget " + kv.Key + " on the home screen: " + string.Join (", ", kv.Value.Texts.Select (t => "#" + IdName (t.Key) + " " + Quote (t.Value))
					.Concat (kv.Value.ClickIntents.Keys.Select (k => "#" + IdName (k) + " (tap)"))));
			foreach (var e in events)
				sb.AppendLine (Clip (e, 300));
			return sb.ToString ();
		}

		// ------------------------------------------------------------------ the view tree

		/// <summary>The children the user sees: a pager shows its current page only.</summary>
		static IEnumerable<View> Children (View v)
		{
			if (v is Android.Support.V4.View.ViewPager pager) {
				var page = pager.CurrentPageView;
				if (page != null)
					yield return page;
				yield break;
			}
			if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					yield return g.GetChildAt (i);
		}

		/// <summary>The root frame's views (the frame itself is not shown).</summary>
		static void WalkRoot (View root, int depth, StringBuilder sb)
		{
			if (root != null && root.Visibility == ViewStates.Visible)
				foreach (var child in Children (root))
					Walk (child, depth, sb);
		}

		static void Walk (View v, int depth, StringBuilder sb)
		{
			if (v == null || v.Visibility != ViewStates.Visible)
				return;
			var line = Describe (v, out bool idOnly);
			var inner = new StringBuilder ();
			foreach (var child in Children (v))
				Walk (child, line != null ? depth + 1 : depth, inner);
			// A view that shows nothing but its id (an empty layout, a picture) is left out unless it can be tapped.
			if (line != null && !(idOnly && inner.Length == 0 && !v.Clickable && !v.HasOnClickListeners))
				sb.Append (' ', depth * 2).AppendLine (line);
			sb.Append (inner);
		}

		/// <summary>One line for a view worth a line (null for the plain containers and empty views around the rest).</summary>
		static string Describe (View v, out bool idOnly)
		{
			var parts = new List<string> ();
			string id = IdName (v.Id);
			bool worth = id != null;
			idOnly = false;
			if (id != null)
				parts.Add ("#" + id);
			switch (v) {
			case CompoundButton c:
				parts.Add (c.Checked ? "[x]" : "[ ]");
				worth = true;
				break;
			case Android.Webkit.WebView w:
				parts.Add (w.Url ?? "(blank)");
				if (w.Title != null)
					parts.Add (Quote (w.Title));
				if (w.Error != null)
					parts.Add ("error " + Quote (w.Error));
				foreach (var link in w.Links)
					parts.Add ("link " + Quote (link.Text));
				foreach (var script in w.Scripts)
					parts.Add ("ran " + Quote (script));
				worth = true;
				break;
			case Android.Gms.Maps.MapView m:
				parts.Add ("markers: " + string.Join ("; ", m.Map.Markers.Where (k => k.Visible).Select (k => k.Title + (Transparent (k.Icon?.Image) ? " (transparent)" : "") + (k.IsInfoWindowShown ? " [info" + (string.IsNullOrEmpty (k.Snippet) ? "" : ": " + k.Snippet) + "]" : ""))));
				worth = true;
				break;
			case DatePicker dp:
				parts.Add (dp.DateTime.ToString ("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
				worth = true;
				break;
			case TimePicker tp:
				parts.Add (tp.Hour.ToString ("00") + ":" + tp.Minute.ToString ("00"));
				worth = true;
				break;
			}
			if (v is TextView t) {
				if (!string.IsNullOrEmpty (t.Text)) {
					parts.Add (Quote (t.Text));
					worth = true;
				} else if (v is EditText)
					parts.Add ("\"\"");
				if (v is EditText && !string.IsNullOrEmpty (t.Hint))
					parts.Add ("hint " + Quote (t.Hint));
				if (!string.IsNullOrEmpty (t.Error))
					parts.Add ("error " + Quote (t.Error));
				if (v is EditText && v.Background?.ColorFilter is Android.Graphics.PorterDuffColorFilter tint)
					parts.Add ("(tinted " + (tint.Color == Android.Graphics.Color.Red ? "red" : tint.Color.ToString ()) + ")");
				worth |= v is EditText;
			}
			if (!string.IsNullOrEmpty (v.ContentDescription) && !(v is TextView tv && !string.IsNullOrEmpty (tv.Text))) {
				parts.Add ("desc " + Quote (v.ContentDescription));
				worth = true;
			}
			// A picture that takes a tap shows even without a name (tap it as ImageView#n).
			worth |= v is ImageView && (v.Clickable || v.HasOnClickListeners);
			if (!worth)
				return null;
			idOnly = parts.Count == 1 && id != null;
			if (!v.Enabled)
				parts.Add ("(disabled)");
			if (v.HasFocus && v is EditText)
				parts.Add ("(focus)");
			return TypeName (v) + " " + string.Join (" ", parts);
		}

		/// <summary>A picture with no pixel that shows (a marker drawn with it cannot be seen).</summary>
		static bool Transparent (Android.Graphics.Bitmap b) =>
			b != null && Enumerable.Range (0, b.Width * b.Height).All (i => (uint) b.GetPixel (i % b.Width, i / b.Width) >> 24 == 0);

		static string TypeName (View v)
		{
			var name = v.GetType ().Name;
			int tick = name.IndexOf ('`');
			return tick < 0 ? name : name.Substring (0, tick);
		}

		public static string IdName (int id)
		{
			if (id == 0 || id == -1)
				return null;
			var (type, name) = ActivityThread.ResourceName (id);
			return type == "id" ? name : null;
		}

		static string Quote (string s) => "\"" + Clip (s) + "\"";

		static string Clip (string s, int max = MaxText)
		{
			if (s == null)
				return "";
			s = s.Replace ("\r", "").Replace ("\n", " / ").Trim ();
			return s.Length <= max ? s : s.Substring (0, max - 3) + "...";
		}

		// ------------------------------------------------------------------ finding views

		/// <summary>The root the user can touch now: the top dialog while one is up (as on a phone, only its views
		/// take taps and typing), else the top activity.</summary>
		static IEnumerable<View> Roots ()
		{
			var dialog = ActivityThread.Dialogs.LastOrDefault ();
			if (dialog != null) {
				yield return dialog.ContentFrame;
				yield break;
			}
			var top = ActivityThread.CurrentActivity;
			if (top != null && ActivityThread.ExternalRequests.Count == 0)
				yield return top.ContentFrame;
		}

		static IEnumerable<View> Visible (View v)
		{
			if (v == null || v.Visibility != ViewStates.Visible)
				yield break;
			yield return v;
			foreach (var child in Children (v))
				foreach (var d in Visible (child))
					yield return d;
		}

		static IEnumerable<View> All () => Roots ().SelectMany (Visible);

		public static View Find (Func<View, bool> match) => All ().FirstOrDefault (match);

		/// <summary>The visible view with this id name, else with this text / hint / description (exactly, then
		/// ignoring case, then containing it). "name#2" is the second such view.</summary>
		public static View Find (string target, Func<View, bool> filter = null)
		{
			target = target.Trim ();
			int nth = 1;
			int hash = target.LastIndexOf ('#');
			if (hash > 0 && int.TryParse (target.Substring (hash + 1), out int n) && n >= 1) {
				nth = n;
				target = target.Substring (0, hash).Trim ();
			}
			var views = All ().Where (v => filter == null || filter (v)).ToList ();
			string TextOf (View v) => v is TextView t && !string.IsNullOrEmpty (t.Text) ? t.Text.Trim () : null;
			string HintOf (View v) => v is TextView t && !string.IsNullOrEmpty (t.Hint) ? t.Hint.Trim () : null;
			Func<View, bool>[] tests = {
				v => IdName (v.Id) == target,
				v => TextOf (v) == target || v.ContentDescription?.Trim () == target || HintOf (v) == target,
				v => string.Equals (TextOf (v), target, StringComparison.OrdinalIgnoreCase)
					|| string.Equals (v.ContentDescription?.Trim (), target, StringComparison.OrdinalIgnoreCase)
					|| string.Equals (HintOf (v), target, StringComparison.OrdinalIgnoreCase),
				v => TextOf (v)?.IndexOf (target, StringComparison.OrdinalIgnoreCase) >= 0,
				v => TypeName (v) == target,
			};
			foreach (var test in tests) {
				// Views that take a tap (or sit in one that does) come before the rest, such as a title saying the same.
				var found = views.Where (test).OrderBy (v => Tappable (v) ? 0 : 1).Skip (nth - 1).FirstOrDefault ();
				if (found != null)
					return found;
			}
			return null;
		}

		static bool Tappable (View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
				if (v.Clickable || v.HasOnClickListeners || v.FocusableInTouchMode)
					return true;
			return false;
		}

		/// <summary>A text field by its id name, hint or description, else the first one after the label with this text.</summary>
		public static EditText FindField (string target)
		{
			if (Find (target, v => v is EditText) is EditText field)
				return field;
			var label = Find (target, v => !(v is EditText));
			return label == null ? null : All ().SkipWhile (v => v != label).OfType<EditText> ().FirstOrDefault ();
		}

		public static View Focused () => All ().FirstOrDefault (v => v.HasFocus);

		public static IEnumerable<Android.Gms.Maps.MapView> Maps () => All ().OfType<Android.Gms.Maps.MapView> ();
	}
}
