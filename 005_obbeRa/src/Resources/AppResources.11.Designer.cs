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
    }
}
