/*
 * Bridges Android push notifications into the shared Xamarin.Forms app. It reports a new push
 * token to the server, and it broadcasts incoming messages through MessagingCenter, playing the
 * default notification sound for received ones. Init must run before any sound plays, because the
 * stored activity is the ringtone's context. Both public paths post their work to the main thread,
 * so they return before it runs.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using static AutoGRAPHMobile.App;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Notifications;
using AutoGRAPHMobile.Server;
using Java.Lang;
using Xamarin.Forms;
using Android.Util;

namespace AGMobileBaseLibrary.Droid
{
    public class DroidPushNotificationsBase
    {
        /// <summary>
        /// Set only by Init and read when a ringtone is created.
        /// </summary>
        static Activity _activity;

        public const string TITLE_KEY = "TitlePush";
        public const string BODY_KEY = "BodyPush";

        public static void Init(Activity activity)
        {
            _activity = activity;
        }

        public static void SendRegistrationToServer(Context context, string tag, string token)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var infoText = tag + " - " + token;

                LoggingService.Info(infoText);

                // The previous token is read before it is overwritten, so that both the old and
                // the new token can be sent to the server.
                var oldToken = SettingsClass.GetLastTokenGcm();

                SettingsClass.SaveLastTokenGcm(token);

                var lg = SettingsClass.GetLastLoginInfo();
                // Without a valid saved login, the token is only stored locally and the server is
                // not told.
                if (lg != null && lg.IsValid())
                {
                    var p = new AGRequestParam(lg.domen, lg.token);

                    new RequestBuilder().TokenGcm(token, oldToken, GetDeviceId(), p).ContinueWith(
                    res =>
                    {
                        // A failed request is logged; otherwise reading Result only observes the
                        // outcome and nothing is done with it.
                        if (res.IsFaulted)
                            LoggingService.Error($"{tag} - {res.Exception.GetBaseException().Message}");
                        else
                            _ = res.Result.ok;
                    });
                }
            });
        }

        public static void SendAlertDialog(string messageBody, string title, IDictionary<string, string> data, DateTime date)
        {
            // Defaults to ReceivedMessage, so this overload always plays the notification sound.
            SendAlertDialog(messageBody, title, data, date, PushEventType.ReceivedMessage);
        }
        public static void SendAlertDialog(string messageBody, string title, IDictionary<string, string> data, DateTime date, PushEventType pushEventType)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
				try
				{
					// Subscribers listen under the "KeyMessageReceived" key, and each one gets
					// title, body, date and event type in one object.
					MessagingCenter.Send(new PushNotificationParam(title, messageBody, date, pushEventType), "KeyMessageReceived");

					// Other event types are broadcast without any sound.
					if (pushEventType == PushEventType.ReceivedMessage)
					{
						var notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
						var r = RingtoneManager.GetRingtone(_activity, notification);
						r.Play();
					}
				}
				catch
				{

				}
            });
        }
    }
}
