// Stand-in for the message types of the old socket.io 0.9 client (SocketIOClient.Messages):
// an event message and its JSON form, {"name":..., "args":[...]}.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SocketIOClient.Messages
{
    public interface IMessage
    {
        JsonEncodedEventMessage Json { get; }
        string RawMessage { get; }
    }

    public class EventMessage : IMessage
    {
        public JsonEncodedEventMessage Json { get; private set; }
        public string RawMessage { get; private set; }

        public EventMessage(JsonEncodedEventMessage json, string rawMessage)
        {
            Json = json;
            RawMessage = rawMessage;
        }
    }

    public class JsonEncodedEventMessage
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Received arguments are JSON tokens (JObject, JArray or JValue).
        /// </summary>
        [JsonProperty("args")]
        public object[] Args { get; set; }

        public JsonEncodedEventMessage()
        {
        }

        public JsonEncodedEventMessage(string name, object[] args)
        {
            Name = name;
            Args = args;
        }

        public T GetFirstArgAs<T>()
        {
            if (Args == null || Args.Length == 0 || Args[0] == null)
                return default(T);
            var token = Args[0] as JToken ?? JToken.FromObject(Args[0]);
            return token.ToObject<T>();
        }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        public static JsonEncodedEventMessage fromJson(string json)
        {
            var jo = JObject.Parse(json);
            var args = jo["args"] as JArray;
            return new JsonEncodedEventMessage((string)jo["name"], args == null ? new object[0] : new List<object>(args).ToArray());
        }
    }
}
