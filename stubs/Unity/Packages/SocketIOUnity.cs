// Stand-in for the SocketIOUnity package: SocketIOUnity hands on to the served SocketIOClient 3.0.6
// (its SocketIO does the real Socket.IO work) and adds the blocking calls and the JSON-string emit
// that Unity scripts make; SocketIOClient.Newtonsoft.Json's serializer is here too.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.JsonSerializer;

public class SocketIOUnity : SocketIO
{
    public enum UnityThreadScope { Update, LateUpdate, FixedUpdate }

    /// <summary>The scope names where the package's main-thread handlers would run; the handlers
    /// that the scripts register with On run on the socket's own threads.</summary>
    public SocketIOUnity(string uri, SocketIOOptions options, UnityThreadScope unityThreadScope = UnityThreadScope.Update)
        : base(uri, options) { }

    /// <summary>Connects in the background: the main thread goes on with its frames.</summary>
    public void Connect() => Task.Run(() => ConnectAsync());

    public void Disconnect() => Task.Run(() => DisconnectAsync()).Wait(TimeSpan.FromSeconds(2));

    /// <summary>Emits a JSON text as the JSON value it holds, not as a string.</summary>
    public void EmitStringAsJSON(string eventName, string json)
    {
        object value = JsonSerializer is SocketIOClient.Newtonsoft.Json.NewtonsoftJsonSerializer
            ? (object)JToken.Parse(json)
            : System.Text.Json.JsonDocument.Parse(json).RootElement;
        Task.Run(() => EmitAsync(eventName, value));
    }
}

namespace SocketIOClient.Newtonsoft.Json
{
    /// <summary>SocketIOClient's serializer on Newtonsoft.Json: the arguments of an emit as one JSON
    /// array; binary arguments are not sent.</summary>
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        readonly JsonSerializerSettings m_Settings = new JsonSerializerSettings();

        public JsonSerializeResult Serialize(object[] data) => new JsonSerializeResult
        {
            Json = JsonConvert.SerializeObject(data ?? new object[0], m_Settings),
            Bytes = new List<byte[]>(),
        };

        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, m_Settings);
        public T Deserialize<T>(string json, IList<byte[]> incomingBytes) => Deserialize<T>(json);
    }
}
