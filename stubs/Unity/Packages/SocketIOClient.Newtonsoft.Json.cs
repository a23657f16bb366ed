// Stand-in for the SocketIOClient.Newtonsoft.Json package (not served): SocketIOClient's serializer
// on Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using SocketIOClient.JsonSerializer;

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
