#pragma warning disable 1591

namespace Core
{
	public partial class Resource
	{
		public partial class Color
		{
			// aapt resource value: 0x7f0a00ce
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_background_cache_hint_selector_material_dark = 2131361998;
			// aapt resource value: 0x7f0a00cf
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_background_cache_hint_selector_material_light = 2131361999;
			// aapt resource value: 0x7f0a00d0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_btn_colored_borderless_text_material = 2131362000;
			// aapt resource value: 0x7f0a00d1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_btn_colored_text_material = 2131362001;
			// aapt resource value: 0x7f0a00d2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_color_highlight_material = 2131362002;
			// aapt resource value: 0x7f0a00d3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_hint_foreground_material_dark = 2131362003;
			// aapt resource value: 0x7f0a00d4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_hint_foreground_material_light = 2131362004;
			// aapt resource value: 0x7f0a0017
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_input_method_navigation_guard = 2131361815;
			// aapt resource value: 0x7f0a00d5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_primary_text_disable_only_material_dark = 2131362005;
			// aapt resource value: 0x7f0a00d6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_primary_text_disable_only_material_light = 2131362006;
			// aapt resource value: 0x7f0a00d7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_primary_text_material_dark = 2131362007;
			// aapt resource value: 0x7f0a00d8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_primary_text_material_light = 2131362008;
			// aapt resource value: 0x7f0a00d9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_search_url_text = 2131362009;
			// aapt resource value: 0x7f0a0018
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_search_url_text_normal = 2131361816;
			// aapt resource value: 0x7f0a0019
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_search_url_text_pressed = 2131361817;
			// aapt resource value: 0x7f0a001a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_search_url_text_selected = 2131361818;
			// aapt resource value: 0x7f0a00da
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_secondary_text_material_dark = 2131362010;
			// aapt resource value: 0x7f0a00db
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_secondary_text_material_light = 2131362011;
			// aapt resource value: 0x7f0a00dc
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_tint_btn_checkable = 2131362012;
			// aapt resource value: 0x7f0a00dd
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_tint_default = 2131362013;
			// aapt resource value: 0x7f0a00de
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_tint_edittext = 2131362014;
			// aapt resource value: 0x7f0a00df
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_tint_seek_thumb = 2131362015;
			// aapt resource value: 0x7f0a00e0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_tint_spinner = 2131362016;
			// aapt resource value: 0x7f0a00e1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_tint_switch_track = 2131362017;
			// aapt resource value: 0x7f0a001b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int accent_material_dark = 2131361819;
			// aapt resource value: 0x7f0a001c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int accent_material_light = 2131361820;
			// aapt resource value: 0x7f0a00b5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int aqua = 2131361973;
			// aapt resource value: 0x7f0a001d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int background_floating_material_dark = 2131361821;
			// aapt resource value: 0x7f0a001e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int background_floating_material_light = 2131361822;
			// aapt resource value: 0x7f0a0078
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int background_gray = 2131361912;
			// aapt resource value: 0x7f0a0079
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int background_light_grey = 2131361913;
			// aapt resource value: 0x7f0a001f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int background_material_dark = 2131361823;
			// aapt resource value: 0x7f0a0020
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int background_material_light = 2131361824;
			// aapt resource value: 0x7f0a007a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int black = 2131361914;
			// aapt resource value: 0x7f0a007b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int black_20_percent_opacity = 2131361915;
			// aapt resource value: 0x7f0a007c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int black_60_percent_opacity = 2131361916;
			// aapt resource value: 0x7f0a007d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int black_text = 2131361917;
			// aapt resource value: 0x7f0a00b9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int blue = 2131361977;
			// aapt resource value: 0x7f0a00c2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bottomactionbar_background_end = 2131361986;
			// aapt resource value: 0x7f0a00c3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bottomactionbar_background_item_pressed_end = 2131361987;
			// aapt resource value: 0x7f0a00c4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bottomactionbar_background_item_pressed_start = 2131361988;
			// aapt resource value: 0x7f0a00c1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bottomactionbar_background_start = 2131361985;
			// aapt resource value: 0x7f0a00bf
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bottomactionbar_separator = 2131361983;
			// aapt resource value: 0x7f0a00c0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bottomactionbar_title = 2131361984;
			// aapt resource value: 0x7f0a0021
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bright_foreground_disabled_material_dark = 2131361825;
			// aapt resource value: 0x7f0a0022
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bright_foreground_disabled_material_light = 2131361826;
			// aapt resource value: 0x7f0a0023
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bright_foreground_inverse_material_dark = 2131361827;
			// aapt resource value: 0x7f0a0024
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bright_foreground_inverse_material_light = 2131361828;
			// aapt resource value: 0x7f0a0025
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bright_foreground_material_dark = 2131361829;
			// aapt resource value: 0x7f0a0026
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bright_foreground_material_light = 2131361830;
			// aapt resource value: 0x7f0a005e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_base_background = 2131361886;
			// aapt resource value: 0x7f0a006a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_black = 2131361898;
			// aapt resource value: 0x7f0a006b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_black_12 = 2131361899;
			// aapt resource value: 0x7f0a006c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_black_38 = 2131361900;
			// aapt resource value: 0x7f0a006d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_black_54 = 2131361901;
			// aapt resource value: 0x7f0a006e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_black_87 = 2131361902;
			// aapt resource value: 0x7f0a006f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_blue = 2131361903;
			// aapt resource value: 0x7f0a005f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_blue_pressed = 2131361887;
			// aapt resource value: 0x7f0a0060
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_border_color = 2131361888;
			// aapt resource value: 0x7f0a0061
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_button_disabled_color = 2131361889;
			// aapt resource value: 0x7f0a0062
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_color_primary = 2131361890;
			// aapt resource value: 0x7f0a0063
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_color_primary_dark = 2131361891;
			// aapt resource value: 0x7f0a0064
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_error_red = 2131361892;
			// aapt resource value: 0x7f0a0070
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_background_dark = 2131361904;
			// aapt resource value: 0x7f0a0071
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_background_light = 2131361905;
			// aapt resource value: 0x7f0a0072
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_light_gray = 2131361906;
			// aapt resource value: 0x7f0a0065
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_paypal_monogram_button_background = 2131361893;
			// aapt resource value: 0x7f0a0066
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_paypal_monogram_button_background_pressed = 2131361894;
			// aapt resource value: 0x7f0a0067
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_text_blue = 2131361895;
			// aapt resource value: 0x7f0a0068
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_very_light_gray = 2131361896;
			// aapt resource value: 0x7f0a0073
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_white = 2131361907;
			// aapt resource value: 0x7f0a0074
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_white_12 = 2131361908;
			// aapt resource value: 0x7f0a0075
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_white_38 = 2131361909;
			// aapt resource value: 0x7f0a0076
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_white_54 = 2131361910;
			// aapt resource value: 0x7f0a0077
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_white_87 = 2131361911;
			// aapt resource value: 0x7f0a0069
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_white_pressed = 2131361897;
			// aapt resource value: 0x7f0a0027
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int button_material_dark = 2131361831;
			// aapt resource value: 0x7f0a0028
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int button_material_light = 2131361832;
			// aapt resource value: 0x7f0a0013
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_dark_background = 2131361811;
			// aapt resource value: 0x7f0a0014
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_light_background = 2131361812;
			// aapt resource value: 0x7f0a0015
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_shadow_end_color = 2131361813;
			// aapt resource value: 0x7f0a0016
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_shadow_start_color = 2131361814;
			// aapt resource value: 0x7f0a007e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int checkout_label_grey = 2131361918;
			// aapt resource value: 0x7f0a007f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int colorAccent = 2131361919;
			// aapt resource value: 0x7f0a0080
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int colorPrimary = 2131361920;
			// aapt resource value: 0x7f0a0081
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int colorPrimaryDark = 2131361921;
			// aapt resource value: 0x7f0a00e2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_button = 2131362018;
			// aapt resource value: 0x7f0a008a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_button_disabled = 2131361930;
			// aapt resource value: 0x7f0a008b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_button_enabled = 2131361931;
			// aapt resource value: 0x7f0a008c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background = 2131361932;
			// aapt resource value: 0x7f0a008d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_border = 2131361933;
			// aapt resource value: 0x7f0a008e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_shadow = 2131361934;
			// aapt resource value: 0x7f0a008f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_title_container = 2131361935;
			// aapt resource value: 0x7f0a0090
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_cross_promotion_card_price = 2131361936;
			// aapt resource value: 0x7f0a0091
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_cross_promotion_card_review_count = 2131361937;
			// aapt resource value: 0x7f0a0092
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_cross_promotion_card_subtitle = 2131361938;
			// aapt resource value: 0x7f0a0093
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_cross_promotion_small_card_recommendation_tab_text = 2131361939;
			// aapt resource value: 0x7f0a0094
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_custom_notification_content = 2131361940;
			// aapt resource value: 0x7f0a0095
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_custom_notification_time = 2131361941;
			// aapt resource value: 0x7f0a0096
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_custom_notification_title = 2131361942;
			// aapt resource value: 0x7f0a0097
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_description = 2131361943;
			// aapt resource value: 0x7f0a0098
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_domain = 2131361944;
			// aapt resource value: 0x7f0a0099
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_feedback_form_background = 2131361945;
			// aapt resource value: 0x7f0a009a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_feedback_form_is_bug = 2131361946;
			// aapt resource value: 0x7f0a009b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_feedback_form_navigation_bar_background = 2131361947;
			// aapt resource value: 0x7f0a009c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_background_dark = 2131361948;
			// aapt resource value: 0x7f0a009d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_background_light = 2131361949;
			// aapt resource value: 0x7f0a009e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_button_bg_light = 2131361950;
			// aapt resource value: 0x7f0a009f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_button_close_light = 2131361951;
			// aapt resource value: 0x7f0a00a0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_button_text_light = 2131361952;
			// aapt resource value: 0x7f0a00a1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_chevron = 2131361953;
			// aapt resource value: 0x7f0a00a2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_frame_light = 2131361954;
			// aapt resource value: 0x7f0a00a3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_header_text_light = 2131361955;
			// aapt resource value: 0x7f0a00a4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_icon = 2131361956;
			// aapt resource value: 0x7f0a00a5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_icon_background = 2131361957;
			// aapt resource value: 0x7f0a00a6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_text_dark = 2131361958;
			// aapt resource value: 0x7f0a00a7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_inappmessage_text_light = 2131361959;
			// aapt resource value: 0x7f0a00a8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_newsfeed_swipe_refresh_color_1 = 2131361960;
			// aapt resource value: 0x7f0a00a9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_newsfeed_swipe_refresh_color_2 = 2131361961;
			// aapt resource value: 0x7f0a00aa
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_newsfeed_swipe_refresh_color_3 = 2131361962;
			// aapt resource value: 0x7f0a00ab
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_newsfeed_swipe_refresh_color_4 = 2131361963;
			// aapt resource value: 0x7f0a00ac
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_title = 2131361964;
			// aapt resource value: 0x7f0a00e3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_dark = 2131362019;
			// aapt resource value: 0x7f0a000b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_dark_default = 2131361803;
			// aapt resource value: 0x7f0a000c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_dark_disabled = 2131361804;
			// aapt resource value: 0x7f0a000d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_dark_focused = 2131361805;
			// aapt resource value: 0x7f0a000e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_dark_pressed = 2131361806;
			// aapt resource value: 0x7f0a00e4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_light = 2131362020;
			// aapt resource value: 0x7f0a000f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_light_default = 2131361807;
			// aapt resource value: 0x7f0a0010
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_light_disabled = 2131361808;
			// aapt resource value: 0x7f0a0011
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_light_focused = 2131361809;
			// aapt resource value: 0x7f0a0012
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_text_light_pressed = 2131361810;
			// aapt resource value: 0x7f0a00e5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int common_google_signin_btn_tint = 2131362021;
			// aapt resource value: 0x7f0a00be
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int darkgreen = 2131361982;
			// aapt resource value: 0x7f0a00bb
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int darkgrey = 2131361979;
			// aapt resource value: 0x7f0a0053
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_shadow_color = 2131361875;
			// aapt resource value: 0x7f0a00e6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_error = 2131362022;
			// aapt resource value: 0x7f0a0054
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_shadow_end_color = 2131361876;
			// aapt resource value: 0x7f0a0055
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_shadow_mid_color = 2131361877;
			// aapt resource value: 0x7f0a0056
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_shadow_start_color = 2131361878;
			// aapt resource value: 0x7f0a0057
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_stroke_end_inner_color = 2131361879;
			// aapt resource value: 0x7f0a0058
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_stroke_end_outer_color = 2131361880;
			// aapt resource value: 0x7f0a0059
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_stroke_top_inner_color = 2131361881;
			// aapt resource value: 0x7f0a005a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_stroke_top_outer_color = 2131361882;
			// aapt resource value: 0x7f0a005b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_background_color = 2131361883;
			// aapt resource value: 0x7f0a00e7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_tint_password_toggle = 2131362023;
			// aapt resource value: 0x7f0a0029
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int dim_foreground_disabled_material_dark = 2131361833;
			// aapt resource value: 0x7f0a002a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int dim_foreground_disabled_material_light = 2131361834;
			// aapt resource value: 0x7f0a002b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int dim_foreground_material_dark = 2131361835;
			// aapt resource value: 0x7f0a002c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int dim_foreground_material_light = 2131361836;
			// aapt resource value: 0x7f0a002d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int error_color_material = 2131361837;
			// aapt resource value: 0x7f0a002e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int foreground_material_dark = 2131361838;
			// aapt resource value: 0x7f0a002f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int foreground_material_light = 2131361839;
			// aapt resource value: 0x7f0a00ae
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int fuchsia = 2131361966;
			// aapt resource value: 0x7f0a00b1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int gray = 2131361969;
			// aapt resource value: 0x7f0a00b8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int green = 2131361976;
			// aapt resource value: 0x7f0a0030
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int highlighted_text_material_dark = 2131361840;
			// aapt resource value: 0x7f0a0031
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int highlighted_text_material_light = 2131361841;
			// aapt resource value: 0x7f0a0082
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int hint_text_color = 2131361922;
			// aapt resource value: 0x7f0a00cd
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int ic_launcher_background = 2131361997;
			// aapt resource value: 0x7f0a0083
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int light_green = 2131361923;
			// aapt resource value: 0x7f0a0084
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int light_green_disabled = 2131361924;
			// aapt resource value: 0x7f0a0085
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int lighter_grey_border = 2131361925;
			// aapt resource value: 0x7f0a00bc
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int lightgrey = 2131361980;
			// aapt resource value: 0x7f0a00b6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int lime = 2131361974;
			// aapt resource value: 0x7f0a0086
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int main_text_grey = 2131361926;
			// aapt resource value: 0x7f0a00c6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int mapviewbutton_background_end = 2131361990;
			// aapt resource value: 0x7f0a00c7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int mapviewbutton_background_item_pressed_end = 2131361991;
			// aapt resource value: 0x7f0a00c8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int mapviewbutton_background_item_pressed_start = 2131361992;
			// aapt resource value: 0x7f0a00c5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int mapviewbutton_background_start = 2131361989;
			// aapt resource value: 0x7f0a00b4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int maroon = 2131361972;
			// aapt resource value: 0x7f0a0032
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_blue_grey_800 = 2131361842;
			// aapt resource value: 0x7f0a0033
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_blue_grey_900 = 2131361843;
			// aapt resource value: 0x7f0a0034
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_blue_grey_950 = 2131361844;
			// aapt resource value: 0x7f0a0035
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_deep_teal_200 = 2131361845;
			// aapt resource value: 0x7f0a0036
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_deep_teal_500 = 2131361846;
			// aapt resource value: 0x7f0a0037
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_100 = 2131361847;
			// aapt resource value: 0x7f0a0038
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_300 = 2131361848;
			// aapt resource value: 0x7f0a0039
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_50 = 2131361849;
			// aapt resource value: 0x7f0a003a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_600 = 2131361850;
			// aapt resource value: 0x7f0a003b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_800 = 2131361851;
			// aapt resource value: 0x7f0a003c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_850 = 2131361852;
			// aapt resource value: 0x7f0a003d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int material_grey_900 = 2131361853;
			// aapt resource value: 0x7f0a00ba
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int navy = 2131361978;
			// aapt resource value: 0x7f0a005c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_action_color_filter = 2131361884;
			// aapt resource value: 0x7f0a005d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_icon_bg_color = 2131361885;
			// aapt resource value: 0x7f0a0052
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_material_background_media_default_color = 2131361874;
			// aapt resource value: 0x7f0a00b2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int olive = 2131361970;
			// aapt resource value: 0x7f0a003e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_dark_material_dark = 2131361854;
			// aapt resource value: 0x7f0a003f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_dark_material_light = 2131361855;
			// aapt resource value: 0x7f0a0040
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_material_dark = 2131361856;
			// aapt resource value: 0x7f0a0041
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_material_light = 2131361857;
			// aapt resource value: 0x7f0a0042
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_text_default_material_dark = 2131361858;
			// aapt resource value: 0x7f0a0043
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_text_default_material_light = 2131361859;
			// aapt resource value: 0x7f0a0044
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_text_disabled_material_dark = 2131361860;
			// aapt resource value: 0x7f0a0045
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int primary_text_disabled_material_light = 2131361861;
			// aapt resource value: 0x7f0a00b3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int purple = 2131361971;
			// aapt resource value: 0x7f0a00af
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int red = 2131361967;
			// aapt resource value: 0x7f0a0087
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int red_invalid_input_highlight = 2131361927;
			// aapt resource value: 0x7f0a0046
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int ripple_material_dark = 2131361862;
			// aapt resource value: 0x7f0a0047
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int ripple_material_light = 2131361863;
			// aapt resource value: 0x7f0a0048
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int secondary_text_default_material_dark = 2131361864;
			// aapt resource value: 0x7f0a0049
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int secondary_text_default_material_light = 2131361865;
			// aapt resource value: 0x7f0a004a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int secondary_text_disabled_material_dark = 2131361866;
			// aapt resource value: 0x7f0a004b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int secondary_text_disabled_material_light = 2131361867;
			// aapt resource value: 0x7f0a0088
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int separator_line_grey = 2131361928;
			// aapt resource value: 0x7f0a00b0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int silver = 2131361968;
			// aapt resource value: 0x7f0a004c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int switch_thumb_disabled_material_dark = 2131361868;
			// aapt resource value: 0x7f0a004d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int switch_thumb_disabled_material_light = 2131361869;
			// aapt resource value: 0x7f0a00e8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int switch_thumb_material_dark = 2131362024;
			// aapt resource value: 0x7f0a00e9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int switch_thumb_material_light = 2131362025;
			// aapt resource value: 0x7f0a004e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int switch_thumb_normal_material_dark = 2131361870;
			// aapt resource value: 0x7f0a004f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int switch_thumb_normal_material_light = 2131361871;
			// aapt resource value: 0x7f0a00b7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int teal = 2131361975;
			// aapt resource value: 0x7f0a00ca
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int toolbaricontint = 2131361994;
			// aapt resource value: 0x7f0a0050
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_background_dark = 2131361872;
			// aapt resource value: 0x7f0a0051
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_background_light = 2131361873;
			// aapt resource value: 0x7f0a00cb
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int translucent_black = 2131361995;
			// aapt resource value: 0x7f0a00cc
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int translucent_white = 2131361996;
			// aapt resource value: 0x7f0a00bd
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int transparent = 2131361981;
			// aapt resource value: 0x7f0a0000
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_bright_foreground_disabled_holo_light = 2131361792;
			// aapt resource value: 0x7f0a0001
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_bright_foreground_holo_dark = 2131361793;
			// aapt resource value: 0x7f0a0002
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_bright_foreground_holo_light = 2131361794;
			// aapt resource value: 0x7f0a0003
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_dim_foreground_disabled_holo_dark = 2131361795;
			// aapt resource value: 0x7f0a0004
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_dim_foreground_holo_dark = 2131361796;
			// aapt resource value: 0x7f0a0005
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_highlighted_text_holo_dark = 2131361797;
			// aapt resource value: 0x7f0a0006
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_highlighted_text_holo_light = 2131361798;
			// aapt resource value: 0x7f0a0007
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_hint_foreground_holo_dark = 2131361799;
			// aapt resource value: 0x7f0a0008
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_hint_foreground_holo_light = 2131361800;
			// aapt resource value: 0x7f0a0009
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_holo_blue_light = 2131361801;
			// aapt resource value: 0x7f0a000a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_link_text_light = 2131361802;
			// aapt resource value: 0x7f0a00ea
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_primary_text_holo_light = 2131362026;
			// aapt resource value: 0x7f0a00eb
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int wallet_secondary_text_holo_dark = 2131362027;
			// aapt resource value: 0x7f0a0089
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int white = 2131361929;
			// aapt resource value: 0x7f0a00c9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int window_background = 2131361993;
			// aapt resource value: 0x7f0a00ad
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int yellow = 2131361965;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Dimension
		{
			// aapt resource value: 0x7f0d0015
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_content_inset_material = 2131558421;
			// aapt resource value: 0x7f0d0016
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_content_inset_with_nav = 2131558422;
			// aapt resource value: 0x7f0d000a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_default_height_material = 2131558410;
			// aapt resource value: 0x7f0d0017
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_default_padding_end_material = 2131558423;
			// aapt resource value: 0x7f0d0018
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_default_padding_start_material = 2131558424;
			// aapt resource value: 0x7f0d001a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_elevation_material = 2131558426;
			// aapt resource value: 0x7f0d001b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_icon_vertical_padding_material = 2131558427;
			// aapt resource value: 0x7f0d001c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_overflow_padding_end_material = 2131558428;
			// aapt resource value: 0x7f0d001d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_overflow_padding_start_material = 2131558429;
			// aapt resource value: 0x7f0d000b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_progress_bar_size = 2131558411;
			// aapt resource value: 0x7f0d001e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_stacked_max_height = 2131558430;
			// aapt resource value: 0x7f0d001f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_stacked_tab_max_width = 2131558431;
			// aapt resource value: 0x7f0d0020
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_subtitle_bottom_margin_material = 2131558432;
			// aapt resource value: 0x7f0d0021
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_bar_subtitle_top_margin_material = 2131558433;
			// aapt resource value: 0x7f0d0022
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_button_min_height_material = 2131558434;
			// aapt resource value: 0x7f0d0023
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_button_min_width_material = 2131558435;
			// aapt resource value: 0x7f0d0024
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_action_button_min_width_overflow_material = 2131558436;
			// aapt resource value: 0x7f0d0009
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_alert_dialog_button_bar_height = 2131558409;
			// aapt resource value: 0x7f0d0025
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_button_inset_horizontal_material = 2131558437;
			// aapt resource value: 0x7f0d0026
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_button_inset_vertical_material = 2131558438;
			// aapt resource value: 0x7f0d0027
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_button_padding_horizontal_material = 2131558439;
			// aapt resource value: 0x7f0d0028
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_button_padding_vertical_material = 2131558440;
			// aapt resource value: 0x7f0d0029
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_cascading_menus_min_smallest_width = 2131558441;
			// aapt resource value: 0x7f0d000e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_config_prefDialogWidth = 2131558414;
			// aapt resource value: 0x7f0d002a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_control_corner_material = 2131558442;
			// aapt resource value: 0x7f0d002b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_control_inset_material = 2131558443;
			// aapt resource value: 0x7f0d002c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_control_padding_material = 2131558444;
			// aapt resource value: 0x7f0d000f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_fixed_height_major = 2131558415;
			// aapt resource value: 0x7f0d0010
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_fixed_height_minor = 2131558416;
			// aapt resource value: 0x7f0d0011
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_fixed_width_major = 2131558417;
			// aapt resource value: 0x7f0d0012
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_fixed_width_minor = 2131558418;
			// aapt resource value: 0x7f0d002d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_list_padding_bottom_no_buttons = 2131558445;
			// aapt resource value: 0x7f0d002e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_list_padding_top_no_title = 2131558446;
			// aapt resource value: 0x7f0d0013
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_min_width_major = 2131558419;
			// aapt resource value: 0x7f0d0014
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_min_width_minor = 2131558420;
			// aapt resource value: 0x7f0d002f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_padding_material = 2131558447;
			// aapt resource value: 0x7f0d0030
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_padding_top_material = 2131558448;
			// aapt resource value: 0x7f0d0031
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dialog_title_divider_material = 2131558449;
			// aapt resource value: 0x7f0d0032
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_disabled_alpha_material_dark = 2131558450;
			// aapt resource value: 0x7f0d0033
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_disabled_alpha_material_light = 2131558451;
			// aapt resource value: 0x7f0d0034
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dropdownitem_icon_width = 2131558452;
			// aapt resource value: 0x7f0d0035
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dropdownitem_text_padding_left = 2131558453;
			// aapt resource value: 0x7f0d0036
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_dropdownitem_text_padding_right = 2131558454;
			// aapt resource value: 0x7f0d0037
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_edit_text_inset_bottom_material = 2131558455;
			// aapt resource value: 0x7f0d0038
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_edit_text_inset_horizontal_material = 2131558456;
			// aapt resource value: 0x7f0d0039
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_edit_text_inset_top_material = 2131558457;
			// aapt resource value: 0x7f0d003a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_floating_window_z = 2131558458;
			// aapt resource value: 0x7f0d003b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_list_item_padding_horizontal_material = 2131558459;
			// aapt resource value: 0x7f0d003c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_panel_menu_list_width = 2131558460;
			// aapt resource value: 0x7f0d003d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_progress_bar_height_material = 2131558461;
			// aapt resource value: 0x7f0d003e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_search_view_preferred_height = 2131558462;
			// aapt resource value: 0x7f0d003f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_search_view_preferred_width = 2131558463;
			// aapt resource value: 0x7f0d0040
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_seekbar_track_background_height_material = 2131558464;
			// aapt resource value: 0x7f0d0041
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_seekbar_track_progress_height_material = 2131558465;
			// aapt resource value: 0x7f0d0042
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_select_dialog_padding_start_material = 2131558466;
			// aapt resource value: 0x7f0d0019
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_switch_padding = 2131558425;
			// aapt resource value: 0x7f0d0043
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_body_1_material = 2131558467;
			// aapt resource value: 0x7f0d0044
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_body_2_material = 2131558468;
			// aapt resource value: 0x7f0d0045
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_button_material = 2131558469;
			// aapt resource value: 0x7f0d0046
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_caption_material = 2131558470;
			// aapt resource value: 0x7f0d0047
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_display_1_material = 2131558471;
			// aapt resource value: 0x7f0d0048
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_display_2_material = 2131558472;
			// aapt resource value: 0x7f0d0049
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_display_3_material = 2131558473;
			// aapt resource value: 0x7f0d004a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_display_4_material = 2131558474;
			// aapt resource value: 0x7f0d004b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_headline_material = 2131558475;
			// aapt resource value: 0x7f0d004c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_large_material = 2131558476;
			// aapt resource value: 0x7f0d004d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_medium_material = 2131558477;
			// aapt resource value: 0x7f0d004e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_menu_header_material = 2131558478;
			// aapt resource value: 0x7f0d004f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_menu_material = 2131558479;
			// aapt resource value: 0x7f0d0050
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_small_material = 2131558480;
			// aapt resource value: 0x7f0d0051
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_subhead_material = 2131558481;
			// aapt resource value: 0x7f0d000c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_subtitle_material_toolbar = 2131558412;
			// aapt resource value: 0x7f0d0052
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_title_material = 2131558482;
			// aapt resource value: 0x7f0d000d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int abc_text_size_title_material_toolbar = 2131558413;
			// aapt resource value: 0x7f0d00c1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int activity_horizontal_margin = 2131558593;
			// aapt resource value: 0x7f0d00c2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int activity_vertical_margin = 2131558594;
			// aapt resource value: 0x7f0d00a4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_add_payment_method_view_radius = 2131558564;
			// aapt resource value: 0x7f0d009e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_choose_existing_payment_label_padding_top = 2131558558;
			// aapt resource value: 0x7f0d009f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_choose_new_payment_label_padding_top = 2131558559;
			// aapt resource value: 0x7f0d00a5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_default_item_height = 2131558565;
			// aapt resource value: 0x7f0d00a6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_default_small_text_size = 2131558566;
			// aapt resource value: 0x7f0d00a7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_default_text_size = 2131558567;
			// aapt resource value: 0x7f0d00b8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_edit_text_icon_padding = 2131558584;
			// aapt resource value: 0x7f0d00bf
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_item_selected_background_radius = 2131558591;
			// aapt resource value: 0x7f0d00b9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_item_text_size = 2131558585;
			// aapt resource value: 0x7f0d00b5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_height = 2131558581;
			// aapt resource value: 0x7f0d00ba
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_label_padding_bottom = 2131558586;
			// aapt resource value: 0x7f0d00b6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_label_padding_top = 2131558582;
			// aapt resource value: 0x7f0d00bb
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_left_right_margin = 2131558587;
			// aapt resource value: 0x7f0d00b7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_expiration_date_sheet_top_bottom_margin = 2131558583;
			// aapt resource value: 0x7f0d00a8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_form_appswitch_button_size = 2131558568;
			// aapt resource value: 0x7f0d00a9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_form_field_padding = 2131558569;
			// aapt resource value: 0x7f0d00aa
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_form_padding = 2131558570;
			// aapt resource value: 0x7f0d00a3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_full_width = 2131558563;
			// aapt resource value: 0x7f0d00ab
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_header_container_height = 2131558571;
			// aapt resource value: 0x7f0d00c0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_input_text_size = 2131558592;
			// aapt resource value: 0x7f0d00bc
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_margin = 2131558588;
			// aapt resource value: 0x7f0d00bd
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_mobile_number_explanation_padding = 2131558589;
			// aapt resource value: 0x7f0d00be
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_no_edit_text_icon_padding = 2131558590;
			// aapt resource value: 0x7f0d00a0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_label_padding_bottom = 2131558560;
			// aapt resource value: 0x7f0d00ac
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_border_width = 2131558572;
			// aapt resource value: 0x7f0d00ad
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_button_divider_height = 2131558573;
			// aapt resource value: 0x7f0d00ae
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_button_divider_width = 2131558574;
			// aapt resource value: 0x7f0d00af
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_button_height = 2131558575;
			// aapt resource value: 0x7f0d00b0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_button_type_padding = 2131558576;
			// aapt resource value: 0x7f0d00a1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_card_height = 2131558561;
			// aapt resource value: 0x7f0d00b1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_card_margin = 2131558577;
			// aapt resource value: 0x7f0d00a2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_card_width = 2131558562;
			// aapt resource value: 0x7f0d00b2
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_description_padding = 2131558578;
			// aapt resource value: 0x7f0d00b3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_payment_method_item_padding = 2131558579;
			// aapt resource value: 0x7f0d00b4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int bt_progress_bar_diameter = 2131558580;
			// aapt resource value: 0x7f0d00cc
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int card_margin = 2131558604;
			// aapt resource value: 0x7f0d0006
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_compat_inset_shadow = 2131558406;
			// aapt resource value: 0x7f0d0007
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_default_elevation = 2131558407;
			// aapt resource value: 0x7f0d0008
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cardview_default_radius = 2131558408;
			// aapt resource value: 0x7f0d00c3
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_border_bottom = 2131558595;
			// aapt resource value: 0x7f0d00c4
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_border_left = 2131558596;
			// aapt resource value: 0x7f0d00c5
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_border_right = 2131558597;
			// aapt resource value: 0x7f0d00c6
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_border_top = 2131558598;
			// aapt resource value: 0x7f0d00c9
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_corner_radius = 2131558601;
			// aapt resource value: 0x7f0d00c7
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_shadow_bottom = 2131558599;
			// aapt resource value: 0x7f0d00ca
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_card_background_shadow_radius = 2131558602;
			// aapt resource value: 0x7f0d00c8
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int com_appboy_feed_max_width = 2131558600;
			// aapt resource value: 0x7f0d008e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int compat_button_inset_horizontal_material = 2131558542;
			// aapt resource value: 0x7f0d008f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int compat_button_inset_vertical_material = 2131558543;
			// aapt resource value: 0x7f0d0090
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int compat_button_padding_horizontal_material = 2131558544;
			// aapt resource value: 0x7f0d0091
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int compat_button_padding_vertical_material = 2131558545;
			// aapt resource value: 0x7f0d0092
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int compat_control_corner_material = 2131558546;
			// aapt resource value: 0x7f0d00d1
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int cyclehire_drawer_width = 2131558609;
			// aapt resource value: 0x7f0d006c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_appbar_elevation = 2131558508;
			// aapt resource value: 0x7f0d006d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_active_item_max_width = 2131558509;
			// aapt resource value: 0x7f0d006e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_active_text_size = 2131558510;
			// aapt resource value: 0x7f0d006f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_elevation = 2131558511;
			// aapt resource value: 0x7f0d0070
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_height = 2131558512;
			// aapt resource value: 0x7f0d0071
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_item_max_width = 2131558513;
			// aapt resource value: 0x7f0d0072
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_item_min_width = 2131558514;
			// aapt resource value: 0x7f0d0073
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_margin = 2131558515;
			// aapt resource value: 0x7f0d0074
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_shadow_height = 2131558516;
			// aapt resource value: 0x7f0d0075
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_navigation_text_size = 2131558517;
			// aapt resource value: 0x7f0d0076
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_sheet_modal_elevation = 2131558518;
			// aapt resource value: 0x7f0d0077
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_bottom_sheet_peek_height_min = 2131558519;
			// aapt resource value: 0x7f0d0078
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_border_width = 2131558520;
			// aapt resource value: 0x7f0d0079
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_elevation = 2131558521;
			// aapt resource value: 0x7f0d007a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_image_size = 2131558522;
			// aapt resource value: 0x7f0d007b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_size_mini = 2131558523;
			// aapt resource value: 0x7f0d007c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_size_normal = 2131558524;
			// aapt resource value: 0x7f0d007d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_fab_translation_z_pressed = 2131558525;
			// aapt resource value: 0x7f0d007e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_navigation_elevation = 2131558526;
			// aapt resource value: 0x7f0d007f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_navigation_icon_padding = 2131558527;
			// aapt resource value: 0x7f0d0080
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_navigation_icon_size = 2131558528;
			// aapt resource value: 0x7f0d0064
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_navigation_max_width = 2131558500;
			// aapt resource value: 0x7f0d0081
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_navigation_padding_bottom = 2131558529;
			// aapt resource value: 0x7f0d0082
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_navigation_separator_vertical_padding = 2131558530;
			// aapt resource value: 0x7f0d0065
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_action_inline_max_width = 2131558501;
			// aapt resource value: 0x7f0d0066
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_background_corner_radius = 2131558502;
			// aapt resource value: 0x7f0d0083
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_elevation = 2131558531;
			// aapt resource value: 0x7f0d0067
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_extra_spacing_horizontal = 2131558503;
			// aapt resource value: 0x7f0d0068
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_max_width = 2131558504;
			// aapt resource value: 0x7f0d0069
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_min_width = 2131558505;
			// aapt resource value: 0x7f0d0084
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_padding_horizontal = 2131558532;
			// aapt resource value: 0x7f0d0085
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_padding_vertical = 2131558533;
			// aapt resource value: 0x7f0d006a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_padding_vertical_2lines = 2131558506;
			// aapt resource value: 0x7f0d0086
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_snackbar_text_size = 2131558534;
			// aapt resource value: 0x7f0d0087
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_tab_max_width = 2131558535;
			// aapt resource value: 0x7f0d006b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_tab_scrollable_min_width = 2131558507;
			// aapt resource value: 0x7f0d0088
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_tab_text_size = 2131558536;
			// aapt resource value: 0x7f0d0089
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int design_tab_text_size_2line = 2131558537;
			// aapt resource value: 0x7f0d00cb
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int detail_backdrop_height = 2131558603;
			// aapt resource value: 0x7f0d0053
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int disabled_alpha_material_dark = 2131558483;
			// aapt resource value: 0x7f0d0054
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int disabled_alpha_material_light = 2131558484;
			// aapt resource value: 0x7f0d00cd
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int fab_margin = 2131558605;
			// aapt resource value: 0x7f0d0000
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int fastscroll_default_thickness = 2131558400;
			// aapt resource value: 0x7f0d0001
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int fastscroll_margin = 2131558401;
			// aapt resource value: 0x7f0d0002
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int fastscroll_minimum_range = 2131558402;
			// aapt resource value: 0x7f0d00cf
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int flowlayout_horizontal_padding = 2131558607;
			// aapt resource value: 0x7f0d00d0
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int flowlayout_vertical_padding = 2131558608;
			// aapt resource value: 0x7f0d0055
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int highlight_alpha_material_colored = 2131558485;
			// aapt resource value: 0x7f0d0056
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int highlight_alpha_material_dark = 2131558486;
			// aapt resource value: 0x7f0d0057
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int highlight_alpha_material_light = 2131558487;
			// aapt resource value: 0x7f0d0058
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int hint_alpha_material_dark = 2131558488;
			// aapt resource value: 0x7f0d0059
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int hint_alpha_material_light = 2131558489;
			// aapt resource value: 0x7f0d005a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int hint_pressed_alpha_material_dark = 2131558490;
			// aapt resource value: 0x7f0d005b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int hint_pressed_alpha_material_light = 2131558491;
			// aapt resource value: 0x7f0d0003
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int item_touch_helper_max_drag_scroll_per_frame = 2131558403;
			// aapt resource value: 0x7f0d0004
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int item_touch_helper_swipe_escape_max_velocity = 2131558404;
			// aapt resource value: 0x7f0d0005
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int item_touch_helper_swipe_escape_velocity = 2131558405;
			// aapt resource value: 0x7f0d00ce
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int list_item_avatar_size = 2131558606;
			// aapt resource value: 0x7f0d0093
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_action_icon_size = 2131558547;
			// aapt resource value: 0x7f0d0094
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_action_text_size = 2131558548;
			// aapt resource value: 0x7f0d0095
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_big_circle_margin = 2131558549;
			// aapt resource value: 0x7f0d008b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_content_margin_start = 2131558539;
			// aapt resource value: 0x7f0d0096
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_large_icon_height = 2131558550;
			// aapt resource value: 0x7f0d0097
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_large_icon_width = 2131558551;
			// aapt resource value: 0x7f0d008c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_main_column_padding_top = 2131558540;
			// aapt resource value: 0x7f0d008d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_media_narrow_margin = 2131558541;
			// aapt resource value: 0x7f0d0098
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_right_icon_size = 2131558552;
			// aapt resource value: 0x7f0d008a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_right_side_padding_top = 2131558538;
			// aapt resource value: 0x7f0d0099
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_small_icon_background_padding = 2131558553;
			// aapt resource value: 0x7f0d009a
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_small_icon_size_as_large = 2131558554;
			// aapt resource value: 0x7f0d009b
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_subtext_size = 2131558555;
			// aapt resource value: 0x7f0d009c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_top_pad = 2131558556;
			// aapt resource value: 0x7f0d009d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int notification_top_pad_large_text = 2131558557;
			// aapt resource value: 0x7f0d005c
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_corner_radius = 2131558492;
			// aapt resource value: 0x7f0d005d
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_horizontal_padding = 2131558493;
			// aapt resource value: 0x7f0d005e
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_margin = 2131558494;
			// aapt resource value: 0x7f0d005f
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_precise_anchor_extra_offset = 2131558495;
			// aapt resource value: 0x7f0d0060
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_precise_anchor_threshold = 2131558496;
			// aapt resource value: 0x7f0d0061
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_vertical_padding = 2131558497;
			// aapt resource value: 0x7f0d0062
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_y_offset_non_touch = 2131558498;
			// aapt resource value: 0x7f0d0063
			/// <summary>
			///  Auto-generated class constant.
			/// </summary>
			public const int tooltip_y_offset_touch = 2131558499;
			
			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
	}
}
#pragma warning restore 1591
