// Stand-in for Android's menus: the options menu an activity fills in OnCreateOptionsMenu, its items,
// and the context-menu types that fragments override OnCreateContextMenu with.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Views
{
	public interface IMenu : IJavaObject
	{
		IMenuItem Add (int groupId, int itemId, int order, string title);
		IMenuItem FindItem (int id);
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		IMenuItem SetIcon (int iconRes);
		IMenuItem SetIcon (Android.Graphics.Drawables.Drawable icon);
		IMenuItem SetVisible (bool visible);
		Android.Graphics.Drawables.Drawable Icon { get; }
		IMenuItem SetActionView (View view);
	}

	public interface IContextMenu : IMenu { }

	public interface IContextMenuContextMenuInfo : IJavaObject { }

	/// <summary>An options menu: the items an activity added, in order; the device lists and taps them.</summary>
	public sealed class OptionsMenu : Java.Lang.Object, IContextMenu
	{
		readonly List<MenuItem> items = new List<MenuItem> ();

		public IReadOnlyList<MenuItem> Items => items.OrderBy (i => i.Order).ToList ();

		public IMenuItem Add (int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem (groupId, itemId, order, title);
			items.Add (item);
			return item;
		}

		public IMenuItem FindItem (int id) => items.FirstOrDefault (i => i.ItemId == id);
	}

	public sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		internal MenuItem (int groupId, int itemId, int order, string title)
		{
			ItemId = itemId;
			Order = order;
			Title = title;
		}

		public int ItemId { get; }
		public int Order { get; }
		public string Title { get; set; }
		public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String (Title);
		Android.Graphics.Drawables.Drawable icon;
		public bool IsVisible { get; private set; } = true;

		public IMenuItem SetIcon (int iconRes) => SetIcon (iconRes == 0 ? null : Android.Graphics.Drawables.Drawable.FromResource (iconRes));

		public IMenuItem SetIcon (Android.Graphics.Drawables.Drawable icon)
		{
			this.icon = icon;
			return this;
		}

		public IMenuItem SetVisible (bool visible)
		{
			IsVisible = visible;
			return this;
		}

		public Android.Graphics.Drawables.Drawable Icon => icon;

		// What the action bar would show in place of the item is a matter of drawing only.
		public IMenuItem SetActionView (View view) => this;
	}
}

namespace Android.Views
{
}
