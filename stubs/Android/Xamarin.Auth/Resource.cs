// Stands in for the resource id class of the Xamarin.Auth library: the ids that the app's
// Resource.UpdateIdValues copies its own values into.
namespace Xamarin.Auth
{
    public partial class Resource
    {
        public partial class Animation
        {
            /// <summary>
            /// Resource id holders whose fields all start at 0 (arrays at null) and change only
            /// when assigned. The library's generated class instead gives each field an initial
            /// value.
            /// </summary>
            public static int slide_in_right;
            public static int slide_out_left;
        }

        public partial class Attribute
        {
            public static int font;
            public static int fontProviderAuthority;
            public static int fontProviderCerts;
            public static int fontProviderFetchStrategy;
            public static int fontProviderFetchTimeout;
            public static int fontProviderPackage;
            public static int fontProviderQuery;
            public static int fontStyle;
            public static int fontWeight;
        }

        public partial class Boolean
        {
            public static int abc_action_bar_embed_tabs;
        }

        public partial class Color
        {
            public static int notification_action_color_filter;
            public static int notification_icon_bg_color;
            public static int notification_material_background_media_default_color;
            public static int primary_text_default_material_dark;
            public static int ripple_material_light;
            public static int secondary_text_default_material_dark;
            public static int secondary_text_default_material_light;
        }

        public partial class Dimension
        {
            public static int compat_button_inset_horizontal_material;
            public static int compat_button_inset_vertical_material;
            public static int compat_button_padding_horizontal_material;
            public static int compat_button_padding_vertical_material;
            public static int compat_control_corner_material;
            public static int notification_action_icon_size;
            public static int notification_action_text_size;
            public static int notification_big_circle_margin;
            public static int notification_content_margin_start;
            public static int notification_large_icon_height;
            public static int notification_large_icon_width;
            public static int notification_main_column_padding_top;
            public static int notification_media_narrow_margin;
            public static int notification_right_icon_size;
            public static int notification_right_side_padding_top;
            public static int notification_small_icon_background_padding;
            public static int notification_small_icon_size_as_large;
            public static int notification_subtext_size;
            public static int notification_top_pad;
            public static int notification_top_pad_large_text;
        }

        public partial class Drawable
        {
            public static int ic_arrow_back;
            public static int notification_action_background;
            public static int notification_bg;
            public static int notification_bg_low;
            public static int notification_bg_low_normal;
            public static int notification_bg_low_pressed;
            public static int notification_bg_normal;
            public static int notification_bg_normal_pressed;
            public static int notification_icon_background;
            public static int notification_template_icon_bg;
            public static int notification_template_icon_low_bg;
            public static int notification_tile_bg;
            public static int notify_panel_notification_icon_bg;
        }

        public partial class Id
        {
            public static int action0;
            public static int action_container;
            public static int action_divider;
            public static int action_image;
            public static int @async;
            public static int action_text;
            public static int actions;
            public static int blocking;
            public static int cancel_action;
            public static int chronometer;
            public static int end_padder;
            public static int forever;
            public static int icon;
            public static int icon_group;
            public static int info;
            public static int italic;
            public static int line1;
            public static int line3;
            public static int media_actions;
            public static int normal;
            public static int notification_background;
            public static int notification_main_column;
            public static int notification_main_column_container;
            public static int right_icon;
            public static int right_side;
            public static int status_bar_latest_event_content;
            public static int text;
            public static int text2;
            public static int time;
            public static int title;
            public static int webview;
        }

        public partial class Integer
        {
            public static int cancel_button_image_alpha;
            public static int status_bar_notification_info_maxnum;
        }

        public partial class Layout
        {
            public static int activity_webview;
            public static int notification_action;
            public static int notification_action_tombstone;
            public static int notification_media_action;
            public static int notification_media_cancel_action;
            public static int notification_template_big_media;
            public static int notification_template_big_media_custom;
            public static int notification_template_big_media_narrow;
            public static int notification_template_big_media_narrow_custom;
            public static int notification_template_custom_big;
            public static int notification_template_icon_group;
            public static int notification_template_lines_media;
            public static int notification_template_media;
            public static int notification_template_media_custom;
            public static int notification_template_part_chronometer;
            public static int notification_template_part_time;
        }

        public partial class String
        {
            public static int library_name;
            public static int status_bar_notification_info_overflow;
            public static int title_activity_webview;
        }

        public partial class Style
        {
            public static int TextAppearance_Compat_Notification;
            public static int TextAppearance_Compat_Notification_Info;
            public static int TextAppearance_Compat_Notification_Info_Media;
            public static int TextAppearance_Compat_Notification_Line2;
            public static int TextAppearance_Compat_Notification_Line2_Media;
            public static int TextAppearance_Compat_Notification_Media;
            public static int TextAppearance_Compat_Notification_Time;
            public static int TextAppearance_Compat_Notification_Time_Media;
            public static int TextAppearance_Compat_Notification_Title;
            public static int TextAppearance_Compat_Notification_Title_Media;
            public static int Widget_Compat_NotificationActionContainer;
            public static int Widget_Compat_NotificationActionText;
        }

        public partial class Styleable
        {
            /// <summary>
            /// These arrays are null until assigned, so indexing them or reading Length before the
            /// copy throws NullReferenceException.
            /// </summary>
            public static int[] FontFamily;
            public static int[] FontFamilyFont;
            public static int FontFamilyFont_font;
            public static int FontFamilyFont_fontStyle;
            public static int FontFamilyFont_fontWeight;
            public static int FontFamily_fontProviderAuthority;
            public static int FontFamily_fontProviderCerts;
            public static int FontFamily_fontProviderFetchStrategy;
            public static int FontFamily_fontProviderFetchTimeout;
            public static int FontFamily_fontProviderPackage;
            public static int FontFamily_fontProviderQuery;
        }
    }
}
