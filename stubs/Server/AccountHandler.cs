// Stand-in for the sync server's SyncMobileSuiteJSON and AppHelpers opcodes: log-in, devices, licence, terms of service, GPS, reset codes, audits.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class AccountHandler
    {
        public static void Register(Dictionary<string, Func<Call, JObject>> ops)
        {
            ops["AuthenticateUser"] = AuthenticateUser;
            ops["LookupMobileDevice"] = c => Call.Reply("deviceAsset", Store.Find(c.Store.Devices, "deviceId", c.Text("deviceId"))?.DeepClone());
            ops["RegisterDevice"] = RegisterDevice;
            ops["ValidateDeviceLicense"] = ValidateDeviceLicense;
            ops["GetTermsOfServiceVersion"] = c => Call.Reply("version", c.Store.Company["TermsOfService"]["Version"]);
            ops["GetTermsOfService"] = c => Call.Reply("tos", c.Store.Company["TermsOfService"]["Text"]);
            ops["RecordGpsEventBatch"] = c =>
            {
                var events = c.List("eventList");
                foreach (JObject e in events)
                    c.Store.Record(c.Opcode, e, c.User);
                return Call.Reply("count", events.Count);
            };
            ops["ValidateResetCode"] = ValidateResetCode;
            ops["PostAudit"] = c => Call.Reply("received", c.Stored()["_received"]);
        }

        private static JObject AuthenticateUser(Call c)
        {
            var user = c.User;
            var reply = Call.Reply("UserFirstName", user["FirstName"], "UserLastName", user["LastName"], "UserEmail", user["Email"], "UserRefId", user["UserRefId"]);
            if (user["signatureImage"] != null)
                reply["signatureImage"] = user["signatureImage"];
            return reply;
        }

        /// <summary>
        /// Registers the device, or gives a device already registered under its id its asset id again with the new details.
        /// </summary>
        private static JObject RegisterDevice(Call c)
        {
            var deviceId = c.Text("deviceId");
            if (string.IsNullOrWhiteSpace(deviceId))
                throw new ServerError("A device id is required to register a device");
            var device = Store.Find(c.Store.Devices, "deviceId", deviceId);
            if (device == null)
            {
                device = new JObject { ["assetRefId"] = Guid.NewGuid(), ["deviceId"] = deviceId };
                c.Store.Devices.Add(device);
            }
            foreach (var key in new[] { "extDeviceId", "deviceName", "deviceManufacturer", "deviceModel", "deviceCode" })
                device[key] = c.Data[key];
            device["registeredBy"] = c.User["UserName"];
            device["registeredOn"] = Store.Now();
            return Call.Reply("deviceAsset", device.DeepClone());
        }

        /// <summary>
        /// No device holds a licence on this server: the answer is always a refusal, saying why.
        /// </summary>
        private static JObject ValidateDeviceLicense(Call c)
        {
            var deviceId = c.Text("deviceId");
            var device = Store.Find(c.Store.Devices, "deviceId", deviceId);
            var message = device == null
                ? $"Device '{deviceId}' is not registered with {c.Store.Company["Name"]}."
                : $"Device '{device["deviceName"] ?? deviceId}' holds no licence for {c.Text("application")} {c.Text("version")}.";
            return Call.Reply("isLicensed", false, "licenseMessage", message);
        }

        private static JObject ValidateResetCode(Call c)
        {
            var code = (c.Text("resetcode") ?? "").Trim().ToUpperInvariant();
            var usage = c.Text("usage") ?? "reset";
            var match = (c.Store.Company["ResetCodes"] as JArray ?? new JArray()).OfType<JObject>()
                .FirstOrDefault(r => Store.Same(r["Code"], code) && (r["Usages"] as JArray ?? new JArray()).Any(u => Store.Same(u, usage)));
            if (match == null)
                throw new ServerError($"The code is not valid for '{usage}'");
            c.Stored();
            return Call.Reply("usage", usage, "validatedBy", c.User["UserName"]);
        }
    }
}
