/*
 * Shows a mobile form in a popup, either read-only from a form that was already completed or newly
 * built from a stored definition plus an optional context object. OnPopupOpened reads those
 * parameters and then calls Initialize, which builds the form once behind a loading dialog.
 * Complete checks that the form is valid and returns it under "completedForm". Cancel asks for
 * confirmation unless the form is read-only, and on a yes returns null under the same key. The
 * dismiss handler also re-initialises the localization resource manager.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Acr.UserDialogs;
using solneRen.MobileForms.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;

using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
    public class MobileFormViewerPageViewModel : BindableBase, IPopupAware
    {
        /// <summary>
        /// Optional object taken from the "context" parameter and handed to MobileForm.Create
        /// together with the definition.
        /// </summary>
        private object _formContext;
        private obbeRa.Models.DataModel.MobileForm _formEntity;
        /// <summary>
        /// Set when the opener passes a finished form. A non-null value here makes Initialize show
        /// that form read-only instead of building a new one.
        /// </summary>
        private solneRen.MobileForms.Models.MobileForm _completeForm;
        /// <summary>
        /// Ensures the build in Initialize runs at most once per instance. It is set only after a
        /// successful build, so a build that throws leaves it false.
        /// </summary>
        private bool _inited = false;

        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly IInstrumentation instrumentation;
        private bool _isReadonly;
        private solneRen.MobileForms.Models.MobileForm _form;

        public MobileFormViewerPageViewModel(INavigationService navigationService, IUserDialogs userDialogs, IUserPrompts userPrompts, IInstrumentation instrumentation)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.instrumentation = instrumentation;

            CompleteCommand = new DelegateCommand(async () =>
            {
                // An invalid form raises an alert and returns early, so the popup stays open for
                // correction.
                if (!Form.IsValid)
                {
                    await userPrompts.AlertAsync(AppResources.MobileFormsPage_FormNotValidAlertText, AppResources.Global_Invalid, AppResources.Global_Ok);
                    return;
                }

                this.instrumentation.Verbose("form complete. closing", "MOBILE_FORMS");
                RequestDismiss?.Invoke(new PopupParameters() {
                    {"completedForm", _form}
                });
            }, () => !IsReadOnly).ObservesProperty(()=>IsReadOnly);

            CancelCommand = new DelegateCommand(async () => {

                // A read-only form closes without a prompt. An editable form needs the user to
                // confirm before it is discarded.
                var confirm = IsReadOnly;
                if (!confirm)
                {
                    confirm = await userPrompts.ConfirmAsync(AppResources.MobileFormsPage_CancelConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                }

                if (confirm)
                {
                    // A null "completedForm" marks a cancel, unlike Complete, which returns the
                    // form. If the user answers no, the popup stays open.
                    RequestDismiss?.Invoke(new PopupParameters() {
                        {"completedForm", null}
                    });
                }
                this.instrumentation.Verbose("form canceled. closing", "MOBILE_FORMS");
            });
        }

        public void Initialize()
        {
            if (!_inited)
            {
                this.instrumentation.Verbose("building form on popup", "MOBILE_FORMS");
                try
                {
                    // The loading dialog is disposed when the using block ends, whether the build
                    // succeeds or throws.
                    using (var progress = userDialogs.Loading(AppResources.MobileFormsPage_BuildingFormLoadingText + "..."))
                    {
                        // A supplied completed form takes precedence over a definition. IsReadOnly
                        // is set before Form, so the command guard is already updated when the
                        // form appears.
                        if (_completeForm != null)
                        {
                            IsReadOnly = true;
                            Form = _completeForm;
                        }

                        // MobileForm.Create runs only when no completed form was supplied. That is
                        // the case where OnPopupOpened required the "mobileForm" entity.
                        if (Form == null)
                        {
                            Form = solneRen.MobileForms.Models.MobileForm.Create(_formEntity.Definition, _formContext);
                        }

                        this.instrumentation.Verbose($"loaded form {_form.Name} in popup", "MOBILE_FORMS");

                    }
                }
                catch (Exception e)
                {
                    // The full exception is logged and then rethrown, so it propagates out of
                    // OnPopupOpened and _inited stays false.
                    this.instrumentation.Verbose($"error loading form: {e}", "MOBILE_FORMS");
                    throw;
                }
                _inited = true;
            }
        }
        public ICommand CompleteCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public LocalizedString CancelButtonText
        {
            get { return new LocalizedString(() => AppResources.Global_Cancel); }
        }

        public LocalizedString CompleteButtonText
        {
            get { return new LocalizedString(() => AppResources.Global_Complete); }
        }

        public void OnPopupOpened(IPopupParameters parameters)
        {
            this.instrumentation.Verbose("initializing popup", "MOBILE_FORMS");
            // The "completedForm" key is checked first. "mobileForm" is required only when it is
            // absent.
            var tryCompleted = parameters.TryGetValue("completedForm", out _completeForm);
            if (!tryCompleted)
            {
                var tryForm = parameters.TryGetValue("mobileForm", out _formEntity);
                if (!tryForm)
                {
                    // Thrown before Initialize, so no loading dialog or build is attempted without
                    // a definition.
                    throw new NavigationParameterException("mobileForm", string.Format(AppResources.Global_GenericParameterMissingFormat, "mobileForm"));
                }
                else
                {
                    this.instrumentation.Verbose($"got form from parameters: {_formEntity.Definition}", "MOBILE_FORMS");
                }
            }
            // The context is optional and is read through the indexer only after ContainsKey
            // confirms the key is present.
            if (parameters.ContainsKey("context"))
            {
                _formContext = parameters["context"];
            }

            Initialize();
        }

        public void OnPopupDismissed()
        {
            this.instrumentation.Verbose("closing popup", "MOBILE_FORMS");
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);
        }

        public solneRen.MobileForms.Models.MobileForm Form
        {
            get => _form;
            // FormName is derived from _form, so its change is raised alongside Form.
            set => SetProperty(ref _form, value, () => {
                RaisePropertyChanged(nameof(FormName));
            });
        }

        /// <summary>
        /// Falls back to a fixed title while no form is loaded.
        /// </summary>
        public string FormName => _form?.Name ?? "Mobile Forms Viewer";
        public bool FormIsValid => Form.IsValid;
        public event Action<IPopupParameters> RequestDismiss;
        public bool IsReadOnly { get => _isReadonly; set => SetProperty(ref _isReadonly, value); }
        public string Culture => CultureInfo.CurrentCulture.Name;

        private static object locker = new object();
    }
}
