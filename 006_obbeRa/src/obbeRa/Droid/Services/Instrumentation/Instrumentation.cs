/*
 * Android logging sink that fans each message out to logcat, the local database log, and audit
 * records. Errors can also go to App Center crash reports, and events go to App Center Analytics.
 * The log level comes from app settings at construction and is refreshed whenever a
 * SettingChangedEvent for "log_level" arrives. That level only gates whether Verbose messages are
 * persisted; Info, Warn and Error are always written. The feedback path zips a database backup
 * into the activity's cache folder.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using obbeRa.Droid;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.Events;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Settings;
using Java.Util.Zip;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using LogLevel = obbeRa.Models.DataModel.Log.LogLevel;
using AuditLogLevel = obbeRa.Models.DataModel.Audit.LogLevel;

namespace obbeRa.Droid.Services.Instrumentation
{
    public class Instrumentation : IInstrumentation
    {
        private readonly IDeliveryDb database;
        private readonly IAppSettings appSettings;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Shared between the constructor and the settings subscription, which may rewrite it at
        /// any time. Only Verbose reads it.
        /// </summary>
        private LogLevel logLevel = LogLevel.Info;

        public Instrumentation(IDeliveryDb database, IAppSettings appSettings, IEventAggregator eventAggregator)
        {
            this.appSettings = appSettings;
            this.eventAggregator = eventAggregator;
            this.database = database;
            
            // TryParse writes straight into the field, so an unparsable setting briefly leaves the
            // enum default there before Info is restored.
            if (!Enum.TryParse(appSettings.LogLevel, out logLevel))
            {
                logLevel = LogLevel.Info;
            }

            this.eventAggregator.GetEvent<SettingChangedEvent>().Subscribe(evt =>
            {
                // Because of the short-circuit, other setting keys never touch logLevel. A
                // NewSettingValue of null would throw inside the handler.
                if (evt.SettingKey == "log_level" && !Enum.TryParse(evt.NewSettingValue.ToString(), out logLevel))
                {
                    logLevel = LogLevel.Info;
                }
            });
        }

        public static readonly string TAG_APP = "GO_ROAM";

        /// <summary>
        /// Format with two placeholders, filled with the caller's message and then the exception's
        /// ToString text.
        /// </summary>
        public static readonly string ERR_MESSAGE = "Error MSG: {0} | Exception: {1}";

        public void ReportError(Exception ex, string msg = null, Dictionary<string, string> additionalInfo = null, Guid? parentRefId = null, string parentType = null)
        {
            try
            {
                // The local log and audit record are written before the App Center report. Error
                // swallows its own failures, so the App Center call still runs.
                this.Error(msg, ex, parentRefId: parentRefId, parentType: parentType);
                WriteToAppCenterErrors(ex, msg, additionalInfo);
            }
            catch (Exception errEx)
            {
                Log.Error(TAG_APP, "Error attempting to report errors: {0}", errEx);
            }
        }

        protected async Task WriteToConsoles(Exception ex, string msg = "")
        {
            Log.Error(TAG_APP, ERR_MESSAGE, msg, ex);
            await Console.Error.WriteAsync(string.Format(ERR_MESSAGE, msg, ex)).ConfigureAwait(false);
        }

        protected void WriteToLog(Exception ex, string msg = "")
        {
            this.database.SaveLog(LogLevel.Error, ERR_MESSAGE, msg, ex);
        }

        protected void WriteToAppCenterErrors(Exception ex, string msg, Dictionary<string, string> additionalInfo = null)
        {
            // A caller's dictionary is modified in place. If it already holds "msg" or
            // "exception", Add throws; in ReportError that is caught and logged, and the crash
            // report is not sent.
            additionalInfo = additionalInfo ?? new Dictionary<string, string>();
            if (!string.IsNullOrWhiteSpace(msg))
            {
                additionalInfo.Add("msg", msg);
            }
            additionalInfo.Add("exception", ex?.Message);
            Crashes.TrackError(ex, additionalInfo);
        }

        public async Task SendFeedback()
        {
            try
            {
                // The zip is built even though the resulting Uri is only kept in a local variable.
                var backupFile = await CompressDatabase();

                var backupFileUri = backupFile;

                var feedbackBundle = new Bundle();
                feedbackBundle.PutString("companyCode", appSettings.CompanyCode);
                // A missing device id becomes "na" and a missing user name becomes "anonymous".
                // Company code and model are passed as they are.
                feedbackBundle.PutString("deviceId", appSettings.DeviceInfoId ?? "na");
                feedbackBundle.PutString("userName", appSettings.UserName ?? "anonymous");
                feedbackBundle.PutString("model", appSettings.DeviceModel);
                                
            }
            catch (Exception ex)
            {
                Log.Error(TAG_APP, ERR_MESSAGE, "Could not send feedback with app database", ex);
            }
        }

        /// <summary>
        /// Writes a zip to the cache folder, named from the database name and the time to the
        /// minute, in the form solneRen_yyyyMMddHHmm.zip. Returns null when no backup path comes
        /// back.
        /// </summary>
        private async Task<Android.Net.Uri> CompressDatabase()
        {
            var databasePath = @"solneRen.db3";

            // The cache directory belongs to the current foreground activity, so this needs a live
            // activity.
            var applicationContext = CrossCurrentActivity.Current.Activity;
            var cacheFolder = applicationContext.CacheDir.AbsolutePath;

            // A null or blank backup path means no backup was made, and the method returns null
            // without creating a zip.
            var backupPath = database.CreateBackup();            
            if (!string.IsNullOrWhiteSpace(backupPath))
            {
                var zippath = System.IO.Path.Combine(cacheFolder,
                    $"{System.IO.Path.GetFileNameWithoutExtension(databasePath)}_{DateTime.Now:yyyyMMddHHmm}.zip");

                // The archive holds one entry named after the backup file. The whole backup is
                // read into memory, and the backup file is deleted once it has been copied into
                // the zip.
                using (var fos = new FileStream(zippath, FileMode.OpenOrCreate))
                {
                    using (var zos = new ZipOutputStream(fos))
                    {
                        var entry = new ZipEntry(System.IO.Path.GetFileName(backupPath));
                        await zos.PutNextEntryAsync(entry);
                        byte[] bytes = File.ReadAllBytes(backupPath);
                        await zos.WriteAsync(bytes);
                        zos.CloseEntry();
                        zos.Close();

                        File.Delete(backupPath);
                    }
                }
                return Android.Net.Uri.Parse($"file://{zippath}");
            }
            return null;
        }

        public void Info(string msg, string category = "MOBILE", Guid? parentRefId = null, string parentType = null)
        {
            try
            {
                Log.Info(TAG_APP, msg);
                this.database.SaveLog(msg, LogLevel.Info);

                this.database.CreateAuditRecord(msg, category, AuditLogLevel.Info, parentRefId, parentType);                
            }
            catch (Exception ex)
            {
                Log.Error(TAG_APP, "Error writing info message: {0}", ex);
            }

        }

        public void Verbose(string msg, string category = "MOBILE", Guid? parentRefId = null, string parentType = null)
        {
            try
            {
                Log.Verbose(TAG_APP, msg);
                // This is an equality test, not a threshold: messages are persisted only when the
                // level is exactly Verbose, while logcat always gets them.
                if (logLevel == LogLevel.Verbose)
                {
                    this.database.SaveLog(msg, LogLevel.Verbose);
                    this.database.CreateAuditRecord(msg, category, AuditLogLevel.Verbose, parentRefId, parentType);
                }                
            }
            catch (Exception ex)
            {
                Log.Verbose(TAG_APP, "Error writing to Android Verbose log: {0}", ex);
            }

        }

        public void Error(string msg, Exception ex = null, string category = "MOBILE", Guid? parentRefId = null, string parentType = null)
        {
            try
            {
                // Without an exception, the plain message is stored. With one, both the log and
                // the audit text combine the message with the exception's ToString output.
                if (ex == null)
                {
                    this.database.SaveLog(msg, LogLevel.Error);
                    this.database.CreateAuditRecord(msg, category, AuditLogLevel.Error, parentRefId, parentType);
                    Log.Error(TAG_APP, msg);
                }
                else
                {
                    this.database.SaveLog(LogLevel.Error, ERR_MESSAGE, msg, ex);
                    this.database.CreateAuditRecord(string.Format("{0}: {1}", msg, ex), category, AuditLogLevel.Error, parentRefId, parentType);
                    Log.Error(TAG_APP, ERR_MESSAGE, msg, ex);
                }
            }
            catch (Exception errEx)
            {
                // Failures writing the error are only sent to logcat, so callers never see an
                // exception from here.
                Log.Error(TAG_APP, "Error writing Error message for error '{0}': {1}", ex, errEx);
            }

        }

        public void Warn(string msg, Exception ex = null, string category = "MOBILE", Guid? parentRefId = null, string parentType = null)
        {                      
            try
            {
                if (ex == null)
                {
                    this.database.SaveLog(msg, LogLevel.Warn);
                    this.database.CreateAuditRecord(msg, category, AuditLogLevel.Warn, parentRefId, parentType);
                    Log.Warn(TAG_APP, msg);
                }
                else
                {
                    // With an exception, two log rows are saved: the bare message, then the
                    // formatted message with exception text.
                    this.database.SaveLog(msg, LogLevel.Warn);
                    this.database.SaveLog(LogLevel.Warn, ERR_MESSAGE, msg, ex);
                    this.database.CreateAuditRecord(string.Format("{0}: {1}", msg, ex), category, AuditLogLevel.Warn, parentRefId, parentType);
                    Log.Warn(TAG_APP, ERR_MESSAGE, msg, ex);
                }
            }
            catch (Exception errEx)
            {
                Log.Error(TAG_APP, "Error writing Error message for error '{0}': {1}", ex, errEx);
            }
        }

        public void ReportEvent(string eventName, Dictionary<string, string> additionalInfo = null)
        {
            // Unlike the other methods, this has no try/catch, so exceptions from Analytics reach
            // the caller.
            Analytics.TrackEvent(eventName, additionalInfo);
        }
    }
}
