#pragma warning disable 1591

namespace Core
{
    public partial class Resource
    {
        
        public partial class Style
        {
            
            // aapt resource value: 0x7f0d01aa
            public const int AdyenTheme = 2131427754;
            
            // aapt resource value: 0x7f0d01ab
            public const int AdyenTranslucentActivity = 2131427755;
            
            // aapt resource value: 0x7f0d00a5
            public const int AlertDialog_AppCompat = 2131427493;
            
            // aapt resource value: 0x7f0d00a6
            public const int AlertDialog_AppCompat_Light = 2131427494;
            
            // aapt resource value: 0x7f0d00a7
            public const int Animation_AppCompat_Dialog = 2131427495;
            
            // aapt resource value: 0x7f0d00a8
            public const int Animation_AppCompat_DropDownUp = 2131427496;
            
            // aapt resource value: 0x7f0d00a9
            public const int Animation_AppCompat_Tooltip = 2131427497;
            
            // aapt resource value: 0x7f0d0171
            public const int Animation_Design_BottomSheetDialog = 2131427697;
            
            // aapt resource value: 0x7f0d01b9
            public const int Appboy = 2131427769;
            
            // aapt resource value: 0x7f0d01ba
            public const int Appboy_Button = 2131427770;
            
            // aapt resource value: 0x7f0d01bb
            public const int Appboy_Cards = 2131427771;
            
            // aapt resource value: 0x7f0d01bc
            public const int Appboy_Cards_BannerImage = 2131427772;
            
            // aapt resource value: 0x7f0d01bd
            public const int Appboy_Cards_BannerImage_Image = 2131427773;
            
            // aapt resource value: 0x7f0d01be
            public const int Appboy_Cards_CaptionedImage = 2131427774;
            
            // aapt resource value: 0x7f0d01bf
            public const int Appboy_Cards_CaptionedImage_Description = 2131427775;
            
            // aapt resource value: 0x7f0d01c0
            public const int Appboy_Cards_CaptionedImage_Domain = 2131427776;
            
            // aapt resource value: 0x7f0d01c1
            public const int Appboy_Cards_CaptionedImage_Image = 2131427777;
            
            // aapt resource value: 0x7f0d01c2
            public const int Appboy_Cards_CaptionedImage_Title = 2131427778;
            
            // aapt resource value: 0x7f0d01c3
            public const int Appboy_Cards_CaptionedImage_Title_Container = 2131427779;
            
            // aapt resource value: 0x7f0d01c4
            public const int Appboy_Cards_CrossPromotionSmall = 2131427780;
            
            // aapt resource value: 0x7f0d01c5
            public const int Appboy_Cards_CrossPromotionSmall_Image = 2131427781;
            
            // aapt resource value: 0x7f0d01c6
            public const int Appboy_Cards_CrossPromotionSmall_Layout = 2131427782;
            
            // aapt resource value: 0x7f0d01c7
            public const int Appboy_Cards_CrossPromotionSmall_Price = 2131427783;
            
            // aapt resource value: 0x7f0d01c8
            public const int Appboy_Cards_CrossPromotionSmall_RatingBar = 2131427784;
            
            // aapt resource value: 0x7f0d01c9
            public const int Appboy_Cards_CrossPromotionSmall_RecommendationTab = 2131427785;
            
            // aapt resource value: 0x7f0d01ca
            public const int Appboy_Cards_CrossPromotionSmall_ReviewCount = 2131427786;
            
            // aapt resource value: 0x7f0d01cb
            public const int Appboy_Cards_CrossPromotionSmall_Subtitle = 2131427787;
            
            // aapt resource value: 0x7f0d01cc
            public const int Appboy_Cards_CrossPromotionSmall_Title = 2131427788;
            
            // aapt resource value: 0x7f0d01cd
            public const int Appboy_Cards_ImageSwitcher = 2131427789;
            
            // aapt resource value: 0x7f0d01ce
            public const int Appboy_Cards_ShortNews = 2131427790;
            
            // aapt resource value: 0x7f0d01cf
            public const int Appboy_Cards_ShortNews_Description = 2131427791;
            
            // aapt resource value: 0x7f0d01d0
            public const int Appboy_Cards_ShortNews_Domain = 2131427792;
            
            // aapt resource value: 0x7f0d01d1
            public const int Appboy_Cards_ShortNews_Image = 2131427793;
            
            // aapt resource value: 0x7f0d01d2
            public const int Appboy_Cards_ShortNews_Title = 2131427794;
            
            // aapt resource value: 0x7f0d01d3
            public const int Appboy_Cards_TextAnnouncement = 2131427795;
            
            // aapt resource value: 0x7f0d01d4
            public const int Appboy_Cards_TextAnnouncement_Description = 2131427796;
            
            // aapt resource value: 0x7f0d01d5
            public const int Appboy_Cards_TextAnnouncement_Domain = 2131427797;
            
            // aapt resource value: 0x7f0d01d6
            public const int Appboy_Cards_TextAnnouncement_Title = 2131427798;
            
            // aapt resource value: 0x7f0d01d7
            public const int Appboy_EventContent = 2131427799;
            
            // aapt resource value: 0x7f0d01d8
            public const int Appboy_EventContent_Time = 2131427800;
            
            // aapt resource value: 0x7f0d01d9
            public const int Appboy_EventContent_Title = 2131427801;
            
            // aapt resource value: 0x7f0d01da
            public const int Appboy_Feed = 2131427802;
            
            // aapt resource value: 0x7f0d01db
            public const int Appboy_Feed_Empty = 2131427803;
            
            // aapt resource value: 0x7f0d01dc
            public const int Appboy_Feed_List = 2131427804;
            
            // aapt resource value: 0x7f0d01dd
            public const int Appboy_Feed_NetworkErrorBody = 2131427805;
            
            // aapt resource value: 0x7f0d01de
            public const int Appboy_Feed_NetworkErrorTitle = 2131427806;
            
            // aapt resource value: 0x7f0d01df
            public const int Appboy_Feedback = 2131427807;
            
            // aapt resource value: 0x7f0d01e0
            public const int Appboy_Feedback_Body = 2131427808;
            
            // aapt resource value: 0x7f0d01e1
            public const int Appboy_Feedback_EmailEditText = 2131427809;
            
            // aapt resource value: 0x7f0d01e2
            public const int Appboy_Feedback_IsBugCheckBox = 2131427810;
            
            // aapt resource value: 0x7f0d01e3
            public const int Appboy_Feedback_Layout = 2131427811;
            
            // aapt resource value: 0x7f0d01e4
            public const int Appboy_Feedback_MessageEditText = 2131427812;
            
            // aapt resource value: 0x7f0d01e5
            public const int Appboy_Feedback_NavigationBar = 2131427813;
            
            // aapt resource value: 0x7f0d01e6
            public const int Appboy_Feedback_NavigationBarCancelButton = 2131427814;
            
            // aapt resource value: 0x7f0d01e7
            public const int Appboy_Feedback_NavigationBarSendButton = 2131427815;
            
            // aapt resource value: 0x7f0d01e8
            public const int Appboy_Feedback_Scroll = 2131427816;
            
            // aapt resource value: 0x7f0d01e9
            public const int Appboy_InAppMessage = 2131427817;
            
            // aapt resource value: 0x7f0d01ea
            public const int Appboy_InAppMessage_Button = 2131427818;
            
            // aapt resource value: 0x7f0d01eb
            public const int Appboy_InAppMessage_Button_Full = 2131427819;
            
            // aapt resource value: 0x7f0d01ec
            public const int Appboy_InAppMessage_Button_Full_One = 2131427820;
            
            // aapt resource value: 0x7f0d01ed
            public const int Appboy_InAppMessage_Button_Full_One_Graphic = 2131427821;
            
            // aapt resource value: 0x7f0d01ee
            public const int Appboy_InAppMessage_Button_Full_Two = 2131427822;
            
            // aapt resource value: 0x7f0d01ef
            public const int Appboy_InAppMessage_Button_Full_Two_Graphic = 2131427823;
            
            // aapt resource value: 0x7f0d01f0
            public const int Appboy_InAppMessage_Button_Modal = 2131427824;
            
            // aapt resource value: 0x7f0d01f1
            public const int Appboy_InAppMessage_Button_Modal_One = 2131427825;
            
            // aapt resource value: 0x7f0d01f2
            public const int Appboy_InAppMessage_Button_Modal_One_Graphic = 2131427826;
            
            // aapt resource value: 0x7f0d01f3
            public const int Appboy_InAppMessage_Button_Modal_Two = 2131427827;
            
            // aapt resource value: 0x7f0d01f4
            public const int Appboy_InAppMessage_Button_Modal_Two_Graphic = 2131427828;
            
            // aapt resource value: 0x7f0d01f5
            public const int Appboy_InAppMessage_Chevron = 2131427829;
            
            // aapt resource value: 0x7f0d01f6
            public const int Appboy_InAppMessage_CloseButton = 2131427830;
            
            // aapt resource value: 0x7f0d01f7
            public const int Appboy_InAppMessage_CloseButton_Full = 2131427831;
            
            // aapt resource value: 0x7f0d01f8
            public const int Appboy_InAppMessage_CloseButton_Full_Graphic = 2131427832;
            
            // aapt resource value: 0x7f0d01f9
            public const int Appboy_InAppMessage_CloseButton_Modal = 2131427833;
            
            // aapt resource value: 0x7f0d01fa
            public const int Appboy_InAppMessage_CloseButton_Modal_Graphic = 2131427834;
            
            // aapt resource value: 0x7f0d01fb
            public const int Appboy_InAppMessage_Frame = 2131427835;
            
            // aapt resource value: 0x7f0d01fc
            public const int Appboy_InAppMessage_Frame_Full = 2131427836;
            
            // aapt resource value: 0x7f0d01fd
            public const int Appboy_InAppMessage_Frame_Full_Graphic = 2131427837;
            
            // aapt resource value: 0x7f0d01fe
            public const int Appboy_InAppMessage_Frame_Modal = 2131427838;
            
            // aapt resource value: 0x7f0d01ff
            public const int Appboy_InAppMessage_Frame_Modal_Graphic = 2131427839;
            
            // aapt resource value: 0x7f0d01b7
            public const int Appboy_InAppMessage_Full = 2131427767;
            
            // aapt resource value: 0x7f0d0200
            public const int Appboy_InAppMessage_Full_Graphic = 2131427840;
            
            // aapt resource value: 0x7f0d0201
            public const int Appboy_InAppMessage_Full_TextArea = 2131427841;
            
            // aapt resource value: 0x7f0d0202
            public const int Appboy_InAppMessage_Header = 2131427842;
            
            // aapt resource value: 0x7f0d0203
            public const int Appboy_InAppMessage_Header_Full = 2131427843;
            
            // aapt resource value: 0x7f0d0204
            public const int Appboy_InAppMessage_Header_Modal = 2131427844;
            
            // aapt resource value: 0x7f0d0205
            public const int Appboy_InAppMessage_Html = 2131427845;
            
            // aapt resource value: 0x7f0d0206
            public const int Appboy_InAppMessage_Html_Webview = 2131427846;
            
            // aapt resource value: 0x7f0d0207
            public const int Appboy_InAppMessage_Icon = 2131427847;
            
            // aapt resource value: 0x7f0d0208
            public const int Appboy_InAppMessage_Icon_Modal = 2131427848;
            
            // aapt resource value: 0x7f0d0209
            public const int Appboy_InAppMessage_Icon_Slideup = 2131427849;
            
            // aapt resource value: 0x7f0d020a
            public const int Appboy_InAppMessage_Image = 2131427850;
            
            // aapt resource value: 0x7f0d020b
            public const int Appboy_InAppMessage_Image_Full = 2131427851;
            
            // aapt resource value: 0x7f0d020c
            public const int Appboy_InAppMessage_Image_Full_Graphic = 2131427852;
            
            // aapt resource value: 0x7f0d020d
            public const int Appboy_InAppMessage_Image_Modal = 2131427853;
            
            // aapt resource value: 0x7f0d020e
            public const int Appboy_InAppMessage_Image_Modal_Graphic = 2131427854;
            
            // aapt resource value: 0x7f0d020f
            public const int Appboy_InAppMessage_Image_Slideup = 2131427855;
            
            // aapt resource value: 0x7f0d0210
            public const int Appboy_InAppMessage_Layout = 2131427856;
            
            // aapt resource value: 0x7f0d0211
            public const int Appboy_InAppMessage_Layout_Button = 2131427857;
            
            // aapt resource value: 0x7f0d0212
            public const int Appboy_InAppMessage_Layout_Button_Full = 2131427858;
            
            // aapt resource value: 0x7f0d0213
            public const int Appboy_InAppMessage_Layout_Button_Full_Graphic = 2131427859;
            
            // aapt resource value: 0x7f0d0214
            public const int Appboy_InAppMessage_Layout_Button_Modal = 2131427860;
            
            // aapt resource value: 0x7f0d0215
            public const int Appboy_InAppMessage_Layout_Button_Modal_Graphic = 2131427861;
            
            // aapt resource value: 0x7f0d0216
            public const int Appboy_InAppMessage_Layout_ButtonAndText = 2131427862;
            
            // aapt resource value: 0x7f0d0217
            public const int Appboy_InAppMessage_Layout_ButtonAndText_Modal = 2131427863;
            
            // aapt resource value: 0x7f0d0218
            public const int Appboy_InAppMessage_Layout_Image = 2131427864;
            
            // aapt resource value: 0x7f0d0219
            public const int Appboy_InAppMessage_Layout_Image_Modal = 2131427865;
            
            // aapt resource value: 0x7f0d021a
            public const int Appboy_InAppMessage_Layout_Text = 2131427866;
            
            // aapt resource value: 0x7f0d021b
            public const int Appboy_InAppMessage_Layout_Text_Full = 2131427867;
            
            // aapt resource value: 0x7f0d021c
            public const int Appboy_InAppMessage_Layout_Text_Modal = 2131427868;
            
            // aapt resource value: 0x7f0d021d
            public const int Appboy_InAppMessage_Message = 2131427869;
            
            // aapt resource value: 0x7f0d021e
            public const int Appboy_InAppMessage_Message_Full = 2131427870;
            
            // aapt resource value: 0x7f0d021f
            public const int Appboy_InAppMessage_Message_Modal = 2131427871;
            
            // aapt resource value: 0x7f0d0220
            public const int Appboy_InAppMessage_Message_Slideup = 2131427872;
            
            // aapt resource value: 0x7f0d0221
            public const int Appboy_InAppMessage_Modal = 2131427873;
            
            // aapt resource value: 0x7f0d0222
            public const int Appboy_InAppMessage_Modal_Graphic = 2131427874;
            
            // aapt resource value: 0x7f0d0223
            public const int Appboy_InAppMessage_ScrollView = 2131427875;
            
            // aapt resource value: 0x7f0d0224
            public const int Appboy_InAppMessage_ScrollView_Full = 2131427876;
            
            // aapt resource value: 0x7f0d0225
            public const int Appboy_InAppMessage_ScrollView_Modal = 2131427877;
            
            // aapt resource value: 0x7f0d0226
            public const int Appboy_InAppMessage_Slideup = 2131427878;
            
            // aapt resource value: 0x7f0d0227
            public const int Appboy_Story = 2131427879;
            
            // aapt resource value: 0x7f0d0228
            public const int Appboy_Story_FullLayout = 2131427880;
            
            // aapt resource value: 0x7f0d0229
            public const int Appboy_Story_ImageButton = 2131427881;
            
            // aapt resource value: 0x7f0d022a
            public const int Appboy_Story_ImageButton_OneImage = 2131427882;
            
            // aapt resource value: 0x7f0d022b
            public const int Appboy_Story_ImageButton_OneImage_Left = 2131427883;
            
            // aapt resource value: 0x7f0d022c
            public const int Appboy_Story_ImageButton_OneImage_Right = 2131427884;
            
            // aapt resource value: 0x7f0d022d
            public const int Appboy_Story_ImageView = 2131427885;
            
            // aapt resource value: 0x7f0d022e
            public const int Appboy_Story_ImageView_OneImage = 2131427886;
            
            // aapt resource value: 0x7f0d022f
            public const int Appboy_Story_OneImageLayout = 2131427887;
            
            // aapt resource value: 0x7f0d01b8
            public const int Appboy_Story_TextView = 2131427768;
            
            // aapt resource value: 0x7f0d0230
            public const int Appboy_Story_TextView_Subtitle = 2131427888;
            
            // aapt resource value: 0x7f0d0231
            public const int Appboy_Story_TextView_Subtitle_OneImage = 2131427889;
            
            // aapt resource value: 0x7f0d0232
            public const int Appboy_Story_TextView_Title = 2131427890;
            
            // aapt resource value: 0x7f0d0233
            public const int Appboy_Story_TextView_Title_OneImage = 2131427891;
            
            // aapt resource value: 0x7f0d0234
            public const int Appboy_Story_TextViewContainer = 2131427892;
            
            // aapt resource value: 0x7f0d0235
            public const int Appboy_Story_TextViewContainer_Subtitle = 2131427893;
            
            // aapt resource value: 0x7f0d0236
            public const int Appboy_Story_TextViewContainer_Subtitle_OneImage = 2131427894;
            
            // aapt resource value: 0x7f0d0237
            public const int Appboy_Story_TextViewContainer_Title = 2131427895;
            
            // aapt resource value: 0x7f0d0238
            public const int Appboy_Story_TextViewContainer_Title_OneImage = 2131427896;
            
            // aapt resource value: 0x7f0d00aa
            public const int Base_AlertDialog_AppCompat = 2131427498;
            
            // aapt resource value: 0x7f0d00ab
            public const int Base_AlertDialog_AppCompat_Light = 2131427499;
            
            // aapt resource value: 0x7f0d00ac
            public const int Base_Animation_AppCompat_Dialog = 2131427500;
            
            // aapt resource value: 0x7f0d00ad
            public const int Base_Animation_AppCompat_DropDownUp = 2131427501;
            
            // aapt resource value: 0x7f0d00ae
            public const int Base_Animation_AppCompat_Tooltip = 2131427502;
            
            // aapt resource value: 0x7f0d0005
            public const int Base_CardView = 2131427333;
            
            // aapt resource value: 0x7f0d00af
            public const int Base_DialogWindowTitle_AppCompat = 2131427503;
            
            // aapt resource value: 0x7f0d00b0
            public const int Base_DialogWindowTitleBackground_AppCompat = 2131427504;
            
            // aapt resource value: 0x7f0d0041
            public const int Base_TextAppearance_AppCompat = 2131427393;
            
            // aapt resource value: 0x7f0d0042
            public const int Base_TextAppearance_AppCompat_Body1 = 2131427394;
            
            // aapt resource value: 0x7f0d0043
            public const int Base_TextAppearance_AppCompat_Body2 = 2131427395;
            
            // aapt resource value: 0x7f0d002f
            public const int Base_TextAppearance_AppCompat_Button = 2131427375;
            
            // aapt resource value: 0x7f0d0044
            public const int Base_TextAppearance_AppCompat_Caption = 2131427396;
            
            // aapt resource value: 0x7f0d0045
            public const int Base_TextAppearance_AppCompat_Display1 = 2131427397;
            
            // aapt resource value: 0x7f0d0046
            public const int Base_TextAppearance_AppCompat_Display2 = 2131427398;
            
            // aapt resource value: 0x7f0d0047
            public const int Base_TextAppearance_AppCompat_Display3 = 2131427399;
            
            // aapt resource value: 0x7f0d0048
            public const int Base_TextAppearance_AppCompat_Display4 = 2131427400;
            
            // aapt resource value: 0x7f0d0049
            public const int Base_TextAppearance_AppCompat_Headline = 2131427401;
            
            // aapt resource value: 0x7f0d0013
            public const int Base_TextAppearance_AppCompat_Inverse = 2131427347;
            
            // aapt resource value: 0x7f0d004a
            public const int Base_TextAppearance_AppCompat_Large = 2131427402;
            
            // aapt resource value: 0x7f0d0014
            public const int Base_TextAppearance_AppCompat_Large_Inverse = 2131427348;
            
            // aapt resource value: 0x7f0d004b
            public const int Base_TextAppearance_AppCompat_Light_Widget_PopupMenu_Large = 2131427403;
            
            // aapt resource value: 0x7f0d004c
            public const int Base_TextAppearance_AppCompat_Light_Widget_PopupMenu_Small = 2131427404;
            
            // aapt resource value: 0x7f0d004d
            public const int Base_TextAppearance_AppCompat_Medium = 2131427405;
            
            // aapt resource value: 0x7f0d0015
            public const int Base_TextAppearance_AppCompat_Medium_Inverse = 2131427349;
            
            // aapt resource value: 0x7f0d004e
            public const int Base_TextAppearance_AppCompat_Menu = 2131427406;
            
            // aapt resource value: 0x7f0d00b1
            public const int Base_TextAppearance_AppCompat_SearchResult = 2131427505;
            
            // aapt resource value: 0x7f0d004f
            public const int Base_TextAppearance_AppCompat_SearchResult_Subtitle = 2131427407;
            
            // aapt resource value: 0x7f0d0050
            public const int Base_TextAppearance_AppCompat_SearchResult_Title = 2131427408;
            
            // aapt resource value: 0x7f0d0051
            public const int Base_TextAppearance_AppCompat_Small = 2131427409;
            
            // aapt resource value: 0x7f0d0016
            public const int Base_TextAppearance_AppCompat_Small_Inverse = 2131427350;
            
            // aapt resource value: 0x7f0d0052
            public const int Base_TextAppearance_AppCompat_Subhead = 2131427410;
            
            // aapt resource value: 0x7f0d0017
            public const int Base_TextAppearance_AppCompat_Subhead_Inverse = 2131427351;
            
            // aapt resource value: 0x7f0d0053
            public const int Base_TextAppearance_AppCompat_Title = 2131427411;
            
            // aapt resource value: 0x7f0d0018
            public const int Base_TextAppearance_AppCompat_Title_Inverse = 2131427352;
            
            // aapt resource value: 0x7f0d00b2
            public const int Base_TextAppearance_AppCompat_Tooltip = 2131427506;
            
            // aapt resource value: 0x7f0d0096
            public const int Base_TextAppearance_AppCompat_Widget_ActionBar_Menu = 2131427478;
            
            // aapt resource value: 0x7f0d0054
            public const int Base_TextAppearance_AppCompat_Widget_ActionBar_Subtitle = 2131427412;
            
            // aapt resource value: 0x7f0d0055
            public const int Base_TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse = 2131427413;
            
            // aapt resource value: 0x7f0d0056
            public const int Base_TextAppearance_AppCompat_Widget_ActionBar_Title = 2131427414;
            
            // aapt resource value: 0x7f0d0057
            public const int Base_TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse = 2131427415;
            
            // aapt resource value: 0x7f0d0058
            public const int Base_TextAppearance_AppCompat_Widget_ActionMode_Subtitle = 2131427416;
            
            // aapt resource value: 0x7f0d0059
            public const int Base_TextAppearance_AppCompat_Widget_ActionMode_Title = 2131427417;
            
            // aapt resource value: 0x7f0d005a
            public const int Base_TextAppearance_AppCompat_Widget_Button = 2131427418;
            
            // aapt resource value: 0x7f0d009d
            public const int Base_TextAppearance_AppCompat_Widget_Button_Borderless_Colored = 2131427485;
            
            // aapt resource value: 0x7f0d009e
            public const int Base_TextAppearance_AppCompat_Widget_Button_Colored = 2131427486;
            
            // aapt resource value: 0x7f0d0097
            public const int Base_TextAppearance_AppCompat_Widget_Button_Inverse = 2131427479;
            
            // aapt resource value: 0x7f0d00b3
            public const int Base_TextAppearance_AppCompat_Widget_DropDownItem = 2131427507;
            
            // aapt resource value: 0x7f0d005b
            public const int Base_TextAppearance_AppCompat_Widget_PopupMenu_Header = 2131427419;
            
            // aapt resource value: 0x7f0d005c
            public const int Base_TextAppearance_AppCompat_Widget_PopupMenu_Large = 2131427420;
            
            // aapt resource value: 0x7f0d005d
            public const int Base_TextAppearance_AppCompat_Widget_PopupMenu_Small = 2131427421;
            
            // aapt resource value: 0x7f0d005e
            public const int Base_TextAppearance_AppCompat_Widget_Switch = 2131427422;
            
            // aapt resource value: 0x7f0d005f
            public const int Base_TextAppearance_AppCompat_Widget_TextView_SpinnerItem = 2131427423;
            
            // aapt resource value: 0x7f0d00b4
            public const int Base_TextAppearance_Widget_AppCompat_ExpandedMenu_Item = 2131427508;
            
            // aapt resource value: 0x7f0d0060
            public const int Base_TextAppearance_Widget_AppCompat_Toolbar_Subtitle = 2131427424;
            
            // aapt resource value: 0x7f0d0061
            public const int Base_TextAppearance_Widget_AppCompat_Toolbar_Title = 2131427425;
            
            // aapt resource value: 0x7f0d0062
            public const int Base_Theme_AppCompat = 2131427426;
            
            // aapt resource value: 0x7f0d00b5
            public const int Base_Theme_AppCompat_CompactMenu = 2131427509;
            
            // aapt resource value: 0x7f0d0019
            public const int Base_Theme_AppCompat_Dialog = 2131427353;
            
            // aapt resource value: 0x7f0d001a
            public const int Base_Theme_AppCompat_Dialog_Alert = 2131427354;
            
            // aapt resource value: 0x7f0d00b6
            public const int Base_Theme_AppCompat_Dialog_FixedSize = 2131427510;
            
            // aapt resource value: 0x7f0d001b
            public const int Base_Theme_AppCompat_Dialog_MinWidth = 2131427355;
            
            // aapt resource value: 0x7f0d0009
            public const int Base_Theme_AppCompat_DialogWhenLarge = 2131427337;
            
            // aapt resource value: 0x7f0d0063
            public const int Base_Theme_AppCompat_Light = 2131427427;
            
            // aapt resource value: 0x7f0d00b7
            public const int Base_Theme_AppCompat_Light_DarkActionBar = 2131427511;
            
            // aapt resource value: 0x7f0d001c
            public const int Base_Theme_AppCompat_Light_Dialog = 2131427356;
            
            // aapt resource value: 0x7f0d001d
            public const int Base_Theme_AppCompat_Light_Dialog_Alert = 2131427357;
            
            // aapt resource value: 0x7f0d00b8
            public const int Base_Theme_AppCompat_Light_Dialog_FixedSize = 2131427512;
            
            // aapt resource value: 0x7f0d001e
            public const int Base_Theme_AppCompat_Light_Dialog_MinWidth = 2131427358;
            
            // aapt resource value: 0x7f0d000a
            public const int Base_Theme_AppCompat_Light_DialogWhenLarge = 2131427338;
            
            // aapt resource value: 0x7f0d00b9
            public const int Base_ThemeOverlay_AppCompat = 2131427513;
            
            // aapt resource value: 0x7f0d00ba
            public const int Base_ThemeOverlay_AppCompat_ActionBar = 2131427514;
            
            // aapt resource value: 0x7f0d00bb
            public const int Base_ThemeOverlay_AppCompat_Dark = 2131427515;
            
            // aapt resource value: 0x7f0d00bc
            public const int Base_ThemeOverlay_AppCompat_Dark_ActionBar = 2131427516;
            
            // aapt resource value: 0x7f0d001f
            public const int Base_ThemeOverlay_AppCompat_Dialog = 2131427359;
            
            // aapt resource value: 0x7f0d0020
            public const int Base_ThemeOverlay_AppCompat_Dialog_Alert = 2131427360;
            
            // aapt resource value: 0x7f0d00bd
            public const int Base_ThemeOverlay_AppCompat_Light = 2131427517;
            
            // aapt resource value: 0x7f0d0021
            public const int Base_V11_Theme_AppCompat_Dialog = 2131427361;
            
            // aapt resource value: 0x7f0d0022
            public const int Base_V11_Theme_AppCompat_Light_Dialog = 2131427362;
            
            // aapt resource value: 0x7f0d0023
            public const int Base_V11_ThemeOverlay_AppCompat_Dialog = 2131427363;
            
            // aapt resource value: 0x7f0d002b
            public const int Base_V12_Widget_AppCompat_AutoCompleteTextView = 2131427371;
            
            // aapt resource value: 0x7f0d002c
            public const int Base_V12_Widget_AppCompat_EditText = 2131427372;
            
            // aapt resource value: 0x7f0d0172
            public const int Base_V14_Widget_Design_AppBarLayout = 2131427698;
            
            // aapt resource value: 0x7f0d0064
            public const int Base_V21_Theme_AppCompat = 2131427428;
            
            // aapt resource value: 0x7f0d0065
            public const int Base_V21_Theme_AppCompat_Dialog = 2131427429;
            
            // aapt resource value: 0x7f0d0066
            public const int Base_V21_Theme_AppCompat_Light = 2131427430;
            
            // aapt resource value: 0x7f0d0067
            public const int Base_V21_Theme_AppCompat_Light_Dialog = 2131427431;
            
            // aapt resource value: 0x7f0d0068
            public const int Base_V21_ThemeOverlay_AppCompat_Dialog = 2131427432;
            
            // aapt resource value: 0x7f0d016e
            public const int Base_V21_Widget_Design_AppBarLayout = 2131427694;
            
            // aapt resource value: 0x7f0d0094
            public const int Base_V22_Theme_AppCompat = 2131427476;
            
            // aapt resource value: 0x7f0d0095
            public const int Base_V22_Theme_AppCompat_Light = 2131427477;
            
            // aapt resource value: 0x7f0d0098
            public const int Base_V23_Theme_AppCompat = 2131427480;
            
            // aapt resource value: 0x7f0d0099
            public const int Base_V23_Theme_AppCompat_Light = 2131427481;
            
            // aapt resource value: 0x7f0d00a1
            public const int Base_V26_Theme_AppCompat = 2131427489;
            
            // aapt resource value: 0x7f0d00a2
            public const int Base_V26_Theme_AppCompat_Light = 2131427490;
            
            // aapt resource value: 0x7f0d00a3
            public const int Base_V26_Widget_AppCompat_Toolbar = 2131427491;
            
            // aapt resource value: 0x7f0d0170
            public const int Base_V26_Widget_Design_AppBarLayout = 2131427696;
            
            // aapt resource value: 0x7f0d00be
            public const int Base_V7_Theme_AppCompat = 2131427518;
            
            // aapt resource value: 0x7f0d00bf
            public const int Base_V7_Theme_AppCompat_Dialog = 2131427519;
            
            // aapt resource value: 0x7f0d00c0
            public const int Base_V7_Theme_AppCompat_Light = 2131427520;
            
            // aapt resource value: 0x7f0d00c1
            public const int Base_V7_Theme_AppCompat_Light_Dialog = 2131427521;
            
            // aapt resource value: 0x7f0d00c2
            public const int Base_V7_ThemeOverlay_AppCompat_Dialog = 2131427522;
            
            // aapt resource value: 0x7f0d00c3
            public const int Base_V7_Widget_AppCompat_AutoCompleteTextView = 2131427523;
            
            // aapt resource value: 0x7f0d00c4
            public const int Base_V7_Widget_AppCompat_EditText = 2131427524;
            
            // aapt resource value: 0x7f0d00c5
            public const int Base_V7_Widget_AppCompat_Toolbar = 2131427525;
            
            // aapt resource value: 0x7f0d00c6
            public const int Base_Widget_AppCompat_ActionBar = 2131427526;
            
            // aapt resource value: 0x7f0d00c7
            public const int Base_Widget_AppCompat_ActionBar_Solid = 2131427527;
            
            // aapt resource value: 0x7f0d00c8
            public const int Base_Widget_AppCompat_ActionBar_TabBar = 2131427528;
            
            // aapt resource value: 0x7f0d0069
            public const int Base_Widget_AppCompat_ActionBar_TabText = 2131427433;
            
            // aapt resource value: 0x7f0d006a
            public const int Base_Widget_AppCompat_ActionBar_TabView = 2131427434;
            
            // aapt resource value: 0x7f0d006b
            public const int Base_Widget_AppCompat_ActionButton = 2131427435;
            
            // aapt resource value: 0x7f0d006c
            public const int Base_Widget_AppCompat_ActionButton_CloseMode = 2131427436;
            
            // aapt resource value: 0x7f0d006d
            public const int Base_Widget_AppCompat_ActionButton_Overflow = 2131427437;
            
            // aapt resource value: 0x7f0d00c9
            public const int Base_Widget_AppCompat_ActionMode = 2131427529;
            
            // aapt resource value: 0x7f0d00ca
            public const int Base_Widget_AppCompat_ActivityChooserView = 2131427530;
            
            // aapt resource value: 0x7f0d002d
            public const int Base_Widget_AppCompat_AutoCompleteTextView = 2131427373;
            
            // aapt resource value: 0x7f0d006e
            public const int Base_Widget_AppCompat_Button = 2131427438;
            
            // aapt resource value: 0x7f0d006f
            public const int Base_Widget_AppCompat_Button_Borderless = 2131427439;
            
            // aapt resource value: 0x7f0d0070
            public const int Base_Widget_AppCompat_Button_Borderless_Colored = 2131427440;
            
            // aapt resource value: 0x7f0d00cb
            public const int Base_Widget_AppCompat_Button_ButtonBar_AlertDialog = 2131427531;
            
            // aapt resource value: 0x7f0d009a
            public const int Base_Widget_AppCompat_Button_Colored = 2131427482;
            
            // aapt resource value: 0x7f0d0071
            public const int Base_Widget_AppCompat_Button_Small = 2131427441;
            
            // aapt resource value: 0x7f0d0072
            public const int Base_Widget_AppCompat_ButtonBar = 2131427442;
            
            // aapt resource value: 0x7f0d00cc
            public const int Base_Widget_AppCompat_ButtonBar_AlertDialog = 2131427532;
            
            // aapt resource value: 0x7f0d0073
            public const int Base_Widget_AppCompat_CompoundButton_CheckBox = 2131427443;
            
            // aapt resource value: 0x7f0d0074
            public const int Base_Widget_AppCompat_CompoundButton_RadioButton = 2131427444;
            
            // aapt resource value: 0x7f0d00cd
            public const int Base_Widget_AppCompat_CompoundButton_Switch = 2131427533;
            
            // aapt resource value: 0x7f0d0008
            public const int Base_Widget_AppCompat_DrawerArrowToggle = 2131427336;
            
            // aapt resource value: 0x7f0d00ce
            public const int Base_Widget_AppCompat_DrawerArrowToggle_Common = 2131427534;
            
            // aapt resource value: 0x7f0d0075
            public const int Base_Widget_AppCompat_DropDownItem_Spinner = 2131427445;
            
            // aapt resource value: 0x7f0d002e
            public const int Base_Widget_AppCompat_EditText = 2131427374;
            
            // aapt resource value: 0x7f0d0076
            public const int Base_Widget_AppCompat_ImageButton = 2131427446;
            
            // aapt resource value: 0x7f0d00cf
            public const int Base_Widget_AppCompat_Light_ActionBar = 2131427535;
            
            // aapt resource value: 0x7f0d00d0
            public const int Base_Widget_AppCompat_Light_ActionBar_Solid = 2131427536;
            
            // aapt resource value: 0x7f0d00d1
            public const int Base_Widget_AppCompat_Light_ActionBar_TabBar = 2131427537;
            
            // aapt resource value: 0x7f0d0077
            public const int Base_Widget_AppCompat_Light_ActionBar_TabText = 2131427447;
            
            // aapt resource value: 0x7f0d0078
            public const int Base_Widget_AppCompat_Light_ActionBar_TabText_Inverse = 2131427448;
            
            // aapt resource value: 0x7f0d0079
            public const int Base_Widget_AppCompat_Light_ActionBar_TabView = 2131427449;
            
            // aapt resource value: 0x7f0d007a
            public const int Base_Widget_AppCompat_Light_PopupMenu = 2131427450;
            
            // aapt resource value: 0x7f0d007b
            public const int Base_Widget_AppCompat_Light_PopupMenu_Overflow = 2131427451;
            
            // aapt resource value: 0x7f0d00d2
            public const int Base_Widget_AppCompat_ListMenuView = 2131427538;
            
            // aapt resource value: 0x7f0d007c
            public const int Base_Widget_AppCompat_ListPopupWindow = 2131427452;
            
            // aapt resource value: 0x7f0d007d
            public const int Base_Widget_AppCompat_ListView = 2131427453;
            
            // aapt resource value: 0x7f0d007e
            public const int Base_Widget_AppCompat_ListView_DropDown = 2131427454;
            
            // aapt resource value: 0x7f0d007f
            public const int Base_Widget_AppCompat_ListView_Menu = 2131427455;
            
            // aapt resource value: 0x7f0d0080
            public const int Base_Widget_AppCompat_PopupMenu = 2131427456;
            
            // aapt resource value: 0x7f0d0081
            public const int Base_Widget_AppCompat_PopupMenu_Overflow = 2131427457;
            
            // aapt resource value: 0x7f0d00d3
            public const int Base_Widget_AppCompat_PopupWindow = 2131427539;
            
            // aapt resource value: 0x7f0d0024
            public const int Base_Widget_AppCompat_ProgressBar = 2131427364;
            
            // aapt resource value: 0x7f0d0025
            public const int Base_Widget_AppCompat_ProgressBar_Horizontal = 2131427365;
            
            // aapt resource value: 0x7f0d0082
            public const int Base_Widget_AppCompat_RatingBar = 2131427458;
            
            // aapt resource value: 0x7f0d009b
            public const int Base_Widget_AppCompat_RatingBar_Indicator = 2131427483;
            
            // aapt resource value: 0x7f0d009c
            public const int Base_Widget_AppCompat_RatingBar_Small = 2131427484;
            
            // aapt resource value: 0x7f0d00d4
            public const int Base_Widget_AppCompat_SearchView = 2131427540;
            
            // aapt resource value: 0x7f0d00d5
            public const int Base_Widget_AppCompat_SearchView_ActionBar = 2131427541;
            
            // aapt resource value: 0x7f0d0083
            public const int Base_Widget_AppCompat_SeekBar = 2131427459;
            
            // aapt resource value: 0x7f0d00d6
            public const int Base_Widget_AppCompat_SeekBar_Discrete = 2131427542;
            
            // aapt resource value: 0x7f0d0084
            public const int Base_Widget_AppCompat_Spinner = 2131427460;
            
            // aapt resource value: 0x7f0d000b
            public const int Base_Widget_AppCompat_Spinner_Underlined = 2131427339;
            
            // aapt resource value: 0x7f0d0085
            public const int Base_Widget_AppCompat_TextView_SpinnerItem = 2131427461;
            
            // aapt resource value: 0x7f0d00a4
            public const int Base_Widget_AppCompat_Toolbar = 2131427492;
            
            // aapt resource value: 0x7f0d0086
            public const int Base_Widget_AppCompat_Toolbar_Button_Navigation = 2131427462;
            
            // aapt resource value: 0x7f0d016f
            public const int Base_Widget_Design_AppBarLayout = 2131427695;
            
            // aapt resource value: 0x7f0d0173
            public const int Base_Widget_Design_TabLayout = 2131427699;
            
            // aapt resource value: 0x7f0d01b6
            public const int BoldDivider = 2131427766;
            
            // aapt resource value: 0x7f0d0004
            public const int CardView = 2131427332;
            
            // aapt resource value: 0x7f0d0006
            public const int CardView_Dark = 2131427334;
            
            // aapt resource value: 0x7f0d0007
            public const int CardView_Light = 2131427335;
            
            // aapt resource value: 0x7f0d0239
            public const int Core = 2131427897;
            
            // aapt resource value: 0x7f0d023a
            public const int Core_Base = 2131427898;
            
            // aapt resource value: 0x7f0d0244
            public const int Core_DeprecatedTabbedActivities_Dark = 2131427908;
            
            // aapt resource value: 0x7f0d0243
            public const int Core_DeprecatedTabbedActivities_Light = 2131427907;
            
            // aapt resource value: 0x7f0d0242
            public const int Core_DeprecatedTabbedActivities_Light_DarkActionBar = 2131427906;
            
            // aapt resource value: 0x7f0d023f
            public const int Core_Light = 2131427903;
            
            // aapt resource value: 0x7f0d023e
            public const int Core_Light_DarkActionBar = 2131427902;
            
            // aapt resource value: 0x7f0d01ac
            public const int Divider = 2131427756;
            
            // aapt resource value: 0x7f0d01ad
            public const int LoadingAnimationView = 2131427757;
            
            // aapt resource value: 0x7f0d0240
            public const int MyDrawerArrowToggleDark = 2131427904;
            
            // aapt resource value: 0x7f0d0241
            public const int MyDrawerArrowToggleLight = 2131427905;
            
            // aapt resource value: 0x7f0d0026
            public const int Platform_AppCompat = 2131427366;
            
            // aapt resource value: 0x7f0d0027
            public const int Platform_AppCompat_Light = 2131427367;
            
            // aapt resource value: 0x7f0d0087
            public const int Platform_ThemeOverlay_AppCompat = 2131427463;
            
            // aapt resource value: 0x7f0d0088
            public const int Platform_ThemeOverlay_AppCompat_Dark = 2131427464;
            
            // aapt resource value: 0x7f0d0089
            public const int Platform_ThemeOverlay_AppCompat_Light = 2131427465;
            
            // aapt resource value: 0x7f0d0028
            public const int Platform_V11_AppCompat = 2131427368;
            
            // aapt resource value: 0x7f0d0029
            public const int Platform_V11_AppCompat_Light = 2131427369;
            
            // aapt resource value: 0x7f0d0030
            public const int Platform_V14_AppCompat = 2131427376;
            
            // aapt resource value: 0x7f0d0031
            public const int Platform_V14_AppCompat_Light = 2131427377;
            
            // aapt resource value: 0x7f0d008a
            public const int Platform_V21_AppCompat = 2131427466;
            
            // aapt resource value: 0x7f0d008b
            public const int Platform_V21_AppCompat_Light = 2131427467;
            
            // aapt resource value: 0x7f0d009f
            public const int Platform_V25_AppCompat = 2131427487;
            
            // aapt resource value: 0x7f0d00a0
            public const int Platform_V25_AppCompat_Light = 2131427488;
            
            // aapt resource value: 0x7f0d002a
            public const int Platform_Widget_AppCompat_Spinner = 2131427370;
            
            // aapt resource value: 0x7f0d0033
            public const int RtlOverlay_DialogWindowTitle_AppCompat = 2131427379;
            
            // aapt resource value: 0x7f0d0034
            public const int RtlOverlay_Widget_AppCompat_ActionBar_TitleItem = 2131427380;
            
            // aapt resource value: 0x7f0d0035
            public const int RtlOverlay_Widget_AppCompat_DialogTitle_Icon = 2131427381;
            
            // aapt resource value: 0x7f0d0036
            public const int RtlOverlay_Widget_AppCompat_PopupMenuItem = 2131427382;
            
            // aapt resource value: 0x7f0d0037
            public const int RtlOverlay_Widget_AppCompat_PopupMenuItem_InternalGroup = 2131427383;
            
            // aapt resource value: 0x7f0d0038
            public const int RtlOverlay_Widget_AppCompat_PopupMenuItem_Text = 2131427384;
            
            // aapt resource value: 0x7f0d0039
            public const int RtlOverlay_Widget_AppCompat_Search_DropDown = 2131427385;
            
            // aapt resource value: 0x7f0d003a
            public const int RtlOverlay_Widget_AppCompat_Search_DropDown_Icon1 = 2131427386;
            
            // aapt resource value: 0x7f0d003b
            public const int RtlOverlay_Widget_AppCompat_Search_DropDown_Icon2 = 2131427387;
            
            // aapt resource value: 0x7f0d003c
            public const int RtlOverlay_Widget_AppCompat_Search_DropDown_Query = 2131427388;
            
            // aapt resource value: 0x7f0d003d
            public const int RtlOverlay_Widget_AppCompat_Search_DropDown_Text = 2131427389;
            
            // aapt resource value: 0x7f0d003e
            public const int RtlOverlay_Widget_AppCompat_SearchView_MagIcon = 2131427390;
            
            // aapt resource value: 0x7f0d003f
            public const int RtlUnderlay_Widget_AppCompat_ActionButton = 2131427391;
            
            // aapt resource value: 0x7f0d0040
            public const int RtlUnderlay_Widget_AppCompat_ActionButton_Overflow = 2131427392;
            
            // aapt resource value: 0x7f0d00d7
            public const int TextAppearance_AppCompat = 2131427543;
            
            // aapt resource value: 0x7f0d00d8
            public const int TextAppearance_AppCompat_Body1 = 2131427544;
            
            // aapt resource value: 0x7f0d00d9
            public const int TextAppearance_AppCompat_Body2 = 2131427545;
            
            // aapt resource value: 0x7f0d00da
            public const int TextAppearance_AppCompat_Button = 2131427546;
            
            // aapt resource value: 0x7f0d00db
            public const int TextAppearance_AppCompat_Caption = 2131427547;
            
            // aapt resource value: 0x7f0d00dc
            public const int TextAppearance_AppCompat_Display1 = 2131427548;
            
            // aapt resource value: 0x7f0d00dd
            public const int TextAppearance_AppCompat_Display2 = 2131427549;
            
            // aapt resource value: 0x7f0d00de
            public const int TextAppearance_AppCompat_Display3 = 2131427550;
            
            // aapt resource value: 0x7f0d00df
            public const int TextAppearance_AppCompat_Display4 = 2131427551;
            
            // aapt resource value: 0x7f0d00e0
            public const int TextAppearance_AppCompat_Headline = 2131427552;
            
            // aapt resource value: 0x7f0d00e1
            public const int TextAppearance_AppCompat_Inverse = 2131427553;
            
            // aapt resource value: 0x7f0d00e2
            public const int TextAppearance_AppCompat_Large = 2131427554;
            
            // aapt resource value: 0x7f0d00e3
            public const int TextAppearance_AppCompat_Large_Inverse = 2131427555;
            
            // aapt resource value: 0x7f0d00e4
            public const int TextAppearance_AppCompat_Light_SearchResult_Subtitle = 2131427556;
            
            // aapt resource value: 0x7f0d00e5
            public const int TextAppearance_AppCompat_Light_SearchResult_Title = 2131427557;
            
            // aapt resource value: 0x7f0d00e6
            public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Large = 2131427558;
            
            // aapt resource value: 0x7f0d00e7
            public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Small = 2131427559;
            
            // aapt resource value: 0x7f0d00e8
            public const int TextAppearance_AppCompat_Medium = 2131427560;
            
            // aapt resource value: 0x7f0d00e9
            public const int TextAppearance_AppCompat_Medium_Inverse = 2131427561;
            
            // aapt resource value: 0x7f0d00ea
            public const int TextAppearance_AppCompat_Menu = 2131427562;
            
            // aapt resource value: 0x7f0d008c
            public const int TextAppearance_AppCompat_Notification = 2131427468;
            
            // aapt resource value: 0x7f0d008d
            public const int TextAppearance_AppCompat_Notification_Info = 2131427469;
            
            // aapt resource value: 0x7f0d008e
            public const int TextAppearance_AppCompat_Notification_Info_Media = 2131427470;
            
            // aapt resource value: 0x7f0d00eb
            public const int TextAppearance_AppCompat_Notification_Line2 = 2131427563;
            
            // aapt resource value: 0x7f0d00ec
            public const int TextAppearance_AppCompat_Notification_Line2_Media = 2131427564;
            
            // aapt resource value: 0x7f0d008f
            public const int TextAppearance_AppCompat_Notification_Media = 2131427471;
            
            // aapt resource value: 0x7f0d0090
            public const int TextAppearance_AppCompat_Notification_Time = 2131427472;
            
            // aapt resource value: 0x7f0d0091
            public const int TextAppearance_AppCompat_Notification_Time_Media = 2131427473;
            
            // aapt resource value: 0x7f0d0092
            public const int TextAppearance_AppCompat_Notification_Title = 2131427474;
            
            // aapt resource value: 0x7f0d0093
            public const int TextAppearance_AppCompat_Notification_Title_Media = 2131427475;
            
            // aapt resource value: 0x7f0d00ed
            public const int TextAppearance_AppCompat_SearchResult_Subtitle = 2131427565;
            
            // aapt resource value: 0x7f0d00ee
            public const int TextAppearance_AppCompat_SearchResult_Title = 2131427566;
            
            // aapt resource value: 0x7f0d00ef
            public const int TextAppearance_AppCompat_Small = 2131427567;
            
            // aapt resource value: 0x7f0d00f0
            public const int TextAppearance_AppCompat_Small_Inverse = 2131427568;
            
            // aapt resource value: 0x7f0d00f1
            public const int TextAppearance_AppCompat_Subhead = 2131427569;
            
            // aapt resource value: 0x7f0d00f2
            public const int TextAppearance_AppCompat_Subhead_Inverse = 2131427570;
            
            // aapt resource value: 0x7f0d00f3
            public const int TextAppearance_AppCompat_Title = 2131427571;
            
            // aapt resource value: 0x7f0d00f4
            public const int TextAppearance_AppCompat_Title_Inverse = 2131427572;
            
            // aapt resource value: 0x7f0d0032
            public const int TextAppearance_AppCompat_Tooltip = 2131427378;
            
            // aapt resource value: 0x7f0d00f5
            public const int TextAppearance_AppCompat_Widget_ActionBar_Menu = 2131427573;
            
            // aapt resource value: 0x7f0d00f6
            public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle = 2131427574;
            
            // aapt resource value: 0x7f0d00f7
            public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse = 2131427575;
            
            // aapt resource value: 0x7f0d00f8
            public const int TextAppearance_AppCompat_Widget_ActionBar_Title = 2131427576;
            
            // aapt resource value: 0x7f0d00f9
            public const int TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse = 2131427577;
            
            // aapt resource value: 0x7f0d00fa
            public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle = 2131427578;
            
            // aapt resource value: 0x7f0d00fb
            public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle_Inverse = 2131427579;
            
            // aapt resource value: 0x7f0d00fc
            public const int TextAppearance_AppCompat_Widget_ActionMode_Title = 2131427580;
            
            // aapt resource value: 0x7f0d00fd
            public const int TextAppearance_AppCompat_Widget_ActionMode_Title_Inverse = 2131427581;
            
            // aapt resource value: 0x7f0d00fe
            public const int TextAppearance_AppCompat_Widget_Button = 2131427582;
            
            // aapt resource value: 0x7f0d00ff
            public const int TextAppearance_AppCompat_Widget_Button_Borderless_Colored = 2131427583;
            
            // aapt resource value: 0x7f0d0100
            public const int TextAppearance_AppCompat_Widget_Button_Colored = 2131427584;
            
            // aapt resource value: 0x7f0d0101
            public const int TextAppearance_AppCompat_Widget_Button_Inverse = 2131427585;
            
            // aapt resource value: 0x7f0d0102
            public const int TextAppearance_AppCompat_Widget_DropDownItem = 2131427586;
            
            // aapt resource value: 0x7f0d0103
            public const int TextAppearance_AppCompat_Widget_PopupMenu_Header = 2131427587;
            
            // aapt resource value: 0x7f0d0104
            public const int TextAppearance_AppCompat_Widget_PopupMenu_Large = 2131427588;
            
            // aapt resource value: 0x7f0d0105
            public const int TextAppearance_AppCompat_Widget_PopupMenu_Small = 2131427589;
            
            // aapt resource value: 0x7f0d0106
            public const int TextAppearance_AppCompat_Widget_Switch = 2131427590;
            
            // aapt resource value: 0x7f0d0107
            public const int TextAppearance_AppCompat_Widget_TextView_SpinnerItem = 2131427591;
            
            // aapt resource value: 0x7f0d018b
            public const int TextAppearance_Compat_Notification = 2131427723;
            
            // aapt resource value: 0x7f0d018c
            public const int TextAppearance_Compat_Notification_Info = 2131427724;
            
            // aapt resource value: 0x7f0d0168
            public const int TextAppearance_Compat_Notification_Info_Media = 2131427688;
            
            // aapt resource value: 0x7f0d0191
            public const int TextAppearance_Compat_Notification_Line2 = 2131427729;
            
            // aapt resource value: 0x7f0d016c
            public const int TextAppearance_Compat_Notification_Line2_Media = 2131427692;
            
            // aapt resource value: 0x7f0d0169
            public const int TextAppearance_Compat_Notification_Media = 2131427689;
            
            // aapt resource value: 0x7f0d018d
            public const int TextAppearance_Compat_Notification_Time = 2131427725;
            
            // aapt resource value: 0x7f0d016a
            public const int TextAppearance_Compat_Notification_Time_Media = 2131427690;
            
            // aapt resource value: 0x7f0d018e
            public const int TextAppearance_Compat_Notification_Title = 2131427726;
            
            // aapt resource value: 0x7f0d016b
            public const int TextAppearance_Compat_Notification_Title_Media = 2131427691;
            
            // aapt resource value: 0x7f0d0174
            public const int TextAppearance_Design_CollapsingToolbar_Expanded = 2131427700;
            
            // aapt resource value: 0x7f0d0175
            public const int TextAppearance_Design_Counter = 2131427701;
            
            // aapt resource value: 0x7f0d0176
            public const int TextAppearance_Design_Counter_Overflow = 2131427702;
            
            // aapt resource value: 0x7f0d0177
            public const int TextAppearance_Design_Error = 2131427703;
            
            // aapt resource value: 0x7f0d0178
            public const int TextAppearance_Design_Hint = 2131427704;
            
            // aapt resource value: 0x7f0d0179
            public const int TextAppearance_Design_Snackbar_Message = 2131427705;
            
            // aapt resource value: 0x7f0d017a
            public const int TextAppearance_Design_Tab = 2131427706;
            
            // aapt resource value: 0x7f0d0108
            public const int TextAppearance_Widget_AppCompat_ExpandedMenu_Item = 2131427592;
            
            // aapt resource value: 0x7f0d0109
            public const int TextAppearance_Widget_AppCompat_Toolbar_Subtitle = 2131427593;
            
            // aapt resource value: 0x7f0d010a
            public const int TextAppearance_Widget_AppCompat_Toolbar_Title = 2131427594;
            
            // aapt resource value: 0x7f0d010b
            public const int Theme_AppCompat = 2131427595;
            
            // aapt resource value: 0x7f0d010c
            public const int Theme_AppCompat_CompactMenu = 2131427596;
            
            // aapt resource value: 0x7f0d000c
            public const int Theme_AppCompat_DayNight = 2131427340;
            
            // aapt resource value: 0x7f0d000d
            public const int Theme_AppCompat_DayNight_DarkActionBar = 2131427341;
            
            // aapt resource value: 0x7f0d000e
            public const int Theme_AppCompat_DayNight_Dialog = 2131427342;
            
            // aapt resource value: 0x7f0d000f
            public const int Theme_AppCompat_DayNight_Dialog_Alert = 2131427343;
            
            // aapt resource value: 0x7f0d0010
            public const int Theme_AppCompat_DayNight_Dialog_MinWidth = 2131427344;
            
            // aapt resource value: 0x7f0d0011
            public const int Theme_AppCompat_DayNight_DialogWhenLarge = 2131427345;
            
            // aapt resource value: 0x7f0d0012
            public const int Theme_AppCompat_DayNight_NoActionBar = 2131427346;
            
            // aapt resource value: 0x7f0d010d
            public const int Theme_AppCompat_Dialog = 2131427597;
            
            // aapt resource value: 0x7f0d010e
            public const int Theme_AppCompat_Dialog_Alert = 2131427598;
            
            // aapt resource value: 0x7f0d010f
            public const int Theme_AppCompat_Dialog_MinWidth = 2131427599;
            
            // aapt resource value: 0x7f0d0110
            public const int Theme_AppCompat_DialogWhenLarge = 2131427600;
            
            // aapt resource value: 0x7f0d0111
            public const int Theme_AppCompat_Light = 2131427601;
            
            // aapt resource value: 0x7f0d0112
            public const int Theme_AppCompat_Light_DarkActionBar = 2131427602;
            
            // aapt resource value: 0x7f0d0113
            public const int Theme_AppCompat_Light_Dialog = 2131427603;
            
            // aapt resource value: 0x7f0d0114
            public const int Theme_AppCompat_Light_Dialog_Alert = 2131427604;
            
            // aapt resource value: 0x7f0d0115
            public const int Theme_AppCompat_Light_Dialog_MinWidth = 2131427605;
            
            // aapt resource value: 0x7f0d0116
            public const int Theme_AppCompat_Light_DialogWhenLarge = 2131427606;
            
            // aapt resource value: 0x7f0d0117
            public const int Theme_AppCompat_Light_NoActionBar = 2131427607;
            
            // aapt resource value: 0x7f0d0118
            public const int Theme_AppCompat_NoActionBar = 2131427608;
            
            // aapt resource value: 0x7f0d023c
            public const int Theme_AppCompat_Translucent = 2131427900;
            
            // aapt resource value: 0x7f0d023d
            public const int Theme_AppCompat_TranslucentNoToolBar = 2131427901;
            
            // aapt resource value: 0x7f0d017b
            public const int Theme_Design = 2131427707;
            
            // aapt resource value: 0x7f0d017c
            public const int Theme_Design_BottomSheetDialog = 2131427708;
            
            // aapt resource value: 0x7f0d017d
            public const int Theme_Design_Light = 2131427709;
            
            // aapt resource value: 0x7f0d017e
            public const int Theme_Design_Light_BottomSheetDialog = 2131427710;
            
            // aapt resource value: 0x7f0d017f
            public const int Theme_Design_Light_NoActionBar = 2131427711;
            
            // aapt resource value: 0x7f0d0180
            public const int Theme_Design_NoActionBar = 2131427712;
            
            // aapt resource value: 0x7f0d023b
            public const int Theme_Splash = 2131427899;
            
            // aapt resource value: 0x7f0d0119
            public const int ThemeOverlay_AppCompat = 2131427609;
            
            // aapt resource value: 0x7f0d011a
            public const int ThemeOverlay_AppCompat_ActionBar = 2131427610;
            
            // aapt resource value: 0x7f0d011b
            public const int ThemeOverlay_AppCompat_Dark = 2131427611;
            
            // aapt resource value: 0x7f0d011c
            public const int ThemeOverlay_AppCompat_Dark_ActionBar = 2131427612;
            
            // aapt resource value: 0x7f0d011d
            public const int ThemeOverlay_AppCompat_Dialog = 2131427613;
            
            // aapt resource value: 0x7f0d011e
            public const int ThemeOverlay_AppCompat_Dialog_Alert = 2131427614;
            
            // aapt resource value: 0x7f0d011f
            public const int ThemeOverlay_AppCompat_Light = 2131427615;
            
            // aapt resource value: 0x7f0d0245
            public const int TicketWalletActivity = 2131427909;
            
            // aapt resource value: 0x7f0d0000
            public const int WalletFragmentDefaultButtonTextAppearance = 2131427328;
            
            // aapt resource value: 0x7f0d0001
            public const int WalletFragmentDefaultDetailsHeaderTextAppearance = 2131427329;
            
            // aapt resource value: 0x7f0d0002
            public const int WalletFragmentDefaultDetailsTextAppearance = 2131427330;
            
            // aapt resource value: 0x7f0d0003
            public const int WalletFragmentDefaultStyle = 2131427331;
            
            // aapt resource value: 0x7f0d0120
            public const int Widget_AppCompat_ActionBar = 2131427616;
            
            // aapt resource value: 0x7f0d0121
            public const int Widget_AppCompat_ActionBar_Solid = 2131427617;
            
            // aapt resource value: 0x7f0d0122
            public const int Widget_AppCompat_ActionBar_TabBar = 2131427618;
            
            // aapt resource value: 0x7f0d0123
            public const int Widget_AppCompat_ActionBar_TabText = 2131427619;
            
            // aapt resource value: 0x7f0d0124
            public const int Widget_AppCompat_ActionBar_TabView = 2131427620;
            
            // aapt resource value: 0x7f0d0125
            public const int Widget_AppCompat_ActionButton = 2131427621;
            
            // aapt resource value: 0x7f0d0126
            public const int Widget_AppCompat_ActionButton_CloseMode = 2131427622;
            
            // aapt resource value: 0x7f0d0127
            public const int Widget_AppCompat_ActionButton_Overflow = 2131427623;
            
            // aapt resource value: 0x7f0d0128
            public const int Widget_AppCompat_ActionMode = 2131427624;
            
            // aapt resource value: 0x7f0d0129
            public const int Widget_AppCompat_ActivityChooserView = 2131427625;
            
            // aapt resource value: 0x7f0d012a
            public const int Widget_AppCompat_AutoCompleteTextView = 2131427626;
            
            // aapt resource value: 0x7f0d012b
            public const int Widget_AppCompat_Button = 2131427627;
            
            // aapt resource value: 0x7f0d012c
            public const int Widget_AppCompat_Button_Borderless = 2131427628;
            
            // aapt resource value: 0x7f0d012d
            public const int Widget_AppCompat_Button_Borderless_Colored = 2131427629;
            
            // aapt resource value: 0x7f0d012e
            public const int Widget_AppCompat_Button_ButtonBar_AlertDialog = 2131427630;
            
            // aapt resource value: 0x7f0d012f
            public const int Widget_AppCompat_Button_Colored = 2131427631;
            
            // aapt resource value: 0x7f0d0130
            public const int Widget_AppCompat_Button_Small = 2131427632;
            
            // aapt resource value: 0x7f0d0131
            public const int Widget_AppCompat_ButtonBar = 2131427633;
            
            // aapt resource value: 0x7f0d0132
            public const int Widget_AppCompat_ButtonBar_AlertDialog = 2131427634;
            
            // aapt resource value: 0x7f0d0133
            public const int Widget_AppCompat_CompoundButton_CheckBox = 2131427635;
            
            // aapt resource value: 0x7f0d0134
            public const int Widget_AppCompat_CompoundButton_RadioButton = 2131427636;
            
            // aapt resource value: 0x7f0d0135
            public const int Widget_AppCompat_CompoundButton_Switch = 2131427637;
            
            // aapt resource value: 0x7f0d0136
            public const int Widget_AppCompat_DrawerArrowToggle = 2131427638;
            
            // aapt resource value: 0x7f0d0137
            public const int Widget_AppCompat_DropDownItem_Spinner = 2131427639;
            
            // aapt resource value: 0x7f0d0138
            public const int Widget_AppCompat_EditText = 2131427640;
            
            // aapt resource value: 0x7f0d0139
            public const int Widget_AppCompat_ImageButton = 2131427641;
            
            // aapt resource value: 0x7f0d013a
            public const int Widget_AppCompat_Light_ActionBar = 2131427642;
            
            // aapt resource value: 0x7f0d013b
            public const int Widget_AppCompat_Light_ActionBar_Solid = 2131427643;
            
            // aapt resource value: 0x7f0d013c
            public const int Widget_AppCompat_Light_ActionBar_Solid_Inverse = 2131427644;
            
            // aapt resource value: 0x7f0d013d
            public const int Widget_AppCompat_Light_ActionBar_TabBar = 2131427645;
            
            // aapt resource value: 0x7f0d013e
            public const int Widget_AppCompat_Light_ActionBar_TabBar_Inverse = 2131427646;
            
            // aapt resource value: 0x7f0d013f
            public const int Widget_AppCompat_Light_ActionBar_TabText = 2131427647;
            
            // aapt resource value: 0x7f0d0140
            public const int Widget_AppCompat_Light_ActionBar_TabText_Inverse = 2131427648;
            
            // aapt resource value: 0x7f0d0141
            public const int Widget_AppCompat_Light_ActionBar_TabView = 2131427649;
            
            // aapt resource value: 0x7f0d0142
            public const int Widget_AppCompat_Light_ActionBar_TabView_Inverse = 2131427650;
            
            // aapt resource value: 0x7f0d0143
            public const int Widget_AppCompat_Light_ActionButton = 2131427651;
            
            // aapt resource value: 0x7f0d0144
            public const int Widget_AppCompat_Light_ActionButton_CloseMode = 2131427652;
            
            // aapt resource value: 0x7f0d0145
            public const int Widget_AppCompat_Light_ActionButton_Overflow = 2131427653;
            
            // aapt resource value: 0x7f0d0146
            public const int Widget_AppCompat_Light_ActionMode_Inverse = 2131427654;
            
            // aapt resource value: 0x7f0d0147
            public const int Widget_AppCompat_Light_ActivityChooserView = 2131427655;
            
            // aapt resource value: 0x7f0d0148
            public const int Widget_AppCompat_Light_AutoCompleteTextView = 2131427656;
            
            // aapt resource value: 0x7f0d0149
            public const int Widget_AppCompat_Light_DropDownItem_Spinner = 2131427657;
            
            // aapt resource value: 0x7f0d014a
            public const int Widget_AppCompat_Light_ListPopupWindow = 2131427658;
            
            // aapt resource value: 0x7f0d014b
            public const int Widget_AppCompat_Light_ListView_DropDown = 2131427659;
            
            // aapt resource value: 0x7f0d014c
            public const int Widget_AppCompat_Light_PopupMenu = 2131427660;
            
            // aapt resource value: 0x7f0d014d
            public const int Widget_AppCompat_Light_PopupMenu_Overflow = 2131427661;
            
            // aapt resource value: 0x7f0d014e
            public const int Widget_AppCompat_Light_SearchView = 2131427662;
            
            // aapt resource value: 0x7f0d014f
            public const int Widget_AppCompat_Light_Spinner_DropDown_ActionBar = 2131427663;
            
            // aapt resource value: 0x7f0d0150
            public const int Widget_AppCompat_ListMenuView = 2131427664;
            
            // aapt resource value: 0x7f0d0151
            public const int Widget_AppCompat_ListPopupWindow = 2131427665;
            
            // aapt resource value: 0x7f0d0152
            public const int Widget_AppCompat_ListView = 2131427666;
            
            // aapt resource value: 0x7f0d0153
            public const int Widget_AppCompat_ListView_DropDown = 2131427667;
            
            // aapt resource value: 0x7f0d0154
            public const int Widget_AppCompat_ListView_Menu = 2131427668;
            
            // aapt resource value: 0x7f0d0155
            public const int Widget_AppCompat_PopupMenu = 2131427669;
            
            // aapt resource value: 0x7f0d0156
            public const int Widget_AppCompat_PopupMenu_Overflow = 2131427670;
            
            // aapt resource value: 0x7f0d0157
            public const int Widget_AppCompat_PopupWindow = 2131427671;
            
            // aapt resource value: 0x7f0d0158
            public const int Widget_AppCompat_ProgressBar = 2131427672;
            
            // aapt resource value: 0x7f0d0159
            public const int Widget_AppCompat_ProgressBar_Horizontal = 2131427673;
            
            // aapt resource value: 0x7f0d015a
            public const int Widget_AppCompat_RatingBar = 2131427674;
            
            // aapt resource value: 0x7f0d015b
            public const int Widget_AppCompat_RatingBar_Indicator = 2131427675;
            
            // aapt resource value: 0x7f0d015c
            public const int Widget_AppCompat_RatingBar_Small = 2131427676;
            
            // aapt resource value: 0x7f0d015d
            public const int Widget_AppCompat_SearchView = 2131427677;
            
            // aapt resource value: 0x7f0d015e
            public const int Widget_AppCompat_SearchView_ActionBar = 2131427678;
            
            // aapt resource value: 0x7f0d015f
            public const int Widget_AppCompat_SeekBar = 2131427679;
            
            // aapt resource value: 0x7f0d0160
            public const int Widget_AppCompat_SeekBar_Discrete = 2131427680;
            
            // aapt resource value: 0x7f0d0161
            public const int Widget_AppCompat_Spinner = 2131427681;
            
            // aapt resource value: 0x7f0d0162
            public const int Widget_AppCompat_Spinner_DropDown = 2131427682;
            
            // aapt resource value: 0x7f0d0163
            public const int Widget_AppCompat_Spinner_DropDown_ActionBar = 2131427683;
            
            // aapt resource value: 0x7f0d0164
            public const int Widget_AppCompat_Spinner_Underlined = 2131427684;
            
            // aapt resource value: 0x7f0d0165
            public const int Widget_AppCompat_TextView_SpinnerItem = 2131427685;
            
            // aapt resource value: 0x7f0d0166
            public const int Widget_AppCompat_Toolbar = 2131427686;
            
            // aapt resource value: 0x7f0d0167
            public const int Widget_AppCompat_Toolbar_Button_Navigation = 2131427687;
            
            // aapt resource value: 0x7f0d018f
            public const int Widget_Compat_NotificationActionContainer = 2131427727;
            
            // aapt resource value: 0x7f0d0190
            public const int Widget_Compat_NotificationActionText = 2131427728;
            
            // aapt resource value: 0x7f0d0181
            public const int Widget_Design_AppBarLayout = 2131427713;
            
            // aapt resource value: 0x7f0d0182
            public const int Widget_Design_BottomNavigationView = 2131427714;
            
            // aapt resource value: 0x7f0d0183
            public const int Widget_Design_BottomSheet_Modal = 2131427715;
            
            // aapt resource value: 0x7f0d0184
            public const int Widget_Design_CollapsingToolbar = 2131427716;
            
            // aapt resource value: 0x7f0d0185
            public const int Widget_Design_CoordinatorLayout = 2131427717;
            
            // aapt resource value: 0x7f0d0186
            public const int Widget_Design_FloatingActionButton = 2131427718;
            
            // aapt resource value: 0x7f0d0187
            public const int Widget_Design_NavigationView = 2131427719;
            
            // aapt resource value: 0x7f0d0188
            public const int Widget_Design_ScrimInsetsFrameLayout = 2131427720;
            
            // aapt resource value: 0x7f0d0189
            public const int Widget_Design_Snackbar = 2131427721;
            
            // aapt resource value: 0x7f0d016d
            public const int Widget_Design_TabLayout = 2131427693;
            
            // aapt resource value: 0x7f0d018a
            public const int Widget_Design_TextInputLayout = 2131427722;
            
            // aapt resource value: 0x7f0d01ae
            public const int adyenActionBar = 2131427758;
            
            // aapt resource value: 0x7f0d01af
            public const int adyenCheckBox = 2131427759;
            
            // aapt resource value: 0x7f0d01b0
            public const int adyenCheckoutButton = 2131427760;
            
            // aapt resource value: 0x7f0d01b1
            public const int adyenCheckoutTextView = 2131427761;
            
            // aapt resource value: 0x7f0d01b2
            public const int adyenEditText = 2131427762;
            
            // aapt resource value: 0x7f0d01b3
            public const int adyenRoundCheckoutButton = 2131427763;
            
            // aapt resource value: 0x7f0d01b4
            public const int aydenHintTextView = 2131427764;
            
            // aapt resource value: 0x7f0d0196
            public const int bt_action_bar_theme = 2131427734;
            
            // aapt resource value: 0x7f0d0197
            public const int bt_action_bar_title_theme = 2131427735;
            
            // aapt resource value: 0x7f0d0198
            public const int bt_add_card_activity_theme = 2131427736;
            
            // aapt resource value: 0x7f0d019c
            public const int bt_base_textview = 2131427740;
            
            // aapt resource value: 0x7f0d0192
            public const int bt_base_textview_bold = 2131427730;
            
            // aapt resource value: 0x7f0d019d
            public const int bt_card_form_field = 2131427741;
            
            // aapt resource value: 0x7f0d019e
            public const int bt_card_form_icon = 2131427742;
            
            // aapt resource value: 0x7f0d0193
            public const int bt_choose_payment_label = 2131427731;
            
            // aapt resource value: 0x7f0d0199
            public const int bt_drop_in_activity_theme = 2131427737;
            
            // aapt resource value: 0x7f0d019f
            public const int bt_expiration_date_dialog_dark = 2131427743;
            
            // aapt resource value: 0x7f0d01a0
            public const int bt_expiration_date_dialog_grid_view = 2131427744;
            
            // aapt resource value: 0x7f0d01a1
            public const int bt_expiration_date_dialog_label = 2131427745;
            
            // aapt resource value: 0x7f0d01a2
            public const int bt_expiration_date_dialog_light = 2131427746;
            
            // aapt resource value: 0x7f0d01a3
            public const int bt_expiration_date_dialog_sheet = 2131427747;
            
            // aapt resource value: 0x7f0d01a4
            public const int bt_expiration_date_dialog_sheet_animation = 2131427748;
            
            // aapt resource value: 0x7f0d01a5
            public const int bt_expiration_date_dialog_year_grid_view = 2131427749;
            
            // aapt resource value: 0x7f0d019a
            public const int bt_fade_activity_animation = 2131427738;
            
            // aapt resource value: 0x7f0d01a6
            public const int bt_field_container = 2131427750;
            
            // aapt resource value: 0x7f0d01a8
            public const int bt_no_activity_animation = 2131427752;
            
            // aapt resource value: 0x7f0d01a7
            public const int bt_text_input_layout = 2131427751;
            
            // aapt resource value: 0x7f0d0195
            public const int bt_three_d_secure_theme = 2131427733;
            
            // aapt resource value: 0x7f0d019b
            public const int bt_toolbar_theme = 2131427739;
            
            // aapt resource value: 0x7f0d01a9
            public const int bt_transparent_activity = 2131427753;
            
            // aapt resource value: 0x7f0d0194
            public const int bt_vaulted_payment_method_title = 2131427732;
            
            // aapt resource value: 0x7f0d01b5
            public const int dialogStyle = 2131427765;
        }
    }
}
#pragma warning restore 1591
