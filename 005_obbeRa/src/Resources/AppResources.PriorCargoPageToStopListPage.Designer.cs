namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string PriorCargoPage_EmptyCompartmentButtonText {
            get {
                return ResourceManager.GetString("PriorCargoPage_EmptyCompartmentButtonText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_EmptyTruckConfirmText {
            get {
                return ResourceManager.GetString("PriorCargoPage_EmptyTruckConfirmText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_EmptyVehicleButtonText {
            get {
                return ResourceManager.GetString("PriorCargoPage_EmptyVehicleButtonText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_LastProductLabelText {
            get {
                return ResourceManager.GetString("PriorCargoPage_LastProductLabelText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_NewItemNotBulkAlertTextFormat {
            get {
                return ResourceManager.GetString("PriorCargoPage_NewItemNotBulkAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_NoPriorCargoLabelText {
            get {
                return ResourceManager.GetString("PriorCargoPage_NoPriorCargoLabelText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_NoProductsInCompartmentLabelText {
            get {
                return ResourceManager.GetString("PriorCargoPage_NoProductsInCompartmentLabelText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_RemoveCompartmentItemConfirmTextFormat {
            get {
                return ResourceManager.GetString("PriorCargoPage_RemoveCompartmentItemConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_RetainedBOLConfirmTextFormat {
            get {
                return ResourceManager.GetString("PriorCargoPage_RetainedBOLConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_RetainedQuantityLabelText {
            get {
                return ResourceManager.GetString("PriorCargoPage_RetainedQuantityLabelText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_Title {
            get {
                return ResourceManager.GetString("PriorCargoPage_Title", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_TrackBOLPromptTextFormat {
            get {
                return ResourceManager.GetString("PriorCargoPage_TrackBOLPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_TruckIsEmptyLabelText {
            get {
                return ResourceManager.GetString("PriorCargoPage_TruckIsEmptyLabelText", resourceCulture);
            }
        }
        
        internal static string ProductSearchPage_AddProductConfirmText {
            get {
                return ResourceManager.GetString("ProductSearchPage_AddProductConfirmText", resourceCulture);
            }
        }
        
        internal static string ProductSearchPage_MissingCustomerErrorMessage {
            get {
                return ResourceManager.GetString("ProductSearchPage_MissingCustomerErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProductSearchPage_ProductCountString {
            get {
                return ResourceManager.GetString("ProductSearchPage_ProductCountString", resourceCulture);
            }
        }
        
        internal static string ProductSearchPage_SearchErrorAlertText {
            get {
                return ResourceManager.GetString("ProductSearchPage_SearchErrorAlertText", resourceCulture);
            }
        }
        
        internal static string ProductSearchPage_SearchingLoadingText {
            get {
                return ResourceManager.GetString("ProductSearchPage_SearchingLoadingText", resourceCulture);
            }
        }
        
        internal static string ProductSearchPage_Title {
            get {
                return ResourceManager.GetString("ProductSearchPage_Title", resourceCulture);
            }
        }
        
        internal static string RegisterSelectorPopup_MeterAddressLabelText {
            get {
                return ResourceManager.GetString("RegisterSelectorPopup_MeterAddressLabelText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_Barcode_InvalidQuantityAlertText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_Barcode_InvalidQuantityAlertText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_CannotDeleteAlertText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_CannotDeleteAlertText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_DeleteBatchConfirmText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_DeleteBatchConfirmText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_EmptyBatchNumberAlertText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_EmptyBatchNumberAlertText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_EmptyBatchValueAlertTitle {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_EmptyBatchValueAlertTitle", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_EnterBatchNumberPromptText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_EnterBatchNumberPromptText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_EnterQuantityPromptText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_EnterQuantityPromptText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_QuantityPromptText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_QuantityPromptText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_SerialNumberHelperText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_SerialNumberHelperText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_SerialNumberHintText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_SerialNumberHintText", resourceCulture);
            }
        }
        
        internal static string SerializedPackagedDeliveryPage_ZeroQuantityAlertText {
            get {
                return ResourceManager.GetString("SerializedPackagedDeliveryPage_ZeroQuantityAlertText", resourceCulture);
            }
        }
        
        internal static string SerializedPackageDelivery_EnterManuallyAlertText {
            get {
                return ResourceManager.GetString("SerializedPackageDelivery_EnterManuallyAlertText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_CannotChangeCompanyCodeHelperText {
            get {
                return ResourceManager.GetString("SettingsPage_CannotChangeCompanyCodeHelperText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_CannotChangeServerHelperText {
            get {
                return ResourceManager.GetString("SettingsPage_CannotChangeServerHelperText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_DefaultCompanyCodeHelperText {
            get {
                return ResourceManager.GetString("SettingsPage_DefaultCompanyCodeHelperText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_DefaultMobileHubServerHelperText {
            get {
                return ResourceManager.GetString("SettingsPage_DefaultMobileHubServerHelperText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_DisableWiFiAlertText {
            get {
                return ResourceManager.GetString("SettingsPage_DisableWiFiAlertText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_DownloadingMapsPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_DownloadingMapsPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_EnableCompanyCodePrompt {
            get {
                return ResourceManager.GetString("SettingsPage_EnableCompanyCodePrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_EnableServerUrlPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_EnableServerUrlPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_FindingPrintersPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_FindingPrintersPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_InvalidObcAddressMessage {
            get {
                return ResourceManager.GetString("SettingsPage_InvalidObcAddressMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_InvalidUrlAlertMessage {
            get {
                return ResourceManager.GetString("SettingsPage_InvalidUrlAlertMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_InvalidUrlAlertTitle {
            get {
                return ResourceManager.GetString("SettingsPage_InvalidUrlAlertTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ManualModePinPromptMessage {
            get {
                return ResourceManager.GetString("SettingsPage_ManualModePinPromptMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MapsPageTitle {
            get {
                return ResourceManager.GetString("SettingsPage_MapsPageTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Menu_ChangeLanguage {
            get {
                return ResourceManager.GetString("SettingsPage_Menu_ChangeLanguage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Menu_ChangeLanguageTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Menu_ChangeLanguageTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Menu_ClosePagePromptText {
            get {
                return ResourceManager.GetString("SettingsPage_Menu_ClosePagePromptText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Menu_SaveSettings {
            get {
                return ResourceManager.GetString("SettingsPage_Menu_SaveSettings", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Menu_ScanConfigBarcode {
            get {
                return ResourceManager.GetString("SettingsPage_Menu_ScanConfigBarcode", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_DefaultObcIpHelper {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_DefaultObcIpHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_NoFlowTimerHelper {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_NoFlowTimerHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_NoFlowTimerHint {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_NoFlowTimerHint", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_ObcAddressHint {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_ObcAddressHint", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_ObcIpHelper {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_ObcIpHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_ObcMacAddressPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_ObcMacAddressPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_ObcPickerTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_ObcPickerTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_ObcServiceVersionPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_ObcServiceVersionPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_TruckHotspotHelper {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_TruckHotspotHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_TruckHotspotHint {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_TruckHotspotHint", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_TruckHotspotPasswordHelper {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_TruckHotspotPasswordHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_TruckHotspotPasswordHint {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_TruckHotspotPasswordHint", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Meter_UsePumpAndPrintPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_Meter_UsePumpAndPrintPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MeterPageTitle {
            get {
                return ResourceManager.GetString("SettingsPage_MeterPageTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MeterTestResults {
            get {
                return ResourceManager.GetString("SettingsPage_MeterTestResults", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MissingCompanyCodeValidationMessage {
            get {
                return ResourceManager.GetString("SettingsPage_MissingCompanyCodeValidationMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MissingCompanyCodeValidationTitle {
            get {
                return ResourceManager.GetString("SettingsPage_MissingCompanyCodeValidationTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MissingServerValidationMessage {
            get {
                return ResourceManager.GetString("SettingsPage_MissingServerValidationMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_MissingServerValidationTitle {
            get {
                return ResourceManager.GetString("SettingsPage_MissingServerValidationTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_NoNetworksFoundMessage {
            get {
                return ResourceManager.GetString("SettingsPage_NoNetworksFoundMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_NoNetworksFoundTitle {
            get {
                return ResourceManager.GetString("SettingsPage_NoNetworksFoundTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_NoPrintersFoundAlertMessage {
            get {
                return ResourceManager.GetString("SettingsPage_NoPrintersFoundAlertMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_NoPrintersFoundAlertTitle {
            get {
                return ResourceManager.GetString("SettingsPage_NoPrintersFoundAlertTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_NoPrinterTestPageMessage {
            get {
                return ResourceManager.GetString("SettingsPage_NoPrinterTestPageMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_NoPrinterTestPageTitle {
            get {
                return ResourceManager.GetString("SettingsPage_NoPrinterTestPageTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ObcAddressPromptText {
            get {
                return ResourceManager.GetString("SettingsPage_ObcAddressPromptText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ObcDiagnosticsPageErrorMessage {
            get {
                return ResourceManager.GetString("SettingsPage_ObcDiagnosticsPageErrorMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ObcDiagnosticsPageErrorTitle {
            get {
                return ResourceManager.GetString("SettingsPage_ObcDiagnosticsPageErrorTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_OtherObcAddressTitle {
            get {
                return ResourceManager.GetString("SettingsPage_OtherObcAddressTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Printer_PrinterHelper {
            get {
                return ResourceManager.GetString("SettingsPage_Printer_PrinterHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Printer_PrinterLabelText {
            get {
                return ResourceManager.GetString("SettingsPage_Printer_PrinterLabelText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Printer_SelectPickerTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Printer_SelectPickerTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_PrinterPageTitle {
            get {
                return ResourceManager.GetString("SettingsPage_PrinterPageTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_PurgeDataPromptMessage {
            get {
                return ResourceManager.GetString("SettingsPage_PurgeDataPromptMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_PurgeDataPromptTitle {
            get {
                return ResourceManager.GetString("SettingsPage_PurgeDataPromptTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_RaptorUrlHelper {
            get {
                return ResourceManager.GetString("SettingsPage_RaptorUrlHelper", resourceCulture);
            }
        }
        
        internal static string SettingsPage_RaptorUrlHint {
            get {
                return ResourceManager.GetString("SettingsPage_RaptorUrlHint", resourceCulture);
            }
        }
        
        internal static string SettingsPage_RefreshingMapListPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_RefreshingMapListPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_REFRESHText {
            get {
                return ResourceManager.GetString("SettingsPage_REFRESHText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_RESULTSText {
            get {
                return ResourceManager.GetString("SettingsPage_RESULTSText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_RunningTest {
            get {
                return ResourceManager.GetString("SettingsPage_RunningTest", resourceCulture);
            }
        }
        
        internal static string SettingsPage_SaveServerUrlErrorAlertMessage {
            get {
                return ResourceManager.GetString("SettingsPage_SaveServerUrlErrorAlertMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ScanningForNetworksPrompt {
            get {
                return ResourceManager.GetString("SettingsPage_ScanningForNetworksPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsPage_SelectWiFiNetworkActionSheetTitle {
            get {
                return ResourceManager.GetString("SettingsPage_SelectWiFiNetworkActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Server_AppLanguageSectionTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Server_AppLanguageSectionTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Server_CompanyInfoSectionTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Server_CompanyInfoSectionTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Server_SelectLanguagePickerTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Server_SelectLanguagePickerTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Server_VehicleInfoSectionTitle {
            get {
                return ResourceManager.GetString("SettingsPage_Server_VehicleInfoSectionTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ServerPageTitle {
            get {
                return ResourceManager.GetString("SettingsPage_ServerPageTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_ServerUrlTestFailureMessage {
            get {
                return ResourceManager.GetString("SettingsPage_ServerUrlTestFailureMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_TestPageErrorAlertMessage {
            get {
                return ResourceManager.GetString("SettingsPage_TestPageErrorAlertMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_TestPageErrorAlertTitle {
            get {
                return ResourceManager.GetString("SettingsPage_TestPageErrorAlertTitle", resourceCulture);
            }
        }
        
        internal static string SettingsPage_TestPagePrintErrorMessage {
            get {
                return ResourceManager.GetString("SettingsPage_TestPagePrintErrorMessage", resourceCulture);
            }
        }
        
        internal static string SettingsPage_TestPageSuccessPromptText {
            get {
                return ResourceManager.GetString("SettingsPage_TestPageSuccessPromptText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_TESTText {
            get {
                return ResourceManager.GetString("SettingsPage_TESTText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Title {
            get {
                return ResourceManager.GetString("SettingsPage_Title", resourceCulture);
            }
        }
        
        internal static string SettingsPage_TruckNameHelperText {
            get {
                return ResourceManager.GetString("SettingsPage_TruckNameHelperText", resourceCulture);
            }
        }
        
        internal static string SettingsPage_UseCustomUrl {
            get {
                return ResourceManager.GetString("SettingsPage_UseCustomUrl", resourceCulture);
            }
        }
        
        internal static string SettingsPage_UseSaasUrl {
            get {
                return ResourceManager.GetString("SettingsPage_UseSaasUrl", resourceCulture);
            }
        }
        
        internal static string SetupInformation_InvalidCompanyConfigBarcode {
            get {
                return ResourceManager.GetString("SetupInformation_InvalidCompanyConfigBarcode", resourceCulture);
            }
        }
        
        internal static string SetupInformation_InvalidConfigBarcode {
            get {
                return ResourceManager.GetString("SetupInformation_InvalidConfigBarcode", resourceCulture);
            }
        }
        
        internal static string SetupInformation_InvalidTruckConfigBarcode {
            get {
                return ResourceManager.GetString("SetupInformation_InvalidTruckConfigBarcode", resourceCulture);
            }
        }
        
        internal static string SignaturePage_EmptySignatureAlertText {
            get {
                return ResourceManager.GetString("SignaturePage_EmptySignatureAlertText", resourceCulture);
            }
        }
        
        internal static string SignaturePage_EmptySignatureAlertTitle {
            get {
                return ResourceManager.GetString("SignaturePage_EmptySignatureAlertTitle", resourceCulture);
            }
        }
        
        internal static string SignaturePage_RotatePromptText {
            get {
                return ResourceManager.GetString("SignaturePage_RotatePromptText", resourceCulture);
            }
        }
        
        internal static string SignaturePage_SaveSignatureConfirmText {
            get {
                return ResourceManager.GetString("SignaturePage_SaveSignatureConfirmText", resourceCulture);
            }
        }
        
        internal static string SignaturePage_SaveSignatureConfirmTitle {
            get {
                return ResourceManager.GetString("SignaturePage_SaveSignatureConfirmTitle", resourceCulture);
            }
        }
        
        internal static string SignaturePage_SignatureErrorAlertText {
            get {
                return ResourceManager.GetString("SignaturePage_SignatureErrorAlertText", resourceCulture);
            }
        }
        
        internal static string SignaturePage_Title {
            get {
                return ResourceManager.GetString("SignaturePage_Title", resourceCulture);
            }
        }
        
        internal static string StickReading_Validation_NonNumber {
            get {
                return ResourceManager.GetString("StickReading_Validation_NonNumber", resourceCulture);
            }
        }
        
        internal static string StickReadingListPage_Title {
            get {
                return ResourceManager.GetString("StickReadingListPage_Title", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_AfterReadingHintText {
            get {
                return ResourceManager.GetString("StickReadingPage_AfterReadingHintText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_BeforeReadingHintText {
            get {
                return ResourceManager.GetString("StickReadingPage_BeforeReadingHintText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_FractionsPickerTitle {
            get {
                return ResourceManager.GetString("StickReadingPage_FractionsPickerTitle", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_InvalidStickReadingAlertText {
            get {
                return ResourceManager.GetString("StickReadingPage_InvalidStickReadingAlertText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_InvalidStickReadingAlertTitle {
            get {
                return ResourceManager.GetString("StickReadingPage_InvalidStickReadingAlertTitle", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_ReadingHelperText {
            get {
                return ResourceManager.GetString("StickReadingPage_ReadingHelperText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_TankDescriptionHelperText {
            get {
                return ResourceManager.GetString("StickReadingPage_TankDescriptionHelperText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_TankDescriptionHintText {
            get {
                return ResourceManager.GetString("StickReadingPage_TankDescriptionHintText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_TankIdHelperText {
            get {
                return ResourceManager.GetString("StickReadingPage_TankIdHelperText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_TankIdHintText {
            get {
                return ResourceManager.GetString("StickReadingPage_TankIdHintText", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Title {
            get {
                return ResourceManager.GetString("StickReadingPage_Title", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_ToStringFormat {
            get {
                return ResourceManager.GetString("StickReadingPage_ToStringFormat", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Validation_AfterNotLess {
            get {
                return ResourceManager.GetString("StickReadingPage_Validation_AfterNotLess", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Validation_AfterNotNumber {
            get {
                return ResourceManager.GetString("StickReadingPage_Validation_AfterNotNumber", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Validation_BeforeNotLess {
            get {
                return ResourceManager.GetString("StickReadingPage_Validation_BeforeNotLess", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Validation_BeforeNotNumber {
            get {
                return ResourceManager.GetString("StickReadingPage_Validation_BeforeNotNumber", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Validation_ErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("StickReadingPage_Validation_ErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_Validation_TankIdRequired {
            get {
                return ResourceManager.GetString("StickReadingPage_Validation_TankIdRequired", resourceCulture);
            }
        }
        
        internal static string StickReadingPage_WaterHelperText {
            get {
                return ResourceManager.GetString("StickReadingPage_WaterHelperText", resourceCulture);
            }
        }
        
        internal static string StickReadings_AfterNotGreaterThanBeforeTextFormat {
            get {
                return ResourceManager.GetString("StickReadings_AfterNotGreaterThanBeforeTextFormat", resourceCulture);
            }
        }
        
        internal static string StickReadings_BeforeNotGreaterThanAfterTextFormat {
            get {
                return ResourceManager.GetString("StickReadings_BeforeNotGreaterThanAfterTextFormat", resourceCulture);
            }
        }
        
        internal static string StickReadingsListPage_DeleteConfirmText {
            get {
                return ResourceManager.GetString("StickReadingsListPage_DeleteConfirmText", resourceCulture);
            }
        }
        
        internal static string StopListMapPage_NavigationErrorMessage {
            get {
                return ResourceManager.GetString("StopListMapPage_NavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string StopListMapPage_Title {
            get {
                return ResourceManager.GetString("StopListMapPage_Title", resourceCulture);
            }
        }
        
        internal static string StopListPage_ActivityCompletedAtToastMessage {
            get {
                return ResourceManager.GetString("StopListPage_ActivityCompletedAtToastMessage", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_BlendConfirmText {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_BlendConfirmText", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_BlendConfirmTitle {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_BlendConfirmTitle", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_EnterAmountPromptText {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_EnterAmountPromptText", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_EnterAmountPromptTitle {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_EnterAmountPromptTitle", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_PreBlendButton {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_PreBlendButton", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_SelectBlendPickerTitle {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_SelectBlendPickerTitle", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddLoad_SplashBlendButton {
            get {
                return ResourceManager.GetString("StopListPage_AddLoad_SplashBlendButton", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddOrderLoadingMessage {
            get {
                return ResourceManager.GetString("StopListPage_AddOrderLoadingMessage", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_ByCustomer {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_ByCustomer", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_ByOrder {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_ByOrder", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CanAddCustomerOnCreditHoldAlertTextFormat {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CanAddCustomerOnCreditHoldAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CanAddCustomerOnCreditHoldAlertTitle {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CanAddCustomerOnCreditHoldAlertTitle", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CODCOnfirmMessage {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CODCOnfirmMessage", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CODConfirmTitle {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CODConfirmTitle", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CopyDetailsConfirmMessage {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CopyDetailsConfirmMessage", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CopyDetailsConfirmTitle {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CopyDetailsConfirmTitle", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CreateNewOrderErrorAlertText {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CreateNewOrderErrorAlertText", resourceCulture);
            }
        }
        
        internal static string StopListPage_AddStop_CreatingOrderLoadingMessage {
            get {
                return ResourceManager.GetString("StopListPage_AddStop_CreatingOrderLoadingMessage", resourceCulture);
            }
        }
    }
}
