/*
 * Provides the Android side of push notifications. InitDependency stores an activity and a log tag
 * in static fields that the other members read, so it must run first. RefreshToken replaces the
 * device's Firebase Cloud Messaging token and passes the new one to the server.
 * CreateNotificationChannel and IsPlayServicesAvailable prepare delivery at startup.
 * NotificationFromStartApp turns the extras of a launching intent into an in-app alert.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Tasks;
using Android.OS;
using Android.Util;
using Android.Widget;
using AGMobileBaseLibrary.Droid;
using static AutoGRAPHMobile.App;
using AutoGRAPHMobile.Dependency;
using Firebase.Messaging;
using Java.Lang;

namespace AGMobileCommonLibrary.Droid.Dependency
{
    public class DroidManagerPushNotifications : IManagerPushNotifications
    {
        #region SuccessListener

        /// <summary>
        /// Adapts a C# delegate to the Java success-listener interface that Google Play services
        /// tasks expect; deriving from Java.Lang.Object gives it the Java peer that the callback
        /// needs.
        /// </summary>
        private class SuccessListener : Java.Lang.Object, IOnSuccessListener
        {
            private Action<Java.Lang.Object> _action;
            internal SuccessListener(Action<Java.Lang.Object> action)
            {
                _action = action;
            }
            public void OnSuccess(Java.Lang.Object result)
            {
                _action(result);
            }
        }

        #endregion

        /// <summary>
        /// These fields are static, so every instance that DependencyService creates reads what
        /// InitDependency stored.
        /// </summary>
        private static string _authorizedEntity;
        private static Activity _activity;
        private static string _tag;

        public static void InitDependency(Activity activity, string tag, string authorizedEntity)
        {
            _activity = activity;
            _tag = tag;
            _authorizedEntity = authorizedEntity;
        }

        public void RefreshToken()
        {
            try
            {
                var instance = FirebaseMessaging.Instance;

                // The new token is requested only after the old one is deleted, because the
                // request is chained inside the delete callback; if either task fails, no listener
                // here runs and nothing is sent.
                instance.DeleteToken().AddOnSuccessListener(new SuccessListener((resDelete) =>
                {
                    instance.GetToken().AddOnSuccessListener(new SuccessListener((resGet) =>
                    {
                        // The get task's result is the token; Java.Lang.Object converts explicitly
                        // to a C# string.
                        string token = (string)resGet;
                        Log.Debug(_tag, "RefreshToken call ok: {0}", token);

                        DroidPushNotificationsBase.SendRegistrationToServer(_activity, "RefreshToken", token);
                    }));                 
                }));
            }
            catch (System.Exception exp)
            {
                // This only catches exceptions raised while the tasks are started; the listeners
                // run later, outside this block.
                Log.Debug(_tag, "RefreshToken exp: " + exp.Message);
                Toast.MakeText(_activity, "RefreshToken exp: " + exp.Message, ToastLength.Long).Show();
            }
        }

        static string _lastMessageId = string.Empty;

        public static void CreateNotificationChannel(string id)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var channel = new NotificationChannel(id, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            // This needs the activity set by InitDependency; if there is no manager, the problem
            // is logged and no channel is created.
            var notificationManager = _activity.GetSystemService(Context.NotificationService) as NotificationManager;
            if (notificationManager != null)
                notificationManager.CreateNotificationChannel(channel);
            else
                LoggingService.Error("NotificationManager NULL");
        }

        /// <summary>
        /// Проверка установлены ли Google Play Services в вашем устройстве
        /// </summary>
        /// <returns></returns>
        public static bool IsPlayServicesAvailable()
        {
            // The method returns true only for ConnectionResult.Success; any other code is logged,
            // with Google's error text when the user can resolve the error.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(_activity);

            LoggingService.Info($"IsGooglePlayServicesAvailable {resultCode:d}");

            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    LoggingService.Error(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    LoggingService.Error("IsUserResolvableError false");
                }
                return false;
            }
            return true;
        }

        public static void NotificationFromStartApp(Bundle bNotification)
        {
            try
            {
                var message = new RemoteMessage(bNotification);

                // A message is handled only if the bundle really carries one (a positive send
                // time) and its id differs from the last one handled, so a launch intent processed
                // twice shows one alert.
                if (message.SentTime > 0 && _lastMessageId != message.MessageId)
                {
                    _lastMessageId = message.MessageId;
                    // SentTime counts milliseconds since the Unix epoch; for example, 90000 gives
                    // the epoch plus one minute thirty seconds.
                    DateTime dateFCM = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(message.SentTime);
                    IDictionary<string, string> data = message.Data;
                    if (data != null)
                    {
                        // Both keys are required; a message missing either one shows no alert, but
                        // its id is still recorded as handled.
                        if (data.ContainsKey("BodyPush") &&
                            data.ContainsKey("TitlePush"))
                        {
                            string body = data["BodyPush"];
                            string title = data["TitlePush"];
                            DroidPushNotificationsBase.SendAlertDialog(body, title, data,
                                dateFCM, AutoGRAPHMobile.Classes.Notifications.PushEventType.ClickForStartApp);
                        }
                    }
                }
            }
            catch (System.Exception exc) { LoggingService.Error($"NotificationFromStartApp: {exc.Message}"); };
        }
    }
}
