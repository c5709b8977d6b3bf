namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string MeteredDeliveryPage_NoFillAssetPhotoSaveErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NoFillAssetPhotoSaveErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NonTankGravityDropErrorMessage {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NonTankGravityDropErrorMessage", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_NotToExceedLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_NotToExceedLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Ordered {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Ordered", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PickDuplicateAssetActionSheetTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PickDuplicateAssetActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PickupNotes {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PickupNotes", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PostUnitFillEmptyFormAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PostUnitFillEmptyFormAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PresetExceededAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PresetExceededAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PresetExceededAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PresetExceededAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PresetReachedAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PresetReachedAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PresetReachedAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PresetReachedAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_PreviousAssetLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_PreviousAssetLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ProductTotalLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ProductTotalLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ReadMeterButtonText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ReadMeterButtonText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_RefillAssetConfirmText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_RefillAssetConfirmText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_RefillAssetConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_RefillAssetConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_RemainingLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_RemainingLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ReplacementBarcodeReasonPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ReplacementBarcodeReasonPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ReplacementBarcodeReasonPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ReplacementBarcodeReasonPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ReportProblemPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ReportProblemPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ReportProblemPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ReportProblemPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ResetForNextAssetErrorText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ResetForNextAssetErrorText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SameAssetBarcodeConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SameAssetBarcodeConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SaveErrorToastMessage {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SaveErrorToastMessage", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SaveSuccessToastMessage {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SaveSuccessToastMessage", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_StartingEndingMeterInvalidAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_StartingEndingMeterInvalidAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SubstituteAfterDeliveryConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SubstituteAfterDeliveryConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SubstituteBeforeDeliveryConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SubstituteBeforeDeliveryConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SubstitutionAlertConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SubstitutionAlertConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SubstitutionAlertConfirmTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SubstitutionAlertConfirmTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SubstitutionProblemAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SubstitutionProblemAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_SubstitutionWithExactMatchAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_SubstitutionWithExactMatchAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_TankLevelActionSheetTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_TankLevelActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_TotalSessionQuantityLabelText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_TotalSessionQuantityLabelText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_TransientAssetUnitNumberPromptText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_TransientAssetUnitNumberPromptText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_TransientUnitNumberMissingAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_TransientUnitNumberMissingAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_TransientUnitNumberMissingAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_TransientUnitNumberMissingAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_TransientUnitNumberPromptTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_TransientUnitNumberPromptTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ValidatingCustomerAssetLoadingMessage {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ValidatingCustomerAssetLoadingMessage", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_BackorderReasonActionSheetText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_BackorderReasonActionSheetText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_BackorderTooLarge {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_BackorderTooLarge", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_BOLRequiredAlertText {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_BOLRequiredAlertText", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_NotDeliveredOtherReasonPromptTextPickup {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_NotDeliveredOtherReasonPromptTextPickup", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_StickReadings {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_StickReadings", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverNonDelivery {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverNonDelivery", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverNonDeliveryPickup {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverNonDeliveryPickup", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormatPickup {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormatPickup", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverPartialDeliveryPickup {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverPartialDeliveryPickup", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_UnderDeliverReasonActionSheetTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_UnderDeliverReasonActionSheetTextFormat", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackOrder {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackOrder", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackorderPickup {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackorderPickup", resourceCulture);
            }
        }
        
        internal static string MeteredDeliveryPage_ZeroAssetGallonsConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeteredDeliveryPage_ZeroAssetGallonsConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_CouldNotConnectConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_CouldNotConnectConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_DisconnectErrorConfirmText {
            get {
                return ResourceManager.GetString("MeterHelpers_DisconnectErrorConfirmText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_DisconnectErrorConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_DisconnectErrorConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_Disconnecting {
            get {
                return ResourceManager.GetString("MeterHelpers_Disconnecting", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_EndDeliveryConfirmTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_EndDeliveryConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_ErrorValuePromptTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_ErrorValuePromptTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_ErrorValuePromptTitle {
            get {
                return ResourceManager.GetString("MeterHelpers_ErrorValuePromptTitle", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_ErrorValueTooHighAlertTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_ErrorValueTooHighAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_ErrorValueTooLowAlertTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_ErrorValueTooLowAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_FindingMetersLoadingText {
            get {
                return ResourceManager.GetString("MeterHelpers_FindingMetersLoadingText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_GettingTotalizersLoadingMessage {
            get {
                return ResourceManager.GetString("MeterHelpers_GettingTotalizersLoadingMessage", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_LastSaleInfoErrorConfirmText {
            get {
                return ResourceManager.GetString("MeterHelpers_LastSaleInfoErrorConfirmText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_PoorConnectionAlertText {
            get {
                return ResourceManager.GetString("MeterHelpers_PoorConnectionAlertText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_PrintingShiftTicketLoadingText {
            get {
                return ResourceManager.GetString("MeterHelpers_PrintingShiftTicketLoadingText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_PrintShiftTicketErrorConfirmText {
            get {
                return ResourceManager.GetString("MeterHelpers_PrintShiftTicketErrorConfirmText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_PromptForValueAlertTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_PromptForValueAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_ReceiptReadyAlertTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_ReceiptReadyAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_TotalizerErrorConfirmText {
            get {
                return ResourceManager.GetString("MeterHelpers_TotalizerErrorConfirmText", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_TransferTicketReadyAlertTextFormat {
            get {
                return ResourceManager.GetString("MeterHelpers_TransferTicketReadyAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MeterHelpers_UserPrintErrorConfirmText {
            get {
                return ResourceManager.GetString("MeterHelpers_UserPrintErrorConfirmText", resourceCulture);
            }
        }
        
        internal static string Meters_CheckingRegisterStatusLoadingText {
            get {
                return ResourceManager.GetString("Meters_CheckingRegisterStatusLoadingText", resourceCulture);
            }
        }
        
        internal static string Meters_ConnectionErrorAlertText {
            get {
                return ResourceManager.GetString("Meters_ConnectionErrorAlertText", resourceCulture);
            }
        }
        
        internal static string Meters_ConnectionErrorAlertTitle {
            get {
                return ResourceManager.GetString("Meters_ConnectionErrorAlertTitle", resourceCulture);
            }
        }
        
        internal static string Meters_ConnectionErrorNoManualAlertText {
            get {
                return ResourceManager.GetString("Meters_ConnectionErrorNoManualAlertText", resourceCulture);
            }
        }
        
        internal static string Meters_ConnectionLostWithErrorCodeMessage {
            get {
                return ResourceManager.GetString("Meters_ConnectionLostWithErrorCodeMessage", resourceCulture);
            }
        }
        
        internal static string Meters_EndDeliveryErrorMessageWithActionPrompt {
            get {
                return ResourceManager.GetString("Meters_EndDeliveryErrorMessageWithActionPrompt", resourceCulture);
            }
        }
        
        internal static string Meters_NoMeterPrintersAlertText {
            get {
                return ResourceManager.GetString("Meters_NoMeterPrintersAlertText", resourceCulture);
            }
        }
        
        internal static string Meters_NoMeterPrintersAlertTitle {
            get {
                return ResourceManager.GetString("Meters_NoMeterPrintersAlertTitle", resourceCulture);
            }
        }
        
        internal static string Meters_PendingDeliveryResetAlertText {
            get {
                return ResourceManager.GetString("Meters_PendingDeliveryResetAlertText", resourceCulture);
            }
        }
        
        internal static string Meters_RegisterSelectionErrorAlertText {
            get {
                return ResourceManager.GetString("Meters_RegisterSelectionErrorAlertText", resourceCulture);
            }
        }
        
        internal static string Meters_ResetRequiredAlertTitle {
            get {
                return ResourceManager.GetString("Meters_ResetRequiredAlertTitle", resourceCulture);
            }
        }
        
        internal static string Meters_ShiftPrintError {
            get {
                return ResourceManager.GetString("Meters_ShiftPrintError", resourceCulture);
            }
        }
        
        internal static string Meters_TurnSwitchToRun {
            get {
                return ResourceManager.GetString("Meters_TurnSwitchToRun", resourceCulture);
            }
        }
        
        internal static string Meters_TurnToRunAlertText {
            get {
                return ResourceManager.GetString("Meters_TurnToRunAlertText", resourceCulture);
            }
        }
        
        internal static string MobileForms_NoFormsForObjectAlertTextFormat {
            get {
                return ResourceManager.GetString("MobileForms_NoFormsForObjectAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MobileFormsPage_BuildingFormLoadingText {
            get {
                return ResourceManager.GetString("MobileFormsPage_BuildingFormLoadingText", resourceCulture);
            }
        }
        
        internal static string MobileFormsPage_CancelConfirmText {
            get {
                return ResourceManager.GetString("MobileFormsPage_CancelConfirmText", resourceCulture);
            }
        }
        
        internal static string MobileFormsPage_CompleteButtonText {
            get {
                return ResourceManager.GetString("MobileFormsPage_CompleteButtonText", resourceCulture);
            }
        }
        
        internal static string MobileFormsPage_FormErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("MobileFormsPage_FormErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string MobileFormsPage_FormNotValidAlertText {
            get {
                return ResourceManager.GetString("MobileFormsPage_FormNotValidAlertText", resourceCulture);
            }
        }
        
        internal static string MobileFormsPage_PickAFormTitleText {
            get {
                return ResourceManager.GetString("MobileFormsPage_PickAFormTitleText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Asset {
            get {
                return ResourceManager.GetString("NewAssetPage_Asset", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetGroupPickerTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetGroupPickerTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetIdErrorText {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetIdErrorText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetIdHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetIdHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetIdHintText {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetIdHintText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetReadingsLabelText {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetReadingsLabelText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetTypePickerMessage {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetTypePickerMessage", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_AssetTypePickerTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_AssetTypePickerTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_BarcodeErrorText {
            get {
                return ResourceManager.GetString("NewAssetPage_BarcodeErrorText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_BarcodeHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_BarcodeHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_BelowGroundLabelText {
            get {
                return ResourceManager.GetString("NewAssetPage_BelowGroundLabelText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_CapacityErrorText {
            get {
                return ResourceManager.GetString("NewAssetPage_CapacityErrorText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_CapacityHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_CapacityHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_CapacityHintText {
            get {
                return ResourceManager.GetString("NewAssetPage_CapacityHintText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_DescriptionErrorText {
            get {
                return ResourceManager.GetString("NewAssetPage_DescriptionErrorText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_DescriptionHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_DescriptionHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_DescriptionHintText {
            get {
                return ResourceManager.GetString("NewAssetPage_DescriptionHintText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_ErrorSavingAssetToastText {
            get {
                return ResourceManager.GetString("NewAssetPage_ErrorSavingAssetToastText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Init_CustomerIdParameterMissing {
            get {
                return ResourceManager.GetString("NewAssetPage_Init_CustomerIdParameterMissing", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Init_CustomerRefIdParameterMissing {
            get {
                return ResourceManager.GetString("NewAssetPage_Init_CustomerRefIdParameterMissing", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Init_ParentAccountNumberParameterMissing {
            get {
                return ResourceManager.GetString("NewAssetPage_Init_ParentAccountNumberParameterMissing", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_LicensePlateHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_LicensePlateHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_LicensePlateHintText {
            get {
                return ResourceManager.GetString("NewAssetPage_LicensePlateHintText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_LicenseStatePickerTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_LicenseStatePickerTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Menu_CloseWithoutSaving {
            get {
                return ResourceManager.GetString("NewAssetPage_Menu_CloseWithoutSaving", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Menu_SaveAssetConfirmText {
            get {
                return ResourceManager.GetString("NewAssetPage_Menu_SaveAssetConfirmText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_MonitorIdErrorText {
            get {
                return ResourceManager.GetString("NewAssetPage_MonitorIdErrorText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_MonitorIdHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_MonitorIdHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_MonitorIdHintText {
            get {
                return ResourceManager.GetString("NewAssetPage_MonitorIdHintText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_MonitorType_NotMonitored {
            get {
                return ResourceManager.GetString("NewAssetPage_MonitorType_NotMonitored", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_MonitorTypePickerTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_MonitorTypePickerTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_RentalEquipmentLabelText {
            get {
                return ResourceManager.GetString("NewAssetPage_RentalEquipmentLabelText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_SaveErrorAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_SaveErrorAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_SerialNumber {
            get {
                return ResourceManager.GetString("NewAssetPage_SerialNumber", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_TankMonitor {
            get {
                return ResourceManager.GetString("NewAssetPage_TankMonitor", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_TankShapePickerTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_TankShapePickerTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_TitleFormat {
            get {
                return ResourceManager.GetString("NewAssetPage_TitleFormat", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_TransientAssetHelpText {
            get {
                return ResourceManager.GetString("NewAssetPage_TransientAssetHelpText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_AssetIdExistsAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_AssetIdExistsAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_AssetIdExistsAlertTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_AssetIdExistsAlertTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_AssetIdRequired {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_AssetIdRequired", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_AssetTypeMissingAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_AssetTypeMissingAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_BarcodeMissingAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_BarcodeMissingAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_CapacityConfirmTextFormat {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_CapacityConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_CapacityConfirmTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_CapacityConfirmTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_CapacityMissingAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_CapacityMissingAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_DescriptionMissingAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_DescriptionMissingAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_Validation_MonitorIdMissingAlertText {
            get {
                return ResourceManager.GetString("NewAssetPage_Validation_MonitorIdMissingAlertText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_VehicleTankLocationPickerTitle {
            get {
                return ResourceManager.GetString("NewAssetPage_VehicleTankLocationPickerTitle", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_VINHelperText {
            get {
                return ResourceManager.GetString("NewAssetPage_VINHelperText", resourceCulture);
            }
        }
        
        internal static string NewAssetPage_VINHintText {
            get {
                return ResourceManager.GetString("NewAssetPage_VINHintText", resourceCulture);
            }
        }
        
        internal static string Offload_OffloadPageTitle {
            get {
                return ResourceManager.GetString("Offload_OffloadPageTitle", resourceCulture);
            }
        }
        
        internal static string Offload_PfdPageTitle {
            get {
                return ResourceManager.GetString("Offload_PfdPageTitle", resourceCulture);
            }
        }
        
        internal static string OffloadInvMgr_Validation_FromLocation {
            get {
                return ResourceManager.GetString("OffloadInvMgr_Validation_FromLocation", resourceCulture);
            }
        }
        
        internal static string OffloadInvMgr_Validation_MaxQtyExceeded {
            get {
                return ResourceManager.GetString("OffloadInvMgr_Validation_MaxQtyExceeded", resourceCulture);
            }
        }
        
        internal static string OffloadInvMgr_Validation_NoInventory {
            get {
                return ResourceManager.GetString("OffloadInvMgr_Validation_NoInventory", resourceCulture);
            }
        }
        
        internal static string OffloadInvMgr_Validation_NoQty {
            get {
                return ResourceManager.GetString("OffloadInvMgr_Validation_NoQty", resourceCulture);
            }
        }
        
        internal static string OffloadInvMgr_Validation_Product {
            get {
                return ResourceManager.GetString("OffloadInvMgr_Validation_Product", resourceCulture);
            }
        }
        
        internal static string OffloadInvMgr_Validation_ToLocation {
            get {
                return ResourceManager.GetString("OffloadInvMgr_Validation_ToLocation", resourceCulture);
            }
        }
        
        internal static string OffloadPage_PrintTransferTicketLoadingMessage {
            get {
                return ResourceManager.GetString("OffloadPage_PrintTransferTicketLoadingMessage", resourceCulture);
            }
        }
    }
}
