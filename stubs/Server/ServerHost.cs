// Stands in for the vehicle-tracking server: starts it (ASP.NET Core on 127.0.0.1) and keeps what it
// holds while it runs (sessions, pending two-factor codes, push tokens, who is online over SignalR).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StubServer
{
    public static class ServerHost
    {
        /// <summary>Starts the server and returns once it listens. Port 0 picks a free port (see Url).
        /// <paramref name="version"/> overrides the data file's server Version, e.g. "2020.5.1.0" for the old SignalR client.</summary>
        public static RunningServer Start(string url = "http://127.0.0.1:0", string version = null, string dataFile = null)
        {
            var data = FleetData.Load(dataFile, version, DateTime.Now);
            var state = new ServerState();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, Args = new string[0] });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(5));
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            builder.Services.AddSignalR();
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                if (state.HubDown && context.Request.Path.StartsWithSegments("/signalr"))
                    context.Response.StatusCode = 503;
                else
                    await next();
            });
            new Api(data, state).Map(app);
            app.MapHub<MessagingHub>("/signalr/messagingHub");
            new SignalR2(state, app.Lifetime.ApplicationStopping).Map(app);
            app.StartAsync().GetAwaiter().GetResult();
            var server = new RunningServer(app, app.Urls.First(), data.Version, state);
            Console.WriteLine($"Vehicle-tracking server stand-in on {server.Url}, version {server.Version}");
            return server;
        }
    }

    public sealed class RunningServer
    {
        readonly WebApplication app;
        internal RunningServer(WebApplication app, string url, string version, ServerState state)
        {
            this.app = app; Url = url.TrimEnd('/'); Version = version; State = state;
        }
        /// <summary>The bound address, e.g. http://127.0.0.1:41234 (no trailing slash).</summary>
        public string Url { get; }
        public string Version { get; }
        public ServerState State { get; }
        public Task StopAsync() => app.StopAsync();
        public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();
    }

    public sealed class OnlineUser
    {
        public const string AspNetCore = "AspNetCore", AspNet = "AspNet";
        /// <summary>AspNetCore (/signalr/messagingHub, UserLoginMobile) or AspNet (SignalR 2 at /signalr, userLogin).</summary>
        public string Hub { get; set; }
        public string ConnectionId { get; set; }
        public int UserId { get; set; }
        public string Login { get; set; }
        public string UserName { get; set; }
        public int OrgId { get; set; }
        public string Culture { get; set; }
        public int UtcOffsetMin { get; set; }
        public string HardwareId { get; set; }
        public DateTime Since { get; set; }
        public override string ToString() => $"{Login} (user {UserId}) org {OrgId} via {Hub}";
    }

    public sealed class PushTokenRecord
    {
        public int UserId { get; set; }
        public string Login { get; set; }
        public string DeviceId { get; set; }
        public string Token { get; set; }
        public int PushServerType { get; set; }
        public DateTime Updated { get; set; }
    }

    public sealed class TwoFactorMessage
    {
        public string Login { get; set; }
        /// <summary>1 push, 2 SMS (the app's TwoFA values).</summary>
        public int Kind { get; set; }
        public string Code { get; set; }
        /// <summary>SMS: the whole SMS text, whose first line is the code. Push: the BodyPush (the code).</summary>
        public string Text { get; set; }
        /// <summary>Push only: the TitlePush.</summary>
        public string Title { get; set; }
        public DateTime Sent { get; set; }
    }

    class Session { public string Token, Locale; public AccountData Account; public int UtcOffset; }

    class Pending2FA { public string Token, Code; public AccountData Account; public int Attempts; public DateTime Expires; }

    public sealed class ServerState
    {
        readonly object gate = new object();
        readonly Dictionary<string, OnlineUser> online = new Dictionary<string, OnlineUser>();
        readonly List<PushTokenRecord> pushTokens = new List<PushTokenRecord>();
        readonly List<TwoFactorMessage> messages = new List<TwoFactorMessage>();
        readonly List<string> requests = new List<string>();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, Pending2FA> pending = new Dictionary<string, Pending2FA>();

        /// <summary>Raised after a two-factor code was "sent" (printed), on the request's thread.</summary>
        public event Action<TwoFactorMessage> TwoFactorSent;

        public IReadOnlyList<OnlineUser> Online { get { lock (gate) return online.Values.ToList(); } }
        public IReadOnlyList<PushTokenRecord> PushTokens { get { lock (gate) return pushTokens.ToList(); } }
        public IReadOnlyList<TwoFactorMessage> TwoFactorMessages { get { lock (gate) return messages.ToList(); } }
        /// <summary>One line per request handled: "POST /ApiMobile/SubNodes demo".</summary>
        public IReadOnlyList<string> Requests { get { lock (gate) return requests.ToList(); } }
        public int SessionCount { get { lock (gate) return sessions.Count; } }
        /// <summary>While set, both SignalR hubs answer 503, as a server whose live service is down.</summary>
        public bool HubDown { get; set; }

        internal void Log(string method, string path, string login, string extra = null)
        {
            var line = $"{method} {path}" + (string.IsNullOrEmpty(login) ? "" : " " + login) + (extra == null ? "" : " " + extra);
            lock (gate) requests.Add(line);
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}");
        }

        internal static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        internal Session NewSession(AccountData account, int utcOffset, string locale)
        {
            var s = new Session { Token = NewToken(), Account = account, UtcOffset = utcOffset, Locale = locale };
            lock (gate) sessions[s.Token] = s;
            return s;
        }

        internal Session FindSession(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            lock (gate) return sessions.TryGetValue(token, out var s) ? s : null;
        }

        /// <summary>Makes a 6-digit code for the account and "sends" it as its Type2FA says, printing it.</summary>
        internal Pending2FA Begin2FA(AccountData account)
        {
            var p = new Pending2FA { Token = NewToken(), Account = account, Expires = DateTime.UtcNow.AddMinutes(10),
                Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6") };
            var m = new TwoFactorMessage { Login = account.Login, Kind = account.Type2FA, Code = p.Code, Sent = DateTime.UtcNow };
            if (account.Type2FA == 1)
            {
                m.Title = "Sign-in code";
                m.Text = p.Code;
                Console.WriteLine($"PUSH to {account.Login}: TitlePush={m.Title}, BodyPush={m.Text}");
            }
            else
            {
                m.Text = $"{p.Code}\nYour sign-in code. Do not give it to anyone.";
                Console.WriteLine($"SMS to {account.Login}: {m.Text}");
            }
            lock (gate) { pending[p.Token] = p; messages.Add(m); }
            TwoFactorSent?.Invoke(m);
            return p;
        }

        /// <summary>True when token2fa belongs to this account and the code matches; a token is used up by a
        /// match, by 3 wrong codes or after 10 minutes.</summary>
        internal bool Check2FA(string token2fa, AccountData account, string code)
        {
            lock (gate)
            {
                if (!pending.TryGetValue(token2fa ?? "", out var p) || p.Account != account) return false;
                if (p.Expires < DateTime.UtcNow || ++p.Attempts > 3) { pending.Remove(p.Token); return false; }
                if ((code ?? "").Trim() != p.Code) return false;
                pending.Remove(p.Token);
                return true;
            }
        }

        internal string SetPushToken(AccountData account, string token, string oldToken, string deviceId, int type)
        {
            lock (gate)
            {
                int removed = pushTokens.RemoveAll(t => t.UserId == account.UserID &&
                    (t.Token == token || (!string.IsNullOrEmpty(oldToken) && t.Token == oldToken) || (!string.IsNullOrEmpty(deviceId) && t.DeviceId == deviceId)));
                pushTokens.Add(new PushTokenRecord { UserId = account.UserID, Login = account.Login, DeviceId = deviceId,
                    Token = token, PushServerType = type, Updated = DateTime.UtcNow });
                return removed > 0 ? "Token updated" : "Token registered";
            }
        }

        internal void SetOnline(OnlineUser u)
        {
            lock (gate) online[u.Hub + ":" + u.ConnectionId] = u;
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} SignalR online: {u}");
        }

        internal void SetOffline(string hub, string connectionId)
        {
            OnlineUser u;
            lock (gate) { if (online.Remove(hub + ":" + connectionId, out u) == false) return; }
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} SignalR offline: {u}");
        }
    }
}
