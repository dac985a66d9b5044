// Stands in for the Android members that only DROIDPARTS' code calls (XamarinLibrary.Droid), added to the
// partial stand-in classes: the broadcast action Android sends when a location provider is turned on or off.
namespace Android.Locations
{
    public partial class LocationManager
    {
        public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";
    }
}
