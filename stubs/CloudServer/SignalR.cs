/*
 * Stand-in for the cloud service's SignalR hubs, in the classic ASP.NET SignalR 2.x wire protocol that
 * the app's client (Microsoft.AspNet.SignalR.Client) speaks, written by hand over server-sent events:
 * negotiate, connect and reconnect (the event stream), start, send, ping and abort, served under
 * /signalr and /signalr/signalr. A hub call arrives in the body of a send request; its answer is the
 * body of the send response, as the classic server gives it. What the controllers report on their own
 * (device states, configuration and firmware progress, streamed readings) is pushed down every open
 * stream. The streams end when the server stops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.WebUtilities;

namespace Elnorex.CloudServer
{
    public class SignalR
    {
        private const string StreamingHub = "ControllerStreaming";

        /// <summary>
        /// The hub of each method the app invokes.
        /// </summary>
        private static readonly Dictionary<string, string> _hubOf = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["GetReadings"] = "ControllerReadings", ["GetRawReadings"] = "ControllerReadings", ["GetRawReadingsBypassDatabase"] = "ControllerReadings",
            ["GetStates"] = "ControllerReadings", ["GetManualTasks"] = "ControllerReadings", ["GetDosingRecipeStates"] = "ControllerReadings",
            ["GetNewModules"] = "ControllerReadings", ["ControllerCall"] = "ControllerInteractions", ["StartStreaming"] = StreamingHub,
            ["StopStreaming"] = StreamingHub
        };

        private readonly Store _store;
        private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();
        private long _cursor;
        private CancellationToken _stopping;

        public SignalR(Store store)
        {
            _store = store;
        }

        public void Map(WebApplication app)
        {
            foreach (var prefix in new[] { "/signalr", "/signalr/signalr" })
            {
                app.MapGet(prefix + "/negotiate", (HttpContext c) => negotiate(c, prefix));
                app.MapGet(prefix + "/connect", (HttpContext c) => stream(c, true));
                app.MapGet(prefix + "/reconnect", (HttpContext c) => stream(c, false));
                app.MapGet(prefix + "/start", (HttpContext c) => find(c) == null ? unknown() : Program.Json(new JsonObject { ["Response"] = "started" }));
                app.MapGet(prefix + "/ping", () => Program.Json(new JsonObject { ["Response"] = "pong" }));
                app.MapPost(prefix + "/send", (Func<HttpContext, Task<IResult>>)send);
                app.MapPost(prefix + "/abort", (HttpContext c) =>
                {
                    if (_connections.TryRemove(c.Request.Query["connectionToken"].ToString(), out var connection))
                    {
                        connection.Close();
                    }

                    return Results.Ok();
                });
            }

            _stopping = app.Lifetime.ApplicationStopping;
            _ = pushReadings(_stopping);
        }

        /// <summary>
        /// Pushes a controller's event to every open connection, as {"C":cursor,"M":[{"H","M","A"}]}.
        /// </summary>
        public void Broadcast(string eventName, JsonArray args)
        {
            var message = pushMessage(eventName, args);
            foreach (var connection in _connections.Values)
            {
                connection.Messages.Writer.TryWrite(message);
            }
        }

        private IResult negotiate(HttpContext c, string prefix)
        {
            var id = Guid.NewGuid().ToString();
            _connections[id] = new Connection();
            var protocol = c.Request.Query["clientProtocol"].ToString();
            return Program.Json(new JsonObject
            {
                ["Url"] = prefix, ["ConnectionToken"] = id, ["ConnectionId"] = id, ["KeepAliveTimeout"] = null, ["DisconnectTimeout"] = 30.0,
                ["ConnectionTimeout"] = 110.0, ["TryWebSockets"] = false, ["ProtocolVersion"] = string.IsNullOrEmpty(protocol) ? "1.5" : protocol,
                ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
            });
        }

        /// <summary>
        /// The server-sent event stream of a connection: "initialized", on connect the init message
        /// (S:1), then each pushed message, until the client aborts or goes away.
        /// </summary>
        private async Task stream(HttpContext c, bool isConnect)
        {
            var connection = find(c);
            // Any transport but server-sent events gets a 400 here, where the classic server also
            // serves long polling and WebSockets; TryWebSockets false in the negotiate answer
            // keeps the client from trying WebSockets first.
            if (connection == null || c.Request.Query["transport"] != "serverSentEvents")
            {
                await unknown().ExecuteAsync(c);
                return;
            }

            c.Response.ContentType = "text/event-stream";
            c.Response.Headers.CacheControl = "no-cache";
            c.Features.Get<IHttpResponseBodyFeature>()?.DisableBuffering();
            connection.Close();
            using (var open = CancellationTokenSource.CreateLinkedTokenSource(c.RequestAborted, _stopping))
            {
                connection.Stream = open;
                connection.LastSeen = DateTime.MaxValue;
                try
                {
                    await write(c, "initialized");
                    if (isConnect)
                    {
                        await write(c, new JsonObject { ["C"] = Interlocked.Increment(ref _cursor).ToString(), ["S"] = 1, ["M"] = new JsonArray() }.ToJsonString());
                    }

                    await foreach (var message in connection.Messages.Reader.ReadAllAsync(open.Token))
                    {
                        await write(c, message);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (IOException)
                {
                }
                finally
                {
                    Interlocked.CompareExchange(ref connection.Stream, null, open);
                    connection.LastSeen = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// A hub call: the body is data={"H":hub,"M":method,"A":[args],"I":id} and comes without a
        /// Content-Type, so it is read raw. The answer is {"I":id,"R":result}, {"I":id} for a call
        /// without a result, or {"I":id,"E":message}.
        /// </summary>
        private async Task<IResult> send(HttpContext c)
        {
            var connection = find(c);
            if (connection == null)
            {
                return unknown();
            }

            string body;
            using (var reader = new StreamReader(c.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }

            var call = JsonNode.Parse(QueryHelpers.ParseQuery(body)["data"].ToString()).AsObject();
            var reply = new JsonObject { ["I"] = Store.Str(call, "I") };
            var pushes = new List<(string Event, JsonArray Args)>();
            try
            {
                var result = invoke(connection, Store.Str(call, "H"), Store.Str(call, "M"), call["A"] as JsonArray ?? new JsonArray(), pushes, out var isVoid);
                if (!isVoid)
                {
                    reply["R"] = result;
                }
            }
            catch (InvalidOperationException e)
            {
                reply["E"] = e.Message;
            }

            // the cloud's own events come at once; a controller reports its switched devices after the call is answered
            pushes.Where(p => p.Event != "newDeviceStates").ToList().ForEach(p => Broadcast(p.Event, p.Args));
            var states = pushes.Where(p => p.Event == "newDeviceStates").ToList();
            if (states.Count > 0)
            {
                _ = Task.Delay(500).ContinueWith(_ => states.ForEach(p => Broadcast(p.Event, p.Args)));
            }

            return Program.Json(reply);
        }

        private JsonNode invoke(Connection connection, string hub, string method, JsonArray args, List<(string Event, JsonArray Args)> pushes, out bool isVoid)
        {
            isVoid = false;
            if (method == null || !_hubOf.TryGetValue(method, out var methodHub) || !string.Equals(methodHub, hub, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"'{method}' method could not be resolved.");
            }

            var deviceId = args.Count > 0 ? (string)args[0] : null;
            JsonNode result;
            lock (_store.Gate)
            {
                switch (method.ToLowerInvariant())
                {
                    case "getreadings":
                        result = formatted(_store.RawReadings(deviceId));
                        break;
                    case "getrawreadings":
                    case "getrawreadingsbypassdatabase":
                        result = _store.RawReadings(deviceId);
                        break;
                    case "getstates":
                        result = _store.States(deviceId);
                        break;
                    case "getmanualtasks":
                        result = _store.ManualTaskStates(deviceId);
                        break;
                    case "getdosingrecipestates":
                        result = _store.DosingRecipeStates(deviceId);
                        break;
                    case "getnewmodules":
                        result = _store.NewModules(deviceId);
                        break;
                    case "controllercall":
                        isVoid = true;
                        var error = _store.Call(deviceId, args.Count > 1 ? (string)args[1] : null, args.Count > 2 ? (string)args[2] : null, pushes);
                        if (error != null)
                        {
                            throw new InvalidOperationException(error);
                        }

                        return null;
                    default:
                        isVoid = true;
                        result = _store.ContainerOfDevice(deviceId) == null ? null : new JsonObject();
                        if (result != null)
                        {
                            // streaming is answered to the connection that asked for it
                            var start = method.Equals("StartStreaming", StringComparison.OrdinalIgnoreCase);
                            lock (connection.Streaming)
                            {
                                _ = start ? connection.Streaming.Add(deviceId) : connection.Streaming.Remove(deviceId);
                            }

                            connection.Messages.Writer.TryWrite(pushMessage(start ? "streamingStarted" : "streamingEnded", new JsonArray(deviceId)));
                        }

                        break;
                }
            }

            if (result == null)
            {
                throw new InvalidOperationException($"Controller {deviceId} was not found.");
            }

            return result;
        }

        /// <summary>
        /// Every five seconds: the readings of the controllers each connection streams, and the
        /// dropping of connections whose stream has been closed for a minute.
        /// </summary>
        private async Task pushReadings(CancellationToken stopping)
        {
            using (var timer = new PeriodicTimer(TimeSpan.FromSeconds(5)))
            {
                try
                {
                    while (await timer.WaitForNextTickAsync(stopping))
                    {
                        foreach (var entry in _connections.ToArray())
                        {
                            if (entry.Value.LastSeen < DateTime.UtcNow.AddMinutes(-1))
                            {
                                _connections.TryRemove(entry.Key, out _);
                                continue;
                            }

                            string[] deviceIds;
                            lock (entry.Value.Streaming)
                            {
                                deviceIds = entry.Value.Streaming.ToArray();
                            }

                            foreach (var deviceId in deviceIds)
                            {
                                JsonArray readings;
                                lock (_store.Gate)
                                {
                                    readings = _store.RawReadings(deviceId);
                                }

                                if (readings != null)
                                {
                                    entry.Value.Messages.Writer.TryWrite(pushMessage("newRawDataPoints", new JsonArray(deviceId, readings)));
                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        private string pushMessage(string eventName, JsonArray args)
        {
            var invocation = new JsonObject { ["H"] = StreamingHub, ["M"] = eventName, ["A"] = args.DeepClone() };
            return new JsonObject { ["C"] = Interlocked.Increment(ref _cursor).ToString(), ["M"] = new JsonArray(invocation) }.ToJsonString();
        }

        /// <summary>
        /// GetReadings answers the same readings as text, one string per reading.
        /// </summary>
        private static JsonArray formatted(JsonArray readings)
        {
            return readings == null ? null : new JsonArray(readings.Select(r => (JsonNode)new JsonObject(r.AsObject()
                .Select(p => KeyValuePair.Create(p.Key, p.Key is "id" or "sn" or "ts" ? p.Value?.DeepClone() : (JsonNode)p.Value?.ToString())))).ToArray());
        }

        private Connection find(HttpContext c)
        {
            _connections.TryGetValue(c.Request.Query["connectionToken"].ToString(), out var connection);
            return connection;
        }

        private static IResult unknown()
        {
            return Results.Text("The connection id is in the incorrect format or the connection has ended.", "text/plain", statusCode: 400);
        }

        private static async Task write(HttpContext c, string data)
        {
            await c.Response.WriteAsync("data: " + data + "\n\n");
            await c.Response.Body.FlushAsync();
        }

        private class Connection
        {
            public readonly Channel<string> Messages = Channel.CreateUnbounded<string>();
            public readonly HashSet<string> Streaming = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public CancellationTokenSource Stream;
            public DateTime LastSeen = DateTime.UtcNow;

            /// <summary>
            /// Ends the open stream, if any (a reconnect replaces it, an abort ends the connection).
            /// </summary>
            public void Close()
            {
                try
                {
                    Interlocked.Exchange(ref Stream, null)?.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
