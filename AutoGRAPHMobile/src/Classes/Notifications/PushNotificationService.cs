/*
 * Listens on MessagingCenter for push notifications from construction until Dispose. A received
 * message is shown at once as an alert, except that digit-only bodies are not shown once the user
 * is authorised. A notification that started the app by a tap is queued. It is shown immediately
 * unless an automatic login is expected; in that case EndLoadAccount shows the queue after
 * loading, and ErrorLoadAccount drops it.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace AutoGRAPHMobile.Classes.Notifications
{
    internal class PushNotificationService : IDisposable
    {
        private bool _isAuthorization;
        internal bool IsAuthorization
        {
            get { return _isAuthorization; }
            set { _isAuthorization = value; }
        }

        private List<PushNotificationParam> _listStartAppPush = new List<PushNotificationParam>();
        private bool _isStartApp = true;

        internal PushNotificationService()
        {
            MessagingCenter.Subscribe<PushNotificationParam>(this, PushNotificationParam.KEY_MESSAGE_RECEIVED, (PushNotificationParam notificationParam) =>
            {
                App.LoggingService.Info(notificationParam.ToString());

                // Message received
                if (notificationParam.PushEventType == PushEventType.ReceivedMessage)
                {
                    // A message that arrives while the app runs discards any queued start-up
                    // notifications, so those are never shown.
                    _listStartAppPush.Clear();

                    if (IsAuthorization)
                    {
                        if (!notificationParam.IsOnlyDigit)
                            XamarinLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(notificationParam.Body, notificationParam.Title, () => { });
                    }
                    else
                        XamarinLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(notificationParam.Body, notificationParam.Title, () => { });
                }
                // message received and click to push
                else
                    if (notificationParam.PushEventType == PushEventType.ClickForStartApp)
                {
                    _listStartAppPush.Add(notificationParam);

                    // The queue waits only when auto-start is on, the start-up phase is still
                    // running and a password is saved; otherwise it is flushed now.
                    if (!SettingsClass.GetAutoStart() || !_isStartApp || string.IsNullOrEmpty(SettingsClass.GetPassword()))
                        EndLoadAccount();
                }
            }
            );
        }

        internal void KillDialog()
        {
        }

        internal void EndLoadAccount()
        {
            // From here on, later tap notifications are shown immediately instead of waiting in
            // the queue.
            _isStartApp = false;

            if (_listStartAppPush.Count > 0)
            {
                for (int i = 0; i < _listStartAppPush.Count; i++)
                {
                    PushNotificationParam notificationParam = _listStartAppPush[i];
                    XamarinLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(notificationParam.Body, notificationParam.Title, () => { });
                }

                _listStartAppPush.Clear();
            }
        }

        internal void ErrorLoadAccount()
        {
            _isStartApp = false;

            _listStartAppPush.Clear();
        }

        public void Dispose()
        {
            KillDialog();

            MessagingCenter.Unsubscribe<PushNotificationParam>(this, PushNotificationParam.KEY_MESSAGE_RECEIVED);
            // Ends the start-up phase and discards any queued notifications after unsubscribing.
            ErrorLoadAccount();
        }
    }
}
