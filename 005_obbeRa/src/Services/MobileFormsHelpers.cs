using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Prism.Services;
using XCT.Popups.Prism;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Locator.Extensions;
using solneRen.MobileForms.Models;
using Acr.UserDialogs;
using obbeRa.Models;
using Newtonsoft.Json;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Models.Interfaces;
using Position = Plugin.Geolocator.Abstractions.Position;
using MobileForm = solneRen.MobileForms.Models.MobileForm;
using obbeRa.Resources;
using obbeRa.Components.Extensions;
using Xamarin.CommunityToolkit.Helpers;

namespace obbeRa.Services
{
	/// <summary>
	/// A class providing mobile forms related services
	/// </summary>
	public partial class MobileFormsHelpers : IMobileFormsHelpers {

		#region Fields

		// Database context
		private readonly IDeliveryDb database;

		// Application settings
		private readonly IAppSettings appSettings;

		// GPS Info
		private readonly IGpsManager gpsManager;

		// Instrumentation service
		private readonly IInstrumentation instrumentation;

		// Popup service
		private readonly IPopupService popupService;

		// Device service
		private readonly IDeviceService deviceService;

		// User dialogs
		private readonly IUserDialogs userDialogs;
		private readonly IUserPrompts userPrompts;

		#endregion


		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="database">The database service</param>
		/// <param name="appSettings">The application settings service</param>
		/// <param name="gpsManager">The gps manager</param>
		/// <param name="instrumentation">The logger service</param>
		/// <param name="popupService">The popup service</param>
		/// <param name="deviceService">The device service</param>
		/// <param name="userPrompts">The user prompts service</param>
		/// <param name="userDialogs">The user dialogs service</param>
		public MobileFormsHelpers(
			IDeliveryDb database,
			IAppSettings appSettings,
			IGpsManager gpsManager,
			IInstrumentation instrumentation,
			IPopupService popupService,
			IDeviceService deviceService,
			IUserPrompts userPrompts,
			IUserDialogs userDialogs
			) {
			// userPrompts is assigned with the other services; ShowMobileForm uses it to alert the
			// operator when a form fails to load.
			this.database = database;
			this.appSettings = appSettings;
			this.gpsManager = gpsManager;
			this.instrumentation = instrumentation;
			this.popupService = popupService;
			this.deviceService = deviceService;
			this.userPrompts = userPrompts;
			this.userDialogs = userDialogs;
		}

		#endregion


		#region IMobileFormsHelpers Members

		/// <summary>
		/// Enqueues a completed mobile form
		/// </summary>
		/// <param name="form">The form definition</param>
		/// <param name="formRefId">Refid of the form definition</param>
		/// <param name="associatedObjectRefId">Refid of the form's associated object if any</param>
		/// <param name="objectType">Type of object to which the form is associated</param>
		/// <param name="completedDate">Optional date the form was completed (defaults to now)</param>
		public void EnqueueCompletedForm(MobileForm form, Guid formRefId, Guid associatedObjectRefId, MobileFormHook objectType, DateTimeOffset? completedDate = null) {

			// The message type is PostForm here and again on the queue row. GetCompletedForms
			// finds completed forms by this type, so the two must stay the same.
			var msg = solneRenMsg.CreateMobileFormsMessage(appSettings, Msgs.PostForm);

			// These dictionary keys ("form", "completionDate", "objectRefId", "objectType") are
			// read back by name in GetCompletedForms. Renaming one here breaks that lookup.
			msg.messageData.Add("form", form);
			msg.messageData.Add("formRefId", formRefId);
			// When no date is given, the completion time is the moment the form is queued.
			msg.messageData.Add("completionDate", completedDate ?? DateTimeOffset.Now);
			msg.messageData.Add("objectRefId", associatedObjectRefId);
			msg.messageData.Add("objectType", objectType);

			// The completion location is the last known GPS fix. No new reading is requested, so
			// it can be older than the completion time.
			var loc = gpsManager.GetLastKnownLocation();

			msg.messageData.Add("completionLocation", new PositionDTO {
				Latitude = loc.Latitude,
				Longitude = loc.Longitude
			});

			// The message is wrapped in a TransportMessage before it is serialized.
			// GetCompletedForms deserializes this same shape and reads its msg property.
			var msgBody = JsonConvert.SerializeObject(new TransportMessage {
				msg = msg
			});

			var mQ = new MessageQ {
				MsgData = msgBody,
				MsgType = Msgs.PostForm
			};

			// This only stores the message in the local queue. Nothing is sent from this method.
			database.SaveMessageQ(mQ);
		}

		/// <summary>
		/// Gets the mobile form for the specified application step and sequence
		/// </summary>
		/// <param name="associatedEntityType">Entity with which the form is associated</param>
		/// <param name="sequence">Form completion sequence</param>
		/// <returns>The form if found, otherwise null</returns>
		private obbeRa.Models.DataModel.MobileForm GetFormForAppStep(MobileFormHook associatedEntityType, MobileFormCompletionSequence sequence) {
			// If several forms share the same hook and sequence, the first row returned wins.
			return database.GetTable<obbeRa.Models.DataModel.MobileForm>().FirstOrDefault(f => f.AssociatedWith == associatedEntityType && f.CompletionSequence == sequence);
		}

		/// <summary>
		/// Shows a mobile form with the specified form definition
		/// </summary>
		/// <param name="form">The form definition to be shown</param>
		/// <param name="context">Form completion context</param>
		/// <param name="objectType">Entity with which the form is associated</param>
		/// <param name="enqueue">If true, the form is enqueued as a completed form</param>
		/// <returns>Tuple containing boolean success flag and (if successful and completed) the completed form</returns>
		public async Task<Tuple<bool, MobileForm>> ShowMobileForm(obbeRa.Models.DataModel.MobileForm form, IFormsObjectContext context, MobileFormHook objectType, bool enqueue = true) {

			MobileForm completedForm = null;

			try {

				// context is dereferenced here without a check, so a null context throws, and the
				// catch handler throws again when it logs context.ObjectId.
				instrumentation.Verbose($"showing form on object {context.ObjectId}", "MOBILE_FORMS");

				var fmParams = new PopupParameters();
				fmParams.Add("context", context);
				fmParams.Add("mobileForm", form);

				// Because of ConfigureAwait(false), the code after this await can run off the UI
				// thread.
				var result = await popupService.ShowPopupAsync("MobileFormViewerPopup", fmParams).ConfigureAwait(false);

				// The loading indicator is hidden before any alert, so the alert is not covered by
				// it.
				userDialogs.HideLoading();

				// Display alert to operator
				if (result.Exception != null) {

					await userPrompts.AlertAsync(string.Format(AppResources.MobileFormsPage_FormErrorAlertTextFormat.UnescapeFormattingCharacters(), form.Name ?? "No Form Name"), AppResources.Global_Warning);

					// Log an error to the local log file
					database.CreateAuditRecord($"Error Loading Form '{form.Name ?? "No Form Name"}'.\n\nThe error was: {result.Exception}.\n\nThe form definition is:\n{form.Definition}", "MOBILE_FORMS", Audit.LogLevel.Error, context?.ObjectRefId, context?.AssociatedObjectType);

					// Rethrow the error
					throw result.Exception;
				}

				// A result without a "completedForm" entry is treated as a cancelled form and
				// returns false.
				if (!result.Parameters.TryGetValue<MobileForm>("completedForm", out completedForm))
					return new Tuple<bool, MobileForm>(false, null);

				// Handle validation failure
				// 1) Form was required but not completed
				// 2) Form was not required and not completed
				if (completedForm == null && form.IsRequired != false)
					return new Tuple<bool, MobileForm>(false, null);
				else if (completedForm == null && form.IsRequired == false)
					return new Tuple<bool, MobileForm>(true, null);

				// Queue the message to be transmitted to the server
				if (enqueue) {

					instrumentation.Verbose($"queueng completed form '{completedForm.Name}' on object {context.ObjectId}", "MOBILE_FORMS");

					// The form definition's refid is queued, not the completed form's, together
					// with the context object's refid.
					EnqueueCompletedForm(completedForm, form.FormRefId, context.ObjectRefId, objectType);
				}

				// The success path falls through to the shared return below, which returns true
				// with the completed form.
				result = null;
			}
			catch (Exception x) {

				// Any exception, including the one rethrown above, is caught here. The method then
				// returns false with no completed form.
				Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.Init(AppResources.ResourceManager);

				// This logs under "MOBILE", not "MOBILE_FORMS" as the other messages in this
				// method do.
				instrumentation.Error($"There was an error showing mobile form for for object {context.ObjectId}: {x.Message}", null, "MOBILE");

				return new Tuple<bool, MobileForm>(false, null);
			}

			return new Tuple<bool, MobileForm>(true, completedForm);
		}

		/// <summary>
		/// Shows a mobile form for the specified application step and completion sequence
		/// </summary>
		/// <param name="appStep">The application step for which to display the form</param>
		/// <param name="sequence">The form's completion sequence</param>
		/// <param name="context">Form completion context</param>
		/// <param name="enqueue">If true, the form is enqueued as a completed form</param>
		/// <returns>Boolean flag indicate success and the completed form, if any</returns>
		public async Task<Tuple<bool, MobileForm>> ShowMobileForm(MobileFormHook appStep, MobileFormCompletionSequence sequence, IFormsObjectContext context, bool enqueue = true) {

			var form = GetFormForAppStep(appStep, sequence);

			// With no form configured for this step, the call reports success with a null form, so
			// callers can go on.
			if (form == null)
				return new Tuple<bool, MobileForm>(true, null);

			return await ShowMobileForm(form, context, appStep, enqueue);
		}


		/// <summary>
		/// Gets a list of non-required forms associated with the specified object
		/// </summary>
		/// <param name="associatedEntityType">Type of entity with which the forms are associated</param>
		/// <returns>A List of MobileForm objects</returns>
		public List<obbeRa.Models.DataModel.MobileForm> GetOptionalFormsForObjectType(MobileFormHook associatedEntityType) {

			// This filters on the hook only. IsRequired is not checked.
			return database.GetTable<obbeRa.Models.DataModel.MobileForm>().Where(f => f.AssociatedWith == associatedEntityType).ToList();
		}

		/// <summary>
		/// Shows completed form in readonly mode
		/// </summary>
		/// <param name="form">The form to show</param>
		public async Task ShowCompletedMobileForm(MobileForm form) {

			// This changes the caller's form object itself; it stays read-only after the popup
			// closes.
			form.IsReadonly = true;

			// The form is passed under "completedForm", not "mobileForm", which puts the viewer
			// into review mode for an already completed form.
			await popupService.ShowPopupAsync("MobileFormViewerPopup", new PopupParameters { { "completedForm", form } }).ConfigureAwait(false);
		}

		/// <summary>
		/// Gets the completed forms for the object or objects of the specified type
		/// </summary>
		/// <param name="objectType">Object type for which forms were completed</param>
		/// <param name="objectRefId">Optional object refid. If null returns completed forms for all objects of the specified type</param>
		/// <returns>The completed forms</returns>
		public List<CompletedFormViewModel> GetCompletedForms(MobileFormHook? objectType, Guid? objectRefId) {

			// Completed forms are rebuilt from the local message queue. Only messages still stored
			// there appear in the list.
			var forms = database.GetTable<MessageQ>().Where(m => m.MsgType == Msgs.PostForm).ToList();
			var completedForms = new List<CompletedFormViewModel>();

			forms.ForEach(m => {

				// Deserialize form data
				var msg = JsonConvert.DeserializeObject<TransportMessage>(m.MsgData).msg;

				// Get completed date - use message creation date for messages queued before this
				// feature was added
				var completedOn = DateTimeOffset.Now;
				// If the date is missing or cannot be parsed, "now" is used, so older messages
				// show the time of listing.
				if (msg.messageData.TryGetValue("completionDate", out var dvalue) && DateTimeOffset.TryParse(dvalue.ToString(), out var parsedDate))
					completedOn = parsedDate;

				// Get associated refid and object type
				var type = (MobileFormHook)Enum.Parse(typeof(MobileFormHook), msg.messageData["objectType"].ToString());

				// Check object type
				if ((objectType ?? type) == type) {

					// A refid that cannot be parsed becomes Guid.Empty, and the form is then
					// skipped.
					if (!Guid.TryParse(msg.messageData["objectRefId"].ToString(), out Guid refId))
						refId = Guid.Empty;

					// Make sure the object is not empty
					if (refId != Guid.Empty) {

						// Check objectRefId
						if (refId == (objectRefId?? refId)) {

							// Save the form
							var form = JsonConvert.DeserializeObject<MobileForm>(msg.messageData["form"].ToString());

							// Make UI readonly
							form.IsReadonly = true;

							// Get the associated object
							IFormsObjectContext context = null;

							switch (type) {

								case MobileFormHook.Load:
									// SingleOrDefault throws if two rows share the refid, and that
									// exception escapes the whole ForEach. The same applies to
									// each case below.
									context = database.GetTable<Load>().SingleOrDefault(l => l.LoadRefId == refId);
									break;

								case MobileFormHook.LoadDetail:
									context = database.GetTable<LoadDetail>().SingleOrDefault(l => l.DetailRefId == refId);
									break;

								case MobileFormHook.Order:
									context = database.GetTable<Order>().SingleOrDefault(l => l.OrderRefId == refId);
									break;

								case MobileFormHook.OrderDetail:
									context = database.GetTable<OrderDetail>().SingleOrDefault(l => l.DetailRefId == refId);
									break;

								case MobileFormHook.Asset:
									context = database.GetTable<Asset>().SingleOrDefault(l => l.AssetRefId == refId);
									break;

								case MobileFormHook.Trip:
									context = database.GetTable<Trip>().SingleOrDefault(l => l.TripRefId == refId);
									break;

								// Other hook types get no context, so their forms are never
								// listed.
								default:
									context = null;
									break;
							}

							// A form is listed only if its object still exists locally. Forms for
							// deleted objects are dropped.
							if (context != null)
								completedForms.Add(new CompletedFormViewModel { FormObject = context, CompletedOn = completedOn.ToLocalTime(), CompletedForm = form });
						}
					}
				}
			});

			return completedForms;
		}
		#endregion
	}
}
