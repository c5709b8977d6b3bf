namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string POISearchPage_MyLocation {
            get {
                return ResourceManager.GetString("POISearchPage_MyLocation", resourceCulture);
            }
        }
        
        internal static string POISearchPage_MyRoute {
            get {
                return ResourceManager.GetString("POISearchPage_MyRoute", resourceCulture);
            }
        }
        
        internal static string POISearchPage_NoStopsFoundAlertText {
            get {
                return ResourceManager.GetString("POISearchPage_NoStopsFoundAlertText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_NoStopsOnRouteAlertText {
            get {
                return ResourceManager.GetString("POISearchPage_NoStopsOnRouteAlertText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_NotSupportedAlertText {
            get {
                return ResourceManager.GetString("POISearchPage_NotSupportedAlertText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_PoiSearchErrorAlertText {
            get {
                return ResourceManager.GetString("POISearchPage_PoiSearchErrorAlertText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_RadiusPromptText {
            get {
                return ResourceManager.GetString("POISearchPage_RadiusPromptText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_SearchRadiusActionSheetTitle {
            get {
                return ResourceManager.GetString("POISearchPage_SearchRadiusActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string POISearchPage_SearchTypeActionSheetTitle {
            get {
                return ResourceManager.GetString("POISearchPage_SearchTypeActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string POISearchPage_Title {
            get {
                return ResourceManager.GetString("POISearchPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripLoadSummaryPage_Title {
            get {
                return ResourceManager.GetString("PosttripLoadSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripOffloadPage_CurrentQtyLabelText {
            get {
                return ResourceManager.GetString("PosttripOffloadPage_CurrentQtyLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripOffloadPage_GettingInventoryLoadingText {
            get {
                return ResourceManager.GetString("PosttripOffloadPage_GettingInventoryLoadingText", resourceCulture);
            }
        }
        
        internal static string PosttripOffloadPage_OffloadLabelText {
            get {
                return ResourceManager.GetString("PosttripOffloadPage_OffloadLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripOffloadPage_Title {
            get {
                return ResourceManager.GetString("PosttripOffloadPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripOffloadSummaryPage_Title {
            get {
                return ResourceManager.GetString("PosttripOffloadSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripOrdersSummaryPage_OrderNoLabelText {
            get {
                return ResourceManager.GetString("PosttripOrdersSummaryPage_OrderNoLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripOrdersSummaryPage_Title {
            get {
                return ResourceManager.GetString("PosttripOrdersSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripReconciliationPage_DiscrepancyLabelText {
            get {
                return ResourceManager.GetString("PosttripReconciliationPage_DiscrepancyLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripReconciliationPage_MetersLabelText {
            get {
                return ResourceManager.GetString("PosttripReconciliationPage_MetersLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripReconciliationPage_OtherReasonHelperText {
            get {
                return ResourceManager.GetString("PosttripReconciliationPage_OtherReasonHelperText", resourceCulture);
            }
        }
        
        internal static string PosttripReconciliationPage_OtherReasonHintText {
            get {
                return ResourceManager.GetString("PosttripReconciliationPage_OtherReasonHintText", resourceCulture);
            }
        }
        
        internal static string PosttripReconciliationPage_Title {
            get {
                return ResourceManager.GetString("PosttripReconciliationPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripSummary_OOBErrorToastFormat {
            get {
                return ResourceManager.GetString("PosttripSummary_OOBErrorToastFormat", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_CommentsHintText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_CommentsHintText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_EndingTripLoadingText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_EndingTripLoadingText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_EndOfTripEventsLoadingMessage {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_EndOfTripEventsLoadingMessage", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_EndTripButtonText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_EndTripButtonText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_EndTripErrorAlertText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_EndTripErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_LoadsLabelText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_LoadsLabelText", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoLoadsAlertText {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoLoadsAlertText", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoLoadsAlertTitle {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoLoadsAlertTitle", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoOffloadsAlertText {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoOffloadsAlertText", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoOffloadsAlertTitle {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoOffloadsAlertTitle", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoOrdersAlertText {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoOrdersAlertText", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoOrdersAlertTitle {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoOrdersAlertTitle", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoTransfersAlertText {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoTransfersAlertText", resourceCulture);
            }
        }
        
        internal static string PostTripSummaryPage_NoTransfersAlertTitle {
            get {
                return ResourceManager.GetString("PostTripSummaryPage_NoTransfersAlertTitle", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_OdometerHelperText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_OdometerHelperText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_OdometerMismatchConfirmTextFormat {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_OdometerMismatchConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_OdometerMismatchConfirmTitle {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_OdometerMismatchConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_OOBLoadingMessage {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_OOBLoadingMessage", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_OperationSummaryLabelText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_OperationSummaryLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_PrintOdometerAlertText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_PrintOdometerAlertText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_PrintSummaryNoPrinterAlertText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_PrintSummaryNoPrinterAlertText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_RetryPrintSummaryConfirmText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_RetryPrintSummaryConfirmText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_Title {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_TripEndedAlertText {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_TripEndedAlertText", resourceCulture);
            }
        }
        
        internal static string PosttripSummaryPage_Validation_OdometerLessThanPretrip {
            get {
                return ResourceManager.GetString("PosttripSummaryPage_Validation_OdometerLessThanPretrip", resourceCulture);
            }
        }
        
        internal static string PosttripTotalizePage_LargeDifferenceConfirmTextFormat {
            get {
                return ResourceManager.GetString("PosttripTotalizePage_LargeDifferenceConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string PosttripTotalizerPage_InvalidTotalizerAlertTitle {
            get {
                return ResourceManager.GetString("PosttripTotalizerPage_InvalidTotalizerAlertTitle", resourceCulture);
            }
        }
        
        internal static string PosttripTotalizerPage_NegativeTotalizerDifferenceAlertTextFormat {
            get {
                return ResourceManager.GetString("PosttripTotalizerPage_NegativeTotalizerDifferenceAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PostTripTotalizerPage_WiFiMismatchAlertTextFormat {
            get {
                return ResourceManager.GetString("PostTripTotalizerPage_WiFiMismatchAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PosttripTotalizerPage_ZeroTotalizerConfirmText {
            get {
                return ResourceManager.GetString("PosttripTotalizerPage_ZeroTotalizerConfirmText", resourceCulture);
            }
        }
        
        internal static string PosttripTotalizersPage_MeterCountLabelText {
            get {
                return ResourceManager.GetString("PosttripTotalizersPage_MeterCountLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripTotalizersPage_Title {
            get {
                return ResourceManager.GetString("PosttripTotalizersPage_Title", resourceCulture);
            }
        }
        
        internal static string PosttripTransferSummaryPage_Title {
            get {
                return ResourceManager.GetString("PosttripTransferSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string PostTripWeightPage_EnterWeightPromptText {
            get {
                return ResourceManager.GetString("PostTripWeightPage_EnterWeightPromptText", resourceCulture);
            }
        }
        
        internal static string PostTripWeightPage_EnterWeightPromptTitle {
            get {
                return ResourceManager.GetString("PostTripWeightPage_EnterWeightPromptTitle", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_FromDeliveriesLabelText {
            get {
                return ResourceManager.GetString("PosttripWeightPage_FromDeliveriesLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_FromScaleLabelText {
            get {
                return ResourceManager.GetString("PosttripWeightPage_FromScaleLabelText", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_Heavy {
            get {
                return ResourceManager.GetString("PosttripWeightPage_Heavy", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_Light {
            get {
                return ResourceManager.GetString("PosttripWeightPage_Light", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_Net {
            get {
                return ResourceManager.GetString("PosttripWeightPage_Net", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_ReasonHelperText {
            get {
                return ResourceManager.GetString("PosttripWeightPage_ReasonHelperText", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_ReasonHintText {
            get {
                return ResourceManager.GetString("PosttripWeightPage_ReasonHintText", resourceCulture);
            }
        }
        
        internal static string PosttripWeightPage_Title {
            get {
                return ResourceManager.GetString("PosttripWeightPage_Title", resourceCulture);
            }
        }
        
        internal static string PretripInventoryAdjustmentPage_TrackBOLPromptText {
            get {
                return ResourceManager.GetString("PretripInventoryAdjustmentPage_TrackBOLPromptText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryAdjustmentPage_TrackBOLPromptTitle {
            get {
                return ResourceManager.GetString("PretripInventoryAdjustmentPage_TrackBOLPromptTitle", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AddNewRetainedConfirmTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AddNewRetainedConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AdjustInventoryLabelText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AdjustInventoryLabelText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AdjustInventoryPromptTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AdjustInventoryPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AdjustInventoryPromptTitle {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AdjustInventoryPromptTitle", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AdjustMessageHeaderFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AdjustMessageHeaderFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AdjustMessageInBOLs {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AdjustMessageInBOLs", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_AdjustMessageInCompartments {
            get {
                return ResourceManager.GetString("PretripInventoryPage_AdjustMessageInCompartments", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_CompartmentAmountPromptTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_CompartmentAmountPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_CompartmentAmountPromptTitle {
            get {
                return ResourceManager.GetString("PretripInventoryPage_CompartmentAmountPromptTitle", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_CompartmentInUseAlertTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_CompartmentInUseAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_CompartmentNotOnVehicleAlertTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_CompartmentNotOnVehicleAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_CompartmentOverloadAlertTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_CompartmentOverloadAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_CompartmentOverloadAlertTitle {
            get {
                return ResourceManager.GetString("PretripInventoryPage_CompartmentOverloadAlertTitle", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_EnterCompartmentPromptText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_EnterCompartmentPromptText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_IncompleteBOLAlertText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_IncompleteBOLAlertText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_IncompleteCompartmentsAlertText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_IncompleteCompartmentsAlertText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_InventoryMatchMessage1 {
            get {
                return ResourceManager.GetString("PretripInventoryPage_InventoryMatchMessage1", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_InventoryMatchMessage2 {
            get {
                return ResourceManager.GetString("PretripInventoryPage_InventoryMatchMessage2", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_InventoryMismatchMessage1 {
            get {
                return ResourceManager.GetString("PretripInventoryPage_InventoryMismatchMessage1", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_InventoryMismatchMessage2 {
            get {
                return ResourceManager.GetString("PretripInventoryPage_InventoryMismatchMessage2", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_MakeCorrectionsConfirmTitle {
            get {
                return ResourceManager.GetString("PretripInventoryPage_MakeCorrectionsConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_RetainedBOLConfirmText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_RetainedBOLConfirmText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_RetainedBOLPromptText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_RetainedBOLPromptText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_Title {
            get {
                return ResourceManager.GetString("PretripInventoryPage_Title", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_Toolbar_AddProduct {
            get {
                return ResourceManager.GetString("PretripInventoryPage_Toolbar_AddProduct", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_UnallocatedBOLAmountAlertTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_UnallocatedBOLAmountAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_UnallocatedCompartmentAmountAlertTextFormat {
            get {
                return ResourceManager.GetString("PretripInventoryPage_UnallocatedCompartmentAmountAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_ZeroOutButtonText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_ZeroOutButtonText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_ZeroOutConfirmText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_ZeroOutConfirmText", resourceCulture);
            }
        }
        
        internal static string PretripInventoryPage_ZeroOutLabelText {
            get {
                return ResourceManager.GetString("PretripInventoryPage_ZeroOutLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_BuildLoads_BlendPromptTextFormat {
            get {
                return ResourceManager.GetString("PretripSummaryPage_BuildLoads_BlendPromptTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_BuildLoadsLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_BuildLoadsLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_CantUnstartTripAlertText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_CantUnstartTripAlertText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_InventoryLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_InventoryLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_NoMetersOnTruckLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_NoMetersOnTruckLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_OOBAuditErrorToastTextFormat {
            get {
                return ResourceManager.GetString("PretripSummaryPage_OOBAuditErrorToastTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_OtherVehicleReasonPromptText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_OtherVehicleReasonPromptText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_StartingTripLoadingMessage {
            get {
                return ResourceManager.GetString("PretripSummaryPage_StartingTripLoadingMessage", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_StartTripButtonText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_StartTripButtonText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_Title {
            get {
                return ResourceManager.GetString("PretripSummaryPage_Title", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_TotalizerLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_TotalizerLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_TripCodeLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_TripCodeLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_TripInfoLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_TripInfoLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_TruckEmptyLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_TruckEmptyLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_TruckTrailerLabelText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_TruckTrailerLabelText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_UnstartTripConfirmText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_UnstartTripConfirmText", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_UnstartTripConfirmTitle {
            get {
                return ResourceManager.GetString("PretripSummaryPage_UnstartTripConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PretripSummaryPage_UnstartTripErrorAlertText {
            get {
                return ResourceManager.GetString("PretripSummaryPage_UnstartTripErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_CantFetchTotalizersErrorAlertText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_CantFetchTotalizersErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterManualEntriesAlertText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterManualEntriesAlertText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterManualEntriesConfirmText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterManualEntriesConfirmText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterManualEntriesPINPromptText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterManualEntriesPINPromptText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterNoTotalizersPINPromptText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterNoTotalizersPINPromptText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMetersNoMetersAlertText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMetersNoMetersAlertText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMetersTotalizerWithZeroGallonsAlertText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMetersTotalizerWithZeroGallonsAlertText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMetersZeroGallonsPINPromptText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMetersZeroGallonsPINPromptText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterTotalizerCountMismatchAlertText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterTotalizerCountMismatchAlertText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterTotalizerCountMismatchConfirmText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterTotalizerCountMismatchConfirmText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_eMeterTotalizerCountMismatchPINPromptText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_eMeterTotalizerCountMismatchPINPromptText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_MeteredVehicleNoRegistersConfirmText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_MeteredVehicleNoRegistersConfirmText", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_NoMetersConfirmTitle {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_NoMetersConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_TotalizerMismatchConfirmTextFormat {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_TotalizerMismatchConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_TotalizerMismatchConfirmTitle {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_TotalizerMismatchConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PretripTotalizersPage_ZeroTotalizerConfirmText {
            get {
                return ResourceManager.GetString("PretripTotalizersPage_ZeroTotalizerConfirmText", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_NoPrinterSelected {
            get {
                return ResourceManager.GetString("PrintingHelpers_NoPrinterSelected", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrinterErrorAlertText {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrinterErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrinterErrorAlertTitle {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrinterErrorAlertTitle", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrintingInventoryLoadingMessage {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrintingInventoryLoadingMessage", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrintingReceiptLoadingText {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrintingReceiptLoadingText", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrintPostTripSummary_PrintingErrorAlertText {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrintPostTripSummary_PrintingErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrintReceipt_PrinterErrorAlertTest {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrintReceipt_PrinterErrorAlertTest", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_PrintReceipt_PrintingErrorAlertText {
            get {
                return ResourceManager.GetString("PrintingHelpers_PrintReceipt_PrintingErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_TransferTicket_DateStringFormat {
            get {
                return ResourceManager.GetString("PrintingHelpers_TransferTicket_DateStringFormat", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_TripSummary_DateFormatString {
            get {
                return ResourceManager.GetString("PrintingHelpers_TripSummary_DateFormatString", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_TripSummary_NoTerminalName {
            get {
                return ResourceManager.GetString("PrintingHelpers_TripSummary_NoTerminalName", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_TripSummary_NoTerminalSpecified {
            get {
                return ResourceManager.GetString("PrintingHelpers_TripSummary_NoTerminalSpecified", resourceCulture);
            }
        }
        
        internal static string PrintingHelpers_TripSummary_PrintingErrorAlertText {
            get {
                return ResourceManager.GetString("PrintingHelpers_TripSummary_PrintingErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_AddCompartmentButtonText {
            get {
                return ResourceManager.GetString("PriorCargoPage_AddCompartmentButtonText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_AddCompartmentPopup_CompartmentCapacityHelperText {
            get {
                return ResourceManager.GetString("PriorCargoPage_AddCompartmentPopup_CompartmentCapacityHelperText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_AddCompartmentPopup_CompartmentNameHelperText {
            get {
                return ResourceManager.GetString("PriorCargoPage_AddCompartmentPopup_CompartmentNameHelperText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_AddCompartmentPopup_CompartmentNameHintText {
            get {
                return ResourceManager.GetString("PriorCargoPage_AddCompartmentPopup_CompartmentNameHintText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_AddCompartmentPopup_SaveCompartmentErrorAlertText {
            get {
                return ResourceManager.GetString("PriorCargoPage_AddCompartmentPopup_SaveCompartmentErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_AddProductButtonText {
            get {
                return ResourceManager.GetString("PriorCargoPage_AddProductButtonText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_CannotAddCompartmentsAlertText {
            get {
                return ResourceManager.GetString("PriorCargoPage_CannotAddCompartmentsAlertText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_CannotClearCompartmentAlertText {
            get {
                return ResourceManager.GetString("PriorCargoPage_CannotClearCompartmentAlertText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_CantAddItemsToCompartmentAlertText {
            get {
                return ResourceManager.GetString("PriorCargoPage_CantAddItemsToCompartmentAlertText", resourceCulture);
            }
        }
        
        internal static string PriorCargoPage_ClearCompartmentConfirmTextFormat {
            get {
                return ResourceManager.GetString("PriorCargoPage_ClearCompartmentConfirmTextFormat", resourceCulture);
            }
        }
    }
}
