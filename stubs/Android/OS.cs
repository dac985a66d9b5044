// Stands in for Android.OS: Bundle, Handler, Build, Environment (external storage = Headless.ExternalStorageDir)
// and Looper (the main looper is the headless UI thread).
using System.Collections.Generic;
using System.Linq;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { PutAll(other); }

        public int Size() => _map.Count;
        public bool IsEmpty => _map.Count == 0;
        public ICollection<string> KeySet() => _map.Keys.ToList();
        public bool ContainsKey(string key) => _map.ContainsKey(key);
        public void Remove(string key) => _map.Remove(key);
        public void PutAll(Bundle other) { if (other != null) foreach (var kv in other._map) _map[kv.Key] = kv.Value; }

        public void PutString(string key, string value) => _map[key] = value;
        public void PutStringArray(string key, string[] value) => _map[key] = value;
        public void PutLong(string key, long value) => _map[key] = value;
        public void PutInt(string key, int value) => _map[key] = value;
        public void PutBoolean(string key, bool value) => _map[key] = value;
        public void PutParcelable(string key, Java.Lang.Object value) => _map[key] = value;

        /// <summary>
        /// Android gives null for a value of another type; here any value but a non-string Java
        /// object comes back as text, so an int 5 gives "5".
        /// </summary>
        public string GetString(string key) => _map.TryGetValue(key, out var v) && v != null && !(v is Java.Lang.Object && !(v is Java.Lang.String)) ? v.ToString() : null;
        public string[] GetStringArray(string key) => _map.TryGetValue(key, out var v) ? v as string[] : null;
        /// <summary>
        /// Parses the value's text, so a stored string "42" gives 42, where Android gives 0 for the
        /// wrong type.
        /// </summary>
        public long GetLong(string key) => _map.TryGetValue(key, out var v) && v != null && long.TryParse(v.ToString(), out var l) ? l : 0L;
        public int GetInt(string key) => _map.TryGetValue(key, out var v) && v != null && int.TryParse(v.ToString(), out var i) ? i : 0;
        public bool GetBoolean(string key) => _map.TryGetValue(key, out var v) && v is bool b && b;
        public Java.Lang.Object GetParcelable(string key) => _map.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;

        public Java.Lang.Object Get(string key)
        {
            if (!_map.TryGetValue(key, out var v) || v == null) return null;
            return v as Java.Lang.Object ?? new Java.Lang.String(Show(v));
        }

        internal object GetRaw(string key) => _map.TryGetValue(key, out var v) ? v : null;

        internal static string Show(object value) => value is string[] a ? "[" + string.Join(", ", a) + "]" : value?.ToString();

        public override string ToString() => "Bundle[{" + string.Join(", ", _map.Select(kv => kv.Key + "=" + Show(kv.Value))) + "}]";
    }

    public partial class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;
        public Handler() : this(Looper.MyLooper()) { }
        public Handler(Looper looper) { _looper = looper; }
        /// <summary>
        /// The looper is ignored: every post goes to the headless UI thread.
        /// </summary>
        public bool Post(System.Action action) { Headless.Post(action); return true; }
        public bool PostDelayed(System.Action action, long delayMillis)
        {
            System.Threading.Tasks.Task.Delay((int)delayMillis).ContinueWith(_ => Headless.Post(action));
            return true;
        }
    }

    public sealed partial class Looper : Java.Lang.Object
    {
        private Looper() { }
        /// <summary>The looper of the headless UI thread.</summary>
        public static Looper MainLooper { get; } = new Looper();
        /// <summary>MainLooper on the UI thread, null on any other thread.</summary>
        public static Looper MyLooper() => Headless.IsUiThread ? MainLooper : null;
        public Java.Lang.Object Thread => null;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30,
        S = 31, SV2 = 32, Tiramisu = 33,
    }

    public static partial class Build
    {
        public static string Model => Headless.Model;
        public static string Manufacturer => "Headless";
        public static partial class VERSION
        {
            /// <summary>The API level that matches Headless.OsVersion (13 -> 33).</summary>
            public static BuildVersionCodes SdkInt => Headless.SdkInt;
            public static string Release => Headless.OsVersion;
        }
    }

    public static partial class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Headless.ExternalStorageDir);
        public const string MediaMounted = "mounted";
        /// <summary>
        /// Always mounted, unlike Android, where this reports the storage's current state.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;
    }
}
