using System;
using System.Globalization;
using System.Text.Json;
using Xamarin.Forms;

namespace XamarinCustomRenderers
{
    public class AgMapLongTapEventArgs : EventArgs
    {
        public AgMapLongTapEventArgs(double? lat, double? lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double? Lat { get; }
        public double? Lng { get; }
    }

    public class CarFocusChangeStateEventArgs : EventArgs
    {
        public CarFocusChangeStateEventArgs(bool state)
        {
            State = state;
        }

        /// <summary>True when the map follows the car, false when the user moved the map away.</summary>
        public bool State { get; }
    }

    public class WebErrorEventArgs : EventArgs
    {
        public WebErrorEventArgs(WebNavigationResult typeError, string message)
        {
            TypeError = typeError;
            Message = message;
        }

        public WebNavigationResult TypeError { get; }
        public string Message { get; }
    }

    /// <summary>
    /// The map web view. Its pages call back into the app through the JS bridge function
    /// invokeCSharpAction(JSON.stringify({action: "AgMapLongTap", Lat, Lng})) or
    /// ({action: "CarFocusChangeState", State}); the platform hands that text to InvokeAction.
    /// </summary>
    public class HybridWebView : WebView
    {
        public event EventHandler<AgMapLongTapEventArgs> AgMapLongTap;
        public event EventHandler<CarFocusChangeStateEventArgs> CarFocusChangeState;
        public event EventHandler<WebErrorEventArgs> ErrorNavigated;

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HybridWebView)bindable).Load());

        /// <summary>
        /// Address of the page shown; null shows nothing.
        /// </summary>
        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        /// <summary>
        /// Whether map tiles may be kept in the web view's cache between loads.
        /// </summary>
        public bool MapCache { get; private set; }

        string _strUrl;
        Func<string, string> _urlWithMap;
        bool _stopped;

        public HybridWebView()
        {
            Navigated += (sender, e) =>
            {
                if (e.Result == WebNavigationResult.Failure || e.Result == WebNavigationResult.Timeout)
                    ErrorNavigated?.Invoke(this, new WebErrorEventArgs(e.Result, $"Navigation to {e.Url} failed: {e.Result}"));
            };
        }

        /// <summary>
        /// Shows url as urlWithMap makes it (the current map's parameters added); Refresh makes
        /// it again, so a changed map is picked up.
        /// </summary>
        public void SetStrUrl(string url, Func<string, string> urlWithMap)
        {
            _strUrl = url;
            _urlWithMap = urlWithMap;
            _stopped = false;
            Uri = MakeUrl();
        }

        /// <summary>
        /// Loads the page again, even when its address is unchanged.
        /// </summary>
        public void Refresh()
        {
            _stopped = false;
            var url = MakeUrl() ?? Uri;
            if (url == Uri)
                Load();
            else
                Uri = url;
        }

        /// <summary>
        /// Stops loading and drops the page; calls from its scripts are no longer delivered.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            Source = null;
        }

        public void SetMapCache(bool enabled)
        {
            MapCache = enabled;
        }

        /// <summary>
        /// Empties the web view's cache and reports it done on the UI thread.
        /// </summary>
        public void ClearMapCache(Action onDone)
        {
            Device.BeginInvokeOnMainThread(() => onDone?.Invoke());
        }

        /// <summary>
        /// Entry of the page's JS bridge: data is the JSON text the page passed to
        /// invokeCSharpAction. The matching event is raised on the UI thread.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (_stopped || string.IsNullOrEmpty(data))
                return;
            using (var json = JsonDocument.Parse(data))
            {
                var root = json.RootElement;
                var action = root.TryGetProperty("action", out var a) ? a.GetString() : null;
                switch (action)
                {
                    case "AgMapLongTap":
                        var args = new AgMapLongTapEventArgs(ReadDouble(root, "Lat"), ReadDouble(root, "Lng"));
                        OnUiThread(() => AgMapLongTap?.Invoke(this, args));
                        break;
                    case "CarFocusChangeState":
                        var state = root.TryGetProperty("State", out var s) &&
                                    (s.ValueKind == JsonValueKind.True || (s.ValueKind == JsonValueKind.String && bool.TryParse(s.GetString(), out var b) && b));
                        OnUiThread(() => CarFocusChangeState?.Invoke(this, new CarFocusChangeStateEventArgs(state)));
                        break;
                }
            }
        }

        string MakeUrl()
        {
            if (_strUrl == null)
                return null;
            return _urlWithMap != null ? _urlWithMap(_strUrl) : _strUrl;
        }

        void Load()
        {
            // A new source object each time: setting an equal one again would not reload.
            Source = Uri == null ? null : new UrlWebViewSource { Url = Uri };
        }

        static double? ReadDouble(JsonElement root, string name)
        {
            if (!root.TryGetProperty(name, out var value))
                return null;
            if (value.ValueKind == JsonValueKind.Number)
                return value.GetDouble();
            if (value.ValueKind == JsonValueKind.String &&
                double.TryParse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                return d;
            return null;
        }

        static void OnUiThread(Action action)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }
}
