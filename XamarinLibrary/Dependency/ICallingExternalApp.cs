namespace XamarinLibrary.Dependency
{
    /// <summary>
    /// Opens other apps at a place. The navigators and taxis get the route from (myLat, myLng)
    /// to (lat, lng) and return false when the app is not installed.
    /// </summary>
    public interface ICallingExternalApp
    {
        void CallAppleMaps(double lat, double lng);
        void CallGoogleMaps(double lat, double lng);
        void CallYandexMaps(double lat, double lng);
        void CallSkype(string user);
        bool CallYandexNavi(double myLat, double myLng, double lat, double lng);
        bool Call2GisNavi(double myLat, double myLng, double lat, double lng);
        bool CallYandexTaxi(double myLat, double myLng, double lat, double lng);
        bool CallUberRussiaTaxi(double myLat, double myLng, double lat, double lng);
        bool CallCitymobil(double myLat, double myLng, double lat, double lng);
    }
}
