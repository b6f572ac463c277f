using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// View helpers shared by the node fragments: the cell styles a node's Style.Cell.* tags ask
    /// for, spacing and font sizes, and images loaded from the server into views (cached on disk
    /// as MD5(uri).png in the Personal folder, where ImagePrefetchService puts them too).
    /// </summary>
    public static class BrowserViewHelper
    {
        /// <summary>
        /// Width in pixels that spacing values are written for: a spacing of 10 is 10 px on a
        /// container this wide and scales with the container.
        /// </summary>
        const float ReferenceWidthPx = 320f;

        /// <summary>Font size used when a size text cannot be read.</summary>
        const float DefaultFontSizeSp = 16f;

        /// <summary>
        /// A node's cell styles, read once from its tags (empty when absent).
        /// </summary>
        public class CellStyle
        {
            public string strStyleCellFontSize = string.Empty;
            public string strStyleCellSubtitleFontSize = string.Empty;
            public string strStyleCellForegroundColor = string.Empty;
            public string strStyleCellBackgroundColor = string.Empty;
            public string strStyleCellMargin = string.Empty;
            public string strStyleCellMarginBackgroundColor = string.Empty;
            public string strStyleCellPadding = string.Empty;
            public string strStyleCellTextAlign = string.Empty;
            public string strStyleCellHideAccessory = string.Empty;
            public string strStyleCellHideLabel = string.Empty;
            public string strStyleCellHideNativeWidgets = string.Empty;

            public CellStyle(INode node)
            {
                if (node == null || !node.HasTags()) return;
                strStyleCellFontSize = Tag(node, "Style.Cell.FontSize");
                strStyleCellSubtitleFontSize = Tag(node, "Style.Cell.Subtitle.FontSize");
                if (string.IsNullOrEmpty(strStyleCellSubtitleFontSize)) strStyleCellSubtitleFontSize = Tag(node, "Style.Cell.SubtitleFontSize");
                strStyleCellForegroundColor = Tag(node, "Style.Cell.ForegroundColor");
                strStyleCellBackgroundColor = Tag(node, "Style.Cell.BackgroundColor");
                strStyleCellMargin = Tag(node, "Style.Cell.Margin");
                strStyleCellMarginBackgroundColor = Tag(node, "Style.Cell.Margin.BackgroundColor");
                strStyleCellPadding = Tag(node, "Style.Cell.Padding");
                strStyleCellTextAlign = Tag(node, "Style.Cell.TextAlign");
                strStyleCellHideAccessory = Tag(node, "Style.Cell.HideAccessory");
                strStyleCellHideLabel = Tag(node, "Style.Cell.HideLabel");
                strStyleCellHideNativeWidgets = Tag(node, "Style.Cell.HideNativeWidgets");
            }

            static string Tag(INode node, string key)
            {
                return node.GetTag(key) ?? string.Empty;
            }

            public CellStyle Copy()
            {
                return (CellStyle)MemberwiseClone();
            }
        }

        #region Styles and spacing

        /// <summary>
        /// Reads a spacing text into (left, top, right, bottom) pixels, or null when there is none.
        /// Values are separated by spaces or commas: one value for all sides; two for vertical and
        /// horizontal; three for top, horizontal and bottom; four for left, top, right, bottom.
        /// A value is scaled from the reference width to widthPx; "12px" is taken as pixels and
        /// "5%" as a share of widthPx.
        /// </summary>
        public static Tuple<int, int, int, int> HandsetSpacingSet(float widthPx, string spacing)
        {
            if (string.IsNullOrWhiteSpace(spacing)) return null;
            var parts = spacing.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 4) return null;

            float width = widthPx > 0 ? widthPx : ReferenceWidthPx;
            var values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int? v = SpacingToPx(parts[i], width);
                if (v == null) return null;
                values[i] = v.Value;
            }

            switch (values.Length)
            {
                case 1: return Tuple.Create(values[0], values[0], values[0], values[0]);
                case 2: return Tuple.Create(values[1], values[0], values[1], values[0]);
                case 3: return Tuple.Create(values[1], values[0], values[1], values[2]);
                default: return Tuple.Create(values[0], values[1], values[2], values[3]);
            }
        }

        static int? SpacingToPx(string text, float width)
        {
            string t = text.Trim().ToLowerInvariant();
            float f;
            if (t.EndsWith("%"))
            {
                if (!float.TryParse(t.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return null;
                return (int)Math.Round(width * f / 100f);
            }
            if (t.EndsWith("px"))
            {
                if (!float.TryParse(t.Substring(0, t.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return null;
                return (int)Math.Round(f);
            }
            if (t.EndsWith("dp")) t = t.Substring(0, t.Length - 2);
            if (!float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return null;
            return (int)Math.Round(f * width / ReferenceWidthPx);
        }

        /// <summary>
        /// A font size text ("14", "14sp", "14pt", "14px") as a size in sp; unreadable or empty
        /// text gives the default size.
        /// </summary>
        public static float SetFontSizeInSp(string fontSize)
        {
            if (string.IsNullOrWhiteSpace(fontSize)) return DefaultFontSizeSp;
            string t = fontSize.Trim().ToLowerInvariant();
            foreach (var unit in new[] { "sp", "pt", "px", "dp" })
            {
                if (t.EndsWith(unit)) { t = t.Substring(0, t.Length - unit.Length).Trim(); break; }
            }
            float f;
            if (float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out f) && f > 0) return f;
            return DefaultFontSizeSp;
        }

        /// <summary>
        /// The cell's foreground colour, else the screen's body colour, on the text views; with
        /// neither they keep their own.
        /// </summary>
        public static void SetForegroundColour(ABS_Browser_Activity activity, CellStyle cellStyle, params TextView[] views)
        {
            string colour = !string.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor) ? cellStyle.strStyleCellForegroundColor : activity.styleBodyForegroundColor;
            if (string.IsNullOrEmpty(colour)) return;
            Color parsed = Utilities.GetColorFromHexString(colour);
            foreach (TextView view in views) view.SetTextColor(parsed);
        }

        /// <summary>A font size text (see SetFontSizeInSp) on the text views; an empty one leaves their size.</summary>
        public static void SetFontSize(string fontSize, params TextView[] views)
        {
            if (string.IsNullOrEmpty(fontSize)) return;
            foreach (TextView view in views) view.SetTextSize(ComplexUnitType.Sp, SetFontSizeInSp(fontSize));
        }

        /// <summary>
        /// The font the node's tag names (Style.Cell.FontName and the like; the app's assets hold
        /// it as name.ttf) on the text views; without the tag or the font they keep their own.
        /// </summary>
        public static void SetTypeface(Activity activity, INode node, string fontNameTag, params TextView[] views)
        {
            if (!node.HasTag(fontNameTag)) return;
            Typeface typeface = ((CoreApplication)activity.Application).GetTypeFace(activity, node.GetTag(fontNameTag) + ".ttf");
            if (typeface == null) return;
            foreach (TextView view in views) view.SetTypeface(typeface, TypefaceStyle.Normal);
        }

        /// <summary>The gravity of a Style.Cell.TextAlign ("left", "center", "right"); null for any other text.</summary>
        public static GravityFlags? TextAlignGravity(string textAlign)
        {
            switch (textAlign)
            {
                case "left": return GravityFlags.Left | GravityFlags.CenterVertical;
                case "center": return GravityFlags.Center;
                case "right": return GravityFlags.Right | GravityFlags.CenterVertical;
                default: return null;
            }
        }

        /// <summary>
        /// Applies a cell's container styles to the fragment's view: its padding, its background
        /// colour and its margin. With a margin colour the margin is drawn as coloured space inside
        /// the view; otherwise it is set on the view's layout parameters when they take margins,
        /// or added to the padding. Returns the width left for the content: the given width (the
        /// activity's when 0) less the horizontal margin and padding.
        /// </summary>
        public static int SetContainerStyles(ICoreActivity activity, CellStyle cellStyle, View view, string id, float parentWidthPx = 0)
        {
            float width = parentWidthPx > 0 ? parentWidthPx : (activity != null ? activity.activityWidthPx : 0);
            if (cellStyle == null || view == null) return (int)width;

            var margin = HandsetSpacingSet(width, cellStyle.strStyleCellMargin) ?? Tuple.Create(0, 0, 0, 0);
            var padding = HandsetSpacingSet(width, cellStyle.strStyleCellPadding) ?? Tuple.Create(0, 0, 0, 0);

            try
            {
                bool marginAsPadding = !string.IsNullOrEmpty(cellStyle.strStyleCellMarginBackgroundColor);
                if (!marginAsPadding && (margin.Item1 | margin.Item2 | margin.Item3 | margin.Item4) != 0)
                {
                    var marginParams = view.LayoutParameters as ViewGroup.MarginLayoutParams;
                    if (marginParams != null)
                    {
                        marginParams.SetMargins(margin.Item1, margin.Item2, margin.Item3, margin.Item4);
                        view.LayoutParameters = marginParams;
                    }
                    else
                    {
                        marginAsPadding = true;
                    }
                }

                if (marginAsPadding)
                {
                    view.SetPadding(padding.Item1 + margin.Item1, padding.Item2 + margin.Item2, padding.Item3 + margin.Item3, padding.Item4 + margin.Item4);
                }
                else if ((padding.Item1 | padding.Item2 | padding.Item3 | padding.Item4) != 0)
                {
                    view.SetPadding(padding.Item1, padding.Item2, padding.Item3, padding.Item4);
                }

                string background = !string.IsNullOrEmpty(cellStyle.strStyleCellMarginBackgroundColor)
                    ? cellStyle.strStyleCellMarginBackgroundColor
                    : cellStyle.strStyleCellBackgroundColor;
                if (!string.IsNullOrEmpty(background))
                {
                    view.SetBackgroundColor(Utilities.GetColorFromHexString(background));
                }
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("SetContainerStyles(" + id + "): " + ex.Message);
            }

            int inner = (int)width - margin.Item1 - margin.Item3 - padding.Item1 - padding.Item3;
            return inner > 0 ? inner : 0;
        }

        #endregion

        #region Images

        /// <summary>The cache file for an image URI: dir/MD5(uri) + extension.</summary>
        public static string GenerateCachedFilePath(string directory, string uri, string extension)
        {
            return System.IO.Path.Combine(directory ?? string.Empty, Utilities.Security.GenerateMD5(uri ?? string.Empty) + (extension ?? string.Empty));
        }

        static string ImageCacheDirectory
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }

        /// <summary>
        /// The largest power of two to divide an image's size by so that it is still at least the
        /// requested size (for BitmapFactory.Options.InSampleSize).
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;
            if (reqWidth <= 0 && reqHeight <= 0) return 1;

            if ((reqHeight > 0 && height > reqHeight) || (reqWidth > 0 && width > reqWidth))
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;
                while ((reqHeight <= 0 || (halfHeight / inSampleSize) >= reqHeight)
                       && (reqWidth <= 0 || (halfWidth / inSampleSize) >= reqWidth))
                {
                    inSampleSize *= 2;
                }
            }
            return inSampleSize;
        }

        /// <summary>
        /// The local file for an image: a local path as it is, or the cached download of an http(s)
        /// URI (downloaded now when not cached). Null when there is none.
        /// </summary>
        static async Task<string> GetCachedImageFile(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri)) return null;
            string trimmed = uri.Trim();

            if (trimmed.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                trimmed = new Uri(trimmed).LocalPath;

            if (!trimmed.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !trimmed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return File.Exists(trimmed) ? trimmed : null;

            string cachedFile = GenerateCachedFilePath(ImageCacheDirectory, trimmed, ".png");
            if (File.Exists(cachedFile)) return cachedFile;

            try
            {
                byte[] bytes;
                using (var webClient = new WebClient())
                {
                    bytes = await webClient.DownloadDataTaskAsync(new Uri(trimmed)).ConfigureAwait(false);
                }
                if (bytes == null || bytes.Length == 0) return null;
                Directory.CreateDirectory(ImageCacheDirectory);
                string tmp = cachedFile + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllBytes(tmp, bytes);
                if (!File.Exists(cachedFile)) File.Move(tmp, cachedFile);
                else File.Delete(tmp);
                return cachedFile;
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("Image not loaded: " + trimmed + " (" + ex.Message + ")");
                return null;
            }
        }

        static async Task<Bitmap> DecodeCachedBitmap(CoreApplication app, string file, int reqWidth, int reqHeight)
        {
            string key = file + "|" + reqWidth + "x" + reqHeight;
            if (app != null)
            {
                lock (app.BitmapCache)
                {
                    if (app.BitmapCache.ContainsKey(key) && app.BitmapCache[key] != null) return app.BitmapCache[key];
                }
            }

            Bitmap bitmap;
            if (reqWidth > 0 || reqHeight > 0)
            {
                var options = new BitmapFactory.Options();
                options.InJustDecodeBounds = true;
                await BitmapFactory.DecodeFileAsync(file, options);
                options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
                options.InJustDecodeBounds = false;
                bitmap = await BitmapFactory.DecodeFileAsync(file, options);
            }
            else
            {
                bitmap = await BitmapFactory.DecodeFileAsync(file);
            }

            if (bitmap != null && app != null)
            {
                lock (app.BitmapCache) app.BitmapCache[key] = bitmap;
            }
            return bitmap;
        }

        static void OnUiThread(object activity, Action action)
        {
            var act = activity as Activity;
            if (act != null) act.RunOnUiThread(action);
            else action();
        }

        /// <summary>
        /// Loads the image at uri (http(s) or a local file) into the image view, downsampled to
        /// about width x height (0 = any). With hideImage the view is hidden when there is no
        /// image; otherwise the caller decides whether it shows (a toggle shows one of two).
        /// </summary>
        public static async Task GetImageViewImage(ICoreActivity activity, ImageView imageView, string uri, int width, int height = 0, bool hideImage = false)
        {
            if (imageView == null) return;
            try
            {
                string file = await GetCachedImageFile(uri).ConfigureAwait(false);
                Bitmap bitmap = file == null ? null : await DecodeCachedBitmap(NodeFactory.AppOf(activity), file, width, height).ConfigureAwait(false);

                OnUiThread(activity, () =>
                {
                    if (bitmap != null)
                    {
                        imageView.SetImageBitmap(bitmap);
                    }
                    else if (hideImage)
                    {
                        imageView.Visibility = ViewStates.Gone;
                    }
                });
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
                if (hideImage) OnUiThread(activity, () => imageView.Visibility = ViewStates.Gone);
            }
        }

        /// <summary>
        /// A drawable for the cached image file: a bitmap drawable named name (nine-patch images
        /// are given as bitmaps too, their stretch data is kept on the editor's check).
        /// </summary>
        public static Drawable GetNinePatchDrawable(string cachedFilePath, string name, Activity activity)
        {
            if (string.IsNullOrEmpty(cachedFilePath) || !File.Exists(cachedFilePath)) return null;
            Bitmap bitmap = BitmapFactory.DecodeFile(cachedFilePath);
            if (bitmap == null) return null;
            return new BitmapDrawable(activity != null ? activity.Resources : null, bitmap);
        }

        static async Task<Drawable> GetBackgroundDrawable(Activity activity, string uri)
        {
            var app = NodeFactory.AppOf(activity);
            if (app != null)
            {
                lock (app.ActivityBackgroundBitmapCache)
                {
                    if (app.ActivityBackgroundBitmapCache.ContainsKey(uri) && app.ActivityBackgroundBitmapCache[uri] != null)
                        return app.ActivityBackgroundBitmapCache[uri];
                }
            }

            string file = await GetCachedImageFile(uri).ConfigureAwait(false);
            if (file == null) return null;
            Bitmap bitmap = await BitmapFactory.DecodeFileAsync(file);
            if (bitmap == null) return null;

            var drawable = new BitmapDrawable(activity != null ? activity.Resources : null, bitmap);
            if (app != null)
            {
                lock (app.ActivityBackgroundBitmapCache) app.ActivityBackgroundBitmapCache[uri] = drawable;
            }
            return drawable;
        }

        /// <summary>Sets the image at uri as the background of the view (a screen's body).</summary>
        public static async Task GetActivityBodyBackground(Activity activity, View view, string uri)
        {
            if (view == null || string.IsNullOrWhiteSpace(uri)) return;
            try
            {
                Drawable drawable = await GetBackgroundDrawable(activity, uri).ConfigureAwait(false);
                if (drawable == null) return;
                OnUiThread(activity, () => view.SetBackgroundDrawable(drawable));
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
            }
        }

        /// <summary>Sets the image at uri as the background of the activity's action bar.</summary>
        public static async Task GetActionBarBackgroundImage(Activity activity, string uri)
        {
            var compat = activity as Android.Support.V7.App.AppCompatActivity;
            if (compat == null || string.IsNullOrWhiteSpace(uri)) return;
            try
            {
                Drawable drawable = await GetBackgroundDrawable(activity, uri).ConfigureAwait(false);
                if (drawable == null) return;
                OnUiThread(activity, () =>
                {
                    if (compat.SupportActionBar != null) compat.SupportActionBar.SetBackgroundDrawable(drawable);
                });
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
            }
        }

        /// <summary>Image tags a node may carry besides a Media.Image's own URIs.</summary>
        static readonly string[] ImageTagKeys = { "Style.Icon", "Style.Icon.Right", "Style.Cell.BackgroundImage", "Style.Body.BackgroundImage", "Style.Header.BackgroundImage" };

        /// <summary>
        /// Adds the http(s) image URIs the nodes show (Media.Image URIs and icon/background tags)
        /// to the app's prefetch set, for ImagePrefetchService to download ahead of time.
        /// Returns how many were new.
        /// </summary>
        public static int AddUriToAppImagePrefetchUriHashSet(IEnumerable<INode> nodes, Activity activity)
        {
            var app = NodeFactory.AppOf(activity);
            if (app == null || nodes == null || app.ImagePrefetchUriHashSet == null) return 0;

            var uris = new List<string>();
            foreach (INode node in nodes.ToList())
            {
                if (node == null) continue;
                var image = node as Node.Media.Image;
                if (image != null)
                {
                    uris.Add(image.Uri);
                    uris.Add(image.AlternateUri);
                }
                if (node.HasTags())
                {
                    foreach (string key in ImageTagKeys) uris.Add(node.GetTag(key));
                }
            }

            int added = 0;
            lock (app.ImagePrefetchUriHashSet)
            {
                foreach (string uri in uris)
                {
                    if (string.IsNullOrWhiteSpace(uri)) continue;
                    string u = uri.Trim();
                    if (!u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !u.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) continue;
                    if (File.Exists(GenerateCachedFilePath(ImageCacheDirectory, u, ".png"))) continue;
                    if (app.ImagePrefetchUriHashSet.Add(u)) added++;
                }
            }
            return added;
        }

        #endregion
    }
}
