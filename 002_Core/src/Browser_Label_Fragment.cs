using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using CommonMark;
using Core.Controls;

namespace Core
{   
    public class Browser_Label_Fragment : Browser_Base_Fragment
    {
        // The current Core application instance.
        public CoreApplication app;

        // Helps instantiate this fragment.
        public static Browser_Label_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0f)
        {
            // Fields are assigned directly rather than through arguments, so they are not kept
            // across recreation unless the bundle restore restores them.
            Browser_Label_Fragment fragment = new Browser_Label_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;

            // The parent width is passed to the container so it can properly calculate dynamic heights.
            // If an image has an aspect ratio, we have to know its parents (and its parents) dynamic
            // width in order to then set its height.
            fragment.parentWidthPx = _parentWidthPx;

            return fragment;
        }

        // The layout for this fragment.
        private LinearLayout layoutContent;

        // The Browser Label.
        TextView txtBrowserLabel;

        // The text to render.
        public string text;

        // The width of the parent.
        float parentWidthPx = 0;

        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            // The hosting activity must be an ABS_Browser_Activity; any other activity throws an
            // InvalidCastException here.
            this.activity = (ABS_Browser_Activity)_activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.browser_label_fragment, container, false);
            // State is restored before node is read below, so a recreated fragment can still
            // render.
            RestoreStateFromBundle(bundle, app);
           
            // Without a node the inflated layout is returned unstyled, untagged and with no text.
            if (node != null) {
                if (node != null) {
                    if (node.Tags != null) {
                        if (node.Tags.ContainsKey("Node.HasJavascript")) {
                            if (node.Tags["Node.HasJavascript"] == "1") {
                                // Evaluate Javascript
                                node = Utilities.EvaluateNodeJavascript(app, node);

                                // We track this to stop multiple calls to run JS on subsequente resumes such as interaction within the Browser_HTML_Activity etc.
                                hasEvaluatedJavascript = true;
                            }
                        }
                    }
                }

                // Render text.
                SetText();

                // Render style and content.
                SetUpView();
                
                // Ensure that our view is pinned.
                CheckPinning();

                // Tag view.
                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                // The tag is wrapped because a View tag must be a Java object; the wrapper carries
                // the node and tag name so the view can be identified later.
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                // Set a reference to our layout container.
                layoutContent = fragmentView.FindViewById(Resource.Id.container) as LinearLayout;
            }

            // Return the view.
            return fragmentView;
        }

        // Setup of the view, either for the instance, or when updating content.
        public void SetUpView()
        {
            // Any exception here is swallowed, so a node with null Tags or a missing view leaves
            // the label partly styled rather than crashing the screen.
            try
            {
                // Setup style, styled via CSS.
                BrowserViewHelper.CellStyle cellStyle = new BrowserViewHelper.CellStyle(node);
                BrowserViewHelper.SetContainerStyles(this.activity, cellStyle, fragmentView, node.ID, parentWidthPx);

                // Setup the browser label.
                // Some global custom apps, disable FitWith via using a layout which forces the AutoResizeTextView with a global default set to "FitWidth".
                // To account for this we should use that AutoResizeTextView if the styleCellFontSize is "FitWidth", otherwise default using the standard TextView object.
                if (cellStyle.strStyleCellFontSize == "FitWidth")
                {
                    // Get as the auto fitting text view specifically.
                    txtBrowserLabel = fragmentView.FindViewById(Resource.Id.browser_label_text) as AutoResizeTextView;
                } else
                {
                    // Get as the regular text view.
                    txtBrowserLabel = fragmentView.FindViewById(Resource.Id.browser_label_text_textview) as TextView;

                    // Font size.
                    if (!String.IsNullOrEmpty(cellStyle.strStyleCellFontSize))
                    {
                        // Only the plain TextView gets an explicit size; in the FitWidth case the
                        // auto-resizing view sizes itself.
                        txtBrowserLabel.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize));
                    }
                }

                // To appease Android 9 and cater to xml opt-out of using FitWidth language, we use the TextView implementation of the
                // AutoResizeTextView so we need to set Visibility.
                txtBrowserLabel.Visibility = ViewStates.Visible;

                // Alignment.
                switch (cellStyle.strStyleCellTextAlign)
                {
                    // Any other alignment value, or none, keeps the gravity from the layout.
                    case "left":
                        txtBrowserLabel.Gravity = GravityFlags.Left;
                        break;
                    case "center":
                        txtBrowserLabel.Gravity = GravityFlags.Center;
                        break;
                    case "right":
                        txtBrowserLabel.Gravity = GravityFlags.Right;
                        break;
                }

                // Foreground color. If not specified, use the default from the layout.
                string strForegroundColor = string.Empty;

                // Check for the more genereal style.body foreground color if it exists.
                if(!string.IsNullOrEmpty(this.activity.styleBodyForegroundColor))
                    strForegroundColor = this.activity.styleBodyForegroundColor;

                // Override with potential cell specific style.
                if (!String.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor))
                    strForegroundColor = cellStyle.strStyleCellForegroundColor;

                // Set.
                if (!String.IsNullOrEmpty(strForegroundColor))
                {
                    // The cell colour overrides the activity body colour; if both are empty the
                    // layout default stays.
                    Android.Graphics.Color color = Utilities.GetColorFromHexString(strForegroundColor);
                    txtBrowserLabel.SetTextColor(color);
                }

                // Set font if present.
                try
                {
                    // Font loading is guarded separately so a missing or bad font file does not
                    // stop the text from being rendered.
                    if (node.Tags.ContainsKey("Style.Cell.FontName"))
                    {
                        // The font tag holds the file name without extension; ".ttf" is appended
                        // here.
                        Android.Graphics.Typeface tf = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                        if (tf != null)
                            txtBrowserLabel.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                    }
                } catch(Exception err)
                {
                }

				// Render markdown text if applicable. Otherwise render plain text string.
				if (node.Tags.ContainsKey("Style.Cell.TextFormatting") && node.Tags["Style.Cell.TextFormatting"] == "Markdown")
				{
					// Convert Markdown to HTML.
					string convertedMarkdownText = CommonMarkConverter.Convert(text);

					// Remove paragraph added by the Markdown text convert tool. We don't want to add more space than is needed around the text.
					// Remove at the start.
					if (convertedMarkdownText.StartsWith("<p>"))
						convertedMarkdownText = convertedMarkdownText.Remove(0, 3);

					// Remove at the end.
					if (convertedMarkdownText.EndsWith("</p>\n\n"))
						convertedMarkdownText = convertedMarkdownText.Remove(convertedMarkdownText.Length - 6, 6);


					// Render Text as HTML String.
					txtBrowserLabel.TextFormatted = Android.Text.Html.FromHtml(convertedMarkdownText);
				} else {
					// Render text - Plain text strings.
					// Currently need to force to plain text of a limited choice of tags otherwise anchor tag ports through on a lot of xml
					txtBrowserLabel.Text = Utilities.StripTagsCharArray(Utilities.CleanText(text));
				}

                // Set the accessibility label if present.
                if (node.HasTag("Style.Accessibility.Label")) {
                    // Set last, so a failure earlier in this method, which the outer catch
                    // swallows, leaves the previous description in place.
                    txtBrowserLabel.ContentDescription = node.Tags["Style.Accessibility.Label"];
                }
            } catch
            {
            }
        }

        // Since fragments are re-used, to re-render content this should be called.
        public override void UpdateContent(INode _node)
        {
            try
            {
                // Set vars.
                node = _node;
                // A node from the store holds its script again, so it is evaluated as in OnCreateView.
                if (hasEvaluatedJavascript) node = Utilities.EvaluateNodeJavascript(app, node);

                // Tag view.
                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                // UpdateContent may run before OnCreateView, when there is no view yet to tag.
                if(fragmentView != null)
                    fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                // Render fragment onto main thread.
                if (activity != null)
                {
                    // Insert on main thread in case it is called from a background worker.
                    activity.RunOnUiThread(() =>
                    {
                        // Render text.
                        SetText();

                        // Setup style and content.
                        SetUpView();
                    });
                }
            } catch
            {
            }
        }

        public void SetText()
        {
            try
            {
                // Text.
                this.text = string.Empty;
                // The tag name prefix selects the text source: parent price, parent description,
                // or by default this node's name. Text is reset first, so every path that fails
                // leaves an empty string rather than stale text.
                if (tagName.StartsWith("Browser_Label_Fragment_Parent_Price-"))
                {
                    if (activity.nodeRoot != null)
                    {
                        if (activity.nodeRoot is Node.Orderable)
                        {
                            // The check above tests Orderable but the cast is to Purchaseable, so
                            // an Orderable that is not Purchaseable gives null here; the Price
                            // access then throws and text stays empty.
                            Node.Orderable.Purchaseable purchaseableNode = activity.nodeRoot as Node.Orderable.Purchaseable;

                            // Determine the "From" label for more context.
                            string priceFromString = string.Empty;
                            IEnumerable<INode> nodesOnThisLevelWithOrderable = app.NodeStore.Descendants(activity.nodeRoot.ID, "Node.Orderable.Purchaseable");
                            // Any purchaseable descendant with a non-zero price (negative
                            // included) triggers the "From" label. On an empty sequence Any
                            // returns false. A descendant that is not Purchaseable makes the cast
                            // yield null and throws, which the outer catch swallows, leaving the
                            // text empty.
                            bool hasNonZeroPrice = nodesOnThisLevelWithOrderable.Any(n => (n as Node.Orderable.Purchaseable).Price != 0);
                            if (hasNonZeroPrice)
                            {
                                priceFromString = app.Localisation.GetStringWithKey("From") + " ";
                            }

                            // Format price.
                            try
                            {
                                // "N2" with the invariant culture always gives two decimals, a
                                // comma group separator and a dot decimal point, for example
                                // 1234.5 becomes "1,234.50" whatever the device locale.
                                this.text += app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + purchaseableNode.Price.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch (Exception err)
                            {
                                // Fallback when the localisation lookup or the formatting throws:
                                // uses the default ToString of the price with a fixed currency
                                // suffix.
                                this.text += purchaseableNode.Price.ToString() + " GBP";
                            }
                        }
                    }
                }
                else if (tagName.StartsWith("Browser_Label_Fragment_Parent_Desc-"))
                {
                    // Display the descriptive text.
                    if (!String.IsNullOrEmpty(activity.nodeRoot.Desc))
                    {
                        // An empty or null description leaves text empty; a null nodeRoot throws
                        // and is swallowed by the catch.
                        this.text = activity.nodeRoot.Desc;
                    }
                }
                else
                {
                    // Display the default name.
                    this.text = node.Name;
                }
            }
            catch
            {
            }
        }

        // We want to re-run the evaluate Javascript if the Javascript changes data the rendered data. In the likes of Browser HTML Activity.
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // JavaScript is re-run only for nodes that were evaluated in OnCreateView, and
                // only when the fragment has already been resumed once. The first OnResume after
                // creation finds fragmentIsActive false, so the freshly evaluated node is not
                // evaluated a second time.
                if (this.hasEvaluatedJavascript)
                {
                    if (this.fragmentIsActive)
                    {
                        // Re-read the node from the store by ID rather than reusing this.node,
                        // which already holds the output of an earlier evaluation; evaluating that
                        // again would stack changes.
                        INode sourceNode = app.NodeStore.NodeWithID(this.node.ID);
                        this.node = Utilities.EvaluateNodeJavascript(app, sourceNode);
                        this.UpdateContent(this.node);
                    }
                }
            } catch
            {
            }

            // Set fragment is active state. Onresume can be excuted ONCE without OnPause being executed if the fragment is contructed and instigated for the first time.
            // In this case we need to known whether the fragment was active or not.
            this.fragmentIsActive = true;
        }

        public override void OnActivityCreated(Bundle p0)
        {
            base.OnActivityCreated(p0);
        }
    }
}
