using System.Globalization;
using Android.Content;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    /// <summary>
    /// Opens map, navigator, taxi and chat apps with an intent. When an app is not installed its
    /// page in the market is opened instead, and the Call... methods that report a result return
    /// false.
    /// </summary>
    public class DroidCallingExternalApp : ICallingExternalApp
    {
        private const string PackageGoogleMaps = "com.google.android.apps.maps";
        private const string PackageYandexMaps = "ru.yandex.yandexmaps";
        private const string PackageYandexNavi = "ru.yandex.yandexnavi";
        private const string Package2Gis = "ru.dublgis.dgismobile";
        private const string PackageYandexTaxi = "ru.yandex.taxi";
        private const string PackageUberRussia = "ru.yandex.uber";
        private const string PackageCitymobil = "com.citymobil";
        private const string PackageSkype = "com.skype.raider";

        public void CallGoogleMaps(double lat, double lng)
        {
            StartApp(PackageGoogleMaps, $"geo:{D(lat)},{D(lng)}?q={D(lat)},{D(lng)}");
        }

        /// <summary>
        /// Apple Maps has no Android app; its web link opens in the browser.
        /// </summary>
        public void CallAppleMaps(double lat, double lng)
        {
            StartView($"https://maps.apple.com/?q={D(lat)},{D(lng)}&ll={D(lat)},{D(lng)}", null);
        }

        public void CallYandexMaps(double lat, double lng)
        {
            StartApp(PackageYandexMaps, $"yandexmaps://maps.yandex.ru/?pt={D(lng)},{D(lat)}&z=16&l=map");
        }

        public bool CallYandexNavi(double myLat, double myLng, double lat, double lng)
        {
            return StartApp(PackageYandexNavi,
                $"yandexnavi://build_route_on_map?lat_from={D(myLat)}&lon_from={D(myLng)}&lat_to={D(lat)}&lon_to={D(lng)}");
        }

        public bool Call2GisNavi(double myLat, double myLng, double lat, double lng)
        {
            return StartApp(Package2Gis,
                $"dgis://2gis.ru/routeSearch/rsType/car/from/{D(myLng)},{D(myLat)}/to/{D(lng)},{D(lat)}");
        }

        public bool CallYandexTaxi(double myLat, double myLng, double lat, double lng)
        {
            return StartApp(PackageYandexTaxi,
                $"yandextaxi://route?start-lat={D(myLat)}&start-lon={D(myLng)}&end-lat={D(lat)}&end-lon={D(lng)}");
        }

        public bool CallUberRussiaTaxi(double myLat, double myLng, double lat, double lng)
        {
            return StartApp(PackageUberRussia,
                $"uber://?action=setPickup&pickup[latitude]={D(myLat)}&pickup[longitude]={D(myLng)}" +
                $"&dropoff[latitude]={D(lat)}&dropoff[longitude]={D(lng)}");
        }

        /// <summary>
        /// Citymobil takes no route from outside: the app is opened and the order is made there.
        /// </summary>
        public bool CallCitymobil(double myLat, double myLng, double lat, double lng)
        {
            var activity = CurrentActivity.Activity;
            var intent = activity.PackageManager.GetLaunchIntentForPackage(PackageCitymobil);
            if (intent == null)
            {
                OpenMarket(PackageCitymobil);
                return false;
            }

            intent.AddFlags(ActivityFlags.NewTask);
            activity.StartActivity(intent);
            return true;
        }

        public void CallSkype(string name)
        {
            StartApp(PackageSkype, $"skype:{name}?chat");
        }

        /// <summary>
        /// Opens the link in the app of that package, or its market page when it is missing.
        /// </summary>
        private static bool StartApp(string package, string uri)
        {
            if (CurrentActivity.Activity.PackageManager.GetLaunchIntentForPackage(package) == null)
            {
                OpenMarket(package);
                return false;
            }

            StartView(uri, package);
            return true;
        }

        private static void OpenMarket(string package)
        {
            StartView($"market://details?id={package}", null);
        }

        private static void StartView(string uri, string package)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
            if (package != null)
                intent.SetPackage(package);
            intent.AddFlags(ActivityFlags.NewTask);
            CurrentActivity.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Coordinates with a dot, whatever the phone's language.
        /// </summary>
        private static string D(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
