using Acr.UserDialogs;
using AGMobileBaseLibrary.Droid;
using AGMobileBaseLibrary.Droid.Dependency;
using AGMobileCommonLibrary.Droid.Dependency;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AutoGRAPHMobile.Classes.Brands;
using AutoGRAPHMobile.CustomRenderers;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.Droid.Dependency;
using DeviceOrientation.Forms.Plugin.Abstractions;
using DeviceOrientation.Forms.Plugin.Droid;
using Firebase.Messaging;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamarinLibrary.Dependency;
using XamarinLibrary.Droid;
using XamarinLibrary.Droid.Dependency;

[assembly: ExportRenderer(typeof(SearchPage), typeof(SearchPageRenderer))]

namespace AutoGRAPHMobile.Droid
{
    [Activity(Label = "AutoGRAPH.Mobile", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Log tag of the push code; the same tag is used by the messaging service.
        /// </summary>
        internal const string TAG = "AutoGRAPHMobile";

        /// <summary>
        /// Must match com.google.firebase.messaging.default_notification_channel_id in the manifest.
        /// </summary>
        internal const string CHANNEL_ID = "fcm_default_channel";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);

            // First: logging, the request builder and the brand read it as soon as they start.
            DependencyService.Register<IBasePlatformAgm, AndroidPlatformAgm>();

            Popup.Init(this);
            UserDialogs.Init(this);
            DeviceOrientationImplementation.Init();
            CurrentActivity.Init(this);
            DependencyService.Register<IManagerVersion, DroidManagerVersion>();
            DependencyService.Register<IManagerScreenBright, DroidManagerScreenBright>();
            DependencyService.Register<IManagerKeyboardScale, DroidManagerKeyboardScale>();
            DependencyService.Register<IManagerSupportedOrientations, DroidManagerSupportedOrientations>();
            DependencyService.Register<IManagerLocation, DroidManagerLocation>();
            DependencyService.Register<IManagerToast, DroidManagerToast>();
            DependencyService.Register<IManagerVolumeUpDownButtons, DroidManagerVolumeUpDownButtons>();
            DependencyService.Register<INetworkParameters, DroidNetworkParameters>();
            DependencyService.Register<IPingManager, DroidPingManager>();
            DependencyService.Register<ICheckMainThread, DroidCheckMainThread>();
            DependencyService.Register<IManagerVisualElement, DroidManagerVisualElement>();
            DependencyService.Register<ICallingExternalApp, DroidCallingExternalApp>();
            DependencyService.Register<IManagerFileSystem, DroidManagerFileSystem>();
            DependencyService.Register<IDeviceOrientation, DeviceOrientationImplementation>();

            DroidHttpClientHandlerProvider.InitDependency();
            DroidManagerWhatsNew.InitDependency(this);
            // Any sender: the server's SMS number is not fixed.
            DroidSmsOneTimeCodeReceiver.InitDependency(this, null);
            // The FCM sender id comes with google-services.json, which this build has not.
            DroidManagerPushNotifications.InitDependency(this, TAG, null);
            DependencyService.Register<IManagerPushNotifications, DroidManagerPushNotifications>();
            DroidPushNotificationsBase.Init(this);

            SearchPageRenderer.InitRenderer(Resource.Id.toolbar);

            if (DroidManagerPushNotifications.IsPlayServicesAvailable())
                DroidManagerPushNotifications.CreateNotificationChannel(CHANNEL_ID);

            // Started by a tap on a push: the extras hold the FCM message.
            var isNotification = Intent?.Extras != null && new RemoteMessage(Intent.Extras).SentTime > 0;

            LoadApplication(new App(isNotification, new AGMobileBrandManager()));

            // After the App: its push service subscribes to the message while it starts.
            DroidManagerPushNotifications.NotificationFromStartApp(Intent?.Extras);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            DroidSmsOneTimeCodeReceiver.OnActivityResult(requestCode, resultCode, data);
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (DroidManagerVolumeUpDownButtons.OnKeyEvent(e))
                return true;

            return base.DispatchKeyEvent(e);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            DeviceOrientationImplementation.NotifyOrientationChange(newConfig);
        }

        /// <summary>
        /// An open popup gets the back key first; without one the Forms pages handle it.
        /// </summary>
        public override void OnBackPressed()
        {
            Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
