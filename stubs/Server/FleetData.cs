// Stands in for the vehicle-tracking server: its database (accounts, organisations, groups, vehicles,
// geofences, track points), read from data.json at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using static System.FormattableString;

namespace StubServer
{
    /// <summary>One track point; T is UTC.</summary>
    public class Pt
    {
        public DateTime T;
        public double Lat, Lng, Speed, Fuel;
        public bool Ign;
    }

    class StageDef
    {
        public string Name, Img, Kind;
        public bool IsTank;
        public List<StageDef> Items = new List<StageDef>();
    }

    class Vehicle
    {
        public long ID;
        public string Name, VRN, Icon, Color, Driver;
        public int Serial, r, SilentMinutes;
        public bool Reporting = true;
        /// <summary>The tracker reports without a GPS fix: the vehicle's position is unknown.</summary>
        public bool NoGps;
        public List<StageDef> Stages;
        public List<JsonElement[]> Track;
        [JsonIgnore] public List<Pt> Points = new List<Pt>();
        [JsonIgnore] public Org Org;
        [JsonIgnore] public Group Parent;
    }

    class Group
    {
        public long ID;
        public string Name;
        public List<Group> Groups = new List<Group>();
        public List<Vehicle> Vehicles = new List<Vehicle>();
    }

    class Org : Group { }

    class Place { public string Name; public double Lat, Lng; }

    class Geofence
    {
        public int ID;
        public string Name, Icon, Color;
        public double Lat, Lng, Radius;
    }

    class AccountData
    {
        public string Login, Password, UserName;
        public int UserID, Type2FA, DefaultOrg;
        public List<int> Orgs = new List<int>(), Owns = new List<int>();
    }

    class MapItem { public string id, value; }

    class FleetData
    {
        public string Version, ContentModified;
        /// <summary>The icon packs published under Content/ ("icons-cars.zip", "icons-statuses.zip"); null: both.</summary>
        public List<string> Packs;
        public JsonElement Partner, ReportFormats, ReportTemplates;
        public List<MapItem> Maps = new List<MapItem>();
        public List<AccountData> Accounts = new List<AccountData>();
        public List<Place> Places = new List<Place>();
        public List<Geofence> Geofences = new List<Geofence>();
        public List<Org> Orgs = new List<Org>();

        internal static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions {
            PropertyNameCaseInsensitive = true, IncludeFields = true,
            ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true
        };

        /// <summary>Reads the data file (default: data.json beside the assembly, else the embedded copy) and
        /// lays the track rows onto the calendar: day offsets count from the local date of <paramref name="start"/>.</summary>
        public static FleetData Load(string path, string version, DateTime start)
        {
            path ??= Path.Combine(AppContext.BaseDirectory, "data.json");
            string json;
            if (File.Exists(path))
                json = File.ReadAllText(path);
            else
            {
                using var s = typeof(FleetData).Assembly.GetManifestResourceStream("StubServer.data.json");
                json = new StreamReader(s).ReadToEnd();
            }
            var d = JsonSerializer.Deserialize<FleetData>(json, ReadOptions);
            if (!string.IsNullOrEmpty(version)) d.Version = version;
            if (string.IsNullOrEmpty(d.Version)) d.Version = "2021.1.1.0";
            var startUtc = start.ToUniversalTime();
            foreach (var org in d.Orgs)
                foreach (var (v, parent) in AllVehicles(org, org))
                {
                    v.Org = org;
                    v.Parent = parent;
                    v.Points = BuildPoints(v, start.Date, startUtc);
                }
            return d;
        }

        static DateTime LocalToUtc(DateTime local) => DateTime.SpecifyKind(local - TimeZoneInfo.Local.GetUtcOffset(local), DateTimeKind.Utc);

        /// <summary>Track rows, plus points between them every 2 min while moving and every 15 min while parked,
        /// plus a parked heartbeat after the last row (for a week) while the vehicle is reporting.</summary>
        static List<Pt> BuildPoints(Vehicle v, DateTime startDay, DateTime startUtc)
        {
            var rows = (v.Track ?? new List<JsonElement[]>()).Select(r => new Pt {
                T = LocalToUtc(startDay.AddDays(r[0].GetInt32()) + TimeSpan.Parse(r[1].GetString())),
                Lat = r[2].GetDouble(), Lng = r[3].GetDouble(), Speed = r[4].GetDouble(),
                Fuel = r[5].GetDouble(), Ign = r[6].GetInt32() != 0
            }).OrderBy(p => p.T).ToList();
            var pts = new List<Pt>();
            for (int i = 0; i < rows.Count; i++)
            {
                pts.Add(rows[i]);
                if (i + 1 < rows.Count) Fill(rows[i], rows[i + 1], pts);
            }
            if (v.Reporting && rows.Count > 0)
            {
                var last = rows[rows.Count - 1];
                Fill(last, new Pt { T = startUtc.AddDays(7), Lat = last.Lat, Lng = last.Lng, Fuel = last.Fuel, Ign = last.Ign }, pts);
            }
            if (v.SilentMinutes > 0)
                pts.RemoveAll(p => p.T > startUtc.AddMinutes(-v.SilentMinutes));
            return pts;
        }

        static void Fill(Pt a, Pt b, List<Pt> pts)
        {
            double km = Km(a.Lat, a.Lng, b.Lat, b.Lng), hours = (b.T - a.T).TotalHours;
            bool moving = a.Speed > 0 || b.Speed > 0 || km > 0.05;
            double avg = hours > 0 ? km / hours : 0;
            var step = TimeSpan.FromMinutes(moving ? 2 : 15);
            for (var t = a.T + step; t < b.T - TimeSpan.FromSeconds(30); t += step)
            {
                double f = (t - a.T).TotalSeconds / (b.T - a.T).TotalSeconds;
                pts.Add(new Pt {
                    T = t, Lat = Math.Round(a.Lat + (b.Lat - a.Lat) * f, 6), Lng = Math.Round(a.Lng + (b.Lng - a.Lng) * f, 6),
                    Speed = moving ? Math.Round(Math.Max(a.Speed + (b.Speed - a.Speed) * f, avg), 1) : 0,
                    Fuel = a.Fuel < 0 ? -1 : Math.Round(a.Fuel + (b.Fuel - a.Fuel) * f, 1), Ign = a.Ign
                });
            }
        }

        public static double Km(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 12742 * Math.Asin(Math.Sqrt(h));
        }

        public static double Km(Pt a, Pt b) => Km(a.Lat, a.Lng, b.Lat, b.Lng);

        // ---- tree ----

        public static IEnumerable<(Vehicle, Group)> AllVehicles(Group g, Group self)
        {
            foreach (var v in g.Vehicles) yield return (v, g);
            foreach (var c in g.Groups)
                foreach (var x in AllVehicles(c, c)) yield return x;
        }

        public static IEnumerable<Vehicle> VehiclesOf(Group g) => AllVehicles(g, g).Select(x => x.Item1);

        public static IEnumerable<(Group group, long parent)> GroupsOf(Group g)
        {
            foreach (var c in g.Groups)
            {
                yield return (c, g is Org ? 0 : g.ID);
                foreach (var x in GroupsOf(c)) yield return x;
            }
        }

        public static Group FindGroup(Group g, long id) =>
            g.Groups.FirstOrDefault(c => c.ID == id) ?? g.Groups.Select(c => FindGroup(c, id)).FirstOrDefault(x => x != null);

        // ---- points ----

        /// <summary>The latest point at or before now, or null.</summary>
        public static Pt Last(Vehicle v, DateTime now)
        {
            int i = IndexAfter(v.Points, now) - 1;
            return i >= 0 ? v.Points[i] : null;
        }

        /// <summary>Points with from &lt;= T &lt; to and T &lt;= now.</summary>
        public static List<Pt> Range(Vehicle v, DateTime from, DateTime to, DateTime now)
        {
            if (to > now) to = now.AddTicks(1);
            int a = IndexAfter(v.Points, from.AddTicks(-1)), b = IndexAfter(v.Points, to.AddTicks(-1));
            return b > a ? v.Points.GetRange(a, b - a) : new List<Pt>();
        }

        /// <summary>Index of the first point later than t.</summary>
        static int IndexAfter(List<Pt> pts, DateTime t)
        {
            int lo = 0, hi = pts.Count;
            while (lo < hi)
            {
                int m = (lo + hi) / 2;
                if (pts[m].T <= t) lo = m + 1; else hi = m;
            }
            return lo;
        }

        public (string name, int meters) Address(Pt p)
        {
            if (p == null || Places.Count == 0) return (null, 0);
            var best = Places.OrderBy(x => Km(p.Lat, p.Lng, x.Lat, x.Lng)).First();
            return (best.Name, (int)Math.Round(Km(p.Lat, p.Lng, best.Lat, best.Lng) * 1000));
        }

        public string AddressText(Pt p)
        {
            var (name, m) = Address(p);
            if (name == null) return string.Empty;
            return m < 100 ? name : m < 1000 ? $"{name} ({m} m)" : Invariant($"{name} ({m / 1000.0:0.0} km)");
        }

        public Geofence GeofenceAt(Pt p) => p == null ? null : Geofences.FirstOrDefault(g => Km(p.Lat, p.Lng, g.Lat, g.Lng) * 1000 <= g.Radius);
    }
}
