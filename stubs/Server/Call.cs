// Stand-in for the sync server's request context: one broker message (opcode, messageData, authToken) and its caller.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public class ServerError : Exception
    {
        public ServerError(string message) : base(message)
        {
        }
    }

    public class Call
    {
        public Call(Store store, JObject msg)
        {
            Store = store;
            Msg = msg;
            Opcode = (string)msg["opcode"];
            Data = msg["messageData"] as JObject ?? new JObject();
            Auth = msg["authToken"] as JObject ?? new JObject();
        }

        public Store Store { get; }
        public JObject Msg { get; }
        public string Opcode { get; }
        public JObject Data { get; }
        public JObject Auth { get; }
        public JObject User { get; set; }

        public string Text(string key) => Data[key]?.Type == JTokenType.Null ? null : (string)Data[key];

        public Guid Id(string key) => Store.ToGuid(Data[key]) ?? throw new ServerError($"'{key}' is missing or not an id");

        public JObject Obj(string key) => Data[key] as JObject ?? throw new ServerError($"'{key}' is missing");

        public JArray List(string key) => Data[key] as JArray ?? throw new ServerError($"'{key}' is missing");

        public double? Number(string key) => Data[key] == null || Data[key].Type == JTokenType.Null ? (double?)null : (double)Data[key];

        public bool Flag(string key) => Data[key] != null && Data[key].Type != JTokenType.Null && (bool)Data[key];

        public Guid UserRefId => Store.ToGuid(User?["UserRefId"]) ?? Guid.Empty;

        public JObject Stored() => Store.Record(Opcode, Data, User);

        public static JObject Reply(params object[] pairs)
        {
            var o = new JObject();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                o[(string)pairs[i]] = pairs[i + 1] == null ? JValue.CreateNull() : pairs[i + 1] as JToken ?? JToken.FromObject(pairs[i + 1]);
            }
            return o;
        }

        public static JArray Array(System.Collections.Generic.IEnumerable<JToken> items) => new JArray(items.ToArray());
    }
}
