/*
 * Fetches a chat access token for an identity by posting the stored user credentials and device id
 * as JSON to a chat token endpoint under the base address from ISolneRenAPI. GetToken first probes
 * that URL for reachability up to three times, then posts up to three times with growing timeouts.
 * It returns the token, or an empty string when the server is unreachable or answers 404 or 502,
 * and it throws TokenProviderException when every post fails. The identity of the last call is
 * kept so GetTokenWithLastIdentityUsed can request a fresh token without the caller holding the
 * identity.
 */
using obbeRa.Models.Exceptions;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace obbeRa.Helpers
{
    public class TokenProvider : ITokenProvider
    {
        /// <summary>
        /// Request body; the JsonProperty names are the field names the endpoint receives.
        /// </summary>
        private class TwilioTokenRequest
        {
            [JsonProperty("chatIdentity")]
            public string Identity { get; set; }

            [JsonProperty("device")]
            public string Device { get; set; }

            [JsonProperty("userName")]
            public string UserName { get; set; }

            [JsonProperty("password")]
            public string Password { get; set; }

            [JsonProperty("org")]
            public string CompanyCode { get; set; }
        }

        /// <summary>
        /// Only the "token" field of the response is read.
        /// </summary>
        private class TwilioToken
        {
            [JsonProperty("token")]
            public string Token { get; set; }
        }

        private string tokenProviderUrl = null;

        /// <summary>
        /// Null until GetToken has run once; calling GetTokenWithLastIdentityUsed before that
        /// passes null into Uri.EscapeDataString, which throws ArgumentNullException.
        /// </summary>
        private string lastIdentityUsed;

        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings settings;
        private readonly ISolneRenAPI solneRenApi;

        public TokenProvider(IInstrumentation instrumentation, IAppSettings settings, ISolneRenAPI solneRenApi)
        {
            this.solneRenApi = solneRenApi;
            this.settings = settings;
            this.instrumentation = instrumentation;
        }

        public async Task<string> GetTokenWithLastIdentityUsed()
        {
            return await this.GetToken(lastIdentityUsed);
        }

        public async Task<string> GetToken(string identity)
        {
            // Stored before any network work, so it changes even when this call fails.
            this.lastIdentityUsed = identity;

            string identityEncoded = Uri.EscapeDataString(identity);

            var client = new HttpClient();

            var deviceId = settings.DeviceInfoId;
            var raptorApiString = solneRenApi.BuildRaptorApiString();

            // Rebuilt on every call, so a changed API base address is picked up.
            this.tokenProviderUrl = string.Concat(raptorApiString, "/WebApi/chat/mobile-token");

            var postData = new TwilioTokenRequest()
            {
                Identity = identity,
                Device = deviceId,
                UserName = settings.UserName,
                CompanyCode = settings.CompanyCode,
                Password = settings.Password
            };

            bool tokenGenConnected = false;
            int connectionTries = 0;
            var connectTimeout = 0.0;
            do 
            {
                // Probe timeouts double with each try: 1, 2 and 4 seconds.
                connectTimeout = Math.Pow(2, connectionTries);
                tokenGenConnected = await CrossConnectivity.Current.IsRemoteReachable(new Uri(tokenProviderUrl), TimeSpan.FromSeconds(connectTimeout));

                if (tokenGenConnected)
                    break;

                connectionTries++;
            }
            while (!tokenGenConnected && connectionTries < 3);

            string tokenValue = null;
            var errorMessage = "";

            // If all three probes fail, no post is attempted and the method returns an empty
            // string.
            if (tokenGenConnected)
            {
                bool chatConnected = false;
                connectionTries = 0;
                do
                {
                    try
                    {
                        // Post timeouts grow tenfold with each try: 1, 10 and 100 seconds.
                        double timeout = Math.Pow(10, connectionTries);

                        // A timeout cancellation is turned into a RequestTimeout response, so a
                        // slow attempt lands in the default branch and is retried rather than
                        // thrown.
                        var response = await Task.Run(async () =>
                        {
                            using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                            {
                                try
                                {
                                    //Limit long request to an extended amount of time
                                    return await client.PostAsync(tokenProviderUrl, 
                                        new StringContent(JsonConvert.SerializeObject(postData), 
                                        Encoding.UTF8, "application/json"), tokenSource.Token);
                                }
                                catch (TaskCanceledException)
                                {
                                    return new HttpResponseMessage(HttpStatusCode.RequestTimeout);
                                }
                                catch (OperationCanceledException)
                                {
                                    return new HttpResponseMessage(HttpStatusCode.RequestTimeout);
                                }
                            }
                        });

                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.OK:
                                {
                                    // If the body deserializes to null, the resulting exception is
                                    // caught below and the attempt is retried.
                                    var rawResponse = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
                                    instrumentation.Verbose("Got chat token");
                                    var tokenResponse = JsonConvert.DeserializeObject<TwilioToken>(rawResponse);
                                    tokenValue = tokenResponse.Token;
                                    chatConnected = true;
                                    break;
                                }
                            // Not found and bad gateway end the retries with an empty token, which
                            // callers receive as "no token" rather than as an error.
                            case HttpStatusCode.NotFound:
                            case HttpStatusCode.BadGateway:
                                {
                                    tokenValue = string.Empty;
                                    chatConnected = true;
                                    break;
                                }
                            default:
                                {
                                    // Any other status, including the synthetic timeout, keeps the
                                    // loop going and records the response text for the exception.
                                    errorMessage = response.ToString();
                                    break;
                                }
                        }
                    }
                    catch (HttpRequestException ex)
                    {

                        instrumentation.Error("Can't get chat token, token generator encountered exception " + ex.Message);
                        errorMessage = ex.Message;
                    }
                    catch (Exception ex)
                    {
                        // Every exception is logged and retried the same way.
                        instrumentation.Error("Can't get chat token, token generator encountered exception " + ex.Message);
                        errorMessage = ex.Message;
                    }

                    connectionTries++;
                } while (!chatConnected && connectionTries < 3);

                // This is still null only when no attempt reached OK, 404 or 502, or when OK
                // carried no token; errorMessage then holds the last failure.
                if(tokenValue == null)
                    throw new TokenProviderException(errorMessage);

                return tokenValue;
            }
            return string.Empty;
        }
    }
}
