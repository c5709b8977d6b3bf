namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string EditLoadPage_DefaultCompartmentHelperText {
            get {
                return ResourceManager.GetString("EditLoadPage_DefaultCompartmentHelperText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Init_DetailsMissingErrorMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_Init_DetailsMissingErrorMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Init_InventoryLocationsMissingErrorMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_Init_InventoryLocationsMissingErrorMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Init_TerminalMissingErrorMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_Init_TerminalMissingErrorMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_LoadPointLabelText {
            get {
                return ResourceManager.GetString("EditLoadPage_LoadPointLabelText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_LocationInvalidMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_LocationInvalidMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Menu_CompartmentSummaryAlertTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_Menu_CompartmentSummaryAlertTitle", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Menu_ViewCompartmentSummary {
            get {
                return ResourceManager.GetString("EditLoadPage_Menu_ViewCompartmentSummary", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_NetQtyInvalidMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_NetQtyInvalidMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_NoCompartmentSpecifiedMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_NoCompartmentSpecifiedMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_OrderedHelperText {
            get {
                return ResourceManager.GetString("EditLoadPage_OrderedHelperText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_CompartmentChangePINPrompt {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_CompartmentChangePINPrompt", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_HeaderTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_HeaderTitle", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_InvalidCompartmentChangePINMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_InvalidCompartmentChangePINMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_LoadPointHintText {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_LoadPointHintText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_NeededQtyHelperText {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_NeededQtyHelperText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_NeededQtyHintTextFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_NeededQtyHintTextFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_NetQtyHelperText {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_NetQtyHelperText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_NetQtyHintText {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_NetQtyHintText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_NoPriorCargoLabelText {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_NoPriorCargoLabelText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_SelectLocationPickerTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_SelectLocationPickerTitle", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Popup_SupplierPickerTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_Popup_SupplierPickerTitle", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_QuantityLoadedLabelText {
            get {
                return ResourceManager.GetString("EditLoadPage_QuantityLoadedLabelText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_SaveLoadDetailAlertTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_SaveLoadDetailAlertTitle", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_SaveLoadDetailErrorTextFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_SaveLoadDetailErrorTextFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_SupplierInvalidMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_SupplierInvalidMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_SupplierLabelText {
            get {
                return ResourceManager.GetString("EditLoadPage_SupplierLabelText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_ToLoadHintText {
            get {
                return ResourceManager.GetString("EditLoadPage_ToLoadHintText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_TotalAmountLoadedLabelText {
            get {
                return ResourceManager.GetString("EditLoadPage_TotalAmountLoadedLabelText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_UnknownCompartmentCapacityHelperText {
            get {
                return ResourceManager.GetString("EditLoadPage_UnknownCompartmentCapacityHelperText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_BlendingConfirmTextFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_BlendingConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_CompartmentInUseFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_CompartmentInUseFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_EmptyCompartmentConfirmTextFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_EmptyCompartmentConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_IncompatibleProductNoBlends {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_IncompatibleProductNoBlends", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_MaxLoadMessage {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_MaxLoadMessage", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_NotEnoughCompartments {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_NotEnoughCompartments", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_OverloadConfirmText {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_OverloadConfirmText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_OverloadWarningAlertTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_OverloadWarningAlertTitle", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_OverloadWarningConfirmTextFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_OverloadWarningConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_TooManyProductsInCompartmentMessageFormat {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_TooManyProductsInCompartmentMessageFormat", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_UnderloadConfirmText {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_UnderloadConfirmText", resourceCulture);
            }
        }
        
        internal static string EditLoadPage_Validation_UnderloadWarningAlertTitle {
            get {
                return ResourceManager.GetString("EditLoadPage_Validation_UnderloadWarningAlertTitle", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_DocumentLoadErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("EntityFilesPage_DocumentLoadErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_DownloadingFileLoadingText {
            get {
                return ResourceManager.GetString("EntityFilesPage_DownloadingFileLoadingText", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_ImageFetchErrorAlertText {
            get {
                return ResourceManager.GetString("EntityFilesPage_ImageFetchErrorAlertText", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_LoadingImagesMessage {
            get {
                return ResourceManager.GetString("EntityFilesPage_LoadingImagesMessage", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_NoImagesAlertText {
            get {
                return ResourceManager.GetString("EntityFilesPage_NoImagesAlertText", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_Title {
            get {
                return ResourceManager.GetString("EntityFilesPage_Title", resourceCulture);
            }
        }
        
        internal static string EntityFilesPage_WebsiteNotRespondingAlertText {
            get {
                return ResourceManager.GetString("EntityFilesPage_WebsiteNotRespondingAlertText", resourceCulture);
            }
        }
        
        internal static string EventLogPage_EndedAtPickerLabel {
            get {
                return ResourceManager.GetString("EventLogPage_EndedAtPickerLabel", resourceCulture);
            }
        }
        
        internal static string EventLogPage_EventCodePickerTitle {
            get {
                return ResourceManager.GetString("EventLogPage_EventCodePickerTitle", resourceCulture);
            }
        }
        
        internal static string EventLogPage_EventCodeRequiredAlertText {
            get {
                return ResourceManager.GetString("EventLogPage_EventCodeRequiredAlertText", resourceCulture);
            }
        }
        
        internal static string EventLogPage_EventLoggedToastMessage {
            get {
                return ResourceManager.GetString("EventLogPage_EventLoggedToastMessage", resourceCulture);
            }
        }
        
        internal static string EventLogPage_EventTimeInvalidAlertText {
            get {
                return ResourceManager.GetString("EventLogPage_EventTimeInvalidAlertText", resourceCulture);
            }
        }
        
        internal static string EventLogPage_NoteEditorPlaceholder {
            get {
                return ResourceManager.GetString("EventLogPage_NoteEditorPlaceholder", resourceCulture);
            }
        }
        
        internal static string EventLogPage_NoteHelper {
            get {
                return ResourceManager.GetString("EventLogPage_NoteHelper", resourceCulture);
            }
        }
        
        internal static string EventLogPage_NoteHint {
            get {
                return ResourceManager.GetString("EventLogPage_NoteHint", resourceCulture);
            }
        }
        
        internal static string EventLogPage_StartedAtPickerLabel {
            get {
                return ResourceManager.GetString("EventLogPage_StartedAtPickerLabel", resourceCulture);
            }
        }
        
        internal static string EventLogPage_Title {
            get {
                return ResourceManager.GetString("EventLogPage_Title", resourceCulture);
            }
        }
        
        internal static string FilterCustomerAssetPopup_Title {
            get {
                return ResourceManager.GetString("FilterCustomerAssetPopup_Title", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ActualVehicleHelperText {
            get {
                return ResourceManager.GetString("FindTripPage_ActualVehicleHelperText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ActualVehicleHintText {
            get {
                return ResourceManager.GetString("FindTripPage_ActualVehicleHintText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ActualVehicleNotFoundAlertText {
            get {
                return ResourceManager.GetString("FindTripPage_ActualVehicleNotFoundAlertText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ActualVehicleNotFoundFormat {
            get {
                return ResourceManager.GetString("FindTripPage_ActualVehicleNotFoundFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_AssignedToLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_AssignedToLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_BuildLoadLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_BuildLoadLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_CancelInventoryFetch {
            get {
                return ResourceManager.GetString("FindTripPage_CancelInventoryFetch", resourceCulture);
            }
        }
        
        internal static string FindTripPage_CancelTripLookup {
            get {
                return ResourceManager.GetString("FindTripPage_CancelTripLookup", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ConfirmOdometerConfirmTextFormat {
            get {
                return ResourceManager.GetString("FindTripPage_ConfirmOdometerConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ConfirmOdometerConfirmTitle {
            get {
                return ResourceManager.GetString("FindTripPage_ConfirmOdometerConfirmTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_CreateTripConfirmTextFormat {
            get {
                return ResourceManager.GetString("FindTripPage_CreateTripConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_CreateTripConfirmTitle {
            get {
                return ResourceManager.GetString("FindTripPage_CreateTripConfirmTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_CreateTripErrorMessageFormat {
            get {
                return ResourceManager.GetString("FindTripPage_CreateTripErrorMessageFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_DepotLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_DepotLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_DifferentTruckLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_DifferentTruckLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_EnterPlannedVehicleAlertTitle {
            get {
                return ResourceManager.GetString("FindTripPage_EnterPlannedVehicleAlertTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_EnterVehicleAlertText {
            get {
                return ResourceManager.GetString("FindTripPage_EnterVehicleAlertText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_FetchingInventoryLoadingMessage {
            get {
                return ResourceManager.GetString("FindTripPage_FetchingInventoryLoadingMessage", resourceCulture);
            }
        }
        
        internal static string FindTripPage_FetchInventoryByWeightPromptText {
            get {
                return ResourceManager.GetString("FindTripPage_FetchInventoryByWeightPromptText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_FetchInventoryNoVehicleAlertText {
            get {
                return ResourceManager.GetString("FindTripPage_FetchInventoryNoVehicleAlertText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_FindingTripsLoadingMessage {
            get {
                return ResourceManager.GetString("FindTripPage_FindingTripsLoadingMessage", resourceCulture);
            }
        }
        
        internal static string FindTripPage_FindTripsButtonText {
            get {
                return ResourceManager.GetString("FindTripPage_FindTripsButtonText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_InventoryFetchError {
            get {
                return ResourceManager.GetString("FindTripPage_InventoryFetchError", resourceCulture);
            }
        }
        
        internal static string FindTripPage_MissingTripAlertText {
            get {
                return ResourceManager.GetString("FindTripPage_MissingTripAlertText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_MissingTripAlertTitle {
            get {
                return ResourceManager.GetString("FindTripPage_MissingTripAlertTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_NoTripsFoundDefault {
            get {
                return ResourceManager.GetString("FindTripPage_NoTripsFoundDefault", resourceCulture);
            }
        }
        
        internal static string FindTripPage_NoTripsFoundFormat {
            get {
                return ResourceManager.GetString("FindTripPage_NoTripsFoundFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_PlannedForTruckLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_PlannedForTruckLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_PlannedVehicleFetchErrorFormat {
            get {
                return ResourceManager.GetString("FindTripPage_PlannedVehicleFetchErrorFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_PlannedVehicleFetchLoadingMessage {
            get {
                return ResourceManager.GetString("FindTripPage_PlannedVehicleFetchLoadingMessage", resourceCulture);
            }
        }
        
        internal static string FindTripPage_PlannedVehicleHelperText {
            get {
                return ResourceManager.GetString("FindTripPage_PlannedVehicleHelperText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_PlannedVehicleHintText {
            get {
                return ResourceManager.GetString("FindTripPage_PlannedVehicleHintText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_PretripCommentsHintText {
            get {
                return ResourceManager.GetString("FindTripPage_PretripCommentsHintText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_ScheduledStartTimeLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_ScheduledStartTimeLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_SelectTrailerActionSheetTitle {
            get {
                return ResourceManager.GetString("FindTripPage_SelectTrailerActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_SelectTripActionSheetTitle {
            get {
                return ResourceManager.GetString("FindTripPage_SelectTripActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_SelectVehicleActionSheetTitle {
            get {
                return ResourceManager.GetString("FindTripPage_SelectVehicleActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_StopCountLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_StopCountLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Title {
            get {
                return ResourceManager.GetString("FindTripPage_Title", resourceCulture);
            }
        }
        
        internal static string FindTripPage_TrailerAttachedLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_TrailerAttachedLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_TrailerHelperText {
            get {
                return ResourceManager.GetString("FindTripPage_TrailerHelperText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_TrailerHintText {
            get {
                return ResourceManager.GetString("FindTripPage_TrailerHintText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_TrailerNotFoundFormat {
            get {
                return ResourceManager.GetString("FindTripPage_TrailerNotFoundFormat", resourceCulture);
            }
        }
        
        internal static string FindTripPage_TripCreatedStatusMessage {
            get {
                return ResourceManager.GetString("FindTripPage_TripCreatedStatusMessage", resourceCulture);
            }
        }
        
        internal static string FindTripPage_TripDateLabelText {
            get {
                return ResourceManager.GetString("FindTripPage_TripDateLabelText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_EnterActualVehicleAlertText {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_EnterActualVehicleAlertText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_MissingActualVehicle {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_MissingActualVehicle", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_MissingTrailer {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_MissingTrailer", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_NotAtDepotAlertText {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_NotAtDepotAlertText", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_NotAtDepotWarning {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_NotAtDepotWarning", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_OdometerReading {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_OdometerReading", resourceCulture);
            }
        }
        
        internal static string FindTripPage_Validation_PlannedVehicle {
            get {
                return ResourceManager.GetString("FindTripPage_Validation_PlannedVehicle", resourceCulture);
            }
        }
        
        internal static string Global_About {
            get {
                return ResourceManager.GetString("Global_About", resourceCulture);
            }
        }
        
        internal static string Global_Accept {
            get {
                return ResourceManager.GetString("Global_Accept", resourceCulture);
            }
        }
        
        internal static string Global_Add {
            get {
                return ResourceManager.GetString("Global_Add", resourceCulture);
            }
        }
        
        internal static string Global_After {
            get {
                return ResourceManager.GetString("Global_After", resourceCulture);
            }
        }
        
        internal static string Global_Alert {
            get {
                return ResourceManager.GetString("Global_Alert", resourceCulture);
            }
        }
        
        internal static string Global_All {
            get {
                return ResourceManager.GetString("Global_All", resourceCulture);
            }
        }
        
        internal static string Global_Amount {
            get {
                return ResourceManager.GetString("Global_Amount", resourceCulture);
            }
        }
        
        internal static string Global_And {
            get {
                return ResourceManager.GetString("Global_And", resourceCulture);
            }
        }
        
        internal static string Global_Apply {
            get {
                return ResourceManager.GetString("Global_Apply", resourceCulture);
            }
        }
        
        internal static string Global_AsOf {
            get {
                return ResourceManager.GetString("Global_AsOf", resourceCulture);
            }
        }
        
        internal static string Global_Assign {
            get {
                return ResourceManager.GetString("Global_Assign", resourceCulture);
            }
        }
        
        internal static string Global_Back {
            get {
                return ResourceManager.GetString("Global_Back", resourceCulture);
            }
        }
        
        internal static string Global_Backorder {
            get {
                return ResourceManager.GetString("Global_Backorder", resourceCulture);
            }
        }
        
        internal static string Global_Barcode {
            get {
                return ResourceManager.GetString("Global_Barcode", resourceCulture);
            }
        }
        
        internal static string Global_Before {
            get {
                return ResourceManager.GetString("Global_Before", resourceCulture);
            }
        }
        
        internal static string Global_BOL {
            get {
                return ResourceManager.GetString("Global_BOL", resourceCulture);
            }
        }
        
        internal static string Global_BOLNumber {
            get {
                return ResourceManager.GetString("Global_BOLNumber", resourceCulture);
            }
        }
        
        internal static string Global_BOLRequired {
            get {
                return ResourceManager.GetString("Global_BOLRequired", resourceCulture);
            }
        }
        
        internal static string Global_Cancel {
            get {
                return ResourceManager.GetString("Global_Cancel", resourceCulture);
            }
        }
        
        internal static string Global_CannotCallAlertTitle {
            get {
                return ResourceManager.GetString("Global_CannotCallAlertTitle", resourceCulture);
            }
        }
        
        internal static string Global_Capacity {
            get {
                return ResourceManager.GetString("Global_Capacity", resourceCulture);
            }
        }
        
        internal static string Global_ChatWithDispatch {
            get {
                return ResourceManager.GetString("Global_ChatWithDispatch", resourceCulture);
            }
        }
        
        internal static string Global_CheckingPinPrompt {
            get {
                return ResourceManager.GetString("Global_CheckingPinPrompt", resourceCulture);
            }
        }
        
        internal static string Global_ChooseBOL {
            get {
                return ResourceManager.GetString("Global_ChooseBOL", resourceCulture);
            }
        }
        
        internal static string Global_Clear {
            get {
                return ResourceManager.GetString("Global_Clear", resourceCulture);
            }
        }
        
        internal static string Global_ClearSelection {
            get {
                return ResourceManager.GetString("Global_ClearSelection", resourceCulture);
            }
        }
        
        internal static string Global_Close {
            get {
                return ResourceManager.GetString("Global_Close", resourceCulture);
            }
        }
        
        internal static string Global_COD {
            get {
                return ResourceManager.GetString("Global_COD", resourceCulture);
            }
        }
        
        internal static string Global_Comment {
            get {
                return ResourceManager.GetString("Global_Comment", resourceCulture);
            }
        }
        
        internal static string Global_Compartment {
            get {
                return ResourceManager.GetString("Global_Compartment", resourceCulture);
            }
        }
        
        internal static string Global_Complete {
            get {
                return ResourceManager.GetString("Global_Complete", resourceCulture);
            }
        }
        
        internal static string Global_Confirm {
            get {
                return ResourceManager.GetString("Global_Confirm", resourceCulture);
            }
        }
        
        internal static string Global_Continue {
            get {
                return ResourceManager.GetString("Global_Continue", resourceCulture);
            }
        }
        
        internal static string Global_CouldNotComplete {
            get {
                return ResourceManager.GetString("Global_CouldNotComplete", resourceCulture);
            }
        }
        
        internal static string Global_Default {
            get {
                return ResourceManager.GetString("Global_Default", resourceCulture);
            }
        }
        
        internal static string Global_Delete {
            get {
                return ResourceManager.GetString("Global_Delete", resourceCulture);
            }
        }
        
        internal static string Global_Delivered {
            get {
                return ResourceManager.GetString("Global_Delivered", resourceCulture);
            }
        }
        
        internal static string Global_Delta {
            get {
                return ResourceManager.GetString("Global_Delta", resourceCulture);
            }
        }
        
        internal static string Global_Description {
            get {
                return ResourceManager.GetString("Global_Description", resourceCulture);
            }
        }
        
        internal static string Global_Disconnected {
            get {
                return ResourceManager.GetString("Global_Disconnected", resourceCulture);
            }
        }
        
        internal static string Global_Download {
            get {
                return ResourceManager.GetString("Global_Download", resourceCulture);
            }
        }
        
        internal static string Global_Drop {
            get {
                return ResourceManager.GetString("Global_Drop", resourceCulture);
            }
        }
        
        internal static string Global_Elapsed {
            get {
                return ResourceManager.GetString("Global_Elapsed", resourceCulture);
            }
        }
        
        internal static string Global_Email {
            get {
                return ResourceManager.GetString("Global_Email", resourceCulture);
            }
        }
        
        internal static string Global_End {
            get {
                return ResourceManager.GetString("Global_End", resourceCulture);
            }
        }
        
        internal static string Global_English_US {
            get {
                return ResourceManager.GetString("Global_English_US", resourceCulture);
            }
        }
        
        internal static string Global_Enter {
            get {
                return ResourceManager.GetString("Global_Enter", resourceCulture);
            }
        }
        
        internal static string Global_EnterCommentsAddCommentButtonText {
            get {
                return ResourceManager.GetString("Global_EnterCommentsAddCommentButtonText", resourceCulture);
            }
        }
        
        internal static string Global_EnterCommentsForOrderPromptText {
            get {
                return ResourceManager.GetString("Global_EnterCommentsForOrderPromptText", resourceCulture);
            }
        }
        
        internal static string Global_EnterCommentsNoCommentButtonText {
            get {
                return ResourceManager.GetString("Global_EnterCommentsNoCommentButtonText", resourceCulture);
            }
        }
        
        internal static string Global_EnterCommentsPlaceholderText {
            get {
                return ResourceManager.GetString("Global_EnterCommentsPlaceholderText", resourceCulture);
            }
        }
        
        internal static string Global_EnterCommentsPromptTitle {
            get {
                return ResourceManager.GetString("Global_EnterCommentsPromptTitle", resourceCulture);
            }
        }
        
        internal static string Global_EnterCompartmentNumber {
            get {
                return ResourceManager.GetString("Global_EnterCompartmentNumber", resourceCulture);
            }
        }
        
        internal static string Global_EnterPasswordPromptText {
            get {
                return ResourceManager.GetString("Global_EnterPasswordPromptText", resourceCulture);
            }
        }
        
        internal static string Global_EnterPIN {
            get {
                return ResourceManager.GetString("Global_EnterPIN", resourceCulture);
            }
        }
        
        internal static string Global_EnterReason {
            get {
                return ResourceManager.GetString("Global_EnterReason", resourceCulture);
            }
        }
        
        internal static string Global_EnterUserNamePromptText {
            get {
                return ResourceManager.GetString("Global_EnterUserNamePromptText", resourceCulture);
            }
        }
        
        internal static string Global_Error {
            get {
                return ResourceManager.GetString("Global_Error", resourceCulture);
            }
        }
        
        internal static string Global_ErrorContactingServer {
            get {
                return ResourceManager.GetString("Global_ErrorContactingServer", resourceCulture);
            }
        }
        
        internal static string Global_Finish {
            get {
                return ResourceManager.GetString("Global_Finish", resourceCulture);
            }
        }
        
        internal static string Global_FinishConfirmTitle {
            get {
                return ResourceManager.GetString("Global_FinishConfirmTitle", resourceCulture);
            }
        }
        
        internal static string Global_FirstName {
            get {
                return ResourceManager.GetString("Global_FirstName", resourceCulture);
            }
        }
        
        internal static string Global_French {
            get {
                return ResourceManager.GetString("Global_French", resourceCulture);
            }
        }
        
        internal static string Global_GenericBackNavigationErrorMessageFormat {
            get {
                return ResourceManager.GetString("Global_GenericBackNavigationErrorMessageFormat", resourceCulture);
            }
        }
        
        internal static string Global_GenericCloseErrorFormat {
            get {
                return ResourceManager.GetString("Global_GenericCloseErrorFormat", resourceCulture);
            }
        }
        
        internal static string Global_GenericInvalidPinMessage {
            get {
                return ResourceManager.GetString("Global_GenericInvalidPinMessage", resourceCulture);
            }
        }
        
        internal static string Global_GenericNavigationErrorFormat {
            get {
                return ResourceManager.GetString("Global_GenericNavigationErrorFormat", resourceCulture);
            }
        }
        
        internal static string Global_GenericPageLoadError {
            get {
                return ResourceManager.GetString("Global_GenericPageLoadError", resourceCulture);
            }
        }
        
        internal static string Global_GenericParameterMissingFormat {
            get {
                return ResourceManager.GetString("Global_GenericParameterMissingFormat", resourceCulture);
            }
        }
        
        internal static string Global_GeofenceViolation {
            get {
                return ResourceManager.GetString("Global_GeofenceViolation", resourceCulture);
            }
        }
        
        internal static string Global_Go {
            get {
                return ResourceManager.GetString("Global_Go", resourceCulture);
            }
        }
        
        internal static string Global_GoBack {
            get {
                return ResourceManager.GetString("Global_GoBack", resourceCulture);
            }
        }
        
        internal static string Global_GoOn {
            get {
                return ResourceManager.GetString("Global_GoOn", resourceCulture);
            }
        }
        
        internal static string Global_Hello {
            get {
                return ResourceManager.GetString("Global_Hello", resourceCulture);
            }
        }
        
        internal static string Global_Info {
            get {
                return ResourceManager.GetString("Global_Info", resourceCulture);
            }
        }
    }
}
