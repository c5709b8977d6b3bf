namespace obbeRa.Resources {
    internal partial class AppResources {

        internal static string MainPage_StartTripNavigationErrorMessage {
            get {
                return ResourceManager.GetString("MainPage_StartTripNavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_GetMeterReadingPromptMessage {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_GetMeterReadingPromptMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_GetMeterReadingPromptPlaceholder {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_GetMeterReadingPromptPlaceholder", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_GetMeterReadingPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_GetMeterReadingPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_InvalidMeterReadingAlertText {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_InvalidMeterReadingAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_MeterReadingConfirmationPromptText {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_MeterReadingConfirmationPromptText", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_RecoveringDataLoadingText {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_RecoveringDataLoadingText", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_RecoveryNextStepsAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_RecoveryNextStepsAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_StartupRecovery_RecoveryNextStepsAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_StartupRecovery_RecoveryNextStepsAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_StopListPageNavigationErrorMessage {
            get {
                return ResourceManager.GetString("MainPage_StopListPageNavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_AllocateCompartmentQtyPromptText {
            get {
                return ResourceManager.GetString("MainPage_T2T_AllocateCompartmentQtyPromptText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_AllocateCompartmentQtyPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_AllocateCompartmentQtyPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_AssignCompartmentActionSheetText {
            get {
                return ResourceManager.GetString("MainPage_T2T_AssignCompartmentActionSheetText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_BlendMessage1 {
            get {
                return ResourceManager.GetString("MainPage_T2T_BlendMessage1", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_BlendMessage2 {
            get {
                return ResourceManager.GetString("MainPage_T2T_BlendMessage2", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_BolAllocationPromptMessage {
            get {
                return ResourceManager.GetString("MainPage_T2T_BolAllocationPromptMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_BolAllocationPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_BolAllocationPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_CompartmentInUseAlertText {
            get {
                return ResourceManager.GetString("MainPage_T2T_CompartmentInUseAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_CompartmentInUseAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_CompartmentInUseAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_EnterBOLPromptText {
            get {
                return ResourceManager.GetString("MainPage_T2T_EnterBOLPromptText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_EnterBOLPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_EnterBOLPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_EnterCompartmentPromptText {
            get {
                return ResourceManager.GetString("MainPage_T2T_EnterCompartmentPromptText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_EnterCompartmentPromptTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_EnterCompartmentPromptTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_HaveBolConfirmMessage {
            get {
                return ResourceManager.GetString("MainPage_T2T_HaveBolConfirmMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_HaveBolConfirmTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_HaveBolConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_IncompatibleCompartmentNoBlendAlertText {
            get {
                return ResourceManager.GetString("MainPage_T2T_IncompatibleCompartmentNoBlendAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_IncompatibleCompartmentNoBlendAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_IncompatibleCompartmentNoBlendAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_InvalidBOLAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_T2T_InvalidBOLAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_InventoryTransferAlertMessage {
            get {
                return ResourceManager.GetString("MainPage_T2T_InventoryTransferAlertMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_InventoryTransferAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_InventoryTransferAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_NotificationToastMessage {
            get {
                return ResourceManager.GetString("MainPage_T2T_NotificationToastMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_PickBOLDatePrompt {
            get {
                return ResourceManager.GetString("MainPage_T2T_PickBOLDatePrompt", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_TransferWarningAlertText {
            get {
                return ResourceManager.GetString("MainPage_T2T_TransferWarningAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_TransferWarningAlertTitle {
            get {
                return ResourceManager.GetString("MainPage_T2T_TransferWarningAlertTitle", resourceCulture);
            }
        }
        
        internal static string MainPage_T2T_UnallocatedAlertText {
            get {
                return ResourceManager.GetString("MainPage_T2T_UnallocatedAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_Title {
            get {
                return ResourceManager.GetString("MainPage_Title", resourceCulture);
            }
        }
        
        internal static string MainPage_TripChangeToastMessage {
            get {
                return ResourceManager.GetString("MainPage_TripChangeToastMessage", resourceCulture);
            }
        }
        
        internal static string MainPage_TripLabel_TripNotStarted {
            get {
                return ResourceManager.GetString("MainPage_TripLabel_TripNotStarted", resourceCulture);
            }
        }
        
        internal static string MainPage_TripLabel_TripStartedOn {
            get {
                return ResourceManager.GetString("MainPage_TripLabel_TripStartedOn", resourceCulture);
            }
        }
        
        internal static string MainPage_UrgentChatMessageAlertText {
            get {
                return ResourceManager.GetString("MainPage_UrgentChatMessageAlertText", resourceCulture);
            }
        }
        
        internal static string MainPage_ViewTripButtonCaptionText {
            get {
                return ResourceManager.GetString("MainPage_ViewTripButtonCaptionText", resourceCulture);
            }
        }
        
        internal static string MainPage_ViewTripButtonHeaderText {
            get {
                return ResourceManager.GetString("MainPage_ViewTripButtonHeaderText", resourceCulture);
            }
        }
        
        internal static string MainPage_ViewTripGrayImageSource {
            get {
                return ResourceManager.GetString("MainPage_ViewTripGrayImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_ViewTripImageSource {
            get {
                return ResourceManager.GetString("MainPage_ViewTripImageSource", resourceCulture);
            }
        }
        
        internal static string MainPage_WelcomeLabelText {
            get {
                return ResourceManager.GetString("MainPage_WelcomeLabelText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_BOLExceededAlertTextFormat {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_BOLExceededAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_DropSaleMeterReadingPromptText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_DropSaleMeterReadingPromptText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_EnterMeterValueLessThanPreviousAlertText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_EnterMeterValueLessThanPreviousAlertText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_MeterResetConfirmText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_MeterResetConfirmText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_MeterResetConfirmTitle {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_MeterResetConfirmTitle", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_NavigationErrorMessage {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_NavigationErrorMessage", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_NoOpenBOLAlertTextFormat {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_NoOpenBOLAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_NoOpenBOLAlertTitle {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_NoOpenBOLAlertTitle", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_ReadMetersPromptTextFormat {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_ReadMetersPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_SplitCompletedAlertTextFormat {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_SplitCompletedAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_SplitCompletedAlertTitle {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_SplitCompletedAlertTitle", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_StartingMeterPlaceholderText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_StartingMeterPlaceholderText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_StartingMeterPromptText {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_StartingMeterPromptText", resourceCulture);
            }
        }
        
        internal static string ManualMeteredDeliveryPage_StartingMeterPromptTitle {
            get {
                return ResourceManager.GetString("ManualMeteredDeliveryPage_StartingMeterPromptTitle", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_AmountToOffloadHintText {
            get {
                return ResourceManager.GetString("ManualOffloadPage_AmountToOffloadHintText", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_EnterOffloadQuantityAlertTextFormat {
            get {
                return ResourceManager.GetString("ManualOffloadPage_EnterOffloadQuantityAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_EnterOffloadQuantityAlertTitle {
            get {
                return ResourceManager.GetString("ManualOffloadPage_EnterOffloadQuantityAlertTitle", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_MissingTerminalInfoAlertText {
            get {
                return ResourceManager.GetString("ManualOffloadPage_MissingTerminalInfoAlertText", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_MissingTerminalInfoAlertTitle {
            get {
                return ResourceManager.GetString("ManualOffloadPage_MissingTerminalInfoAlertTitle", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_OffloadErrorAlertText {
            get {
                return ResourceManager.GetString("ManualOffloadPage_OffloadErrorAlertText", resourceCulture);
            }
        }
        
        internal static string ManualOffloadPage_Title {
            get {
                return ResourceManager.GetString("ManualOffloadPage_Title", resourceCulture);
            }
        }
        
        internal static string MapPins_CurrentLocationDescription {
            get {
                return ResourceManager.GetString("MapPins_CurrentLocationDescription", resourceCulture);
            }
        }
        
        internal static string MapPins_CurrentLocationTitle {
            get {
                return ResourceManager.GetString("MapPins_CurrentLocationTitle", resourceCulture);
            }
        }
        
        internal static string MechanicalMeterView_MeterEndHintText {
            get {
                return ResourceManager.GetString("MechanicalMeterView_MeterEndHintText", resourceCulture);
            }
        }
        
        internal static string MechanicalMeterView_MeterStartHintText {
            get {
                return ResourceManager.GetString("MechanicalMeterView_MeterStartHintText", resourceCulture);
            }
        }
        
        internal static string MechanicalMeterView_TotalQtyHintText {
            get {
                return ResourceManager.GetString("MechanicalMeterView_TotalQtyHintText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AfterStickReadingPlaceholderText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AfterStickReadingPlaceholderText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AfterStickReadingPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AfterStickReadingPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AfterStickReadingPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AfterStickReadingPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetAlreadyScannedToastMessage {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetAlreadyScannedToastMessage", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetBarcodeHelperText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetBarcodeHelperText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetBarcodeHintText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetBarcodeHintText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetDownloadedFromServerAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetDownloadedFromServerAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetItemMismatchConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetItemMismatchConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetItemMismatchConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetItemMismatchConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetNotFoundCantCreateAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetNotFoundCantCreateAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetNotFoundCreateConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetNotFoundCreateConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetOutOfServiceConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetOutOfServiceConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetOutOfServiceConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetOutOfServiceConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetOverfillAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetOverfillAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetOverfilledAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetOverfilledAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetOverfillNotAllowedAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetOverfillNotAllowedAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_AssetReadingPromptTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_AssetReadingPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_BOLExceededAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_BOLExceededAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_BolRemainingQuantityPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_BolRemainingQuantityPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_BolRemainingQuantityPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_BolRemainingQuantityPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_BolRequiredAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_BolRequiredAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CantCreateNewAssetsAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CantCreateNewAssetsAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CantFindAssetNoServerConnectionCantCreateAssetsAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CantFindAssetNoServerConnectionCantCreateAssetsAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CantFindAssetNoServerConnectionCreateAnywayConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CantFindAssetNoServerConnectionCreateAnywayConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CloseConfirmPromptTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CloseConfirmPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CloseConfirmPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CloseConfirmPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CompartmentHelperText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CompartmentHelperText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ConfirmCorrectBeforeAfterReadingConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ConfirmCorrectBeforeAfterReadingConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ConfirmFillAmountConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ConfirmFillAmountConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ConfirmFillAmountConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ConfirmFillAmountConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_CustomerAssetLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_CustomerAssetLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_DuplicateAssetConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_DuplicateAssetConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_DuplicateAssetCreateNewButtonText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_DuplicateAssetCreateNewButtonText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_DuplicateAssetReplaceBarcodeButtonText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_DuplicateAssetReplaceBarcodeButtonText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_DuplicateTankConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_DuplicateTankConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_EnterSaleNumberPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_EnterSaleNumberPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_EnterSaleNumberPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_EnterSaleNumberPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ExactMatch {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ExactMatch", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_FilledLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_FilledLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_HaveBolPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_HaveBolPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_HaveBolPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_HaveBolPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Init_CustomerRefIdParameterMissing {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Init_CustomerRefIdParameterMissing", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Init_OrderDetailParameterMissing {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Init_OrderDetailParameterMissing", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Init_OrderNumberParameterMissing {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Init_OrderNumberParameterMissing", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Init_RegisterParameterMissing {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Init_RegisterParameterMissing", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_InvalidAssetAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_InvalidAssetAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_IsTankFullConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_IsTankFullConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_LastProductDifferentAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_LastProductDifferentAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_MaxUnitPicks_AlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_MaxUnitPicks_AlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_EnterAssetBarcode {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_EnterAssetBarcode", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_EnterBackorderedAmount {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_EnterBackorderedAmount", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_FilesNavigationErrorFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_FilesNavigationErrorFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_NextAsset {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_NextAsset", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_ReportAProblem {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_ReportAProblem", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_SaveDelivery {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_SaveDelivery", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_TakeAssetPhoto {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_TakeAssetPhoto", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_TakePhotoNavigationErrorFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_TakePhotoNavigationErrorFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_ViewAssetPhotos {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_ViewAssetPhotos", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_ViewFilledAssets {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_ViewFilledAssets", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_ViewStickReadings {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_ViewStickReadings", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Menu_ViewUndeliveredAssets {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Menu_ViewUndeliveredAssets", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_MeterConnectionLostAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_MeterConnectionLostAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_MeterConnectionLostAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_MeterConnectionLostAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_MissingCompartmentExceptionMessageFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_MissingCompartmentExceptionMessageFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_MockNozzleOpenToastFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_MockNozzleOpenToastFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoBOLsConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoBOLsConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoBOLsConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoBOLsConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoCompartmentOnTruckExceptionMessageFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoCompartmentOnTruckExceptionMessageFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoFillAssetPhotoErrorAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoFillAssetPhotoErrorAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoFillAssetPhotoNotAllowedAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoFillAssetPhotoNotAllowedAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoFillAssetPhotoNotSupportedAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoFillAssetPhotoNotSupportedAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NoFillAssetPhotoRequiredAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoFillAssetPhotoRequiredAlertText", resourceCulture);
            }
        }
    }
}
