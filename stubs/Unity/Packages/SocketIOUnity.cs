// Stand-in for the SocketIOUnity package: SocketIOUnity hands on to the served SocketIOClient 3.0.6
// (its SocketIO does the real Socket.IO work) and adds the connect, disconnect and JSON-text emit
// that the scripts call.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SocketIOClient;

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
            ? JToken.Parse(json)
            : System.Text.Json.JsonDocument.Parse(json).RootElement;
        Task.Run(() => EmitAsync(eventName, value));
    }
}
