namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string InvMgmtOpsPage_TargetCompartmentRequiredAlertText {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_TargetCompartmentRequiredAlertText", resourceCulture);
            }
        }
        
        internal static string InvMgmtOpsPage_TargetVehicleCompartmentHelperText {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_TargetVehicleCompartmentHelperText", resourceCulture);
            }
        }
        
        internal static string InvMgmtOpsPage_TargetVehicleCompartmentHintText {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_TargetVehicleCompartmentHintText", resourceCulture);
            }
        }
        
        internal static string InvMgmtOpsPage_ToCompartmentHintText {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_ToCompartmentHintText", resourceCulture);
            }
        }
        
        internal static string InvMgmtOpsPage_ToCompartmentRequiredAlertText {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_ToCompartmentRequiredAlertText", resourceCulture);
            }
        }
        
        internal static string InvMgmtOpsPage_UnloadAmountConfirmText {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_UnloadAmountConfirmText", resourceCulture);
            }
        }
        
        internal static string InvMgmtOpsPage_UnloadAmountConfirmTitle {
            get {
                return ResourceManager.GetString("InvMgmtOpsPage_UnloadAmountConfirmTitle", resourceCulture);
            }
        }
        
        internal static string LoadDetail_ActualQtyLabelText {
            get {
                return ResourceManager.GetString("LoadDetail_ActualQtyLabelText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_CantFindLocationsForTerminalAlertText {
            get {
                return ResourceManager.GetString("LoadDetail_CantFindLocationsForTerminalAlertText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_EstimatedQtyLabelText {
            get {
                return ResourceManager.GetString("LoadDetail_EstimatedQtyLabelText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_LoadAsOrderedConfirmText {
            get {
                return ResourceManager.GetString("LoadDetail_LoadAsOrderedConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_MarkNotLoadedConfirmText {
            get {
                return ResourceManager.GetString("LoadDetail_MarkNotLoadedConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_MoveItem_LoadAtNewTerminalConfirmText {
            get {
                return ResourceManager.GetString("LoadDetail_MoveItem_LoadAtNewTerminalConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_NoLocationsForTerminalAlertText {
            get {
                return ResourceManager.GetString("LoadDetail_NoLocationsForTerminalAlertText", resourceCulture);
            }
        }
        
        internal static string LoadDetail_SelectLocationActionSheetTitle {
            get {
                return ResourceManager.GetString("LoadDetail_SelectLocationActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string LoadDetail_TerminalErrorAlertTitle {
            get {
                return ResourceManager.GetString("LoadDetail_TerminalErrorAlertTitle", resourceCulture);
            }
        }
        
        internal static string LoadManager_CompartmentSelector_ActionSheetTitle {
            get {
                return ResourceManager.GetString("LoadManager_CompartmentSelector_ActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string LoadManager_CompleteLoad_Error {
            get {
                return ResourceManager.GetString("LoadManager_CompleteLoad_Error", resourceCulture);
            }
        }
        
        internal static string LoadManager_CompleteLoad_FormNotCompleted_Error {
            get {
                return ResourceManager.GetString("LoadManager_CompleteLoad_FormNotCompleted_Error", resourceCulture);
            }
        }
        
        internal static string LoadManager_RejectLoad_Error {
            get {
                return ResourceManager.GetString("LoadManager_RejectLoad_Error", resourceCulture);
            }
        }
        
        internal static string LoadPage_AmountLoadedPlaceholderTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_AmountLoadedPlaceholderTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_AmountToLoadPlaceholderTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_AmountToLoadPlaceholderTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_AmountToLoadPromptTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_AmountToLoadPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_AttachPhotoPageNavigationErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_AttachPhotoPageNavigationErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BlendProductsPickerPromptText {
            get {
                return ResourceManager.GetString("LoadPage_BlendProductsPickerPromptText", resourceCulture);
            }
        }
        
        internal static string LoadPage_BlendProductsSingleRecipePromptText {
            get {
                return ResourceManager.GetString("LoadPage_BlendProductsSingleRecipePromptText", resourceCulture);
            }
        }
        
        internal static string LoadPage_BlendRequiredAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_BlendRequiredAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BlendRequiredAlertTitle {
            get {
                return ResourceManager.GetString("LoadPage_BlendRequiredAlertTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageCaptureActionSheetTitleFormat {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageCaptureActionSheetTitleFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageCaptureErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageCaptureErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageCaptureNotAllowedAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageCaptureNotAllowedAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageCaptureNotSupportedAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageCaptureNotSupportedAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageRequiredAlertTitle {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageRequiredAlertTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageSaveErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageSaveErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImageSkip {
            get {
                return ResourceManager.GetString("LoadPage_BOLImageSkip", resourceCulture);
            }
        }
        
        internal static string LoadPage_BOLImagesRequiredAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_BOLImagesRequiredAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_CompleteLoadConfirmText {
            get {
                return ResourceManager.GetString("LoadPage_CompleteLoadConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadPage_CompleteLoadEnterCommentsPromptText {
            get {
                return ResourceManager.GetString("LoadPage_CompleteLoadEnterCommentsPromptText", resourceCulture);
            }
        }
        
        internal static string LoadPage_CompleteLoadErrorMessageFormat {
            get {
                return ResourceManager.GetString("LoadPage_CompleteLoadErrorMessageFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_DetailsTabTitle {
            get {
                return ResourceManager.GetString("LoadPage_DetailsTabTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_EnterValidLoadQtyAlertText {
            get {
                return ResourceManager.GetString("LoadPage_EnterValidLoadQtyAlertText", resourceCulture);
            }
        }
        
        internal static string LoadPage_ErrorOpeningItemNavigationErrorText {
            get {
                return ResourceManager.GetString("LoadPage_ErrorOpeningItemNavigationErrorText", resourceCulture);
            }
        }
        
        internal static string LoadPage_ErrorSelectingDetailAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_ErrorSelectingDetailAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_GetTerminalDefaultPickerTitle {
            get {
                return ResourceManager.GetString("LoadPage_GetTerminalDefaultPickerTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_Init_InventoryLocationNotFound {
            get {
                return ResourceManager.GetString("LoadPage_Init_InventoryLocationNotFound", resourceCulture);
            }
        }
        
        internal static string LoadPage_Init_LoadParameterMissing {
            get {
                return ResourceManager.GetString("LoadPage_Init_LoadParameterMissing", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItem_LoadMoreConfirmText {
            get {
                return ResourceManager.GetString("LoadPage_LoadItem_LoadMoreConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItem_LoadMoreConfirmTitle {
            get {
                return ResourceManager.GetString("LoadPage_LoadItem_LoadMoreConfirmTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItem_ProductAlreadyLoadedConfirmText {
            get {
                return ResourceManager.GetString("LoadPage_LoadItem_ProductAlreadyLoadedConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItem_ProductAlreadyLoadedConfirmTitle {
            get {
                return ResourceManager.GetString("LoadPage_LoadItem_ProductAlreadyLoadedConfirmTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItemPromptTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_LoadItemPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItemPromptTrailerBulkText {
            get {
                return ResourceManager.GetString("LoadPage_LoadItemPromptTrailerBulkText", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadItemPromptTrailerText {
            get {
                return ResourceManager.GetString("LoadPage_LoadItemPromptTrailerText", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadNotStartedAlertText {
            get {
                return ResourceManager.GetString("LoadPage_LoadNotStartedAlertText", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadNotStartedAlertTitle {
            get {
                return ResourceManager.GetString("LoadPage_LoadNotStartedAlertTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadStartErrorAlertText {
            get {
                return ResourceManager.GetString("LoadPage_LoadStartErrorAlertText", resourceCulture);
            }
        }
        
        internal static string LoadPage_LoadTabTitle {
            get {
                return ResourceManager.GetString("LoadPage_LoadTabTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_Menu_AddProduct {
            get {
                return ResourceManager.GetString("LoadPage_Menu_AddProduct", resourceCulture);
            }
        }
        
        internal static string LoadPage_Menu_LoadAsOrdered {
            get {
                return ResourceManager.GetString("LoadPage_Menu_LoadAsOrdered", resourceCulture);
            }
        }
        
        internal static string LoadPage_Menu_NavigateToTerminal {
            get {
                return ResourceManager.GetString("LoadPage_Menu_NavigateToTerminal", resourceCulture);
            }
        }
        
        internal static string LoadPage_MoveItem_CreateNewLoadChoiceText {
            get {
                return ResourceManager.GetString("LoadPage_MoveItem_CreateNewLoadChoiceText", resourceCulture);
            }
        }
        
        internal static string LoadPage_MoveItem_ItemMovedAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_MoveItem_ItemMovedAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_MoveItem_SelectLoadActionSheetTitleText {
            get {
                return ResourceManager.GetString("LoadPage_MoveItem_SelectLoadActionSheetTitleText", resourceCulture);
            }
        }
        
        internal static string LoadPage_MoveItem_SelectTerminalConfirmText {
            get {
                return ResourceManager.GetString("LoadPage_MoveItem_SelectTerminalConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadPage_NoTerminalLocationsAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadPage_NoTerminalLocationsAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadPage_NoTerminalPhoneNumberAlertText {
            get {
                return ResourceManager.GetString("LoadPage_NoTerminalPhoneNumberAlertText", resourceCulture);
            }
        }
        
        internal static string LoadPage_ProductSearchPageNavigationErrorMessage {
            get {
                return ResourceManager.GetString("LoadPage_ProductSearchPageNavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string LoadPage_SelectLoadPointPickerTitle {
            get {
                return ResourceManager.GetString("LoadPage_SelectLoadPointPickerTitle", resourceCulture);
            }
        }
        
        internal static string LoadPage_StartingLoad {
            get {
                return ResourceManager.GetString("LoadPage_StartingLoad", resourceCulture);
            }
        }
        
        internal static string LoadPage_StartLoadButtonText {
            get {
                return ResourceManager.GetString("LoadPage_StartLoadButtonText", resourceCulture);
            }
        }
        
        internal static string LoadPage_StartLoadErrorAlertText {
            get {
                return ResourceManager.GetString("LoadPage_StartLoadErrorAlertText", resourceCulture);
            }
        }
        
        internal static string LoadPage_StartLoadMarkLoadedConfirmText {
            get {
                return ResourceManager.GetString("LoadPage_StartLoadMarkLoadedConfirmText", resourceCulture);
            }
        }
        
        internal static string LoadPage_StopListGoBackErrorMessageFormat {
            get {
                return ResourceManager.GetString("LoadPage_StopListGoBackErrorMessageFormat", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Completion_CompartmentRequiredTextFormat {
            get {
                return ResourceManager.GetString("LoadValidator_Completion_CompartmentRequiredTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Completion_LoadItems {
            get {
                return ResourceManager.GetString("LoadValidator_Completion_LoadItems", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Completion_NoBolForItemAlertTextFormat {
            get {
                return ResourceManager.GetString("LoadValidator_Completion_NoBolForItemAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Completion_NoLocation {
            get {
                return ResourceManager.GetString("LoadValidator_Completion_NoLocation", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Completion_NoTerminal {
            get {
                return ResourceManager.GetString("LoadValidator_Completion_NoTerminal", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Completion_NotValid {
            get {
                return ResourceManager.GetString("LoadValidator_Completion_NotValid", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Rejection_AlreadyFinished {
            get {
                return ResourceManager.GetString("LoadValidator_Rejection_AlreadyFinished", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Rejection_AlreadyRejected {
            get {
                return ResourceManager.GetString("LoadValidator_Rejection_AlreadyRejected", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Rejection_AlreadyStarted {
            get {
                return ResourceManager.GetString("LoadValidator_Rejection_AlreadyStarted", resourceCulture);
            }
        }
        
        internal static string LoadValidator_Rejection_NotOnTrip {
            get {
                return ResourceManager.GetString("LoadValidator_Rejection_NotOnTrip", resourceCulture);
            }
        }
        
        internal static string LoginPage_CheckingLogin {
            get {
                return ResourceManager.GetString("LoginPage_CheckingLogin", resourceCulture);
            }
        }
        
        internal static string LoginPage_CompanyCodeHelperText {
            get {
                return ResourceManager.GetString("LoginPage_CompanyCodeHelperText", resourceCulture);
            }
        }
        
        internal static string LoginPage_ConfigurationErrorAlertTitle {
            get {
                return ResourceManager.GetString("LoginPage_ConfigurationErrorAlertTitle", resourceCulture);
            }
        }
        
        internal static string LoginPage_ConfirmConfigDeclineMessage {
            get {
                return ResourceManager.GetString("LoginPage_ConfirmConfigDeclineMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_ConfirmConfigPromptMessage {
            get {
                return ResourceManager.GetString("LoginPage_ConfirmConfigPromptMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_ConfirmConfigPromptTitle {
            get {
                return ResourceManager.GetString("LoginPage_ConfirmConfigPromptTitle", resourceCulture);
            }
        }
        
        internal static string LoginPage_ConnectingToHotspot {
            get {
                return ResourceManager.GetString("LoginPage_ConnectingToHotspot", resourceCulture);
            }
        }
        
        internal static string LoginPage_ConnectionErrorErrorMessage {
            get {
                return ResourceManager.GetString("LoginPage_ConnectionErrorErrorMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_DefaultLoginErrorMessage {
            get {
                return ResourceManager.GetString("LoginPage_DefaultLoginErrorMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_InvalidLoginMessage {
            get {
                return ResourceManager.GetString("LoginPage_InvalidLoginMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_LoginCancelledAlertMessage {
            get {
                return ResourceManager.GetString("LoginPage_LoginCancelledAlertMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_MeterControllerPrompt {
            get {
                return ResourceManager.GetString("LoginPage_MeterControllerPrompt", resourceCulture);
            }
        }
        
        internal static string LoginPage_NoConnectionErrorMessage {
            get {
                return ResourceManager.GetString("LoginPage_NoConnectionErrorMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_PasswordResetUrlErrorAlertText {
            get {
                return ResourceManager.GetString("LoginPage_PasswordResetUrlErrorAlertText", resourceCulture);
            }
        }
        
        internal static string LoginPage_ReconnectionAlertMessage {
            get {
                return ResourceManager.GetString("LoginPage_ReconnectionAlertMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_ResetPasswordLabelText {
            get {
                return ResourceManager.GetString("LoginPage_ResetPasswordLabelText", resourceCulture);
            }
        }
        
        internal static string LoginPage_Title {
            get {
                return ResourceManager.GetString("LoginPage_Title", resourceCulture);
            }
        }
        
        internal static string LoginPage_TruckNumberHelperText {
            get {
                return ResourceManager.GetString("LoginPage_TruckNumberHelperText", resourceCulture);
            }
        }
        
        internal static string LoginPage_TruckNumberPrompt {
            get {
                return ResourceManager.GetString("LoginPage_TruckNumberPrompt", resourceCulture);
            }
        }
        
        internal static string LoginPage_ValidationErrorMessage {
            get {
                return ResourceManager.GetString("LoginPage_ValidationErrorMessage", resourceCulture);
            }
        }
        
        internal static string LoginPage_ValidationErrorTitle {
            get {
                return ResourceManager.GetString("LoginPage_ValidationErrorTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_CancelTripErrorMessage {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_CancelTripErrorMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_CancelTripLoadingText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_CancelTripLoadingText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_DepotGeofenceViolationAlertText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_DepotGeofenceViolationAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_DepotGeofenceWarningAlertText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_DepotGeofenceWarningAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_EnterOdometerPromptText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_EnterOdometerPromptText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_EnterOdometerPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_EnterOdometerPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_InvalidOdometerAlertText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_InvalidOdometerAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_InvalidOdometerAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_InvalidOdometerAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_NoInternetConnection {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_NoInternetConnection", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_NoTripsAlertText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_NoTripsAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_OdometerMismatchAlertText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_OdometerMismatchAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_OdometerMismatchAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_OdometerMismatchAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_OdometerValidationFailureAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_OdometerValidationFailureAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_TripCanceledAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_TripCanceledAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_TripCanceledAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_TripCanceledAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_TripIncompleteAlertText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_TripIncompleteAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_TripIncompleteAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_TripIncompleteAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_UnstartTripConfirmText {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_UnstartTripConfirmText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTrip_UnstartTripConfirmTitle {
            get {
                return ResourceManager.GetString("MainPage_EndTrip_UnstartTripConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTripButtonCaptionText {
            get {
                return ResourceManager.GetString("MainPage_EndTripButtonCaptionText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTripButtonHeaderText {
            get {
                return ResourceManager.GetString("MainPage_EndTripButtonHeaderText", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTripGrayImageSource {
            get {
                return ResourceManager.GetString("MainPage_EndTripGrayImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTripImageSource {
            get {
                return ResourceManager.GetString("MainPage_EndTripImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_EndTripPageNavigationErrorMessage {
            get {
                return ResourceManager.GetString("MainPage_EndTripPageNavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_InvalidPasswordPromptMessage {
            get {
                return ResourceManager.GetString("MainPage_InvalidPasswordPromptMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_InvalidPasswordPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_InvalidPasswordPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_InventoryButtonCaptionText {
            get {
                return ResourceManager.GetString("MainPage_InventoryButtonCaptionText", resourceCulture);
            }
        }
        
        internal static string MainPage_InventoryButtonHeaderText {
            get {
                return ResourceManager.GetString("MainPage_InventoryButtonHeaderText", resourceCulture);
            }
        }
        
        internal static string MainPage_InventoryGrayImageSource {
            get {
                return ResourceManager.GetString("MainPage_InventoryGrayImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_InventoryImageSource {
            get {
                return ResourceManager.GetString("MainPage_InventoryImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_InventoryPageNavigationErrorMessage {
            get {
                return ResourceManager.GetString("MainPage_InventoryPageNavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_NewChatMessageAlertText {
            get {
                return ResourceManager.GetString("MainPage_NewChatMessageAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_PoorWiFiToastMessage {
            get {
                return ResourceManager.GetString("MainPage_PoorWiFiToastMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PoorWiFiToastTitle {
            get {
                return ResourceManager.GetString("MainPage_PoorWiFiToastTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_BasicTestMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_BasicTestMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_FailureAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_FailureAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_FullTestMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_FullTestMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_HasPrinterTestMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_HasPrinterTestMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_MetersNoPrinterTestMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_MetersNoPrinterTestMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_MeterTestFailureAlertText {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_MeterTestFailureAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_PrintTestPageLoadingPrompt {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_PrintTestPageLoadingPrompt", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_ServerTestFailureAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_ServerTestFailureAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_ServerTestLoadingPrompt {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_ServerTestLoadingPrompt", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_TestMessageAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_TestMessageAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_TestPagePrintFailedAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_TestPagePrintFailedAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_TestPagePrintFailedWithReasonAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_TestPagePrintFailedWithReasonAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_UpdatingRefDataLoadingMessage {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_UpdatingRefDataLoadingMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_PreTripTest_WiFiNetworkMismatchAlertTextFormat {
            get {
                return ResourceManager.GetString("MainPage_PreTripTest_WiFiNetworkMismatchAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MainPage_RegisterDevice_CheckingDeviceLIcenseLoadingMessage {
            get {
                return ResourceManager.GetString("MainPage_RegisterDevice_CheckingDeviceLIcenseLoadingMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_RegisterDevice_CouldNotRegisterWithReasonMessage {
            get {
                return ResourceManager.GetString("MainPage_RegisterDevice_CouldNotRegisterWithReasonMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_RegisterDevice_DeviceNamePromptText {
            get {
                return ResourceManager.GetString("MainPage_RegisterDevice_DeviceNamePromptText", resourceCulture);
            }
        }
        
        internal static string MainPage_RegisterDevice_DeviceNotAuthorizedAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_RegisterDevice_DeviceNotAuthorizedAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_RegisterDevice_ErrorMessageAlertText {
            get {
                return ResourceManager.GetString("MainPage_RegisterDevice_ErrorMessageAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_StartTripButtonCaptionText {
            get {
                return ResourceManager.GetString("MainPage_StartTripButtonCaptionText", resourceCulture);
            }
        }
        
        internal static string MainPage_StartTripButtonHeaderText {
            get {
                return ResourceManager.GetString("MainPage_StartTripButtonHeaderText", resourceCulture);
            }
        }
        
        internal static string MainPage_StartTripGrayImageSource {
            get {
                return ResourceManager.GetString("MainPage_StartTripGrayImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_StartTripImageSource {
            get {
                return ResourceManager.GetString("MainPage_StartTripImageSource", resourceCulture);
            }
        }
    }
}
