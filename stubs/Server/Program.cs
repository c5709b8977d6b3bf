// Stand-in for the app's sync server (MobileHub): the broker, liveness probe, terms of service, chat token and entity files, on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class Program
    {
        private static readonly HashSet<string> Anonymous = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "GetTermsOfServiceVersion", "GetTermsOfService" };

        public static async Task Main(string[] args)
        {
            string arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var app = await StartAsync(arg("--data") ?? Path.Combine(AppContext.BaseDirectory, "data"), arg("--urls") ?? "http://127.0.0.1:5080");
            Console.WriteLine("Server listening on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Loads the data folder and starts listening on the loopback url (port 0 picks a free port; app.Urls tells it).
        /// </summary>
        public static async Task<WebApplication> StartAsync(string dataFolder, string url)
        {
            if (!IPAddress.TryParse(new Uri(url).Host, out var address) || !IPAddress.IsLoopback(address))
                throw new ArgumentException("The server binds to a loopback address only: " + url);
            var store = Store.Load(dataFolder);
            var ops = new Dictionary<string, Func<Call, JObject>>(StringComparer.OrdinalIgnoreCase);
            AccountHandler.Register(ops);
            ReferenceHandler.Register(ops);
            TripHandler.Register(ops);
            OrderHandler.Register(ops);
            InventoryHandler.Register(ops);
            FileHandler.Register(ops);
            var secret = RandomNumberGenerator.GetBytes(32);

            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            app.MapGet("/SyncMobileSuiteJSON.asmx", () => Results.Text("SyncMobileSuiteJSON: BrokerMessageJSON, GetTermsOfServiceVersion, GetTermsOfService"));
            app.MapPost("/SyncMobileSuiteJSON.asmx/{method}", async (string method, HttpRequest request) =>
            {
                var body = Store.Parse(await new StreamReader(request.Body).ReadToEndAsync()) as JObject;
                if (!(body?["msg"] is JObject msg) || !(method.Equals("BrokerMessageJSON", StringComparison.OrdinalIgnoreCase) || Anonymous.Contains(method)))
                    return Results.NotFound();
                if (!method.Equals("BrokerMessageJSON", StringComparison.OrdinalIgnoreCase))
                    msg["opcode"] = method;
                return Json(new JObject { ["d"] = Dispatch(store, ops, msg) });
            });
            app.MapGet("/SyncMobileSuiteJSON.asmx/Posted/{opcode}", (string opcode) => { lock (store.Lock) return Json(store.Posted(opcode).DeepClone()); });
            app.MapGet("/termsofservice.aspx", (string companyCode) =>
            {
                lock (store.Lock)
                {
                    if (!Store.Same(store.Company["CompanyCode"], companyCode))
                        return Results.NotFound();
                    var tos = store.Company["TermsOfService"];
                    return Results.Content($"<html><body><h1>{WebUtility.HtmlEncode((string)store.Company["Name"])}</h1><pre>{WebUtility.HtmlEncode((string)tos["Text"])}</pre><p>Version {tos["Version"]}</p></body></html>", "text/html");
                }
            });
            app.MapPost("/WebApi/chat/mobile-token", async (HttpRequest request) =>
            {
                var body = Store.Parse(await new StreamReader(request.Body).ReadToEndAsync()) as JObject ?? new JObject();
                lock (store.Lock)
                {
                    if (!((bool?)store.Company["ChatEnabled"] ?? false) || !Store.Same(store.Company["CompanyCode"], body["org"]))
                        return Results.NotFound();
                    var user = store.User((string)body["userName"]);
                    if (user == null || (string)user["Password"] != (string)body["password"] || string.IsNullOrEmpty((string)body["chatIdentity"]))
                        return Results.Unauthorized();
                    return Json(new JObject { ["token"] = ChatToken(secret, body) });
                }
            });
            app.MapGet("/WebApi/files/getimagesforparent", (HttpRequest request, string refId, string auth) =>
            {
                if (string.IsNullOrWhiteSpace(auth))
                    return Results.Unauthorized();
                var root = $"{request.Scheme}://{request.Host}";
                lock (store.Lock)
                    return Json(FileHandler.FilesOf(store, refId, root));
            });
            app.MapGet("/WebApi/files/{fileRefId}", (string fileRefId) =>
            {
                lock (store.Lock)
                {
                    var file = Store.Find(store.Files, "FileRefId", fileRefId);
                    return file == null ? Results.NotFound() : Results.File(Convert.FromBase64String((string)file["FileData"] ?? ""), FileHandler.MimeType((string)file["FileName"]), (string)file["FileName"]);
                }
            });

            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// Runs one broker message: checks the company and the user of its authToken, then its opcode's handler.
        /// </summary>
        public static JObject Dispatch(Store store, Dictionary<string, Func<Call, JObject>> ops, JObject msg)
        {
            var call = new Call(store, msg);
            string status = "OK";
            JObject data;
            lock (store.Lock)
            {
                try
                {
                    if (!ops.TryGetValue(call.Opcode ?? "", out var op))
                        throw new ServerError($"could not find opcode '{call.Opcode}'");
                    if (!Store.Same(store.Company["CompanyCode"], call.Auth["CompanyCode"]))
                        throw new ServerError($"Unknown company code '{call.Auth["CompanyCode"]}'. 403");
                    if (!Anonymous.Contains(call.Opcode))
                    {
                        var user = store.User((string)call.Auth["UserName"]);
                        if (user == null || (string)user["Password"] != (string)call.Auth["Password"] || !((bool?)user["Active"] ?? true))
                            throw new ServerError($"Log-in failed for user '{call.Auth["UserName"]}': wrong user name or password. 403");
                        call.User = user;
                    }
                    data = op(call) ?? new JObject();
                }
                catch (Exception ex)
                {
                    status = "ERR";
                    data = new JObject { ["error"] = ex is ServerError ? ex.Message : $"{call.Opcode} failed: {ex.Message}" };
                }
            }
            return new JObject { ["status"] = status, ["messageData"] = data, ["clockTimeInUTC"] = DateTime.UtcNow.ToString("O"), ["authToken"] = null };
        }

        private static IResult Json(JToken value) => Results.Text(value.ToString(Newtonsoft.Json.Formatting.None), "application/json", Encoding.UTF8);

        /// <summary>
        /// A signed token naming the chat identity, device, user and company, valid for an hour.
        /// </summary>
        private static string ChatToken(byte[] secret, JObject request)
        {
            string part(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var head = part("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + part(new JObject { ["sub"] = request["chatIdentity"], ["device"] = request["device"], ["user"] = request["userName"], ["org"] = request["org"], ["iat"] = now, ["exp"] = now + 3600 }.ToString(Newtonsoft.Json.Formatting.None));
            var sign = Convert.ToBase64String(HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes(head))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return head + "." + sign;
        }
    }
}
