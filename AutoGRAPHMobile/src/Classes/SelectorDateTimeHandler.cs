/*
 * Holds the selected date span and a day flag. EventChage broadcasts the span through
 * MessagingCenter under EVENT_CHANGE_DATA_TIME, with this handler as the sender.
 */
using Xamarin.Forms;
namespace AutoGRAPHMobile.Classes
{
    internal class SelectorDateTimeHandler
    {
        internal const string EVENT_CHANGE_DATA_TIME = "EventChangeDateTime";
        internal SelectorDateTimeSpan dateTimeSpan;
        internal bool IsDay = true;

        internal SelectorDateTimeHandler()
        {
            dateTimeSpan = new SelectorDateTimeSpan();
        }

        internal SelectorDateTimeHandler(bool IsDay, SelectorDateTimeSpan dateTimeSpan)
        {
            this.IsDay = IsDay;
            this.dateTimeSpan = dateTimeSpan;
        }

        internal void EventChage()
        {
            // Subscribers receive this only if they register with SelectorDateTimeHandler as the
            // sender type and SelectorDateTimeSpan as the argument type.
            MessagingCenter.Send<SelectorDateTimeHandler, SelectorDateTimeSpan>(this, EVENT_CHANGE_DATA_TIME, dateTimeSpan);
        }
    }
}
