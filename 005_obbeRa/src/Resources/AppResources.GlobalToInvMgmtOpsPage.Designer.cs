namespace obbeRa.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class AppResources
    {
        internal static string Global_Invalid => ResourceManager.GetString("Global_Invalid", resourceCulture);

        internal static string Global_InvalidNumber => ResourceManager.GetString("Global_InvalidNumber", resourceCulture);

        internal static string Global_InvalidNumberAlertText => ResourceManager.GetString("Global_InvalidNumberAlertText", resourceCulture);

        internal static string Global_InvalidPhoneAlertTextFormat => ResourceManager.GetString("Global_InvalidPhoneAlertTextFormat", resourceCulture);

        internal static string Global_InvalidPIN => ResourceManager.GetString("Global_InvalidPIN", resourceCulture);

        internal static string Global_InvalidPinMessage => ResourceManager.GetString("Global_InvalidPinMessage", resourceCulture);

        internal static string Global_InvalidServerUrlTitle => ResourceManager.GetString("Global_InvalidServerUrlTitle", resourceCulture);

        internal static string Global_Item => ResourceManager.GetString("Global_Item", resourceCulture);

        internal static string Global_LastName => ResourceManager.GetString("Global_LastName", resourceCulture);

        internal static string Global_Loaded => ResourceManager.GetString("Global_Loaded", resourceCulture);

        internal static string Global_Loading => ResourceManager.GetString("Global_Loading", resourceCulture);

        internal static string Global_LogOut => ResourceManager.GetString("Global_LogOut", resourceCulture);

        internal static string Global_Manual => ResourceManager.GetString("Global_Manual", resourceCulture);

        internal static string Global_ManualModeEnabled => ResourceManager.GetString("Global_ManualModeEnabled", resourceCulture);

        internal static string Global_ManualModeInvalidPinMessage => ResourceManager.GetString("Global_ManualModeInvalidPinMessage", resourceCulture);

        internal static string Global_ManualModePromptMessage => ResourceManager.GetString("Global_ManualModePromptMessage", resourceCulture);

        internal static string Global_ManualModePromptTitle => ResourceManager.GetString("Global_ManualModePromptTitle", resourceCulture);

        internal static string Global_ManualModeUnauthorizedMessage => ResourceManager.GetString("Global_ManualModeUnauthorizedMessage", resourceCulture);

        internal static string Global_Menu => ResourceManager.GetString("Global_Menu", resourceCulture);

        internal static string Global_Meter => ResourceManager.GetString("Global_Meter", resourceCulture);

        internal static string Global_MeterTicketPrinter => ResourceManager.GetString("Global_MeterTicketPrinter", resourceCulture);

        internal static string Global_MissingData => ResourceManager.GetString("Global_MissingData", resourceCulture);

        internal static string Global_MissingOperation => ResourceManager.GetString("Global_MissingOperation", resourceCulture);

        internal static string Global_MissingProduct => ResourceManager.GetString("Global_MissingProduct", resourceCulture);

        internal static string Global_MissingRegister => ResourceManager.GetString("Global_MissingRegister", resourceCulture);

        internal static string Global_MobilePhone => ResourceManager.GetString("Global_MobilePhone", resourceCulture);

        internal static string Global_MobilePrinter => ResourceManager.GetString("Global_MobilePrinter", resourceCulture);

        internal static string Global_More => ResourceManager.GetString("Global_More", resourceCulture);

        internal static string Global_Multiple => ResourceManager.GetString("Global_Multiple", resourceCulture);

        internal static string Global_NavigationErrorMessage => ResourceManager.GetString("Global_NavigationErrorMessage", resourceCulture);

        internal static string Global_NavigationErrorTitle => ResourceManager.GetString("Global_NavigationErrorTitle", resourceCulture);

        internal static string Global_Next => ResourceManager.GetString("Global_Next", resourceCulture);

        internal static string Global_No => ResourceManager.GetString("Global_No", resourceCulture);

        internal static string Global_None => ResourceManager.GetString("Global_None", resourceCulture);

        internal static string Global_NoPhoneNumberAlertTitle => ResourceManager.GetString("Global_NoPhoneNumberAlertTitle", resourceCulture);

        internal static string Global_NotAuthorized => ResourceManager.GetString("Global_NotAuthorized", resourceCulture);

        internal static string Global_NotConnected => ResourceManager.GetString("Global_NotConnected", resourceCulture);

        internal static string Global_Notes => ResourceManager.GetString("Global_Notes", resourceCulture);

        internal static string Global_NotFound => ResourceManager.GetString("Global_NotFound", resourceCulture);

        internal static string Global_NotSet => ResourceManager.GetString("Global_NotSet", resourceCulture);

        internal static string Global_NotStartedYet => ResourceManager.GetString("Global_NotStartedYet", resourceCulture);

        internal static string Global_OBC => ResourceManager.GetString("Global_OBC", resourceCulture);

        internal static string Global_Of => ResourceManager.GetString("Global_Of", resourceCulture);

        internal static string Global_Ok => ResourceManager.GetString("Global_Ok", resourceCulture);

        internal static string Global_On => ResourceManager.GetString("Global_On", resourceCulture);

        internal static string Global_OnBoard => ResourceManager.GetString("Global_OnBoard", resourceCulture);

        internal static string Global_Operation => ResourceManager.GetString("Global_Operation", resourceCulture);

        internal static string Global_Optional => ResourceManager.GetString("Global_Optional", resourceCulture);

        internal static string Global_Or => ResourceManager.GetString("Global_Or", resourceCulture);

        internal static string Global_Other => ResourceManager.GetString("Global_Other", resourceCulture);

        internal static string Global_OtherPromptText => ResourceManager.GetString("Global_OtherPromptText", resourceCulture);

        internal static string Global_Password => ResourceManager.GetString("Global_Password", resourceCulture);

        internal static string Global_Pause => ResourceManager.GetString("Global_Pause", resourceCulture);

        internal static string Global_PhoneNotEnabledAlertText => ResourceManager.GetString("Global_PhoneNotEnabledAlertText", resourceCulture);

        internal static string Global_PhoneNotEnabledAlertTitle => ResourceManager.GetString("Global_PhoneNotEnabledAlertTitle", resourceCulture);

        internal static string Global_PickedUp => ResourceManager.GetString("Global_PickedUp", resourceCulture);

        internal static string Global_PinNumber => ResourceManager.GetString("Global_PinNumber", resourceCulture);

        internal static string Global_PINRequired => ResourceManager.GetString("Global_PINRequired", resourceCulture);

        internal static string Global_Price => ResourceManager.GetString("Global_Price", resourceCulture);

        internal static string Global_Primary => ResourceManager.GetString("Global_Primary", resourceCulture);

        internal static string Global_Print => ResourceManager.GetString("Global_Print", resourceCulture);

        internal static string Global_Printing => ResourceManager.GetString("Global_Printing", resourceCulture);

        internal static string Global_Product => ResourceManager.GetString("Global_Product", resourceCulture);

        internal static string Global_ProductNotFound => ResourceManager.GetString("Global_ProductNotFound", resourceCulture);

        internal static string Global_Qty => ResourceManager.GetString("Global_Qty", resourceCulture);

        internal static string Global_Quantity => ResourceManager.GetString("Global_Quantity", resourceCulture);

        internal static string Global_Question => ResourceManager.GetString("Global_Question", resourceCulture);

        internal static string Global_Reason => ResourceManager.GetString("Global_Reason", resourceCulture);

        internal static string Global_Register => ResourceManager.GetString("Global_Register", resourceCulture);

        internal static string Global_Reject => ResourceManager.GetString("Global_Reject", resourceCulture);

        internal static string Global_Remove => ResourceManager.GetString("Global_Remove", resourceCulture);

        internal static string Global_Required => ResourceManager.GetString("Global_Required", resourceCulture);

        internal static string Global_Resume => ResourceManager.GetString("Global_Resume", resourceCulture);

        internal static string Global_RTA => ResourceManager.GetString("Global_RTA", resourceCulture);

        internal static string Global_Save => ResourceManager.GetString("Global_Save", resourceCulture);

        internal static string Global_SaveChangesConfirmText => ResourceManager.GetString("Global_SaveChangesConfirmText", resourceCulture);

        internal static string Global_SaveChangesConfirmTitle => ResourceManager.GetString("Global_SaveChangesConfirmTitle", resourceCulture);

        internal static string Global_ScanCompartmentBarcode => ResourceManager.GetString("Global_ScanCompartmentBarcode", resourceCulture);

        internal static string Global_ScanSelectAssetAlertText => ResourceManager.GetString("Global_ScanSelectAssetAlertText", resourceCulture);

        internal static string Global_ScanSelectCompartmentAlertText => ResourceManager.GetString("Global_ScanSelectCompartmentAlertText", resourceCulture);

        internal static string Global_Secondary => ResourceManager.GetString("Global_Secondary", resourceCulture);

        internal static string Global_Select => ResourceManager.GetString("Global_Select", resourceCulture);

        internal static string Global_SelectOperationAlertText => ResourceManager.GetString("Global_SelectOperationAlertText", resourceCulture);

        internal static string Global_SelectProductAlertText => ResourceManager.GetString("Global_SelectProductAlertText", resourceCulture);

        internal static string Global_SelectRegisterAlertText => ResourceManager.GetString("Global_SelectRegisterAlertText", resourceCulture);

        internal static string Global_Send => ResourceManager.GetString("Global_Send", resourceCulture);

        internal static string Global_Settings => ResourceManager.GetString("Global_Settings", resourceCulture);

        internal static string Global_Share => ResourceManager.GetString("Global_Share", resourceCulture);

        internal static string Global_Spanish => ResourceManager.GetString("Global_Spanish", resourceCulture);

        internal static string Global_SpecialInstructionsAlertTitle => ResourceManager.GetString("Global_SpecialInstructionsAlertTitle", resourceCulture);

        internal static string Global_Split => ResourceManager.GetString("Global_Split", resourceCulture);

        internal static string Global_Start => ResourceManager.GetString("Global_Start", resourceCulture);

        internal static string Global_Starting => ResourceManager.GetString("Global_Starting", resourceCulture);

        internal static string Global_StartingUp => ResourceManager.GetString("Global_StartingUp", resourceCulture);

        internal static string Global_Stopping => ResourceManager.GetString("Global_Stopping", resourceCulture);

        internal static string Global_Substitution => ResourceManager.GetString("Global_Substitution", resourceCulture);

        internal static string Global_Syncing => ResourceManager.GetString("Global_Syncing", resourceCulture);

        internal static string Global_SyncNow => ResourceManager.GetString("Global_SyncNow", resourceCulture);

        internal static string Global_SystemAlert => ResourceManager.GetString("Global_SystemAlert", resourceCulture);

        internal static string Global_Tank => ResourceManager.GetString("Global_Tank", resourceCulture);

        internal static string Global_Tax => ResourceManager.GetString("Global_Tax", resourceCulture);

        internal static string Global_Terminal => ResourceManager.GetString("Global_Terminal", resourceCulture);

        internal static string Global_Text => ResourceManager.GetString("Global_Text", resourceCulture);

        internal static string Global_Total => ResourceManager.GetString("Global_Total", resourceCulture);

        internal static string Global_Troubleshoot => ResourceManager.GetString("Global_Troubleshoot", resourceCulture);

        internal static string Global_TryAgain => ResourceManager.GetString("Global_TryAgain", resourceCulture);

        internal static string Global_Unauthorized => ResourceManager.GetString("Global_Unauthorized", resourceCulture);

        internal static string Global_UnitPrice => ResourceManager.GetString("Global_UnitPrice", resourceCulture);

        internal static string Global_Unknown => ResourceManager.GetString("Global_Unknown", resourceCulture);

        internal static string Global_Unspecified => ResourceManager.GetString("Global_Unspecified", resourceCulture);

        internal static string Global_UOM => ResourceManager.GetString("Global_UOM", resourceCulture);

        internal static string Global_Update => ResourceManager.GetString("Global_Update", resourceCulture);

        internal static string Global_Username => ResourceManager.GetString("Global_Username", resourceCulture);

        internal static string Global_ValidationError => ResourceManager.GetString("Global_ValidationError", resourceCulture);

        internal static string Global_VerifyPINMessage => ResourceManager.GetString("Global_VerifyPINMessage", resourceCulture);

        internal static string Global_Warning => ResourceManager.GetString("Global_Warning", resourceCulture);

        internal static string Global_Water => ResourceManager.GetString("Global_Water", resourceCulture);

        internal static string Global_Weight => ResourceManager.GetString("Global_Weight", resourceCulture);

        internal static string Global_WhatsAppNumber => ResourceManager.GetString("Global_WhatsAppNumber", resourceCulture);

        internal static string Global_Working => ResourceManager.GetString("Global_Working", resourceCulture);

        internal static string Global_WorkPhone => ResourceManager.GetString("Global_WorkPhone", resourceCulture);

        internal static string Global_Yes => ResourceManager.GetString("Global_Yes", resourceCulture);

        internal static string solneRenAPI_CannotConnectToServer => ResourceManager.GetString("solneRenAPI_CannotConnectToServer", resourceCulture);

        internal static string solneRenAPI_CannotCreateOrder => ResourceManager.GetString("solneRenAPI_CannotCreateOrder", resourceCulture);

        internal static string solneRenAPI_CannotCreateTrip => ResourceManager.GetString("solneRenAPI_CannotCreateTrip", resourceCulture);

        internal static string solneRenAPI_CannotGetTrips => ResourceManager.GetString("solneRenAPI_CannotGetTrips", resourceCulture);

        internal static string solneRenAPI_CannotSearchCustomers => ResourceManager.GetString("solneRenAPI_CannotSearchCustomers", resourceCulture);

        internal static string solneRenAPI_CannotSearchOrders => ResourceManager.GetString("solneRenAPI_CannotSearchOrders", resourceCulture);

        internal static string solneRenAPI_CannotSearchPOIs => ResourceManager.GetString("solneRenAPI_CannotSearchPOIs", resourceCulture);

        internal static string solneRenAPI_CannotSearchProducts => ResourceManager.GetString("solneRenAPI_CannotSearchProducts", resourceCulture);

        internal static string solneRenAPI_NotConnectedToANetwork => ResourceManager.GetString("solneRenAPI_NotConnectedToANetwork", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_GettingInventoryLoadingMessage => ResourceManager.GetString("InventoryMgmtMainMenuPage_GettingInventoryLoadingMessage", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_InventoryOperationNavigationErrorMessage => ResourceManager.GetString("InventoryMgmtMainMenuPage_InventoryOperationNavigationErrorMessage", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_MeterDisconnectErrorAlertMessage => ResourceManager.GetString("InventoryMgmtMainMenuPage_MeterDisconnectErrorAlertMessage", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_SelectOperationPickerTitle => ResourceManager.GetString("InventoryMgmtMainMenuPage_SelectOperationPickerTitle", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_SelectProductPickerTitle => ResourceManager.GetString("InventoryMgmtMainMenuPage_SelectProductPickerTitle", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_SelectRegisterPickerTitle => ResourceManager.GetString("InventoryMgmtMainMenuPage_SelectRegisterPickerTitle", resourceCulture);

        internal static string InventoryMgmtMainMenuPage_Title => ResourceManager.GetString("InventoryMgmtMainMenuPage_Title", resourceCulture);

        internal static string InventorySummaryPage_BolSummaryAlertHeaderText => ResourceManager.GetString("InventorySummaryPage_BolSummaryAlertHeaderText", resourceCulture);

        internal static string InventorySummaryPage_BOLSummaryAlertTitle => ResourceManager.GetString("InventorySummaryPage_BOLSummaryAlertTitle", resourceCulture);

        internal static string InventorySummaryPage_ByBOLTab_BOLDateLabelText => ResourceManager.GetString("InventorySummaryPage_ByBOLTab_BOLDateLabelText", resourceCulture);

        internal static string InventorySummaryPage_ByBOLTab_EmptyTitle => ResourceManager.GetString("InventorySummaryPage_ByBOLTab_EmptyTitle", resourceCulture);

        internal static string InventorySummaryPage_ByBOLTabTitle => ResourceManager.GetString("InventorySummaryPage_ByBOLTabTitle", resourceCulture);

        internal static string InventorySummaryPage_ByCompartmentTabTitle => ResourceManager.GetString("InventorySummaryPage_ByCompartmentTabTitle", resourceCulture);

        internal static string InventorySummaryPage_ByProduct_OnHandLabelText => ResourceManager.GetString("InventorySummaryPage_ByProduct_OnHandLabelText", resourceCulture);

        internal static string InventorySummaryPage_ByProduct_OrderedLabelText => ResourceManager.GetString("InventorySummaryPage_ByProduct_OrderedLabelText", resourceCulture);

        internal static string InventorySummaryPage_ByProduct_OverShortLabelText => ResourceManager.GetString("InventorySummaryPage_ByProduct_OverShortLabelText", resourceCulture);

        internal static string InventorySummaryPage_ByProductTabTitle => ResourceManager.GetString("InventorySummaryPage_ByProductTabTitle", resourceCulture);

        internal static string InventorySummaryPage_CompartmentSummaryAlertHeaderText => ResourceManager.GetString("InventorySummaryPage_CompartmentSummaryAlertHeaderText", resourceCulture);

        internal static string InventorySummaryPage_CompartmentSummaryAlertTitle => ResourceManager.GetString("InventorySummaryPage_CompartmentSummaryAlertTitle", resourceCulture);

        internal static string InventorySummaryPage_Menu_AdjustInventory => ResourceManager.GetString("InventorySummaryPage_Menu_AdjustInventory", resourceCulture);

        internal static string InventorySummaryPage_Menu_ByBOL => ResourceManager.GetString("InventorySummaryPage_Menu_ByBOL", resourceCulture);

        internal static string InventorySummaryPage_Menu_ByCompartment => ResourceManager.GetString("InventorySummaryPage_Menu_ByCompartment", resourceCulture);

        internal static string InventorySummaryPage_Menu_PrintSummary => ResourceManager.GetString("InventorySummaryPage_Menu_PrintSummary", resourceCulture);

        internal static string InventorySummaryPage_MeterTicketPrintErrorAlertText => ResourceManager.GetString("InventorySummaryPage_MeterTicketPrintErrorAlertText", resourceCulture);

        internal static string InventorySummaryPage_MobilePrintErrorAlertText => ResourceManager.GetString("InventorySummaryPage_MobilePrintErrorAlertText", resourceCulture);

        internal static string InventorySummaryPage_PrintSummaryLoadingText => ResourceManager.GetString("InventorySummaryPage_PrintSummaryLoadingText", resourceCulture);

        internal static string InventorySummaryPage_ShowFutureLoadsLabelText => ResourceManager.GetString("InventorySummaryPage_ShowFutureLoadsLabelText", resourceCulture);

        internal static string InventorySummaryPage_Title => ResourceManager.GetString("InventorySummaryPage_Title", resourceCulture);

        internal static string InvMgmtOpsPage_BlendPromptFormatText => ResourceManager.GetString("InvMgmtOpsPage_BlendPromptFormatText", resourceCulture);

        internal static string InvMgmtOpsPage_BlendWithOneRecipeFormatText => ResourceManager.GetString("InvMgmtOpsPage_BlendWithOneRecipeFormatText", resourceCulture);

        internal static string InvMgmtOpsPage_BOLCompletedAlertTextFormat => ResourceManager.GetString("InvMgmtOpsPage_BOLCompletedAlertTextFormat", resourceCulture);

        internal static string InvMgmtOpsPage_BOLCompletedAlertTitle => ResourceManager.GetString("InvMgmtOpsPage_BOLCompletedAlertTitle", resourceCulture);

        internal static string InvMgmtOpsPage_BOLRequiredAlertMessage => ResourceManager.GetString("InvMgmtOpsPage_BOLRequiredAlertMessage", resourceCulture);

        internal static string InvMgmtOpsPage_BOLRequiredAlertTitle => ResourceManager.GetString("InvMgmtOpsPage_BOLRequiredAlertTitle", resourceCulture);

        internal static string InvMgmtOpsPage_CompartmentEmptyAlertTextFormat => ResourceManager.GetString("InvMgmtOpsPage_CompartmentEmptyAlertTextFormat", resourceCulture);

        internal static string InvMgmtOpsPage_CompartmentEmptyAlertTitle => ResourceManager.GetString("InvMgmtOpsPage_CompartmentEmptyAlertTitle", resourceCulture);

        internal static string InvMgmtOpsPage_CompartmentItemMismatchAlertText => ResourceManager.GetString("InvMgmtOpsPage_CompartmentItemMismatchAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_DefaultDestinationCompartmentHelperText => ResourceManager.GetString("InvMgmtOpsPage_DefaultDestinationCompartmentHelperText", resourceCulture);

        internal static string InvMgmtOpsPage_DefaultSourceCompartmentHelperText => ResourceManager.GetString("InvMgmtOpsPage_DefaultSourceCompartmentHelperText", resourceCulture);

        internal static string InvMgmtOpsPage_DestinationReqiredAlertTitle => ResourceManager.GetString("InvMgmtOpsPage_DestinationReqiredAlertTitle", resourceCulture);

        internal static string InvMgmtOpsPage_DestinationRequiredAlertText => ResourceManager.GetString("InvMgmtOpsPage_DestinationRequiredAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_EnterOtherCompartmentPromptText => ResourceManager.GetString("InvMgmtOpsPage_EnterOtherCompartmentPromptText", resourceCulture);

        internal static string InvMgmtOpsPage_FromCompartmentHintText => ResourceManager.GetString("InvMgmtOpsPage_FromCompartmentHintText", resourceCulture);

        internal static string InvMgmtOpsPage_FromCompartmentMissingAlertText => ResourceManager.GetString("InvMgmtOpsPage_FromCompartmentMissingAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_FromCompartmentRequiredAlertText => ResourceManager.GetString("InvMgmtOpsPage_FromCompartmentRequiredAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_FromToCompartmentHelperTextFormat => ResourceManager.GetString("InvMgmtOpsPage_FromToCompartmentHelperTextFormat", resourceCulture);

        internal static string InvMgmtOpsPage_FromToCompartmentWithAssetCompartmentsHelperTextFormat => ResourceManager.GetString("InvMgmtOpsPage_FromToCompartmentWithAssetCompartmentsHelperTextFormat", resourceCulture);

        internal static string InvMgmtOpsPage_IncompatibleProductAlertText => ResourceManager.GetString("InvMgmtOpsPage_IncompatibleProductAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_IncompatibleProductAlertTitle => ResourceManager.GetString("InvMgmtOpsPage_IncompatibleProductAlertTitle", resourceCulture);

        internal static string InvMgmtOpsPage_InvalidCompartment => ResourceManager.GetString("InvMgmtOpsPage_InvalidCompartment", resourceCulture);

        internal static string InvMgmtOpsPage_ManualGetFromCompartmentPromptText => ResourceManager.GetString("InvMgmtOpsPage_ManualGetFromCompartmentPromptText", resourceCulture);

        internal static string InvMgmtOpsPage_ManualGetTargetCompartmentPromptText => ResourceManager.GetString("InvMgmtOpsPage_ManualGetTargetCompartmentPromptText", resourceCulture);

        internal static string InvMgmtOpsPage_ManualGetToCompartmentPromptText => ResourceManager.GetString("InvMgmtOpsPage_ManualGetToCompartmentPromptText", resourceCulture);

        internal static string InvMgmtOpsPage_MissingCompartment => ResourceManager.GetString("InvMgmtOpsPage_MissingCompartment", resourceCulture);

        internal static string InvMgmtOpsPage_MissingOtherCompartmentAlertText => ResourceManager.GetString("InvMgmtOpsPage_MissingOtherCompartmentAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_NoCompartment => ResourceManager.GetString("InvMgmtOpsPage_NoCompartment", resourceCulture);

        internal static string InvMgmtOpsPage_NoCompartmentsAlertText => ResourceManager.GetString("InvMgmtOpsPage_NoCompartmentsAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_ObcCantConnectAlertMessage => ResourceManager.GetString("InvMgmtOpsPage_ObcCantConnectAlertMessage", resourceCulture);

        internal static string InvMgmtOpsPage_OperationCompleteToastText => ResourceManager.GetString("InvMgmtOpsPage_OperationCompleteToastText", resourceCulture);

        internal static string InvMgmtOpsPage_PrintTransferTicketAlertText => ResourceManager.GetString("InvMgmtOpsPage_PrintTransferTicketAlertText", resourceCulture);

        internal static string InvMgmtOpsPage_SelectDestination => ResourceManager.GetString("InvMgmtOpsPage_SelectDestination", resourceCulture);

        internal static string InvMgmtOpsPage_SelectLocation => ResourceManager.GetString("InvMgmtOpsPage_SelectLocation", resourceCulture);

        internal static string InvMgmtOpsPage_SelectSite => ResourceManager.GetString("InvMgmtOpsPage_SelectSite", resourceCulture);

        internal static string InvMgmtOpsPage_SelectTerminal => ResourceManager.GetString("InvMgmtOpsPage_SelectTerminal", resourceCulture);
    }
}
