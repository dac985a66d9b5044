// Stands in for Android.App: Activity (with its views, window and lifecycle as the headless phone drives them),
// Application.Context, Service, notification channels and the manifest attributes ([Activity], [Service],
// [IntentFilter], [MetaData], [Application]) that here are plain attributes: the manifest is AppDir/AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public partial class Activity : Context
    {
        internal readonly List<View> Views = new List<View>();

        public virtual Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public Application Application => (Application)Application.Context;
        public WindowManager WindowManager => (WindowManager)GetSystemService(WindowService);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        /// <summary>
        /// Always false in this stub, whereas Android's Activity hands the key to its window and
        /// view hierarchy and returns whether one of them consumed it.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;

        /// <summary>Default back handling: the activity finishes (the app goes to the background).</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Unlike Android, where finishing only requests the end and the system calls OnPause,
        /// OnStop and OnDestroy later, this stub runs all three at once inside the call and sets
        /// IsDestroyed before it returns.
        /// </summary>
        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            OnPause();
            OnStop();
            OnDestroy();
            IsDestroyed = true;
        }

        public void RunOnUiThread(Action action)
        {
            if (Headless.IsUiThread) action();
            else Headless.Post(action);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Headless.StartActivity(this, intent, requestCode);

        /// <summary>Inflates Resources/layout/&lt;name&gt;.xml of the app (views with an android:id become findable).</summary>
        public virtual void SetContentView(int layoutResID) => Views.AddRange(Headless.Resources.Inflate(this, layoutResID));
        /// <summary>
        /// Views only accumulate here: unlike Android, setting a content view does not replace the
        /// earlier one, so views from a previous SetContentView stay findable.
        /// </summary>
        public virtual void SetContentView(View view) => AddView(view);
        internal void AddView(View view) { if (view != null && !Views.Contains(view)) Views.Add(view); }

        /// <summary>The view of this activity whose id has the same resource name as id (in any Resource class).</summary>
        public T FindViewById<T>(int id) where T : View
        {
            var names = Headless.Resources.Names("Id", id);
            return Views.OfType<T>().FirstOrDefault(v => v.Id == id || (v.IdName != null && names.Contains(v.IdName)));
        }

        internal void PerformCreate(Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    }

    public partial class Application : Context
    {
        /// <summary>
        /// The context created here is a plain Application, not the app's own Application subclass
        /// that Android hands out as the application context.
        /// </summary>
        private static Application _context;
        /// <summary>The process's application context.</summary>
        public static Context Context => _context ??= new Application();
        public virtual void OnCreate() { }
    }

    public partial class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        public IList<NotificationChannel> NotificationChannels { get { lock (_channels) return _channels.Values.ToList(); } }
        /// <summary>Creating an existing id again only updates it.</summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (_channels) _channels[channel.Id] = channel; }
        public NotificationChannel GetNotificationChannel(string id) { lock (_channels) return _channels.TryGetValue(id, out var c) ? c : null; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
}
