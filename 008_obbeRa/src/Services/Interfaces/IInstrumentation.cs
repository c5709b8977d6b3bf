/*
 * Declares one logging and telemetry surface: error and event reports that carry optional
 * string-keyed detail, leveled log calls whose category defaults to "MOBILE", and an asynchronous
 * feedback send.
 */
using System;

namespace obbeRa.Services.Interfaces
{
    public interface IInstrumentation
    {
		/// <summary>
		/// parentRefId and parentType can tie the report to an owning record, and both default to
		/// null.
		/// </summary>
		void ReportError(Exception ex, string msg = "", System.Collections.Generic.Dictionary<string, string> additionalInfo = null, Guid? parentRefId = null, string parentType = null);
		void ReportEvent(string eventName, System.Collections.Generic.Dictionary<string, string> additionalInfo = null);
		System.Threading.Tasks.Task SendFeedback();
		void Info(string msg, string category = "MOBILE", Guid? parentRefId = null, string parentType = null);
		void Verbose(string msg, string category = "MOBILE", Guid? parentRefId = null, string parentType = null);
		void Error(string msg, Exception ex = null, string category = "MOBILE", Guid? parentRefId = null, string parentType = null);
		void Warn(string msg, Exception ex = null, string category = "MOBILE", Guid? parentRefId = null, string parentType = null);
    }
}
