// Stands in for the vehicle-tracking server: its map web pages (ApiMobile/LastPosition/{id}, ApiMobile/Track/{id})
// that the app shows in its WebView. Each lists the positions or the track as text and draws them in a small SVG
// map with the JS functions the app calls (mapZoomIn, showStops, carTrackRefresh, showLocation, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using static System.FormattableString;

namespace StubServer
{
    partial class Api
    {
        string LocalText(Call c, DateTime utc) => c.Local(utc).ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
        static string H(string s) => WebUtility.HtmlEncode(s ?? "");
        static long Ms(DateTime utc) => (long)(utc - DateTime.UnixEpoch).TotalMilliseconds;
        static object[] TrackOut(IEnumerable<Pt> pts) => pts.Select(x => (object)new object[] { x.Lat, x.Lng, Ms(x.T), x.Speed }).ToArray();

        int Flags(Call c) => int.TryParse(c.Http.Request.Query["flags"], out var f) ? f : 2;

        string[] StagesQuery(Call c) => ((string)c.Http.Request.Query["stages"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        string LastPositionPage(Call c, long id)
        {
            int nodeType = int.TryParse(c.Http.Request.Query["nodeType"], out var n) ? n : 0;
            string title;
            List<Vehicle> cars;
            switch (nodeType)
            {
                case 0: var v = CarOf(c, id); title = $"Position: {v.Name}"; cars = new List<Vehicle> { v }; break;
                case 1: var g = GroupOf(c, id); title = $"Positions: {g.Name}"; cars = FleetData.VehiclesOf(g).ToList(); break;
                case 2: var o = OrgOf(c, id); title = $"Positions: {o.Name}"; cars = FleetData.VehiclesOf(o).ToList(); break;
                default: throw new ApiError(400, $"Unknown nodeType {nodeType}");
            }
            var body = new StringBuilder();
            body.Append($"<ul id=\"cars\">");
            var carData = new List<object>();
            var tails = new List<object>();
            foreach (var v in cars)
            {
                var p = FleetData.Last(v, c.Now);
                if (v.r == 1) { body.Append($"<li>{H(v.Name)} ({H(v.VRN)}): billing disabled</li>"); continue; }
                if (p == null) { body.Append($"<li>{H(v.Name)} ({H(v.VRN)}): no data</li>"); continue; }
                body.Append(Invariant($"<li>{H(v.Name)} ({H(v.VRN)}): {p.Lat:0.000000}, {p.Lng:0.000000} · {p.Speed:0} km/h · {(p.Speed >= Stages.MoveKmh ? "moving" : "parked")} · {LocalText(c, p.T)} · {H(data.AddressText(p))}</li>"));
                carData.Add(new { id = v.ID, name = v.Name, vrn = v.VRN, lat = p.Lat, lng = p.Lng, t = Ms(p.T), speed = p.Speed });
                tails.Add(TrackOut(FleetData.Range(v, p.T.AddHours(-1), p.T.AddTicks(1), c.Now)));
            }
            body.Append("</ul>");
            return Html(c, title, body.ToString(), new { cars = carData, tracks = tails, stops = new object[0], stages = new Dictionary<string, object>() });
        }

        string TrackPage(Call c, long id)
        {
            var v = CarOf(c, id);
            var q = c.Http.Request.Query;
            var from = c.Utc(q["sd"], "sd");
            var to = c.Utc(q["ed"], "ed").AddMinutes(1);
            var pts = FleetData.Range(v, from, to, c.Now);
            var st = new Stages(data, c, pts, to - from);
            var trips = st.Trips();
            double km = trips.Sum(st.Distance);
            var body = new StringBuilder();
            body.Append($"<p id=\"period\">{H(v.Name)} ({H(v.VRN)}), {LocalText(c, from)} – {LocalText(c, to.AddMinutes(-1))}: ");
            body.Append(pts.Count == 0 ? "no points in this period</p>" :
                Invariant($"{pts.Count} points, {trips.Count} trips, {km:0.0} km, max {pts.Max(x => x.Speed):0} km/h</p>"));
            string When(DateTime t) => to - from <= TimeSpan.FromDays(1.01) ? c.Local(t).ToString("HH:mm", CultureInfo.InvariantCulture) : LocalText(c, t);
            string SpanText(Span s) => $"{When(pts[s.S].T)} – {When(pts[s.E].T)} ({Stages.Dur(st.Duration(s))}) {H(data.AddressText(pts[s.S]))}";
            object SpanOut(Span s, string text) => new { lat = pts[s.S].Lat, lng = pts[s.S].Lng, from = Ms(pts[s.S].T), to = Ms(pts[s.E].T), text };
            var stops = st.Stops();
            body.Append("<h2>Stops</h2><ol id=\"stops\">" + string.Concat(stops.Select(s => $"<li>{SpanText(s)}</li>")) + "</ol>");
            // every stage of the car over the period, for showStages; the ones asked in stages= are listed
            var stages = new Dictionary<string, object>();
            var asked = StagesQuery(c);
            foreach (var leaf in Flatten(v.Stages).Where(x => x.Items.Count == 0 && x.Kind != null))
            {
                var spans = leaf.Kind switch {
                    "trips" => trips, "stops" => stops, "geofences" => st.Visits(), "ignition" => st.Ignition(),
                    "refuels" => Stages.FuelJumps(pts, true), "drains" => Stages.FuelJumps(pts, false), _ => new List<Span>() };
                stages[leaf.Name] = spans.Select(s => SpanOut(s, leaf.Name + ": " + SpanText(s))).ToList();
                if (asked.Contains(leaf.Name))
                    body.Append($"<h2>{H(leaf.Name)}</h2><ol>" + string.Concat(spans.Select(s => $"<li>{SpanText(s)}</li>")) + "</ol>");
            }
            body.Append("<h2>Track points</h2><ol id=\"points\">" + string.Concat(pts.Select(x =>
                Invariant($"<li>{c.Local(x.T):HH:mm} {x.Lat:0.000000}, {x.Lng:0.000000} {x.Speed:0} km/h{(x.Ign ? "" : ", ignition off")}</li>"))) + "</ol>");
            var last = pts.LastOrDefault();
            var cars = last == null ? new object[0] : new object[] { new { id = v.ID, name = v.Name, vrn = v.VRN, lat = last.Lat, lng = last.Lng, t = Ms(last.T), speed = last.Speed } };
            return Html(c, $"Track: {v.Name}", body.ToString(), new {
                cars, tracks = new[] { TrackOut(pts) }, stops = stops.Select(s => SpanOut(s, SpanText(s))).ToList(), stages });
        }

        string Html(Call c, string title, string body, object pageData)
        {
            int flags = Flags(c);
            string map = c.Http.Request.Query["map"];
            if (string.IsNullOrEmpty(map)) map = data.Maps.FirstOrDefault()?.id ?? "osm";
            var asked = StagesQuery(c);
            var layer = data.Maps.FirstOrDefault(m => m.id == map)?.value ?? map;
            var geofences = data.Geofences.Select(g => new { name = g.Name, lat = g.Lat, lng = g.Lng, r = g.Radius, color = g.Color });
            var js = JsonSerializer.Serialize(new { title, utcOffset = c.Session.UtcOffset, flags, map, maps = data.Maps, stagesOn = asked, geofences, page = pageData },
                new JsonSerializerOptions { IncludeFields = true });
            var on = new List<string>();
            if ((flags & 1) != 0) on.Add("geofences");
            if ((flags & 2) != 0) on.Add("tracks");
            if ((flags & 4) != 0 || asked.Length > 0) on.Add("stops");
            if ((flags & 8) != 0) on.Add("labels");
            if ((flags & 16) != 0) on.Add("images");
            if ((flags & 32) != 0) on.Add("car focus");
            var gfText = (flags & 1) == 0 ? "" : "<h2>Geofences</h2><ul id=\"geofences\">" +
                string.Concat(data.Geofences.Select(g => Invariant($"<li>{H(g.Name)}: {g.Lat:0.0000}, {g.Lng:0.0000}, radius {g.Radius:0} m</li>"))) + "</ul>";
            return $@"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><meta name=""viewport"" content=""width=device-width, initial-scale=1"">
<title>{H(title)}</title>
<style>body{{font-family:sans-serif;margin:0}}#map{{width:100%;height:60vh;touch-action:none;user-select:none}}h1,h2,p,ul,ol{{margin:6px 10px;font-size:14px}}</style>
</head><body>
<svg id=""map"" viewBox=""0 0 360 480"" preserveAspectRatio=""xMidYMid slice""></svg>
<p id=""state""></p>
<h1>{H(title)}</h1>
<p>Map: {H(layer)}. Shown: {H(on.Count == 0 ? "nothing extra" : string.Join(", ", on))}{(asked.Length > 0 ? ". Stages: " + H(string.Join(", ", asked)) : "")}.</p>
{body}
{gfText}
<script>
var D = {js};
{Script}
</script>
</body></html>";
        }

        const string Script = @"
var P = D.page, W = 360, H = 480;
var S = { zoom: 12, center: [55.75, 37.62], tracks: !!(D.flags & 2), stops: !!(D.flags & 4) || D.stagesOn.length > 0,
  points: !!(D.flags & 1), labels: !!(D.flags & 8), images: !!(D.flags & 16), focus: !!(D.flags & 32),
  layer: D.map, stages: D.stagesOn.slice(), my: null, loc: null, from: null, to: null };
function send(o) { if (typeof invokeCSharpAction === 'function') invokeCSharpAction(JSON.stringify(o)); }
function inRange(t) { return (S.from == null || t >= S.from) && (S.to == null || t <= S.to); }
function shownPoints() { var a = []; P.tracks.forEach(function (tr) { tr.forEach(function (x) { if (inRange(x[2])) a.push(x); }); }); return a; }
function fit() {
  var pts = P.cars.map(function (c) { return [c.lat, c.lng]; }).concat(shownPoints());
  if (!pts.length) return;
  var la = pts.map(function (x) { return x[0]; }), lo = pts.map(function (x) { return x[1]; });
  var a = Math.min.apply(null, la), b = Math.max.apply(null, la), c = Math.min.apply(null, lo), d = Math.max.apply(null, lo);
  S.center = [(a + b) / 2, (c + d) / 2];
  var span = Math.max(b - a, (d - c) * Math.cos(S.center[0] * Math.PI / 180), 0.003);
  S.zoom = Math.max(3, Math.min(18, Math.floor(Math.log2(W * 0.9 * 360 / (256 * span)))));
}
function k() { return 256 * Math.pow(2, S.zoom) / 360; }
function xy(lat, lng) { return [W / 2 + (lng - S.center[1]) * k() * Math.cos(S.center[0] * Math.PI / 180), H / 2 - (lat - S.center[0]) * k()]; }
function ll(x, y) { return { Lat: S.center[0] - (y - H / 2) / k(), Lng: S.center[1] + (x - W / 2) / (k() * Math.cos(S.center[0] * Math.PI / 180)) }; }
function esc(s) { return String(s).replace(/[&<>""]/g, function (ch) { return '&#' + ch.charCodeAt(0) + ';'; }); }
function focusCar() {
  var pts = shownPoints(), last = pts.length ? pts[pts.length - 1] : (P.cars[0] ? [P.cars[0].lat, P.cars[0].lng] : null);
  if (last) S.center = [last[0], last[1]];
}
function render() {
  if (S.focus) focusCar();
  var bg = { osm: '#eef2e6', sat: '#3b4a3a', '2gis': '#f4efe2' }[S.layer] || '#e8e8e8', out = ['<rect width=""360"" height=""480"" fill=""' + bg + '""/>'];
  if (S.points) D.geofences.forEach(function (g) {
    var p = xy(g.lat, g.lng); out.push('<circle cx=""' + p[0] + '"" cy=""' + p[1] + '"" r=""' + Math.max(3, g.r / 1000 / 111 * k()) + '"" fill=""' + '#' + g.color.slice(-6) + '"" fill-opacity=""0.3""/>');
    if (S.images) out.push('<text x=""' + p[0] + '"" y=""' + (p[1] + 4) + '"" font-size=""12"" text-anchor=""middle"">&#9873;</text>');
    if (S.labels) out.push('<text x=""' + (p[0] + 6) + '"" y=""' + (p[1] - 6) + '"" font-size=""10"">' + esc(g.name) + '</text>');
  });
  var n = 0;
  if (S.tracks) P.tracks.forEach(function (tr) {
    var pts = tr.filter(function (x) { return inRange(x[2]); }); n += pts.length;
    out.push('<polyline fill=""none"" stroke=""#d32f2f"" stroke-width=""2"" points=""' + pts.map(function (x) { return xy(x[0], x[1]).join(','); }).join(' ') + '""/>');
  });
  var marks = S.stops ? P.stops.slice() : [];
  S.stages.forEach(function (name) { (P.stages[name] || []).forEach(function (s) { marks.push(s); }); });
  marks = marks.filter(function (s) { return inRange(s.from) || inRange(s.to); });
  marks.forEach(function (s) { var p = xy(s.lat, s.lng); out.push('<circle cx=""' + p[0] + '"" cy=""' + p[1] + '"" r=""5"" fill=""#1976d2""><title>' + esc(s.text) + '</title></circle>'); });
  P.cars.forEach(function (c) { var p = xy(c.lat, c.lng);
    out.push('<circle cx=""' + p[0] + '"" cy=""' + p[1] + '"" r=""7"" fill=""#388e3c"" stroke=""#fff""/><text x=""' + (p[0] + 9) + '"" y=""' + (p[1] + 4) + '"" font-size=""11"">' + esc(c.name) + '</text>'); });
  if (S.my) { var m = xy(S.my[0], S.my[1]); out.push('<circle cx=""' + m[0] + '"" cy=""' + m[1] + '"" r=""' + Math.max(4, S.my[2] / 1000 / 111 * k()) + '"" fill=""#2196f3"" fill-opacity=""0.4""/>'); }
  if (S.loc) { var l = xy(S.loc[0], S.loc[1]); out.push('<circle cx=""' + l[0] + '"" cy=""' + l[1] + '"" r=""8"" fill=""none"" stroke=""#ff6f00"" stroke-width=""3""><title>' + esc(S.loc[2]) + '</title></circle>'); }
  document.getElementById('map').innerHTML = out.join('');
  var layer = (D.maps.filter(function (x) { return x.id === S.layer; })[0] || { value: S.layer }).value;
  document.getElementById('state').textContent = 'Map: ' + layer + ', zoom ' + S.zoom + ', tracks ' + (S.tracks ? n + ' points' : 'off') +
    ', stops ' + (S.stops ? 'on' : 'off') + ', marks ' + marks.length + ', geofences ' + (S.points ? 'on' : 'off') + ', focus ' + (S.focus ? 'on' : 'off') +
    (S.stages.length ? ', stages ' + S.stages.join(', ') : '') + (S.loc ? ', location ' + S.loc[2] : '') + (S.my ? ', my location shown' : '');
}
function parseLocal(s) { var m = /^(\d{4})(\d\d)(\d\d)-(\d\d)(\d\d)$/.exec(s || ''); return m ? Date.UTC(+m[1], m[2] - 1, +m[3], +m[4], +m[5]) - D.utcOffset * 60000 : null; }
function mapZoomIn() { S.zoom = Math.min(19, S.zoom + 1); render(); }
function mapZoomOut() { S.zoom = Math.max(2, S.zoom - 1); render(); }
function showStops(v) { S.stops = !!v; render(); }
function showTracks(v) { S.tracks = !!v; render(); }
function showPoints(v) { S.points = !!v; render(); }
function showPointLabels(v) { S.labels = !!v; render(); }
function showPointImages(v) { S.images = !!v; render(); }
function showStages(names) { S.stages = names || []; render(); }
function changeLayerByName(name) { S.layer = name; render(); }
function showMyLocation(lat, lng, radius) { S.my = [lat, lng, radius]; S.center = [lat, lng]; render(); }
function setFocus(v) { v = !!v; if (v !== S.focus) { S.focus = v; send({ action: 'CarFocusChangeState', State: v }); } render(); }
function switchFocusMode(v) { setFocus(v); }
function carTrackRefresh(id, sd, ed) { S.from = parseLocal(sd); S.to = S.from == null ? null : parseLocal(ed) + 59999; S.loc = null; fit(); render(); }
function showLocation(id, stageName, status, sd, ed, lat, lng) {
  S.from = parseLocal(sd); S.to = S.from == null ? null : parseLocal(ed) + 59999; S.loc = [lat, lng, stageName]; S.center = [lat, lng]; S.zoom = Math.max(S.zoom, 15);
  if (S.focus) setFocus(false); render();
}
(function () {
  var svg = document.getElementById('map'), press = null;
  function at(e) { var r = svg.getBoundingClientRect(); return [(e.clientX - r.left) * W / r.width, (e.clientY - r.top) * H / r.height]; }
  svg.addEventListener('pointerdown', function (e) {
    var p = at(e);
    press = { x: e.clientX, y: e.clientY, p: p, moved: false, timer: setTimeout(function () {
      if (press && !press.moved) { var g = ll(p[0], p[1]); send({ action: 'AgMapLongTap', Lat: g.Lat, Lng: g.Lng }); press = null; } }, 700) };
  });
  svg.addEventListener('pointermove', function (e) {
    if (!press) return;
    if (!press.moved && Math.abs(e.clientX - press.x) + Math.abs(e.clientY - press.y) > 8) { press.moved = true; clearTimeout(press.timer); if (S.focus) setFocus(false); }
    if (press.moved) { var p = at(e), a = ll(press.p[0], press.p[1]), b = ll(p[0], p[1]);
      S.center = [S.center[0] + a.Lat - b.Lat, S.center[1] + a.Lng - b.Lng]; press.p = p; render(); }
  });
  function up() { if (press) clearTimeout(press.timer); press = null; }
  svg.addEventListener('pointerup', up); svg.addEventListener('pointercancel', up);
  fit(); render();
})();
";
    }
}
