/*
 * Holds one push notification's title, body, time and event kind, and works out once whether the
 * body is made only of digits.
 */
using System;

namespace AutoGRAPHMobile.Classes.Notifications
{
    // Параметры, передаваемы от Push-уведомления
    public class PushNotificationParam : BaseNotificationParam
    {
        // Событие приёма Push-уведомления
        public const string KEY_MESSAGE_RECEIVED = "KeyMessageReceived";

        // Заголовок
        public string Title;
        // Текст
        public string Body;
        // Дата и время в UTC
        public DateTime UtcDate;

        // Вернуть тип сообщения
        public bool IsOnlyDigit { get; private set; }

        public PushEventType PushEventType { get; private set; }

        public PushNotificationParam(string title, string body, DateTime utcDate, PushEventType pushEventType)
        {
            Title = title;
            Body = body;
            // Reinterprets the ticks as UTC without converting them: a Local 10:00 becomes 10:00
            // UTC, so the time passed in must already be in UTC.
            UtcDate = new DateTime(utcDate.Ticks, DateTimeKind.Utc);
            // True only for a non-empty body made entirely of decimal digits, such as 4821. An
            // empty body or 48 21 gives false.
            IsOnlyDigit = CheckOnlyDigit(body);
            PushEventType = pushEventType;
        }

        public override string ToString()
        {
            return $"Title: {Title}, Body: {Body}, UtcDate: {UtcDate.ToString()}, PushEventType: {PushEventType.ToString()}";
        }
    }
}
