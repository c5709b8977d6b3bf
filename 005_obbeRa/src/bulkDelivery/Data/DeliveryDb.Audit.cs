/*
 * Builds audit entries and queues them as outgoing messages rather than writing them to an audit
 * table. Each audit is wrapped in a PostAudit message, serialized to JSON and saved as a MessageQ
 * row. The public overloads and the NoLocks variant share BuildAuditMessageQObject, and an audit
 * is queued only when it returns a message.
 */
using System;

using obbeRa;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;

using Newtonsoft.Json;

using Xamarin.Essentials;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb
    {
        public void CreateAuditRecord (DateTime auditDate, string msg, string category, Audit.LogLevel level, Guid? parentRefId = null, string parentType = null)
        {
            MessageQ auditMessage = BuildAuditMessageQObject(auditDate, msg, category, level, parentRefId, parentType);
            if (auditMessage != null) {
                SaveMessageQ(auditMessage);
            }
        }
        /// <summary>
        /// Stamps the audit with the current UTC time.
        /// </summary>
        public void CreateAuditRecord(string msg, string category, Audit.LogLevel level, Guid? parentRefId = null, string parentType = null)
        {
            CreateAuditRecord(DateTime.UtcNow, msg, category, level, parentRefId, parentType);
        }
        /// <summary>
        /// Differs from the public overload only in calling SaveMessageQCore instead of
        /// SaveMessageQ.
        /// </summary>
        private void CreateAuditRecordNoLocks (DateTime auditDate, string msg, string category, Audit.LogLevel level, Guid? parentRefId = null, string parentType = null)
        {
            MessageQ auditMessage = BuildAuditMessageQObject(auditDate, msg, category, level, parentRefId, parentType);
            if (auditMessage != null) {
                SaveMessageQCore(auditMessage);
            }
        }
        MessageQ BuildAuditMessageQObject(DateTime auditDate, string msg, string category, Audit.LogLevel level, Guid? parentRefId = null, string parentType = null)
        {
            var audit = new Audit(AppInfo.VersionString, appSettings.DeviceInfoId, appSettings.DeviceName) {
                TransDateTime = auditDate,
                TransData = msg,
                Category = category,
                DeviceType = "m",
                Level = level,
                ParentType = parentType,
                ParentRefID = parentRefId
            };
            // The message is built from appSettings. If its auth token is empty, null is returned
            // and the caller queues nothing, so the audit is dropped.
            solneRenMsg geSolneRenMsg = solneRenMsg.CreatePODMessage(appSettings, Msgs.PostAudit);
            if (! geSolneRenMsg.authToken.IsEmpty) {
                geSolneRenMsg.messageData.Add("audit", audit);
                // The audit is stored under the "audit" key and wrapped in a TransportMessage
                // before serialization.
                string json = JsonConvert.SerializeObject(new TransportMessage { msg = geSolneRenMsg });
                return new MessageQ { MsgData = json, MsgType = "PostAudit" };
            }
            return null;
        }
    }
}
