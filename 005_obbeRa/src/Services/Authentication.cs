/*
 * Checks a user's login against the server API and, on success, copies the profile fields it
 * returns into the app settings. A call that is not forced, and whose company code, user name and
 * password all match the stored settings, succeeds without contacting the server. On failure the
 * server's error text is written to a logon-failure audit record and returned. The result is a
 * tuple of success flag and message, with the message empty on success.
 */
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services
{
    public class Authentication : IAuthentication
    {
        private ISolneRenAPI _solneRenAPI;
        private IAppSettings _settings;
        private readonly IDeliveryDb database;
        private readonly IInstrumentation instrumentation;
        private readonly IFileManager fileManager;

        public Authentication(
                            ISolneRenAPI solneRenAPI,
                            IAppSettings settings,
                            IDeliveryDb database,
                            IInstrumentation instrumentation,
                            IFileManager fileManager)
        {
            this._solneRenAPI = solneRenAPI;
            this._settings = settings;
            this.database = database;
            this.instrumentation = instrumentation;
            this.fileManager = fileManager;
        }

        public async Task<Tuple<bool, string>> CheckLogin(string userName, string password, string companyCode, bool forceCheck = false)
        {
            // All three comparisons are ordinal and case-sensitive, and forceCheck skips the
            // shortcut. This method never writes those three values, so the shortcut only applies
            // once they have been stored outside it.
            if (!forceCheck && this._settings.CompanyCode.Equals(companyCode)
                && this._settings.UserName.Equals(userName)
                && this._settings.Password.Equals(password))
            {
                return new Tuple<bool, string>(true, string.Empty);
            }
            var loginResult = await this._solneRenAPI.CheckLogin(userName, password, companyCode);
            // Only the exact status "OK" counts as success; any other status takes the failure
            // path.
            if (loginResult.d.status == "OK")
            {
                // messageData must be a Dictionary<string, object>; any other type makes this cast
                // throw.
                var messageData = (Dictionary<string, object>)loginResult.d.messageData;

                object userFirstName;
                // Each profile field is copied only when its key is present, so a missing key
                // leaves the stored value in place; a present null becomes an empty string.
                if (messageData.TryGetValue("UserFirstName", out userFirstName))
                {
                    this._settings.UserFirstName = (userFirstName ?? "").ToString();
                }

                object userLastName;
                if (messageData.TryGetValue("UserLastName", out userLastName))
                {
                    this._settings.UserLastName = (userLastName ?? "").ToString();
                }

                object userEmail;
                if (messageData.TryGetValue("UserEmail", out userEmail))
                {
                    this._settings.UserEmail = (userEmail ?? "").ToString();
                }

                object userRefId;
                if (messageData.TryGetValue("UserRefId", out userRefId))
                {
                    Guid userRefIdValue;
                    // A UserRefId that is present but not a GUID resets the stored ID to
                    // Guid.Empty rather than keeping the old one.
                    if (Guid.TryParse((userRefId ?? "").ToString(), out userRefIdValue))
                    {
                        this._settings.UserRefId = userRefIdValue;
                    }
                    else
                    {
                        this._settings.UserRefId = Guid.Empty;
                    }
                }

                object signatureData;
                if (messageData.TryGetValue("signatureImage", out signatureData))
                {
                    // A null signature makes ToString throw; the catch logs it, so a bad signature
                    // does not fail an otherwise valid login.
                    try             
                    {
                        _settings.UserSignature = signatureData.ToString();
                    }
                    catch (Exception ex)
                    {
                        instrumentation.Error("Could not save signature image for user " + _settings.UserName + ": " + ex.Message, null, "MOBILE", _settings.UserRefId, "UsersEntity");
                    }
                }

                return new Tuple<bool, string>(true, string.Empty);
            }

            var error = "";
            object loginError;
            // Without an "error" entry the message stays empty, so a failed login can return false
            // with no text.
            if (((Dictionary<string, object>)loginResult.d.messageData).TryGetValue("error", out loginError))
            {
                error = loginError.ToString();
            }

            this.database.CreateAuditRecord($"Logon attempt for user '{userName}' failed: {error}", AppConstants.g_AUDITTYPE_LOGON_FAILURE, LogLevel.Error);
            return new Tuple<bool, string>(false, error);
        }


    }
}
