// Stands in for the vehicle-tracking server: its analysis of a vehicle's points over a period into trips,
// stops, geofence visits, refuels, drains and ignition runs, as the app's stage tables (StageResultData).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static System.FormattableString;

namespace StubServer
{
    class Span
    {
        public int S, E;       // indices into the period's points, inclusive
        public Geofence Gf;
    }

    class Stages
    {
        public const double MoveKmh = 3;
        static readonly TimeSpan MinStop = TimeSpan.FromMinutes(5);
        const double FuelJump = 5, MinFuelEvent = 10;

        readonly FleetData data;
        readonly Call call;
        readonly List<Pt> p;
        readonly bool longPeriod;

        public Stages(FleetData data, Call call, List<Pt> points, TimeSpan period)
        {
            this.data = data; this.call = call; p = points; longPeriod = period > TimeSpan.FromDays(1.01);
        }

        public class TableData
        {
            public string Name;
            public string[] Names, OptionalNames;
            public List<StageRow> Items = new List<StageRow>();
        }

        public class StageRow
        {
            public int Index, Status, definedBy;
            public string Icon, IconColor;
            public string[] Values, OptionalValues;
            public object FirstLocation, LastLocation;
        }

        // ---- analysis ----

        /// <summary>Runs of moving points, from the last standing point before to the first standing point after;
        /// trips separated by a stand shorter than 5 minutes are joined.</summary>
        public List<Span> Trips()
        {
            var trips = new List<Span>();
            for (int i = 0; i < p.Count;)
            {
                if (p[i].Speed < MoveKmh) { i++; continue; }
                int j = i;
                while (j < p.Count && p[j].Speed >= MoveKmh) j++;
                var t = new Span { S = Math.Max(i - 1, 0), E = Math.Min(j, p.Count - 1) };
                if (trips.Count > 0 && p[t.S].T - p[trips[^1].E].T < MinStop) trips[^1].E = t.E;
                else trips.Add(t);
                i = j;
            }
            return trips;
        }

        /// <summary>The stands between trips (and before the first, after the last) of 5 minutes or more.</summary>
        public List<Span> Stops()
        {
            var stops = new List<Span>();
            int from = 0;
            foreach (var t in Trips().Append(new Span { S = p.Count - 1, E = p.Count - 1 }))
            {
                if (t.S > from && p[t.S].T - p[from].T >= MinStop) stops.Add(new Span { S = from, E = t.S });
                from = t.E;
            }
            return stops;
        }

        public List<Span> Visits()
        {
            var list = new List<Span>();
            foreach (var g in data.Geofences)
                for (int i = 0; i < p.Count; i++)
                {
                    if (!Inside(g, p[i])) continue;
                    int j = i;
                    while (j + 1 < p.Count && Inside(g, p[j + 1])) j++;
                    list.Add(new Span { S = i, E = j, Gf = g });
                    i = j;
                }
            return list.OrderBy(s => s.S).ToList();
        }

        static bool Inside(Geofence g, Pt x) => FleetData.Km(x.Lat, x.Lng, g.Lat, g.Lng) * 1000 <= g.Radius;

        /// <summary>Rises (or falls) of the fuel level by 5 l or more between neighbouring points, joined, of 10 l or more in all.</summary>
        public static List<Span> FuelJumps(List<Pt> p, bool up)
        {
            var list = new List<Span>();
            bool Jump(int i) => p[i].Fuel >= 0 && p[i - 1].Fuel >= 0 && (up ? p[i].Fuel - p[i - 1].Fuel >= FuelJump : p[i - 1].Fuel - p[i].Fuel >= FuelJump);
            for (int i = 1; i < p.Count; i++)
            {
                if (!Jump(i)) continue;
                int j = i;
                while (j + 1 < p.Count && Jump(j + 1)) j++;
                if (Math.Abs(p[j].Fuel - p[i - 1].Fuel) >= MinFuelEvent) list.Add(new Span { S = i - 1, E = j });
                i = j;
            }
            return list;
        }

        public List<Span> Ignition()
        {
            var list = new List<Span>();
            for (int i = 0; i < p.Count; i++)
            {
                if (!p[i].Ign) continue;
                int j = i;
                while (j + 1 < p.Count && p[j + 1].Ign) j++;
                list.Add(new Span { S = i, E = Math.Min(j + 1, p.Count - 1) });
                i = j;
            }
            return list;
        }

        public double Distance(Span s)
        {
            double km = 0;
            for (int i = s.S + 1; i <= s.E; i++) km += FleetData.Km(p[i - 1], p[i]);
            return km;
        }

        public TimeSpan Duration(Span s) => p[s.E].T - p[s.S].T;

        // ---- formatting ----

        public static string Dur(TimeSpan d) => $"{(int)d.TotalHours}:{d.Minutes:00}";
        string Time(DateTime utc) => call.Local(utc).ToString(longPeriod ? "dd.MM HH:mm" : "HH:mm", CultureInfo.InvariantCulture);
        string Full(DateTime utc) => call.Local(utc).ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        static string N1(double v) => v.ToString("0.0", CultureInfo.InvariantCulture);
        string Fuel(Pt x) => x.Fuel >= 0 ? N1(x.Fuel) : "";
        string Geo(Pt x) => data.GeofenceAt(x)?.Name ?? "";

        public StageFuelInfo Level(string name, bool first) =>
            p.Count == 0 || p[0].Fuel < 0 ? null : new StageFuelInfo { Name = name, Level = N1((first ? p[0] : p[^1]).Fuel) + " l" };

        public string FuelSummary(bool up)
        {
            var j = FuelJumps(p, up);
            var vol = j.Sum(s => Math.Abs(p[s.E].Fuel - p[s.S].Fuel));
            return Invariant($"{(up ? "Refuelled" : "Drained")}: {vol:0.0} l ({j.Count})");
        }

        public class StageFuelInfo { public string Name, Level; }

        static object Loc(Pt x, double km) => new { ID = 0, Distance = Math.Round(km, 2), Lat = x.Lat, Lng = x.Lng, DT = x.T };

        StageRow Row(int index, int status, string icon, int definedBy, string color, string[] values, string[] optional, Span s, double km) => new StageRow {
            Index = index, Status = status, Icon = icon, IconColor = color, definedBy = definedBy, Values = values, OptionalValues = optional,
            FirstLocation = s == null ? null : Loc(p[s.S], 0), LastLocation = s == null ? null : Loc(p[s.E], km)
        };

        // ---- tables ----

        /// <summary>The table of one stage kind (trips, stops, geofences, refuels, drains, ignition); an unknown
        /// kind gives an empty table.</summary>
        public TableData Table(string kind, string name, string icon = null)
        {
            var t = new TableData { Name = name };
            var rows = new List<StageRow>();
            switch (kind)
            {
                case "trips":
                {
                    icon ??= "StatusIcons/Trips.png";
                    t.Names = new[] { "Start", "End", "Duration", "Distance, km", "Max speed, km/h" };
                    t.OptionalNames = new[] { "Start\nTime", "Start\nAddress", "End\nTime", "End\nAddress", "Movement\nAverage speed, km/h", "Movement\nFuel used, l" };
                    var list = Trips();
                    double total = 0, max = 0, fuel = 0; var dur = TimeSpan.Zero;
                    foreach (var s in list)
                    {
                        double km = Distance(s), vmax = p.Skip(s.S).Take(s.E - s.S + 1).Max(x => x.Speed), h = Duration(s).TotalHours;
                        double used = p[s.S].Fuel >= 0 ? Math.Max(0, p[s.S].Fuel - p[s.E].Fuel) : 0;
                        total += km; max = Math.Max(max, vmax); dur += Duration(s); fuel += used;
                        rows.Add(Row(rows.Count, 1, icon, 0, null,
                            new[] { Time(p[s.S].T), Time(p[s.E].T), Dur(Duration(s)), N1(km), vmax.ToString("0", CultureInfo.InvariantCulture) },
                            new[] { Full(p[s.S].T), data.AddressText(p[s.S]), Full(p[s.E].T), data.AddressText(p[s.E]), N1(h > 0 ? km / h : 0), p[s.S].Fuel >= 0 ? N1(used) : "" }, s, km));
                    }
                    if (rows.Count > 0)
                        rows.Add(Row(-1, 1, icon, 0, null, new[] { $"{list.Count} trips", "", Dur(dur), N1(total), max.ToString("0", CultureInfo.InvariantCulture) },
                            new[] { "", "", "", "", N1(dur.TotalHours > 0 ? total / dur.TotalHours : 0), p[0].Fuel >= 0 ? N1(fuel) : "" }, null, total));
                    break;
                }
                case "stops":
                {
                    icon ??= "StatusIcons/Park 1.png";
                    t.Names = new[] { "Start", "End", "Duration", "Address" };
                    t.OptionalNames = new[] { "Stop\nStart", "Stop\nEnd", "Stop\nEngine running, min", "Stop\nFuel, l", "Place\nAddress", "Place\nGeofence" };
                    var list = Stops();
                    var dur = TimeSpan.Zero;
                    foreach (var s in list)
                    {
                        double idle = 0;
                        for (int i = s.S + 1; i <= s.E; i++) if (p[i - 1].Ign) idle += (p[i].T - p[i - 1].T).TotalMinutes;
                        dur += Duration(s);
                        rows.Add(Row(rows.Count, 2, icon, 0, null,
                            new[] { Time(p[s.S].T), Time(p[s.E].T), Dur(Duration(s)), data.AddressText(p[s.S]) },
                            new[] { Full(p[s.S].T), Full(p[s.E].T), idle.ToString("0", CultureInfo.InvariantCulture),
                                p[s.S].Fuel >= 0 ? $"{N1(p[s.S].Fuel)} → {N1(p[s.E].Fuel)}" : "", data.AddressText(p[s.S]), Geo(p[s.S]) }, s, 0));
                    }
                    if (rows.Count > 0)
                        rows.Add(Row(-1, 2, icon, 0, null, new[] { $"{list.Count} stops", "", Dur(dur), "" }, new[] { "", "", "", "", "", "" }, null, 0));
                    break;
                }
                case "geofences":
                {
                    t.Names = new[] { "Geofence", "Enter", "Exit", "Duration" };
                    t.OptionalNames = new[] { "Visit\nEnter", "Visit\nExit", "Visit\nDistance inside, km", "Geofence\nRadius, m" };
                    var list = Visits();
                    var dur = TimeSpan.Zero;
                    foreach (var s in list)
                    {
                        dur += Duration(s);
                        rows.Add(Row(rows.Count, 3, s.Gf.Icon, 3, s.Gf.Color,
                            new[] { s.Gf.Name, Time(p[s.S].T), Time(p[s.E].T), Dur(Duration(s)) },
                            new[] { Full(p[s.S].T), Full(p[s.E].T), N1(Distance(s)), s.Gf.Radius.ToString("0", CultureInfo.InvariantCulture) }, s, Distance(s)));
                    }
                    if (rows.Count > 0)
                        rows.Add(Row(-1, 3, icon ?? "StatusIcons/Geo zone 2.png", 0, null, new[] { $"{list.Count} visits", "", "", Dur(dur) }, new[] { "", "", "", "" }, null, 0));
                    break;
                }
                case "refuels":
                case "drains":
                {
                    bool up = kind == "refuels";
                    icon ??= up ? "StatusIcons/Fuel up 1.png" : "StatusIcons/Fuel down.png";
                    t.Names = new[] { "Time", "Before, l", "After, l", "Volume, l" };
                    t.OptionalNames = new[] { "Fuel\nStart", "Fuel\nEnd", "Place\nAddress", "Place\nGeofence" };
                    var list = FuelJumps(p, up);
                    double total = 0;
                    foreach (var s in list)
                    {
                        double vol = Math.Abs(p[s.E].Fuel - p[s.S].Fuel);
                        total += vol;
                        rows.Add(Row(rows.Count, up ? 4 : 5, icon, 0, null,
                            new[] { Time(p[s.E].T), N1(p[s.S].Fuel), N1(p[s.E].Fuel), N1(vol) },
                            new[] { Full(p[s.S].T), Full(p[s.E].T), data.AddressText(p[s.E]), Geo(p[s.E]) }, s, 0));
                    }
                    if (rows.Count > 0)
                        rows.Add(Row(-1, up ? 4 : 5, icon, 0, null, new[] { $"{list.Count} {(up ? "refuels" : "drains")}", "", "", N1(total) }, new[] { "", "", "", "" }, null, 0));
                    break;
                }
                case "ignition":
                {
                    icon ??= "StatusIcons/Ignition.png";
                    t.Names = new[] { "On", "Off", "Duration", "Distance, km" };
                    t.OptionalNames = new[] { "Engine\nOn", "Engine\nOff", "Engine\nIdle, min", "Engine\nFuel used, l" };
                    var list = Ignition();
                    var dur = TimeSpan.Zero; double total = 0;
                    foreach (var s in list)
                    {
                        double km = Distance(s), idle = 0;
                        for (int i = s.S + 1; i <= s.E; i++) if (p[i - 1].Speed < MoveKmh) idle += (p[i].T - p[i - 1].T).TotalMinutes;
                        dur += Duration(s); total += km;
                        rows.Add(Row(rows.Count, 6, icon, 0, null,
                            new[] { Time(p[s.S].T), Time(p[s.E].T), Dur(Duration(s)), N1(km) },
                            new[] { Full(p[s.S].T), Full(p[s.E].T), idle.ToString("0", CultureInfo.InvariantCulture), p[s.S].Fuel >= 0 ? N1(Math.Max(0, p[s.S].Fuel - p[s.E].Fuel)) : "" }, s, km));
                    }
                    if (rows.Count > 0)
                        rows.Add(Row(-1, 6, icon, 0, null, new[] { $"{list.Count} runs", "", Dur(dur), N1(total) }, new[] { "", "", "", "" }, null, total));
                    break;
                }
                default:
                    t.Names = new[] { "Stage" };
                    t.OptionalNames = new string[0];
                    break;
            }
            t.Items = rows;
            return t;
        }
    }
}
