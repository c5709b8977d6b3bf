/*
 * Builds the request envelope sent to the server. Each Create*Message factory calls CreateMessage
 * to fill in the opcode, the credentials from IAppSettings and a UTC timestamp, then overwrites
 * module to choose the server-side handler. Callers add their payload to messageData afterwards.
 */
using System;
using System.Collections.Generic;
using obbeRa.Extensions;
using obbeRa.Services.Interfaces;

namespace obbeRa.Models.DTO
{
	/// <summary>
	/// The root json object that we package the data in.
	/// </summary>
	public class solneRenMsg
	{
		public string opcode;
		public string status;
		public string clockTimeInUTC;
		/// <summary>
		/// Applies only to instances made directly with new. CreateMessage replaces it, and
		/// CreatePODMessage writes the same value back.
		/// </summary>
		public string module = "SS2.MobileHub.Classes.SyncMobileHelpers.PODData";
		public Dictionary<string, object> messageData = new Dictionary<string, object>();
		/// <summary>
		/// Created here so that the nested initializer in CreateMessage sets members on this
		/// existing instance. DeviceRefId and CryptoKey keep their authToken field defaults.
		/// </summary>
		public authToken authToken = new authToken();


		public static solneRenMsg CreateMessage(IAppSettings settings, string opcode)
		{
			var msg = new solneRenMsg()
			{
				module = "SS2.MobileHub.SyncMobileSuiteJSON",
				opcode = opcode,
				authToken =
				{
					UserName = settings.UserName,
					Password = settings.Password,
					CompanyCode = settings.CompanyCode,
					OrgRefId = Guid.Empty,
					UserRefId = Guid.Empty
				}

			};
			// Converting local time to UTC gives a Utc-kind value, so the round-trip "O" format
			// ends in a Z suffix after seven fractional-second digits.
			var d = DateTime.Now;
			d = d.ToUniversalTime();
			msg.clockTimeInUTC = d.ToString("O");

			return msg;
		}

		public static solneRenMsg CreatePODMessage(IAppSettings settings, string opcode)
		{
			// Reuses the base message and only swaps module, so the opcode, credentials and
			// timestamp are the ones CreateMessage set.
			var m = CreateMessage(settings, opcode);
			if (m != null)
			{
				m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.PODData";
			}

			return m;
		}

		public static solneRenMsg CreateReferenceMessage(IAppSettings settings, string opcode)
		{
			var m = CreateMessage(settings, opcode);
			if (m != null)
			{
				m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.ReferenceData";
			}

			return m;

		}

        /// <summary>
        /// The opcode defaults to UploadFileAttachments. The module is the same one
        /// CreateFileAttachmentsMessage uses, but that method makes the caller name the opcode.
        /// </summary>
        public static solneRenMsg CreatePhotoMessage(IAppSettings settings, string opcode = "UploadFileAttachments")
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.FileAttachments";
            }

            return m;
        }

        public static solneRenMsg CreateAppHelpersMessage(IAppSettings settings, string opcode)
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.AppHelpers";
            }

            return m;
        }

        /// <summary>
        /// Like every factory here, it reads the credentials from settings at call time and then
        /// replaces only module.
        /// </summary>
        public static solneRenMsg CreateAssetTrackingMessage(IAppSettings settings, string opcode)
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.AssetTracking";
            }

            return m;
        }

        public static solneRenMsg Create3PLMessage(IAppSettings settings, string opcode)
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.api3PL";
            }

            return m;
        }

        public static solneRenMsg CreateSalesSupportMessage(IAppSettings settings, string opcode)
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.SalesSupport";
            }

            return m;
        }

        public static solneRenMsg CreateMobileFormsMessage(IAppSettings settings, string opcode)
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.MobileForms";
            }

            return m;
        }

        public static solneRenMsg CreateFileAttachmentsMessage(IAppSettings settings, string opcode)
        {
            var m = CreateMessage(settings, opcode);
            if (m != null)
            {
                m.module = "SS2.MobileHub.Classes.SyncMobileHelpers.FileAttachments";
            }

            return m;
        }
    }
}
