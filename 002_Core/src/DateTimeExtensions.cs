using System;
using System.Globalization;

namespace Core
{
    /// <summary>
    /// Date helpers for the date texts the server and the settings store ("u" format,
    /// "yyyy-MM-dd HH:mm:ssZ", or ISO 8601).
    /// </summary>
    public static class DateTimeExtensions
    {
        static readonly string[] formats = new[]
        {
            "u",
            "yyyy-MM-dd HH:mm:ss",
            "yyyy-MM-ddTHH:mm:ssZ",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ",
            "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
            "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            "o",
            "yyyy-MM-dd",
        };

        /// <summary>
        /// Reads a date text as a UTC time (Kind = Utc). Texts without a zone are taken as UTC;
        /// texts with an offset are converted to UTC. A blank text gives DateTime.MinValue (as
        /// UTC), meaning "never"; any other text that is not a date throws FormatException.
        /// </summary>
        public static DateTime ToUTCDateTime(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

            string text = value.Trim().Trim('"');
            var styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal | DateTimeStyles.AllowWhiteSpaces;

            DateTime result;
            if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, styles, out result)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, styles, out result)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, styles, out result))
            {
                return DateTime.SpecifyKind(result, DateTimeKind.Utc);
            }

            throw new FormatException("Not a date: " + value);
        }

        /// <summary>
        /// Names the day of target relative to now, both read in the device's local time zone:
        /// "today", "tomorrow", the weekday within the coming week ("on Friday"), else the date
        /// ("on 12 March 2024"). The words come from the app's localised strings where it has
        /// them.
        /// </summary>
        public static string FriendlyRelativeDate(this DateTime now, DateTime target, CoreApplication app)
        {
            DateTime localNow = now.Kind == DateTimeKind.Local ? now : now.ToLocalTime();
            DateTime localTarget = target.Kind == DateTimeKind.Local ? target : target.ToLocalTime();
            int days = (localTarget.Date - localNow.Date).Days;

            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                if (app != null && app.LanguageSupport && app.Localisation != null && !string.IsNullOrEmpty(app.Localisation.CurrentLanguage))
                    culture = new CultureInfo(app.Localisation.CurrentLanguage);
            }
            catch { }

            if (days == 0) return Word(app, "Today", "today");
            if (days == 1) return Word(app, "Tomorrow", "tomorrow");
            if (days == -1) return Word(app, "Yesterday", "yesterday");
            if (days > 1 && days < 7) return Word(app, "On", "on") + " " + localTarget.ToString("dddd", culture);
            return Word(app, "On", "on") + " " + localTarget.ToString("d MMMM yyyy", culture);
        }

        static string Word(CoreApplication app, string key, string fallback)
        {
            try
            {
                if (app != null && app.Localisation != null)
                {
                    string s = app.Localisation.GetStringWithKey(key);
                    if (!string.IsNullOrEmpty(s) && s != "string not found") return s;
                }
            }
            catch { }
            return fallback;
        }
    }
}
