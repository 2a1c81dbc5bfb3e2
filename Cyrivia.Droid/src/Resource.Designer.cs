#pragma warning disable 1591

namespace Cyrivia.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        public class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int abc_ab_share_pack_mtrl_alpha = 2130837504;
            
            // aapt resource value: 0x7f020001
            public const int abc_action_bar_item_background_material = 2130837505;
            
            // aapt resource value: 0x7f020002
            public const int abc_btn_borderless_material = 2130837506;
            
            // aapt resource value: 0x7f020003
            public const int abc_btn_check_material = 2130837507;
            
            // aapt resource value: 0x7f020004
            public const int abc_btn_check_to_on_mtrl_000 = 2130837508;
            
            // aapt resource value: 0x7f020005
            public const int abc_btn_check_to_on_mtrl_015 = 2130837509;
            
            // aapt resource value: 0x7f020006
            public const int abc_btn_colored_material = 2130837510;
            
            // aapt resource value: 0x7f020007
            public const int abc_btn_default_mtrl_shape = 2130837511;
            
            // aapt resource value: 0x7f020008
            public const int abc_btn_radio_material = 2130837512;
            
            // aapt resource value: 0x7f020009
            public const int abc_btn_radio_to_on_mtrl_000 = 2130837513;
            
            // aapt resource value: 0x7f02000a
            public const int abc_btn_radio_to_on_mtrl_015 = 2130837514;
            
            // aapt resource value: 0x7f02000b
            public const int abc_btn_switch_to_on_mtrl_00001 = 2130837515;
            
            // aapt resource value: 0x7f02000c
            public const int abc_btn_switch_to_on_mtrl_00012 = 2130837516;
            
            // aapt resource value: 0x7f02000d
            public const int abc_cab_background_internal_bg = 2130837517;
            
            // aapt resource value: 0x7f02000e
            public const int abc_cab_background_top_material = 2130837518;
            
            // aapt resource value: 0x7f02000f
            public const int abc_cab_background_top_mtrl_alpha = 2130837519;
            
            // aapt resource value: 0x7f020010
            public const int abc_control_background_material = 2130837520;
            
            // aapt resource value: 0x7f020011
            public const int abc_dialog_material_background = 2130837521;
            
            // aapt resource value: 0x7f020012
            public const int abc_edit_text_material = 2130837522;
            
            // aapt resource value: 0x7f020013
            public const int abc_ic_ab_back_material = 2130837523;
            
            // aapt resource value: 0x7f020014
            public const int abc_ic_arrow_drop_right_black_24dp = 2130837524;
            
            // aapt resource value: 0x7f020015
            public const int abc_ic_clear_material = 2130837525;
            
            // aapt resource value: 0x7f020016
            public const int abc_ic_commit_search_api_mtrl_alpha = 2130837526;
            
            // aapt resource value: 0x7f020017
            public const int abc_ic_go_search_api_material = 2130837527;
            
            // aapt resource value: 0x7f020018
            public const int abc_ic_menu_copy_mtrl_am_alpha = 2130837528;
            
            // aapt resource value: 0x7f020019
            public const int abc_ic_menu_cut_mtrl_alpha = 2130837529;
            
            // aapt resource value: 0x7f02001a
            public const int abc_ic_menu_overflow_material = 2130837530;
            
            // aapt resource value: 0x7f02001b
            public const int abc_ic_menu_paste_mtrl_am_alpha = 2130837531;
            
            // aapt resource value: 0x7f02001c
            public const int abc_ic_menu_selectall_mtrl_alpha = 2130837532;
            
            // aapt resource value: 0x7f02001d
            public const int abc_ic_menu_share_mtrl_alpha = 2130837533;
            
            // aapt resource value: 0x7f02001e
            public const int abc_ic_search_api_material = 2130837534;
            
            // aapt resource value: 0x7f02001f
            public const int abc_ic_star_black_16dp = 2130837535;
            
            // aapt resource value: 0x7f020020
            public const int abc_ic_star_black_36dp = 2130837536;
            
            // aapt resource value: 0x7f020021
            public const int abc_ic_star_black_48dp = 2130837537;
            
            // aapt resource value: 0x7f020022
            public const int abc_ic_star_half_black_16dp = 2130837538;
            
            // aapt resource value: 0x7f020023
            public const int abc_ic_star_half_black_36dp = 2130837539;
            
            // aapt resource value: 0x7f020024
            public const int abc_ic_star_half_black_48dp = 2130837540;
            
            // aapt resource value: 0x7f020025
            public const int abc_ic_voice_search_api_material = 2130837541;
            
            // aapt resource value: 0x7f020026
            public const int abc_item_background_holo_dark = 2130837542;
            
            // aapt resource value: 0x7f020027
            public const int abc_item_background_holo_light = 2130837543;
            
            // aapt resource value: 0x7f020028
            public const int abc_list_divider_mtrl_alpha = 2130837544;
            
            // aapt resource value: 0x7f020029
            public const int abc_list_focused_holo = 2130837545;
            
            // aapt resource value: 0x7f02002a
            public const int abc_list_longpressed_holo = 2130837546;
            
            // aapt resource value: 0x7f02002b
            public const int abc_list_pressed_holo_dark = 2130837547;
            
            // aapt resource value: 0x7f02002c
            public const int abc_list_pressed_holo_light = 2130837548;
            
            // aapt resource value: 0x7f02002d
            public const int abc_list_selector_background_transition_holo_dark = 2130837549;
            
            // aapt resource value: 0x7f02002e
            public const int abc_list_selector_background_transition_holo_light = 2130837550;
            
            // aapt resource value: 0x7f02002f
            public const int abc_list_selector_disabled_holo_dark = 2130837551;
            
            // aapt resource value: 0x7f020030
            public const int abc_list_selector_disabled_holo_light = 2130837552;
            
            // aapt resource value: 0x7f020031
            public const int abc_list_selector_holo_dark = 2130837553;
            
            // aapt resource value: 0x7f020032
            public const int abc_list_selector_holo_light = 2130837554;
            
            // aapt resource value: 0x7f020033
            public const int abc_menu_hardkey_panel_mtrl_mult = 2130837555;
            
            // aapt resource value: 0x7f020034
            public const int abc_popup_background_mtrl_mult = 2130837556;
            
            // aapt resource value: 0x7f020035
            public const int abc_ratingbar_indicator_material = 2130837557;
            
            // aapt resource value: 0x7f020036
            public const int abc_ratingbar_material = 2130837558;
            
            // aapt resource value: 0x7f020037
            public const int abc_ratingbar_small_material = 2130837559;
            
            // aapt resource value: 0x7f020038
            public const int abc_scrubber_control_off_mtrl_alpha = 2130837560;
            
            // aapt resource value: 0x7f020039
            public const int abc_scrubber_control_to_pressed_mtrl_000 = 2130837561;
            
            // aapt resource value: 0x7f02003a
            public const int abc_scrubber_control_to_pressed_mtrl_005 = 2130837562;
            
            // aapt resource value: 0x7f02003b
            public const int abc_scrubber_primary_mtrl_alpha = 2130837563;
            
            // aapt resource value: 0x7f02003c
            public const int abc_scrubber_track_mtrl_alpha = 2130837564;
            
            // aapt resource value: 0x7f02003d
            public const int abc_seekbar_thumb_material = 2130837565;
            
            // aapt resource value: 0x7f02003e
            public const int abc_seekbar_tick_mark_material = 2130837566;
            
            // aapt resource value: 0x7f02003f
            public const int abc_seekbar_track_material = 2130837567;
            
            // aapt resource value: 0x7f020040
            public const int abc_spinner_mtrl_am_alpha = 2130837568;
            
            // aapt resource value: 0x7f020041
            public const int abc_spinner_textfield_background_material = 2130837569;
            
            // aapt resource value: 0x7f020042
            public const int abc_switch_thumb_material = 2130837570;
            
            // aapt resource value: 0x7f020043
            public const int abc_switch_track_mtrl_alpha = 2130837571;
            
            // aapt resource value: 0x7f020044
            public const int abc_tab_indicator_material = 2130837572;
            
            // aapt resource value: 0x7f020045
            public const int abc_tab_indicator_mtrl_alpha = 2130837573;
            
            // aapt resource value: 0x7f020046
            public const int abc_text_cursor_material = 2130837574;
            
            // aapt resource value: 0x7f020047
            public const int abc_text_select_handle_left_mtrl_dark = 2130837575;
            
            // aapt resource value: 0x7f020048
            public const int abc_text_select_handle_left_mtrl_light = 2130837576;
            
            // aapt resource value: 0x7f020049
            public const int abc_text_select_handle_middle_mtrl_dark = 2130837577;
            
            // aapt resource value: 0x7f02004a
            public const int abc_text_select_handle_middle_mtrl_light = 2130837578;
            
            // aapt resource value: 0x7f02004b
            public const int abc_text_select_handle_right_mtrl_dark = 2130837579;
            
            // aapt resource value: 0x7f02004c
            public const int abc_text_select_handle_right_mtrl_light = 2130837580;
            
            // aapt resource value: 0x7f02004d
            public const int abc_textfield_activated_mtrl_alpha = 2130837581;
            
            // aapt resource value: 0x7f02004e
            public const int abc_textfield_default_mtrl_alpha = 2130837582;
            
            // aapt resource value: 0x7f02004f
            public const int abc_textfield_search_activated_mtrl_alpha = 2130837583;
            
            // aapt resource value: 0x7f020050
            public const int abc_textfield_search_default_mtrl_alpha = 2130837584;
            
            // aapt resource value: 0x7f020051
            public const int abc_textfield_search_material = 2130837585;
            
            // aapt resource value: 0x7f020052
            public const int abc_vector_test = 2130837586;
            
            // aapt resource value: 0x7f020053
            public const int activationBtnOff = 2130837587;
            
            // aapt resource value: 0x7f020054
            public const int activationBtnOn = 2130837588;
            
            // aapt resource value: 0x7f020055
            public const int add = 2130837589;
            
            // aapt resource value: 0x7f020056
            public const int arrowLeft = 2130837590;
            
            // aapt resource value: 0x7f020057
            public const int arrowTableRight = 2130837591;
            
            // aapt resource value: 0x7f020058
            public const int autoModeSlider = 2130837592;
            
            // aapt resource value: 0x7f020059
            public const int autoModeThermometer = 2130837593;
            
            // aapt resource value: 0x7f02005a
            public const int autoModeThermometerFill = 2130837594;
            
            // aapt resource value: 0x7f02005b
            public const int autoModeThermometerSilouhette = 2130837595;
            
            // aapt resource value: 0x7f02005c
            public const int avd_hide_password = 2130837596;
            
            // aapt resource value: 0x7f02005d
            public const int avd_show_password = 2130837597;
            
            // aapt resource value: 0x7f02005e
            public const int background_splash = 2130837598;
            
            // aapt resource value: 0x7f02005f
            public const int clock = 2130837599;
            
            // aapt resource value: 0x7f020060
            public const int clock_on = 2130837600;
            
            // aapt resource value: 0x7f020061
            public const int design_bottom_navigation_item_background = 2130837601;
            
            // aapt resource value: 0x7f020062
            public const int design_fab_background = 2130837602;
            
            // aapt resource value: 0x7f020063
            public const int design_ic_visibility = 2130837603;
            
            // aapt resource value: 0x7f020064
            public const int design_ic_visibility_off = 2130837604;
            
            // aapt resource value: 0x7f020065
            public const int design_password_eye = 2130837605;
            
            // aapt resource value: 0x7f020066
            public const int design_snackbar_background = 2130837606;
            
            // aapt resource value: 0x7f020067
            public const int drag_point = 2130837607;
            
            // aapt resource value: 0x7f020068
            public const int dropdown_down = 2130837608;
            
            // aapt resource value: 0x7f020069
            public const int dropdown_up = 2130837609;
            
            // aapt resource value: 0x7f02006a
            public const int fan = 2130837610;
            
            // aapt resource value: 0x7f02006b
            public const int fan_bkgnd = 2130837611;
            
            // aapt resource value: 0x7f02006c
            public const int fan_power = 2130837612;
            
            // aapt resource value: 0x7f02006d
            public const int houseSensors = 2130837613;
            
            // aapt resource value: 0x7f02006e
            public const int houseTempDiff = 2130837614;
            
            // aapt resource value: 0x7f02006f
            public const int houseTempDiff_deltaDot = 2130837615;
            
            // aapt resource value: 0x7f020070
            public const int houseTempDiff_dots = 2130837616;
            
            // aapt resource value: 0x7f020071
            public const int houseTempDiff_mask = 2130837617;
            
            // aapt resource value: 0x7f020072
            public const int ic_audiotrack_dark = 2130837618;
            
            // aapt resource value: 0x7f020073
            public const int ic_audiotrack_light = 2130837619;
            
            // aapt resource value: 0x7f020074
            public const int ic_dialog_close_dark = 2130837620;
            
            // aapt resource value: 0x7f020075
            public const int ic_dialog_close_light = 2130837621;
            
            // aapt resource value: 0x7f020076
            public const int ic_errorstatus = 2130837622;
            
            // aapt resource value: 0x7f020077
            public const int ic_group_collapse_00 = 2130837623;
            
            // aapt resource value: 0x7f020078
            public const int ic_group_collapse_01 = 2130837624;
            
            // aapt resource value: 0x7f020079
            public const int ic_group_collapse_02 = 2130837625;
            
            // aapt resource value: 0x7f02007a
            public const int ic_group_collapse_03 = 2130837626;
            
            // aapt resource value: 0x7f02007b
            public const int ic_group_collapse_04 = 2130837627;
            
            // aapt resource value: 0x7f02007c
            public const int ic_group_collapse_05 = 2130837628;
            
            // aapt resource value: 0x7f02007d
            public const int ic_group_collapse_06 = 2130837629;
            
            // aapt resource value: 0x7f02007e
            public const int ic_group_collapse_07 = 2130837630;
            
            // aapt resource value: 0x7f02007f
            public const int ic_group_collapse_08 = 2130837631;
            
            // aapt resource value: 0x7f020080
            public const int ic_group_collapse_09 = 2130837632;
            
            // aapt resource value: 0x7f020081
            public const int ic_group_collapse_10 = 2130837633;
            
            // aapt resource value: 0x7f020082
            public const int ic_group_collapse_11 = 2130837634;
            
            // aapt resource value: 0x7f020083
            public const int ic_group_collapse_12 = 2130837635;
            
            // aapt resource value: 0x7f020084
            public const int ic_group_collapse_13 = 2130837636;
            
            // aapt resource value: 0x7f020085
            public const int ic_group_collapse_14 = 2130837637;
            
            // aapt resource value: 0x7f020086
            public const int ic_group_collapse_15 = 2130837638;
            
            // aapt resource value: 0x7f020087
            public const int ic_group_expand_00 = 2130837639;
            
            // aapt resource value: 0x7f020088
            public const int ic_group_expand_01 = 2130837640;
            
            // aapt resource value: 0x7f020089
            public const int ic_group_expand_02 = 2130837641;
            
            // aapt resource value: 0x7f02008a
            public const int ic_group_expand_03 = 2130837642;
            
            // aapt resource value: 0x7f02008b
            public const int ic_group_expand_04 = 2130837643;
            
            // aapt resource value: 0x7f02008c
            public const int ic_group_expand_05 = 2130837644;
            
            // aapt resource value: 0x7f02008d
            public const int ic_group_expand_06 = 2130837645;
            
            // aapt resource value: 0x7f02008e
            public const int ic_group_expand_07 = 2130837646;
            
            // aapt resource value: 0x7f02008f
            public const int ic_group_expand_08 = 2130837647;
            
            // aapt resource value: 0x7f020090
            public const int ic_group_expand_09 = 2130837648;
            
            // aapt resource value: 0x7f020091
            public const int ic_group_expand_10 = 2130837649;
            
            // aapt resource value: 0x7f020092
            public const int ic_group_expand_11 = 2130837650;
            
            // aapt resource value: 0x7f020093
            public const int ic_group_expand_12 = 2130837651;
            
            // aapt resource value: 0x7f020094
            public const int ic_group_expand_13 = 2130837652;
            
            // aapt resource value: 0x7f020095
            public const int ic_group_expand_14 = 2130837653;
            
            // aapt resource value: 0x7f020096
            public const int ic_group_expand_15 = 2130837654;
            
            // aapt resource value: 0x7f020097
            public const int ic_media_pause_dark = 2130837655;
            
            // aapt resource value: 0x7f020098
            public const int ic_media_pause_light = 2130837656;
            
            // aapt resource value: 0x7f020099
            public const int ic_media_play_dark = 2130837657;
            
            // aapt resource value: 0x7f02009a
            public const int ic_media_play_light = 2130837658;
            
            // aapt resource value: 0x7f02009b
            public const int ic_media_stop_dark = 2130837659;
            
            // aapt resource value: 0x7f02009c
            public const int ic_media_stop_light = 2130837660;
            
            // aapt resource value: 0x7f02009d
            public const int ic_mr_button_connected_00_dark = 2130837661;
            
            // aapt resource value: 0x7f02009e
            public const int ic_mr_button_connected_00_light = 2130837662;
            
            // aapt resource value: 0x7f02009f
            public const int ic_mr_button_connected_01_dark = 2130837663;
            
            // aapt resource value: 0x7f0200a0
            public const int ic_mr_button_connected_01_light = 2130837664;
            
            // aapt resource value: 0x7f0200a1
            public const int ic_mr_button_connected_02_dark = 2130837665;
            
            // aapt resource value: 0x7f0200a2
            public const int ic_mr_button_connected_02_light = 2130837666;
            
            // aapt resource value: 0x7f0200a3
            public const int ic_mr_button_connected_03_dark = 2130837667;
            
            // aapt resource value: 0x7f0200a4
            public const int ic_mr_button_connected_03_light = 2130837668;
            
            // aapt resource value: 0x7f0200a5
            public const int ic_mr_button_connected_04_dark = 2130837669;
            
            // aapt resource value: 0x7f0200a6
            public const int ic_mr_button_connected_04_light = 2130837670;
            
            // aapt resource value: 0x7f0200a7
            public const int ic_mr_button_connected_05_dark = 2130837671;
            
            // aapt resource value: 0x7f0200a8
            public const int ic_mr_button_connected_05_light = 2130837672;
            
            // aapt resource value: 0x7f0200a9
            public const int ic_mr_button_connected_06_dark = 2130837673;
            
            // aapt resource value: 0x7f0200aa
            public const int ic_mr_button_connected_06_light = 2130837674;
            
            // aapt resource value: 0x7f0200ab
            public const int ic_mr_button_connected_07_dark = 2130837675;
            
            // aapt resource value: 0x7f0200ac
            public const int ic_mr_button_connected_07_light = 2130837676;
            
            // aapt resource value: 0x7f0200ad
            public const int ic_mr_button_connected_08_dark = 2130837677;
            
            // aapt resource value: 0x7f0200ae
            public const int ic_mr_button_connected_08_light = 2130837678;
            
            // aapt resource value: 0x7f0200af
            public const int ic_mr_button_connected_09_dark = 2130837679;
            
            // aapt resource value: 0x7f0200b0
            public const int ic_mr_button_connected_09_light = 2130837680;
            
            // aapt resource value: 0x7f0200b1
            public const int ic_mr_button_connected_10_dark = 2130837681;
            
            // aapt resource value: 0x7f0200b2
            public const int ic_mr_button_connected_10_light = 2130837682;
            
            // aapt resource value: 0x7f0200b3
            public const int ic_mr_button_connected_11_dark = 2130837683;
            
            // aapt resource value: 0x7f0200b4
            public const int ic_mr_button_connected_11_light = 2130837684;
            
            // aapt resource value: 0x7f0200b5
            public const int ic_mr_button_connected_12_dark = 2130837685;
            
            // aapt resource value: 0x7f0200b6
            public const int ic_mr_button_connected_12_light = 2130837686;
            
            // aapt resource value: 0x7f0200b7
            public const int ic_mr_button_connected_13_dark = 2130837687;
            
            // aapt resource value: 0x7f0200b8
            public const int ic_mr_button_connected_13_light = 2130837688;
            
            // aapt resource value: 0x7f0200b9
            public const int ic_mr_button_connected_14_dark = 2130837689;
            
            // aapt resource value: 0x7f0200ba
            public const int ic_mr_button_connected_14_light = 2130837690;
            
            // aapt resource value: 0x7f0200bb
            public const int ic_mr_button_connected_15_dark = 2130837691;
            
            // aapt resource value: 0x7f0200bc
            public const int ic_mr_button_connected_15_light = 2130837692;
            
            // aapt resource value: 0x7f0200bd
            public const int ic_mr_button_connected_16_dark = 2130837693;
            
            // aapt resource value: 0x7f0200be
            public const int ic_mr_button_connected_16_light = 2130837694;
            
            // aapt resource value: 0x7f0200bf
            public const int ic_mr_button_connected_17_dark = 2130837695;
            
            // aapt resource value: 0x7f0200c0
            public const int ic_mr_button_connected_17_light = 2130837696;
            
            // aapt resource value: 0x7f0200c1
            public const int ic_mr_button_connected_18_dark = 2130837697;
            
            // aapt resource value: 0x7f0200c2
            public const int ic_mr_button_connected_18_light = 2130837698;
            
            // aapt resource value: 0x7f0200c3
            public const int ic_mr_button_connected_19_dark = 2130837699;
            
            // aapt resource value: 0x7f0200c4
            public const int ic_mr_button_connected_19_light = 2130837700;
            
            // aapt resource value: 0x7f0200c5
            public const int ic_mr_button_connected_20_dark = 2130837701;
            
            // aapt resource value: 0x7f0200c6
            public const int ic_mr_button_connected_20_light = 2130837702;
            
            // aapt resource value: 0x7f0200c7
            public const int ic_mr_button_connected_21_dark = 2130837703;
            
            // aapt resource value: 0x7f0200c8
            public const int ic_mr_button_connected_21_light = 2130837704;
            
            // aapt resource value: 0x7f0200c9
            public const int ic_mr_button_connected_22_dark = 2130837705;
            
            // aapt resource value: 0x7f0200ca
            public const int ic_mr_button_connected_22_light = 2130837706;
            
            // aapt resource value: 0x7f0200cb
            public const int ic_mr_button_connected_23_dark = 2130837707;
            
            // aapt resource value: 0x7f0200cc
            public const int ic_mr_button_connected_23_light = 2130837708;
            
            // aapt resource value: 0x7f0200cd
            public const int ic_mr_button_connected_24_dark = 2130837709;
            
            // aapt resource value: 0x7f0200ce
            public const int ic_mr_button_connected_24_light = 2130837710;
            
            // aapt resource value: 0x7f0200cf
            public const int ic_mr_button_connected_25_dark = 2130837711;
            
            // aapt resource value: 0x7f0200d0
            public const int ic_mr_button_connected_25_light = 2130837712;
            
            // aapt resource value: 0x7f0200d1
            public const int ic_mr_button_connected_26_dark = 2130837713;
            
            // aapt resource value: 0x7f0200d2
            public const int ic_mr_button_connected_26_light = 2130837714;
            
            // aapt resource value: 0x7f0200d3
            public const int ic_mr_button_connected_27_dark = 2130837715;
            
            // aapt resource value: 0x7f0200d4
            public const int ic_mr_button_connected_27_light = 2130837716;
            
            // aapt resource value: 0x7f0200d5
            public const int ic_mr_button_connected_28_dark = 2130837717;
            
            // aapt resource value: 0x7f0200d6
            public const int ic_mr_button_connected_28_light = 2130837718;
            
            // aapt resource value: 0x7f0200d7
            public const int ic_mr_button_connected_29_dark = 2130837719;
            
            // aapt resource value: 0x7f0200d8
            public const int ic_mr_button_connected_29_light = 2130837720;
            
            // aapt resource value: 0x7f0200d9
            public const int ic_mr_button_connected_30_dark = 2130837721;
            
            // aapt resource value: 0x7f0200da
            public const int ic_mr_button_connected_30_light = 2130837722;
            
            // aapt resource value: 0x7f0200db
            public const int ic_mr_button_connecting_00_dark = 2130837723;
            
            // aapt resource value: 0x7f0200dc
            public const int ic_mr_button_connecting_00_light = 2130837724;
            
            // aapt resource value: 0x7f0200dd
            public const int ic_mr_button_connecting_01_dark = 2130837725;
            
            // aapt resource value: 0x7f0200de
            public const int ic_mr_button_connecting_01_light = 2130837726;
            
            // aapt resource value: 0x7f0200df
            public const int ic_mr_button_connecting_02_dark = 2130837727;
            
            // aapt resource value: 0x7f0200e0
            public const int ic_mr_button_connecting_02_light = 2130837728;
            
            // aapt resource value: 0x7f0200e1
            public const int ic_mr_button_connecting_03_dark = 2130837729;
            
            // aapt resource value: 0x7f0200e2
            public const int ic_mr_button_connecting_03_light = 2130837730;
            
            // aapt resource value: 0x7f0200e3
            public const int ic_mr_button_connecting_04_dark = 2130837731;
            
            // aapt resource value: 0x7f0200e4
            public const int ic_mr_button_connecting_04_light = 2130837732;
            
            // aapt resource value: 0x7f0200e5
            public const int ic_mr_button_connecting_05_dark = 2130837733;
            
            // aapt resource value: 0x7f0200e6
            public const int ic_mr_button_connecting_05_light = 2130837734;
            
            // aapt resource value: 0x7f0200e7
            public const int ic_mr_button_connecting_06_dark = 2130837735;
            
            // aapt resource value: 0x7f0200e8
            public const int ic_mr_button_connecting_06_light = 2130837736;
            
            // aapt resource value: 0x7f0200e9
            public const int ic_mr_button_connecting_07_dark = 2130837737;
            
            // aapt resource value: 0x7f0200ea
            public const int ic_mr_button_connecting_07_light = 2130837738;
            
            // aapt resource value: 0x7f0200eb
            public const int ic_mr_button_connecting_08_dark = 2130837739;
            
            // aapt resource value: 0x7f0200ec
            public const int ic_mr_button_connecting_08_light = 2130837740;
            
            // aapt resource value: 0x7f0200ed
            public const int ic_mr_button_connecting_09_dark = 2130837741;
            
            // aapt resource value: 0x7f0200ee
            public const int ic_mr_button_connecting_09_light = 2130837742;
            
            // aapt resource value: 0x7f0200ef
            public const int ic_mr_button_connecting_10_dark = 2130837743;
            
            // aapt resource value: 0x7f0200f0
            public const int ic_mr_button_connecting_10_light = 2130837744;
            
            // aapt resource value: 0x7f0200f1
            public const int ic_mr_button_connecting_11_dark = 2130837745;
            
            // aapt resource value: 0x7f0200f2
            public const int ic_mr_button_connecting_11_light = 2130837746;
            
            // aapt resource value: 0x7f0200f3
            public const int ic_mr_button_connecting_12_dark = 2130837747;
            
            // aapt resource value: 0x7f0200f4
            public const int ic_mr_button_connecting_12_light = 2130837748;
            
            // aapt resource value: 0x7f0200f5
            public const int ic_mr_button_connecting_13_dark = 2130837749;
            
            // aapt resource value: 0x7f0200f6
            public const int ic_mr_button_connecting_13_light = 2130837750;
            
            // aapt resource value: 0x7f0200f7
            public const int ic_mr_button_connecting_14_dark = 2130837751;
            
            // aapt resource value: 0x7f0200f8
            public const int ic_mr_button_connecting_14_light = 2130837752;
            
            // aapt resource value: 0x7f0200f9
            public const int ic_mr_button_connecting_15_dark = 2130837753;
            
            // aapt resource value: 0x7f0200fa
            public const int ic_mr_button_connecting_15_light = 2130837754;
            
            // aapt resource value: 0x7f0200fb
            public const int ic_mr_button_connecting_16_dark = 2130837755;
            
            // aapt resource value: 0x7f0200fc
            public const int ic_mr_button_connecting_16_light = 2130837756;
            
            // aapt resource value: 0x7f0200fd
            public const int ic_mr_button_connecting_17_dark = 2130837757;
            
            // aapt resource value: 0x7f0200fe
            public const int ic_mr_button_connecting_17_light = 2130837758;
            
            // aapt resource value: 0x7f0200ff
            public const int ic_mr_button_connecting_18_dark = 2130837759;
            
            // aapt resource value: 0x7f020100
            public const int ic_mr_button_connecting_18_light = 2130837760;
            
            // aapt resource value: 0x7f020101
            public const int ic_mr_button_connecting_19_dark = 2130837761;
            
            // aapt resource value: 0x7f020102
            public const int ic_mr_button_connecting_19_light = 2130837762;
            
            // aapt resource value: 0x7f020103
            public const int ic_mr_button_connecting_20_dark = 2130837763;
            
            // aapt resource value: 0x7f020104
            public const int ic_mr_button_connecting_20_light = 2130837764;
            
            // aapt resource value: 0x7f020105
            public const int ic_mr_button_connecting_21_dark = 2130837765;
            
            // aapt resource value: 0x7f020106
            public const int ic_mr_button_connecting_21_light = 2130837766;
            
            // aapt resource value: 0x7f020107
            public const int ic_mr_button_connecting_22_dark = 2130837767;
            
            // aapt resource value: 0x7f020108
            public const int ic_mr_button_connecting_22_light = 2130837768;
            
            // aapt resource value: 0x7f020109
            public const int ic_mr_button_connecting_23_dark = 2130837769;
            
            // aapt resource value: 0x7f02010a
            public const int ic_mr_button_connecting_23_light = 2130837770;
            
            // aapt resource value: 0x7f02010b
            public const int ic_mr_button_connecting_24_dark = 2130837771;
            
            // aapt resource value: 0x7f02010c
            public const int ic_mr_button_connecting_24_light = 2130837772;
            
            // aapt resource value: 0x7f02010d
            public const int ic_mr_button_connecting_25_dark = 2130837773;
            
            // aapt resource value: 0x7f02010e
            public const int ic_mr_button_connecting_25_light = 2130837774;
            
            // aapt resource value: 0x7f02010f
            public const int ic_mr_button_connecting_26_dark = 2130837775;
            
            // aapt resource value: 0x7f020110
            public const int ic_mr_button_connecting_26_light = 2130837776;
            
            // aapt resource value: 0x7f020111
            public const int ic_mr_button_connecting_27_dark = 2130837777;
            
            // aapt resource value: 0x7f020112
            public const int ic_mr_button_connecting_27_light = 2130837778;
            
            // aapt resource value: 0x7f020113
            public const int ic_mr_button_connecting_28_dark = 2130837779;
            
            // aapt resource value: 0x7f020114
            public const int ic_mr_button_connecting_28_light = 2130837780;
            
            // aapt resource value: 0x7f020115
            public const int ic_mr_button_connecting_29_dark = 2130837781;
            
            // aapt resource value: 0x7f020116
            public const int ic_mr_button_connecting_29_light = 2130837782;
            
            // aapt resource value: 0x7f020117
            public const int ic_mr_button_connecting_30_dark = 2130837783;
            
            // aapt resource value: 0x7f020118
            public const int ic_mr_button_connecting_30_light = 2130837784;
            
            // aapt resource value: 0x7f020119
            public const int ic_mr_button_disabled_dark = 2130837785;
            
            // aapt resource value: 0x7f02011a
            public const int ic_mr_button_disabled_light = 2130837786;
            
            // aapt resource value: 0x7f02011b
            public const int ic_mr_button_disconnected_dark = 2130837787;
            
            // aapt resource value: 0x7f02011c
            public const int ic_mr_button_disconnected_light = 2130837788;
            
            // aapt resource value: 0x7f02011d
            public const int ic_mr_button_grey = 2130837789;
            
            // aapt resource value: 0x7f02011e
            public const int ic_successstatus = 2130837790;
            
            // aapt resource value: 0x7f02011f
            public const int ic_vol_type_speaker_dark = 2130837791;
            
            // aapt resource value: 0x7f020120
            public const int ic_vol_type_speaker_group_dark = 2130837792;
            
            // aapt resource value: 0x7f020121
            public const int ic_vol_type_speaker_group_light = 2130837793;
            
            // aapt resource value: 0x7f020122
            public const int ic_vol_type_speaker_light = 2130837794;
            
            // aapt resource value: 0x7f020123
            public const int ic_vol_type_tv_dark = 2130837795;
            
            // aapt resource value: 0x7f020124
            public const int ic_vol_type_tv_light = 2130837796;
            
            // aapt resource value: 0x7f020125
            public const int info = 2130837797;
            
            // aapt resource value: 0x7f020126
            public const int logoTurnWelcome = 2130837798;
            
            // aapt resource value: 0x7f020127
            public const int mr_button_connected_dark = 2130837799;
            
            // aapt resource value: 0x7f020128
            public const int mr_button_connected_light = 2130837800;
            
            // aapt resource value: 0x7f020129
            public const int mr_button_connecting_dark = 2130837801;
            
            // aapt resource value: 0x7f02012a
            public const int mr_button_connecting_light = 2130837802;
            
            // aapt resource value: 0x7f02012b
            public const int mr_button_dark = 2130837803;
            
            // aapt resource value: 0x7f02012c
            public const int mr_button_light = 2130837804;
            
            // aapt resource value: 0x7f02012d
            public const int mr_dialog_close_dark = 2130837805;
            
            // aapt resource value: 0x7f02012e
            public const int mr_dialog_close_light = 2130837806;
            
            // aapt resource value: 0x7f02012f
            public const int mr_dialog_material_background_dark = 2130837807;
            
            // aapt resource value: 0x7f020130
            public const int mr_dialog_material_background_light = 2130837808;
            
            // aapt resource value: 0x7f020131
            public const int mr_group_collapse = 2130837809;
            
            // aapt resource value: 0x7f020132
            public const int mr_group_expand = 2130837810;
            
            // aapt resource value: 0x7f020133
            public const int mr_media_pause_dark = 2130837811;
            
            // aapt resource value: 0x7f020134
            public const int mr_media_pause_light = 2130837812;
            
            // aapt resource value: 0x7f020135
            public const int mr_media_play_dark = 2130837813;
            
            // aapt resource value: 0x7f020136
            public const int mr_media_play_light = 2130837814;
            
            // aapt resource value: 0x7f020137
            public const int mr_media_stop_dark = 2130837815;
            
            // aapt resource value: 0x7f020138
            public const int mr_media_stop_light = 2130837816;
            
            // aapt resource value: 0x7f020139
            public const int mr_vol_type_audiotrack_dark = 2130837817;
            
            // aapt resource value: 0x7f02013a
            public const int mr_vol_type_audiotrack_light = 2130837818;
            
            // aapt resource value: 0x7f02013b
            public const int navigation_empty_icon = 2130837819;
            
            // aapt resource value: 0x7f02013c
            public const int notification_action_background = 2130837820;
            
            // aapt resource value: 0x7f02013d
            public const int notification_bg = 2130837821;
            
            // aapt resource value: 0x7f02013e
            public const int notification_bg_low = 2130837822;
            
            // aapt resource value: 0x7f02013f
            public const int notification_bg_low_normal = 2130837823;
            
            // aapt resource value: 0x7f020140
            public const int notification_bg_low_pressed = 2130837824;
            
            // aapt resource value: 0x7f020141
            public const int notification_bg_normal = 2130837825;
            
            // aapt resource value: 0x7f020142
            public const int notification_bg_normal_pressed = 2130837826;
            
            // aapt resource value: 0x7f020143
            public const int notification_icon_background = 2130837827;
            
            // aapt resource value: 0x7f020144
            public const int notification_tile_bg = 2130837828;
            
            // aapt resource value: 0x7f020145
            public const int notify_panel_notification_icon_bg = 2130837829;
            
            // aapt resource value: 0x7f020146
            public const int offtimer_mask = 2130837830;
            
            // aapt resource value: 0x7f020147
            public const int offtimer_thumb = 2130837831;
            
            // aapt resource value: 0x7f020148
            public const int okbtn = 2130837832;
            
            // aapt resource value: 0x7f020149
            public const int oscillate_off = 2130837833;
            
            // aapt resource value: 0x7f02014a
            public const int oscillate_on = 2130837834;
            
            // aapt resource value: 0x7f02014b
            public const int oSpeed1Off = 2130837835;
            
            // aapt resource value: 0x7f02014c
            public const int oSpeed1On = 2130837836;
            
            // aapt resource value: 0x7f02014d
            public const int oSpeed2Off = 2130837837;
            
            // aapt resource value: 0x7f02014e
            public const int oSpeed2On = 2130837838;
            
            // aapt resource value: 0x7f02014f
            public const int oSpeed3Off = 2130837839;
            
            // aapt resource value: 0x7f020150
            public const int oSpeed3On = 2130837840;
            
            // aapt resource value: 0x7f020151
            public const int pageIndicator_selected = 2130837841;
            
            // aapt resource value: 0x7f020152
            public const int pageIndicator_unselected = 2130837842;
            
            // aapt resource value: 0x7f020153
            public const int pairingDeviceFound = 2130837843;
            
            // aapt resource value: 0x7f020154
            public const int pairingNoDevice = 2130837844;
            
            // aapt resource value: 0x7f020155
            public const int roundedbg = 2130837845;
            
            // aapt resource value: 0x7f020156
            public const int roundedbgdark = 2130837846;
            
            // aapt resource value: 0x7f020157
            public const int sensorOff = 2130837847;
            
            // aapt resource value: 0x7f020158
            public const int sensorOn = 2130837848;
            
            // aapt resource value: 0x7f020159
            public const int sensorSel = 2130837849;
            
            // aapt resource value: 0x7f02015a
            public const int sensorTemp = 2130837850;
            
            // aapt resource value: 0x7f02015b
            public const int sensorTempDiff = 2130837851;
            
            // aapt resource value: 0x7f02015c
            public const int settings = 2130837852;
            
            // aapt resource value: 0x7f02015d
            public const int sliderMask = 2130837853;
            
            // aapt resource value: 0x7f02015e
            public const int speedHigh = 2130837854;
            
            // aapt resource value: 0x7f02015f
            public const int speedHigh_checked = 2130837855;
            
            // aapt resource value: 0x7f020160
            public const int speedLow = 2130837856;
            
            // aapt resource value: 0x7f020161
            public const int speedLow_checked = 2130837857;
            
            // aapt resource value: 0x7f020162
            public const int speedMed = 2130837858;
            
            // aapt resource value: 0x7f020163
            public const int speedMed_checked = 2130837859;
            
            // aapt resource value: 0x7f020164
            public const int spirale = 2130837860;
            
            // aapt resource value: 0x7f020165
            public const int spirale_on = 2130837861;
            
            // aapt resource value: 0x7f020166
            public const int splashCircles = 2130837862;
            
            // aapt resource value: 0x7f020167
            public const int splashImage = 2130837863;
            
            // aapt resource value: 0x7f020168
            public const int statusGreen = 2130837864;
            
            // aapt resource value: 0x7f020169
            public const int target = 2130837865;
            
            // aapt resource value: 0x7f02016a
            public const int target_gray = 2130837866;
            
            // aapt resource value: 0x7f02016b
            public const int tempDiffCheck = 2130837867;
            
            // aapt resource value: 0x7f02016c
            public const int timerPowerOff = 2130837868;
            
            // aapt resource value: 0x7f02016d
            public const int timerPowerOn = 2130837869;
            
            // aapt resource value: 0x7f02016e
            public const int timerThumb = 2130837870;
            
            // aapt resource value: 0x7f02016f
            public const int timerThumbLine = 2130837871;
            
            // aapt resource value: 0x7f020170
            public const int tooltip_frame_dark = 2130837872;
            
            // aapt resource value: 0x7f020171
            public const int tooltip_frame_light = 2130837873;
            
            // aapt resource value: 0x7f020172
            public const int triangle = 2130837874;
            
            // aapt resource value: 0x7f020173
            public const int triangle_gray = 2130837875;
            
            // aapt resource value: 0x7f020174
            public const int cyrivia_off = 2130837876;
            
            // aapt resource value: 0x7f020175
            public const int cyrivia_on = 2130837877;
            
            // aapt resource value: 0x7f020176
            public const int notification_template_icon_bg = 2130837878;
            
            // aapt resource value: 0x7f020177
            public const int notification_template_icon_low_bg = 2130837879;
            
            // aapt resource value: 0x7f020178
            public const int avd_hide_password_1 = 2130837880;
            
            // aapt resource value: 0x7f020179
            public const int avd_hide_password_2 = 2130837881;
            
            // aapt resource value: 0x7f02017a
            public const int avd_hide_password_3 = 2130837882;
            
            // aapt resource value: 0x7f02017b
            public const int avd_show_password_1 = 2130837883;
            
            // aapt resource value: 0x7f02017c
            public const int avd_show_password_2 = 2130837884;
            
            // aapt resource value: 0x7f02017d
            public const int avd_show_password_3 = 2130837885;
            
            // aapt resource value: 0x7f02017e
            public const int ic_close = 2130837886;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public class Id {
            
            public const int ALT = 2131361842;
            
            public const int CTRL = 2131361843;
            
            public const int FUNCTION = 2131361844;
            
            public const int META = 2131361845;
            
            public const int SHIFT = 2131361846;
            
            public const int SYM = 2131361847;
            
            public const int action0 = 2131361982;
            
            public const int action_bar = 2131361916;
            
            public const int action_bar_activity_content = 2131361793;
            
            public const int action_bar_container = 2131361915;
            
            public const int action_bar_root = 2131361911;
            
            public const int action_bar_spinner = 2131361794;
            
            public const int action_bar_subtitle = 2131361883;
            
            public const int action_bar_title = 2131361882;
            
            public const int action_container = 2131361979;
            
            public const int action_context_bar = 2131361917;
            
            public const int action_divider = 2131361986;
            
            public const int action_image = 2131361980;
            
            public const int action_menu_divider = 2131361795;
            
            public const int action_menu_presenter = 2131361796;
            
            public const int action_mode_bar = 2131361913;
            
            public const int action_mode_bar_stub = 2131361912;
            
            public const int action_mode_close_button = 2131361884;
            
            public const int action_text = 2131361981;
            
            public const int actions = 2131361995;
            
            public const int activity_chooser_view_content = 2131361885;
            
            public const int add = 2131361831;
            
            public const int alertTitle = 2131361904;
            
            public const int all = 2131361874;
            
            public const int always = 2131361848;
            
            public const int async = 2131361878;
            
            public const int auto = 2131361860;
            
            public const int beginning = 2131361839;
            
            public const int blocking = 2131361879;
            
            public const int bottom = 2131361853;
            
            public const int bottomtab_navarea = 2131361931;
            
            public const int bottomtab_tabbar = 2131361932;
            
            public const int buttonPanel = 2131361891;
            
            public const int cancel_action = 2131361983;
            
            public const int center = 2131361861;
            
            public const int center_horizontal = 2131361862;
            
            public const int center_vertical = 2131361863;
            
            public const int checkbox = 2131361907;
            
            public const int chronometer = 2131361991;
            
            public const int clip_horizontal = 2131361870;
            
            public const int clip_vertical = 2131361871;
            
            public const int collapseActionView = 2131361849;
            
            public const int container = 2131361935;
            
            public const int contentPanel = 2131361894;
            
            public const int coordinator = 2131361936;
            
            public const int custom = 2131361901;
            
            public const int customPanel = 2131361900;
            
            public const int decor_content_parent = 2131361914;
            
            public const int default_activity_button = 2131361888;
            
            public const int design_bottom_sheet = 2131361938;
            
            public const int design_menu_item_action_area = 2131361945;
            
            public const int design_menu_item_action_area_stub = 2131361944;
            
            public const int design_menu_item_text = 2131361943;
            
            public const int design_navigation_view = 2131361942;
            
            public const int disableHome = 2131361824;
            
            public const int edit_query = 2131361918;
            
            public const int end = 2131361840;
            
            public const int end_padder = 2131361997;
            
            public const int enterAlways = 2131361855;
            
            public const int enterAlwaysCollapsed = 2131361856;
            
            public const int exitUntilCollapsed = 2131361857;
            
            public const int expand_activities_button = 2131361886;
            
            public const int expanded_menu = 2131361906;
            
            public const int fill = 2131361872;
            
            public const int fill_horizontal = 2131361873;
            
            public const int fill_vertical = 2131361864;
            
            public const int @fixed = 2131361876;
            
            public const int flyoutcontent_appbar = 2131361947;
            
            public const int flyoutcontent_recycler = 2131361948;
            
            public const int forever = 2131361880;
            
            public const int ghost_view = 2131361802;
            
            public const int home = 2131361797;
            
            public const int homeAsUp = 2131361825;
            
            public const int icon = 2131361890;
            
            public const int icon_group = 2131361996;
            
            public const int ifRoom = 2131361850;
            
            public const int image = 2131361887;
            
            public const int info = 2131361992;
            
            public const int italic = 2131361881;
            
            public const int item_touch_helper_previous_elevation = 2131361792;
            
            public const int largeLabel = 2131361934;
            
            public const int left = 2131361865;
            
            public const int line1 = 2131361815;
            
            public const int line3 = 2131361816;
            
            public const int listMode = 2131361821;
            
            public const int list_item = 2131361889;
            
            public const int loadingImage = 2131361951;
            
            public const int loadingProgressBar = 2131361949;
            
            public const int loadingProgressWheel = 2131361952;
            
            public const int main_appbar = 2131361998;
            
            public const int main_scrollview = 2131362001;
            
            public const int main_tablayout = 2131362000;
            
            public const int main_toolbar = 2131361999;
            
            public const int masked = 2131362009;
            
            public const int media_actions = 2131361985;
            
            public const int message = 2131362007;
            
            public const int middle = 2131361841;
            
            public const int mini = 2131361875;
            
            public const int mr_art = 2131361965;
            
            public const int mr_chooser_list = 2131361954;
            
            public const int mr_chooser_route_desc = 2131361957;
            
            public const int mr_chooser_route_icon = 2131361955;
            
            public const int mr_chooser_route_name = 2131361956;
            
            public const int mr_chooser_title = 2131361953;
            
            public const int mr_close = 2131361962;
            
            public const int mr_control_divider = 2131361968;
            
            public const int mr_control_playback_ctrl = 2131361974;
            
            public const int mr_control_subtitle = 2131361977;
            
            public const int mr_control_title = 2131361976;
            
            public const int mr_control_title_container = 2131361975;
            
            public const int mr_custom_control = 2131361963;
            
            public const int mr_default_control = 2131361964;
            
            public const int mr_dialog_area = 2131361959;
            
            public const int mr_expandable_area = 2131361958;
            
            public const int mr_group_expand_collapse = 2131361978;
            
            public const int mr_media_main_control = 2131361966;
            
            public const int mr_name = 2131361961;
            
            public const int mr_playback_control = 2131361967;
            
            public const int mr_title_bar = 2131361960;
            
            public const int mr_volume_control = 2131361969;
            
            public const int mr_volume_group_list = 2131361970;
            
            public const int mr_volume_item_icon = 2131361972;
            
            public const int mr_volume_slider = 2131361973;
            
            public const int multiply = 2131361832;
            
            public const int navigation_header_container = 2131361941;
            
            public const int never = 2131361851;
            
            public const int none = 2131361826;
            
            public const int normal = 2131361822;
            
            public const int notification_background = 2131361994;
            
            public const int notification_main_column = 2131361988;
            
            public const int notification_main_column_container = 2131361987;
            
            public const int parallax = 2131361868;
            
            public const int parentPanel = 2131361893;
            
            public const int parent_matrix = 2131361803;
            
            public const int pin = 2131361869;
            
            public const int progress_circular = 2131361798;
            
            public const int progress_horizontal = 2131361799;
            
            public const int radio = 2131361909;
            
            public const int right = 2131361866;
            
            public const int right_icon = 2131361993;
            
            public const int right_side = 2131361989;
            
            public const int save_image_matrix = 2131361804;
            
            public const int save_non_transition_alpha = 2131361805;
            
            public const int save_scale_type = 2131361806;
            
            public const int screen = 2131361833;
            
            public const int scroll = 2131361858;
            
            public const int scrollIndicatorDown = 2131361899;
            
            public const int scrollIndicatorUp = 2131361895;
            
            public const int scrollView = 2131361896;
            
            public const int scrollable = 2131361877;
            
            public const int search_badge = 2131361920;
            
            public const int search_bar = 2131361919;
            
            public const int search_button = 2131361921;
            
            public const int search_close_btn = 2131361926;
            
            public const int search_edit_frame = 2131361922;
            
            public const int search_go_btn = 2131361928;
            
            public const int search_mag_icon = 2131361923;
            
            public const int search_plate = 2131361924;
            
            public const int search_src_text = 2131361925;
            
            public const int search_voice_btn = 2131361929;
            
            public const int select_dialog_listview = 2131361930;
            
            public const int shellcontent_appbar = 2131362002;
            
            public const int shellcontent_scrollview = 2131362004;
            
            public const int shellcontent_toolbar = 2131362003;
            
            public const int shortcut = 2131361908;
            
            public const int showCustom = 2131361827;
            
            public const int showHome = 2131361828;
            
            public const int showTitle = 2131361829;
            
            public const int sliding_tabs = 2131362005;
            
            public const int smallLabel = 2131361933;
            
            public const int snackbar_action = 2131361940;
            
            public const int snackbar_text = 2131361939;
            
            public const int snap = 2131361859;
            
            public const int spacer = 2131361892;
            
            public const int split_action_bar = 2131361800;
            
            public const int src_atop = 2131361834;
            
            public const int src_in = 2131361835;
            
            public const int src_over = 2131361836;
            
            public const int start = 2131361867;
            
            public const int status_bar_latest_event_content = 2131361984;
            
            public const int submenuarrow = 2131361910;
            
            public const int submit_area = 2131361927;
            
            public const int tabMode = 2131361823;
            
            public const int tag_transition_group = 2131361817;
            
            public const int text = 2131361818;
            
            public const int text2 = 2131361819;
            
            public const int textSpacerNoButtons = 2131361898;
            
            public const int textSpacerNoTitle = 2131361897;
            
            public const int textViewStatus = 2131361950;
            
            public const int text_input_password_toggle = 2131361946;
            
            public const int textinput_counter = 2131361812;
            
            public const int textinput_error = 2131361813;
            
            public const int time = 2131361990;
            
            public const int title = 2131361820;
            
            public const int titleDividerNoCustom = 2131361905;
            
            public const int title_template = 2131361903;
            
            public const int toolbar = 2131362006;
            
            public const int top = 2131361854;
            
            public const int topPanel = 2131361902;
            
            public const int touch_outside = 2131361937;
            
            public const int transition_current_scene = 2131361807;
            
            public const int transition_layout_save = 2131361808;
            
            public const int transition_position = 2131361809;
            
            public const int transition_scene_layoutid_cache = 2131361810;
            
            public const int transition_transform = 2131361811;
            
            public const int uniform = 2131361837;
            
            public const int up = 2131361801;
            
            public const int useLogo = 2131361830;
            
            public const int view_offset_helper = 2131361814;
            
            public const int visible = 2131362008;
            
            public const int volume_item_container = 2131361971;
            
            public const int withText = 2131361852;
            
            public const int wrap_content = 2131361838;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public class Layout {
            
            // aapt resource value: 0x7f040000
            public const int Tabbar = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int Toolbar = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int time_picker_ex = 2130968578;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public class String {
            
            // aapt resource value: 0x7f0b0000
            public const int app_name = 2131427328;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
        
        public class Style {
            
            // aapt resource value: 0x7f0c0000
            public const int MainTheme = 2131492864;
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
