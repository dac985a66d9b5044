using System;
using AGMobileBaseLibrary.Droid;
using Android.App;
using Firebase.Messaging;

namespace AutoGRAPHMobile.Droid
{
    /// <summary>
    /// Receives the FCM token and the pushes that arrive while the app runs.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AgmFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            DroidPushNotificationsBase.SendRegistrationToServer(this, MainActivity.TAG, token);
        }

        /// <summary>
        /// Data messages only: title and body come in the data, never as a notification payload.
        /// A message without them is skipped.
        /// </summary>
        public override void OnMessageReceived(RemoteMessage message)
        {
            var data = message.Data;
            if (data == null || !data.ContainsKey(DroidPushNotificationsBase.TITLE_KEY) || !data.ContainsKey(DroidPushNotificationsBase.BODY_KEY))
                return;

            // SentTime is in milliseconds since the Unix epoch.
            var date = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(message.SentTime);

            DroidPushNotificationsBase.SendAlertDialog(data[DroidPushNotificationsBase.BODY_KEY], data[DroidPushNotificationsBase.TITLE_KEY], data, date);
        }
    }
}
