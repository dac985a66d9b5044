// Stands in for the phone itself around the app: the UI thread (Android's main looper), the launcher starting the
// app's activity from AndroidManifest.xml, the system events (back key, SMS, push), what the phone shows outside the
// app (started intents, toasts, ringtones, notifications), the hosts file (MapHost) and the phone's settings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using AApp = global::Android.App;
using AContent = global::Android.Content;
using AOS = global::Android.OS;
using AViews = global::Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Headless
    {
        // ---------- settings, before Launch ----------
        public static bool IsTablet;
        public static string AppDir = AppContext.BaseDirectory;
        private static string _dataDir, _externalStorageDir, _deviceId;
        /// <summary>The user's own application data folder, read before Launch points HOME at the app's files folder.</summary>
        private static readonly string UserDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// The app's files folder (Context.FilesDir); default &lt;local application data&gt;/&lt;package&gt;/files, a folder the
        /// user running the phone owns, onto which the phone's /data/data/&lt;package&gt; is mapped.
        /// </summary>
        public static string DataDir
        {
            get => _dataDir ?? Path.Combine(UserDataRoot, PackageName ?? "app", "files");
            set => _dataDir = value;
        }
        /// <summary>Android.OS.Environment.ExternalStorageDirectory (/sdcard); default &lt;DataDir&gt;/../sdcard.</summary>
        public static string ExternalStorageDir
        {
            get => _externalStorageDir ?? Path.GetFullPath(Path.Combine(DataDir, "..", "sdcard"));
            set => _externalStorageDir = value;
        }
        /// <summary>The app's own data folder (the phone's /data/data/&lt;package&gt;): the parent of DataDir.</summary>
        public static string AppDataRoot => Path.GetDirectoryName(Path.GetFullPath(DataDir).TrimEnd('/'));

        public static double Latitude = 55.7558, Longitude = 37.6173, Accuracy = 10;
        public static bool GpsEnabled = true;
        /// <summary>Android id; default computed from the machine name and the package.</summary>
        public static string DeviceId
        {
            get => _deviceId ?? Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + PackageName))).Substring(0, 16).ToLowerInvariant();
            set => _deviceId = value;
        }
        public static string Model = "Headless Phone";
        public static string OsVersion = "13";
        public static string NetworkOperatorName = "Android", SimOperatorName = "Android", NetworkCountryIso = "us";
        /// <summary>Packages other than the app that are installed (PackageManager.GetLaunchIntentForPackage finds them).</summary>
        public static ISet<string> InstalledPackages { get; } = new HashSet<string>();
        /// <summary>Whether an e-mail app is installed (Plugin.Messaging's CanSendEmail).</summary>
        public static bool HasEmailApp = true;

        internal static AOS.BuildVersionCodes SdkInt
        {
            get
            {
                var levels = new Dictionary<string, int> { ["14"] = 34, ["13"] = 33, ["12"] = 31, ["11"] = 30, ["10"] = 29, ["9"] = 28, ["8.1"] = 27, ["8"] = 26, ["8.0"] = 26, ["7.1"] = 25, ["7"] = 24, ["7.0"] = 24 };
                return (AOS.BuildVersionCodes)(OsVersion != null && levels.TryGetValue(OsVersion, out var l) ? l : 33);
            }
        }

        // ---------- hosts file ----------
        private static readonly HostMapProxy _hostMap = new HostMapProxy();

        /// <summary>Sends every HTTP(S) request for host to target ("127.0.0.1:5000") instead, process-wide (HttpClient.DefaultProxy).</summary>
        public static void MapHost(string host, string target)
        {
            _hostMap.Map[host.ToLowerInvariant()] = target;
            System.Net.Http.HttpClient.DefaultProxy = _hostMap;
        }

        /// <summary>
        /// HttpClient.DefaultProxy: requests for a mapped host go to a local forwarder that connects to the target and
        /// relays the bytes unchanged (absolute-form requests, and CONNECT tunnels as WebSockets use); others go direct.
        /// </summary>
        private sealed partial class HostMapProxy : IWebProxy
        {
            public readonly ConcurrentDictionary<string, string> Map = new ConcurrentDictionary<string, string>();
            private Uri _forwarder;
            public ICredentials Credentials { get; set; }
            public bool IsBypassed(Uri host) => !Map.ContainsKey(host.Host.ToLowerInvariant());
            public Uri GetProxy(Uri destination) => IsBypassed(destination) ? destination : Forwarder();

            private Uri Forwarder()
            {
                lock (this)
                {
                    if (_forwarder != null) return _forwarder;
                    var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    _forwarder = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        while (true)
                        {
                            var client = await listener.AcceptTcpClientAsync();
                            _ = System.Threading.Tasks.Task.Run(() => Relay(client));
                        }
                    });
                    return _forwarder;
                }
            }

            private async System.Threading.Tasks.Task Relay(System.Net.Sockets.TcpClient client)
            {
                using (client)
                {
                    var input = client.GetStream();
                    var head = new List<byte>();
                    var one = new byte[1];
                    while (!(head.Count >= 4 && head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n') && await input.ReadAsync(one) == 1) head.Add(one[0]);
                    var text = System.Text.Encoding.ASCII.GetString(head.ToArray());
                    var parts = text.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 2) return;
                    var connect = parts[0] == "CONNECT";
                    var host = connect ? parts[1].Split(':')[0] : new Uri(parts[1]).Host;
                    if (!Map.TryGetValue(host.ToLowerInvariant(), out var target)) return;
                    var hostPort = target.Split(':');
                    using var server = new System.Net.Sockets.TcpClient();
                    await server.ConnectAsync(hostPort[0], hostPort.Length > 1 ? int.Parse(hostPort[1]) : 80);
                    var output = server.GetStream();
                    if (connect) await input.WriteAsync("HTTP/1.1 200 Connection established\r\n\r\n"u8.ToArray());
                    else await output.WriteAsync(head.ToArray());
                    await System.Threading.Tasks.Task.WhenAny(input.CopyToAsync(output), output.CopyToAsync(input));
                }
            }
        }

        // ---------- UI thread ----------
        private static UiLoop _loop;
        private static readonly object _lock = new object();
        internal static UiLoop Loop { get { lock (_lock) return _loop ??= new UiLoop(); } }

        public static bool IsUiThread => Thread.CurrentThread == Loop.Thread;

        /// <summary>Queues action on the UI thread (Android's Handler.post).</summary>
        public static void Post(Action action) => Loop.Post(_ => action(), null);

        /// <summary>Runs action on the UI thread, waits for it and rethrows what it threw.</summary>
        public static void Run(Action action) => Run<object>(() => { action(); return null; });

        public static T Run<T>(Func<T> func)
        {
            if (IsUiThread) return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Loop.Post(_ =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        /// <summary>Polls condition on the UI thread until it holds (true) or timeout passes (false).</summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            if (IsUiThread) throw new InvalidOperationException("WaitFor would block the UI thread");
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Run(condition)) return true;
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
        }

        private static readonly List<Exception> _errors = new List<Exception>();
        /// <summary>Exceptions thrown into the UI loop (async void handlers, posted actions), also printed.</summary>
        public static IReadOnlyList<Exception> Errors { get { lock (_errors) return _errors.ToList(); } }

        internal static void ReportError(Exception e)
        {
            lock (_errors) _errors.Add(e);
            Console.Error.WriteLine("[phone] unhandled exception on the UI thread: " + e);
        }

        // ---------- what is shown outside the app ----------
        private static readonly List<string> _outside = new List<string>();
        public static IReadOnlyList<string> Outside { get { lock (_outside) return _outside.ToList(); } }
        public static event Action<string> OutsideRecorded;

        internal static void Record(string line)
        {
            lock (_outside) _outside.Add(line);
            OutsideRecorded?.Invoke(line);
        }

        internal static readonly List<HeadlessDialog> OpenDialogs = new List<HeadlessDialog>();
        /// <summary>Open alerts, action sheets and prompts, topmost last.</summary>
        public static IReadOnlyList<HeadlessDialog> Dialogs { get { lock (OpenDialogs) return OpenDialogs.ToList(); } }

        /// <summary>The page a WebView shows: its URL, the HTML fetched for it and the scripts evaluated in it.</summary>
        public static HeadlessWebPage WebPage(WebView view) => HeadlessWebViews.PageOf(view);

        // ---------- the app: manifest, launch, system events ----------
        private static Manifest _manifest;
        internal static Manifest Manifest
        {
            get
            {
                var path = Path.Combine(AppDir ?? "", "AndroidManifest.xml");
                lock (_lock)
                {
                    if (_manifest == null || _manifest.Path != path) _manifest = Manifest.Load(path);
                    return _manifest;
                }
            }
        }
        public static string PackageName => Manifest.Package;

        private static AApp.Activity _current;
        public static AApp.Activity CurrentActivity => _current;

        /// <summary>The current activity's toolbar: its Menu holds what page renderers inflated (e.g. a SearchView to Type into).</summary>
        public static global::AndroidX.AppCompat.Widget.Toolbar Toolbar => Run(() => _current?.Views.OfType<global::AndroidX.AppCompat.Widget.Toolbar>().FirstOrDefault());

        /// <summary>
        /// Starts the app as the launcher does: creates the manifest's MAIN/LAUNCHER activity, sets its Intent and runs
        /// OnCreate, OnStart and OnResume on the UI thread. On the first launch of an install the manifest's
        /// MESSAGING_EVENT service gets OnNewToken (on a worker thread, as FCM calls it).
        /// </summary>
        public static AApp.Activity Launch(AContent.Intent launchIntent = null)
        {
            var m = Manifest;
            if (!m.Exists) throw new FileNotFoundException("No AndroidManifest.xml in AppDir", m.Path);
            var activityType = FindAppType(m.LauncherActivity) ?? throw new InvalidOperationException("Launcher activity not found: " + m.LauncherActivity);
            Directory.CreateDirectory(DataDir);
            // As Xamarin.Android's runtime does at start: HOME is the app's files folder.
            Environment.SetEnvironmentVariable("HOME", DataDir);
            var firstLaunch = !File.Exists(FcmTokenPath);
            Run(() =>
            {
                // Launched again: the earlier activity is gone (as after the app was closed), with its receivers.
                if (_current != null)
                {
                    _current.Finish();
                    lock (_receivers) _receivers.RemoveAll(r => r.Context == _current);
                }
                var intent = launchIntent ?? new AContent.Intent(AContent.Intent.ActionMain).AddCategory(AContent.Intent.CategoryLauncher).SetPackage(m.Package);
                intent.Component ??= activityType;
                var activity = (AApp.Activity)Activator.CreateInstance(activityType);
                activity.Intent = intent;
                _current = activity;
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            if (firstLaunch && m.MessagingService != null)
            {
                var token = GetOrCreateFcmToken();
                OnWorker(() => MessagingService().OnNewToken(token));
            }
            return _current;
        }

        /// <summary>The hardware back key: closes the topmost dialog, else activity.OnBackPressed().</summary>
        public static void Back()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null) { dialog.Cancel(); return; }
            Run(() => _current?.OnBackPressed());
        }

        /// <summary>A hardware key press (down and up) through activity.DispatchKeyEvent, e.g. Keycode.VolumeUp.</summary>
        public static void PressKey(AViews.Keycode key) => Run(() =>
        {
            _current?.DispatchKeyEvent(new AViews.KeyEvent(AViews.KeyEventActions.Down, key));
            _current?.DispatchKeyEvent(new AViews.KeyEvent(AViews.KeyEventActions.Up, key));
        });

        private static AViews.SurfaceOrientation _rotation = AViews.SurfaceOrientation.Rotation0;
        public static AViews.SurfaceOrientation Rotation => _rotation;
        internal static bool IsLandscape => _rotation == AViews.SurfaceOrientation.Rotation90 || _rotation == AViews.SurfaceOrientation.Rotation270;

        /// <summary>Turns the phone: display rotation, Device.Info, activity.OnConfigurationChanged, pages and renderers laid out again.</summary>
        public static void Rotate(AViews.SurfaceOrientation rotation) => Run(() =>
        {
            _rotation = rotation;
            if (Device.Info is HeadlessDeviceInfo info) info.Update();
            _current?.OnConfigurationChanged(new global::Android.Content.Res.Configuration
            {
                Orientation = IsLandscape ? global::Android.Content.Res.Orientation.Landscape : global::Android.Content.Res.Orientation.Portrait,
            });
            HeadlessScreen.Relayout();
        });

        /// <summary>The user turns location on or off: GpsEnabled, then the PROVIDERS_CHANGED broadcast.</summary>
        public static void SetGpsEnabled(bool enabled)
        {
            GpsEnabled = enabled;
            Broadcast(new AContent.Intent("android.location.PROVIDERS_CHANGED"));
        }

        private static readonly object _smsLock = new object();
        private static bool _smsConsentArmed;
        private static string _smsConsentSender;

        internal static void ArmSmsConsent(string sender) { lock (_smsLock) { _smsConsentArmed = true; _smsConsentSender = sender; } }

        /// <summary>
        /// An SMS arrives. With the SMS User Consent flow armed (StartSmsUserConsent) for this sender, the registered
        /// receivers get SMS_RETRIEVED with a Success status and the consent intent; starting that intent for a result is
        /// the user allowing it: OnActivityResult(requestCode, Ok, EXTRA_SMS_MESSAGE). Otherwise it is a notification.
        /// </summary>
        public static void ReceiveSms(string sender, string text)
        {
            bool deliver;
            lock (_smsLock)
            {
                deliver = _smsConsentArmed && (_smsConsentSender == null || _smsConsentSender == sender);
                if (deliver) _smsConsentArmed = false;
            }
            if (!deliver) { Record("notification sms " + sender + ": " + text); return; }
            var extras = new AOS.Bundle();
            extras.PutParcelable(global::Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraStatus, new global::Android.Gms.Common.Apis.Statuses(global::Android.Gms.Common.Apis.CommonStatusCodes.Success));
            extras.PutParcelable(global::Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraConsentIntent, new global::Android.Gms.Auth.Api.Phone.SmsConsentIntent(sender, text));
            var intent = new AContent.Intent(global::Android.Gms.Auth.Api.Phone.SmsRetriever.SmsRetrievedAction).PutExtras(extras);
            Broadcast(intent);
        }

        /// <summary>An FCM data message {TitlePush, BodyPush} arrives at the manifest's messaging service (OnMessageReceived, on a worker thread).</summary>
        public static void ReceivePush(string title, string body)
        {
            if (Manifest.MessagingService == null) throw new InvalidOperationException("No service with com.google.firebase.MESSAGING_EVENT in the manifest");
            var message = new global::Firebase.Messaging.RemoteMessage(PushBundle(title, body));
            OnWorker(() => MessagingService().OnMessageReceived(message));
        }

        private static int _pushCount;
        /// <summary>The extras of a push message (as the launch intent of a notification tap carries them).</summary>
        public static AOS.Bundle PushBundle(string title, string body)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var b = new AOS.Bundle();
            b.PutLong("google.sent_time", now);
            b.PutString("google.message_id", "0:" + now + "%" + Interlocked.Increment(ref _pushCount));
            b.PutString("from", Manifest.Package);
            b.PutString("TitlePush", title);
            b.PutString("BodyPush", body);
            return b;
        }

        private static global::Firebase.Messaging.FirebaseMessagingService _service;
        private static global::Firebase.Messaging.FirebaseMessagingService MessagingService()
        {
            lock (_lock)
            {
                if (_service != null) return _service;
                var type = FindAppType(Manifest.MessagingService) ?? throw new InvalidOperationException("Service not found: " + Manifest.MessagingService);
                _service = (global::Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
            }
            _service.OnCreate();
            return _service;
        }

        /// <summary>Runs work on a worker thread; waits unless called on the UI thread. What it throws goes to Errors.</summary>
        private static void OnWorker(Action work)
        {
            var task = System.Threading.Tasks.Task.Run(() => { try { work(); } catch (Exception e) { ReportError(e); } });
            if (!IsUiThread) task.Wait();
        }

        internal static string FcmTokenPath => Path.Combine(AppDataRoot, "no_backup", "fcm_token");

        internal static string GetOrCreateFcmToken()
        {
            lock (_lock)
            {
                if (File.Exists(FcmTokenPath)) return File.ReadAllText(FcmTokenPath);
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
                string Random(int n) => new string(Enumerable.Range(0, n).Select(_ => chars[System.Security.Cryptography.RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
                var token = Random(22) + ":APA91b" + Random(134);
                Directory.CreateDirectory(Path.GetDirectoryName(FcmTokenPath));
                File.WriteAllText(FcmTokenPath, token);
                return token;
            }
        }

        internal static void DeleteFcmToken() { lock (_lock) File.Delete(FcmTokenPath); }

        // ---------- Context services ----------
        private static readonly ConcurrentDictionary<string, Java.Lang.Object> _services = new ConcurrentDictionary<string, Java.Lang.Object>();

        internal static Java.Lang.Object GetSystemService(string name) => _services.GetOrAdd(name, n => n switch
        {
            AContent.Context.WindowService => new AViews.WindowManager(),
            AContent.Context.NotificationService => new AApp.NotificationManager(),
            AContent.Context.LocationService => new global::Android.Locations.LocationManager(),
            AContent.Context.TelephonyService => new global::Android.Telephony.TelephonyManager(),
            _ => null,
        });

        /// <summary>Starting an activity: the consent screen answers "allow"; the app's own activity stays; anything else is recorded.</summary>
        internal static void StartActivity(AContent.Context context, AContent.Intent intent, int? requestCode)
        {
            if (intent is global::Android.Gms.Auth.Api.Phone.SmsConsentIntent consent && context is AApp.Activity activity && requestCode.HasValue)
            {
                Record("sms consent " + consent.Sender + ": allowed");
                var data = new AContent.Intent().PutExtra(global::Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraSmsMessage, consent.Message);
                Post(() => activity.PerformActivityResult(requestCode.Value, AApp.Result.Ok, data));
                return;
            }
            var own = intent.Component != null ? typeof(AApp.Activity).IsAssignableFrom(intent.Component) && intent.Component.Assembly != typeof(Headless).Assembly
                : intent.Package == PackageName && intent.Action == AContent.Intent.ActionMain;
            if (own) return;
            Record("intent " + intent);
        }

        private static readonly List<(AContent.Context Context, AContent.BroadcastReceiver Receiver, AContent.IntentFilter Filter)> _receivers =
            new List<(AContent.Context, AContent.BroadcastReceiver, AContent.IntentFilter)>();

        internal static void RegisterReceiver(AContent.Context context, AContent.BroadcastReceiver receiver, AContent.IntentFilter filter)
        {
            lock (_receivers) { _receivers.RemoveAll(r => r.Receiver == receiver); _receivers.Add((context, receiver, filter)); }
        }

        internal static void UnregisterReceiver(AContent.BroadcastReceiver receiver)
        {
            lock (_receivers)
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivers intent to the receivers registered for its action, on the UI thread.</summary>
        internal static void Broadcast(AContent.Intent intent)
        {
            List<(AContent.Context Context, AContent.BroadcastReceiver Receiver, AContent.IntentFilter Filter)> targets;
            lock (_receivers) targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            Run(() => { foreach (var t in targets) t.Receiver.OnReceive(t.Context, intent); });
        }

        // ---------- app types and resources ----------
        /// <summary>A type of the app by manifest name: full .NET name, or its last segment; loads AutoGRAPHMobileDroid.dll from AppDir if needed.</summary>
        internal static Type FindAppType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var type = Search(name);
            if (type == null)
            {
                var dll = Path.Combine(AppDir, "AutoGRAPHMobileDroid.dll");
                if (File.Exists(dll)) { Assembly.LoadFrom(dll); type = Search(name); }
            }
            return type;

            static Type Search(string name)
            {
                var shortName = name.Substring(name.LastIndexOf('.') + 1);
                Type byShortName = null;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (t.FullName == name) return t;
                        if (byShortName == null && t.Name == shortName && typeof(AContent.Context).IsAssignableFrom(t)) byShortName = t;
                    }
                }
                return byShortName;
            }
        }

        internal static readonly ResourceMap Resources = new ResourceMap();
    }

    /// <summary>An open alert ("alert"), action sheet ("actionsheet") or prompt ("prompt").</summary>
    public partial class HeadlessDialog
    {
        public string Kind, Title, Message;
        public string[] Buttons;
        /// <summary>A prompt's initial text.</summary>
        public string Text;
        internal Action<string> OnAnswer;
        internal string CancelAnswer;

        /// <summary>Presses button (an alert or action sheet); for a prompt, enters text and presses its accept button.</summary>
        public void Answer(string button)
        {
            if (Kind != "prompt" && !Buttons.Contains(button)) throw new ArgumentException($"No button '{button}' in {Kind} '{Title}'");
            Close(button);
        }

        /// <summary>Dismisses it (back key, cancel button, or outside tap).</summary>
        public void Cancel() => Close(CancelAnswer);

        private void Close(string answer) => Headless.Run(() =>
        {
            lock (Headless.OpenDialogs) if (!Headless.OpenDialogs.Remove(this)) return;
            OnAnswer(answer);
        });

        public override string ToString() => $"{Kind} '{Title}' '{Message}' [{string.Join(" | ", Buttons)}]";
    }

    public partial class HeadlessWebPage
    {
        public string Url;
        public string Html;
        public List<string> Scripts = new List<string>();
        internal int Generation;
    }

    /// <summary>The UI thread: one loop with its own SynchronizationContext; what an item throws is printed and kept.</summary>
    internal sealed partial class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        public Thread Thread { get; }

        public UiLoop()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "Headless UI thread" };
            Thread.Start();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try { callback(state); }
                catch (Exception e) { Headless.ReportError(e); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));
        public override void Send(SendOrPostCallback d, object state) => Headless.Run(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>AndroidManifest.xml: package, versionName/Code, the MAIN/LAUNCHER activity and the MESSAGING_EVENT service.</summary>
    internal sealed partial class Manifest
    {
        public string Path, Package, VersionName, LauncherActivity, MessagingService;
        public long VersionCode;
        public bool Exists;

        public static Manifest Load(string path)
        {
            var m = new Manifest { Path = path };
            if (!File.Exists(path)) return m;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = XDocument.Load(path).Root;
            m.Exists = true;
            m.Package = (string)root.Attribute("package");
            m.VersionName = (string)root.Attribute(android + "versionName");
            long.TryParse((string)root.Attribute(android + "versionCode"), out m.VersionCode);
            string NameOf(XElement e)
            {
                var n = (string)e.Attribute(android + "name");
                return n != null && n.StartsWith(".") ? m.Package + n : n;
            }
            bool Has(XElement e, string tag, string value) =>
                e.Elements("intent-filter").Elements(tag).Any(a => (string)a.Attribute(android + "name") == value);
            var app = root.Element("application");
            m.LauncherActivity = app?.Elements("activity").Where(a => Has(a, "action", "android.intent.action.MAIN") && Has(a, "category", "android.intent.category.LAUNCHER")).Select(NameOf).FirstOrDefault();
            m.MessagingService = app?.Elements("service").Where(s => Has(s, "action", "com.google.firebase.MESSAGING_EVENT")).Select(NameOf).FirstOrDefault();
            return m;
        }
    }

    /// <summary>
    /// The app's resources: ids come from the const int fields of the nested classes (Id, Menu, Layout) of every class
    /// named Resource in the loaded assemblies; the files are &lt;AppDir&gt;/Resources/&lt;menu|layout&gt;/&lt;name&gt;.xml.
    /// The same name may have different values in different Resource classes: lookups go by name.
    /// </summary>
    internal sealed partial class ResourceMap
    {
        private int _assemblyCount = -1;
        private readonly Dictionary<(string, int), HashSet<string>> _names = new Dictionary<(string, int), HashSet<string>>();
        private readonly Dictionary<(string, string), int> _ids = new Dictionary<(string, string), int>();

        private void Refresh()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length == _assemblyCount) return;
            _assemblyCount = assemblies.Length;
            _names.Clear(); _ids.Clear();
            var skip = new[] { "System", "Microsoft", "Xamarin.Forms", "netstandard", "mscorlib", "Newtonsoft", "NLog", "xunit", "Mono.Android" };
            foreach (var asm in assemblies.Where(a => !a.IsDynamic && !skip.Any(s => a.GetName().Name.StartsWith(s))))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var kind in types.Where(t => t.Name == "Resource" && !t.IsNested).SelectMany(t => t.GetNestedTypes()))
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    {
                        var id = (int)f.GetRawConstantValue();
                        if (!_names.TryGetValue((kind.Name, id), out var set)) _names[(kind.Name, id)] = set = new HashSet<string>();
                        set.Add(f.Name);
                        _ids.TryAdd((kind.Name, f.Name), id);
                    }
            }
        }

        public HashSet<string> Names(string kind, int id)
        {
            lock (this) { Refresh(); return _names.TryGetValue((kind, id), out var s) ? new HashSet<string>(s) : new HashSet<string>(); }
        }

        public int Id(string kind, string name)
        {
            lock (this) { Refresh(); return _ids.TryGetValue((kind, name), out var id) ? id : 0; }
        }

        private XDocument Load(string folder, string kind, int id)
        {
            var dir = Path.Combine(Headless.AppDir, "Resources", folder);
            foreach (var name in Names(kind, id))
            {
                var file = Path.Combine(dir, name + ".xml");
                if (!File.Exists(file) && Directory.Exists(dir))
                    file = Directory.EnumerateFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) ?? file;
                if (File.Exists(file)) return XDocument.Load(file);
            }
            throw new InvalidOperationException($"Resource {kind} 0x{id:x8} ({string.Join(",", Names(kind, id))}): no file in {dir}");
        }

        private static string Attr(XElement e, string localName) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == localName)?.Value;
        private static string IdName(string value) => value == null ? null : value.Substring(value.IndexOf('/') + 1);

        /// <summary>The views with an android:id in layout file id: toolbars, search views, plain views.</summary>
        public List<AViews.View> Inflate(AContent.Context context, int layoutId)
        {
            var views = new List<AViews.View>();
            foreach (var e in Load("layout", "Layout", layoutId).Root.DescendantsAndSelf())
            {
                var idName = IdName(Attr(e, "id"));
                if (idName == null) continue;
                AViews.View view = e.Name.LocalName.EndsWith("Toolbar") ? new global::AndroidX.AppCompat.Widget.Toolbar(context)
                    : e.Name.LocalName.EndsWith("SearchView") ? new global::AndroidX.AppCompat.Widget.SearchView(context)
                    : new AViews.View(context);
                view.IdName = idName;
                view.Id = Id("Id", idName);
                views.Add(view);
            }
            return views;
        }

        /// <summary>Adds the &lt;item&gt;s of menu file id (an actionViewClass ending in SearchView gets a SearchView).</summary>
        public void InflateMenu(global::AndroidX.AppCompat.Widget.MenuBuilder menu, int menuId)
        {
            foreach (var item in Load("menu", "Menu", menuId).Root.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var idName = IdName(Attr(item, "id"));
                var viewClass = Attr(item, "actionViewClass");
                var actionView = viewClass != null && viewClass.EndsWith("SearchView") ? new global::AndroidX.AppCompat.Widget.SearchView(menu.Context) : null;
                var title = Attr(item, "title");
                if (title != null && title.StartsWith("@string/")) title = title.Substring(8);
                menu.Add(new global::AndroidX.AppCompat.Widget.MenuItemImpl(idName, idName == null ? 0 : Id("Id", idName), title, actionView, Attr(item, "visible") != "false"));
            }
        }
    }
}
