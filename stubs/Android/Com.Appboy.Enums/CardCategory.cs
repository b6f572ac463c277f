// Stands in for the Appboy SDK's news feed card categories (com.appboy.enums.CardCategory, a Java
// enum: one instance per category).

namespace Com.Appboy.Enums
{
	public sealed class CardCategory : Java.Lang.Object
	{
		CardCategory (string name) { Name = name; }

		public string Name { get; }

		public static CardCategory Advertising { get; } = new CardCategory ("ADVERTISING");
		public static CardCategory Announcements { get; } = new CardCategory ("ANNOUNCEMENTS");
		public static CardCategory News { get; } = new CardCategory ("NEWS");
		public static CardCategory Social { get; } = new CardCategory ("SOCIAL");

		public override string ToString () => Name;
	}
}
