namespace obbeRa.Resources {
    internal partial class AppResources {
        
        internal static string OffloadPage_QuantityOnHandHintText {
            get {
                return ResourceManager.GetString("OffloadPage_QuantityOnHandHintText", resourceCulture);
            }
        }
        
        internal static string OffloadPage_TransferTicketPrinterError {
            get {
                return ResourceManager.GetString("OffloadPage_TransferTicketPrinterError", resourceCulture);
            }
        }
        
        internal static string OnBoardingPopup_Title {
            get {
                return ResourceManager.GetString("OnBoardingPopup_Title", resourceCulture);
            }
        }
        
        internal static string OrderDetail_BackorderConfirmText {
            get {
                return ResourceManager.GetString("OrderDetail_BackorderConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderDetail_BackorderLineFormat {
            get {
                return ResourceManager.GetString("OrderDetail_BackorderLineFormat", resourceCulture);
            }
        }
        
        internal static string OrderDetail_BackorderReasonActionSheetTitle {
            get {
                return ResourceManager.GetString("OrderDetail_BackorderReasonActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string OrderDetail_DeliverAsOrderedConfirmText {
            get {
                return ResourceManager.GetString("OrderDetail_DeliverAsOrderedConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_DeliverManually {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_DeliverManually", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_Forms {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_Forms", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_GravityDrop {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_GravityDrop", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_PFD {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_PFD", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_SplitDelivery {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_SplitDelivery", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_Substitution {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_Substitution", resourceCulture);
            }
        }
        
        internal static string OrderDetail_Menu_Title {
            get {
                return ResourceManager.GetString("OrderDetail_Menu_Title", resourceCulture);
            }
        }
        
        internal static string OrderDetail_NotDeliveredConfirmText {
            get {
                return ResourceManager.GetString("OrderDetail_NotDeliveredConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderDetail_NotDeliveredReasonActionSheetTitle {
            get {
                return ResourceManager.GetString("OrderDetail_NotDeliveredReasonActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string OrderDetail_OrderDisplayLineDelivered {
            get {
                return ResourceManager.GetString("OrderDetail_OrderDisplayLineDelivered", resourceCulture);
            }
        }
        
        internal static string OrderDetail_OrderDisplayLineNotDeliveredYet {
            get {
                return ResourceManager.GetString("OrderDetail_OrderDisplayLineNotDeliveredYet", resourceCulture);
            }
        }
        
        internal static string OrderDetail_OrderDisplayLineNotPickedUpYet {
            get {
                return ResourceManager.GetString("OrderDetail_OrderDisplayLineNotPickedUpYet", resourceCulture);
            }
        }
        
        internal static string OrderDetail_OrderDisplayLineOrderedFormat {
            get {
                return ResourceManager.GetString("OrderDetail_OrderDisplayLineOrderedFormat", resourceCulture);
            }
        }
        
        internal static string OrderDetail_OrderDisplayLinePicked {
            get {
                return ResourceManager.GetString("OrderDetail_OrderDisplayLinePicked", resourceCulture);
            }
        }
        
        internal static string OrderDetail_OrderDisplayLinePickupFormat {
            get {
                return ResourceManager.GetString("OrderDetail_OrderDisplayLinePickupFormat", resourceCulture);
            }
        }
        
        internal static string OrderDetail_QtyDeliveredLineFormat {
            get {
                return ResourceManager.GetString("OrderDetail_QtyDeliveredLineFormat", resourceCulture);
            }
        }
        
        internal static string OrderDetail_QtyDeliveredLinePickupFormat {
            get {
                return ResourceManager.GetString("OrderDetail_QtyDeliveredLinePickupFormat", resourceCulture);
            }
        }
        
        internal static string OrderDetail_QtyOrderedLineFormat {
            get {
                return ResourceManager.GetString("OrderDetail_QtyOrderedLineFormat", resourceCulture);
            }
        }
        
        internal static string OrderDetail_QtyOrderedLinePickupFormat {
            get {
                return ResourceManager.GetString("OrderDetail_QtyOrderedLinePickupFormat", resourceCulture);
            }
        }
        
        internal static string OrderManager_CanFillAsset_GeofenceErrorAlertText {
            get {
                return ResourceManager.GetString("OrderManager_CanFillAsset_GeofenceErrorAlertText", resourceCulture);
            }
        }
        
        internal static string OrderManager_CanFillAsset_GeofenceWarningConfirmText {
            get {
                return ResourceManager.GetString("OrderManager_CanFillAsset_GeofenceWarningConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderManager_CanStartStop_GeofenceErrorAlertText {
            get {
                return ResourceManager.GetString("OrderManager_CanStartStop_GeofenceErrorAlertText", resourceCulture);
            }
        }
        
        internal static string OrderManager_CanStartStop_GeofenceWarningConfirmText {
            get {
                return ResourceManager.GetString("OrderManager_CanStartStop_GeofenceWarningConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderManager_CanStartStop_LoadingText {
            get {
                return ResourceManager.GetString("OrderManager_CanStartStop_LoadingText", resourceCulture);
            }
        }
        
        internal static string OrderManager_CompleteOrder_AfterFormNotCompleted_ErrorFormat {
            get {
                return ResourceManager.GetString("OrderManager_CompleteOrder_AfterFormNotCompleted_ErrorFormat", resourceCulture);
            }
        }
        
        internal static string OrderManager_Completion_ErrorMessage {
            get {
                return ResourceManager.GetString("OrderManager_Completion_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string OrderManager_Rejection_ErrorAlertText {
            get {
                return ResourceManager.GetString("OrderManager_Rejection_ErrorAlertText", resourceCulture);
            }
        }
        
        internal static string OrderManager_Rejection_ErrorMessageTextFormat {
            get {
                return ResourceManager.GetString("OrderManager_Rejection_ErrorMessageTextFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_AccountNumberLabelText {
            get {
                return ResourceManager.GetString("OrderPage_AccountNumberLabelText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AdditionalPhotosConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_AdditionalPhotosConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AdditionalPhotosConfirmTitle {
            get {
                return ResourceManager.GetString("OrderPage_AdditionalPhotosConfirmTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_AddMoreConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_AddMoreConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_InvalidOrderedQuantityAlertText {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_InvalidOrderedQuantityAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_OrderQuantityPromptMessageFormat {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_OrderQuantityPromptMessageFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_PickupConfirm_CancelText {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_PickupConfirm_CancelText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_PickupConfirm_OkText {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_PickupConfirm_OkText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_PickupConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_PickupConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_PickupConfirmTitle {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_PickupConfirmTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_PickupQuantityPromptMessageFormat {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_PickupQuantityPromptMessageFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_AddProduct_PickupQuantityPromptTitle {
            get {
                return ResourceManager.GetString("OrderPage_AddProduct_PickupQuantityPromptTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_BarcodePopupHelpText {
            get {
                return ResourceManager.GetString("OrderPage_BarcodePopupHelpText", resourceCulture);
            }
        }
        
        internal static string OrderPage_CompleteOrderConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_CompleteOrderConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_ContactLabelText {
            get {
                return ResourceManager.GetString("OrderPage_ContactLabelText", resourceCulture);
            }
        }
        
        internal static string OrderPage_GettingTaxesLoadingMessage {
            get {
                return ResourceManager.GetString("OrderPage_GettingTaxesLoadingMessage", resourceCulture);
            }
        }
        
        internal static string OrderPage_GravityDropConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_GravityDropConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_ItemOpenErrorAlertTextFormat {
            get {
                return ResourceManager.GetString("OrderPage_ItemOpenErrorAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_Menu_AddAProduct {
            get {
                return ResourceManager.GetString("OrderPage_Menu_AddAProduct", resourceCulture);
            }
        }
        
        internal static string OrderPage_Menu_DeliverAsOrdered {
            get {
                return ResourceManager.GetString("OrderPage_Menu_DeliverAsOrdered", resourceCulture);
            }
        }
        
        internal static string OrderPage_Menu_NavigateToCustomer {
            get {
                return ResourceManager.GetString("OrderPage_Menu_NavigateToCustomer", resourceCulture);
            }
        }
        
        internal static string OrderPage_Menu_ScanBarcode {
            get {
                return ResourceManager.GetString("OrderPage_Menu_ScanBarcode", resourceCulture);
            }
        }
        
        internal static string OrderPage_MissingUnitsActionSheetAlertTitle {
            get {
                return ResourceManager.GetString("OrderPage_MissingUnitsActionSheetAlertTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_MissingUnitsAlertTextFormat {
            get {
                return ResourceManager.GetString("OrderPage_MissingUnitsAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_MissingUnitsAlertTitle {
            get {
                return ResourceManager.GetString("OrderPage_MissingUnitsAlertTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_MissingUnitsOrderNotesFormat {
            get {
                return ResourceManager.GetString("OrderPage_MissingUnitsOrderNotesFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_NoCompatibleInventoryAlertText {
            get {
                return ResourceManager.GetString("OrderPage_NoCompatibleInventoryAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_NoCustomer {
            get {
                return ResourceManager.GetString("OrderPage_NoCustomer", resourceCulture);
            }
        }
        
        internal static string OrderPage_NoCustomerPhoneNumberAlertText {
            get {
                return ResourceManager.GetString("OrderPage_NoCustomerPhoneNumberAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_NoProductBarcodeAlertText {
            get {
                return ResourceManager.GetString("OrderPage_NoProductBarcodeAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_NoProductBarcodeAlertTitle {
            get {
                return ResourceManager.GetString("OrderPage_NoProductBarcodeAlertTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_NotToExceedConverterTrueValue {
            get {
                return ResourceManager.GetString("OrderPage_NotToExceedConverterTrueValue", resourceCulture);
            }
        }
        
        internal static string OrderPage_OrderDetailListViewHeaderText {
            get {
                return ResourceManager.GetString("OrderPage_OrderDetailListViewHeaderText", resourceCulture);
            }
        }
        
        internal static string OrderPage_OrderNotStartedConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_OrderNotStartedConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_OrderStatusCodeActionSheetTitle {
            get {
                return ResourceManager.GetString("OrderPage_OrderStatusCodeActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_OrderStatusErrorAlertMessageFormat {
            get {
                return ResourceManager.GetString("OrderPage_OrderStatusErrorAlertMessageFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_OrderTabTitle {
            get {
                return ResourceManager.GetString("OrderPage_OrderTabTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_PhoneLabelText {
            get {
                return ResourceManager.GetString("OrderPage_PhoneLabelText", resourceCulture);
            }
        }
        
        internal static string OrderPage_PhotoRequiredForCompletionAlertText {
            get {
                return ResourceManager.GetString("OrderPage_PhotoRequiredForCompletionAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_PhotoRequiredForCompletionAlertTitle {
            get {
                return ResourceManager.GetString("OrderPage_PhotoRequiredForCompletionAlertTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_PONumberLabelText {
            get {
                return ResourceManager.GetString("OrderPage_PONumberLabelText", resourceCulture);
            }
        }
        
        internal static string OrderPage_PresetAlertTextFormat {
            get {
                return ResourceManager.GetString("OrderPage_PresetAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_PresetAlertTitle {
            get {
                return ResourceManager.GetString("OrderPage_PresetAlertTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_PricingErrorAlertText {
            get {
                return ResourceManager.GetString("OrderPage_PricingErrorAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_PricingErrorAlertTitle {
            get {
                return ResourceManager.GetString("OrderPage_PricingErrorAlertTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_ProblemOpeningOrder {
            get {
                return ResourceManager.GetString("OrderPage_ProblemOpeningOrder", resourceCulture);
            }
        }
        
        internal static string OrderPage_ReviewOrderConfirmText {
            get {
                return ResourceManager.GetString("OrderPage_ReviewOrderConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderPage_ReviewOrderConfirmTitle {
            get {
                return ResourceManager.GetString("OrderPage_ReviewOrderConfirmTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_SplitLineConfirmTextFormat {
            get {
                return ResourceManager.GetString("OrderPage_SplitLineConfirmTextFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_SplitLineConfirmTitle {
            get {
                return ResourceManager.GetString("OrderPage_SplitLineConfirmTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_StartingOrder {
            get {
                return ResourceManager.GetString("OrderPage_StartingOrder", resourceCulture);
            }
        }
        
        internal static string OrderPage_StartOrderButtonText {
            get {
                return ResourceManager.GetString("OrderPage_StartOrderButtonText", resourceCulture);
            }
        }
        
        internal static string OrderPage_StartOrderConfirmTitle {
            get {
                return ResourceManager.GetString("OrderPage_StartOrderConfirmTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_StartOrderErrorAlertText {
            get {
                return ResourceManager.GetString("OrderPage_StartOrderErrorAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_SubstitutionActionSheetTitle {
            get {
                return ResourceManager.GetString("OrderPage_SubstitutionActionSheetTitle", resourceCulture);
            }
        }
        
        internal static string OrderPage_SubstitutionAlertTextFormat {
            get {
                return ResourceManager.GetString("OrderPage_SubstitutionAlertTextFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_TransportNoBOLAlertText {
            get {
                return ResourceManager.GetString("OrderPage_TransportNoBOLAlertText", resourceCulture);
            }
        }
        
        internal static string OrderPage_UnderDeliverActionSheetTitleFormat {
            get {
                return ResourceManager.GetString("OrderPage_UnderDeliverActionSheetTitleFormat", resourceCulture);
            }
        }
        
        internal static string OrderPage_ValidatingAssetBarcodeLoadingText {
            get {
                return ResourceManager.GetString("OrderPage_ValidatingAssetBarcodeLoadingText", resourceCulture);
            }
        }
        
        internal static string OrderPageViewModel_NotDeliveredOtherReasonPromptText {
            get {
                return ResourceManager.GetString("OrderPageViewModel_NotDeliveredOtherReasonPromptText", resourceCulture);
            }
        }
        
        internal static string OrderPageViewModel_OrderStatusCodeCommentPromptText {
            get {
                return ResourceManager.GetString("OrderPageViewModel_OrderStatusCodeCommentPromptText", resourceCulture);
            }
        }
        
        internal static string OrderSearchPage_AddOrderConfirmText {
            get {
                return ResourceManager.GetString("OrderSearchPage_AddOrderConfirmText", resourceCulture);
            }
        }
        
        internal static string OrderSearchPage_OrderCountString {
            get {
                return ResourceManager.GetString("OrderSearchPage_OrderCountString", resourceCulture);
            }
        }
        
        internal static string OrderSearchPage_SearchErrorAlertText {
            get {
                return ResourceManager.GetString("OrderSearchPage_SearchErrorAlertText", resourceCulture);
            }
        }
        
        internal static string OrderSearchPage_SearchingLoadingText {
            get {
                return ResourceManager.GetString("OrderSearchPage_SearchingLoadingText", resourceCulture);
            }
        }
        
        internal static string OrderSearchPage_Title {
            get {
                return ResourceManager.GetString("OrderSearchPage_Title", resourceCulture);
            }
        }
        
        internal static string OrderSummaryPage_BuildingSummaryLoadingText {
            get {
                return ResourceManager.GetString("OrderSummaryPage_BuildingSummaryLoadingText", resourceCulture);
            }
        }
        
        internal static string OrderSummaryPage_TitleFormat {
            get {
                return ResourceManager.GetString("OrderSummaryPage_TitleFormat", resourceCulture);
            }
        }
        
        internal static string OrderValidator_Completion_NoBOLs {
            get {
                return ResourceManager.GetString("OrderValidator_Completion_NoBOLs", resourceCulture);
            }
        }
        
        internal static string OrderValidator_Completion_NoDeliveredQuantities {
            get {
                return ResourceManager.GetString("OrderValidator_Completion_NoDeliveredQuantities", resourceCulture);
            }
        }
        
        internal static string OrderValidator_Rejection_AlreadyCompleted {
            get {
                return ResourceManager.GetString("OrderValidator_Rejection_AlreadyCompleted", resourceCulture);
            }
        }
        
        internal static string OrderValidator_Rejection_AlreadyRejected {
            get {
                return ResourceManager.GetString("OrderValidator_Rejection_AlreadyRejected", resourceCulture);
            }
        }
        
        internal static string OrderValidator_Rejection_AlreadyStarted {
            get {
                return ResourceManager.GetString("OrderValidator_Rejection_AlreadyStarted", resourceCulture);
            }
        }
        
        internal static string OrderValidator_Rejection_NotFound {
            get {
                return ResourceManager.GetString("OrderValidator_Rejection_NotFound", resourceCulture);
            }
        }
        
        internal static string PaymentPage_AcceptPaymentMismatchConfirmText {
            get {
                return ResourceManager.GetString("PaymentPage_AcceptPaymentMismatchConfirmText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_AmountPaid {
            get {
                return ResourceManager.GetString("PaymentPage_AmountPaid", resourceCulture);
            }
        }
        
        internal static string PaymentPage_Balance {
            get {
                return ResourceManager.GetString("PaymentPage_Balance", resourceCulture);
            }
        }
        
        internal static string PaymentPage_ConfirmPaymentConfirmTitle {
            get {
                return ResourceManager.GetString("PaymentPage_ConfirmPaymentConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PaymentPage_EnterPaymentHelperText {
            get {
                return ResourceManager.GetString("PaymentPage_EnterPaymentHelperText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_InvalidPaymentAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_InvalidPaymentAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_InvalidPaymentAlertTitle {
            get {
                return ResourceManager.GetString("PaymentPage_InvalidPaymentAlertTitle", resourceCulture);
            }
        }
        
        internal static string PaymentPage_InvalidUnitPriceAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_InvalidUnitPriceAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_InvalidUnitPriceAlertTitle {
            get {
                return ResourceManager.GetString("PaymentPage_InvalidUnitPriceAlertTitle", resourceCulture);
            }
        }
        
        internal static string PaymentPage_MissingOrderDetailAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_MissingOrderDetailAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_MissingPaymentAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_MissingPaymentAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_MissingPaymentAlertTitle {
            get {
                return ResourceManager.GetString("PaymentPage_MissingPaymentAlertTitle", resourceCulture);
            }
        }
        
        internal static string PaymentPage_MissingUnitPriceAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_MissingUnitPriceAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_OrderDetailsListLabelText {
            get {
                return ResourceManager.GetString("PaymentPage_OrderDetailsListLabelText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_Payment {
            get {
                return ResourceManager.GetString("PaymentPage_Payment", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentChangedConfirmText {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentChangedConfirmText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentDialog_AmountDue {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentDialog_AmountDue", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentDialog_PaymentAmountHelperText {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentDialog_PaymentAmountHelperText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentDialog_PaymentAmountHintText {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentDialog_PaymentAmountHintText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentDialog_PaymentIdHelperText {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentDialog_PaymentIdHelperText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentId {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentId", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentMismatchConfirmText {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentMismatchConfirmText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentMismatchConfirmTitle {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentMismatchConfirmTitle", resourceCulture);
            }
        }
        
        internal static string PaymentPage_PaymentRequiredAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_PaymentRequiredAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_ShowPaymentDialogErrorText {
            get {
                return ResourceManager.GetString("PaymentPage_ShowPaymentDialogErrorText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_UnitPriceDialog_UnitPriceHelperText {
            get {
                return ResourceManager.GetString("PaymentPage_UnitPriceDialog_UnitPriceHelperText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_UnitPriceDialog_UnitPriceLabelText {
            get {
                return ResourceManager.GetString("PaymentPage_UnitPriceDialog_UnitPriceLabelText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_UpdateOrderDetailErrorAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_UpdateOrderDetailErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_UpdateUnitPriceErrorAlertText {
            get {
                return ResourceManager.GetString("PaymentPage_UpdateUnitPriceErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PaymentPage_UpdateUnitPriceHelperText {
            get {
                return ResourceManager.GetString("PaymentPage_UpdateUnitPriceHelperText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_AttachPhotoButtonText {
            get {
                return ResourceManager.GetString("PhotoPage_AttachPhotoButtonText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_CloseConfirmText {
            get {
                return ResourceManager.GetString("PhotoPage_CloseConfirmText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_MissingPhotoAlertText {
            get {
                return ResourceManager.GetString("PhotoPage_MissingPhotoAlertText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_MissingPhotoAlertTitle {
            get {
                return ResourceManager.GetString("PhotoPage_MissingPhotoAlertTitle", resourceCulture);
            }
        }
        
        internal static string PhotoPage_NoteLabelText {
            get {
                return ResourceManager.GetString("PhotoPage_NoteLabelText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_PhotoFromCameraButtonText {
            get {
                return ResourceManager.GetString("PhotoPage_PhotoFromCameraButtonText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_PhotoFromLibraryButtonText {
            get {
                return ResourceManager.GetString("PhotoPage_PhotoFromLibraryButtonText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_PhotoSavedToastText {
            get {
                return ResourceManager.GetString("PhotoPage_PhotoSavedToastText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_PhotoTypePickerTitle {
            get {
                return ResourceManager.GetString("PhotoPage_PhotoTypePickerTitle", resourceCulture);
            }
        }
        
        internal static string PhotoPage_SaveErrorAlertText {
            get {
                return ResourceManager.GetString("PhotoPage_SaveErrorAlertText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_SavingPhotoLoadingText {
            get {
                return ResourceManager.GetString("PhotoPage_SavingPhotoLoadingText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_ShrinkingFileLoadingText {
            get {
                return ResourceManager.GetString("PhotoPage_ShrinkingFileLoadingText", resourceCulture);
            }
        }
        
        internal static string PhotoPage_Title {
            get {
                return ResourceManager.GetString("PhotoPage_Title", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetCustomerAssetFromBarcode_DoNotFill {
            get {
                return ResourceManager.GetString("PODHelpers_GetCustomerAssetFromBarcode_DoNotFill", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetCustomerAssetFromBarcode_IncompatibleProduct {
            get {
                return ResourceManager.GetString("PODHelpers_GetCustomerAssetFromBarcode_IncompatibleProduct", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetCustomerAssetFromBarcode_MergedAsset {
            get {
                return ResourceManager.GetString("PODHelpers_GetCustomerAssetFromBarcode_MergedAsset", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetCustomerAssetFromBarcode_OtherCustomer {
            get {
                return ResourceManager.GetString("PODHelpers_GetCustomerAssetFromBarcode_OtherCustomer", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetCustomerAssetFromBarcode_WrongCustomer {
            get {
                return ResourceManager.GetString("PODHelpers_GetCustomerAssetFromBarcode_WrongCustomer", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetIsVehicleMetered_NoAssetFoundForID {
            get {
                return ResourceManager.GetString("PODHelpers_GetIsVehicleMetered_NoAssetFoundForID", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetIsVehicleMetered_NoDeliveryAsset {
            get {
                return ResourceManager.GetString("PODHelpers_GetIsVehicleMetered_NoDeliveryAsset", resourceCulture);
            }
        }
        
        internal static string PODHelpers_GetIsVehicleMetered_NoTripFound {
            get {
                return ResourceManager.GetString("PODHelpers_GetIsVehicleMetered_NoTripFound", resourceCulture);
            }
        }
        
        internal static string PODHelpers_RunServerTest_CannotConnectToServer {
            get {
                return ResourceManager.GetString("PODHelpers_RunServerTest_CannotConnectToServer", resourceCulture);
            }
        }
        
        internal static string POISearchPage_ActivityNavigationErrorAlertText {
            get {
                return ResourceManager.GetString("POISearchPage_ActivityNavigationErrorAlertText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_AddStopConfirmText {
            get {
                return ResourceManager.GetString("POISearchPage_AddStopConfirmText", resourceCulture);
            }
        }
        
        internal static string POISearchPage_AddStopConfirmTitle {
            get {
                return ResourceManager.GetString("POISearchPage_AddStopConfirmTitle", resourceCulture);
            }
        }
        
        internal static string POISearchPage_FindingFuelingStationsLoadingText {
            get {
                return ResourceManager.GetString("POISearchPage_FindingFuelingStationsLoadingText", resourceCulture);
            }
        }
    }
}
