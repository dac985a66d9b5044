// Stands in for Android.Content (Context, Intent, IntentFilter, BroadcastReceiver, PackageManager), Android.Content.Res
// (AssetManager reading <AppDir>/Assets, Resources, Configuration), Android.Net.Uri, Android.Util (Log, DisplayMetrics)
// and the otherwise empty namespaces Android.Graphics and Android.Net.Http.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string TelephonyService = "phone";

        public virtual string PackageName => Headless.PackageName;
        public virtual PackageManager PackageManager { get; } = new PackageManager();
        public virtual AssetManager Assets { get; } = new AssetManager();
        public virtual Resources Resources { get; } = new Resources();
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Java.IO.File FilesDir => new Java.IO.File(Headless.DataDir);
        public virtual Java.IO.File DataDir => new Java.IO.File(Headless.AppDataRoot);

        public virtual Java.Lang.Object GetSystemService(string name) => Headless.GetSystemService(name);

        /// <summary>The app's own activity is left alone; anything else leaves the app and is recorded.</summary>
        public virtual void StartActivity(Intent intent) => Headless.StartActivity(this, intent, null);

        /// <summary>
        /// Always returns null and ignores broadcastPermission and scheduler; Android instead
        /// returns the current sticky broadcast that matches the filter, if there is one, and
        /// delivers only broadcasts sent with that permission.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, string broadcastPermission, Handler scheduler)
        {
            Headless.RegisterReceiver(this, receiver, filter);
            return null;
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => RegisterReceiver(receiver, filter, null, null);

        /// <summary>Throws for a receiver that is not registered, as Android does.</summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Headless.UnregisterReceiver(receiver);
    }

    [System.Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTask = 0x8000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        private Bundle _extras;
        private readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, System.Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }
        /// <summary>The activity class named by Intent(Context, Type).</summary>
        public System.Type Component { get; set; }
        public IList<string> Categories => _categories;
        public Bundle Extras => _extras;

        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

        public Intent PutExtra(string name, string value) { (_extras ??= new Bundle()).PutString(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { (_extras ??= new Bundle()).PutStringArray(name, value); return this; }
        public Intent PutExtras(Bundle extras) { (_extras ??= new Bundle()).PutAll(extras); return this; }
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);

        public override string ToString()
        {
            var parts = new List<string> { Action ?? Component?.FullName ?? "(no action)" };
            if (Data != null) parts.Add(Data.ToString());
            if (Package != null) parts.Add("package=" + Package);
            if (_extras != null)
                foreach (var key in _extras.KeySet())
                    parts.Add(key + "=" + Bundle.Show(_extras.GetRaw(key)));
            return string.Join(" ", parts);
        }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();
        public IntentFilter(string action) { _actions.Add(action); }
        public void AddAction(string action) => _actions.Add(action);
        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    [System.Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10,
    }

    [System.Flags]
    public enum ConfigChanges
    {
        Locale = 0x4, Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenLayout = 0x100,
        UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000, LayoutDirection = 0x2000,
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        public partial class NameNotFoundException : System.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>Only the app itself is known: its package name and versionName come from AndroidManifest.xml.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Headless.Manifest;
            if (packageName != manifest.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = manifest.Package, VersionName = manifest.VersionName, LongVersionCode = manifest.VersionCode };
        }

        /// <summary>Null unless the package is the app itself or listed in Headless.InstalledPackages.</summary>
        public virtual Intent GetLaunchIntentForPackage(string packageName)
        {
            // The returned intent holds only the action, category and package. Android's also
            // names the launcher activity as its component and carries the NewTask flag.
            if (packageName == Headless.Manifest.Package)
                return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName);
            if (!Headless.InstalledPackages.Contains(packageName)) return null;
            return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName);
        }
    }
}

namespace Android.Content.Res
{
    public partial class AssetManager : Java.Lang.Object
    {
        /// <summary>Opens &lt;AppDir&gt;/Assets/&lt;fileName&gt;; throws Java.IO.FileNotFoundException for a missing asset.</summary>
        public System.IO.Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(Headless.AppDir, "Assets", fileName.Replace('\\', '/'));
            if (!System.IO.File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return System.IO.File.OpenRead(path);
        }

        public string[] List(string path)
        {
            var dir = System.IO.Path.Combine(Headless.AppDir, "Assets", path);
            if (!System.IO.Directory.Exists(dir)) return new string[0];
            return System.IO.Directory.EnumerateFileSystemEntries(dir).Select(System.IO.Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
        }
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public partial class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; }
    }

    public partial class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration => new Configuration { Orientation = Headless.IsLandscape ? Orientation.Landscape : Orientation.Portrait };
    }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 1, so dp and pixels coincide here; on Android this is the device's scale
        /// factor, such as 2 or 3 on many phones.
        /// </summary>
        public float Density => 1f;
        public int WidthPixels => (int)Xamarin.Forms.Device.Info.PixelScreenSize.Width;
        public int HeightPixels => (int)Xamarin.Forms.Device.Info.PixelScreenSize.Height;
    }

    /// <summary>Logcat: written to the debug output, not to the phone's screen.</summary>
    public static partial class Log
    {
        /// <summary>
        /// Each overload returns 0, whereas Android's Log methods return the number of bytes
        /// written.
        /// </summary>
        public static int Debug(string tag, string msg) { System.Diagnostics.Debug.WriteLine($"D/{tag}: {msg}"); return 0; }
        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
        public static int Info(string tag, string msg) { System.Diagnostics.Debug.WriteLine($"I/{tag}: {msg}"); return 0; }
        public static int Error(string tag, string msg) { System.Diagnostics.Debug.WriteLine($"E/{tag}: {msg}"); return 0; }
    }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private Uri(string text) { _text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        /// <summary>
        /// The path goes in as it stands. Android percent-encodes it in the string form, so a space
        /// becomes %20 there but stays a space here.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Scheme { get { var i = _text.IndexOf(':'); return i > 0 ? _text.Substring(0, i) : null; } }
        public override string ToString() => _text;
    }
}

namespace Android.Net.Http
{
    public partial class SslError : Java.Lang.Object { }
}

namespace Android.Graphics
{
    public partial class Bitmap : Java.Lang.Object { }
}
