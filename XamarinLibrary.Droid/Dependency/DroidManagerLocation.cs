using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Xamarin.Forms;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidManagerLocation : IManagerLocation
    {
        /// <summary>
        /// Waits for GPS to be turned on after the user was sent to the location settings; only the
        /// last request is kept.
        /// </summary>
        private static GpsEnabledReceiver _receiver;

        /// <summary>
        /// Returns false when GPS is on, and the caller goes on by itself. Otherwise the user is asked
        /// to open the location settings and true is returned; onEnabled runs when GPS is turned on.
        /// </summary>
        public bool CheckLocationManager(Action onEnabled)
        {
            var activity = CurrentActivity.Activity;
            if (IsGpsEnabled(activity))
                return false;

            Application.Current.MainPage
                .DisplayAlert("Location", "GPS is turned off. Open the location settings to turn it on?", "Settings", "Cancel")
                .ContinueWith(answer =>
                {
                    if (!answer.Result)
                        return;

                    if (_receiver != null)
                        activity.UnregisterReceiver(_receiver);
                    _receiver = new GpsEnabledReceiver(onEnabled);
                    activity.RegisterReceiver(_receiver, new IntentFilter(LocationManager.ProvidersChangedAction));

                    activity.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                }, TaskScheduler.FromCurrentSynchronizationContext());

            return true;
        }

        private static bool IsGpsEnabled(Context context)
        {
            var locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        private class GpsEnabledReceiver : BroadcastReceiver
        {
            private readonly Action _onEnabled;

            public GpsEnabledReceiver(Action onEnabled)
            {
                _onEnabled = onEnabled;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                if (!IsGpsEnabled(context))
                    return;

                CurrentActivity.Activity.UnregisterReceiver(this);
                _receiver = null;
                _onEnabled?.Invoke();
            }
        }
    }
}
