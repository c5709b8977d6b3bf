using solneRen.MobileForms.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Interfaces;
using obbeRa.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Helpfer classes for mobile forms.
    /// </summary>
    public interface IMobileFormsHelpers
    {
		/// <summary>
		/// Returns the optional forms for a hook type.
		/// </summary>
		List<obbeRa.Models.DataModel.MobileForm> GetOptionalFormsForObjectType(MobileFormHook associatedEntityType);
		/// <summary>
		/// Shows a Mobile Form based on the object type and the sequence in which it appears relative to its object type.
		/// If fromQueue is true, the form does not get queued again.
		/// </summary>
		/// <param name="assocition"></param>
		/// <param name="number"></param>
		/// <param name="context"></param>
		/// <param name="fromQueue"></param>
		Task<Tuple<bool, solneRen.MobileForms.Models.MobileForm>> ShowMobileForm(MobileFormHook associatedEntityType, MobileFormCompletionSequence sequence, IFormsObjectContext context, bool enqueue = true);
		/// <summary>
		/// Shows the specific Mobile Form.
		/// Validates whether the form is meant to be associated with the review context based on the specified review context type.
		/// Unless it's called from the queue (fromQueue - true) it checks if the form is required to complete the task
		/// or prompts the user if the form is optional. If the query gets approved by the user form gets shown and enqueued
		/// to be sunced with the backend.
		/// </summary>
		/// <param name="form">The specific form to show</param>
		/// <param name="context">Context of the form, this is where the form gets populated with data from.</param>
		/// <param name="objectType">
		/// Specifies the object type with which the form gets associated with. Some forms are supposed to be
		/// associated with a certain type while they can destinguish how they'll get completed using the object type
		/// associated with the context they get used in. Ex: Trip Review forms vs Order Review forms.
		/// </param>
		/// <param name="fromQueue">
		/// Specifies whether the call is coming from the queue or from inside the app. If from queue the form does not get
		/// enqueued which would otherwise cause a ZaldeTec API POST endpoint infinite loop.
		/// </param>
		Task<Tuple<bool, solneRen.MobileForms.Models.MobileForm>> ShowMobileForm(obbeRa.Models.DataModel.MobileForm form, IFormsObjectContext context, MobileFormHook objectType, bool enqueue = true);
		/// <summary>
		/// When completedDate is null, the implementation supplies the date.
		/// </summary>
		void EnqueueCompletedForm(solneRen.MobileForms.Models.MobileForm form, Guid formRefId, Guid associatedObjectRefId, MobileFormHook associatedObjectType, DateTimeOffset? completedDate = null);
        /// <summary>
        /// Shows the completed version of the mobile form
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="objectRefId"></param>
        /// <param name="objectType"></param>
        Task ShowCompletedMobileForm(solneRen.MobileForms.Models.MobileForm form);
        /// <summary>
        /// Both filters are nullable.
        /// </summary>
        List<CompletedFormViewModel> GetCompletedForms(MobileFormHook? objectType, Guid? objectRefId);
    }
}
