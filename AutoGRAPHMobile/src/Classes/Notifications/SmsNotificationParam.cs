/*
 * Wraps an incoming SMS and takes its first line, trimmed, as a code, then flags whether that code
 * is made only of digits.
 */
using System;

namespace AutoGRAPHMobile.Classes.Notifications
{
    public class SmsNotificationParam : BaseNotificationParam
    {
        // Вернуть тип сообщения
        public bool IsOnlyDigit { get; private set; }

        // Событие приёма SMS
        public const string KEY_SMS_MESSAGE_RECEIVED = "KeySmsMessageReceived";

        public string SenderName;
        public string MsgBody;
        public string Code;

        // Создание параметра
        public SmsNotificationParam(string senderName, string msgBody)
        {
            SenderName = senderName;
            MsgBody = msgBody;

            // Example: a first line of 4821 gives Code 4821 and IsOnlyDigit true. A body that
            // starts with a blank line gives an empty Code and false.
            Code = ExtractNumber(msgBody); 
            IsOnlyDigit = CheckOnlyDigit(Code);
        }

        // Перекинуть код из сообщения
        private string ExtractNumber(string text)
        {
            string code = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                string[] s = text.Split('\n');
                if (s != null && s.Length > 0)
                    code = s[0].Trim();
            }
            return code;
        }

    }
}
