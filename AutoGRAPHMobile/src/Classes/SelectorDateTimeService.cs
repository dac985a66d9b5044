/*
 * A static front for one shared SelectorDateTimeHandler that holds the selected date span and the
 * day flag. Init must run first: it creates the handler from SettingsClass only if none exists,
 * and every other method dereferences that handler, so calling them before Init throws
 * NullReferenceException. SetDay and SetDateTime update the handler in memory and save the value
 * to settings, but they send no message; EventChage broadcasts separately.
 */
using System;

namespace AutoGRAPHMobile.Classes
{
    internal class SelectorDateTimeService
    {
        private static SelectorDateTimeHandler selectorDateTimeHandler;

        internal static void Init()
        {
            if (selectorDateTimeHandler == null)
            {
                selectorDateTimeHandler = new SelectorDateTimeHandler(SettingsClass.GetDay(), SettingsClass.GetSelectorDateTimeSpan());
            }
        }

        internal static void SetDay(bool IsDay)
        {
            selectorDateTimeHandler.IsDay = IsDay;
            SettingsClass.SaveDay(IsDay);
        }

        internal static bool GetDay()
        {
            return selectorDateTimeHandler.IsDay;
        }

        internal static void EventChage()
        {
            selectorDateTimeHandler.EventChage();
        }

        internal static void SetDateTime(DateTime dtStart, DateTime dtEnd)
        {
            selectorDateTimeHandler.dateTimeSpan.SetDateTime(dtStart, dtEnd);
            SettingsClass.SaveSelectorDateTimeSpan(selectorDateTimeHandler.dateTimeSpan);
        }

        internal static DetailProps GetDateTime()
        {
            // A new DetailProps is built on each call from the current start and end dates.
            DetailProps detailProps = new DetailProps();
            detailProps.SetStartEnd(selectorDateTimeHandler.dateTimeSpan.StartDate, selectorDateTimeHandler.dateTimeSpan.EndDate);
            return detailProps;
        }
    }
}
