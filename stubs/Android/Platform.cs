// Stands in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, PageRenderer, ExportRenderer):
// a headless Forms platform. Pages get IsPlatformEnabled and Appearing/Disappearing as they are shown and hidden,
// the page renderers the app exports are created for shown pages, alerts/action sheets/prompts wait in
// Headless.Dialogs, WebViews GET their URL and keep the HTML, animations tick, timers run on the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AApp = global::Android.App;
using AContent = global::Android.Content;
using AOS = global::Android.OS;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static AContent.Context Context { get; private set; }

        /// <summary>Installs the headless platform (once per process; the idiom follows Headless.IsTablet at each call).</summary>
        public static void Init(AContent.Context activity, AOS.Bundle bundle)
        {
            Context = activity;
            Device.SetIdiom(Headless.IsTablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
            if (IsInitialized) return;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            HeadlessDialogs.Subscribe();
            // The phone's runtime carries the legacy code pages (the icon zips name entries in CP866).
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public partial class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>The layout holding the app's toolbar, inflated by LoadApplication.</summary>
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        private Application _application;
        private bool _started, _stopped;

        protected override void OnCreate(AOS.Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            if (ToolbarResource != 0 && !Views.OfType<global::AndroidX.AppCompat.Widget.Toolbar>().Any())
                Views.AddRange(Headless.Resources.Inflate(this, ToolbarResource));
            HeadlessScreen.Attach(application, this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started) { _started = true; _application?.SendStart(); }
            else if (_stopped) { _stopped = false; _application?.SendResume(); }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        /// <summary>The back key goes to the top page (NavigationPage pops, a modal page closes); unhandled, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (HeadlessScreen.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }

    public partial class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public partial class PageRenderer : global::Android.Views.View
    {
        /// <summary>
        /// PageRenderer derives straight from Android.Views.View in this stub, while in
        /// Xamarin.Forms it is a VisualElementRenderer&lt;Page&gt;, a ViewGroup that also tracks
        /// and lays out the page's native child views; SetElement here only swaps Element and
        /// raises ElementChanged.
        /// </summary>
        public PageRenderer(AContent.Context context) : base(context) { }

        public Page Element { get; private set; }
        public event EventHandler<ElementChangedEventArgs<Page>> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (Page)element;
            OnElementChanged(new ElementChangedEventArgs<Page>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e) => ElementChanged?.Invoke(this, e);
    }

    /// <summary>[assembly: ExportRenderer(typeof(Element), typeof(Renderer))]: page renderers are created for shown pages.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { ElementType = handler; RendererType = target; }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { ElementType = handler; RendererType = target; }
        public Type ElementType { get; }
        public Type RendererType { get; }
    }

    internal sealed partial class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();

        public bool IsInvokeRequired => !Headless.IsUiThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light in this stub, while the Android platform reports Dark when the current
        /// configuration is in night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Headless.Post(action);
        public Ticker CreateTicker() => new HeadlessTicker();
        public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Gives Color.Default for every name in this stub, while the Android platform maps its
        /// named system colors to real values.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStore(Path.Combine(Headless.AppDataRoot, "isolated"));
        public void QuitApplication() => Headless.Post(() => Headless.CurrentActivity?.Finish());

        /// <summary>Device.OpenUri: an ACTION_VIEW intent (recorded).</summary>
        public void OpenUriAction(Uri uri) =>
            AApp.Application.Context.StartActivity(new AContent.Intent(AContent.Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)).AddFlags(AContent.ActivityFlags.NewTask));

        /// <summary>Android's default text sizes in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12,
            _ => 14,
        };

        /// <summary>A size estimated from the view's text (8 dp a character, 20 dp a line).</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // No native view is measured in this stub, unlike Xamarin.Forms on Android; the size
            // follows fixed rules only: a Button "OK" gets 2*8+32 = 48 wide and 48 high, and an
            // 11-character Label at a width constraint of 40 gets 40 wide and 20*ceil(88/40) = 60
            // high.
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            double width = view is InputView || view is Picker || view is SearchBar || view is DatePicker || view is TimePicker ? 200
                : view is Switch ? 52 : text != null ? text.Length * 8 + (view is Button ? 32 : 0) : 40;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0) width = Math.Min(width, widthConstraint);
            double height = view is Label ? 20 * Math.Max(1, Math.Ceiling((text?.Length ?? 0) * 8 / Math.Max(width, 1)))
                : view is Button || view is InputView || view is Picker ? 48 : 40;
            return new SizeRequest(new Size(width, height));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Headless.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Animation frames every 16 ms on the UI thread.</summary>
    internal sealed partial class HeadlessTicker : Ticker
    {
        private Timer _timer;
        private int _pending;

        /// <summary>
        /// Frames come from a 16 ms thread-pool timer here rather than the display's frame
        /// callbacks, and a tick that finds a frame still queued on the UI thread is dropped, so
        /// slow frames are skipped instead of piling up.
        /// </summary>
        protected override void EnableTimer() => _timer = new Timer(_ =>
        {
            if (Interlocked.Exchange(ref _pending, 1) == 1) return;
            Headless.Post(() => { _pending = 0; SendSignals(-1); });
        }, null, 0, 16);

        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    /// <summary>A phone of 360x640 dp or a tablet of 800x1280 dp at density 1, turned by Headless.Rotate.</summary>
    internal sealed partial class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo() { Update(); }
        /// <summary>
        /// Pixels and scaled units are the same in this stub, as ScalingFactor is fixed at 1; on a
        /// device the pixel size is the scaled size times the display density.
        /// </summary>
        public override Size PixelScreenSize => ScaledScreenSize;
        public override Size ScaledScreenSize
        {
            get
            {
                var size = Headless.IsTablet ? new Size(800, 1280) : new Size(360, 640);
                return Headless.IsLandscape ? new Size(size.Height, size.Width) : size;
            }
        }
        public override double ScalingFactor => 1;
        internal void Update() => CurrentOrientation = Headless.IsLandscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
    }

    /// <summary>The Device.Styles the platform supplies.</summary>
    internal sealed partial class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double size) => dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    internal sealed partial class HeadlessStore : IIsolatedStorageFile
    {
        private readonly string _root;
        public HeadlessStore(string root) { _root = root; Directory.CreateDirectory(root); }
        private string Full(string path) => Path.Combine(_root, path.TrimStart('/'));
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Alerts, action sheets and prompts of any page wait in Headless.Dialogs until answered.</summary>
    internal static partial class HeadlessDialogs
    {
        private static readonly object Subscriber = new object();

        public static void Subscribe()
        {
            // Nothing is drawn here, unlike the AlertDialog of the Android platform; the alert
            // waits in Headless.OpenDialogs and its task completes only when OnAnswer is called,
            // with true only for the Accept text, so a null answer or the Cancel text gives false.
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) => Open(new HeadlessDialog
            {
                Kind = "alert", Title = a.Title, Message = a.Message,
                Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                OnAnswer = b => a.SetResult(b != null && b == a.Accept),
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) => Open(new HeadlessDialog
            {
                Kind = "actionsheet", Title = a.Title,
                Buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Cancel }).Where(b => b != null).ToArray(),
                OnAnswer = a.SetResult, CancelAnswer = a.Cancel,
            }));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, a) => Open(new HeadlessDialog
            {
                Kind = "prompt", Title = a.Title, Message = a.Message, Text = a.InitialValue,
                Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                OnAnswer = a.SetResult,
            }));
        }

        private static void Open(HeadlessDialog dialog) { lock (Headless.OpenDialogs) Headless.OpenDialogs.Add(dialog); }
    }

    /// <summary>WebViews: the URL is fetched (through the host map) and its HTML kept; scripts are recorded.</summary>
    internal static partial class HeadlessWebViews
    {
        private static readonly ConditionalWeakTable<WebView, HeadlessWebPage> Pages = new ConditionalWeakTable<WebView, HeadlessWebPage>();
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();

        public static HeadlessWebPage PageOf(WebView view) => Pages.GetValue(view, _ => new HeadlessWebPage());

        public static void Attach(WebView view)
        {
            var page = PageOf(view);
            var controller = (IWebViewController)view;
            view.PropertyChanged += (s, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(view); };
            controller.EvalRequested += (s, e) => page.Scripts.Add(e.Script);
            // Scripts never run in this stub: each is only kept in Scripts and the call gives
            // null, while the Android WebView returns the script's result.
            controller.EvaluateJavaScriptRequested += script => { page.Scripts.Add(script); return Task.FromResult<string>(null); };
            controller.ReloadRequested += (s, e) => Load(view);
            Load(view);
        }

        private static void Load(WebView view) => view.Source?.Load(new Loader(view, PageOf(view)));

        private sealed partial class Loader : IWebViewDelegate
        {
            private readonly WebView _view;
            private readonly HeadlessWebPage _page;
            public Loader(WebView view, HeadlessWebPage page) { _view = view; _page = page; }

            public void LoadHtml(string html, string baseUrl)
            {
                _page.Generation++;
                _page.Url = baseUrl ?? "about:blank";
                _page.Html = html;
                _page.Scripts.Clear();
                var generation = _page.Generation;
                var url = _page.Url;
                Headless.Post(() =>
                {
                    if (generation == _page.Generation) _view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, _view.Source, url, WebNavigationResult.Success));
                });
            }

            public void LoadUrl(string url)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                _view.SendNavigating(navigating);
                if (navigating.Cancel) return;
                var generation = ++_page.Generation;
                _page.Url = url;
                _page.Html = null;
                _page.Scripts.Clear();
                Task.Run(async () =>
                {
                    string html = null;
                    var result = WebNavigationResult.Success;
                    try
                    {
                        var uri = new Uri(url);
                        // Only http, https and file URLs give HTML here; any other scheme loads
                        // nothing yet still reports Success, and the page's scripts and linked
                        // resources are never fetched, unlike the Android WebView.
                        html = uri.Scheme == "http" || uri.Scheme == "https" ? await Http.GetStringAsync(uri)
                            : uri.IsFile ? await File.ReadAllTextAsync(uri.LocalPath) : null;
                    }
                    catch (Exception) { result = WebNavigationResult.Failure; }
                    Headless.Post(() =>
                    {
                        if (generation != _page.Generation) return;
                        _page.Html = html;
                        _view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, _view.Source, url, result));
                    });
                });
            }
        }
    }

    /// <summary>
    /// The screen: which pages are shown (top modal or MainPage, then NavigationPage/TabbedPage current page,
    /// FlyoutPage flyout and detail), their Appearing/Disappearing, layout at the screen size and page renderers.
    /// </summary>
    internal static partial class HeadlessScreen
    {
        private static Application _app;
        private static AApp.Activity _activity;
        private static List<Page> _shown = new List<Page>();
        private static readonly Dictionary<Page, PageRenderer> Renderers = new Dictionary<Page, PageRenderer>();
        private static readonly ConditionalWeakTable<Element, object> Hooked = new ConditionalWeakTable<Element, object>();
        private static bool _updatePosted;
        private static readonly Dictionary<System.Reflection.Assembly, List<ExportRendererAttribute>> Exports = new Dictionary<System.Reflection.Assembly, List<ExportRendererAttribute>>();

        public static void Attach(Application app, AApp.Activity activity)
        {
            if (_app != null && _app != app)
            {
                _app.DescendantAdded -= OnAdded;
                _app.DescendantRemoved -= OnRemoved;
                _app.PropertyChanged -= OnChanged;
                _app.ModalPushing -= OnModalPushing;
                _app.ModalPopped -= OnModalPopped;
                _app.ModalPushed -= OnModalPushed;
                foreach (var p in Enumerable.Reverse(_shown)) Safe(p.SendDisappearing);
                _shown.Clear();
                foreach (var p in Renderers.Keys.ToList()) DropRenderer(p);
            }
            var first = _app != app;
            _app = app;
            _activity = activity;
            if (first)
            {
                app.DescendantAdded += OnAdded;
                app.DescendantRemoved += OnRemoved;
                app.PropertyChanged += OnChanged;
                app.ModalPushing += OnModalPushing;
                app.ModalPopped += OnModalPopped;
                app.ModalPushed += OnModalPushed;
            }
            HookTree(app);
            Schedule();
        }

        private static void OnAdded(object sender, ElementEventArgs e) { Hook(e.Element); Schedule(); }
        private static void OnRemoved(object sender, ElementEventArgs e) => Schedule();
        private static void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Flyout")
            {
                if (e.PropertyName == "MainPage") HookTree(_app?.MainPage);
                Schedule();
            }
        }
        private static void HookTree(Element root)
        {
            if (root == null) return;
            Hook(root);
            foreach (var d in root.Descendants()) Hook(d);
        }
        private static void OnModalPushing(object sender, ModalPushingEventArgs e) { HookTree(e.Modal); Schedule(); }
        private static void OnModalPopped(object sender, ModalPoppedEventArgs e) => Schedule();
        private static void OnModalPushed(object sender, ModalPushedEventArgs e) => Schedule();

        private static void Hook(Element element)
        {
            if (Hooked.TryGetValue(element, out _)) return;
            Hooked.Add(element, null);
            if (element is VisualElement ve) ve.IsPlatformEnabled = true;
            if (element is Page page) page.PropertyChanged += OnChanged;
            if (element is NavigationPage nav)
            {
                nav.Pushed += (s, e) => Schedule();
                nav.Popped += (s, e) => Schedule();
                nav.PoppedToRoot += (s, e) => Schedule();
            }
            if (element is WebView web) HeadlessWebViews.Attach(web);
            // As the drawer does: the back key closes an open (not split) flyout.
            if (element is FlyoutPage flyout)
                ((IFlyoutPageController)flyout).BackButtonPressed += (s, e) =>
                {
                    if (!flyout.IsPresented || ((IFlyoutPageController)flyout).ShouldShowSplitMode) return;
                    flyout.IsPresented = false;
                    e.Handled = true;
                };
        }

        private static void Schedule()
        {
            if (_updatePosted) return;
            _updatePosted = true;
            Headless.Post(Update);
        }

        private static List<Page> Visible()
        {
            var list = new List<Page>();
            void Collect(Page p)
            {
                if (p == null) return;
                list.Add(p);
                switch (p)
                {
                    case FlyoutPage f: Collect(f.Flyout); Collect(f.Detail); break;
                    case NavigationPage n: Collect(n.CurrentPage); break;
                    case TabbedPage t: Collect(t.CurrentPage); break;
                    case CarouselPage c: Collect(c.CurrentPage); break;
                }
            }
            if (_app != null) Collect(_app.NavigationProxy.ModalStack.LastOrDefault() ?? _app.MainPage);
            return list;
        }

        private static void Update()
        {
            _updatePosted = false;
            var now = Visible();
            var gone = _shown.Where(p => !now.Contains(p)).ToList();
            var added = now.Where(p => !_shown.Contains(p)).ToList();
            _shown = now;
            foreach (var p in Enumerable.Reverse(gone)) Safe(p.SendDisappearing);
            var tree = new HashSet<Page>(_app == null ? Enumerable.Empty<Page>() : _app.NavigationProxy.ModalStack.Append(_app.MainPage).Where(p => p != null)
                .SelectMany(p => System.Linq.Enumerable.Prepend(p.Descendants().OfType<Page>(), p)));
            foreach (var p in Renderers.Keys.Where(p => !tree.Contains(p)).ToList()) DropRenderer(p);
            // As the Forms platform rebuilds the toolbar menu for the new page, what renderers inflated goes.
            if (added.Count > 0 || gone.Count > 0)
                foreach (var toolbar in _activity?.Views.OfType<global::AndroidX.AppCompat.Widget.Toolbar>() ?? Enumerable.Empty<global::AndroidX.AppCompat.Widget.Toolbar>())
                    toolbar.Menu.Clear();
            foreach (var p in added) Safe(() => EnsureRenderer(p));
            Relayout();
            foreach (var p in added) Safe(p.SendAppearing);
            if (added.Count > 0 || gone.Count > 0)
                foreach (var toolbar in _activity?.Views.OfType<global::AndroidX.AppCompat.Widget.Toolbar>() ?? Enumerable.Empty<global::AndroidX.AppCompat.Widget.Toolbar>())
                    toolbar.RequestLayout();
        }

        /// <summary>Lays out the shown pages and their renderers at the screen size.</summary>
        internal static void Relayout()
        {
            var size = Device.Info.ScaledScreenSize;
            foreach (var p in _shown) Safe(() => p.Layout(new Rectangle(0, 0, size.Width, size.Height)));
            foreach (var r in Renderers.Values.ToList()) Safe(() => r.Layout(0, 0, (int)size.Width, (int)size.Height));
            foreach (var t in _activity?.Views.OfType<global::AndroidX.AppCompat.Widget.Toolbar>() ?? Enumerable.Empty<global::AndroidX.AppCompat.Widget.Toolbar>())
                Safe(() => t.Layout(0, 0, (int)size.Width, 56));
        }

        private static void EnsureRenderer(Page page)
        {
            if (Renderers.ContainsKey(page) || _activity == null) return;
            var rendererType = FindRenderer(page.GetType());
            if (rendererType == null) return;
            var renderer = (PageRenderer)Activator.CreateInstance(rendererType, (AContent.Context)_activity);
            Renderers[page] = renderer;
            renderer.SetElement(page);
        }

        private static void DropRenderer(Page page)
        {
            if (Renderers.Remove(page, out var renderer)) Safe(renderer.Dispose);
        }

        private static Type FindRenderer(Type elementType)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !Exports.ContainsKey(a)))
            {
                try { Exports[asm] = asm.GetCustomAttributes(typeof(ExportRendererAttribute), false).Cast<ExportRendererAttribute>().ToList(); }
                catch (Exception) { Exports[asm] = new List<ExportRendererAttribute>(); }
            }
            for (var t = elementType; t != null && t != typeof(Element); t = t.BaseType)
            {
                var export = Exports.Values.SelectMany(l => l).FirstOrDefault(a => a.ElementType == t && typeof(PageRenderer).IsAssignableFrom(a.RendererType));
                if (export != null) return export.RendererType;
            }
            return null;
        }

        /// <summary>Back key: the top modal page, else MainPage; true when handled.</summary>
        internal static bool SendBackButtonPressed()
        {
            if (_app == null) return false;
            var modal = _app.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) _app.MainPage.Navigation.PopModalAsync();
                return true;
            }
            return _app.MainPage?.SendBackButtonPressed() ?? false;
        }

        private static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Headless.ReportError(e); }
        }
    }
}
