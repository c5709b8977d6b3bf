/*
 * Runs the page where a driver finishes a delivery: it takes the order from the navigation
 * parameters, gathers the customer's proof-of-delivery contacts and captures a signer name, a
 * signature, notes and a reference number. On first arrival it looks up other orders for the same
 * ship-to and asks whether they should be completed together; returning from signature capture
 * delivers the signature bytes. Each bound input raises EvaluateValidationBindings, which
 * re-raises the error flags so the view and CompleteCommand stay current. CompleteCommandHandler
 * copies the page values onto each chosen order and completes them one at a time through the order
 * manager, stopping at the first failure, then returns to the stop list.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Orders;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.Interfaces;
using obbeRa.Models.Printing;
using MeterService;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Prism.Commands;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using obbeRa.Models.DTO;

namespace obbeRa.ViewModels
{
    public class CompleteOrderPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Raw signature image; the SignatureImage stream is rebuilt from this field, and
        /// validation treats null or zero length as no signature.
        /// </summary>
        private byte[] _signatureBytes;
        private bool _requireSignature;
        private bool _allowEditCustomerEmail;
        private bool _canEditPoNumber;
        private bool _allowToggleEPOD;
        /// <summary>
        /// Reasons offered when the customer cannot sign, split from a '|'-separated preference;
        /// empty pieces are dropped, so "Closed||Refused" gives two reasons.
        /// </summary>
        private readonly string[] _noSignatureReasons;
        /// <summary>
        /// Other orders for the same ship-to as (order ref id, flag) pairs; only pairs whose flag
        /// is true are ever completed with this order.
        /// </summary>
        private List<Tuple<Guid, bool>> _otherOrders = new List<Tuple<Guid, bool>>();
        /// <summary>
        /// Null until the driver has been asked (or no other orders exist); true means complete
        /// every flagged order together, false or null means complete this order alone.
        /// </summary>
        private bool? _completeForAll = null;
        private bool _emailIsInEditMode;
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IUserDialogs userDialogs;
        private readonly IPODHelpers podHelpers;
        private readonly IOrderManager orderManager;
        private readonly IStreamUtils streamUtils;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IMeterHelpers meterHelpers;
        private readonly IMeterService meterService;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings settings;
        private readonly IMobileFormsHelpers mobileForms;
        private readonly IFileManager fileManager;
        private ImageSource _signatureImage;
        private bool _shouldSendEmailReceipts;
        private string _signedBy;
        private ObservableCollection<CustomerContact> _customerContacts;
        private string _customerEmail;
        private string _orderNotes;
        private string _customerReferenceNumber;
        private bool _missingCustomerReferenceNumber;
        private bool _canEditEmail;

        public CompleteOrderPageViewModel(INavigationService navigationService, IDeliveryDb database, IUserDialogs userDialogs, IPODHelpers podHelpers, IUserPrompts userPrompts, IOrderManager orderManager, IStreamUtils streamUtils, IPrintingHelpers printingHelpers, IMeterHelpers meterHelpers, IInstrumentation instrumentation, IAppSettings settings, IMobileFormsHelpers mobileForms, IFileManager fileManager)
        {
            this.settings = settings;
            this.mobileForms = mobileForms;
            this.fileManager = fileManager;
            this.instrumentation = instrumentation;
            this.meterHelpers = meterHelpers;
            this.meterService = meterHelpers.MeterService;
            this.printingHelpers = printingHelpers;
            this.streamUtils = streamUtils;
            this.orderManager = orderManager;
            this.userPrompts = userPrompts;
            this.podHelpers = podHelpers;
            this.userDialogs = userDialogs;
            this.database = database;
            this.navigationService = navigationService;

            // ObservesProperty makes Prism re-check CanCompleteOrder whenever any listed property
            // raises PropertyChanged, so the button enables itself once the signer and signature
            // are supplied.
            CompleteCommand = new DelegateCommand(async () => await CompleteCommandHandler(), () => CanCompleteOrder).ObservesProperty(() => SignedBy).ObservesProperty(() => SignatureImage).ObservesProperty(() => CustomerEmail).ObservesProperty(() => CanEditEmail).ObservesProperty(() => ShouldSendEmailReceipts).ObservesProperty(() => RequireSignature);
            SignatureCommand = new DelegateCommand(async () => await SignatureCommandHandler());
            CustomerNotAvailableCommand = new DelegateCommand(async () => await CustomerNotAvailableCommandHandler());
            // Edit mode can only be toggled while CanEditEmail is true, which in turn depends on
            // the receipt flag and the two preferences.
            ToggleEmailEditModeCommand = new DelegateCommand(ToggleEmailEditModeCommandHandler, () => CanEditEmail).ObservesProperty(() => ShouldSendEmailReceipts).ObservesProperty(() => CanEditEmail);
            ShowContactInfoCommand = new DelegateCommand<CustomerContact>(async (obj) =>
            {
                // Only contacts with a stored ID or made on this device open in the dialog; the
                // entries LoadContacts builds from the order's email string set neither.
                if (obj.ID.HasValue || obj.CreatedOnMobile)
                {
                    NewContact = obj;
                    ShowAddContactDialog = true;
                }
            });
            RemoveContactInfoCommand = new DelegateCommand<CustomerContact>(async (obj) =>
            {
                // Contacts that came from the database cannot be removed here, only ones added on
                // the device; the others get an alert and stay.
                if (!obj.CreatedOnMobile)
                {
                    await this.userDialogs.AlertAsync(AppResources.CompleteOrderPage_CannotRemoveAlertText, AppResources.Global_Remove, AppResources.Global_Ok);
                    return;
                }
                if (await this.userDialogs.ConfirmAsync(string.Format(AppResources.CompleteOrderPage_RemoveContactConfirmTextFormat, obj.ContactName), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                {
                    CustomerContacts.Remove(obj);
                }
                // Raised whether or not the driver confirmed, so the list binding re-reads the
                // collection either way.
                RaisePropertyChanged(nameof(CustomerContacts));
            });
            AddContactCommand = new DelegateCommand(() =>
            {
                // A fresh ContactRefId identifies this contact, so SaveContactCommand can tell
                // whether it is already in the list.
                NewContact = new CustomerContact()
                {
                    CreatedOnMobile = true,
                    CustomerRefId = Order.CustomerRefId,
                    ContactRefId = Guid.NewGuid()
                };
                ShowAddContactDialog = true;
            }, () => CanEditEmail).ObservesProperty(() => CanEditEmail);
            SaveContactCommand = new DelegateCommand(async () =>
            {
                // Only contacts added on the device and not yet stored are validated and added;
                // saving any other contact does nothing.
                if (!NewContact.ID.HasValue && NewContact.CreatedOnMobile)
                {
                    if (string.IsNullOrEmpty(NewContact.FirstName) || string.IsNullOrEmpty(NewContact.LastName))
                    {
                        await this.userDialogs.AlertAsync(AppResources.CompleteOrderPage_AddContact_NamesRequiredAlertText, AppResources.CompleteOrderPage_AddContact_ErrorAlertTitle);
                        return;
                    }
                    // Each channel switched on needs its matching field: any text option needs a
                    // mobile number, any email option an address, any WhatsApp option a WhatsApp
                    // number. The first missing one stops the save with an alert.
                    if (NewContact.TextASN || NewContact.TextOTW || NewContact.TextPOD)
                    {
                        if (string.IsNullOrEmpty(NewContact.MobilePhone))
                        {
                            await this.userDialogs.AlertAsync(AppResources.CompleteOrderPage_AddContact_MobilePhoneRequiredAlertText, AppResources.CompleteOrderPage_AddContact_ErrorAlertTitle);
                            return;
                        }
                    }
                    if (NewContact.EmailASN || NewContact.EmailOTW || NewContact.EmailPOD)
                    {
                        if (string.IsNullOrEmpty(NewContact.Email))
                        {
                            await this.userDialogs.AlertAsync(AppResources.CompleteOrderPage_AddContact_EmailAddressRequiredAlertText, AppResources.CompleteOrderPage_AddContact_ErrorAlertTitle);
                            return;
                        }
                    }
                    if (NewContact.WhatsAppASN || NewContact.WhatsAppOTW || NewContact.WhatsAppPOD)
                    {
                        if (string.IsNullOrEmpty(NewContact.WhatsAppNumber))
                        {
                            await this.userDialogs.AlertAsync(AppResources.CompleteOrderPage_AddContact_WhatsAppNumberRequiredAlertText, AppResources.CompleteOrderPage_AddContact_ErrorAlertTitle);
                            return;
                        }
                    }
                    // Matching on ContactRefId keeps a second save of the same new contact from
                    // adding it twice.
                    if (!CustomerContacts.Any(c => c.ContactRefId == NewContact.ContactRefId))
                    {
                        CustomerContacts.Add(NewContact);
                    }
                }
            });
            CancelAddContactCommand = new DelegateCommand(() =>
            {
                ShowAddContactDialog = false;
            });
            AppendPoCommand = new DelegateCommand(async () =>
            {
                // The reference number holds a base part and an optional extension after '~'. For
                // "123~A" the prompt opens with "A"; entering "B" gives "123~B", while a blank
                // answer keeps "123~A".
                string[] poParts = CustomerReferenceNumber.Split('~');
                string extendedPo = null;
                if (poParts.Length > 1)
                {
                    extendedPo = poParts[1];
                }
                var res = await this.userDialogs.PromptAsync(AppResources.CompleteOrderPage_AdditionalPoNumberPromptText, AppResources.CompleteOrderPage_AdditionalPoNumberPromptTitle, AppResources.Global_Save, AppResources.Global_Cancel, extendedPo);
                if (res.Ok)
                {
                    // FirstOrDefault is "" only for an empty split result; Split on a non-null
                    // string always yields at least one element.
                    string first = poParts.FirstOrDefault() ?? "";
                    // A blank answer rebuilds the value from its existing parts, so the current
                    // extension is kept rather than cleared.
                    if (string.IsNullOrWhiteSpace(res.Text))
                    {
                        CustomerReferenceNumber = first;
                        if (!string.IsNullOrWhiteSpace(extendedPo)) {
                            CustomerReferenceNumber += "~" + extendedPo.Trim();
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(res.Text))
                    {
                        CustomerReferenceNumber = first + "~" + res.Text.Trim();
                    }
                }
            });
            InstructionsCommand = new DelegateCommand(InstructionsCommandHandler);

            // Determine whether the driver can edit customer emails
            _allowEditCustomerEmail = this.database.GetPreferenceValue<bool>(AppConstants.g_DRIVERS_CAN_EDIT_CUSTOMER_EMAIL_PREFERENCE_KEY, true);
            _allowToggleEPOD = this.database.GetPreferenceValue<bool>(AppConstants.g_DRIVERS_CAN_TOGGLE_EPOD_PREFERENCE_KEY, true);

            string customerNoSignatureReasons = this.database.GetPreferenceValue<string>(AppConstants.g_CUSTOMER_NOT_AVAILABLE_REASONS_PREFERENCE_KEY, AppConstants.g_DEFAULT_CUSTOMER_NOT_AVAILABLE_REASONS);

            // An empty preference string gives an empty array, in which case
            // CustomerNotAvailableCommandHandler shows nothing.
            _noSignatureReasons = customerNoSignatureReasons.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            RaisePropertyChanged(nameof(CanEditEmail));
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Without an "order" parameter none of the order-dependent state is set, and
            // MissingCustomerReferenceNumber stays false.
            if (parameters.ContainsKey("order"))
            {
                // Setting Order first runs its setter, which fills the email, notes, receipt flag
                // and reference fields; LoadContacts below reads _order, so this step must come
                // first.
                Order = parameters["order"] as Order;

                LoadContacts();

                // The customer's rule decides whether signer and signature are mandatory; the
                // helper text is raised next so the "Required"/"Optional" label follows.
                RequireSignature = podHelpers.IsSignatureRequired(Order.CustomerRefId);

                RaisePropertyChanged(nameof(SignedByHelperText));

                EvaluateValidationBindings();
            }
            // Appending to the reference number is allowed only when the preference allows it and
            // the order already has one; this must follow the Order setter, which sets
            // MissingCustomerReferenceNumber.
            CanEditPoNumber = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_APPEND_PO_NUMBER_PREFERENCE_KEY, AppConstants.g_ALLOW_APPEND_PO_NUMBER_DEFAULT_VALUE) && !MissingCustomerReferenceNumber;
        }

        private void LoadContacts()
        {
            // Starts from stored contacts for this customer that want a proof of delivery by
            // email, text or WhatsApp.
            var contacts = database.GetTable<CustomerContact>().Where(c => c.CustomerRefId == _order.CustomerRefId && (c.EmailPOD || c.TextPOD || c.WhatsAppPOD)).ToList();

            foreach (var emailAddress in (_order.CustomerEmail ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                contacts.Add(new CustomerContact()
                {
                    Email = emailAddress.Trim(),
                    EmailPOD = true,
                    TextPOD = false,
                    WhatsAppPOD = false
                });
            }

            // Entries without a last name, such as those built from addresses above, sort by their
            // email instead.
            CustomerContacts = new System.Collections.ObjectModel.ObservableCollection<CustomerContact>(contacts.OrderBy(c => c.LastName ?? c.Email));
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            IProgressDialog progressDialog = null;
            // The same-ship-to check runs only on a fresh navigation, not when coming back from
            // signature capture.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                try
                {
                    progressDialog = this.userDialogs.Loading($"{AppResources.CompleteOrderPage_StatusCheckLoadingMessage}...", null, null, true);
                    //Check to see if there are any orders for this customer that do not have a signature, if so ask the
                    //user if they want to update all orders to have the same signature.
                    if (!_completeForAll.HasValue)
                    {
                        // The lookup runs on a worker thread so the loading dialog keeps
                        // animating.
                        _otherOrders = await Task.Run(() => this.podHelpers.GetOrderRefIdsForSameShipTo(Order.CustomerRefId, Order.OrderRefId));

                        if (!_otherOrders.Any())
                        {
                            // With no other orders there is nothing to ask, so the answer is fixed
                            // at true and the list stays empty.
                            _completeForAll = true;
                        }
                        else
                        {
                            // If every other order is flagged, the driver picks between all of
                            // them and this one alone; the answer is stored as true or false.
                            if (_otherOrders.All(o => o.Item2))
                            {
                                //Hide before modal alert
                                progressDialog.Hide();
                                bool res = await this.userPrompts.ConfirmAsync(AppResources.CompleteOrderPage_CompleteAllConfirmText, AppResources.Global_Confirm, AppResources.Global_All, AppResources.CompleteOrderPage_CompleteThisOneButtonText);
                                _completeForAll = res;
                            }
                            else
                            {
                                //Hide before modal alert
                                progressDialog.Hide();
                                // Otherwise a confirmation is shown; when it returns false the
                                // page leaves for the stop list, and when true the driver stays
                                // and _completeForAll stays null, so only this order is completed.
                                if (!await this.userPrompts.ConfirmAsync(AppResources.CompleteOrderPage_GetSingleSignatureConfirmText, AppResources.Global_Confirm, AppResources.Global_Close, "Wait"))
                                    await this.navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage");
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every exit path, including early navigation, so the loading dialog
                    // is never left open.
                    if (progressDialog != null)
                    {
                        progressDialog.Dispose();
                        progressDialog = null;
                    }
                }

            }
            else
            {
                if (parameters.GetNavigationMode() == NavigationMode.Back)
                {
                    // Returning from the signature page carries the drawn signature as bytes.
                    if (parameters.ContainsKey("signature"))
                    {
                        var signature = parameters.GetValue<byte[]>("signature");
                        this.SignatureBytes = signature;
                        // The factory opens a new MemoryStream over _signatureBytes each time the
                        // image loads.
                        this.SignatureImage = ImageSource.FromStream(() => new MemoryStream(_signatureBytes));
                        if (parameters.TryGetValue("saveSignature", out bool saveAsSignature))
                        {
                            // When the driver asked to keep it, the signature is stored base64 in
                            // settings, where CustomerNotAvailableCommandHandler reuses it, and is
                            // also passed on through podHelpers.
                            if (saveAsSignature)
                            {
                                settings.UserSignature = Convert.ToBase64String(signature);
                                podHelpers.CreateSaveDriverSignatureMessage(signature);
                            }
                        }
                    }
                }
            }
        }

        public ICommand InstructionsCommand { get; private set; }
        private void InstructionsCommandHandler()
        {
            // Prefilled with the current notes and limited to 255 characters; notes change only
            // when the driver presses OK.
            PromptConfig config = new PromptConfig().SetText(OrderNotes)
                .SetPlaceholder(AppResources.Global_EnterCommentsPlaceholderText + "...")
                .SetMessage(AppResources.Global_EnterCommentsForOrderPromptText)
                .SetTitle(AppResources.Global_EnterCommentsPromptTitle)
                .SetOkText(AppResources.Global_EnterCommentsAddCommentButtonText)
                .SetCancelText(AppResources.Global_Cancel)
                .SetMaxLength(255)
                .SetAction(res => {
                    if (res.Ok)
                    {
                        OrderNotes = res.Text;
                    }
                });
            userDialogs.Prompt(config);
        }

        public ICommand AppendPoCommand { get; private set; }
        public ICommand ShowContactInfoCommand { get; private set; }
        public ICommand RemoveContactInfoCommand { get; private set; }
        public ICommand AddContactCommand { get; private set; }
        public ICommand SaveContactCommand { get; private set; }
        public ICommand CancelAddContactCommand { get; private set; }
        public bool ShowAddContactDialog
        {
            get => _showAddContactDialog;
            set => SetProperty(ref _showAddContactDialog, value);
        }
        private bool _showAddContactDialog;
        public bool CanEditPoNumber
        {
            get => _canEditPoNumber;
            set => SetProperty(ref _canEditPoNumber, value);
        }

        private CustomerContact _newCustomerContact;

        public CustomerContact NewContact
        {
            get => _newCustomerContact;
            set => SetProperty(ref _newCustomerContact, value);
        }

        public ICommand ToggleEmailEditModeCommand { get; private set; }
        private void ToggleEmailEditModeCommandHandler()
        {
            EmailIsInEditMode = !EmailIsInEditMode;
        }

        public ICommand SignatureCommand { get; private set; }
        private async Task SignatureCommandHandler()
        {
            // The capture page hands the signature back through the "signature" parameter handled
            // in OnNavigatedTo.
            await this.navigationService.NavigateAsync("SignatureCapture");
        }

        public ICommand CustomerNotAvailableCommand { get; private set; }
        public async Task CustomerNotAvailableCommandHandler()
        {
            // With no configured reasons this command does nothing.
            if (_noSignatureReasons.Any())
            {
                string selectedReason = await this.userDialogs.ActionSheetAsync(AppResources.CompleteOrderPage_CustomerNotAvailableReasonActionSheetTitle, AppResources.Global_Cancel, null, null, _noSignatureReasons);

                // ActionSheetAsync returns the cancel button's text when cancelled, so that value
                // is compared here.
                if (selectedReason != AppResources.Global_Cancel)
                {
                    // The chosen reason stands in as the signer's name, and the driver's saved
                    // signature, if any, fills the signature so validation can pass.
                    this.SignedBy = selectedReason;
                    if (!string.IsNullOrEmpty(settings.UserSignature))
                    {
                        byte[] sigBytes = Convert.FromBase64String(settings.UserSignature);
                        SignatureBytes = sigBytes;
                        SignatureImage = ImageSource.FromStream(() => new MemoryStream(_signatureBytes));
                    }
                }
            }
        }

        /// <summary>
        /// True only while a signature is required and either the image or its bytes are missing or
        /// empty, the same rule Validate uses.
        /// </summary>
        public bool SignatureError
        {
            get
            {
                return _requireSignature && (this.SignatureImage == null || _signatureBytes == null || _signatureBytes.Length == 0);
            }
        }

        public bool SignedByError
        {
            get
            {
                return _requireSignature && string.IsNullOrEmpty(SignedBy);
            }
        }

        /// <summary>
        /// Applies only when receipts will be sent and the email is editable; then the address must
        /// be non-blank and a valid ';'-separated list.
        /// </summary>
        public bool CustomerEmailError
        {
            get
            {
                return _shouldSendEmailReceipts && CanEditEmail && (string.IsNullOrWhiteSpace(CustomerEmail) || !_customerEmail.IsValidEmailAddressDelimitedList(';'));
            }
        }

        /// <summary>
        /// Empty when there is no email error; otherwise says whether the address is missing or
        /// malformed.
        /// </summary>
        public string CustomerEmailErrorText
        {
            get
            {
                if (CustomerEmailError)
                {
                    if (string.IsNullOrWhiteSpace(CustomerEmail))
                    {
                        return "Customer email required";
                    }
                    if (!_customerEmail.IsValidEmailAddressDelimitedList(';')) {
                        return "Invalid customer email address(es)";
                    }
                    return "Customer email error";
                }
                return "";
            }
        }

        public Order Order
        {
            get => _order;
            // The callback runs only when a different order is assigned. Inside it, setting
            // ShouldSendEmailReceipts may recompute CanEditEmail, but the later CanEditEmail line
            // overwrites that, so right after loading CanEditEmail equals the driver-edit
            // preference.
            set => SetProperty(ref _order, value, () =>
            {
                CustomerEmail = _order.CustomerEmail;
                OrderNotes = _order.OrderNotes;
                ShouldSendEmailReceipts = _order.SendEmailReceipts;
                CanSetAutoEmail = _allowToggleEPOD;
                CanEditEmail = _allowEditCustomerEmail;
                CustomerReferenceNumber = _order.AlternateOrderNo;
                // A blank or whitespace alternate number counts as missing, which also blocks
                // appending in InitializeAsync.
                MissingCustomerReferenceNumber = string.IsNullOrWhiteSpace(_order.AlternateOrderNo);
                RaisePropertyChanged(nameof(CanEditEmail));
                EvaluateValidationBindings();
            });
        }

        private Order _order;

        public bool RequireSignature
        {
            get => _requireSignature;
            set => SetProperty(ref _requireSignature, value, () =>
            {
                EvaluateValidationBindings();
            });
        }

        public ImageSource SignatureImage
        {
            get => _signatureImage;
            set => SetProperty(ref _signatureImage, value, () => {
                EvaluateValidationBindings();
            });
        }

        public byte[] SignatureBytes
        {
            get => _signatureBytes;
            set => SetProperty(ref _signatureBytes, value, () => EvaluateValidationBindings());
        }

        public bool ShouldSendEmailReceipts
        {
            get => _shouldSendEmailReceipts;
            set => SetProperty(ref _shouldSendEmailReceipts, value, () => {
                // From here on, changing the receipt flag limits editing to when receipts are on,
                // drivers may edit emails, and toggling auto-email is allowed; with receipts off
                // it is false.
                CanEditEmail = _shouldSendEmailReceipts && _allowEditCustomerEmail && _canSetAutoEmail;
                RaisePropertyChanged(nameof(EmailIsInEditMode));
                EvaluateValidationBindings();
            });
        }

        /// <summary>
        /// Completion is allowed exactly when Validate produces no message.
        /// </summary>
        public bool CanCompleteOrder
        {
            get { return string.IsNullOrEmpty(this.Validate()); }
        }

        public ICommand CompleteCommand { get; private set; }

        public Xamarin.CommunityToolkit.Helpers.LocalizedString SignedByHelperText
        {
            // LocalizedString re-evaluates the lambda, so the label follows both the culture and
            // the current RequireSignature.
            get => new Xamarin.CommunityToolkit.Helpers.LocalizedString(() => RequireSignature ? AppResources.Global_Required : AppResources.Global_Optional);
        }

        public string SignedBy
        {
            get => _signedBy;
            set => SetProperty(ref _signedBy, value, () => EvaluateValidationBindings());
        }

        public ObservableCollection<CustomerContact> CustomerContacts
        {
            get => _customerContacts;
            set => SetProperty(ref _customerContacts, value);
        }

        public string CustomerEmail
        {
            get => _customerEmail;
            set => SetProperty(ref _customerEmail, value, () => EvaluateValidationBindings());
        }

        public bool EmailIsInEditMode
        {
            get => _emailIsInEditMode;
            set => SetProperty(ref _emailIsInEditMode, value);
        }

        public string OrderNotes
        {
            get => _orderNotes;
            set => SetProperty(ref _orderNotes, value);
        }

        public string CustomerReferenceNumber
        {
            get => _customerReferenceNumber;
            set => SetProperty(ref _customerReferenceNumber, value);
        }

        public bool MissingCustomerReferenceNumber
        {
            get => _missingCustomerReferenceNumber;
            set => SetProperty(ref _missingCustomerReferenceNumber, value);
        }

        public bool CanEditEmail
        {
            get => _canEditEmail;
            set => SetProperty(ref _canEditEmail, value, () => {
                EvaluateValidationBindings();
            });
        }

        public bool CanSetAutoEmail
        {
            get => _canSetAutoEmail;
            set => SetProperty(ref _canSetAutoEmail, value, () => {
                EvaluateValidationBindings();
            });
        }
        private bool _canSetAutoEmail;

        /// <summary>
        /// Checks only the signer name and the signature, and only when a signature is required;
        /// each failure adds one line to the returned text, and an empty result means valid.
        /// </summary>
        private string Validate()
        {
            StringBuilder message = new StringBuilder();

            if (this._requireSignature)
            {
                if (string.IsNullOrEmpty(this.SignedBy))
                {
                    message.AppendLine(AppResources.CompleteOrderPage_Validation_SignedByMissing);
                }
            }

            if (this._requireSignature)
            {
                if (this.SignatureImage == null || _signatureBytes == null || _signatureBytes.Length == 0)
                {
                    message.AppendLine(AppResources.CompleteOrderPage_Validation_SignatureMissing);
                }
            }

            return message.ToString();
        }

        /// <summary>
        /// The error properties are computed on read, so raising them here is what makes bindings
        /// re-read them after any input changes.
        /// </summary>
        private void EvaluateValidationBindings()
        {
            RaisePropertyChanged(nameof(SignedByError));
            RaisePropertyChanged(nameof(CustomerEmailError));
            RaisePropertyChanged(nameof(CustomerEmailErrorText));
            RaisePropertyChanged(nameof(SignatureError));
            RaisePropertyChanged(nameof(CanCompleteOrder));
        }

        public async Task CompleteCommandHandler()
        {
            // Re-validated on execution rather than trusting the command's enabled state.
            var valSummary = this.Validate();

            if (string.IsNullOrEmpty(valSummary))
            {
                IProgressDialog progressDialog = null;

                try
                {
                    progressDialog = this.userDialogs.Loading($"{AppResources.CompleteOrderPage_CompletingOrdersLoadingMessage}...", null, null, true);

                    // The other orders for the same ship-to that can be completed are completed
                    // with this one when the driver chose all; those already complete are left.
                    var orders = new List<Order> { Order };
                    if (_completeForAll == true)
                    {
                        // Flagged ids are loaded from the database, and any already complete are
                        // skipped.
                        orders.AddRange(_otherOrders.Where(o => o.Item2).Select(o => database.GetOrder(o.Item1)).Where(o => !o.IsComplete));
                    }

                    // Every order receives the same signer, signature, notes, reference number and
                    // receipt flag from the page.
                    foreach (var order in orders)
                    {
                        progressDialog.Title = string.Format(AppResources.CompleteOrderPage_CompletingOrderLoadingMessageFormat, order.OrderNo);
                        order.SignedBy = SignedBy;
                        order.b64Signature = SignatureBytes;
                        order.OrderNotes = OrderNotes;
                        order.AlternateOrderNo = CustomerReferenceNumber;
                        order.SendEmailReceipts = ShouldSendEmailReceipts;
                        // The POD e-mail contacts are the addresses the receipt is e-mailed to.
                        order.CustomerEmail = string.Join(";", CustomerContacts.Where(c => c.EmailPOD && !string.IsNullOrWhiteSpace(c.Email)).Select(c => c.Email));

                        var result = await orderManager.CompleteOrder(order);
                        // Item1 reports success and Item2 holds the message shown on failure; the
                        // loop stops at the first failed order, leaving later orders in the list
                        // untouched.
                        if (!result.Item1)
                        {
                            // The loading dialog is hidden before the alert so it does not cover
                            // it; finally then disposes it.
                            progressDialog.Hide();
                            await this.userPrompts.AlertAsync(result.Item2, AppResources.CompleteOrderPage_CannotCompleteOrderAlertTitle);
                            return;
                        }
                    }
                }
                finally
                {
                    progressDialog?.Dispose();
                }

                // The stop list receives the Rtd value and number of the page's own order, not
                // those of the other orders completed with it.
                var navResult = await this.navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage", new NavigationParameters { { "order_complete", Order.Rtd.Value }, { "order_number", Order.OrderNo } });
                if (!navResult.Success)
                {
                    await this.userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "stop list", navResult.Exception.Message), AppResources.CompleteOrderPage_CompleteOrderErrorAlertText);
                }
            }
        }

        /// <summary>
        /// Empty override, so disposing this view model does no work.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
