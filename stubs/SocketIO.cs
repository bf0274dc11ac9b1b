// Replacement for the Unity socket.io plugin (namespace SocketIO): it hands on to the NuGet
// package SocketIOClient, connects to GAME_SERVER when created, and delivers every incoming
// event to the handlers on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name { get; }
        public JSONObject data { get; }
        public SocketIOEvent(string name, JSONObject data = null) { this.name = name; this.data = data; }
        public override string ToString() => "SocketIOEvent(" + name + ", " + data + ")";
    }

    public class SocketIOComponent : MonoBehaviour
    {
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        SocketIOClient.SocketIO client;

        public string sid { get; private set; }

        public void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Connect();
        }

        public void Connect()
        {
            if (client != null) return;
            string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:4567";
            client = new SocketIOClient.SocketIO(new Uri(server));
            client.OnConnected += (s, e) => Engine.Post(() => { sid = client.Id; Dispatch(new SocketIOEvent("open")); });
            client.OnDisconnected += (s, reason) => Engine.Post(() => Dispatch(new SocketIOEvent("close")));
            client.OnError += (s, error) => Engine.Post(() => Dispatch(new SocketIOEvent("error", JSONObject.Parse(JsonSerializer.Serialize(error)))));
            client.OnAny((name, ctx) =>
            {
                var data = ctx.GetValue<JsonElement>(0).GetRawText();
                Engine.Post(() => Dispatch(new SocketIOEvent(name, JSONObject.Parse(data))));
                return System.Threading.Tasks.Task.CompletedTask;
            });
            client.ConnectAsync().ContinueWith(t =>
            {
                if (t.IsFaulted) Engine.Post(() => Dispatch(new SocketIOEvent("error", JSONObject.Parse(JsonSerializer.Serialize(t.Exception.GetBaseException().Message)))));
            });
        }

        void Dispatch(SocketIOEvent e)
        {
            if (!handlers.TryGetValue(e.name, out var list)) return;
            foreach (var h in list.ToList()) Engine.Guard(() => h(e));
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out var list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
            // A scene that comes after the connection opened (Welcome again) gets "open" as its own
            // socket would give it.
            if (ev == "open" && sid != null && client.Connected) Engine.Post(() => Engine.Guard(() => callback(new SocketIOEvent("open"))));
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            if (handlers.TryGetValue(ev, out var list)) list.Remove(callback);
        }

        public void Emit(string ev, JSONObject data)
        {
            var payload = JsonSerializer.Deserialize<JsonElement>(data.ToString());
            client.EmitAsync(ev, new object[] { payload });
        }
    }
}
