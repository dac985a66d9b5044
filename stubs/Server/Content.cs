// Stands in for the vehicle-tracking server: its icon packs (Content/icons-cars.zip, icons-statuses.zip),
// built at start from small blank PNGs made here, one per icon the data refers to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace StubServer
{
    static class Content
    {
        /// <summary>The packs' Last-Modified: the data file's ContentModified, so it stays the same across restarts.</summary>
        public static DateTime Modified(FleetData d) =>
            DateTime.TryParse(d.ContentModified, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var t)
                ? t : new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static Dictionary<string, byte[]> Build(FleetData d)
        {
            var stamp = Modified(d);
            var vehicles = d.Orgs.SelectMany(FleetData.VehiclesOf).ToList();
            // car pack: "<Icon>.png", keyed by the app by file name
            var cars = vehicles.GroupBy(v => v.Icon).Where(g => !string.IsNullOrEmpty(g.Key))
                .Select(g => (g.Key + ".png", Png(g.First().Color)));
            // status pack: StatusIcons/..., GeoFenceIcons/..., DriverIcons/... as the replies name them
            var names = new List<string> { "StatusIcons/Trips.png", "StatusIcons/Park 1.png", "StatusIcons/Geo zone 2.png",
                "StatusIcons/Fuel up 1.png", "StatusIcons/Fuel down.png", "StatusIcons/Ignition.png", "DriverIcons/driver.png" };
            names.AddRange(d.Geofences.Select(g => g.Icon));
            names.AddRange(vehicles.SelectMany(v => All(v.Stages)).Select(s => s.Img));
            var statuses = names.Where(n => !string.IsNullOrEmpty(n)).Distinct().Select(n => (n, Png(ColorOf(n))));
            var packs = new Dictionary<string, byte[]> { ["icons-cars.zip"] = Zip(cars, stamp), ["icons-statuses.zip"] = Zip(statuses, stamp) };
            // a server without some pack (the data's Packs list) answers 404 for it
            return d.Packs == null ? packs : packs.Where(p => d.Packs.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
        }

        static IEnumerable<StageDef> All(List<StageDef> s) => s == null ? Enumerable.Empty<StageDef>() : s.SelectMany(x => new[] { x }.Concat(All(x.Items)));

        static string ColorOf(string name)
        {
            uint h = 2166136261;
            foreach (char ch in name) h = (h ^ ch) * 16777619;
            return "#FF" + (h & 0x7F7F7F | 0x404040).ToString("X6");
        }

        static byte[] Zip(IEnumerable<(string name, byte[] bytes)> entries, DateTime stamp)
        {
            using var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var (name, bytes) in entries.OrderBy(e => e.name, StringComparer.Ordinal))
                {
                    var e = zip.CreateEntry(name, CompressionLevel.Optimal);
                    e.LastWriteTime = stamp;
                    using var s = e.Open();
                    s.Write(bytes, 0, bytes.Length);
                }
            return ms.ToArray();
        }

        /// <summary>A 16x16 PNG filled with one colour ("#AARRGGBB" or "#RRGGBB").</summary>
        static byte[] Png(string color)
        {
            uint argb = uint.TryParse((color ?? "").TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var c) ? c : 0xFF808080;
            if ((color ?? "").TrimStart('#').Length == 6) argb |= 0xFF000000;
            const int size = 16;
            var raw = new byte[size * (size * 4 + 1)];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    int o = y * (size * 4 + 1) + 1 + x * 4;
                    raw[o] = (byte)(argb >> 16); raw[o + 1] = (byte)(argb >> 8); raw[o + 2] = (byte)argb; raw[o + 3] = (byte)(argb >> 24);
                }
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            ihdr[3] = size; ihdr[7] = size; ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            using (var z = new MemoryStream())
            {
                using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
                Chunk(png, "IDAT", z.ToArray());
            }
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = Encoding.ASCII.GetBytes(type);
            s.Write(BigEndian((uint)body.Length));
            s.Write(head);
            s.Write(body);
            s.Write(BigEndian(Crc(head.Concat(body))));
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static uint Crc(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
