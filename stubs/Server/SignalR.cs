// Stands in for the vehicle-tracking server: its SignalR "messagingHub", both the ASP.NET Core hub at
// /signalr/messagingHub (new app client) and the ASP.NET SignalR 2 protocol at /signalr (old app client,
// server-sent events transport). Both only record who is online.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;

namespace StubServer
{
    public class MessagingHub : Hub
    {
        readonly ServerState state;
        public MessagingHub(ServerState state) { this.state = state; }

        public void UserLoginMobile(int idorg, int userId, string login, string userName, string culture, int utcOffsetMin, string hardwareId)
        {
            state.SetOnline(new OnlineUser { Hub = OnlineUser.AspNetCore, ConnectionId = Context.ConnectionId, OrgId = idorg, UserId = userId,
                Login = login, UserName = userName, Culture = culture, UtcOffsetMin = utcOffsetMin, HardwareId = hardwareId, Since = DateTime.UtcNow });
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            state.SetOffline(OnlineUser.AspNetCore, Context.ConnectionId);
            return base.OnDisconnectedAsync(exception);
        }
    }

    /// <summary>ASP.NET SignalR 2 (protocol 1.5) over server-sent events, hub "messagingHub", method userLogin.</summary>
    class SignalR2
    {
        class Conn { public string Id; public CancellationTokenSource Abort = new CancellationTokenSource(); }

        readonly ServerState state;
        readonly CancellationToken stopping;
        readonly ConcurrentDictionary<string, Conn> conns = new ConcurrentDictionary<string, Conn>();

        public SignalR2(ServerState state, CancellationToken stopping) { this.state = state; this.stopping = stopping; }

        public void Map(WebApplication app) => app.Map("/signalr/signalr/{action}", (Func<HttpContext, string, Task>)Handle);

        async Task Handle(HttpContext h, string action)
        {
            string token = h.Request.Query["connectionToken"];
            conns.TryGetValue(token ?? "", out var conn);
            if (action != "send") Console.WriteLine($"{DateTime.Now:HH:mm:ss} {h.Request.Method} /signalr/signalr/{action}");
            switch (action)
            {
                case "negotiate":
                    var id = Guid.NewGuid().ToString();
                    conns[id] = new Conn { Id = id };
                    // The connection token is the bare connection id, which later requests look up
                    // as is in conns; ASP.NET SignalR 2 instead hands out a protected token and
                    // unprotects it on each request.
                    await h.Response.WriteAsJsonAsync(new { Url = "/signalr/signalr", ConnectionToken = id, ConnectionId = id, KeepAliveTimeout = (double?)null,
                        DisconnectTimeout = 30.0, ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = "1.5", TransportConnectTimeout = 5.0 }, Opt);
                    break;
                // Whatever transport the client names in the query, the reply here is always a
                // server-sent event stream, while ASP.NET SignalR 2 picks the transport from the
                // transport parameter.
                case "connect":
                case "reconnect":
                    if (conn == null) { h.Response.StatusCode = 400; return; }
                    if (conn.Abort.IsCancellationRequested) conn.Abort = new CancellationTokenSource();
                    h.Response.ContentType = "text/event-stream";
                    h.Response.Headers.CacheControl = "no-cache";
                    await h.Response.WriteAsync("data: initialized\n\ndata: {\"C\":\"d-1\",\"S\":1,\"M\":[]}\n\n");
                    await h.Response.Body.FlushAsync();
                    using (var cts = CancellationTokenSource.CreateLinkedTokenSource(h.RequestAborted, conn.Abort.Token, stopping))
                        try { await Task.Delay(Timeout.Infinite, cts.Token); } catch (OperationCanceledException) { }
                    state.SetOffline(OnlineUser.AspNet, conn.Id);
                    break;
                case "start":
                    await h.Response.WriteAsJsonAsync(new { Response = "started" }, Opt);
                    break;
                case "ping":
                    await h.Response.WriteAsJsonAsync(new { Response = "pong" }, Opt);
                    break;
                case "abort":
                    if (conn != null) { conns.TryRemove(conn.Id, out _); conn.Abort.Cancel(); state.SetOffline(OnlineUser.AspNet, conn.Id); }
                    break;
                case "send":
                    await Send(h, conn);
                    break;
                default:
                    h.Response.StatusCode = 404;
                    break;
            }
        }

        static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { PropertyNamingPolicy = null };

        /// <summary>Body "data=&lt;url-encoded {"H","M","A","I"}&gt;", sent without a Content-Type.</summary>
        async Task Send(HttpContext h, Conn conn)
        {
            var body = await new StreamReader(h.Request.Body).ReadToEndAsync();
            var data = body.Split('&').Select(kv => kv.Split('=', 2)).Where(kv => kv[0] == "data" && kv.Length == 2)
                .Select(kv => Uri.UnescapeDataString(kv[1].Replace('+', ' '))).FirstOrDefault();
            string i = "0", method = null;
            try
            {
                using var doc = JsonDocument.Parse(data ?? "{}");
                var r = doc.RootElement;
                i = r.TryGetProperty("I", out var ie) ? (ie.ValueKind == JsonValueKind.String ? ie.GetString() : ie.GetRawText()) : "0";
                method = r.TryGetProperty("M", out var me) ? me.GetString() : null;
                string hub = r.TryGetProperty("H", out var he) ? he.GetString() : null;
                var a = r.TryGetProperty("A", out var ae) && ae.ValueKind == JsonValueKind.Array ? ae.EnumerateArray().ToArray() : new JsonElement[0];
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} POST /signalr/signalr/send {hub}.{method}");
                if (conn == null) throw new InvalidOperationException("Unknown connection");
                if (!string.Equals(hub, "messagingHub", StringComparison.OrdinalIgnoreCase) || !string.Equals(method, "userLogin", StringComparison.OrdinalIgnoreCase) || a.Length < 6)
                    throw new InvalidOperationException($"'{method}' method could not be resolved.");
                int Int(JsonElement e) => e.ValueKind == JsonValueKind.Number ? e.GetInt32() : int.Parse(e.GetString());
                string Str(JsonElement e) => e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                state.SetOnline(new OnlineUser { Hub = OnlineUser.AspNet, ConnectionId = conn.Id, OrgId = Int(a[0]), UserId = Int(a[1]),
                    Login = Str(a[2]), UserName = Str(a[3]), Culture = Str(a[4]), UtcOffsetMin = Int(a[5]), Since = DateTime.UtcNow });
                await h.Response.WriteAsJsonAsync(new { I = i }, Opt);
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                await h.Response.WriteAsJsonAsync(new { I = i, E = e.Message }, Opt);
            }
        }
    }
}
