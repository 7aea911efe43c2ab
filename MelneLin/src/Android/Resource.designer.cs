#pragma warning disable 1591

namespace MelneLin.Android {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public class Attribute {
			
			// aapt resource value: 0x7f030000
			public const int cardBackgroundColor = 0x7f030000;
			
			// aapt resource value: 0x7f030001
			public const int cardElevation = 0x7f030001;
			
			// aapt resource value: 0x7f030002
			public const int cardImageSrc = 0x7f030002;
			
			// aapt resource value: 0x7f030003
			public const int cardTextColor = 0x7f030003;
			
			// aapt resource value: 0x7f030004
			public const int cardTranslationSide = 0x7f030004;
			
			// aapt resource value: 0x7f030005
			public const int mask = 0x7f030005;
			
			// aapt resource value: 0x7f030006
			public const int textButtonStyle = 0x7f030006;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			// aapt resource value: 0x7f050000
			public const int Transparent = 0x7f050000;
			
			// aapt resource value: 0x7f050001
			public const int black03 = 0x7f050001;
			
			// aapt resource value: 0x7f050002
			public const int c_313131 = 0x7f050002;
			
			// aapt resource value: 0x7f050003
			public const int c_E5E5E5 = 0x7f050003;
			
			// aapt resource value: 0x7f050004
			public const int c_FFFFFF = 0x7f050004;
			
			// aapt resource value: 0x7f050005
			public const int colorPrimary = 0x7f050005;
			
			// aapt resource value: 0x7f050006
			public const int colorPrimary3 = 0x7f050006;
			
			// aapt resource value: 0x7f050007
			public const int colorPrimary5 = 0x7f050007;
			
			// aapt resource value: 0x7f050008
			public const int mtrl_textinput_outline_color = 0x7f050008;
			
			// aapt resource value: 0x7f050009
			public const int mtrl_textinput_outline_color_error = 0x7f050009;
			
			// aapt resource value: 0x7f050048
			public const int notification_color = 0x7f050048;
			
			// aapt resource value: 0x7f05000a
			public const int red00 = 0x7f05000a;
			
			// aapt resource value: 0x7f05010d
			public const int rtc_battery_text = 0x7f05010d;
			
			// aapt resource value: 0x7f05000b
			public const int select_273 = 0x7f05000b;
			
			// aapt resource value: 0x7f05000c
			public const int select_96 = 0x7f05000c;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Dimension {
			
			// aapt resource value: 0x7f060000
			public const int Dialog_TabletLargeWidth = 0x7f060000;
			
			// aapt resource value: 0x7f060001
			public const int bottom_sheet_peek_bottom_offset = 0x7f060001;
			
			// aapt resource value: 0x7f060002
			public const int bottom_sheet_peek_top_offset = 0x7f060002;
			
			// aapt resource value: 0x7f060003
			public const int container_padding_top_expanded = 0x7f060003;
			
			// aapt resource value: 0x7f0600a3
			public const int dialog_tablet_new_connection_width = 0x7f0600a3;
			
			// aapt resource value: 0x7f060004
			public const int dim_16 = 0x7f060004;
			
			// aapt resource value: 0x7f060005
			public const int dim_32 = 0x7f060005;
			
			// aapt resource value: 0x7f060006
			public const int divider_height = 0x7f060006;
			
			// aapt resource value: 0x7f060007
			public const int divider_width = 0x7f060007;
			
			// aapt resource value: 0x7f060008
			public const int floating_window_margin = 0x7f060008;
			
			// aapt resource value: 0x7f060009
			public const int grid_home_software_column_width = 0x7f060009;
			
			// aapt resource value: 0x7f06000a
			public const int home_scanner_item_content_margin_horizontal = 0x7f06000a;
			
			// aapt resource value: 0x7f06000b
			public const int home_scanner_item_height_with_spacing = 0x7f06000b;
			
			// aapt resource value: 0x7f06000c
			public const int home_software_compact_item_vertical_spacing = 0x7f06000c;
			
			// aapt resource value: 0x7f06000d
			public const int inbox_new_request_div_bottom = 0x7f06000d;
			
			// aapt resource value: 0x7f06000e
			public const int item_offset = 0x7f06000e;
			
			// aapt resource value: 0x7f06000f
			public const int margin = 0x7f06000f;
			
			// aapt resource value: 0x7f060010
			public const int medium_spacing = 0x7f060010;
			
			// aapt resource value: 0x7f060011
			public const int offset05 = 0x7f060011;
			
			// aapt resource value: 0x7f060012
			public const int one = 0x7f060012;
			
			// aapt resource value: 0x7f060013
			public const int padding_medium = 0x7f060013;
			
			// aapt resource value: 0x7f060014
			public const int popup_default_width = 0x7f060014;
			
			// aapt resource value: 0x7f060015
			public const int recyclerView_footer_padding = 0x7f060015;
			
			// aapt resource value: 0x7f060016
			public const int rtc_case_view_separator_height = 0x7f060016;
			
			// aapt resource value: 0x7f060017
			public const int scan_list_separator_height = 0x7f060017;
			
			// aapt resource value: 0x7f060018
			public const int scanners_grid_spacing = 0x7f060018;
			
			// aapt resource value: 0x7f060019
			public const int scans_list_bottom_additional_padding = 0x7f060019;
			
			// aapt resource value: 0x7f06001a
			public const int scans_list_items_offset = 0x7f06001a;
			
			// aapt resource value: 0x7f06001b
			public const int separator_height = 0x7f06001b;
			
			// aapt resource value: 0x7f06001c
			public const int separator_width = 0x7f06001c;
			
			// aapt resource value: 0x7f06001d
			public const int small_point = 0x7f06001d;
			
			// aapt resource value: 0x7f06001e
			public const int small_spacing = 0x7f06001e;
			
			// aapt resource value: 0x7f06001f
			public const int smartsdk_medium = 0x7f06001f;
			
			// aapt resource value: 0x7f060020
			public const int spacing_normal = 0x7f060020;
			
			// aapt resource value: 0x7f060021
			public const int spacing_small = 0x7f060021;
			
			// aapt resource value: 0x7f060022
			public const int ticket_comment_separator_height_last = 0x7f060022;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f070000
			public const int alrinor_scanner = 0x7f070000;
			
			// aapt resource value: 0x7f070001
			public const int default_icon = 0x7f070001;
			
			// aapt resource value: 0x7f070002
			public const int divider_account = 0x7f070002;
			
			// aapt resource value: 0x7f070003
			public const int divider_color_ui_002 = 0x7f070003;
			
			// aapt resource value: 0x7f070004
			public const int divider_left_40dp_right_16dp = 0x7f070004;
			
			// aapt resource value: 0x7f070005
			public const int divider_light_3dp = 0x7f070005;
			
			// aapt resource value: 0x7f070006
			public const int drawable_cells_separator = 0x7f070006;
			
			// aapt resource value: 0x7f070007
			public const int eva_icon = 0x7f070007;
			
			// aapt resource value: 0x7f070008
			public const int eye_icon = 0x7f070008;
			
			// aapt resource value: 0x7f070009
			public const int ic_arrow_back_white = 0x7f070009;
			
			// aapt resource value: 0x7f07000a
			public const int ic_baseline_close = 0x7f07000a;
			
			// aapt resource value: 0x7f07000b
			public const int ic_baseline_play_arrow_24 = 0x7f07000b;
			
			// aapt resource value: 0x7f07000c
			public const int ic_baseline_settings = 0x7f07000c;
			
			// aapt resource value: 0x7f07000d
			public const int ic_capture_images_off = 0x7f07000d;
			
			// aapt resource value: 0x7f07000e
			public const int ic_capture_images_on = 0x7f07000e;
			
			// aapt resource value: 0x7f07000f
			public const int ic_checkmark = 0x7f07000f;
			
			// aapt resource value: 0x7f070010
			public const int ic_double_scanning_off = 0x7f070010;
			
			// aapt resource value: 0x7f070011
			public const int ic_double_scanning_on = 0x7f070011;
			
			// aapt resource value: 0x7f070012
			public const int ic_error = 0x7f070012;
			
			// aapt resource value: 0x7f070013
			public const int ic_high_resolution = 0x7f070013;
			
			// aapt resource value: 0x7f070014
			public const int ic_lightning_scanner = 0x7f070014;
			
			// aapt resource value: 0x7f070015
			public const int ic_lightning_scanner_disabled = 0x7f070015;
			
			// aapt resource value: 0x7f070016
			public const int ic_line_arrow_base_settings = 0x7f070016;
			
			// aapt resource value: 0x7f070017
			public const int ic_line_arrow_from_base_settings = 0x7f070017;
			
			// aapt resource value: 0x7f070018
			public const int ic_low_resolution = 0x7f070018;
			
			// aapt resource value: 0x7f070019
			public const int ic_medium_resolution = 0x7f070019;
			
			// aapt resource value: 0x7f07001a
			public const int ic_mute = 0x7f07001a;
			
			// aapt resource value: 0x7f070118
			public const int ic_notification = 0x7f070118;
			
			// aapt resource value: 0x7f07001b
			public const int ic_pin = 0x7f07001b;
			
			// aapt resource value: 0x7f07001c
			public const int ic_ray_battery_charging = 0x7f07001c;
			
			// aapt resource value: 0x7f07001d
			public const int ic_ray_battery_dead = 0x7f07001d;
			
			// aapt resource value: 0x7f07001e
			public const int ic_ray_bottom_sheet_copy_password_success = 0x7f07001e;
			
			// aapt resource value: 0x7f07001f
			public const int ic_ray_memory = 0x7f07001f;
			
			// aapt resource value: 0x7f070020
			public const int ic_ray_no_memory = 0x7f070020;
			
			// aapt resource value: 0x7f070021
			public const int ic_rtc = 0x7f070021;
			
			// aapt resource value: 0x7f070022
			public const int ic_skeleton_animation = 0x7f070022;
			
			// aapt resource value: 0x7f070023
			public const int ic_visual_tracking_off = 0x7f070023;
			
			// aapt resource value: 0x7f070024
			public const int ic_visual_tracking_on = 0x7f070024;
			
			// aapt resource value: 0x7f070025
			public const int ic_volume = 0x7f070025;
			
			// aapt resource value: 0x7f070026
			public const int ic_warning = 0x7f070026;
			
			// aapt resource value: 0x7f070027
			public const int icn_menu = 0x7f070027;
			
			// aapt resource value: 0x7f070028
			public const int leo_icon = 0x7f070028;
			
			// aapt resource value: 0x7f070029
			public const int line_divider_v2 = 0x7f070029;
			
			// aapt resource value: 0x7f07002a
			public const int lunaa = 0x7f07002a;
			
			// aapt resource value: 0x7f07002b
			public const int map_cluster_item_bg = 0x7f07002b;
			
			// aapt resource value: 0x7f07002c
			public const int map_destination_single = 0x7f07002c;
			
			// aapt resource value: 0x7f07002d
			public const int map_destination_single_chosen = 0x7f07002d;
			
			// aapt resource value: 0x7f07002e
			public const int micro_2icon = 0x7f07002e;
			
			// aapt resource value: 0x7f07002f
			public const int micro_icon = 0x7f07002f;
			
			// aapt resource value: 0x7f070030
			public const int outline_insert_drive_file_24 = 0x7f070030;
			
			// aapt resource value: 0x7f070031
			public const int popup_background = 0x7f070031;
			
			// aapt resource value: 0x7f070032
			public const int ray = 0x7f070032;
			
			// aapt resource value: 0x7f070033
			public const int ray_1 = 0x7f070033;
			
			// aapt resource value: 0x7f070034
			public const int ray_no_picture = 0x7f070034;
			
			// aapt resource value: 0x7f070035
			public const int ray_options = 0x7f070035;
			
			// aapt resource value: 0x7f070036
			public const int ray_softsettings_initial = 0x7f070036;
			
			// aapt resource value: 0x7f070037
			public const int select_scanner_none_icon = 0x7f070037;
			
			// aapt resource value: 0x7f070038
			public const int sens_logo_alrinor_small = 0x7f070038;
			
			// aapt resource value: 0x7f070039
			public const int sens_logo_fallback_small = 0x7f070039;
			
			// aapt resource value: 0x7f07003a
			public const int sens_logo_mephisto2_small = 0x7f07003a;
			
			// aapt resource value: 0x7f07003b
			public const int sens_logo_mephisto_small = 0x7f07003b;
			
			// aapt resource value: 0x7f07003c
			public const int sens_logo_ray_small = 0x7f07003c;
			
			// aapt resource value: 0x7f07003d
			public const int sens_logo_ray_support_small = 0x7f07003d;
			
			// aapt resource value: 0x7f07003e
			public const int sens_logo_ray_turntable_small = 0x7f07003e;
			
			// aapt resource value: 0x7f07003f
			public const int sens_logo_spider_small = 0x7f07003f;
			
			// aapt resource value: 0x7f070040
			public const int sens_logo_spider_station_small = 0x7f070040;
			
			// aapt resource value: 0x7f070041
			public const int settings_background_landscape = 0x7f070041;
			
			// aapt resource value: 0x7f070042
			public const int shape_memory = 0x7f070042;
			
			// aapt resource value: 0x7f070043
			public const int skeleton_unactive = 0x7f070043;
			
			// aapt resource value: 0x7f070044
			public const int sl_memory = 0x7f070044;
			
			// aapt resource value: 0x7f070045
			public const int spider_icon = 0x7f070045;
			
			// aapt resource value: 0x7f070046
			public const int spot_icon = 0x7f070046;
			
			// aapt resource value: 0x7f070047
			public const int thin_divider = 0x7f070047;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Font {
			
			// aapt resource value: 0x7f080000
			public const int inter_medium = 0x7f080000;
			
			// aapt resource value: 0x7f080001
			public const int roboto_bold = 0x7f080001;
			
			// aapt resource value: 0x7f080002
			public const int semibold = 0x7f080002;
			
			static Font() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Font() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f090000
			public const int MapSearchFiltersCertificationContainer = 0x7f090000;
			
			// aapt resource value: 0x7f090001
			public const int MapSearchFiltersCertificationFlow = 0x7f090001;
			
			// aapt resource value: 0x7f090002
			public const int MapSearchFiltersConstraint = 0x7f090002;
			
			// aapt resource value: 0x7f090003
			public const int MapSearchFiltersFilterApply = 0x7f090003;
			
			// aapt resource value: 0x7f090004
			public const int MapSearchFiltersFilterCertificationListFilterHeader = 0x7f090004;
			
			// aapt resource value: 0x7f090005
			public const int MapSearchFiltersFilterCertificationListHeader = 0x7f090005;
			
			// aapt resource value: 0x7f090006
			public const int MapSearchFiltersFilterClear = 0x7f090006;
			
			// aapt resource value: 0x7f090007
			public const int MapSearchFiltersFilterCountryButton = 0x7f090007;
			
			// aapt resource value: 0x7f090008
			public const int MapSearchFiltersFilterCountryHeader = 0x7f090008;
			
			// aapt resource value: 0x7f090009
			public const int MapSearchFiltersFilterScannersFilterHeader = 0x7f090009;
			
			// aapt resource value: 0x7f09000a
			public const int MapSearchFiltersNested = 0x7f09000a;
			
			// aapt resource value: 0x7f09000b
			public const int MapSearchFiltersScannersContainer = 0x7f09000b;
			
			// aapt resource value: 0x7f09000c
			public const int MapSearchFiltersScannersFlow = 0x7f09000c;
			
			// aapt resource value: 0x7f09000d
			public const int aboutDescription = 0x7f09000d;
			
			// aapt resource value: 0x7f09000e
			public const int aboutHeader = 0x7f09000e;
			
			// aapt resource value: 0x7f09000f
			public const int about_close_button = 0x7f09000f;
			
			// aapt resource value: 0x7f090010
			public const int about_divider = 0x7f090010;
			
			// aapt resource value: 0x7f090011
			public const int about_header = 0x7f090011;
			
			// aapt resource value: 0x7f090012
			public const int about_root = 0x7f090012;
			
			// aapt resource value: 0x7f090013
			public const int about_scroll_view = 0x7f090013;
			
			// aapt resource value: 0x7f090014
			public const int about_text = 0x7f090014;
			
			// aapt resource value: 0x7f090015
			public const int action_button = 0x7f090015;
			
			// aapt resource value: 0x7f090016
			public const int add_attachment = 0x7f090016;
			
			// aapt resource value: 0x7f090017
			public const int address = 0x7f090017;
			
			// aapt resource value: 0x7f090018
			public const int advanced_settings_layout = 0x7f090018;
			
			// aapt resource value: 0x7f090019
			public const int apply = 0x7f090019;
			
			// aapt resource value: 0x7f09001a
			public const int apply_filters = 0x7f09001a;
			
			// aapt resource value: 0x7f09001b
			public const int apply_filters_fab = 0x7f09001b;
			
			// aapt resource value: 0x7f09001c
			public const int attachmentIcon = 0x7f09001c;
			
			// aapt resource value: 0x7f09001d
			public const int attachmentName = 0x7f09001d;
			
			// aapt resource value: 0x7f09001e
			public const int attachmentSize = 0x7f09001e;
			
			// aapt resource value: 0x7f09001f
			public const int attachmentStatus = 0x7f09001f;
			
			// aapt resource value: 0x7f090020
			public const int attachment_loader = 0x7f090020;
			
			// aapt resource value: 0x7f090021
			public const int attachment_name = 0x7f090021;
			
			// aapt resource value: 0x7f090022
			public const int attachment_thumb = 0x7f090022;
			
			// aapt resource value: 0x7f090023
			public const int attachments = 0x7f090023;
			
			// aapt resource value: 0x7f090024
			public const int back = 0x7f090024;
			
			// aapt resource value: 0x7f090025
			public const int backButton = 0x7f090025;
			
			// aapt resource value: 0x7f090026
			public const int base_settings_layout = 0x7f090026;
			
			// aapt resource value: 0x7f090027
			public const int bottomGradient = 0x7f090027;
			
			// aapt resource value: 0x7f090028
			public const int bottomSheet = 0x7f090028;
			
			// aapt resource value: 0x7f090029
			public const int bottomSheetAdvancedSettingsCaptureImagesGroup = 0x7f090029;
			
			// aapt resource value: 0x7f09002a
			public const int bottomSheetAdvancedSettingsDoubleScanningGroup = 0x7f09002a;
			
			// aapt resource value: 0x7f09002b
			public const int bottomSheetAdvancedSettingsLayout = 0x7f09002b;
			
			// aapt resource value: 0x7f09002c
			public const int bottomSheetAdvancedSettingsResolutionGroup = 0x7f09002c;
			
			// aapt resource value: 0x7f09002d
			public const int bottomSheetAdvancedSettingsVisualTrackingGroup = 0x7f09002d;
			
			// aapt resource value: 0x7f09002e
			public const int bottomSheetBaseSettingsLayout = 0x7f09002e;
			
			// aapt resource value: 0x7f09002f
			public const int bottomSheetCaptureImagesLabel = 0x7f09002f;
			
			// aapt resource value: 0x7f090030
			public const int bottomSheetDimmedView = 0x7f090030;
			
			// aapt resource value: 0x7f090031
			public const int bottomSheetDoubleScanningDescription = 0x7f090031;
			
			// aapt resource value: 0x7f090032
			public const int bottomSheetDoubleScanningLabel = 0x7f090032;
			
			// aapt resource value: 0x7f090033
			public const int bottomSheetResolutionLabel = 0x7f090033;
			
			// aapt resource value: 0x7f090034
			public const int bottomSheetVisualTrackingDescription = 0x7f090034;
			
			// aapt resource value: 0x7f090035
			public const int bottomSheetVisualTrackingLabel = 0x7f090035;
			
			// aapt resource value: 0x7f090036
			public const int bottom_sheet = 0x7f090036;
			
			// aapt resource value: 0x7f090037
			public const int btnChangePassword = 0x7f090037;
			
			// aapt resource value: 0x7f090038
			public const int btnFacebookLogin = 0x7f090038;
			
			// aapt resource value: 0x7f090039
			public const int btnGoogleLogin = 0x7f090039;
			
			// aapt resource value: 0x7f09003a
			public const int btnTwitterLogin = 0x7f09003a;
			
			// aapt resource value: 0x7f09003b
			public const int btn_cancel = 0x7f09003b;
			
			// aapt resource value: 0x7f09003c
			public const int btn_go_to_settings = 0x7f09003c;
			
			// aapt resource value: 0x7f09003d
			public const int btn_update = 0x7f09003d;
			
			// aapt resource value: 0x7f09003e
			public const int button = 0x7f09003e;
			
			// aapt resource value: 0x7f09003f
			public const int buttonOk = 0x7f09003f;
			
			// aapt resource value: 0x7f090040
			public const int button_certificate = 0x7f090040;
			
			// aapt resource value: 0x7f090041
			public const int button_facebook = 0x7f090041;
			
			// aapt resource value: 0x7f090042
			public const int button_google = 0x7f090042;
			
			// aapt resource value: 0x7f090043
			public const int button_info = 0x7f090043;
			
			// aapt resource value: 0x7f090044
			public const int button_myartec = 0x7f090044;
			
			// aapt resource value: 0x7f090045
			public const int button_new_scan = 0x7f090045;
			
			// aapt resource value: 0x7f090046
			public const int button_rayConnect_back = 0x7f090046;
			
			// aapt resource value: 0x7f090047
			public const int button_rayConnect_bottomSheet_copyPassword = 0x7f090047;
			
			// aapt resource value: 0x7f090048
			public const int button_rayConnect_bottomSheet_openSettings = 0x7f090048;
			
			// aapt resource value: 0x7f090049
			public const int button_rayConnect_bottomSheet_scanner_interaction = 0x7f090049;
			
			// aapt resource value: 0x7f09004a
			public const int button_rayConnect_menu = 0x7f09004a;
			
			// aapt resource value: 0x7f09004b
			public const int button_register = 0x7f09004b;
			
			// aapt resource value: 0x7f09004c
			public const int button_stop_scanning = 0x7f09004c;
			
			// aapt resource value: 0x7f09004d
			public const int button_twitter = 0x7f09004d;
			
			// aapt resource value: 0x7f09004e
			public const int buttons_container = 0x7f09004e;
			
			// aapt resource value: 0x7f09004f
			public const int buttons_layout = 0x7f09004f;
			
			// aapt resource value: 0x7f090050
			public const int buttons_motion_scene_initial = 0x7f090050;
			
			// aapt resource value: 0x7f090051
			public const int cancel = 0x7f090051;
			
			// aapt resource value: 0x7f090052
			public const int captureImagesButton = 0x7f090052;
			
			// aapt resource value: 0x7f090053
			public const int captureImagesDisabled = 0x7f090053;
			
			// aapt resource value: 0x7f090054
			public const int captureImagesEnabled = 0x7f090054;
			
			// aapt resource value: 0x7f090055
			public const int captureImagesLabel = 0x7f090055;
			
			// aapt resource value: 0x7f090056
			public const int captureImagesToggleGroup = 0x7f090056;
			
			// aapt resource value: 0x7f090057
			public const int cert_button = 0x7f090057;
			
			// aapt resource value: 0x7f090058
			public const int certificationHeader = 0x7f090058;
			
			// aapt resource value: 0x7f090059
			public const int certification_container = 0x7f090059;
			
			// aapt resource value: 0x7f09005a
			public const int certification_flow = 0x7f09005a;
			
			// aapt resource value: 0x7f09005b
			public const int certification_text = 0x7f09005b;
			
			// aapt resource value: 0x7f09005c
			public const int certifications = 0x7f09005c;
			
			// aapt resource value: 0x7f09005d
			public const int clear_filters = 0x7f09005d;
			
			// aapt resource value: 0x7f09005e
			public const int close = 0x7f09005e;
			
			// aapt resource value: 0x7f09005f
			public const int close_header_button = 0x7f09005f;
			
			// aapt resource value: 0x7f090060
			public const int close_icon = 0x7f090060;
			
			// aapt resource value: 0x7f090061
			public const int cluster_count = 0x7f090061;
			
			// aapt resource value: 0x7f090062
			public const int comment = 0x7f090062;
			
			// aapt resource value: 0x7f090063
			public const int commentAttachments = 0x7f090063;
			
			// aapt resource value: 0x7f090064
			public const int commentText = 0x7f090064;
			
			// aapt resource value: 0x7f090065
			public const int comments_list = 0x7f090065;
			
			// aapt resource value: 0x7f090066
			public const int confirmPasswordLayout = 0x7f090066;
			
			// aapt resource value: 0x7f090067
			public const int connect = 0x7f090067;
			
			// aapt resource value: 0x7f090068
			public const int connectExistingScannerTitle = 0x7f090068;
			
			// aapt resource value: 0x7f090069
			public const int connectToScannerButton = 0x7f090069;
			
			// aapt resource value: 0x7f09006a
			public const int content = 0x7f09006a;
			
			// aapt resource value: 0x7f09006b
			public const int contentContainer = 0x7f09006b;
			
			// aapt resource value: 0x7f09006c
			public const int conversation_layout = 0x7f09006c;
			
			// aapt resource value: 0x7f09006d
			public const int countries_header = 0x7f09006d;
			
			// aapt resource value: 0x7f09006e
			public const int delete_btn = 0x7f09006e;
			
			// aapt resource value: 0x7f09006f
			public const int description = 0x7f09006f;
			
			// aapt resource value: 0x7f090070
			public const int description_skeleton = 0x7f090070;
			
			// aapt resource value: 0x7f090071
			public const int design_bottom_sheet = 0x7f090071;
			
			// aapt resource value: 0x7f090072
			public const int dialogParent = 0x7f090072;
			
			// aapt resource value: 0x7f090073
			public const int dimmed = 0x7f090073;
			
			// aapt resource value: 0x7f090074
			public const int divider = 0x7f090074;
			
			// aapt resource value: 0x7f090075
			public const int doneBtn = 0x7f090075;
			
			// aapt resource value: 0x7f090076
			public const int doubleScanning = 0x7f090076;
			
			// aapt resource value: 0x7f090077
			public const int doubleScanningButton = 0x7f090077;
			
			// aapt resource value: 0x7f090078
			public const int doubleScanningDescription = 0x7f090078;
			
			// aapt resource value: 0x7f090079
			public const int doubleScanningLabel = 0x7f090079;
			
			// aapt resource value: 0x7f09007a
			public const int doubleScanningToggleGroup = 0x7f09007a;
			
			// aapt resource value: 0x7f09007b
			public const int email = 0x7f09007b;
			
			// aapt resource value: 0x7f09007c
			public const int emailHeader = 0x7f09007c;
			
			// aapt resource value: 0x7f09007d
			public const int emailLayout = 0x7f09007d;
			
			// aapt resource value: 0x7f09007e
			public const int email_layout = 0x7f09007e;
			
			// aapt resource value: 0x7f09007f
			public const int end_icon = 0x7f09007f;
			
			// aapt resource value: 0x7f090080
			public const int errorSubTitle = 0x7f090080;
			
			// aapt resource value: 0x7f090081
			public const int errorText = 0x7f090081;
			
			// aapt resource value: 0x7f090082
			public const int errorTitle = 0x7f090082;
			
			// aapt resource value: 0x7f090083
			public const int eventuallyDivider = 0x7f090083;
			
			// aapt resource value: 0x7f090084
			public const int feedback_add_attachment = 0x7f090084;
			
			// aapt resource value: 0x7f090085
			public const int feedback_attachments = 0x7f090085;
			
			// aapt resource value: 0x7f090086
			public const int feedback_comment_editor = 0x7f090086;
			
			// aapt resource value: 0x7f090087
			public const int feedback_description = 0x7f090087;
			
			// aapt resource value: 0x7f090088
			public const int feedback_header = 0x7f090088;
			
			// aapt resource value: 0x7f090089
			public const int feedback_send_message = 0x7f090089;
			
			// aapt resource value: 0x7f09008a
			public const int filters = 0x7f09008a;
			
			// aapt resource value: 0x7f09008b
			public const int filtersActive = 0x7f09008b;
			
			// aapt resource value: 0x7f09008c
			public const int fl_background_dimmed = 0x7f09008c;
			
			// aapt resource value: 0x7f09008d
			public const int floating_window = 0x7f09008d;
			
			// aapt resource value: 0x7f09008e
			public const int floating_window_divider = 0x7f09008e;
			
			// aapt resource value: 0x7f09008f
			public const int floating_window_progress = 0x7f09008f;
			
			// aapt resource value: 0x7f090090
			public const int foreground_container = 0x7f090090;
			
			// aapt resource value: 0x7f090091
			public const int forgotPasswordButton = 0x7f090091;
			
			// aapt resource value: 0x7f090092
			public const int fragment_account_logout_button = 0x7f090092;
			
			// aapt resource value: 0x7f090093
			public const int fragment_account_lower_divider = 0x7f090093;
			
			// aapt resource value: 0x7f090094
			public const int fragment_account_recycler_view = 0x7f090094;
			
			// aapt resource value: 0x7f090095
			public const int fragment_account_root = 0x7f090095;
			
			// aapt resource value: 0x7f090096
			public const int fragment_account_upper_divider = 0x7f090096;
			
			// aapt resource value: 0x7f090097
			public const int fragment_toolbar_back_button = 0x7f090097;
			
			// aapt resource value: 0x7f090098
			public const int fragment_toolbar_title = 0x7f090098;
			
			// aapt resource value: 0x7f090099
			public const int frame_layout = 0x7f090099;
			
			// aapt resource value: 0x7f09009a
			public const int header = 0x7f09009a;
			
			// aapt resource value: 0x7f09009b
			public const int headerSubtitle = 0x7f09009b;
			
			// aapt resource value: 0x7f09009c
			public const int headerText = 0x7f09009c;
			
			// aapt resource value: 0x7f09009d
			public const int headerTitle = 0x7f09009d;
			
			// aapt resource value: 0x7f09009e
			public const int header_divider_view = 0x7f09009e;
			
			// aapt resource value: 0x7f09009f
			public const int header_text = 0x7f09009f;
			
			// aapt resource value: 0x7f0900a0
			public const int highResolutionButton = 0x7f0900a0;
			
			// aapt resource value: 0x7f0900a1
			public const int holder_scanner_image = 0x7f0900a1;
			
			// aapt resource value: 0x7f0900a2
			public const int holder_scanner_serial_number = 0x7f0900a2;
			
			// aapt resource value: 0x7f0900a3
			public const int holder_scanner_title = 0x7f0900a3;
			
			// aapt resource value: 0x7f0900a4
			public const int holder_studio_info_expiration = 0x7f0900a4;
			
			// aapt resource value: 0x7f0900a5
			public const int holder_studio_info_title = 0x7f0900a5;
			
			// aapt resource value: 0x7f0900a6
			public const int holder_studio_info_version = 0x7f0900a6;
			
			// aapt resource value: 0x7f0900a7
			public const int home_swipe_refresh_layout = 0x7f0900a7;
			
			// aapt resource value: 0x7f0900a8
			public const int horizontal_density_text_label = 0x7f0900a8;
			
			// aapt resource value: 0x7f0900a9
			public const int horizontal_density_value_label = 0x7f0900a9;
			
			// aapt resource value: 0x7f0900aa
			public const int horizontal_density_value_slider = 0x7f0900aa;
			
			// aapt resource value: 0x7f0900ab
			public const int image = 0x7f0900ab;
			
			// aapt resource value: 0x7f0900ac
			public const int imageView = 0x7f0900ac;
			
			// aapt resource value: 0x7f0900ad
			public const int imageView_rayConnect_bottomSheet_stats_battery_icon = 0x7f0900ad;
			
			// aapt resource value: 0x7f0900ae
			public const int imageView_rayConnect_bottomSheet_stats_memory_icon = 0x7f0900ae;
			
			// aapt resource value: 0x7f0900af
			public const int imageView_skeleton_rayLearningCenter_image = 0x7f0900af;
			
			// aapt resource value: 0x7f0900b0
			public const int img_refresh_icon = 0x7f0900b0;
			
			// aapt resource value: 0x7f0900b1
			public const int img_state_icon = 0x7f0900b1;
			
			// aapt resource value: 0x7f0900b2
			public const int info = 0x7f0900b2;
			
			// aapt resource value: 0x7f0900b3
			public const int infoView = 0x7f0900b3;
			
			// aapt resource value: 0x7f0900b4
			public const int infoWindow = 0x7f0900b4;
			
			// aapt resource value: 0x7f0900b5
			public const int info_block = 0x7f0900b5;
			
			// aapt resource value: 0x7f0900b6
			public const int info_collection = 0x7f0900b6;
			
			// aapt resource value: 0x7f0900b7
			public const int input_comment = 0x7f0900b7;
			
			// aapt resource value: 0x7f0900b8
			public const int input_layout = 0x7f0900b8;
			
			// aapt resource value: 0x7f0900b9
			public const int installationsListView = 0x7f0900b9;
			
			// aapt resource value: 0x7f0900ba
			public const int itemName = 0x7f0900ba;
			
			// aapt resource value: 0x7f0900bb
			public const int iv_battery_high_side = 0x7f0900bb;
			
			// aapt resource value: 0x7f0900bc
			public const int iv_battery_low_side = 0x7f0900bc;
			
			// aapt resource value: 0x7f0900bd
			public const int iv_battery_memory = 0x7f0900bd;
			
			// aapt resource value: 0x7f0900be
			public const int iv_rtc_connect_background = 0x7f0900be;
			
			// aapt resource value: 0x7f0900bf
			public const int label = 0x7f0900bf;
			
			// aapt resource value: 0x7f0900c0
			public const int landingButton = 0x7f0900c0;
			
			// aapt resource value: 0x7f0900c1
			public const int lay_initial_state = 0x7f0900c1;
			
			// aapt resource value: 0x7f0900c2
			public const int layer_rayConnect_bottomSheet_layer = 0x7f0900c2;
			
			// aapt resource value: 0x7f0900c3
			public const int layout_rayConnect = 0x7f0900c3;
			
			// aapt resource value: 0x7f0900c4
			public const int layout_rayConnect_bottomSheet = 0x7f0900c4;
			
			// aapt resource value: 0x7f0900c5
			public const int layout_rayConnect_bottomSheet_stats = 0x7f0900c5;
			
			// aapt resource value: 0x7f0900c6
			public const int layout_rayConnect_bottomSheet_wifiInfo = 0x7f0900c6;
			
			// aapt resource value: 0x7f0900c7
			public const int layout_rayConnect_no_memory_card = 0x7f0900c7;
			
			// aapt resource value: 0x7f0900c8
			public const int layout_ticket_addAttachment = 0x7f0900c8;
			
			// aapt resource value: 0x7f0900c9
			public const int layout_ticket_commentEdit = 0x7f0900c9;
			
			// aapt resource value: 0x7f0900ca
			public const int layout_ticket_commentEditContainer = 0x7f0900ca;
			
			// aapt resource value: 0x7f0900cb
			public const int layout_ticket_comments = 0x7f0900cb;
			
			// aapt resource value: 0x7f0900cc
			public const int layout_ticket_newInfo = 0x7f0900cc;
			
			// aapt resource value: 0x7f0900cd
			public const int layout_ticket_root = 0x7f0900cd;
			
			// aapt resource value: 0x7f0900ce
			public const int layout_ticket_sendMessage = 0x7f0900ce;
			
			// aapt resource value: 0x7f0900cf
			public const int layout_ticket_snackbar = 0x7f0900cf;
			
			// aapt resource value: 0x7f0900d0
			public const int layout_ticket_toolbar = 0x7f0900d0;
			
			// aapt resource value: 0x7f0900d1
			public const int loader = 0x7f0900d1;
			
			// aapt resource value: 0x7f0900d2
			public const int logInHeaderTextView = 0x7f0900d2;
			
			// aapt resource value: 0x7f0900d3
			public const int loginButton = 0x7f0900d3;
			
			// aapt resource value: 0x7f0900d4
			public const int logoutButton = 0x7f0900d4;
			
			// aapt resource value: 0x7f0900d5
			public const int lottie_scanning = 0x7f0900d5;
			
			// aapt resource value: 0x7f0900d6
			public const int lowResolutionButton = 0x7f0900d6;
			
			// aapt resource value: 0x7f0900d7
			public const int lytDialog = 0x7f0900d7;
			
			// aapt resource value: 0x7f0900d8
			public const int mainBottomSheet = 0x7f0900d8;
			
			// aapt resource value: 0x7f0900d9
			public const int mainBottomSheetDescription = 0x7f0900d9;
			
			// aapt resource value: 0x7f0900da
			public const int mainBottomSheetHeader = 0x7f0900da;
			
			// aapt resource value: 0x7f0900db
			public const int mainPanel = 0x7f0900db;
			
			// aapt resource value: 0x7f0900dc
			public const int main_content_layout = 0x7f0900dc;
			
			// aapt resource value: 0x7f0900dd
			public const int main_layout = 0x7f0900dd;
			
			// aapt resource value: 0x7f0900de
			public const int map = 0x7f0900de;
			
			// aapt resource value: 0x7f0900df
			public const int map_fragment = 0x7f0900df;
			
			// aapt resource value: 0x7f0900e0
			public const int mediumResolutionButton = 0x7f0900e0;
			
			// aapt resource value: 0x7f0900e1
			public const int menu_project_settings = 0x7f0900e1;
			
			// aapt resource value: 0x7f0900e2
			public const int menu_scan_settings = 0x7f0900e2;
			
			// aapt resource value: 0x7f0900e3
			public const int message = 0x7f0900e3;
			
			// aapt resource value: 0x7f0900e4
			public const int moreSettingsButton = 0x7f0900e4;
			
			// aapt resource value: 0x7f0900e5
			public const int muteButton = 0x7f0900e5;
			
			// aapt resource value: 0x7f0900e6
			public const int myBrinotroLoginButton = 0x7f0900e6;
			
			// aapt resource value: 0x7f0900e7
			public const int name = 0x7f0900e7;
			
			// aapt resource value: 0x7f0900e8
			public const int nameEditor = 0x7f0900e8;
			
			// aapt resource value: 0x7f0900e9
			public const int nameHeader = 0x7f0900e9;
			
			// aapt resource value: 0x7f0900ea
			public const int nested_scroll = 0x7f0900ea;
			
			// aapt resource value: 0x7f0900eb
			public const int newPasswordLayout = 0x7f0900eb;
			
			// aapt resource value: 0x7f0900ec
			public const int newRequestButton = 0x7f0900ec;
			
			// aapt resource value: 0x7f0900ed
			public const int newScanLabel = 0x7f0900ed;
			
			// aapt resource value: 0x7f0900ee
			public const int new_project_bottom_sheet = 0x7f0900ee;
			
			// aapt resource value: 0x7f0900ef
			public const int new_project_button = 0x7f0900ef;
			
			// aapt resource value: 0x7f0900f0
			public const int new_request = 0x7f0900f0;
			
			// aapt resource value: 0x7f0900f1
			public const int new_scanner_separator = 0x7f0900f1;
			
			// aapt resource value: 0x7f0900f2
			public const int news_item_details = 0x7f0900f2;
			
			// aapt resource value: 0x7f0900f3
			public const int news_item_remove = 0x7f0900f3;
			
			// aapt resource value: 0x7f0900f4
			public const int news_item_title = 0x7f0900f4;
			
			// aapt resource value: 0x7f0900f5
			public const int noScans = 0x7f0900f5;
			
			// aapt resource value: 0x7f0900f6
			public const int noScansLabel = 0x7f0900f6;
			
			// aapt resource value: 0x7f0900f7
			public const int no_conversations = 0x7f0900f7;
			
			// aapt resource value: 0x7f0900f8
			public const int no_projects_label = 0x7f0900f8;
			
			// aapt resource value: 0x7f0900f9
			public const int no_projects_layout = 0x7f0900f9;
			
			// aapt resource value: 0x7f0900fa
			public const int no_scanners_title = 0x7f0900fa;
			
			// aapt resource value: 0x7f0900fb
			public const int no_scanners_view = 0x7f0900fb;
			
			// aapt resource value: 0x7f0900fc
			public const int office = 0x7f0900fc;
			
			// aapt resource value: 0x7f0900fd
			public const int officeAboutDescription = 0x7f0900fd;
			
			// aapt resource value: 0x7f0900fe
			public const int officeAboutHeader = 0x7f0900fe;
			
			// aapt resource value: 0x7f0900ff
			public const int officeAddress = 0x7f0900ff;
			
			// aapt resource value: 0x7f090100
			public const int officeCertificationHeader = 0x7f090100;
			
			// aapt resource value: 0x7f090101
			public const int officeCertifications = 0x7f090101;
			
			// aapt resource value: 0x7f090102
			public const int officeClose = 0x7f090102;
			
			// aapt resource value: 0x7f090103
			public const int officeEmail = 0x7f090103;
			
			// aapt resource value: 0x7f090104
			public const int officeName = 0x7f090104;
			
			// aapt resource value: 0x7f090105
			public const int officePhone = 0x7f090105;
			
			// aapt resource value: 0x7f090106
			public const int officeScanners = 0x7f090106;
			
			// aapt resource value: 0x7f090107
			public const int officeScannersHeader = 0x7f090107;
			
			// aapt resource value: 0x7f090108
			public const int openMyBrinotroButton = 0x7f090108;
			
			// aapt resource value: 0x7f090109
			public const int optionDisable = 0x7f090109;
			
			// aapt resource value: 0x7f09010a
			public const int optionDoubleScanningOff = 0x7f09010a;
			
			// aapt resource value: 0x7f09010b
			public const int optionDoubleScanningOn = 0x7f09010b;
			
			// aapt resource value: 0x7f09010c
			public const int optionEnable = 0x7f09010c;
			
			// aapt resource value: 0x7f09010d
			public const int optionVisualTrackingOff = 0x7f09010d;
			
			// aapt resource value: 0x7f09010e
			public const int optionVisualTrackingOn = 0x7f09010e;
			
			// aapt resource value: 0x7f09010f
			public const int orText = 0x7f09010f;
			
			// aapt resource value: 0x7f090110
			public const int parent = 0x7f090110;
			
			// aapt resource value: 0x7f090111
			public const int password = 0x7f090111;
			
			// aapt resource value: 0x7f090112
			public const int passwordLayout = 0x7f090112;
			
			// aapt resource value: 0x7f090113
			public const int phone = 0x7f090113;
			
			// aapt resource value: 0x7f090114
			public const int phoneContainer = 0x7f090114;
			
			// aapt resource value: 0x7f090115
			public const int phoneHeader = 0x7f090115;
			
			// aapt resource value: 0x7f090116
			public const int ppd_text_label = 0x7f090116;
			
			// aapt resource value: 0x7f090117
			public const int ppd_value_label = 0x7f090117;
			
			// aapt resource value: 0x7f090118
			public const int ppd_value_slider = 0x7f090118;
			
			// aapt resource value: 0x7f090119
			public const int preview_button = 0x7f090119;
			
			// aapt resource value: 0x7f09011a
			public const int preview_guideline_bottom = 0x7f09011a;
			
			// aapt resource value: 0x7f09011b
			public const int preview_guideline_horizontal = 0x7f09011b;
			
			// aapt resource value: 0x7f09011c
			public const int preview_hint_frame = 0x7f09011c;
			
			// aapt resource value: 0x7f09011d
			public const int preview_hint_text = 0x7f09011d;
			
			// aapt resource value: 0x7f09011e
			public const int preview_image = 0x7f09011e;
			
			// aapt resource value: 0x7f09011f
			public const int preview_motion_layout = 0x7f09011f;
			
			// aapt resource value: 0x7f090120
			public const int preview_motion_scene_initial = 0x7f090120;
			
			// aapt resource value: 0x7f090121
			public const int preview_result_detail = 0x7f090121;
			
			// aapt resource value: 0x7f090122
			public const int preview_result_detail_skeleton = 0x7f090122;
			
			// aapt resource value: 0x7f090123
			public const int preview_result_image = 0x7f090123;
			
			// aapt resource value: 0x7f090124
			public const int preview_result_image_skeleton = 0x7f090124;
			
			// aapt resource value: 0x7f090125
			public const int preview_result_title = 0x7f090125;
			
			// aapt resource value: 0x7f090126
			public const int preview_result_title_skeleton = 0x7f090126;
			
			// aapt resource value: 0x7f090127
			public const int preview_select_area_button = 0x7f090127;
			
			// aapt resource value: 0x7f090128
			public const int progind_state = 0x7f090128;
			
			// aapt resource value: 0x7f090129
			public const int progressIndicator = 0x7f090129;
			
			// aapt resource value: 0x7f09012a
			public const int progress_bar_preparing = 0x7f09012a;
			
			// aapt resource value: 0x7f09012b
			public const int progress_bottom_sheet = 0x7f09012b;
			
			// aapt resource value: 0x7f09012c
			public const int progress_view = 0x7f09012c;
			
			// aapt resource value: 0x7f09012d
			public const int projects_list = 0x7f09012d;
			
			// aapt resource value: 0x7f09012e
			public const int pull_to_refresh_layout = 0x7f09012e;
			
			// aapt resource value: 0x7f09012f
			public const int recent_exchanges_item_image = 0x7f09012f;
			
			// aapt resource value: 0x7f090130
			public const int recent_exchanges_item_serial_number = 0x7f090130;
			
			// aapt resource value: 0x7f090131
			public const int recent_exchanges_item_type = 0x7f090131;
			
			// aapt resource value: 0x7f090132
			public const int recent_scanner_separator = 0x7f090132;
			
			// aapt resource value: 0x7f090133
			public const int recyclerView = 0x7f090133;
			
			// aapt resource value: 0x7f090134
			public const int recyclerView_rayConnect_bottomSheet_bottomContent = 0x7f090134;
			
			// aapt resource value: 0x7f090135
			public const int recyclerView_rayConnect_bottomSheet_learningCenter = 0x7f090135;
			
			// aapt resource value: 0x7f090136
			public const int recycler_view = 0x7f090136;
			
			// aapt resource value: 0x7f090137
			public const int refreshLayout = 0x7f090137;
			
			// aapt resource value: 0x7f090138
			public const int rename = 0x7f090138;
			
			// aapt resource value: 0x7f090139
			public const int rename_view_container = 0x7f090139;
			
			// aapt resource value: 0x7f09013a
			public const int render_scene = 0x7f09013a;
			
			// aapt resource value: 0x7f09013b
			public const int report_button = 0x7f09013b;
			
			// aapt resource value: 0x7f09013c
			public const int resellersContainer = 0x7f09013c;
			
			// aapt resource value: 0x7f09013d
			public const int resellersGoogleMap = 0x7f09013d;
			
			// aapt resource value: 0x7f09013e
			public const int resellersHeader = 0x7f09013e;
			
			// aapt resource value: 0x7f09013f
			public const int resellersRecyclerView = 0x7f09013f;
			
			// aapt resource value: 0x7f090140
			public const int resellers_country_item_icon = 0x7f090140;
			
			// aapt resource value: 0x7f090141
			public const int resellers_country_item_text = 0x7f090141;
			
			// aapt resource value: 0x7f090142
			public const int resellers_detail_certifications_item_card = 0x7f090142;
			
			// aapt resource value: 0x7f090143
			public const int resellers_detail_certifications_item_text = 0x7f090143;
			
			// aapt resource value: 0x7f090144
			public const int resellers_detail_scanners_item_text = 0x7f090144;
			
			// aapt resource value: 0x7f090145
			public const int resolutionButton = 0x7f090145;
			
			// aapt resource value: 0x7f090146
			public const int resolutionHighButton = 0x7f090146;
			
			// aapt resource value: 0x7f090147
			public const int resolutionLabel = 0x7f090147;
			
			// aapt resource value: 0x7f090148
			public const int resolutionLowButton = 0x7f090148;
			
			// aapt resource value: 0x7f090149
			public const int resolutionMediumButton = 0x7f090149;
			
			// aapt resource value: 0x7f09014a
			public const int resolutionToggleGroup = 0x7f09014a;
			
			// aapt resource value: 0x7f09014b
			public const int rtc_connect_auto = 0x7f09014b;
			
			// aapt resource value: 0x7f09014c
			public const int rtc_connect_back_btn = 0x7f09014c;
			
			// aapt resource value: 0x7f09014d
			public const int rtc_connect_manual = 0x7f09014d;
			
			// aapt resource value: 0x7f09014e
			public const int rtc_info_battery_icon = 0x7f09014e;
			
			// aapt resource value: 0x7f09014f
			public const int rtc_info_battery_second_icon = 0x7f09014f;
			
			// aapt resource value: 0x7f090150
			public const int rtc_info_view = 0x7f090150;
			
			// aapt resource value: 0x7f090151
			public const int rtc_visscanselect_all_checkBox = 0x7f090151;
			
			// aapt resource value: 0x7f090152
			public const int rtc_visscanselect_all_textView = 0x7f090152;
			
			// aapt resource value: 0x7f090153
			public const int rvInfoCollection = 0x7f090153;
			
			// aapt resource value: 0x7f090154
			public const int rvRecentlyConnected = 0x7f090154;
			
			// aapt resource value: 0x7f090155
			public const int rv_new_connection = 0x7f090155;
			
			// aapt resource value: 0x7f090156
			public const int scan = 0x7f090156;
			
			// aapt resource value: 0x7f090157
			public const int scanBusyProgress = 0x7f090157;
			
			// aapt resource value: 0x7f090158
			public const int scanButton = 0x7f090158;
			
			// aapt resource value: 0x7f090159
			public const int scanNameLabel = 0x7f090159;
			
			// aapt resource value: 0x7f09015a
			public const int scanNameLayout = 0x7f09015a;
			
			// aapt resource value: 0x7f09015b
			public const int scanNameTextField = 0x7f09015b;
			
			// aapt resource value: 0x7f09015c
			public const int scanNameTitle = 0x7f09015c;
			
			// aapt resource value: 0x7f09015d
			public const int scanProgressBar = 0x7f09015d;
			
			// aapt resource value: 0x7f09015e
			public const int scanSwipeMenu = 0x7f09015e;
			
			// aapt resource value: 0x7f09015f
			public const int scan_back_button = 0x7f09015f;
			
			// aapt resource value: 0x7f090160
			public const int scan_battery_icon = 0x7f090160;
			
			// aapt resource value: 0x7f090161
			public const int scan_battery_label = 0x7f090161;
			
			// aapt resource value: 0x7f090162
			public const int scan_button = 0x7f090162;
			
			// aapt resource value: 0x7f090163
			public const int scan_memory_label = 0x7f090163;
			
			// aapt resource value: 0x7f090164
			public const int scan_parent = 0x7f090164;
			
			// aapt resource value: 0x7f090165
			public const int scan_process_bottom_sheet = 0x7f090165;
			
			// aapt resource value: 0x7f090166
			public const int scan_process_button = 0x7f090166;
			
			// aapt resource value: 0x7f090167
			public const int scan_process_header = 0x7f090167;
			
			// aapt resource value: 0x7f090168
			public const int scan_process_progress = 0x7f090168;
			
			// aapt resource value: 0x7f090169
			public const int scan_process_timer = 0x7f090169;
			
			// aapt resource value: 0x7f09016a
			public const int scan_settings_layout = 0x7f09016a;
			
			// aapt resource value: 0x7f09016b
			public const int scan_snackbar = 0x7f09016b;
			
			// aapt resource value: 0x7f09016c
			public const int scan_suffix_text = 0x7f09016c;
			
			// aapt resource value: 0x7f09016d
			public const int scan_suffix_text_layout = 0x7f09016d;
			
			// aapt resource value: 0x7f09016e
			public const int scanner_busy_bottom_sheet_header = 0x7f09016e;
			
			// aapt resource value: 0x7f09016f
			public const int scanner_busy_connect = 0x7f09016f;
			
			// aapt resource value: 0x7f090170
			public const int scanner_busy_message = 0x7f090170;
			
			// aapt resource value: 0x7f090171
			public const int scanner_busy_wait = 0x7f090171;
			
			// aapt resource value: 0x7f090172
			public const int scanner_image = 0x7f090172;
			
			// aapt resource value: 0x7f090173
			public const int scanner_interaction_button = 0x7f090173;
			
			// aapt resource value: 0x7f090174
			public const int scanner_name = 0x7f090174;
			
			// aapt resource value: 0x7f090175
			public const int scanner_text = 0x7f090175;
			
			// aapt resource value: 0x7f090176
			public const int scanners = 0x7f090176;
			
			// aapt resource value: 0x7f090177
			public const int scannersHeader = 0x7f090177;
			
			// aapt resource value: 0x7f090178
			public const int scanners_collection = 0x7f090178;
			
			// aapt resource value: 0x7f090179
			public const int scanners_container = 0x7f090179;
			
			// aapt resource value: 0x7f09017a
			public const int scanners_flow = 0x7f09017a;
			
			// aapt resource value: 0x7f09017b
			public const int scanners_grid_item_image = 0x7f09017b;
			
			// aapt resource value: 0x7f09017c
			public const int scanners_grid_item_name = 0x7f09017c;
			
			// aapt resource value: 0x7f09017d
			public const int scanners_grid_item_serialnumber = 0x7f09017d;
			
			// aapt resource value: 0x7f09017e
			public const int scanners_header = 0x7f09017e;
			
			// aapt resource value: 0x7f09017f
			public const int scansBottomSheet = 0x7f09017f;
			
			// aapt resource value: 0x7f090180
			public const int scansFloatingWindow = 0x7f090180;
			
			// aapt resource value: 0x7f090181
			public const int scansList = 0x7f090181;
			
			// aapt resource value: 0x7f090182
			public const int scansList_refresh = 0x7f090182;
			
			// aapt resource value: 0x7f090183
			public const int scansRecyclerView = 0x7f090183;
			
			// aapt resource value: 0x7f090184
			public const int scene = 0x7f090184;
			
			// aapt resource value: 0x7f090185
			public const int sceneModeButton = 0x7f090185;
			
			// aapt resource value: 0x7f090186
			public const int scrim_view = 0x7f090186;
			
			// aapt resource value: 0x7f090187
			public const int scroll = 0x7f090187;
			
			// aapt resource value: 0x7f090188
			public const int scrollView = 0x7f090188;
			
			// aapt resource value: 0x7f090189
			public const int searchTextInput = 0x7f090189;
			
			// aapt resource value: 0x7f09018a
			public const int select_conversation = 0x7f09018a;
			
			// aapt resource value: 0x7f09018b
			public const int sendButton = 0x7f09018b;
			
			// aapt resource value: 0x7f09018c
			public const int send_instructions = 0x7f09018c;
			
			// aapt resource value: 0x7f09018d
			public const int send_message = 0x7f09018d;
			
			// aapt resource value: 0x7f09018e
			public const int sensitivity_text_label = 0x7f09018e;
			
			// aapt resource value: 0x7f09018f
			public const int sensitivity_value_label = 0x7f09018f;
			
			// aapt resource value: 0x7f090190
			public const int sensitivity_value_slider = 0x7f090190;
			
			// aapt resource value: 0x7f090191
			public const int serial_number = 0x7f090191;
			
			// aapt resource value: 0x7f090192
			public const int settings_bottom_sheet = 0x7f090192;
			
			// aapt resource value: 0x7f090193
			public const int settings_bottom_sheet_dimmed = 0x7f090193;
			
			// aapt resource value: 0x7f090194
			public const int settings_header_label = 0x7f090194;
			
			// aapt resource value: 0x7f090195
			public const int settings_more_button = 0x7f090195;
			
			// aapt resource value: 0x7f090196
			public const int singleScanning = 0x7f090196;
			
			// aapt resource value: 0x7f090197
			public const int snackbar = 0x7f090197;
			
			// aapt resource value: 0x7f090198
			public const int socialAuthContainer = 0x7f090198;
			
			// aapt resource value: 0x7f090199
			public const int social_auth_error_cancel_button = 0x7f090199;
			
			// aapt resource value: 0x7f09019a
			public const int social_auth_error_header = 0x7f09019a;
			
			// aapt resource value: 0x7f09019b
			public const int social_auth_error_register_button = 0x7f09019b;
			
			// aapt resource value: 0x7f09019c
			public const int social_auth_error_subheader = 0x7f09019c;
			
			// aapt resource value: 0x7f09019d
			public const int software_header = 0x7f09019d;
			
			// aapt resource value: 0x7f09019e
			public const int software_list = 0x7f09019e;
			
			// aapt resource value: 0x7f09019f
			public const int software_support_flow = 0x7f09019f;
			
			// aapt resource value: 0x7f0901a0
			public const int sounds_switch = 0x7f0901a0;
			
			// aapt resource value: 0x7f0901a1
			public const int studioSubtitle = 0x7f0901a1;
			
			// aapt resource value: 0x7f0901a2
			public const int support_help = 0x7f0901a2;
			
			// aapt resource value: 0x7f0901a3
			public const int support_help_badge = 0x7f0901a3;
			
			// aapt resource value: 0x7f0901a4
			public const int support_help_title = 0x7f0901a4;
			
			// aapt resource value: 0x7f0901a5
			public const int support_idea = 0x7f0901a5;
			
			// aapt resource value: 0x7f0901a6
			public const int support_idea_title = 0x7f0901a6;
			
			// aapt resource value: 0x7f0901a7
			public const int support_no_conversations_title = 0x7f0901a7;
			
			// aapt resource value: 0x7f0901a8
			public const int support_select_conversation_title = 0x7f0901a8;
			
			// aapt resource value: 0x7f0901a9
			public const int tbg_connect_modes = 0x7f0901a9;
			
			// aapt resource value: 0x7f0901aa
			public const int textView_rayConnect_bottomSheet_learningCenter_counter = 0x7f0901aa;
			
			// aapt resource value: 0x7f0901ab
			public const int textView_rayConnect_bottomSheet_learningCenter_title = 0x7f0901ab;
			
			// aapt resource value: 0x7f0901ac
			public const int textView_rayConnect_bottomSheet_serial = 0x7f0901ac;
			
			// aapt resource value: 0x7f0901ad
			public const int textView_rayConnect_bottomSheet_stats_battery_label = 0x7f0901ad;
			
			// aapt resource value: 0x7f0901ae
			public const int textView_rayConnect_bottomSheet_stats_memory_label = 0x7f0901ae;
			
			// aapt resource value: 0x7f0901af
			public const int textView_rayConnect_bottomSheet_wifiInfo_header = 0x7f0901af;
			
			// aapt resource value: 0x7f0901b0
			public const int textView_rayConnect_bottomSheet_wifiInfo_step1 = 0x7f0901b0;
			
			// aapt resource value: 0x7f0901b1
			public const int textView_rayConnect_bottomSheet_wifiInfo_step2 = 0x7f0901b1;
			
			// aapt resource value: 0x7f0901b2
			public const int textView_rayConnect_bottomSheet_wifiInfo_step3 = 0x7f0901b2;
			
			// aapt resource value: 0x7f0901b3
			public const int textView_rayConnect_noMemory = 0x7f0901b3;
			
			// aapt resource value: 0x7f0901b4
			public const int textView_skeleton_rayLearningCenter_title = 0x7f0901b4;
			
			// aapt resource value: 0x7f0901b5
			public const int text_input_start_icon = 0x7f0901b5;
			
			// aapt resource value: 0x7f0901b6
			public const int text_view_estimation = 0x7f0901b6;
			
			// aapt resource value: 0x7f0901b7
			public const int text_view_scan_header = 0x7f0901b7;
			
			// aapt resource value: 0x7f0901b8
			public const int text_with_or = 0x7f0901b8;
			
			// aapt resource value: 0x7f0901b9
			public const int texture_switch = 0x7f0901b9;
			
			// aapt resource value: 0x7f0901ba
			public const int ticket_badge = 0x7f0901ba;
			
			// aapt resource value: 0x7f0901bb
			public const int ticket_date_and_number = 0x7f0901bb;
			
			// aapt resource value: 0x7f0901bc
			public const int ticket_subject = 0x7f0901bc;
			
			// aapt resource value: 0x7f0901bd
			public const int ticketsList = 0x7f0901bd;
			
			// aapt resource value: 0x7f0901be
			public const int ticketsListRefresher = 0x7f0901be;
			
			// aapt resource value: 0x7f0901bf
			public const int tickets_list = 0x7f0901bf;
			
			// aapt resource value: 0x7f0901c0
			public const int tilt_switch = 0x7f0901c0;
			
			// aapt resource value: 0x7f0901c1
			public const int time_zones_list = 0x7f0901c1;
			
			// aapt resource value: 0x7f0901c2
			public const int title = 0x7f0901c2;
			
			// aapt resource value: 0x7f0901c3
			public const int title_skeleton = 0x7f0901c3;
			
			// aapt resource value: 0x7f0901c4
			public const int toastCertCardView = 0x7f0901c4;
			
			// aapt resource value: 0x7f0901c5
			public const int toastCertCardViewText = 0x7f0901c5;
			
			// aapt resource value: 0x7f0901c6
			public const int toastCertification = 0x7f0901c6;
			
			// aapt resource value: 0x7f0901c7
			public const int toastDescription = 0x7f0901c7;
			
			// aapt resource value: 0x7f0901c8
			public const int toast_container = 0x7f0901c8;
			
			// aapt resource value: 0x7f0901c9
			public const int toast_image = 0x7f0901c9;
			
			// aapt resource value: 0x7f0901ca
			public const int toast_label = 0x7f0901ca;
			
			// aapt resource value: 0x7f0901cb
			public const int toolbar = 0x7f0901cb;
			
			// aapt resource value: 0x7f0901cc
			public const int topDivider = 0x7f0901cc;
			
			// aapt resource value: 0x7f0901cd
			public const int tvConfirmPassword = 0x7f0901cd;
			
			// aapt resource value: 0x7f0901ce
			public const int tvNewPassword = 0x7f0901ce;
			
			// aapt resource value: 0x7f0901cf
			public const int tvRecentlyConnectedLabel = 0x7f0901cf;
			
			// aapt resource value: 0x7f0901d0
			public const int tv_auto_wifi_info_description = 0x7f0901d0;
			
			// aapt resource value: 0x7f0901d1
			public const int tv_battery_high_side = 0x7f0901d1;
			
			// aapt resource value: 0x7f0901d2
			public const int tv_battery_low_side = 0x7f0901d2;
			
			// aapt resource value: 0x7f0901d3
			public const int tv_battery_memory = 0x7f0901d3;
			
			// aapt resource value: 0x7f0901d4
			public const int tv_bottom_sheet_serial_number_label = 0x7f0901d4;
			
			// aapt resource value: 0x7f0901d5
			public const int tv_bottom_sheet_serial_number_title = 0x7f0901d5;
			
			// aapt resource value: 0x7f0901d6
			public const int tv_info_battery = 0x7f0901d6;
			
			// aapt resource value: 0x7f0901d7
			public const int tv_info_battery_second = 0x7f0901d7;
			
			// aapt resource value: 0x7f0901d8
			public const int tv_info_memory = 0x7f0901d8;
			
			// aapt resource value: 0x7f0901d9
			public const int tv_manual_wifi_info_step_1 = 0x7f0901d9;
			
			// aapt resource value: 0x7f0901da
			public const int tv_manual_wifi_info_step_2 = 0x7f0901da;
			
			// aapt resource value: 0x7f0901db
			public const int tv_simple_title = 0x7f0901db;
			
			// aapt resource value: 0x7f0901dc
			public const int tv_simple_value = 0x7f0901dc;
			
			// aapt resource value: 0x7f0901dd
			public const int tv_small_offset_serial_number = 0x7f0901dd;
			
			// aapt resource value: 0x7f0901de
			public const int tv_state_header = 0x7f0901de;
			
			// aapt resource value: 0x7f0901df
			public const int tv_state_message = 0x7f0901df;
			
			// aapt resource value: 0x7f0901e0
			public const int tz_offset = 0x7f0901e0;
			
			// aapt resource value: 0x7f0901e1
			public const int tz_title = 0x7f0901e1;
			
			// aapt resource value: 0x7f0901e2
			public const int vertical_density_text_label = 0x7f0901e2;
			
			// aapt resource value: 0x7f0901e3
			public const int vertical_density_value_label = 0x7f0901e3;
			
			// aapt resource value: 0x7f0901e4
			public const int vertical_density_value_slider = 0x7f0901e4;
			
			// aapt resource value: 0x7f0901e5
			public const int video = 0x7f0901e5;
			
			// aapt resource value: 0x7f0901e6
			public const int view_auto_wifi_info = 0x7f0901e6;
			
			// aapt resource value: 0x7f0901e7
			public const int view_bottom_sheet_hidden_items = 0x7f0901e7;
			
			// aapt resource value: 0x7f0901e8
			public const int view_manual_wifi_info = 0x7f0901e8;
			
			// aapt resource value: 0x7f0901e9
			public const int view_rtc_disconnect_info = 0x7f0901e9;
			
			// aapt resource value: 0x7f0901ea
			public const int view_stats = 0x7f0901ea;
			
			// aapt resource value: 0x7f0901eb
			public const int view_support_backdrop = 0x7f0901eb;
			
			// aapt resource value: 0x7f0901ec
			public const int view_wifi_info = 0x7f0901ec;
			
			// aapt resource value: 0x7f0901ed
			public const int visualTrackingButton = 0x7f0901ed;
			
			// aapt resource value: 0x7f0901ee
			public const int visualTrackingDescription = 0x7f0901ee;
			
			// aapt resource value: 0x7f0901ef
			public const int visualTrackingLabel = 0x7f0901ef;
			
			// aapt resource value: 0x7f0901f0
			public const int visualTrackingOff = 0x7f0901f0;
			
			// aapt resource value: 0x7f0901f1
			public const int visualTrackingOn = 0x7f0901f1;
			
			// aapt resource value: 0x7f0901f2
			public const int visualTrackingToggleGroup = 0x7f0901f2;
			
			// aapt resource value: 0x7f0901f3
			public const int web_view = 0x7f0901f3;
			
			// aapt resource value: 0x7f0901f4
			public const int website = 0x7f0901f4;
			
			// aapt resource value: 0x7f0901f5
			public const int websiteContainer = 0x7f0901f5;
			
			// aapt resource value: 0x7f0901f6
			public const int websiteHeader = 0x7f0901f6;
			
			// aapt resource value: 0x7f0901f7
			public const int widget_rtcproject_content = 0x7f0901f7;
			
			// aapt resource value: 0x7f0901f8
			public const int widget_rtcproject_delete = 0x7f0901f8;
			
			// aapt resource value: 0x7f0901f9
			public const int widget_rtcproject_image = 0x7f0901f9;
			
			// aapt resource value: 0x7f0901fa
			public const int widget_rtcproject_info = 0x7f0901fa;
			
			// aapt resource value: 0x7f0901fb
			public const int widget_rtcproject_placeholder = 0x7f0901fb;
			
			// aapt resource value: 0x7f0901fc
			public const int widget_rtcproject_rename = 0x7f0901fc;
			
			// aapt resource value: 0x7f0901fd
			public const int widget_rtcproject_title = 0x7f0901fd;
			
			// aapt resource value: 0x7f0901fe
			public const int widget_scanitem_content = 0x7f0901fe;
			
			// aapt resource value: 0x7f0901ff
			public const int widget_scanitem_delete = 0x7f0901ff;
			
			// aapt resource value: 0x7f090200
			public const int widget_scanitem_image = 0x7f090200;
			
			// aapt resource value: 0x7f090201
			public const int widget_scanitem_rename = 0x7f090201;
			
			// aapt resource value: 0x7f090202
			public const int widget_scanitem_scanssize = 0x7f090202;
			
			// aapt resource value: 0x7f090203
			public const int widget_scanitem_title = 0x7f090203;
			
			// aapt resource value: 0x7f090204
			public const int widget_visscan_checkbox = 0x7f090204;
			
			// aapt resource value: 0x7f090205
			public const int widget_visscan_title = 0x7f090205;
			
			// aapt resource value: 0x7f090206
			public const int widget_vrgroup_content = 0x7f090206;
			
			// aapt resource value: 0x7f090207
			public const int widget_vrgroup_image = 0x7f090207;
			
			// aapt resource value: 0x7f090208
			public const int widget_vrgroup_scanssize = 0x7f090208;
			
			// aapt resource value: 0x7f090209
			public const int widget_vrgroup_title = 0x7f090209;
			
			// aapt resource value: 0x7f09020a
			public const int wifi_info_scroll = 0x7f09020a;
			
			// aapt resource value: 0x7f09020b
			public const int wifi_password = 0x7f09020b;
			
			// aapt resource value: 0x7f09020c
			public const int wifi_password_text = 0x7f09020c;
			
			// aapt resource value: 0x7f09020d
			public const int wifi_ssid = 0x7f09020d;
			
			// aapt resource value: 0x7f09020e
			public const int wifi_ssid_text = 0x7f09020e;
			
			// aapt resource value: 0x7f09020f
			public const int windowCloseButton = 0x7f09020f;
			
			// aapt resource value: 0x7f090210
			public const int zones_clear_all_button = 0x7f090210;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f0a0000
			public const int duration_medium = 0x7f0a0000;
			
			// aapt resource value: 0x7f0a0001
			public const int grid_span_count = 0x7f0a0001;
			
			// aapt resource value: 0x7f0a0002
			public const int scanners_grid_normal_column_count = 0x7f0a0002;
			
			// aapt resource value: 0x7f0a0003
			public const int scans_list_span_count = 0x7f0a0003;
			
			// aapt resource value: 0x7f0a0004
			public const int software_support_flow_max_elements_wrap = 0x7f0a0004;
			
			// aapt resource value: 0x7f0a0005
			public const int span_project_count = 0x7f0a0005;
			
			// aapt resource value: 0x7f0a0006
			public const int support_comment_input_max_lines = 0x7f0a0006;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f0c0000
			public const int CloudActivity = 0x7f0c0000;
			
			// aapt resource value: 0x7f0c0001
			public const int Fragment_Feedback_Tablet = 0x7f0c0001;
			
			// aapt resource value: 0x7f0c0002
			public const int Fragment_StudioDetails = 0x7f0c0002;
			
			// aapt resource value: 0x7f0c0003
			public const int Item_SelectedAttachment = 0x7f0c0003;
			
			// aapt resource value: 0x7f0c0004
			public const int Item_StudioDetailInstallation = 0x7f0c0004;
			
			// aapt resource value: 0x7f0c0005
			public const int Item_StudioDetailSubversion = 0x7f0c0005;
			
			// aapt resource value: 0x7f0c0006
			public const int MyBrinotroLoginActivity = 0x7f0c0006;
			
			// aapt resource value: 0x7f0c0007
			public const int RayPreviewResultsItemTemplate = 0x7f0c0007;
			
			// aapt resource value: 0x7f0c0008
			public const int RayPreviewResultsLayout = 0x7f0c0008;
			
			// aapt resource value: 0x7f0c0009
			public const int ScannerInfoView = 0x7f0c0009;
			
			// aapt resource value: 0x7f0c000a
			public const int SplashActivity = 0x7f0c000a;
			
			// aapt resource value: 0x7f0c000b
			public const int account_activity = 0x7f0c000b;
			
			// aapt resource value: 0x7f0c000c
			public const int act_rtc_projects = 0x7f0c000c;
			
			// aapt resource value: 0x7f0c000d
			public const int activity_home = 0x7f0c000d;
			
			// aapt resource value: 0x7f0c000e
			public const int activity_main_pad = 0x7f0c000e;
			
			// aapt resource value: 0x7f0c000f
			public const int activity_main_phone = 0x7f0c000f;
			
			// aapt resource value: 0x7f0c0010
			public const int activity_password_recovery = 0x7f0c0010;
			
			// aapt resource value: 0x7f0c0011
			public const int activity_ray_connect = 0x7f0c0011;
			
			// aapt resource value: 0x7f0c0012
			public const int activity_resellers_map = 0x7f0c0012;
			
			// aapt resource value: 0x7f0c0013
			public const int activity_rtc_scan = 0x7f0c0013;
			
			// aapt resource value: 0x7f0c0014
			public const int activity_rtc_scans = 0x7f0c0014;
			
			// aapt resource value: 0x7f0c0015
			public const int activity_rtc_visscans = 0x7f0c0015;
			
			// aapt resource value: 0x7f0c0016
			public const int activity_scalable_image = 0x7f0c0016;
			
			// aapt resource value: 0x7f0c0017
			public const int activity_supportTickets = 0x7f0c0017;
			
			// aapt resource value: 0x7f0c0018
			public const int activity_ticket = 0x7f0c0018;
			
			// aapt resource value: 0x7f0c0019
			public const int attachment_item = 0x7f0c0019;
			
			// aapt resource value: 0x7f0c001a
			public const int cell_supportTicket = 0x7f0c001a;
			
			// aapt resource value: 0x7f0c001b
			public const int cell_supportTicket_skeleton = 0x7f0c001b;
			
			// aapt resource value: 0x7f0c001c
			public const int custom_snackbar_layout = 0x7f0c001c;
			
			// aapt resource value: 0x7f0c001d
			public const int divider_cell_layout = 0x7f0c001d;
			
			// aapt resource value: 0x7f0c001e
			public const int fragment_about_phone = 0x7f0c001e;
			
			// aapt resource value: 0x7f0c001f
			public const int fragment_account_tablet = 0x7f0c001f;
			
			// aapt resource value: 0x7f0c0020
			public const int fragment_bottom_sheet = 0x7f0c0020;
			
			// aapt resource value: 0x7f0c0021
			public const int fragment_bottom_sheet_rtc_rename = 0x7f0c0021;
			
			// aapt resource value: 0x7f0c0022
			public const int fragment_feedback_phone = 0x7f0c0022;
			
			// aapt resource value: 0x7f0c0023
			public const int fragment_info_dialog_phone = 0x7f0c0023;
			
			// aapt resource value: 0x7f0c0024
			public const int fragment_login_chooser = 0x7f0c0024;
			
			// aapt resource value: 0x7f0c0025
			public const int fragment_new_connection = 0x7f0c0025;
			
			// aapt resource value: 0x7f0c0026
			public const int fragment_new_scan_rtc = 0x7f0c0026;
			
			// aapt resource value: 0x7f0c0027
			public const int fragment_phone_resellers_search_filters = 0x7f0c0027;
			
			// aapt resource value: 0x7f0c0028
			public const int fragment_ray_busy_bottom_sheet = 0x7f0c0028;
			
			// aapt resource value: 0x7f0c0029
			public const int fragment_ray_scan = 0x7f0c0029;
			
			// aapt resource value: 0x7f0c002a
			public const int fragment_ray_software_settings = 0x7f0c002a;
			
			// aapt resource value: 0x7f0c002b
			public const int fragment_ray_time_zone_settings = 0x7f0c002b;
			
			// aapt resource value: 0x7f0c002c
			public const int fragment_resellers_search_filters = 0x7f0c002c;
			
			// aapt resource value: 0x7f0c002d
			public const int fragment_resellers_search_filters_countries = 0x7f0c002d;
			
			// aapt resource value: 0x7f0c002e
			public const int fragment_reset_password = 0x7f0c002e;
			
			// aapt resource value: 0x7f0c002f
			public const int fragment_scanner_info = 0x7f0c002f;
			
			// aapt resource value: 0x7f0c0030
			public const int fragment_social_auth_error = 0x7f0c0030;
			
			// aapt resource value: 0x7f0c0031
			public const int fragment_social_auth_error_tablet = 0x7f0c0031;
			
			// aapt resource value: 0x7f0c0032
			public const int item_account_common_info = 0x7f0c0032;
			
			// aapt resource value: 0x7f0c0033
			public const int item_account_consumer_info = 0x7f0c0033;
			
			// aapt resource value: 0x7f0c0034
			public const int item_account_loadable_info = 0x7f0c0034;
			
			// aapt resource value: 0x7f0c0035
			public const int item_file_attachment = 0x7f0c0035;
			
			// aapt resource value: 0x7f0c0036
			public const int item_home_scanner = 0x7f0c0036;
			
			// aapt resource value: 0x7f0c0037
			public const int item_home_software_cloud = 0x7f0c0037;
			
			// aapt resource value: 0x7f0c0038
			public const int item_home_software_defalut = 0x7f0c0038;
			
			// aapt resource value: 0x7f0c0039
			public const int item_home_software_skeleton = 0x7f0c0039;
			
			// aapt resource value: 0x7f0c003a
			public const int item_new_scan = 0x7f0c003a;
			
			// aapt resource value: 0x7f0c003b
			public const int item_project = 0x7f0c003b;
			
			// aapt resource value: 0x7f0c003c
			public const int item_ray_results_skeleton = 0x7f0c003c;
			
			// aapt resource value: 0x7f0c003d
			public const int item_ray_time_zone_skeleton = 0x7f0c003d;
			
			// aapt resource value: 0x7f0c003e
			public const int item_scan = 0x7f0c003e;
			
			// aapt resource value: 0x7f0c003f
			public const int item_scanner_new_connection = 0x7f0c003f;
			
			// aapt resource value: 0x7f0c0040
			public const int item_scanner_recently_connected = 0x7f0c0040;
			
			// aapt resource value: 0x7f0c0041
			public const int item_simple_row = 0x7f0c0041;
			
			// aapt resource value: 0x7f0c0042
			public const int item_skeleton_project = 0x7f0c0042;
			
			// aapt resource value: 0x7f0c0043
			public const int item_support_ticket = 0x7f0c0043;
			
			// aapt resource value: 0x7f0c0044
			public const int item_support_ticket_draft = 0x7f0c0044;
			
			// aapt resource value: 0x7f0c0045
			public const int item_ticket_comment = 0x7f0c0045;
			
			// aapt resource value: 0x7f0c0046
			public const int item_ticket_comment_received = 0x7f0c0046;
			
			// aapt resource value: 0x7f0c0047
			public const int item_ticket_comment_sent = 0x7f0c0047;
			
			// aapt resource value: 0x7f0c0048
			public const int item_ticket_comment_skeleton = 0x7f0c0048;
			
			// aapt resource value: 0x7f0c0049
			public const int list_item_onval_info = 0x7f0c0049;
			
			// aapt resource value: 0x7f0c004a
			public const int list_item_ray_time_zone = 0x7f0c004a;
			
			// aapt resource value: 0x7f0c004b
			public const int list_item_reseller_certification = 0x7f0c004b;
			
			// aapt resource value: 0x7f0c004c
			public const int list_item_reseller_scanner = 0x7f0c004c;
			
			// aapt resource value: 0x7f0c004d
			public const int list_item_scan_rtc = 0x7f0c004d;
			
			// aapt resource value: 0x7f0c004e
			public const int list_item_search_filters_countries = 0x7f0c004e;
			
			// aapt resource value: 0x7f0c004f
			public const int map_cluster = 0x7f0c004f;
			
			// aapt resource value: 0x7f0c0050
			public const int ray_learning_center_item = 0x7f0c0050;
			
			// aapt resource value: 0x7f0c0051
			public const int ray_learning_center_skeleton_item = 0x7f0c0051;
			
			// aapt resource value: 0x7f0c0052
			public const int rtc_connect_view = 0x7f0c0052;
			
			// aapt resource value: 0x7f0c0053
			public const int rtc_info_view = 0x7f0c0053;
			
			// aapt resource value: 0x7f0c0054
			public const int signin_resellers_item = 0x7f0c0054;
			
			// aapt resource value: 0x7f0c0055
			public const int support = 0x7f0c0055;
			
			// aapt resource value: 0x7f0c0056
			public const int toast_custom = 0x7f0c0056;
			
			// aapt resource value: 0x7f0c0057
			public const int v2_item_scanner_info_simple = 0x7f0c0057;
			
			// aapt resource value: 0x7f0c0058
			public const int widget_load_more = 0x7f0c0058;
			
			// aapt resource value: 0x7f0c0059
			public const int widget_rtc_allvisscalns = 0x7f0c0059;
			
			// aapt resource value: 0x7f0c005a
			public const int activity_ma_reseller_map = 0x7f0c005a;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			// aapt resource value: 0x7f0d0000
			public const int menu_rtc_scan_scan_settings = 0x7f0d0000;
			
			// aapt resource value: 0x7f0d0001
			public const int toolbar = 0x7f0d0001;
			
			// aapt resource value: 0x7f0d0002
			public const int toolbar_project = 0x7f0d0002;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f110000
			public const int app_name = 0x7f110000;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f120000
			public const int AppTheme = 0x7f120000;
			
			// aapt resource value: 0x7f120001
			public const int FloatingWindowLayoutDefaultStyle = 0x7f120001;
			
			// aapt resource value: 0x7f120002
			public const int Theme_MvvmCross_BottomSheetDialog = 0x7f120002;
			
			// aapt resource value: 0x7f12011e
			public const int ToastDialogTheme = 0x7f12011e;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Styleable {
			
			public static int[] CustomToast = new int[] {
					0x7f030000, 0x7f030001, 0x7f030002, 0x7f030003, 0x7f030004};
			
			// aapt resource value: 0
			public const int CustomToast_cardBackgroundColor = 0;
			
			// aapt resource value: 1
			public const int CustomToast_cardElevation = 1;
			
			// aapt resource value: 2
			public const int CustomToast_cardImageSrc = 2;
			
			// aapt resource value: 3
			public const int CustomToast_cardTextColor = 3;
			
			// aapt resource value: 4
			public const int CustomToast_cardTranslationSide = 4;
			
			public static int[] ExtendedTextInputEditText = new int[] {
					0x7f030005};
			
			// aapt resource value: 0
			public const int ExtendedTextInputEditText_mask = 0;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
		
		public class Xml {
			
			// aapt resource value: 0x7f130000
			public const int file_paths = 0x7f130000;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
