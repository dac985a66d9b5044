/*
 * Event data that wraps one push notification, with a Handled flag that starts as true.
 */
using System;

namespace AutoGRAPHMobile.Classes.Notifications
{
    // Класс передачи параметров события
    internal class PushNotificationArgs : EventArgs
    {
        internal PushNotificationParam NotificationParam;
        internal bool Handled;

        internal PushNotificationArgs(PushNotificationParam notificationParam)
        {
            NotificationParam = notificationParam;
            Handled = true;
        }
    }
}
