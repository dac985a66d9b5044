// Stands in for the system services and widgets the app reaches: Android.Widget.Toast and Android.Media ringtones
// (both recorded in Headless.Outside), Android.Locations.LocationManager (GPS on/off = Headless.GpsEnabled),
// Android.Telephony.TelephonyManager (operator settings in Headless) and Android.Provider.Settings actions.
using Android.Content;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public partial class Toast : Java.Lang.Object
    {
        private readonly string _text;
        private Toast(string text) { _text = text; }
        /// <summary>
        /// The duration is ignored and nothing is drawn; Show only records the text.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>Shown on the phone's screen: recorded as "toast &lt;text&gt;".</summary>
        public void Show() => Headless.Record("toast " + _text);
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public static partial class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));

        public static Ringtone GetRingtone(Context context, Android.Net.Uri uri)
        {
            if (context == null) throw new System.NullReferenceException("context");
            return uri == null ? null : new Ringtone(uri);
        }
    }

    public partial class Ringtone : Java.Lang.Object
    {
        private readonly Android.Net.Uri _uri;
        internal Ringtone(Android.Net.Uri uri) { _uri = uri; }
        /// <summary>Played by the phone: recorded as "ringtone &lt;uri&gt;".</summary>
        public void Play() => Headless.Record("ringtone " + _uri);
    }
}

namespace Android.Locations
{
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";
        /// <summary>
        /// The network provider follows the GPS setting here, where Android reports each provider's
        /// state on its own.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == PassiveProvider || Headless.GpsEnabled;
    }
}

namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object
    {
        public string NetworkOperatorName => Headless.NetworkOperatorName;
        public string SimOperatorName => Headless.SimOperatorName;
        public string NetworkCountryIso => Headless.NetworkCountryIso;
        /// <summary>
        /// Gives the network's country in this stub, while the real TelephonyManager reads the
        /// SIM's country.
        /// </summary>
        public string SimCountryIso => Headless.NetworkCountryIso;
    }
}

namespace Android.Provider
{
    public static partial class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}
