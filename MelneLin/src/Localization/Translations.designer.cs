namespace MelneLin.Localization {
    public static class Translations {
        public const string ABOUT_HEADER = "About.Header";

        public const string ACCOUNT_TITLE = "Account.Title";

        public const string ACCOUNT_INFO_NAME = "Account.Info.Name";

        public const string ACCOUNT_INFO_EMAIL = "Account.Info.Email";

        public const string ACCOUNT_INFO_PHONE = "Account.Info.Phone";

        public const string ACCOUNT_INFO_WEBSITE = "Account.Info.Website";

        public const string ACCOUNT_LOGOUT_BUTTON_TITLE = "Account.LogoutButton.Title";

        public const string ACCOUNT_LOGOUT_DIALOG_TITLE = "Account.LogoutDialog.Title";

        public const string ACCOUNT_LOGOUT_DIALOG_MESSAGE = "Account.LogoutDialog.Message";

        public const string ACCOUNT_LOGOUT_DIALOG_POSITIVE_BUTTON = "Account.LogoutDialog.PositiveButton";

        public const string ACCOUNT_RESELLER_HEADER = "Account.Reseller.Header";

        public const string ACCOUNT_NO_RESELLER_FIND_BUTTON = "Account.NoReseller.FindButton";

        public const string CLOUD_LANDING_BUTTON = "Cloud.LandingButton";

        public const string COMMON_DIALOG_GOT_IT_BUTTON = "Common.Dialog.GotIt";

        public const string COMMON_DIALOG_POSITIVE_BUTTON = "Common.Dialog.PositiveButton";

        public const string COMMON_DIALOG_TITLE_CALL = "Common.Dialog.Title.Call";

        public const string COMMON_DIALOG_TITLE_MAIL_TO = "Common.Dialog.Title.MailTo";

        public const string COMMON_CANCEL = "Common.Cancel";

        public const string COMMON_DELETE = "Common.Delete";

        public const string COMMON_LOG_IN = "Common.LogIn";

        public const string COMMON_SAVE = "Common.Save";

        public const string COMMON_POWER_ADAPTER = "Common.PowerAdapter";

        public const string COMMON_SEND = "Common.Send";

        public const string COMMON_TILL = "Common.Till";

        public const string COMMON_UNITS_GB = "Common.Units.Gb";

        public const string COMMON_UNITS_MB = "Common.Units.Mb";

        public const string COMMON_UNITS_KB = "Common.Units.Kb";

        public const string COMMON_UNITS_B = "Common.Units.B";

        public const string COMMON_COPIED = "Common.Copied";

        public const string COMMON_ERROR_NO_INTERNET_CONNECTION_MESSAGE = "Common.Error.NoInternetConnection.Message";

        public const string COMMON_UNKNOWN_ERROR = "Common.UnknownError";

        public const string COMMON_CONNECT_TO_SCANNER = "Common.ConnectToScanner";

        public const string COMMON_OPEN_SETTINGS_BUTTON = "Common.OpenSettingsButton";

        public const string COMMON_DRAFT = "Common.Draft";

        public const string FEEDBACK_BOTTOM_SHEET_INFO_SUCCESS_TITLE = "Feedback.BottomSheetInfo.Success.Title";

        public const string FEEDBACK_BOTTOM_SHEET_INFO_SUCCESS_BUTTON = "Feedback.BottomSheetInfo.Success.Button";

        public const string FEEDBACK_HEADER = "Feedback.Header";

        public const string FEEDBACK_DESCRIPTION = "Feedback.Description";

        public const string FIELDS_PLACEHOLDERS_EMAIL = "Fields.Placeholders.Email";

        public const string FIELDS_PLACEHOLDERS_PASSWORD = "Fields.Placeholders.Password";

        public const string HOME_HEADERS_SCANNERS = "Home.Headers.Scanners";

        public const string HOME_NO_SCANNERS_TITLE = "Home.NoScanners.Title";

        public const string HOME_HEADERS_SOFTWARE = "Home.Headers.Software";

        public const string SOLBERIO_EXCEPTION_INIT = "SolbeRio.Exception.Init";

        public const string SOLBERIO_EXCEPTION_DEVICE_NOT_FOUND = "SolbeRio.Exception.DeviceNotFound";

        public const string LOGIN_CHOOSER_LOG_IN_WITH_MA = "LoginChooser.LogInWithMa";

        public const string LOGIN_CHOOSER_OR_HINT = "LoginChooser.OrHint";

        public const string MAIN_HEADER = "Main.Header";

        public const string MA_LOGIN_FORGOT_PASSWORD_BUTTON = "MaLogin.ForgotPasswordButton";

        public const string MA_LOGIN_HEADER = "MaLogin.Header";

        public const string MA_LOGIN_UNAUTHORIZED_MESSAGE = "MaLogin.Unauthorized.Message";

        public const string MEDIA_ACTION_CAPTURE_PHOTO = "Media.Action.CapturePhoto";

        public const string MEDIA_ACTION_PICK_PHOTO = "Media.Action.PickPhoto";

        public const string MEDIA_ACTION_PICK_MULTIPLE_FILES = "Media.Action.PickMultipleFiles";

        public const string PASSWORD_RECOVERY_HEADER = "PasswordRecovery.Header";

        public const string PASSWORD_RECOVERY_INFO_BEFORE_EMAIL_SENT = "PasswordRecovery.Info.BeforeEmailSent";

        public const string PASSWORD_RECOVERY_INFO_AFTER_EMAIL_SENT = "PasswordRecovery.Info.AfterEmailSent";

        public const string PASSWORD_RECOVERY_SEND_INSTRUCTIONS_BUTTON = "PasswordRecovery.SendInstructions";

        public const string PASSWORD_RECOVERY_RESEND_BUTTON = "PasswordRecovery.ResendButton";

        public const string PASSWORD_RECOVERY_COULDNT_SEND_MAIL = "PasswordRecovery.CouldntSendMail";

        public const string PERMISSIONS_STORAGE_READ_NOT_GRANTED = "Permissions.StorageRead.NotGranted";

        public const string PERMISSIONS_STORAGE_WRITE_NOT_GRANTED = "Permissions.StorageWrite.NotGranted";

        public const string PERMISSIONS_PHOTOS_NOT_GRANTED = "Permissions.Photos.NotGranted";

        public const string PERMISSIONS_CAMERA_NOT_GRANTED = "Permissions.Camera.NotGranted";

        public const string PERMISSIONS_LOCATION_NOT_GRANTED = "Permissions.Location.NotGranted";

        public const string PERMISSIONS_NETWORK_STATE_NOT_GRANTED = "Permissions.NetworkState.NotGranted";

        public const string PERMISSIONS_LOCAL_NETWORK_DEVICES_NOT_GRANTED = "Permissions.LocalNetworkDevices.NotGranted";

        public const string PERMISSIONS_RATIONALE_DIALOG_TITLE = "Permissions.RationaleDialog.Title";

        public const string PERMISSIONS_RATIONALE_DIALOG_MESSAGE = "Permissions.RationaleDialog.Message";

        public const string PERMISSIONS_RATIONALE_DIALOG_POSITIVE_BUTTON = "Permissions.RationaleDialog.PositiveButton";

        public const string PUSH_NOTIFICATION_ZENDESK_TICKET_NEW_COMMENT_TITLE = "PushNotification.ZendeskTicketNewComment.Title";

        public const string RAY_BUSY_BOTTOM_SHEET_MESSAGE = "RayBusyBottomSheet.Message";

        public const string RAY_BUSY_BOTTOM_SHEET_WAIT_BUTTON = "RayBusyBottomSheet.WaitButton";

        public const string RAY_BUSY_BOTTOM_SHEET_CONNECT_BUTTON = "RayBusyBottomSheet.ConnectButton";

        public const string RAY_CALIBRATION_SETTINGS_HEADER = "RayCalibrationSettings.Header";

        public const string RAY_CALIBRATION_SETTINGS_MESSAGE = "RayCalibrationSettings.Message";

        public const string RAY_CALIBRATION_SETTINGS_WRONG_FILE_FORMAT_DIALOG_MESSAGE = "RayCalibrationSettings.WrongFileFormatDialog.Message";

        public const string RAY_CALIBRATION_SETTINGS_ERROR_DIALOG_TITLE = "RayCalibrationSettings.ErrorDialog.Title";

        public const string RAY_CALIBRATION_SETTINGS_ERROR_DIALOG_MESSAGE = "RayCalibrationSettings.ErrorDialog.Message";

        public const string RAY_CONNECT_BOTTOM_SHEET_INFO_UNSUCCESSFUL_TITLE = "RayConnect.BottomSheetInfo.Unsuccessful.Title";

        public const string RAY_CONNECT_BOTTOM_SHEET_INFO_UNSUCCESSFUL_MESSAGE = "RayConnect.BottomSheetInfo.Unsuccessful.Message";

        public const string RAY_CONNECT_BOTTOM_SHEET_INFO_WIFI_SSID_NOT_FOUND_TITLE = "RayConnect.BottomSheetInfo.WifiSsidNotFound.Title";

        public const string RAY_CONNECT_BOTTOM_SHEET_INFO_REQUEST_TO_SCANNER_ERROR_TITLE = "RayConnect.BottomSheetInfo.RequestToScannerError.Title";

        public const string RAY_CONNECT_BOTTOM_SHEET_INFO_REQUEST_TO_SCANNER_ERROR_MESSAGE = "RayConnect.BottomSheetInfo.RequestToScannerError.Message";

        public const string RAY_CONNECT_BOTTOM_SHEET_WIFI_INFO_HEADER = "RayConnect.BottomSheet.WifiInfo.Header";

        public const string RAY_CONNECT_BOTTOM_SHEET_WIFI_INFO_STEP_1 = "RayConnect.BottomSheet.WifiInfo.Step1";

        public const string RAY_CONNECT_BOTTOM_SHEET_WIFI_INFO_STEP_2 = "RayConnect.BottomSheet.WifiInfo.Step2";

        public const string RAY_CONNECT_BOTTOM_SHEET_WIFI_INFO_STEP_3 = "RayConnect.BottomSheet.WifiInfo.Step3";

        public const string RAY_CONNECT_BOTTOM_SHEET_COPY_PASSWORD = "RayConnect.BottomSheet.CopyPassword";

        public const string RAY_CONNECT_BOTTOM_SHEET_CONNECT = "RayConnect.BottomSheet.Connect";

        public const string RAY_CONNECT_BOTTOM_SHEET_SCAN = "RayConnect.BottomSheet.Scan";

        public const string RAY_CONNECT_MENU_PREVIEW = "RayConnect.Menu.Preview";

        public const string RAY_CONNECT_MENU_CALIBRATION = "RayConnect.Menu.Calibration";

        public const string RAY_CONNECT_MENU_SOFTWARE = "RayConnect.Menu.Software";

        public const string RAY_CONNECT_MENU_TIME_ZONE = "RayConnect.Menu.TimeZone";

        public const string RAY_ERROR_NO_SD_DIALOG_TITLE = "RayError.NoSdDialog.Title";

        public const string RAY_ERROR_NO_SD_DIALOG_MESSAGE = "RayError.NoSdDialog.Message";

        public const string RAY_ERROR_NO_SD_DIALOG_BUTTON = "RayError.NoSdDialog.Button";

        public const string RAY_INFO_TITLES_SERIAL_NUMBER = "RayInfoTitles.SerialNumber";

        public const string RAY_INFO_TITLES_PURCHASE_DATE = "RayInfoTitles.PurchaseDate";

        public const string RAY_INFO_TITLES_ACTIVATION_DATE = "RayInfoTitles.ActivationDate";

        public const string RAY_INFO_TITLES_GUARANTEE_DATE = "RayInfoTitles.GuaranteeDate";

        public const string RAY_INFO_TITLES_LAST_RENT_DATE = "RayInfoTitles.LastRentDate";

        public const string RAY_INFO_MEMORY_FREE_SPACE_HINT = "RayInfo.MemoryFreeSpace.Hint";

        public const string RAY_INFO_MEMORY_NO_SD_HINT = "RayInfo.MemoryNoSd.Hint";

        public const string NEW_CONNECTION_HEADER = "NewConnection.Header";

        public const string RAY_NEW_CONNECTION_CONNECT_BUTTON = "Ray.NewConnection.ConnectButton";

        public const string NEW_CONNECTION_LAST_CONNECTIONS_HEADER = "NewConnection.LastConnections.Header";

        public const string RAY_PREVIEW_RESULTS_TITLE = "Ray.PreviewResults.Title";

        public const string RAY_SETTINGS_WITH_FILE_PICKER_BUTTON = "RaySettingsWithFilePicker.Button";

        public const string RAY_SETTINGS_WITH_FILE_PICKER_WRONG_FILE_FORMAT_DIALOG_TITLE = "RaySettingsWithFilePicker.WrongFileFormatDialog.Title";

        public const string RAY_SCAN_SETTINGS_PPD_LABEL = "RayScanSettings.PPD.Label";

        public const string RAY_SCAN_SETTINGS_PREVIEW = "RayScanSettings.Preview";

        public const string RAY_SCAN_SETTINGS_SENSITIVITY_LABEL = "RayScanSettings.Sensitivity";

        public const string RAY_SCAN_SETTINGS_SENSITIVITY_LOW = "RayScanSettings.Sensitivity.Low";

        public const string RAY_SCAN_SETTINGS_SENSITIVITY_MEDIUM = "RayScanSettings.Sensitivity.Medium";

        public const string RAY_SCAN_SETTINGS_SENSITIVITY_HIGH = "RayScanSettings.Sensitivity.High";

        public const string RAY_SCAN_SETTINGS_HORIZONTAL_DENSITY_LABEL = "RayScanSettings.HorizontalDensity";

        public const string RAY_SCAN_SETTINGS_VERTICAL_DENSITY_LABEL = "RayScanSettings.VerticalDensity";

        public const string RAY_SCAN_SETTINGS_SOUNDS_LABEL = "RayScanSettings.Sounds";

        public const string RAY_SCAN_SETTINGS_TEXTURE_LABEL = "RayScanSettings.Texture";

        public const string RAY_SCAN_SETTINGS_TILT_LABEL = "RayScanSettings.Tilt";

        public const string RAY_SCAN_SETTINGS_SCAN_SUFFIX_HINT = "RayScanSettings.ScanSuffixHint";

        public const string RAY_SCAN_SETTINGS_BASE_SCAN = "RayScanSettings.Base.Scan";

        public const string RAY_SCAN_SETTINGS_ADVANCED_SCAN = "RayScanSettings.Advanced.Scan";

        public const string RAY_SCAN_BASE_SCAN_WITH_ZONES = "RayScan.Base.ScanWithZones";

        public const string RAY_SCAN_NO_PREVIEW_LABEL = "RayScan.NoPreviewLabel";

        public const string RAY_SCAN_PREVIEW_SELECT_AREAS_BUTTON = "RayScan.PreviewSelectAreasButton";

        public const string RAY_SCAN_SCANNING_TITLE_ABORTING = "RayScan.Scanning.Title.Aborting";

        public const string RAY_SCAN_SCANNING_TITLE_PREVIEW = "RayScan.Scanning.Title.Preview";

        public const string RAY_SCAN_SCANNING_TITLE_SCANNING = "RayScan.Scanning.Title.Scanning";

        public const string RAY_SCAN_SCANNING_TITLE_TAKING_IMAGES = "RayScan.Scanning.Title.TakingImages";

        public const string RAY_SCAN_SCANNING_ERROR_DIALOG_TITLE = "RayScan.ScanningError.Title";

        public const string RAY_SCAN_SCANNING_INTERRUPTED_DIALOG_MESSAGE = "RayScan.ScanningInterruptedDialog.Message";

        public const string RAY_SCAN_SCANNING_NOT_STARTED_DIALOG_MESSAGE = "RayScan.ScanningNotStartedDialog.Message";

        public const string RAY_SCAN_SCANNING_COMPLETED_SUCCESSFULLY_DIALOG_TITLE = "RayScan.ScanningCompletedSuccessfullyDialog.Title";

        public const string RAY_SCAN_SCANNING_COMPLETED_SUCCESSFULLY_DIALOG_BUTTON = "RayScan.ScanningCompletedSuccessfullyDialog.Button";

        public const string RAY_SCAN_PREVIEW_COMPLETED_UNSUCCESSFULLY_DIALOG_TITLE = "RayScan.PreviewCompletedUnsuccessfullyDialog.Title";

        public const string RAY_SCAN_PREVIEW_COMPLETED_UNSUCCESSFULLY_DIALOG_MESSAGE = "RayScan.PreviewCompletedUnsuccessfullyDialog.Message";

        public const string RAY_SCAN_PREVIEW_COMPLETED_UNSUCCESSFULLY_DIALOG_BUTTON = "RayScan.PreviewCompletedUnsuccessfullyDialog.Button";

        public const string RAY_SOFTWARE_SETTINGS_INITIAL_HEADER = "RaySoftwareSettings.InitialState.Header";

        public const string RAY_SOFTWARE_SETTINGS_PROCESS_HEADER = "RaySoftwareSettings.ProcessState.Header";

        public const string RAY_SOFTWARE_SETTINGS_INITIAL_MESSAGE = "RaySoftwareSettings.Initial.Message";

        public const string RAY_SOFTWARE_SETTINGS_UPLOADING_FILE_MESSAGE = "RaySoftwareSettings.UploadingFile.Message";

        public const string RAY_SOFTWARE_SETTINGS_INSTALLING_SOFTWARE_MESSAGE = "RaySoftwareSettings.InstallingSoftware.Message";

        public const string RAY_SOFTWARE_SETTINGS_RESTARTING_SCANNER_MESSAGE = "RaySoftwareSettings.RestartingScanner.Message";

        public const string RAY_SOFTWARE_SETTINGS_CONNECTING_TO_SCANNER_MESSAGE = "RaySoftwareSettings.ConnectingToScanner.Message";

        public const string RAY_SOFTWARE_SETTINGS_AFTER_UPDATE_DIALOG_RECONNECTED_TITLE = "RaySoftwareSettings.AfterUpdateDialog.Reconnected.Title";

        public const string RAY_SOFTWARE_SETTINGS_AFTER_UPDATE_DIALOG_NOT_RECONNECTED_TITLE = "RaySoftwareSettings.AfterUpdateDialog.NotReconnected.Title";

        public const string RAY_SOFTWARE_SETTINGS_AFTER_UPDATE_DIALOG_RECONNECTED_MESSAGE = "RaySoftwareSettings.AfterUpdateDialog.Reconnected.Message";

        public const string RAY_SOFTWARE_SETTINGS_AFTER_UPDATE_DIALOG_NOT_RECONNECTED_MESSAGE = "RaySoftwareSettings.AfterUpdateDialog.NotReconnected.Message";

        public const string RAY_SOFTWARE_SETTINGS_WRONG_FILE_FORMAT_DIALOG_MESSAGE = "RaySoftwareSettings.WrongFileFormatDialog.Message";

        public const string RAY_SOFTWARE_SETTINGS_ERROR_DIALOG_TITLE = "RaySoftwareSettings.ErrorDialog.Title";

        public const string RAY_SOFTWARE_SETTINGS_ERROR_DIALOG_MESSAGE = "RaySoftwareSettings.ErrorDialog.Message";

        public const string RAY_SOFTWARE_SETTINGS_WRONG_ZIP_FILE_DIALOG_TITLE = "RaySoftwareSettings.WrongZipFile.Dialog.Title";

        public const string RAY_SOFTWARE_SETTINGS_WRONG_ZIP_FILE_DIALOG_MESSAGE = "RaySoftwareSettings.WrongZipFile.Dialog.Message";

        public const string RAY_STATE_TOAST_BUSY = "RayStateToast.Busy";

        public const string RAY_STATE_TOAST_ERROR = "RayStateToast.Error";

        public const string RAY_STATE_TOAST_CONNECTION_LOST = "RayStateToast.ConnectionLost";

        public const string RAY_STATE_TOAST_NO_SD = "RayStateToast.NoSd";

        public const string RAY_TIME_ZONE_SETTINGS_HEADER = "RayTimeZoneSettings.Header";

        public const string RAY_TIME_ZONE_SETTINGS_SELECT = "RayTimeZoneSettings.Select";

        public const string RESET_PASSWORD_HEADER = "ResetPassword.Header";

        public const string RESET_PASSWORD_NEW_PASSWORD = "ResetPassword.NewPassword";

        public const string RESET_PASSWORD_CONFIRM = "ResetPassword.Confirm";

        public const string RESET_PASSWORD_BUTTON = "ResetPassword.Button";

        public const string RESET_PASSWORD_SUCCESS_LOG_IN_TITLE = "ResetPassword.Success.LogIn.Title";

        public const string RESET_PASSWORD_SUCCESS_LOG_IN_MESSAGE = "ResetPassword.Success.LogIn.Message";

        public const string RESELLERS_MAP_OPEN_ADDRESS_ERROR = "ResellersMap.OpenAddress.Error";

        public const string RESELLERS_MAP_CALL_PHONE_ERROR = "ResellersMap.CallPhone.Error";

        public const string RESELLERS_MAP_SEND_EMAIL_ERROR = "ResellersMap.SendEmail.Error";

        public const string RESELLERS_MAP_TITLE = "ResellersMap.Title";

        public const string RESELLERS_MAP_BOTTOM_SHEET_DESCRIPTION = "ResellersMap.BottomSheet.Description";

        public const string RESELLERS_MAP_BOTTOM_SHEET_CERTIFICATION_HEADER = "ResellersMap.BottomSheet.Certification.Header";

        public const string RESELLERS_MAP_BOTTOM_SHEET_SCANNERS_HEADER = "ResellersMap.BottomSheet.Scanners.Header";

        public const string RESELLERS_MAP_BOTTOM_SHEET_ABOUT_HEADER = "ResellersMap.BottomSheet.About.Header";

        public const string RESELLERS_MAP_SEARCH_FILTERS_ALL_COUNTRIES_VALUE = "ResellersMap.SearchFilters.AllCountriesValue";

        public const string RESELLERS_MAP_SEARCH_FILTERS_HEADER = "ResellersMap.SearchFilters.Header";

        public const string RESELLERS_MAP_SEARCH_FILTERS_COUNTRY_FILTER_HEADER = "ResellersMap.SearchFilters.CountryFilter.Header";

        public const string RESELLERS_MAP_SEARCH_FILTERS_COUNTRY_FILTER_PLACEHOLDER = "ResellersMap.SearchFilters.CountryFilter.Placeholder";

        public const string RESELLERS_MAP_SEARCH_FILTERS_CERTIFICATION_LIST_FILTER_HEADER = "ResellersMap.SearchFilters.CertificationListFilterHeader";

        public const string RESELLERS_MAP_SEARCH_FILTERS_SCANNERS_FILTER_HEADER = "ResellersMap.SearchFilters.ScannersFilterHeader";

        public const string RESELLERS_MAP_SEARCH_FILTERS_CLEAR = "ResellersMap.SearchFilters.Clear";

        public const string RESELLERS_MAP_SEARCH_FILTERS_APPLY = "ResellersMap.SearchFilters.Apply";

        public const string RESELLERS_MAP_CHOOSE_COUNTRY_HEADER = "ResellersMap.ChooseCountry.Header";

        public const string RESELLER_CERTIFICATION_BRINOTRO_GOLD_DESCRIPTION = "ResellerCertification.BrinotroGold.Description";

        public const string RESELLER_CERTIFICATION_BRINOTRO_SILVER_DESCRIPTION = "ResellerCertification.BrinotroSilver.Description";

        public const string RESELLER_CERTIFICATION_AMBASSADOR_DESCRIPTION = "ResellerCertification.Ambassador.Description";

        public const string RESELLER_CERTIFICATION_GEOMAGIC_DESCRIPTION = "ResellerCertification.Geomagic.Description";

        public const string RESELLER_CERTIFICATION_AMBASSADOR_TITLE = "ResellerCertification.Ambassador.Title";

        public const string RESELLER_CERTIFICATION_BRINOTRO_GOLD_TITLE = "ResellerCertification.BrinotroGold.Title";

        public const string RESELLER_CERTIFICATION_BRINOTRO_SILVER_TITLE = "ResellerCertification.BrinotroSilver.Title";

        public const string RESELLER_CERTIFICATION_GEOMAGIC_TITLE = "ResellerCertification.Geomagic.Title";

        public const string RTC_CONNECT_BOTTOM_SHEET_INFO_UNSUCCESSFUL_TITLE = "RtcConnect.BottomSheetInfo.Unsuccessful.Title";

        public const string RTC_CONNECT_BOTTOM_SHEET_INFO_UNSUCCESSFUL_MESSAGE = "RtcConnect.BottomSheetInfo.Unsuccessful.Message";

        public const string RTC_CONNECT_BOTTOM_SHEET_INFO_WIFI_SSID_NOT_FOUND_TITLE = "RtcConnect.BottomSheetInfo.WifiSsidNotFound.Title";

        public const string RTC_CONNECT_BOTTOM_SHEET_SCAN = "RtcConnect.BottomSheet.Scan";

        public const string RTC_CONNECT_BOTTOM_SHEET_MANUAL_WIFI_INFO_STEP_1 = "RtcConnect.BottomSheet.ManualWifiInfo.Step1";

        public const string RTC_CONNECT_BOTTOM_SHEET_MANUAL_WIFI_INFO_STEP_2 = "RtcConnect.BottomSheet.ManualWifiInfo.Step2";

        public const string RTC_CONNECT_LOST_CONNECTION_TITLE = "RtcConnect.LostConnection.Title";

        public const string RTC_CONNECT_LOST_CONNECTION_MESSAGE = "RtcConnect.LostConnection.Message";

        public const string RTC_CONNECT_LOST_CONNECTION_BUTTON = "RtcConnect.LostConnection.Button";

        public const string RTC_CONNECT_MANUAL_MODE_BUTTON = "RtcConnect.ManualMode.Button";

        public const string RTC_CONNECT_AUTO_MODE_BUTTON = "RtcConnect.AutoMode.Button";

        public const string RTC_CONNECT_AUTO_MODE_DESCRIPTION = "RtcConnect.AutoMode.Description";

        public const string RTC_CONNECT_TIMEOUT_EXCEPTION = "RtcConnect.TimeoutException";

        public const string RTC_VIS_SCANS_SCANS_COLLECTION_TITLE = "RtcVisScans.ScansCollection.Title";

        public const string RTC_VIS_SCANS_ALL_SCANS_CHECKBOX = "RtcVisScans.AllScans.Checkbox";

        public const string RTC_INFO_MEMORY_FREE_SPACE_HINT = "RtcInfo.MemoryFreeSpace.Hint";

        public const string RTC_INFO_NO_MEMORY = "RtcInfo.NoMemory";

        public const string RTC_NO_MEMORY_DIALOG_TITLE = "RtcNoMemory.Dialog.Title";

        public const string RTC_NO_MEMORY_DIALOG_MESSAGE = "RtcNoMemory.Dialog.Message";

        public const string RTC_NO_MEMORY_TOAST = "RtcNoMemory.Toast";

        public const string RTC_PROJECTS_NO_PROJECTS_LABEL = "RtcProjects.NoProjects.Label";

        public const string RTC_PROJECTS_NEW_PROJECTS_BUTTON = "RtcProjects.NewProject.Button";

        public const string RTC_PROJECT_IS_BUSY_DIALOG_TITLE = "RtcProject.IsBusyDialog.Title";

        public const string RTC_PROJECT_IS_BUSY_DIALOG_MESSAGE = "RtcProject.IsBusyDialog.Message";

        public const string RTC_RENAME_RENAME = "RtcRename.Rename";

        public const string RTC_RENAME_EMPTY_NAME_ERROR = "RtcRename.EmptyName.Error";

        public const string RTC_RENAME_RENAME_PROJECT_PLACEHOLDER = "RtcRename.RenameProject.Placeholder";

        public const string RTC_RENAME_RENAME_SCAN_PLACEHOLDER = "RtcRename.RenameScan.Placeholder";

        public const string RTC_SCAN_STATE_PREPARING = "RtcScan.State.Preparing";

        public const string RTC_SCAN_STATE_SCANNING = "RtcScan.State.Scanning";

        public const string RTC_SCAN_STATE_APPLYING = "RtcScan.State.Applying";

        public const string RTC_SCANS_NO_SCANS_LABEL = "RtcScans.NoScans.Label";

        public const string RTC_SCAN_SETTINGS_RESOLUTION_LABEL = "RtcScanSettings.Resolution.Label";

        public const string RTC_SCAN_SETTINGS_CAPTURE_IMAGES_LABEL = "RtcScanSettings.CaptureImages.Label";

        public const string RTC_SCAN_SETTINGS_DOUBLE_SCANNING_LABEL = "RtcScanSettings.DoubleScanning.Label";

        public const string RTC_SCAN_SETTINGS_DOUBLE_SCANNING_DESCRIPTION = "RtcScanSettings.DoubleScanning.Description";

        public const string RTC_SCAN_SETTINGS_VIS_LABEL = "RtcScanSettings.VisualTracking.Label";

        public const string RTC_SCAN_SETTINGS_VIS_DESCRIPTION = "RtcScanSettings.VisualTracking.Description";

        public const string RTC_BUSY_BOTTOM_SHEET_MESSAGE = "RtcBusyBottomSheet.Message";

        public const string RTC_BUSY_BOTTOM_SHEET_WAIT_BUTTON = "RtcBusyBottomSheet.WaitButton";

        public const string RTC_NO_BATTERY_BOTTOM_SHEET_HEADER = "RtcNoBatteryBottomSheet.Header";

        public const string RTC_NO_BATTERY_BOTTOM_SHEET_MESSAGE = "RtcNoBatteryBottomSheet.Message";

        public const string RTC_NOT_ENOUGH_DISK_SPACE_BOTTOM_SHEET_HEADER = "RtcNotEnoughDiskSpaceBottomSheet.Header";

        public const string RTC_NOT_ENOUGH_DISK_SPACE_BOTTOM_SHEET_MESSAGE = "RtcNotEnoughDiskSpaceBottomSheet.Message";

        public const string RTC_COMMON_SCAN_START_ERROR_BOTTOM_SHEET_MESSAGE = "RtcCommonScanStartErrorBottomSheet.Message";

        public const string RTC_COMMON_SCANS_RENDERING_ERROR_TITLE = "RtcCommonScansRenderingError.Title";

        public const string RTC_COMMON_SCANS_RENDERING_ERROR_SUBTITLE = "RtcCommonScansRenderingError.Subtitle";

        public const string SCANNER_INFO_CERTIFICATE_BUTTON = "ScannerInfo.CertificateButton";

        public const string SCANNER_INFO_CERTIFICATE_OPEN_ERROR = "ScannerInfo.CertificateOpenError";

        public const string SCANNER_WI_FI_CONNECT_BOTTOM_SHEET_INFO_MANUAL_CONNECTION_BUTTON = "ScannerWiFiConnect.BottomSheetInfo.ManualConnection.Button";

        public const string SCANNER_WI_FI_CONNECT_MENU_MANUAL_CONNECTION = "ScannerWiFiConnect.Menu.ManualConnection";

        public const string SCANNER_WI_FI_CONNECT_TURNED_OFF_DIALOG_TITLE = "ScannerWiFiConnect.WifiTurnedOffDialog.Title";

        public const string SCANNER_WI_FI_CONNECT_RAY_TURNED_OFF_DIALOG_MESSAGE = "ScannerWiFiConnect.Ray.WifiTurnedOffDialog.Message";

        public const string SCANNER_WI_FI_CONNECT_ALRINOR_RTC_TURNED_OFF_DIALOG_MESSAGE = "ScannerWiFiConnect.AlrinorRtc.WifiTurnedOffDialog.Message";

        public const string SCANNER_WI_FI_CONNECT_BOTTOM_SHEET_OPEN_SETTINGS = "ScannerWiFiConnect.BottomSheet.OpenSettings";

        public const string SCANNER_WI_FI_CONNECT_LOCATION_TURNED_OFF_DIALOG_TITLE = "ScannerWiFiConnect.LocationTurnedOff.Dialog.Title";

        public const string SCANNER_WI_FI_CONNECT_LOCATION_TURNED_OFF_DIALOG_MESSAGE = "ScannerWiFiConnect.LocationTurnedOff.Dialog.Message";

        public const string SCANNER_SCANNING_STOP = "Scanner.Scanning.Stop";

        public const string SCANNER_NEW_SCAN = "Scanner.NewScan";

        public const string SCANNER_SCAN_NAME_TITLE = "Scanner.ScanName.Title";

        public const string SCANNER_BUSY_BOTTOM_SHEET_HEADER = "ScannerBusyBottomSheet.Header";

        public const string SCANNER_BUSY_BOTTOM_SHEET_BUTTON = "ScannerBusyBottomSheet.Button";

        public const string SCANNER_CONNECT_UNSUCCESSFUL_MESSAGE = "ScannerConnect.Unsuccessful.Message";

        public const string SOCIAL_AUTH_ERROR_NO_MA_ACCOUNT_HEADER = "SocialAuthError.NoMaAccount.Header";

        public const string SOCIAL_AUTH_ERROR_NO_MA_ACCOUNT_MESSAGE = "SocialAuthError.NoMaAccount.Message";

        public const string SOCIAL_AUTH_ERROR_PROVIDER_ERROR_HEADER = "SocialAuthError.ProviderError.Header";

        public const string SOCIAL_AUTH_ERROR_PROVIDER_ERROR_MESSAGE = "SocialAuthError.ProviderError.Message";

        public const string SOCIAL_AUTH_ERROR_COMMON_HEADER = "SocialAuthError.Common.Header";

        public const string SOCIAL_AUTH_ERROR_COMMON_MESSAGE = "SocialAuthError.Common.Message";

        public const string SOCIAL_AUTH_ERROR_REGISTER_ON_MA_BUTTON = "SocialAuthError.RegisterOnMaButton";

        public const string SNACKBAR_STATE_NO_INTERNET = "Snackbar.State.NoInternet";

        public const string STUDIO_DETAILS_SUBVERSION_INSTALLATIONS_ACTIVATED_HINT = "StudioDetails.SubversionInstallationsActivatedHint";

        public const string SUPPORT_NEW_TICKET_INFO_LABEL = "Support.NewTicket.InfoLabel";

        public const string SUPPORT_TICKET_ATTACHMENT_UPLOAD_DIALOG_TITLE = "Support.TicketAttachmentUploadDialog.Title";

        public const string SUPPORT_TICKET_ATTACHMENT_UPLOAD_DIALOG_MESSAGE = "Support.TicketAttachmentUploadDialog.Message";

        public const string SUPPORT_TICKET_ATTACHMENT_UPLOAD_DIALOG_POSITIVE_BUTTON = "Support.TicketAttachmentUploadDialog.PositiveButton";

        public const string SUPPORT_TICKET_ATTACHMENT_CANNOT_OPEN_ERROR = "Support.TicketAttachment.CannotOpenError";

        public const string SUPPORT_TICKET_ATTACHMENT_TOO_BIG_MESSAGE = "Support.TicketAttachment.TooBigMessage";

        public const string SUPPORT_TICKET_NEW_TICKET_TITLE = "Support.Ticket.NewTicketTitle";

        public const string SUPPORT_ATTACHMENTS_ADD_SUCCESSFUL_DIALOG_TITLE = "Support.AddAttachmentsSuccessfulDialog.Title";

        public const string SUPPORT_ATTACHMENTS_ADD_SUCCESSFUL_DIALOG_MESSAGE = "Support.AddAttachmentsSuccessfulDialog.Message";

        public const string SUPPORT_BLOCK_TITLE = "SupportBlock.Title";

        public const string SUPPORT_BLOCK_IDEA_TITLE = "SupportBlock.Idea.Title";

        public const string SUPPORT_BLOCK_IDEA_DETAILS = "SupportBlock.Idea.Details";

        public const string SUPPORT_BLOCK_HELP_TITLE = "SupportBlock.Help.Title";

        public const string SUPPORT_BLOCK_HELP_DETAILS = "SupportBlock.Help.Details";

        public const string SUPPORT_TICKETS_TITLE = "SupportTickets.Title";

        public const string SUPPORT_TICKETS_NEW_REQUEST = "SupportTickets.NewRequest";

        public const string SUPPORT_TICKETS_NEW_REQUEST_PAD = "SupportTickets.NewRequest.Pad";

        public const string SUPPORT_TICKETS_SELECT_CONVERSATION_TITLE = "SupportTickets.SelectConversation.Title";

        public const string SUPPORT_TICKETS_NO_CONVERSATIONS_TITLE = "SupportTickets.NoConversations.Title";

        public const string UNAUTHORIZED_ERROR_DIALOG_TITLE = "UnauthorizedError.Dialog.Title";

        public const string UNAUTHORIZED_ERROR_DIALOG_MESSAGE = "UnauthorizedError.Dialog.Message";

        public const string VALIDATION_EMAIL_CANNOT_BE_BLANK = "Validation.Email.CannotBeBlank";

        public const string VALIDATION_EMAIL_WRONG_FORMAT = "Validation.Email.WrongFormat";

        public const string VALIDATION_PASSWORD_CANNOT_BE_BLANK = "Validation.Password.CannotBeBlank";

        public const string VALIDATION_CONFIRM_PASSWORD_CANNOT_BE_BLANK = "Validation.ConfirmPassword.CannotBeBlank";

        public const string VALIDATION_NEW_PASSWORD_AND_CONFIRM_PASSWORD_NOT_EQUAL = "Validation.NewPasswordAndConfirmPassword.NotEqual";

        public const string VIEW_MODEL_BUSINESS_EXCEPTION_NO_NETWORK = "ViewModel.BusinessException.NoNetwork";

        public const string VIEW_MODEL_BUSINESS_EXCEPTION_COMMON_ERROR = "ViewModel.BusinessException.CommonError";

        public const string VIEW_MODEL_EXCEPTION_UNKNOWN_ERROR = "ViewModel.Exception.UnknownError";
    }
}
