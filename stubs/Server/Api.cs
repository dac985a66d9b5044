// Stands in for the vehicle-tracking server: its HTTP API (Api/, ApiMobile/, About/, Content/), each reply
// computed from data.json, the clock and the request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static System.FormattableString;

namespace StubServer
{
    class ApiError : Exception
    {
        public int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>A JSON body read with case-insensitive property names.</summary>
    class Req
    {
        readonly Dictionary<string, JsonElement> map = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);

        public static Req Parse(string body)
        {
            var r = new Req();
            if (string.IsNullOrWhiteSpace(body)) return r;
            try
            {
                using var doc = JsonDocument.Parse(body);
                if (doc.RootElement.ValueKind == JsonValueKind.Object)
                    foreach (var p in doc.RootElement.EnumerateObject()) r.map[p.Name] = p.Value.Clone();
            }
            catch (JsonException) { throw new ApiError(400, "The request body is not JSON"); }
            return r;
        }

        public string Str(string n) => !map.TryGetValue(n, out var e) || e.ValueKind == JsonValueKind.Null ? null
            : e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        public long Long(string n) => long.TryParse(Str(n), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        public int Int(string n) => (int)Long(n);
        public bool Bool(string n) => string.Equals(Str(n), "true", StringComparison.OrdinalIgnoreCase) || Str(n) == "1";
    }

    class Call
    {
        public HttpContext Http;
        public Req Body;
        public Session Session;
        public DateTime Now = DateTime.UtcNow;
        public AccountData Account => Session?.Account;
        public bool Ru => (Session?.Locale ?? Http.Request.Headers["AG-Locale"].ToString() ?? "").StartsWith("ru", StringComparison.OrdinalIgnoreCase);
        public DateTime Local(DateTime utc) => utc.AddMinutes(Session?.UtcOffset ?? 0);

        /// <summary>A device-local "yyyyMMdd-HHmm" from the body or query, as UTC by the login's utcoffset.</summary>
        public DateTime Utc(string value, string name)
        {
            if (!DateTime.TryParseExact(value ?? "", "yyyyMMdd-HHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var local))
                throw new ApiError(400, $"Bad {name} '{value}', expected yyyyMMdd-HHmm");
            return DateTime.SpecifyKind(local.AddMinutes(-(Session?.UtcOffset ?? 0)), DateTimeKind.Utc);
        }

        public int OrgHeader => int.TryParse(Http.Request.Headers["AG-OrgId"].ToString(), out var o) ? o : -1;
    }

    partial class Api
    {
        readonly FleetData data;
        readonly ServerState state;
        readonly Dictionary<string, byte[]> content;
        static readonly JsonSerializerOptions Out = new JsonSerializerOptions {
            PropertyNamingPolicy = null, IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public Api(FleetData data, ServerState state)
        {
            this.data = data; this.state = state;
            content = Content.Build(data);
        }

        public void Map(WebApplication app)
        {
            Post(app, "/Api/Login", false, Login);
            Post(app, "/ApiMobile/Login", false, Login);
            Post(app, "/About/Partner", false, c => data.Partner);
            Post(app, "/Api/UpdateToken", true, UpdateToken);
            Post(app, "/ApiMobile/SubNodes", true, SubNodes);
            Post(app, "/ApiMobile/Find", true, Find);
            Post(app, "/ApiMobile/GetLastInfo", true, GetLastInfo);
            foreach (var kind in new[] { "InfoTrips", "InfoStops", "InfoCP", "InfoRefills" })
                Post(app, "/ApiMobile/" + kind, true, c => Info(c, kind));
            Post(app, "/ApiMobile/InfoStage", true, InfoStage);
            Post(app, "/ApiMobile/GetReport", true, GetReport);
            Post(app, "/ApiMobile/GetVirtualTrees", true, GetVirtualTrees);
            app.MapGet("/ApiMobile/LastPosition/{id}", (HttpContext h, long id) => Page(h, c => LastPositionPage(c, id)));
            app.MapGet("/ApiMobile/Track/{id}", (HttpContext h, long id) => Page(h, c => TrackPage(c, id)));
            app.MapMethods("/Content/{file}", new[] { "GET", "HEAD" }, (Func<HttpContext, string, Task>)ContentFile);
        }

        void Post(WebApplication app, string path, bool auth, Func<Call, object> handler)
        {
            app.MapPost(path, async (HttpContext h) => {
                var c = new Call { Http = h };
                string login = null;
                try
                {
                    c.Body = Req.Parse(await new StreamReader(h.Request.Body).ReadToEndAsync());
                    login = c.Body.Str("login");
                    if (auth) { c.Session = Authorize(c.Body.Str("token")); login = c.Account.Login; }
                    var result = handler(c);
                    state.Log("POST", path, login);
                    h.Response.ContentType = "application/json; charset=utf-8";
                    await h.Response.WriteAsync(Json(result));
                }
                catch (Exception e)
                {
                    int status = e is ApiError a ? a.Status : 500;
                    state.Log("POST", path, login, $"-> {status} {e.Message}");
                    h.Response.StatusCode = status;
                    h.Response.Headers["X-Error"] = e.Message.Replace('\r', ' ').Replace('\n', ' ');
                    h.Response.ContentType = "application/json; charset=utf-8";
                    await h.Response.WriteAsync(Json(new { ok = false, msg = e.Message }));
                }
            });
        }

        async Task Page(HttpContext h, Func<Call, string> render)
        {
            var c = new Call { Http = h, Body = new Req() };
            string path = h.Request.Path;
            try
            {
                c.Session = Authorize(h.Request.Query["token"]);
                var html = render(c);
                state.Log("GET", path, c.Account.Login);
                h.Response.ContentType = "text/html; charset=utf-8";
                await h.Response.WriteAsync(html);
            }
            catch (Exception e)
            {
                int status = e is ApiError a ? a.Status : 500;
                state.Log("GET", path, c.Account?.Login, $"-> {status} {e.Message}");
                h.Response.StatusCode = status;
                h.Response.Headers["X-Error"] = e.Message.Replace('\r', ' ').Replace('\n', ' ');
                h.Response.ContentType = "text/html; charset=utf-8";
                await h.Response.WriteAsync($"<!DOCTYPE html><html><body><h1>Error {status}</h1><p>{System.Net.WebUtility.HtmlEncode(e.Message)}</p></body></html>");
            }
        }

        Session Authorize(string token) => state.FindSession(token) ?? throw new ApiError(401, "Unknown or expired token");

        static string Json(object o) => JsonSerializer.Serialize(o, Out);

        // ---- access ----

        /// <summary>The organisations the user may see, narrowed to AG-OrgId when the app sends one.</summary>
        IEnumerable<Org> VisibleOrgs(Call c)
        {
            int h = c.OrgHeader;
            if (h >= 0 && !c.Account.Orgs.Contains(h)) throw new ApiError(403, $"Organisation {h} is not available to {c.Account.Login}");
            return data.Orgs.Where(o => c.Account.Orgs.Contains((int)o.ID) && (h < 0 || o.ID == h));
        }

        Org OrgOf(Call c, long id) => VisibleOrgs(c).FirstOrDefault(o => o.ID == id)
            ?? throw new ApiError(403, c.Account.Orgs.Contains((int)id) ? $"Organisation {id} does not match AG-OrgId {c.OrgHeader}"
                : $"Organisation {id} is not available to {c.Account.Login}");

        Group GroupOf(Call c, long id) => VisibleOrgs(c).Select(o => FleetData.FindGroup(o, id)).FirstOrDefault(g => g != null)
            ?? throw new ApiError(404, $"Group {id} not found");

        Vehicle CarOf(Call c, long id) => VisibleOrgs(c).SelectMany(FleetData.VehiclesOf).FirstOrDefault(v => v.ID == id)
            ?? throw new ApiError(404, $"Vehicle {id} not found");

        // ---- login, partner, push token ----

        object Login(Call c)
        {
            var b = c.Body;
            string login = b.Str("login"), locale = b.Str("locale") ?? c.Http.Request.Headers["AG-Locale"].ToString();
            bool ru = (locale ?? "").StartsWith("ru", StringComparison.OrdinalIgnoreCase);
            var acc = data.Accounts.FirstOrDefault(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase) && a.Password == b.Str("pass"));
            if (acc == null)
                return new { ok = false, msg = ru ? "Неверный логин или пароль" : "Wrong login or password", Type2FA = 0 };
            if (acc.Type2FA != 0)
            {
                var t2 = b.Str("token2fa");
                if (string.IsNullOrEmpty(t2))
                {
                    var p = state.Begin2FA(acc);
                    return new { ok = false, msg = acc.Type2FA == 1 ? "Enter the code sent by push" : "Enter the code sent by SMS", Token2FA = p.Token, Type2FA = acc.Type2FA };
                }
                if (!state.Check2FA(t2, acc, b.Str("userCode")))
                    return new { ok = false, msg = ru ? "Неверный код подтверждения" : "Wrong confirmation code", Type2FA = 0 };
            }
            var s = state.NewSession(acc, b.Int("utcoffset"), locale);
            var orgs = acc.Orgs.Select(id => data.Orgs.FirstOrDefault(o => o.ID == id)).Where(o => o != null).ToList();
            var def = orgs.FirstOrDefault(o => o.ID == acc.DefaultOrg) ?? orgs.FirstOrDefault();
            return new {
                ok = true, msg = "", token = s.Token,
                DefaultOrgID = (int)(def?.ID ?? 0), DefaultOrgName = def?.Name,
                UserID = acc.UserID, UserName = acc.UserName,
                Orgs = orgs.Select(o => new { ID = (int)o.ID, Name = o.Name, TotalCars = FleetData.VehiclesOf(o).Count(), IsOwner = acc.Owns.Contains((int)o.ID), State = true }),
                MapNames = data.Maps, Version = data.Version,
                ReportFormats = data.ReportFormats, ReportTemplates = data.ReportTemplates,
                Token2FA = "", Type2FA = 0
            };
        }

        object UpdateToken(Call c)
        {
            var b = c.Body;
            var token = b.Str("tokengcm");
            if (string.IsNullOrEmpty(token)) return new { ok = false, msg = "Empty push token" };
            var msg = state.SetPushToken(c.Account, token, b.Str("tokengcmold"), b.Str("deviceId"), b.Int("pushServerType"));
            return new { ok = true, msg };
        }

        // ---- tree and search ----

        object SubNodes(Call c)
        {
            long id = c.Body.Long("id");
            Group g = c.Body.Int("nodeType") == 0 ? OrgOf(c, id) : GroupOf(c, id);
            return g.Groups.Select(x => (object)new { IsCar = false, ID = x.ID, Name = x.Name, TotalObjects = FleetData.VehiclesOf(x).Count() })
                .Concat(g.Vehicles.Select(v => CarItem(c, v))).ToList();
        }

        object Find(Call c)
        {
            var org = OrgOf(c, c.Body.Long("idc"));
            var q = (c.Body.Str("value") ?? "").Trim();
            bool Has(string s) => (s ?? "").Contains(q, StringComparison.OrdinalIgnoreCase);
            return FleetData.VehiclesOf(org).Where(v => Has(v.Name) || Has(v.VRN) || Has(v.Serial.ToString(CultureInfo.InvariantCulture)))
                .Select(v => CarItem(c, v)).ToList();
        }

        /// <summary>1 OK (data within the hour), 2 WARN (within a day), 3 FAIL (older), 100 NODATA.</summary>
        static int CarState(Pt p, DateTime now) => p == null ? 100 : (now - p.T).TotalMinutes <= 60 ? 1 : (now - p.T).TotalHours <= 24 ? 2 : 3;

        static string Ago(TimeSpan a, bool ru)
        {
            if (a < TimeSpan.Zero) a = TimeSpan.Zero;
            if (a.TotalMinutes < 1) return ru ? $"{(int)a.TotalSeconds} сек назад" : $"{(int)a.TotalSeconds} sec ago";
            if (a.TotalHours < 1) return ru ? $"{(int)a.TotalMinutes} мин назад" : $"{(int)a.TotalMinutes} min ago";
            if (a.TotalDays < 1) return ru ? $"{(int)a.TotalHours} ч {a.Minutes} мин назад" : $"{(int)a.TotalHours} h {a.Minutes} min ago";
            return ru ? $"{(int)a.TotalDays} дней назад" : $"{(int)a.TotalDays} days ago";
        }

        const string IconTrips = "StatusIcons/Trips.png", IconPark = "StatusIcons/Park 1.png", IconGeo = "StatusIcons/Geo zone 2.png",
            IconFuelUp = "StatusIcons/Fuel up 1.png", IconFuelDown = "StatusIcons/Fuel down.png", IconIgnition = "StatusIcons/Ignition.png",
            IconDriver = "DriverIcons/driver.png", DriverColor = "#FF607D8B";

        List<object> Statuses(Vehicle v, Pt p)
        {
            var list = new List<object>();
            if (p == null) return list;
            list.Add(p.Speed >= Stages.MoveKmh
                ? new { name = "Moving", value = Invariant($"{p.Speed:0} km/h"), image = IconTrips, definedBy = 0, imageColor = (string)null }
                : new { name = "Parked", value = "", image = IconPark, definedBy = 0, imageColor = (string)null });
            if (p.Ign) list.Add(new { name = "Ignition on", value = "", image = IconIgnition, definedBy = 0, imageColor = (string)null });
            var gf = data.GeofenceAt(p);
            if (gf != null) list.Add(new { name = gf.Name, value = "", image = gf.Icon, definedBy = 3, imageColor = gf.Color });
            if (!string.IsNullOrEmpty(v.Driver)) list.Add(new { name = v.Driver, value = "", image = IconDriver, definedBy = 4, imageColor = DriverColor });
            return list;
        }

        static object StagesOut(List<StageDef> s) => s == null || s.Count == 0 ? null
            : s.Select(x => new { Name = x.Name, Img = x.Img, IsTank = x.IsTank, Items = StagesOut(x.Items) ?? new object[0] }).ToList();

        object CarItem(Call c, Vehicle v)
        {
            var p = FleetData.Last(v, c.Now);
            var (addr, dist) = data.Address(p);
            return new {
                IsCar = true, ID = v.ID, Name = v.Name, VRN = v.VRN, Serial = v.Serial, State = CarState(p, c.Now),
                Icon = v.Icon, Color = v.Color, LastDT = p?.T, LastAddr = p == null ? null : data.AddressText(p),
                LastAddrDist = dist, LastAddrSource = p == null ? null : "Places", r = v.r,
                DTDiff = p == null ? null : Ago(c.Now - p.T, c.Ru), statuses = Statuses(v, p), Stages = StagesOut(v.Stages),
                Lat = v.NoGps ? null : p?.Lat, Lng = v.NoGps ? null : p?.Lng, Speed = p?.Speed ?? -1, StateColor = 0
            };
        }

        // ---- last values ----

        object GetLastInfo(Call c)
        {
            var v = CarOf(c, c.Body.Long("id"));
            var p = FleetData.Last(v, c.Now);
            var list = new List<object>();
            object Item(string caption, string value, string image = null, int definedBy = 0, string color = null) =>
                new { Name = caption, Caption = caption, Value = value, imageName = image, ImageColor = color, definedBy };
            if (p == null)
            {
                list.Add(Item("State", "No data"));
                return list;
            }
            var l = c.Local(p.T);
            list.Add(new { Name = "Movement", Caption = "Movement", Items = new[] {
                Item("Time", l.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)),
                Item("Speed", Invariant($"{p.Speed:0} km/h"), p.Speed >= Stages.MoveKmh ? IconTrips : IconPark),
                Item("Coordinates", Invariant($"{p.Lat:0.000000}, {p.Lng:0.000000}")),
                Item("Address", data.AddressText(p)) } });
            list.Add(new { Name = "Engine", Caption = "Engine", Items = new[] { Item("Ignition", p.Ign ? "On" : "Off", IconIgnition) } });
            if (p.Fuel >= 0)
            {
                var day = FleetData.Range(v, p.T.AddHours(-24), p.T.AddTicks(1), c.Now);
                var ups = Stages.FuelJumps(day, true).Sum(s => day[s.E].Fuel - day[s.S].Fuel);
                list.Add(new { Name = "Fuel", Caption = "Fuel", Items = new[] {
                    Item("Fuel level", Invariant($"{p.Fuel:0.0} l"), IconFuelUp),
                    Item("Refuelled in 24 h", Invariant($"{ups:0.0} l"), IconFuelUp) } });
            }
            if (!string.IsNullOrEmpty(v.Driver))
                list.Add(new { Name = "Driver", Caption = "Driver", Items = new[] { Item("Driver", v.Driver, IconDriver, 4, DriverColor) } });
            var gf = data.GeofenceAt(p);
            if (gf != null) list.Add(Item("Geofence", gf.Name, gf.Icon, 3, gf.Color));
            return list;
        }

        // ---- periods ----

        (Vehicle v, List<Pt> pts, DateTime from, DateTime to) Period(Call c)
        {
            var v = CarOf(c, c.Body.Long("id"));
            var from = c.Utc(c.Body.Str("sd"), "sd");
            var to = c.Utc(c.Body.Str("ed"), "ed").AddMinutes(1);
            return (v, FleetData.Range(v, from, to, c.Now), from, to);
        }

        object Info(Call c, string path)
        {
            var (v, pts, from, to) = Period(c);
            string kind = path switch { "InfoTrips" => "trips", "InfoStops" => "stops", "InfoCP" => "geofences", _ => "refuels" };
            var t = new Stages(data, c, pts, to - from).Table(kind, path.Substring(4));
            return new { Name = t.Name, Names = t.Names, OptionalNames = t.OptionalNames, Items = t.Items };
        }

        object InfoStage(Call c)
        {
            var (v, pts, from, to) = Period(c);
            var names = (c.Body.Str("stageName") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var st = new Stages(data, c, pts, to - from);
            var leaves = Flatten(v.Stages).ToList();
            Stages.TableData One(string n)
            {
                var def = leaves.FirstOrDefault(x => x.Name == n);
                return st.Table(def?.Kind ?? "", n, def?.Img);
            }
            if (!c.Body.Bool("isGroup") && names.Length <= 1)
            {
                var t = One(names.FirstOrDefault() ?? "");
                return new { Name = t.Name, Names = t.Names, OptionalNames = t.OptionalNames, Items = t.Items };
            }
            var parent = Flatten(v.Stages).FirstOrDefault(x => x.Items.Count > 0 && x.Items.Select(i => i.Name).SequenceEqual(names));
            bool tank = parent?.IsTank == true || names.Any(n => leaves.FirstOrDefault(x => x.Name == n)?.IsTank == true);
            var groups = names.Select((n, i) => {
                var t = One(n);
                return new {
                    Index = i, Caption = t.Name, Name = n, Names = t.Names, OptionalNames = t.OptionalNames, Items = t.Items,
                    FirstLevel = tank ? st.Level("Start level", true) : null, LastLevel = tank ? st.Level("End level", false) : null,
                    FuelUps = tank ? st.FuelSummary(true) : null, FuelDowns = tank ? st.FuelSummary(false) : null
                };
            }).ToList();
            return new { Name = parent?.Name ?? string.Join(", ", names), Names = new string[0], OptionalNames = new string[0], Items = groups };
        }

        static IEnumerable<StageDef> Flatten(List<StageDef> s) =>
            s == null ? Enumerable.Empty<StageDef>() : s.SelectMany(x => new[] { x }.Concat(Flatten(x.Items)));

        // ---- reports, virtual trees ----

        /// <summary>One row per vehicle (ids, else id): the summary row of the report's stage table over the period.</summary>
        object GetReport(Call c)
        {
            var b = c.Body;
            var from = c.Utc(b.Str("sd"), "sd");
            var to = c.Utc(b.Str("ed"), "ed").AddMinutes(1);
            var ids = (b.Str("ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(x => long.TryParse(x, out var id) ? id : 0).Where(id => id > 0).DefaultIfEmpty(b.Long("id"));
            var report = b.Str("reportID") ?? "trips";
            string kind = report == "fuel" ? "refuels" : report;
            if (!new[] { "trips", "stops", "geofences", "refuels", "drains", "ignition" }.Contains(kind))
                return new { ok = false, msg = $"Unknown report '{report}'" };
            string[] names = null;
            var items = ids.Select(id => CarOf(c, id)).Select(v => {
                var t = new Stages(data, c, FleetData.Range(v, from, to, c.Now), to - from).Table(kind, report);
                names = t.Names;
                var sum = t.Items.Count == 0 ? t.Names.Select(_ => "-").ToArray() : t.Items[^1].Values;
                return new { Name = v.Name, Values = new[] { v.Name }.Concat(sum).ToArray() };
            }).ToList();
            var format = data.ReportFormats.ValueKind != JsonValueKind.Array ? null : data.ReportFormats.EnumerateArray()
                .Where(f => f.GetProperty("ID").GetInt32() == b.Int("format")).Select(f => f.GetProperty("Name").GetString()).FirstOrDefault();
            return new { ok = true, msg = "", Name = report, Format = format, Names = new[] { "Vehicle" }.Concat(names ?? new string[0]), Items = items };
        }

        object GetVirtualTrees(Call c)
        {
            var org = OrgOf(c, c.Body.Long("id"));
            var groups = FleetData.GroupsOf(org).Select(g => new { Icon = "folder", GroupID = g.parent, ID = g.group.ID, Name = g.group.Name });
            var cars = FleetData.AllVehicles(org, org).Select(x => new { Icon = x.Item1.Icon, GroupID = x.Item2 is Org ? 0 : x.Item2.ID, ID = x.Item1.ID, Name = x.Item1.Name });
            return groups.Concat(cars).ToList();
        }

        // ---- content ----

        async Task ContentFile(HttpContext h, string file)
        {
            state.Log(h.Request.Method, "/Content/" + file, null);
            string zip = Path.ChangeExtension(file, ".zip");
            if (!content.TryGetValue(zip, out var bytes) || !(file.EndsWith(".zip") || file.EndsWith(".txt")))
            {
                h.Response.StatusCode = 404;
                return;
            }
            if (file.EndsWith(".txt"))
                bytes = System.Text.Encoding.ASCII.GetBytes(Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(bytes)).ToLowerInvariant());
            h.Response.ContentType = file.EndsWith(".txt") ? "text/plain" : "application/zip";
            h.Response.Headers.LastModified = Content.Modified(data).ToString("R");
            h.Response.ContentLength = bytes.Length;
            if (!HttpMethods.IsHead(h.Request.Method)) await h.Response.Body.WriteAsync(bytes);
        }
    }
}
