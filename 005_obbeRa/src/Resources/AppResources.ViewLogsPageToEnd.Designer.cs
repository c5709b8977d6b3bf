namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string ViewLogsPage_DeleteLogsConfirmMessage {
            get {
                return ResourceManager.GetString("ViewLogsPage_DeleteLogsConfirmMessage", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_DeleteLogsConfirmTitle {
            get {
                return ResourceManager.GetString("ViewLogsPage_DeleteLogsConfirmTitle", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_Filter_DateFormat {
            get {
                return ResourceManager.GetString("ViewLogsPage_Filter_DateFormat", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_Filter_DurationHintText {
            get {
                return ResourceManager.GetString("ViewLogsPage_Filter_DurationHintText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_Filter_StartDateHintText {
            get {
                return ResourceManager.GetString("ViewLogsPage_Filter_StartDateHintText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_Filter_StartTimeHintText {
            get {
                return ResourceManager.GetString("ViewLogsPage_Filter_StartTimeHintText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_LogLevelFilterPickerHintText {
            get {
                return ResourceManager.GetString("ViewLogsPage_LogLevelFilterPickerHintText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_PickLogLevelActionSheetTitle {
            get {
                return ResourceManager.GetString("ViewLogsPage_PickLogLevelActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_ShareCommandConfirmText {
            get {
                return ResourceManager.GetString("ViewLogsPage_ShareCommandConfirmText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_ShareEntireLog {
            get {
                return ResourceManager.GetString("ViewLogsPage_ShareEntireLog", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_ShareFilteredLog {
            get {
                return ResourceManager.GetString("ViewLogsPage_ShareFilteredLog", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_ShareLogsErrorAlertText {
            get {
                return ResourceManager.GetString("ViewLogsPage_ShareLogsErrorAlertText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_Title {
            get {
                return ResourceManager.GetString("ViewLogsPage_Title", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_ViewEntireMessageLabelText {
            get {
                return ResourceManager.GetString("ViewLogsPage_ViewEntireMessageLabelText", resourceCulture);
            }
        }
        
        internal static string ViewLogsPage_ViewMessageAlertTitle {
            get {
                return ResourceManager.GetString("ViewLogsPage_ViewMessageAlertTitle", resourceCulture);
            }
        }
        
        internal static string WethosingSummaryPage_RefillAssetErrorAlertText {
            get {
                return ResourceManager.GetString("WethosingSummaryPage_RefillAssetErrorAlertText", resourceCulture);
            }
        }
        
        internal static string WethosingSummaryPage_RefillConfirmText {
            get {
                return ResourceManager.GetString("WethosingSummaryPage_RefillConfirmText", resourceCulture);
            }
        }
        
        internal static string WethosingSummaryPage_RefillConfirmTitle {
            get {
                return ResourceManager.GetString("WethosingSummaryPage_RefillConfirmTitle", resourceCulture);
            }
        }
        
        internal static string WethosingSummaryPage_Title {
            get {
                return ResourceManager.GetString("WethosingSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string WethosingViewModel_EditAssetReadingPromptTextFormat {
            get {
                return ResourceManager.GetString("WethosingViewModel_EditAssetReadingPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string WethosingViewModel_EditReadingActionSheetTitle {
            get {
                return ResourceManager.GetString("WethosingViewModel_EditReadingActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string WethosingViewModel_NotANumberAlertText {
            get {
                return ResourceManager.GetString("WethosingViewModel_NotANumberAlertText", resourceCulture);
            }
        }
        
        internal static string WethosingViewModel_OverridePromptText {
            get {
                return ResourceManager.GetString("WethosingViewModel_OverridePromptText", resourceCulture);
            }
        }
        
        internal static string WethosingViewModel_OverridePromptTitle {
            get {
                return ResourceManager.GetString("WethosingViewModel_OverridePromptTitle", resourceCulture);
            }
        }
        
        internal static string WethosingViewModel_PumpDurationStringFormat {
            get {
                return ResourceManager.GetString("WethosingViewModel_PumpDurationStringFormat", resourceCulture);
            }
        }
        
        internal static string BackOrderQuantityPopupTitle => ResourceManager.GetString("BackOrderQuantityPopupTitle", resourceCulture);
        
        internal static string CPLLeaseError_Alert_Message_1 => ResourceManager.GetString("CPLLeaseError_Alert_Message_1", resourceCulture);
        
        internal static string CPLLeaseError_Alert_Message_2 => ResourceManager.GetString("CPLLeaseError_Alert_Message_2", resourceCulture);
        
        internal static string CPLLeaseLocalErrorInteraction_DetailedError => ResourceManager.GetString("CPLLeaseLocalErrorInteraction_DetailedError", resourceCulture);
        
        internal static string CompletingOrdersLoadingMessageResource => ResourceManager.GetString("CompletingOrdersLoadingMessageResource", resourceCulture);
        
        internal static string EndplateSubmitter_Web_Error_Saving_Endplates => ResourceManager.GetString("EndplateSubmitter_Web_Error_Saving_Endplates", resourceCulture);
        
        internal static string Error => ResourceManager.GetString("Error", resourceCulture);
        
        internal static string ErrorTitle => ResourceManager.GetString("ErrorTitle", resourceCulture);
        
        internal static string FindTripPage_FailedOdometerPostAlertText => ResourceManager.GetString("FindTripPage_FailedOdometerPostAlertText", resourceCulture);
        
        internal static string Global_Asset => ResourceManager.GetString("Global_Asset", resourceCulture);
        
        internal static string Global_Attention => ResourceManager.GetString("Global_Attention", resourceCulture);
        
        internal static string Global_BarcodeInvalid => ResourceManager.GetString("Global_BarcodeInvalid", resourceCulture);
        
        internal static string Global_CancelButton => ResourceManager.GetString("Global_CancelButton", resourceCulture);
        
        internal static string Global_CloseButton => ResourceManager.GetString("Global_CloseButton", resourceCulture);
        
        internal static string Global_Confirmation => ResourceManager.GetString("Global_Confirmation", resourceCulture);
        
        internal static string Global_ContinueText => ResourceManager.GetString("Global_ContinueText", resourceCulture);
        
        internal static string Global_Done => ResourceManager.GetString("Global_Done", resourceCulture);
        
        internal static string Global_EntryCompleted => ResourceManager.GetString("Global_EntryCompleted", resourceCulture);
        
        internal static string Global_Error_Title => ResourceManager.GetString("Global_Error_Title", resourceCulture);
        
        internal static string Global_Failed => ResourceManager.GetString("Global_Failed", resourceCulture);
        
        internal static string Global_MeterConnectionError_DevicePoorConnectivityRecommendation => ResourceManager.GetString("Global_MeterConnectionError_DevicePoorConnectivityRecommendation", resourceCulture);
        
        internal static string Global_MeterConnectionLostText => ResourceManager.GetString("Global_MeterConnectionLostText", resourceCulture);
        
        internal static string Global_MeterConnectionReconnectRecommendation => ResourceManager.GetString("Global_MeterConnectionReconnectRecommendation", resourceCulture);
        
        internal static string Global_MeterPartialData => ResourceManager.GetString("Global_MeterPartialData", resourceCulture);
        
        internal static string Global_MobileFormsLoadFormError => ResourceManager.GetString("Global_MobileFormsLoadFormError", resourceCulture);
        
        internal static string Global_NotValidResult => ResourceManager.GetString("Global_NotValidResult", resourceCulture);
        
        internal static string Global_Notice => ResourceManager.GetString("Global_Notice", resourceCulture);
        
        internal static string Global_OK => ResourceManager.GetString("Global_Ok", resourceCulture);
        
        internal static string Global_OkButtonText => ResourceManager.GetString("Global_OkButtonText", resourceCulture);
        
        internal static string Global_Oops => ResourceManager.GetString("Global_Oops", resourceCulture);
        
        internal static string Global_Order => ResourceManager.GetString("Global_Order", resourceCulture);
        
        internal static string Global_PleaseCallSupport => ResourceManager.GetString("Global_PleaseCallSupport", resourceCulture);
        
        internal static string Iboxui_ManualSaleEntry => ResourceManager.GetString("Iboxui_ManualSaleEntry", resourceCulture);
        
        internal static string IconName_exclamation_circle => ResourceManager.GetString("IconName_exclamation_circle", resourceCulture);
        
        internal static string InvalidOrEmptyBarcode => ResourceManager.GetString("InvalidOrEmptyBarcode", resourceCulture);
        
        internal static string LoadPage_DialPromptText => ResourceManager.GetString("LoadPage_DialPromptText", resourceCulture);
        
        internal static string LoadPage_GetTerminalForAddressPickerTitle => ResourceManager.GetString("LoadPage_GetTerminalForAddressPickerTitle", resourceCulture);
        
        internal static string LoadPage_GetTerminalForPhonePickerTitle => ResourceManager.GetString("LoadPage_GetTerminalForPhonePickerTitle", resourceCulture);
        
        internal static string LoadPage_InvLocPickerTitle => ResourceManager.GetString("LoadPage_InvLocPickerTitle", resourceCulture);
        
        internal static string LoadPage_Title => ResourceManager.GetString("LoadPage_Title", resourceCulture);
        
        internal static string MainPage_CPL_WillSubmitLeases => ResourceManager.GetString("MainPage_CPL_WillSubmitLeases", resourceCulture);
        
        internal static string MainPage_SwitchTrip_UndeliveredOrderErrorText => ResourceManager.GetString("MainPage_SwitchTrip_UndeliveredOrderErrorText", resourceCulture);
        
        internal static string Message_ActiveTripDoesNotMatchSelectedLoad => ResourceManager.GetString("Message_ActiveTripDoesNotMatchSelectedLoad", resourceCulture);
        
        internal static string MeteredDeliveryPage_AlertLoanException => ResourceManager.GetString("MeteredDeliveryPage_AlertLoanException", resourceCulture);
        
        internal static string MeteredDeliveryPage_AssetCreationSucceeded => ResourceManager.GetString("MeteredDeliveryPage_AssetCreationSucceeded", resourceCulture);
        
        internal static string MeteredDeliveryPage_ConfirmCloseMessage => ResourceManager.GetString("MeteredDeliveryPage_ConfirmCloseMessage", resourceCulture);
        
        internal static string MeteredDeliveryPage_ConfirmCloseMessageCompleted => ResourceManager.GetString("MeteredDeliveryPage_ConfirmCloseMessageCompleted", resourceCulture);
        
        internal static string MeteredDeliveryPage_ConfirmPickupCloseMessage => ResourceManager.GetString("MeteredDeliveryPage_ConfirmPickupCloseMessage", resourceCulture);
        
        internal static string MeteredDeliveryPage_ConfirmPickupCloseMessageCompleted => ResourceManager.GetString("MeteredDeliveryPage_ConfirmPickupCloseMessageCompleted", resourceCulture);
        
        internal static string MeteredDeliveryPage_CreatingWethousingActivity => ResourceManager.GetString("MeteredDeliveryPage_CreatingWethousingActivity", resourceCulture);
        
        internal static string MeteredDeliveryPage_ManualSaleCancelled => ResourceManager.GetString("MeteredDeliveryPage_ManualSaleCancelled", resourceCulture);
        
        internal static string MeteredDeliveryPage_ManualSaleChangeButton => ResourceManager.GetString("MeteredDeliveryPage_ManualSaleChangeButton", resourceCulture);
        
        internal static string MeteredDeliveryPage_ManualSaleConfirmFormat => ResourceManager.GetString("MeteredDeliveryPage_ManualSaleConfirmFormat", resourceCulture);
        
        internal static string MeteredDeliveryPage_MissingDataMessage => ResourceManager.GetString("MeteredDeliveryPage_MissingDataMessage", resourceCulture);
        
        internal static string MeteredDeliveryPage_NoBOLsForProductFound => ResourceManager.GetString("MeteredDeliveryPage_NoBOLsForProductFound", resourceCulture);
        
        internal static string MeteredDeliveryPage_NoPreviousFills => ResourceManager.GetString("MeteredDeliveryPage_NoPreviousFills", resourceCulture);
        
        internal static string MeteredDeliveryPage_NoUndeliveredAssets => ResourceManager.GetString("MeteredDeliveryPage_NoUndeliveredAssets", resourceCulture);
        
        internal static string MeteredDeliveryPage_OverLimitMessage => ResourceManager.GetString("MeteredDeliveryPage_OverLimitMessage", resourceCulture);
        
        internal static string MeteredDeliveryPage_PromptForNumberText => ResourceManager.GetString("MeteredDeliveryPage_PromptForNumberText", resourceCulture);
        
        internal static string MeteredDeliveryPage_UnitMaintenanceDueSingle => ResourceManager.GetString("MeteredDeliveryPage_UnitMaintenanceDueSingle", resourceCulture);
        
        internal static string MeteredDeliveryPage_UpdatingWethousingActivity => ResourceManager.GetString("MeteredDeliveryPage_UpdatingWethousingActivity", resourceCulture);
        
        internal static string MobileCalculated => ResourceManager.GetString("MobileCalculated", resourceCulture);
        
        internal static string MobileCompanyCode => ResourceManager.GetString("MobileCompanyCode", resourceCulture);
        
        internal static string NoStickReadings => ResourceManager.GetString("NoStickReadings", resourceCulture);
        
        internal static string OkButton => ResourceManager.GetString("OkButton", resourceCulture);
        
        internal static string OrderPage_DetailAlreadyScanned => ResourceManager.GetString("OrderPage_DetailAlreadyScanned", resourceCulture);
        
        internal static string OrderPage_ScannedAssetNotFound => ResourceManager.GetString("OrderPage_ScannedAssetNotFound", resourceCulture);
        
        internal static string OrderPage_ScannedBulkAlreadyScannedMessage => ResourceManager.GetString("OrderPage_ScannedBulkAlreadyScannedMessage", resourceCulture);
        
        internal static string OrderPage_ScannedBulkMultipleItemsError => ResourceManager.GetString("OrderPage_ScannedBulkMultipleItemsError", resourceCulture);
        
        internal static string OrderPage_ScannedBulkNotFound => ResourceManager.GetString("OrderPage_ScannedBulkNotFound", resourceCulture);
        
        internal static string OrderPage_ScannedPackageNotFound => ResourceManager.GetString("OrderPage_ScannedPackageNotFound", resourceCulture);
        
        internal static string RunningTests => ResourceManager.GetString("RunningTests", resourceCulture);
        
        internal static string Tandem_UnableToComplete_Button => ResourceManager.GetString("Tandem_UnableToComplete_Button", resourceCulture);
        
        internal static string Topaz_SignatureCaptureFailed => ResourceManager.GetString("Topaz_SignatureCaptureFailed", resourceCulture);
        
        internal static string Trip_EndTripSync_StillRunning => ResourceManager.GetString("Trip_EndTripSync_StillRunning", resourceCulture);
        
        internal static string Trip_NoTripCreated => ResourceManager.GetString("Trip_NoTripCreated", resourceCulture);
        
        internal static string solneRenASM_LoanedAssetStatusMessage => ResourceManager.GetString("solneRenASM_LoanedAssetStatusMessage", resourceCulture);
    }
}
